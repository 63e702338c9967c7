/*
 * Loads system settings from XML files in a folder under the application base directory. Customer
 * settings come from one fixed file, and unit settings come from every XML file whose path
 * contains "Unit_". Both loads run once in the constructor. A failure is logged and shown in an
 * error message box rather than thrown, so the customer settings can stay null or the unit list
 * can be partial. GetUnitSettings picks a loaded unit by id and falls back to unit 1 for a
 * reserved id. OpenUnitDefaultSettings reads a unit's default database file on demand and pairs
 * its writable parameters with their ranges, and GetParameterRawData flattens that result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using NLog;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Unity;
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class SystemSettings : ISystemSettings
    {
        /// <summary>
        /// Null until InitCustomerSettings succeeds, and stays null if loading fails.
        /// </summary>
        private CustomerSettings cstSettings;
        private readonly IList<UnitSettings> unitsSettings;
        private readonly XmlSettingsHandler xmlSetHandler = new XmlSettingsHandler();
        /// <summary>
        /// Folder holding all settings files, reused by OpenUnitDefaultSettings after construction.
        /// </summary>
        private readonly string directoryPath;

        public SystemSettings()
        {
            directoryPath = AppDomain.CurrentDomain.BaseDirectory + Properties.Settings.Default.SysytemSettingsRelativePath;
            // Must exist before InitUnitsSettings runs, because that method adds to it.
            unitsSettings = new List<UnitSettings>();

            InitCustomerSettings(directoryPath);
            InitUnitsSettings(directoryPath);
        }

        private void InitCustomerSettings(string repositoryPath)
        {
            try
            {                
                XDocument xDoc = XDocument.Load(repositoryPath + @"\CustomerSettings.xml");
                cstSettings = xmlSetHandler.OpenCustomerSystemSettings(xDoc);
            }
            catch (Exception ex)
            {
                var msg = Resources.SystemSettings_WarningCustomerSettingsMessage + ex.Message;
                LogManager.GetCurrentClassLogger().Error(msg, ex);
                CustomMessageBox.Show(msg, Resources.Database_ExportErrorMessageTitle,
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }

        }

        private void InitUnitsSettings(string repositoryPath)
        {            
            try
            {
                var files = Directory.GetFiles(repositoryPath, "*.xml");
                // Tested against the whole file path, not only the file name.
                var regex = new Regex(@"(Unit_)");

                // An exception on any file leaves the loop, so units added before it are kept and
                // the remaining files are not read.
                foreach (var file in files)
                {
                    if (regex.Match(file).Success)
                    {
                        XDocument xdoc = XDocument.Load(file);                       
                        unitsSettings.Add(xmlSetHandler.OpenUnitSettings(xdoc));
                    }                        
                }
            }
            catch (Exception ex)
            {
                var msg = Resources.SystemSettings_WarningUnitSettingsMessage + ex.Message;
                LogManager.GetCurrentClassLogger().Error(msg, ex);
                CustomMessageBox.Show(msg, Resources.Database_ExportErrorMessageTitle,
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        public UnitSettings GetUnitSettings(int id)
        {

            // The reserved id is 255 in normal mode and 0 in demo mode. With IsDemoSettings false,
            // id 255 returns unit 1, and id 3 returns unit 3, or null if no unit 3 was loaded.
            if (!IsDemoSettings && id != 255)
                return UnitsSettings.Where(unit => unit.UnitId == id).FirstOrDefault();  
            else  if (IsDemoSettings && id != 0)
                return UnitsSettings.Where(unit => unit.UnitId == id).FirstOrDefault();            
            return UnitsSettings.Where(unit => unit.UnitId == 1).FirstOrDefault(); //Default settings
        }

        public IEnumerable<ParameterWithRange> OpenUnitDefaultSettings(string unitName)
        {

            try
            {                
                var files = Directory.GetFiles(directoryPath, "*.xml");
                // unitName goes into the pattern as is, and the first file whose path has
                // "DefaultRtdb_", then word characters, then the unit name is taken.
                var regex = new Regex(@"DefaultRtdb_[a-zA-Z0-9_]*" + unitName+ "[a-zA-Z0-9]*");
                // If no file matches, this empty path makes XDocument.Load throw, and the catch
                // turns that into a null result.
                string path = "";
                foreach (var file in files)
                {                    
                    if (regex.Match(file).Success)
                    {
                        path = file;
                        break;
                    }
                }
                XDocument xDoc = XDocument.Load(path);
                var xmlHandler = new XmlRtdbHandler();                
                var rtdb = xmlHandler.Import(xDoc);

                // The constant storage resolved from the shared container is passed to
                // OnlyWritable along with the imported database.
                var storage = InstanceManager.Container.Resolve<RtdbConstStorage>();

                var parametersWithRanges = new List<ParameterWithRange>();
                foreach (var parameter in xmlHandler.OnlyWritable(rtdb, storage))
                {
                    // Ranges are matched by parameter name, and a parameter with no matching range
                    // is paired with null.
                    var range = rtdb.Ranges.Where(r => r.Name == parameter.Name).FirstOrDefault();
                    parametersWithRanges.Add(new ParameterWithRange(parameter, range));
                }

                return parametersWithRanges;
            }
            catch (Exception ex)
            {
                var msg = String.Format(Properties.Resources.SystemSettings_WarningUnitRtdbMessage, unitName) + ex.Message;
                LogManager.GetCurrentClassLogger().Error(msg, ex);
                CustomMessageBox.Show(msg, Resources.Database_ExportErrorMessageTitle,
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }

            // Reached only after the catch has logged and shown the error.
            return null;
        }

        public ParameterRawData[] GetParameterRawData(IEnumerable<ParameterWithRange> parameterWithRanges)
        {
            // Select throws ArgumentNullException on a null sequence, such as the null that
            // OpenUnitDefaultSettings returns on failure.
            return parameterWithRanges.Select(parameterWithRange => parameterWithRange.ParameterRawData).ToArray();
        }

        public CustomerSettings CustomerSettings => cstSettings;
        public IEnumerable<UnitSettings> UnitsSettings => unitsSettings;
        public int CurrentUnit { get; set; }
        public bool IsDemoSettings { get; set; }
    }
}
