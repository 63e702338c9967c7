/*
 * Backs the software-update tab. It finds the newest firmware image on local disk and drives the
 * parameter save, restore and reset steps around an upgrade. CheckNewVersion scans .bin files and
 * sets CheckResult, NewVersionIsAvailable and FWFilePath. ExportInstallerFull snapshots the
 * current writable parameter values into paramInstallerFull. ImportInstallerFull later sends those
 * values back and then sends a board reset command, while SetDefault instead writes the unit's
 * default settings plus a reset. All writes leave through the WriteRequest event, each step is
 * logged through AddRecord, and a nested citizen registered with the policeman turns
 * IsUpdateEnabled on or off when policy releases or arrests it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Configurator.View;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using GalaSoft.MvvmLight.Command;
using Unity;
using System.Threading;
using System.Windows.Threading;
using System.Linq;
using Valbetra.Dornezo.Rtdb.Models;
using System.Windows.Resources;
using System.Xml.Linq;


namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class SoftwareUpgradeViewModel : CitizenViewModel, ISoftwareUpgradeViewModel
    {
        /// <summary>
        /// Numeric firmware version of the connected board; CheckNewVersion compares it directly
        /// with the hex-read versions found in the .bin files.
        /// </summary>
        private uint uintfirmwareVersion;
        private string firmwareVersion;
        private string pcappVersion;
        private string hac1Version;
        private bool hac1ispresent;
        private string checkresult = "";
        /// <summary>
        /// Path of the best newer .bin file found; left unchanged when no file beats the current
        /// version.
        /// </summary>
        private string FWfilepath;
        private bool newversionisavailable;
        private bool showsteps;
        private readonly ICommand checkupdateCmd;
        private bool isUpdateEnabled;
        private readonly SoftwareFunctionCitizen softwareFunctionCitizen;
        private readonly RtdbConstStorage rtdbConfig;
        private readonly ISystemSettings systemSettings;
        private readonly IGeneralInformationViewModel generalInformationViewModel;
        private readonly RealTimeDataBase rtdb;
        /// <summary>
        /// Writable parameters listed in the embedded installer XML; only their names are used, to
        /// choose which live values to save.
        /// </summary>
        private ParameterRawData[] paramInstaller;
        /// <summary>
        /// Live raw values captured by ExportInstallerFull and written back by ImportInstallerFull,
        /// so the export must run first.
        /// </summary>
        private List<ParameterRawData> paramInstallerFull;
        private bool isUpdate = true;
        /// <summary>
        /// Timestamped step history; entries are only appended, never cleared here.
        /// </summary>
        private List<string> updateLog = new List<string>();
        private string updatestatus = "";
        private string pathtodisk = "";

        public SoftwareUpgradeViewModel() : base(CitizenId.TabSoftware)
        {
            pcappVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            checkupdateCmd = new RelayCommand(OnCheckUpdateCommand);
            // The nested citizen registers itself with the policeman in its own constructor, so
            // policy can enable or disable updates from construction on.
            softwareFunctionCitizen = new SoftwareFunctionCitizen(this);
            rtdbConfig = InstanceManager.Container.Resolve<RtdbConstStorage>();
            rtdb = InstanceManager.Container.Resolve<RealTimeDataBase>();
            systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            generalInformationViewModel = InstanceManager.Container.Resolve<IGeneralInformationViewModel>();

        }
        /// <summary>
        /// Must be called before UpdateChanging, which posts through this dispatcher.
        /// </summary>
        public void SetDispatcher(Dispatcher dispatcher)
        {
            Dispatcher = dispatcher;
        }

        #region ICommands
        public ICommand CheckUpdateCommand
        {
            get { return checkupdateCmd; }
        }

        /// <summary>
        /// Re-runs the check against the stored version; unlike the property setter, this leaves
        /// the failure message visible when nothing newer is found.
        /// </summary>
        private void OnCheckUpdateCommand()
        {
            CheckNewVersion(UintFirmwareVersion);
        }

        public Dispatcher Dispatcher { get; set; }

        #endregion

        #region Properties

        public uint UintFirmwareVersion
        {
            get { return uintfirmwareVersion; }
            set
            {
                // Only a real change triggers a re-check. When nothing newer exists, the failure
                // text that CheckNewVersion just set is wiped, so a newly reported version shows
                // an empty result rather than an error.
                if (uintfirmwareVersion != value)
                {
                    uintfirmwareVersion = value;
                    RaisePropertyChanged("UintFirmwareVersion");
                    if (!CheckNewVersion(uintfirmwareVersion))
                        CheckResult = "";
                }
            }
        }
        public string FirmwareVersion
        {
            get { return firmwareVersion; }
            set { firmwareVersion = value; RaisePropertyChanged("FirmwareVersion"); }
        }

        public string FWFilePath
        {
            get { return FWfilepath; }
            set { FWfilepath = value; RaisePropertyChanged("FWFilePath"); }
        }

        public string CheckResult
        {
            get { return checkresult; }
            set
            {
                checkresult = value;
                RaisePropertyChanged("CheckResult");
            }
        }

        public event Action<bool> UpdateChanged;
        /// <summary>
        /// Posts UpdateChanged asynchronously to the UI dispatcher, so subscribers run on that
        /// thread after this call returns; with no subscriber nothing is posted.
        /// </summary>
        public void UpdateChanging(bool value)
        {
            var handler = UpdateChanged;
            if (handler != null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    handler(value);
                }));
            }
        }

        public string PCAppVersion
        {
            get
            {
                return pcappVersion;
            }
            set
            {
                pcappVersion = value;
                RaisePropertyChanged("PCAppVersion");
            }
        }
        public string HAC1Version
        {
            get
            {
                return hac1Version;
            }
            set
            {
                hac1Version = value;
                RaisePropertyChanged("HAC1Version");
            }
        }

        public bool HAC1IsPresent
        {
            get { return hac1ispresent; }
            set { hac1ispresent = value; RaisePropertyChanged("HAC1IsPresent"); }
        }

        public bool NewVersionIsAvailable
        {
            get { return newversionisavailable; }
            set { newversionisavailable = value; RaisePropertyChanged("NewVersionIsAvailable"); }
        }

        public bool ShowSteps
        {
            get { return showsteps; }
            set { showsteps = value; RaisePropertyChanged("ShowSteps"); }
        }

        public bool IsUpdateEnabled
        {
            get
            {
                // Demo mode forces false whatever the stored flag holds, and this also makes the
                // citizen report itself as not free.
                if (systemSettings.IsDemoSettings)
                    return false;
                return isUpdateEnabled;
            }
            set
            {
                isUpdateEnabled = value;
                RaisePropertyChanged("IsUpdateEnabled");
            }
        }

        public bool IsUpdate
        {
            get
            {
                return isUpdate;
            }
            set
            {
                isUpdate = value;
                RaisePropertyChanged("IsUpdate");
            }
        }
        /// <summary>
        /// Reads each *.bin file in the firmware folder under the roaming application-data
        /// directory as text and looks for the version tag. A file counts only if it has exactly
        /// one tag; files that fail to read or parse are skipped. Returns true when some file's
        /// version exceeds CurrentFWversion. If the folder is missing, no property changes and the
        /// result is false.
        /// </summary>
        public bool CheckNewVersion(uint CurrentFWversion)
        {
            bool isnew = false;
            string pattern = @"VALBETRA DORNEZO MPCB FW v\d{1}.\d{2}";
            string local_upload_dir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Ralberel\\Firmwares";
            string strmaxversion = "";
            uint uintmaxversion = 0;
            if (Directory.Exists(local_upload_dir))
            {
                string[] fileList = Directory.GetFiles(local_upload_dir, "*.bin");
                if (fileList != null && fileList.Length > 0)
                {
                    foreach (string curfn in fileList)
                    {
                        try
                        {
                            string fl = File.ReadAllText(curfn);
                            Regex regx = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
                            MatchCollection matches = regx.Matches(fl);
                            if (matches.Count == 1)
                            {
                                foreach (Match curmatch in matches)
                                {
                                    // Drops the 26-character fixed prefix up to and including the
                                    // 'v', leaving e.g. "1.23". Removing the dot gives "123",
                                    // which parses as hex 0x123 = 291. Hex keeps the order right:
                                    // "1.09" gives 0x109 = 265, below "1.10" at 0x110 = 272.
                                    string curversion = curmatch.Value.Substring(26);
                                    uint version = uint.Parse(curversion.Replace(".", ""), System.Globalization.NumberStyles.HexNumber);
                                    // A file becomes the candidate only if it beats every earlier
                                    // file and also the current firmware. Trace with current 0x120
                                    // and files 1.10, 1.25, 1.23: 1.10 raises the maximum but is
                                    // not newer, 1.25 is selected, and 1.23 is below the maximum
                                    // and ignored.
                                    if (version > uintmaxversion)
                                    {
                                        uintmaxversion = version;
                                        if (uintmaxversion > CurrentFWversion)
                                        {
                                            isnew = true;
                                            FWFilePath = curfn;
                                            strmaxversion = curversion;
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }
                }
                // The result message is set only when the folder exists.
                if (!isnew)
                {
                    CheckResult = Resources.Software_Update_Tab_tbCheckResultFail;
                    NewVersionIsAvailable = false;
                }
                else
                {
                    CheckResult = string.Format(Resources.Software_Update_Tab_tbCheckResultOk, strmaxversion);
                    NewVersionIsAvailable = true;
                }
            }
            return isnew;
        }
        /// <summary>
        /// Loads the embedded installer RTDB XML, keeps only its writable entries, then copies the
        /// raw values of live ReadWrite rows whose names appear in that list. If the resource is
        /// absent or OnlyWritable returns null, paramInstallerFull keeps its previous contents, yet
        /// the "saved" step is still logged.
        /// </summary>
        public void ExportInstallerFull()
        {
            AddRecord(Resources.UpdateFW_Step_SavingRTDB);
            string stre = "pack://application:,,,/PelmeTix;component/Resource/rtdb/RTDBInstallerFull.xml";
            Uri uri = new Uri(stre, UriKind.Absolute);
            StreamResourceInfo sr = Application.GetResourceStream(uri);
            if (sr != null)
            {
                StreamReader streamReader = new StreamReader(sr.Stream);
                XDocument doc = XDocument.Load(streamReader);
                streamReader.Close();
                XmlRtdbHandler xmlRtdbHandler = new XmlRtdbHandler();
                var res = xmlRtdbHandler.Import(doc);
                // The saved values come from the live buffer; the XML only decides which names are
                // saved.
                IEnumerable<IRtdbRow> rows = rtdb.GetBuffer();
                paramInstaller = xmlRtdbHandler.OnlyWritable(res, rtdbConfig);
                if (paramInstaller != null)
                {
                    paramInstallerFull = new List<ParameterRawData>();
                    foreach (IRtdbRow row in rows)
                    {
                        if (row.Config.Access == ParameterAccess.ReadWrite)
                        {
                            // Matches by name; the array is converted to a list and searched
                            // linearly for every row.
                            if (paramInstaller.ToList<ParameterRawData>().FindIndex(x => x.Name == row.Name) != -1)
                                paramInstallerFull.Add(new ParameterRawData(row.Name, RtdbDataConverter.ToRaw(row)));
                        }
                    }
                }
            }
            AddRecord(Resources.UpdateFW_Step_SavedRTDB);
        }
        public List<string> UpdateLog
        {
            get
            {
                return updateLog;
            }
            set
            {
                updateLog = value;
                RaisePropertyChanged("UpdateLog");
            }
        }
        public string UpdateStatus
        {
            set
            {
                updatestatus = value;
                RaisePropertyChanged("UpdateStatus");
            }
            get
            {
                return updatestatus;
            }
        }
        /// <summary>
        /// Sets the current status and appends a line such as "14:03:07.250 text". The explicit
        /// UpdateLog notification is needed because adding to the List raises no change event.
        /// </summary>
        public void AddRecord(string text)
        {
            UpdateStatus = text;
            updateLog.Add(DateTime.Now.ToString("HH:mm:ss.fff") + " " + text);
            RaisePropertyChanged("UpdateLog");
        }
        public bool IsConnected
        {
            get
            {
                return generalInformationViewModel.IsConnected;
            }
        }

        /// <summary>
        /// Writes the saved values, logs the step, then blocks the calling thread for 5 seconds
        /// before sending the reset command as a separate request, so the reset always follows the
        /// parameter write.
        /// </summary>
        public void ImportInstallerFull()
        {
            RaiseWriteRequest(paramInstallerFull.ToArray());
            AddRecord(Resources.UpdateFW_Step_UploadRDTB);
            Thread.Sleep(5000);
            UInt32 rebit = 0x18;
            ParameterRawData[] newrawdata = new ParameterRawData[1] { new ParameterRawData(ParameterNames.BOARD_CMD_RST, RtdbDataConverter.ToRaw(rebit)) };
            RaiseWriteRequest(newrawdata);
        }

        /// <summary>
        /// Loads the default settings for the current unit by its full name and appends the reset
        /// command to the end of the same array, so one request writes the defaults first and the
        /// reset last.
        /// </summary>
        public void SetDefault()
        {
            ParameterRawData[] param = systemSettings.GetParameterRawData(systemSettings.OpenUnitDefaultSettings(systemSettings.GetUnitSettings(systemSettings.CurrentUnit).FullUnitName));
            UInt32 rebit = 0x1d;
            ParameterRawData[] newrawdata = new ParameterRawData[1] { new ParameterRawData(ParameterNames.BOARD_CMD_RST, RtdbDataConverter.ToRaw(rebit)) };
            IEnumerable<ParameterRawData> rawall = param.Concat(newrawdata);
            RaiseWriteRequest(rawall.ToArray());
            AddRecord(Resources.UpdateFW_Step_SetDef);
        }

        public string PathToDisk
        {
            set
            {
                pathtodisk = value;
                RaisePropertyChanged("PathToDisk");
            }
            get
            {
                return pathtodisk;
            }
        }

        public event Action<ParameterRawData[]> WriteRequest;
        /// <summary>
        /// Copies the handler before invoking it; with no subscriber the data is silently dropped.
        /// </summary>
        private void RaiseWriteRequest(ParameterRawData[] prds)
        {
            var handler = WriteRequest;
            if (handler != null)
            {
                handler(prds);
            }
        }

        public event Action ReadRequest;
        private void RaiseReadRequest()
        {
            var handler = ReadRequest;
            if (handler != null)
            {
                handler();
            }
        }

        #endregion

        #region Citizen

        /// <summary>
        /// Adapts the view model to the policeman's citizen interface. Its free state is the view
        /// model's IsUpdateEnabled, so Arrest disables the update function and Release enables it.
        /// </summary>
        private sealed class SoftwareFunctionCitizen : ICitizen
        {
            private readonly SoftwareUpgradeViewModel target;

            internal SoftwareFunctionCitizen(SoftwareUpgradeViewModel target)
            {
                this.target = target;
                InstanceManager.Container.Resolve<IPoliceman>().Register(this);
            }

            #region ICitizen Members

            public void Arrest()
            {
                IsFree = false;
            }

            public void Release()
            {
                IsFree = true;
            }

            public bool IsFree
            {
                // The read goes through the demo check, so in demo mode IsFree stays false even
                // after Release.
                get { return target.IsUpdateEnabled; }
                private set { target.IsUpdateEnabled = value; }
            }

            public CitizenId Id
            {
                get { return CitizenId.SoftwareUpdateFunction; }
            }

            #endregion
        }

        #endregion
    }
}
