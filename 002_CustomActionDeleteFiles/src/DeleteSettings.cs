/*
 * During installation, deletes each file in Resource\systemSettings under the "path" context
 * parameter whose full path contains none of the kept names. Base installation runs first, and any
 * error during cleanup is swallowed so installation still completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;

namespace CustomActionDeleteFiles
{
    [RunInstaller(true)]
    public class DeleteSettings : Installer
    {
        /// <summary>
        /// Names to keep; matching is a substring test on the full path, so
        /// "Unit_HRV2-140_B.xml.bak" would also be kept.
        /// </summary>
        private readonly string[] newfiles = new string[] { "CustomerSettings.xml", "DefaultRtdb_HRV2-140_B.xml", "DefaultRtdb_HRV2-230_C.xml", "DefaultRtdb_HRV2-350_C.xml", "RTDBInstaller.xml", "RTDBInstallerFull.xml", "Unit_HRV2-140_B.xml", "Unit_HRV2-230_C.xml", "Unit_HRV2-350_C.xml" };
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            try
            {
                var path = System.IO.Path.Combine(this.Context.Parameters["path"], "Resource\\systemSettings");
                var oldFiles = Directory.GetFiles(path);
                if (oldFiles != null && oldFiles.Length != 0)

                {
                    foreach (var file in oldFiles)
                    {
                        if (!newfiles.Any(x => file.Contains(x)))
                        {
                            // GetFiles returns full paths, so Combine returns file unchanged.
                            File.Delete(System.IO.Path.Combine(path, file));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
