/*
 * Runs the DeleteSettings installer step against throwaway folders under the temp path, giving it
 * the install folder through the context's "path" parameter. It then checks which files are left
 * in Resource/systemSettings, and that a folder with no settings raises no exception.
 */
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using CustomActionDeleteFiles;
using Xunit;

namespace Valbetra.Dornezo.Tests
{
    public class DeleteSettingsTests
    {
        private static void Install(string installDir)
        {
            // The context and its "path" parameter are set before Install is called.
            var installer = new DeleteSettings { Context = new InstallContext() };
            installer.Context.Parameters["path"] = installDir;
            installer.Install(new Hashtable());
        }

        [Fact]
        public void Job19_InstallKeepsOnlyTheListedSettingsFiles()
        {
            var installDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var settingsDir = Path.Combine(installDir, "Resource", "systemSettings");
            Directory.CreateDirectory(settingsDir);
            // Two files that are expected to stay, plus two that should go: an extra Unit_ file
            // and a file that is not XML.
            foreach (var name in new[] { "CustomerSettings.xml", "Unit_HRV2-140_B.xml", "Unit_Old.xml", "Notes.txt" })
            {
                File.WriteAllText(Path.Combine(settingsDir, name), "x");
            }

            Install(installDir);

            var left = Directory.GetFiles(settingsDir).Select(Path.GetFileName).OrderBy(n => n);
            Assert.Equal(new[] { "CustomerSettings.xml", "Unit_HRV2-140_B.xml" }, left);
        }

        [Fact]
        public void Job19_InstallIntoAFolderWithoutSettingsThrowsNothing()
        {
            // The random folder is never created, so the install path has no settings folder at
            // all.
            Assert.Null(Record.Exception(() => Install(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()))));
        }
    }
}
