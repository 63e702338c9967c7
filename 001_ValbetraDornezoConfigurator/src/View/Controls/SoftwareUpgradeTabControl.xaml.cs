/*
 * Runs a firmware update as a background job and shows its progress on eleven step indicators. The
 * Update click starts a BackgroundWorker that calls the view model's ExportInstallerFull and then
 * CopyBinary. CopyBinary waits for a small removable drive, empties its root, copies the firmware
 * there as mcu.bin and waits for the drive to go. Once the view model reports IsConnected, the
 * worker calls SetDefault and ImportInstallerFull. Worker and UI share WaitNextStep: SetStepView
 * sets it and starts a one-second countdown, TimerTick clears it at zero, and the worker spins on
 * it, so each step lasts at least its countdown.
 */
using Valbetra.Dornezo.Configurator.ViewModels;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Threading;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for SoftwareUpgradeTabControl.xaml
    /// </summary>
    public partial class SoftwareUpgradeTabControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// WinForms timer whose Tick handler runs on the UI thread, so TimerTick can change the
        /// step indicators directly. SetStepView starts it; TimerTick stops it at zero, and
        /// CopyBinary also stops it when the drive appears or on an exception.
        /// </summary>
        private readonly System.Windows.Forms.Timer timer;
        private BackgroundWorker updaterworker;
        /// <summary>
        /// Taken from DataContext on each Update click and used by the worker, the completion
        /// handler and the drive helpers. Before the first click it is null, and DoWork then does
        /// nothing.
        /// </summary>
        private SoftwareUpgradeViewModel suvm;
        private Messages restartapp;
        /// <summary>
        /// Written on the worker thread from CopyBinary's return value and read by the completion
        /// handler to choose the success or error dialog.
        /// </summary>
        private bool ResultUpdate;
        /// <summary>
        /// Handshake between worker and UI, where true means the worker must wait. SetStepView sets
        /// it for every step except Enter and Restart, and TimerTick clears it when the countdown
        /// reaches zero. CopyBinary also clears it when the drive is found or on an exception.
        /// </summary>
        private bool WaitNextStep;
        /// <summary>
        /// Step most recently shown by SetStepView; TimerTick reads it to decide which indicator's
        /// text to change.
        /// </summary>
        private FirmwareUpdateSteps currentstep;
        /// <summary>
        /// Seconds left in the current step's countdown. Every SetStepView case that starts the
        /// timer overwrites it, and TimerTick decrements it before showing it.
        /// </summary>
        private int CountDown = 5;
        public SoftwareUpgradeTabControl()
        {
            InitializeComponent();
            // DoWork runs off the UI thread. The completion handler is raised on the thread that
            // called RunWorkerAsync, which here is the UI thread.
            updaterworker = new BackgroundWorker();
            updaterworker.RunWorkerCompleted += MainworkerRunWorkerCompleted;
            updaterworker.DoWork += MainworkerDoWork;
            restartapp = new Messages(null);
            // Starting text of each indicator, set once here; TimerTick and CopyBinary later
            // replace several of them with countdown and finished texts as the steps run.
            FWEnter.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_Enter;
            FWTimerSaveRTDB.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_SaveRTDB;
            FWRestartToUsb.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_RestartToUsb;
            FWTimerClean.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_Clean;
            FWTimerCopy.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_Copy;
            FWDisconnectUSB.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_DisconnectUSB;
            FWPowerUnitOFF.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_PowerUnitOff;
            FWTimerWaitUpdate.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_Update;
            FWConnectUSB.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_ConnectUSB;
            FWTimerLoadRTDB.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_LoadRTDB;
            FWFinish.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_Finish;
            // One tick per second, so a CountDown of N holds the worker for about N seconds.
            timer = new System.Windows.Forms.Timer
            {
                Interval = 1000
            };
            timer.Tick += TimerTick;
        }
        /// <summary>
        /// Runs on the UI thread. It marks the update as in progress, shows the step panel at Enter
        /// and only then launches the worker, so the panel is visible before any work starts.
        /// </summary>
        private void Update_Click(object sender, RoutedEventArgs e)
        {
            // DataContext must be a SoftwareUpgradeViewModel; otherwise suvm is null and the next
            // line throws.
            suvm = (DataContext as SoftwareUpgradeViewModel);
            suvm.UpdateChanging(true);
            suvm.ShowSteps = true;
            SetStepView(FirmwareUpdateSteps.Enter);
            // BackgroundWorker throws InvalidOperationException if the previous run is still busy.
            updaterworker.RunWorkerAsync();
        }
        /// <summary>
        /// Runs on the worker thread. Indicator changes go through Dispatcher.Invoke, which blocks
        /// until the UI thread has applied them, so WaitNextStep is already true when each
        /// following wait loop starts. An exception thrown here ends DoWork and reaches the
        /// completion handler as e.Error.
        /// </summary>
        private void MainworkerDoWork(object sender, DoWorkEventArgs e)
        {
            if (suvm != null)
            {
                suvm.IsUpdate = false;
                suvm.UpdateStatus = "";
                // Enter leaves WaitNextStep false, so this normally passes at once.
                while (WaitNextStep) { Thread.Sleep(500); }
                // SaveRtdb sets WaitNextStep and a 5-second countdown, so the export and the wait
                // after it take at least 5 seconds together.
                this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { SetStepView(FirmwareUpdateSteps.SaveRtdb); }));
                suvm.ExportInstallerFull();
                // If ExportInstallerFull outlasts the countdown, the flag is already clear and
                // this passes at once.
                while (WaitNextStep) { Thread.Sleep(500); }

                // CopyBinary returns false only after catching an exception; a drive that never
                // appears keeps it retrying.
                ResultUpdate = CopyBinary();
                while (WaitNextStep) { Thread.Sleep(500); }
                if (ResultUpdate)
                {
                    // Polls once a second, with no time limit, until the view model reports a
                    // connection.
                    do { Thread.Sleep(1000); } while (!suvm.IsConnected);
                    // LoadRtdb starts a 50-second countdown. The 30 s and 3 s sleeps below use up
                    // most of it, and the wait after the import covers the rest. For example, if
                    // SetDefault and ImportInstallerFull take 5 s together, that wait lasts about
                    // 12 s more.
                    this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { SetStepView(FirmwareUpdateSteps.LoadRtdb); }));
                    suvm.SetDefault();
                    Thread.Sleep(30000);
                    suvm.ImportInstallerFull();
                    System.Threading.Thread.Sleep(3000);
                    while (WaitNextStep) { Thread.Sleep(500); }
                    // Finish starts a 5-second countdown that nothing waits on; DoWork returns
                    // right after, and the completion handler runs.
                    this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { SetStepView(FirmwareUpdateSteps.Finish); }));
                }
            }
        }

        /// <summary>
        /// Runs after DoWork ends, including when it throws. The dialog reports success only when
        /// CopyBinary succeeded and DoWork ended without an error. The lines below undo what the
        /// click and DoWork set at the start.
        /// </summary>
        private void MainworkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (ResultUpdate && e.Error == null)
                System.Windows.MessageBox.Show(Valbetra.Dornezo.Configurator.Properties.Resources.UpdateFW_UpdateOK, Valbetra.Dornezo.Configurator.Properties.Resources.UpdateFW_Title);
            else
                System.Windows.MessageBox.Show(Valbetra.Dornezo.Configurator.Properties.Resources.UpdateFW_UpdateError, Valbetra.Dornezo.Configurator.Properties.Resources.UpdateFW_Title);
            suvm.AddRecord("");
            suvm.UintFirmwareVersion = 0;
            suvm.IsUpdate = true;
	        suvm.UpdateChanging(false);
            suvm.ShowSteps = false;
        }

        /// <summary>
        /// Runs on the worker thread and moves through the Restart, Clean, Copy, DisconnectUSB,
        /// PowerOff, Updating and ConnectUSB steps. Returns true once all of them have passed, and
        /// false when any exception is thrown on the way. There is no overall limit on how long it
        /// waits for a drive.
        /// </summary>
        public bool CopyBinary()
        {
            var bRet = false;
            try
            {
                System.IO.DriveInfo pDriveInfo=null ;

                // Each pass asks for the restart, waits for the drive and copies the firmware. A
                // pass that finds no drive within WaitDrive's 140 s, or whose drive is still
                // present after WaitDriveOff's 80 s, starts over from the Restart step. Only a
                // drive that disappears ends the loop.
                while (true)
                {
                    //Step1 : call system firmware upgrade and relogged in then ask to conect USB
                    suvm.AddRecord(Properties.Resources.UpdateFW_Step_GoTOFlas);
                    // Restart starts a 60-second animated countdown but leaves WaitNextStep false,
                    // so WaitDrive runs while it ticks.
                    this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { SetStepView(FirmwareUpdateSteps.Restart); }));
                    // With bNeedTimeOut true, this gives up after 140 s and returns null.
                    pDriveInfo = WaitDrive(true);
                    if (pDriveInfo != null)
                    {
                        suvm.PathToDisk = pDriveInfo.Name;
                        suvm.AddRecord(string.Format(Properties.Resources.UpdateFW_Step_DriveFound, pDriveInfo.Name));
                        this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { FWRestartToUsb.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_RestartedToUsb; }));
                        // The drive is found, so the Restart animation is stopped early and
                        // WaitNextStep is cleared before the next step sets it again.
                        timer.Stop();
                        this.WaitNextStep = false;
                        System.Threading.Thread.Sleep(500);
                        //Step2  clean the card
                        this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { SetStepView(FirmwareUpdateSteps.Clean); }));
                        // Deletes only the files in the drive's root, not subfolders, while the
                        // 5-second Clean countdown runs.
                        DeleteAllFiles();
                        while (this.WaitNextStep) { Thread.Sleep(500); }
                        //Step3 copy binary
                        this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { SetStepView(FirmwareUpdateSteps.Copy); }));
                        suvm.AddRecord(Properties.Resources.UpdateFW_Step_CopyFW);
                        // PathToDisk holds DriveInfo.Name, for example "E:\", so the target
                        // becomes "E:\mcu.bin"; an existing file of that name is overwritten.
                        File.Copy(suvm.FWFilePath, suvm.PathToDisk + "mcu.bin", true);
                        suvm.AddRecord(Properties.Resources.UpdateFW_Step_CopiedFW);
                        System.Threading.Thread.Sleep(5000); //WE HAVE TO WAIT FOR SURE AFTER SAVEING INFO TO FILE
                        // The 20-second Copy countdown already includes the copy and the 5 s
                        // sleep, so this waits only for the remainder.
                        while (this.WaitNextStep) { Thread.Sleep(500); }   //closes in timer
                        //Step4 waiting for disconnect
                        this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { SetStepView(FirmwareUpdateSteps.DisconnectUSB); }));
                        pDriveInfo = null;
                        // Returns null once no matching drive is found, or the drive that is still
                        // present after 80 s.
                        pDriveInfo = WaitDriveOff(true);
                        // Only a drive that has actually gone changes the message here.
                        if (pDriveInfo == null)
                            this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { FWDisconnectUSB.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_DisconnectedUSB; }));
                        //Step5 power Off
                        this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { SetStepView(FirmwareUpdateSteps.PowerOff); }));
                        // Blocks the worker until the technician confirms. The throwaway topmost
                        // owner keeps the box in front, since it is shown from the worker thread
                        // with no window of its own; it is disposed once the box closes.
                        using (var owner = new Form() {  TopMost = true})
                            System.Windows.Forms.MessageBox.Show(owner,  Valbetra.Dornezo.Configurator.Properties.Resources.FirmwareUpdate_Message_AfterPowerOn, Valbetra.Dornezo.Configurator.Properties.Resources.FirmwareUpdate_Message_Title_AfterPowerOn, MessageBoxButtons.OK);
                        while (this.WaitNextStep) { Thread.Sleep(500); }    //closes in timer
                        // A drive still present after WaitDriveOff repeats the whole pass,
                        // including the clean and the copy.
                        if (pDriveInfo == null)
                            break;
                    }
                }
                //Wait for Step6  Updating - waiting 1 min
                this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { SetStepView(FirmwareUpdateSteps.Updating); }));
                // Makes 61 passes, i from 60 down to 0, logging the remaining seconds once a
                // second. This runs alongside the Updating step's own 60-second countdown, which
                // TimerTick shows on the indicator.
                for (var i = 60; i >= 0; i--)
                {
                    suvm.AddRecord(string.Format(Properties.Resources.UpdateFW_Step_Wait, i));
                    System.Threading.Thread.Sleep(1000);
                }
                // The loop above takes about 61 s against a 60-tick countdown, so this usually
                // passes at once.
                while (this.WaitNextStep) { Thread.Sleep(500); }    //closes in timer

                //Step7  Connect USB
                pDriveInfo = null;
                // ConnectUSB only shows a 5-second prompt; the actual wait for the connection is
                // DoWork's IsConnected loop.
                this.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { SetStepView(FirmwareUpdateSteps.ConnectUSB); }));
                bRet = true;
                while (this.WaitNextStep) { Thread.Sleep(500); }    //closes in timer
            }
            catch (Exception)
            {
                // Any exception from a file operation or a Dispatcher call lands here. The
                // countdown is stopped and WaitNextStep cleared so that DoWork's next wait loop
                // does not hang, and false is returned.
                timer.Stop();
                this.WaitNextStep = false;
                System.Threading.Thread.Sleep(500);
            }
            return bRet;
        }

        /// <summary>
        /// Polls once a second for a drive that GetDrive accepts and logs each miss. On a hit it
        /// waits 3 s more, logs it and returns it. With bNeedTimeOut true it logs an error and
        /// returns null once 140 s have passed; otherwise it keeps waiting without limit. An
        /// exception ends the wait and returns whatever was last found.
        /// </summary>
        private DriveInfo WaitDrive(bool bNeedTimeOut)
        {
            int timerMilliseconds = 140000;
            Stopwatch pStopWatchTime = new Stopwatch();

            DriveInfo pDriveInfo = null;
            pStopWatchTime.Start();
            try
            {
                do
                {
                    pDriveInfo = GetDrive();

                    if (pDriveInfo != null)
                    {
                        System.Threading.Thread.Sleep(3000);
                        suvm.AddRecord(string.Format(Properties.Resources.UpdateFW_Step_DriveFound, ""));
                        break;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(1000);
                        suvm.AddRecord(Properties.Resources.UpdateFW_Step_DriveWaiting);
                    }

                    // Checked after the sleep, so the last poll can run slightly past the limit: a
                    // miss at 139.5 s sleeps to 140.5 s, then gives up.
                    if (pStopWatchTime.ElapsedMilliseconds >= timerMilliseconds)
                    {
                        if (bNeedTimeOut)
                        {
                            suvm.AddRecord(Properties.Resources.UpdateFW_Step_DriveError);
                            break;
                        }
                    }
                }
                while (pDriveInfo == null);
            }
            catch (Exception) {}
            return pDriveInfo;
        }
        /// <summary>
        /// Polls once a second until GetDrive finds nothing, then returns null. With bNeedTimeOut
        /// true it stops after 80 s and returns the drive that is still present, which CopyBinary
        /// treats as a pass to repeat. Exceptions are swallowed and return the last value.
        /// </summary>
        private DriveInfo WaitDriveOff(bool bNeedTimeOut)
        {
            int timerMilliseconds = 80000;
            Stopwatch pStopWatchTime = new Stopwatch();

            DriveInfo pDriveInfo = null;
            pStopWatchTime.Start();
            try
            {
                do
                {
                    pDriveInfo = GetDrive();
                    if (pDriveInfo == null)
                        break;
                    else
                        System.Threading.Thread.Sleep(1000);
                    if (pStopWatchTime.ElapsedMilliseconds >= timerMilliseconds)
                        if (bNeedTimeOut)
                            break;
                }
                while (pDriveInfo != null);
            }
            catch (Exception)  {}
            return pDriveInfo;
        }
        /// <summary>
        /// Returns the first drive, in GetDrives order, that is removable, ready and smaller than
        /// 1,000,000 bytes, or null if none qualifies. Larger removable media therefore never
        /// match.
        /// </summary>
        private DriveInfo GetDrive()
        {
            DriveInfo di1 = null;
            foreach (System.IO.DriveInfo driveLoop in System.IO.DriveInfo.GetDrives())
            {
                try
                {
                    // TotalSize is read before IsReady, so a drive with no media throws
                    // IOException here; the catch below then skips that drive instead of ending
                    // the scan.
                    if (driveLoop.TotalSize < 1000000 && driveLoop.IsReady && driveLoop.DriveType == System.IO.DriveType.Removable)
                    {
                        di1 = driveLoop;
                        GetVolumeSerial(driveLoop.Name);
                        break;
                    }
                }
                catch (Exception) { }
            }
            return di1;
        }
        /// <summary>
        /// Win32 GetVolumeInformation from kernel32; SetLastError lets Marshal.GetLastWin32Error
        /// report why a call failed.
        /// </summary>
        [DllImport("Kernel32.dll", SetLastError = true)]
        private static extern bool GetVolumeInformation(string vol, StringBuilder name, int nameSize, out uint serialNum,out uint maxNameLen, out uint flags, StringBuilder fileSysName, int fileSysNameSize);
        /// <summary>
        /// Asks only for the volume serial number, passing the name and file-system buffers as null
        /// with zero size. The root path must end in a backslash, as DriveInfo.Name does.
        /// </summary>
        public static uint GetVolumeSerial(string strDriveLetter)
        {
            uint serial, maxLen, flags;
            GetVolumeInformation(strDriveLetter, null, 0, out serial, out maxLen, out flags, null, 0);
            return serial;
        }

        /// <summary>
        /// Deletes every file in the root of PathToDisk, leaving subfolders and their files. Stops
        /// at the first failure and returns false; returns true if every delete worked or there
        /// were no files.
        /// </summary>
        private bool DeleteAllFiles()
        {
            var bRet = true;
            DirectoryInfo dir = new DirectoryInfo(suvm.PathToDisk);
            try
            {
                foreach (FileInfo fi in dir.GetFiles())
                {
                    fi.Delete();
                }
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }

        private void Stepped()
        {
        }

        /// <summary>
        /// Runs on the UI thread. Clears every indicator, then marks the steps before the given one
        /// as done and that one as current, sets CountDown and starts the timer. WaitNextStep is
        /// set first and only Enter and Restart clear it again, so for every other step the worker
        /// waits for TimerTick. currentstep is updated last, for TimerTick to read.
        /// </summary>
        void SetStepView(FirmwareUpdateSteps step)
        {
            this.FWEnter.ViewModel.IsCurrent = false;
            this.FWTimerSaveRTDB.ViewModel.IsCurrent = false;
            this.FWRestartToUsb.ViewModel.IsCurrent = false;
            this.FWTimerClean.ViewModel.IsCurrent = false;
            this.FWTimerCopy.ViewModel.IsCurrent = false;
            this.FWDisconnectUSB.ViewModel.IsCurrent = false;
            this.FWPowerUnitOFF.ViewModel.IsCurrent = false;
            this.FWTimerWaitUpdate.ViewModel.IsCurrent = false;
            this.FWConnectUSB.ViewModel.IsCurrent = false;
            this.FWTimerLoadRTDB.ViewModel.IsCurrent = false;
            this.FWFinish.ViewModel.IsCurrent = false;
            //  
            this.FWEnter.ViewModel.IsDone = false;
            this.FWTimerSaveRTDB.ViewModel.IsDone = false;
            this.FWRestartToUsb.ViewModel.IsDone = false;
            this.FWTimerClean.ViewModel.IsDone = false;
            this.FWTimerCopy.ViewModel.IsDone = false;
            this.FWDisconnectUSB.ViewModel.IsDone = false;
            this.FWPowerUnitOFF.ViewModel.IsDone = false;
            this.FWTimerWaitUpdate.ViewModel.IsDone = false;
            this.FWConnectUSB.ViewModel.IsDone = false;
            this.FWTimerLoadRTDB.ViewModel.IsDone = false;
            this.FWFinish.ViewModel.IsDone = false;
            this.WaitNextStep = true;

            switch (step)
            {
                // Enter starts no countdown and does not block; the timer keeps whatever state it
                // had.
                case FirmwareUpdateSteps.Enter:
                    FWEnter.ViewModel.IsCurrent = true;
                    this.WaitNextStep = false;
                    break;
                // Restart marks SaveRTDB done and runs a 60-second animation without blocking;
                // CopyBinary stops it once the drive appears.
                case FirmwareUpdateSteps.Restart:
                    FWEnter.ViewModel.IsDone = true;
                    FWTimerSaveRTDB.ViewModel.IsDone = true;
                    FWRestartToUsb.ViewModel.IsCurrent = true;
                    CountDown = 60;
                    timer.Start();
                    this.WaitNextStep = false;
                    break;
                case FirmwareUpdateSteps.SaveRtdb:
                    FWEnter.ViewModel.IsDone = true;
                    FWTimerSaveRTDB.ViewModel.IsCurrent = true;
                    CountDown = 5;
                    timer.Start();
                    break;
                case FirmwareUpdateSteps.Clean:
                    FWEnter.ViewModel.IsDone = true;
                    FWTimerSaveRTDB.ViewModel.IsDone = true;
                    FWRestartToUsb.ViewModel.IsDone = true;
                    FWTimerClean.ViewModel.IsCurrent = true;
                    CountDown = 5;
                    timer.Start();
                    break;
                case FirmwareUpdateSteps.Copy:
                    FWEnter.ViewModel.IsDone = true;
                    FWTimerSaveRTDB.ViewModel.IsDone = true;
                    FWRestartToUsb.ViewModel.IsDone = true;
                    FWTimerClean.ViewModel.IsDone = true;
                    FWTimerCopy.ViewModel.IsCurrent = true;
                    CountDown = 20;
                    timer.Start();
                    break;
                case FirmwareUpdateSteps.DisconnectUSB:
                    FWEnter.ViewModel.IsDone = true;
                    FWTimerSaveRTDB.ViewModel.IsDone = true;
                    FWRestartToUsb.ViewModel.IsDone = true;
                    FWTimerClean.ViewModel.IsDone = true;
                    FWTimerCopy.ViewModel.IsDone = true;
                    FWDisconnectUSB.ViewModel.IsCurrent = true;
                    CountDown = 60;
                    timer.Start();
                    break;
                case FirmwareUpdateSteps.PowerOff:
                    FWEnter.ViewModel.IsDone = true;
                    FWTimerSaveRTDB.ViewModel.IsDone = true;
                    FWRestartToUsb.ViewModel.IsDone = true;
                    FWTimerClean.ViewModel.IsDone = true;
                    FWTimerCopy.ViewModel.IsDone = true;
                    FWDisconnectUSB.ViewModel.IsDone = true;
                    FWPowerUnitOFF.ViewModel.IsCurrent = true;
                    CountDown = 2;
                    timer.Start();
                    break;
                case FirmwareUpdateSteps.Updating:
                    FWEnter.ViewModel.IsDone = true;
                    FWTimerSaveRTDB.ViewModel.IsDone = true;
                    FWRestartToUsb.ViewModel.IsDone = true;
                    FWTimerClean.ViewModel.IsDone = true;
                    FWTimerCopy.ViewModel.IsDone = true;
                    FWDisconnectUSB.ViewModel.IsDone = true;
                    FWPowerUnitOFF.ViewModel.IsDone = true;
                    FWTimerWaitUpdate.ViewModel.IsCurrent = true;
                    CountDown = 60;
                    timer.Start();
                    break;
                case FirmwareUpdateSteps.ConnectUSB:
                    FWEnter.ViewModel.IsDone = true;
                    FWTimerSaveRTDB.ViewModel.IsDone = true;
                    FWRestartToUsb.ViewModel.IsDone = true;
                    FWTimerClean.ViewModel.IsDone = true;
                    FWTimerCopy.ViewModel.IsDone = true;
                    FWDisconnectUSB.ViewModel.IsDone = true;
                    FWPowerUnitOFF.ViewModel.IsDone = true;
                    FWTimerWaitUpdate.ViewModel.IsDone = true;
                    FWConnectUSB.ViewModel.IsCurrent = true;
                    CountDown = 5;
                    timer.Start();
                    break;
                case FirmwareUpdateSteps.LoadRtdb:
                    FWEnter.ViewModel.IsDone = true;
                    FWTimerSaveRTDB.ViewModel.IsDone = true;
                    FWRestartToUsb.ViewModel.IsDone = true;
                    FWTimerClean.ViewModel.IsDone = true;
                    FWTimerCopy.ViewModel.IsDone = true;
                    FWDisconnectUSB.ViewModel.IsDone = true;
                    FWPowerUnitOFF.ViewModel.IsDone = true;
                    FWTimerWaitUpdate.ViewModel.IsDone = true;
                    FWConnectUSB.ViewModel.IsDone = true;
                    FWTimerLoadRTDB.ViewModel.IsCurrent = true;
                    // 50 ticks, matched in DoWork against the 30 s and 3 s sleeps plus the import
                    // time.
                    CountDown = 50;
                    timer.Start();
                    break;
                case FirmwareUpdateSteps.Finish:
                    FWEnter.ViewModel.IsDone = true;
                    FWTimerSaveRTDB.ViewModel.IsDone = true;
                    FWRestartToUsb.ViewModel.IsDone = true;
                    FWTimerClean.ViewModel.IsDone = true;
                    FWTimerCopy.ViewModel.IsDone = true;
                    FWDisconnectUSB.ViewModel.IsDone = true;
                    FWPowerUnitOFF.ViewModel.IsDone = true;
                    FWTimerWaitUpdate.ViewModel.IsDone = true;
                    FWConnectUSB.ViewModel.IsDone = true;
                    FWTimerLoadRTDB.ViewModel.IsDone = true;
                    FWFinish.ViewModel.IsCurrent = true;
                    CountDown = 5;
                    timer.Start();
                    break;
                default:
                    // An unlisted step throws before currentstep changes; through
                    // Dispatcher.Invoke the exception reaches the worker.
                    throw new ArgumentOutOfRangeException();
            }
            currentstep = step;
        }

        /// <summary>
        /// Runs once a second on the UI thread. It decrements CountDown and writes the new value
        /// into the current step's indicator: SaveRtdb, starting from 5, shows 4, 3, 2, 1, and on
        /// the fifth tick it reaches 0 and the finished text replaces it. At zero it releases the
        /// worker and stops the timer.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            switch (currentstep)
            {
                case FirmwareUpdateSteps.SaveRtdb:
                    this.FWTimerSaveRTDB.ViewModel.Message = string.Format(Properties.Resources.FirmwareUpdate_Step_SavingRTDB, --this.CountDown);
                    break;
                case FirmwareUpdateSteps.Restart:
                    // Restart, DisconnectUSB and ConnectUSB show no number; the dot count follows
                    // the parity. For example, 60 becomes 59, which is odd and shows two dots,
                    // then 58 shows one.
                    this.FWRestartToUsb.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_RestartingToUsb + (--this.CountDown % 2 == 0 ? "." : "..");
                    break;
                case FirmwareUpdateSteps.Clean:
                    this.FWTimerClean.ViewModel.Message = string.Format(Properties.Resources.FirmwareUpdate_Step_Cleaning, --this.CountDown);
                    break;
                case FirmwareUpdateSteps.Copy:
                    this.FWTimerCopy.ViewModel.Message = string.Format(Properties.Resources.FirmwareUpdate_Step_Copying, --this.CountDown);
                    break;
                case FirmwareUpdateSteps.Updating:
                    this.FWTimerWaitUpdate.ViewModel.Message = string.Format(Properties.Resources.FirmwareUpdate_Step_Updating, --this.CountDown);
                    break;
                case FirmwareUpdateSteps.LoadRtdb:
                    this.FWTimerLoadRTDB.ViewModel.Message = string.Format(Properties.Resources.FirmwareUpdate_Step_LoadingRTDB, --this.CountDown);
                    break;
                case FirmwareUpdateSteps.DisconnectUSB:
                    this.FWDisconnectUSB.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_DisconnectingUSB + (--this.CountDown % 2 == 0 ? "." : "..");
                    break;
                case FirmwareUpdateSteps.ConnectUSB:
                    this.FWConnectUSB.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_ConnectingUSB + (--this.CountDown % 2 == 0 ? "." : "..");
                    break;
                // Any other step, PowerOff and Finish among them, only counts down and keeps its
                // text.
                default://PowerOff
                    this.CountDown--;
                    break;
            }

            // An equality test, which holds because every SetStepView case that starts the timer
            // sets CountDown to at least 2.
            if (CountDown == 0)
            {
                switch (currentstep)
                {
                    case FirmwareUpdateSteps.SaveRtdb:
                        this.FWTimerSaveRTDB.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_SavedRTDB;
                        break;
                    case FirmwareUpdateSteps.Restart:
                        this.FWRestartToUsb.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_RestartedToUsb;
                        break;
                    case FirmwareUpdateSteps.Clean:
                        this.FWTimerClean.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_Cleaned;
                        break;
                    case FirmwareUpdateSteps.Copy:
                        this.FWTimerCopy.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_Copied;
                        break;
                    case FirmwareUpdateSteps.DisconnectUSB:
                        this.FWDisconnectUSB.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_DisconnectedUSB;
                        break;
                    case FirmwareUpdateSteps.Updating:
                        this.FWTimerWaitUpdate.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_Updated;
                        break;
                    case FirmwareUpdateSteps.ConnectUSB:
                        this.FWConnectUSB.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_ConnectedUSB;
                        break;
                    case FirmwareUpdateSteps.LoadRtdb:
                        this.FWTimerLoadRTDB.ViewModel.Message = Properties.Resources.FirmwareUpdate_Step_LoadedRTDB;
                        break;
                }
                // Releases the worker's wait loop; the timer stays stopped until the next
                // SetStepView starts it.
                this.WaitNextStep = false;
                timer.Stop();
            }
        }
    }
}
