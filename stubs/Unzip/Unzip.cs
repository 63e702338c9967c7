// Stand-in for the small public unzip helper that the configurator's update uses, which no registry
// serves: the two members it calls, handing on to System.IO.Compression. Files already in the
// folder are overwritten.
using System.IO;
using System.IO.Compression;

namespace Valbetra.Dornezo.Configurator
{
    public class Unzip
    {
        private readonly string fileName;

        public Unzip(string fileName)
        {
            this.fileName = fileName;
        }

        public void ExtractToDirectory(string directoryName)
        {
            using (var archive = ZipFile.OpenRead(fileName))
            {
                foreach (var entry in archive.Entries)
                {
                    var path = Path.Combine(directoryName, entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    if (entry.Name.Length > 0)
                    {
                        entry.ExtractToFile(path, true);
                    }
                }
            }
        }
    }
}
