/*
 * Drives the start-up window. It lists the devices found by the device runner and checks the
 * chosen board before asking for a password, then opens the main configurator view in board or
 * demo mode. Rescanning refills the descriptor collection and re-announces every property derived
 * from it. StartWork is the shared path for both modes: it wires the main view, initialises the
 * controller, applies the account's role to the policeman and hides this window. The view model
 * also handles a language switch, which needs a restart, and downloading, unpacking and launching
 * a new installer.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.View;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    [Localizable(true)]
    internal sealed class SplashViewModel : ViewModelLocal, ISplashViewModel
    {
        /// <summary>
        /// Previous and chosen culture names, held around the restart prompt so the old culture can
        /// be restored on cancel.
        /// </summary>
        private string curLang = "";
        private string newLang = "";
        private readonly ICommand nextCmd;
        private readonly ICommand demoCmd;
        private readonly IDeviceRunner deviceRunner;
        private readonly ObservableCollection<DeviceDescriptor> descriptors;
        private int selectedIndex;
        private readonly ICommand rescanCmd;
        private readonly ISystemSettings systemSettings;
        private bool downloaderror = false;
        private string status = "";
        private int progressValue;
        /// <summary>
        /// Hidden at start; the download completion handler collapses it once the file has arrived.
        /// </summary>
        private Visibility showProgressValue = Visibility.Hidden;
        private Visibility showupdate = Visibility.Hidden;
        public SplashViewModel(IDeviceRunner runner)
        {
            systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            deviceRunner = runner;
            rescanCmd = new RelayCommand(DoRescanCommand);
            // Next is enabled only while at least one device is listed; the command re-evaluates
            // this predicate.
            nextCmd = new RelayCommand(ShowUserValidation, () => AnyDevice);
            demoCmd = new RelayCommand(IntoDemoMode);
            descriptors = new ObservableCollection<DeviceDescriptor>();
            selectedIndex = 0;
            // Scans once during construction, so the list is filled before the window first shows.
            DoRescanCommand();
        }

        /// <summary>
        /// Replaces the list with the devices found now and resets the selection to the first
        /// entry. The derived properties are raised by name because the collection only notifies
        /// about its own items, not about values computed from them.
        /// </summary>
        private void DoRescanCommand()
        {
            descriptors.Clear();
            foreach (var curr in deviceRunner.FindDevice())
                descriptors.Add(curr);
            SelectedIndex = 0;
            RaisePropertyChanged("Descriptors");
            RaisePropertyChanged("DeviceFound");
            RaisePropertyChanged("FoundBackground");
            RaisePropertyChanged("AnyDevice");
            RaisePropertyChanged("DeviceCount");
        }


        #region Propeties

        public event Action HideWindow;

        public ICommand NextCommand
        {
            get { return nextCmd; }
        }

        public ICommand DemoCommand
        {
            get { return demoCmd; }
        }

        public ICommand RescanCommand
        {
            get { return rescanCmd; }
        }

        [Localizable(false)]
        public int SelectedIndex
        {
            get { return selectedIndex; }
            // BoardName is raised too because it reads the entry at this index.
            set
            {
                selectedIndex = value;
                RaisePropertyChanged("SelectedIndex");
                RaisePropertyChanged("BoardName");
            }
        }

        public string BoardName
        {
            get
            {
                // Returns an empty name while no device is listed.
                if (descriptors.Count > 0)
                    return descriptors[SelectedIndex].BoardName;
                return "";
            }
        }

        [Localizable(false)]
        public System.Collections.Generic.IEnumerable<DeviceDescriptor> Descriptors
        {
            get { return descriptors; }
        }

        public bool AnyDevice
        {
            get { return DeviceCount > 0; }
        }

        public int DeviceCount
        {
            get { return descriptors.Count; }
        }

        public Brush FoundBackground
        {
            get
            {
                // Red when no device is found, dark green otherwise.
                if (DeviceCount == 0)
                    return Brushes.Red;
                if (DeviceCount <= 0)
                   return Brushes.Orange;
                return Brushes.DarkGreen;
            }
        }

        public string DeviceFound
        {
            get
            {
                // With 3 devices, the count 3 is formatted into the found message.
                return DeviceCount == 0
                           ? Resources.Splash_DeviceNotFoundMessage
                           : string.Format(Resources.Splash_DeviceFound, DeviceCount);
            }
        }

        /// <summary>
        /// Checks the selected board in order and stops with a warning at the first failure. The
        /// customer id must be 2, and the system type needs unit settings unless it is 0xff. An
        /// RTDB generation mismatch only warns and does not stop. CurrentUnit is assigned only
        /// after the first two checks pass.
        /// </summary>
        private void ShowUserValidation()
        {
            DeviceDescriptor boardToUse = descriptors[SelectedIndex];
            if (boardToUse.CustomerId != 2)
            {
                CustomMessageBox.Show(Resources.Splashl_WarningCastomerIdMessage, Resources.Splash_WarningMessageWindowTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (systemSettings.GetUnitSettings(boardToUse.SystemType) == null && boardToUse.SystemType != 0xff)
            {
                CustomMessageBox.Show(string.Format(Resources.Splashl_WarningUnitdMessage, boardToUse.SystemType), Resources.Splash_WarningMessageWindowTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            systemSettings.CurrentUnit = boardToUse.SystemType;
            RtdbConstStorage rtdbconfig = InstanceManager.Container.Resolve<RtdbConstStorage>();
            if ((uint)boardToUse.RtdbGenerateVersion != rtdbconfig.DbGenerationId)
            {
                CustomMessageBox.Show(string.Format(Resources.Splashl_WarningRtdbIdMessage, Assembly.GetExecutingAssembly().GetName().Version, boardToUse.FirmwareVersion, rtdbconfig.DbGenerationId, boardToUse.RtdbGenerateVersion), Resources.Splash_WarningMessageWindowTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            PasswordWindow window = new PasswordWindow();
            IPasswordViewModel viewmodel = InstanceManager.Container.Resolve<IPasswordViewModel>();
            window.SetViewModel(viewmodel);
            bool? result = window.ShowDialog();
            // A cancelled or closed dialog (false or null) leaves the splash window open with no
            // mode started.
            if (result != null && result.Value)
            {
                Account curAccount = viewmodel.GetAccount();
                StartWork(AppWorkMode.Board, curAccount, boardToUse);
            }
        }

        /// <summary>
        /// devdescriptor is null in demo mode. The role is applied before the main view is shown,
        /// and Raid runs only after the view is visible and this window is hidden.
        /// </summary>
        private void StartWork(AppWorkMode workMode, Account curAccount, DeviceDescriptor devdescriptor)
        {
            IConfiguratorView view = InstanceManager.Container.Resolve<IConfiguratorView>();
            IConfiguratorViewModel viewmodel = InstanceManager.Container.Resolve<IConfiguratorViewModel>();
            view.SetViewModel(viewmodel);
            var controller = InstanceManager.Container.Resolve<GeneralController>();
            controller.Init(workMode, curAccount, devdescriptor);
            IPoliceman policeman = InstanceManager.Container.Resolve<IPoliceman>();
            policeman.SetRole(curAccount.Role);
            view.Show();
            if (HideWindow != null)
                HideWindow();
            policeman.Raid();
            if (workMode == AppWorkMode.Demo)
            {
                var notifier = InstanceManager.Container.Resolve<INotifier>();
                notifier.Notify(ApplicationEventTypes.DemoEvent, new InformedEventArgs());
            }
        }

        /// <summary>
        /// The demo flag is set before StartWork, so from then on IsUpdateEnabled reads false for
        /// the software tab.
        /// </summary>
        private void IntoDemoMode()
        {
            PasswordWindow window = new PasswordWindow();
            IPasswordViewModel viewmodel = InstanceManager.Container.Resolve<IPasswordViewModel>();
            window.SetViewModel(viewmodel);
            bool? result = window.ShowDialog();
            if (result != null && result.Value)
            {
                systemSettings.IsDemoSettings = true;
                Account curAccount = viewmodel.GetAccount();
                StartWork(AppWorkMode.Demo, curAccount, null);
            }
        }

        /// <summary>
        /// Temporarily switches the thread's UI culture so the restart prompt appears in the chosen
        /// language. OK saves the culture, starts a new instance and shuts this one down. Cancel
        /// restores the previous culture and leaves the setting unchanged. Choosing the
        /// already-saved culture does nothing.
        /// </summary>
        public void Combo_SelectedLanguage(object sender, SelectionChangedEventArgs args)
        {
            string toLang = (sender as ComboBox).SelectedItem as string;
            if (toLang != Settings.Default.UICulture)
            {
                curLang = Settings.Default.UICulture;
                newLang = toLang;
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(newLang);
                if (CustomMessageBox.Show(Resources.Main_RestartApplicationMessage, Resources.Main_RestartApplicationMessageTitle, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) == MessageBoxResult.OK)
                {
                    Settings.Default.UICulture = toLang;
                    Settings.Default.Save();
                    System.Windows.Forms.Application.Restart();
                    System.Windows.Application.Current.Shutdown();
                }
                else
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(curLang);
            }
        }

        /// <summary>
        /// Same flow as Combo_SelectedLanguage, but the culture name comes from the chosen item's
        /// Tag; the property is write-only.
        /// </summary>
        public ComboBoxItem SelectedLanguage
        {
            set
            {
                string toLang = value.Tag.ToString();
                if (toLang != Settings.Default.UICulture)
                {
                    curLang = Settings.Default.UICulture;
                    newLang = toLang;
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(newLang);
                    if (CustomMessageBox.Show(Resources.Main_RestartApplicationMessage, Resources.Main_RestartApplicationMessageTitle, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) == MessageBoxResult.OK)
                    {
                        Settings.Default.UICulture = toLang;
                        Settings.Default.Save();
                        System.Windows.Forms.Application.Restart();
                        System.Windows.Application.Current.Shutdown();
                    }
                    else
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(curLang);
                }
            }
        }

        /// <summary>
        /// Shows the prompt in the new language, restores the old culture, then restarts
        /// unconditionally without saving the setting.
        /// </summary>
        private void LanguageChangedNew(string curLang, string newLang)
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(newLang);
            CustomMessageBox.Show(Resources.Main_RestartApplicationMessage, Resources.Main_RestartApplicationMessageTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(curLang);
            System.Windows.Forms.Application.Restart();
            System.Windows.Application.Current.Shutdown();
        }
        /// <summary>
        /// Starts an asynchronous download of the installer archive for ver into a fixed file under
        /// the roaming application-data directory. Nothing is awaited, so the method returns once
        /// the download starts; the catch covers only errors raised while starting it, and later
        /// failures arrive in wc_DownloadFileCompleted.
        /// </summary>
        public async Task DownloadNewVersion(string ver)
        {
            using (WebClient client = new WebClient())
            {
                client.DownloadProgressChanged += wc_DownloadProgressChanged;
                client.DownloadFileCompleted += wc_DownloadFileCompleted;
                try
                {
                    client.DownloadFileAsync(new System.Uri("https://shop.zalbelix.example/Files/Files/Software/ZalbelixControl/ZalbelixControl.Setup." + ver + ".zip"), Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Zalbelix\\ZalbelixControl.Setup.zip");
                }
                catch (Exception)
                {
                    downloaderror = true;
                    MessageBox.Show("Update failed. Download failed. We recommend that you update manually.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Percentage from 0 to 100, passed straight to the bound progress bar.
            ProgressValue = e.ProgressPercentage;
        }
        /// <summary>
        /// On cancel or error, shows a message and stops. Otherwise it waits, marks progress
        /// complete, extracts the archive into the same folder, and launches setup.exe from there
        /// before shutting down. An extraction failure stops before the installer is launched; a
        /// launch failure keeps the application running.
        /// </summary>
        private async void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Cancelled || e.Error != null)
            {
                downloaderror = true;
                MessageBox.Show("Update failed. Download failed. We recommend that you update manually.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            await Task.Delay(1000);
            string installerpath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Zalbelix";
            try
            {
                ProgressValue = 100;
                ShowProgressValue = Visibility.Collapsed;
                Unzip un = new Unzip(installerpath + "\\ZalbelixControl.Setup.zip");
                un.ExtractToDirectory(installerpath);
                await Task.Delay(1000);
            }
            catch (Exception)
            {
                MessageBox.Show("Update failed. We recommend that you update manually.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            try
            {
                await Task.Delay(1000);
                ProcessStartInfo Info = new ProcessStartInfo();
                Info.CreateNoWindow = false;
                Info.UseShellExecute = false;
                Info.Arguments = "";
                Info.FileName = installerpath + "\\setup.exe";
                Process.Start(Info);
                // Shutdown goes through the application's dispatcher so it runs on the UI thread,
                // whichever thread this continuation resumes on.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Application.Current.Shutdown();
                }));
            }
            catch (Exception)
            {
                MessageBox.Show("Update failed. We recommend that you update manually.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        public int ProgressValue
        {
            set { progressValue = value; RaisePropertyChanged("ProgressValue"); }
            get { return progressValue; }
        }

        public string Status
        {
            set { status = value; RaisePropertyChanged("Status"); }
            get { return status; }
        }

        public Visibility ShowProgressValue
        {
            set { showProgressValue = value; RaisePropertyChanged("ShowProgressValue"); }
            get { return showProgressValue; }
        }

        public Visibility ShowUpdate
        {
            set { showupdate = value; RaisePropertyChanged("ShowUpdate"); }
            get { return showupdate; }
        }

        #endregion
    }
}
