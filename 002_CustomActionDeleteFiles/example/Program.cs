using System.Collections;
using System.Configuration.Install;

namespace CustomActionDeleteFiles.Example
{
    /// <summary>
    /// Does Windows Installer's part for the custom action: takes /path=&lt;install dir&gt; from the
    /// command line, hands it to DeleteSettings as its Context's "path" parameter and calls Install.
    /// The parameter is set by name because Mono's InstallContext does not split "/key=value".
    /// </summary>
    internal static class Program
    {
        private const string PathArgument = "/path=";

        private static void Main(string[] args)
        {
            var installer = new DeleteSettings { Context = new InstallContext() };
            installer.Context.Parameters["path"] = args[0].Substring(PathArgument.Length);
            installer.Install(new Hashtable());
        }
    }
}
