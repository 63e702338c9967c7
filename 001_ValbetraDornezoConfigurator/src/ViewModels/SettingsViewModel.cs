/*
 * Drives the settings pages and the week program editor. SettingsViewModel creates the night mode,
 * defrost and external override parts and lists them in Parts. Its commands turn a part's data
 * into raw parameter data and raise WriteRequest, reset one part, or raise ReadRequest. Nothing
 * here talks to the unit itself, so a subscriber must act on those events.
 * WeekProgramEditorViewModel keeps the chosen fan speed and the hours in view, and
 * DemandModeViewModel keeps the chosen program.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>The settings pages, each written to the unit (Write) and reset (Reset) on its own.</summary>
    public class SettingsViewModel : ViewModelLocal
    {
        public SettingsViewModel()
        {
            NightMode = new NightModeViewModel();
            Defrost = new DefrostSettingsViewModel();
            ExternalOverride = new ExternalOverrideSettingsViewModel();
            // Parts holds the same instances as the three properties, so a change made through
            // either is seen in both.
            Parts = new SettingPartViewModel[] { NightMode, Defrost, ExternalOverride };
            WeekProgramEditorViewModel = new WeekProgramEditorViewModel();
            // The command parameter must be an IRtdbUpdates; its data is gathered into an array
            // before WriteRequest is raised, and a null parameter throws.
            WriteCommand = new RelayCommand<IRtdbUpdates>(part => RaiseWriteRequest(part.GetRtdbData().ToArray()));
            ResetCommand = new RelayCommand<SettingPartViewModel>(part => part.OnReset());
            ReadCommand = new RelayCommand(RaiseReadRequest);
        }

        public event Action<ParameterRawData[]> WriteRequest;

        /// <summary>Asks for the unit's values to be shown again on every page.</summary>
        public event Action ReadRequest;

        public NightModeViewModel NightMode { get; }

        public DefrostSettingsViewModel Defrost { get; }

        public ExternalOverrideSettingsViewModel ExternalOverride { get; }

        public IEnumerable<SettingPartViewModel> Parts { get; }

        public WeekProgramEditorViewModel WeekProgramEditorViewModel { get; }

        public ICommand WriteCommand { get; }

        public ICommand ResetCommand { get; }

        public ICommand ReadCommand { get; }

        public void WeekProgramEditorSet4Hours()
        {
            WeekProgramEditorViewModel.Set4Hours();
        }

        private void RaiseWriteRequest(ParameterRawData[] data)
        {
            // The handler is copied first so that a subscriber removed on another thread between
            // the check and the call cannot cause a call on null; with no subscriber the request
            // is dropped.
            var handler = WriteRequest;
            if (handler != null)
            {
                handler(data);
            }
        }

        private void RaiseReadRequest()
        {
            var handler = ReadRequest;
            if (handler != null)
            {
                handler();
            }
        }
    }

    /// <summary>The week program editor: the fan speed being drawn and the hours in view.</summary>
    public class WeekProgramEditorViewModel : ViewModelLocal
    {
        private int speed;
        /// <summary>
        /// The editor starts by showing 24 hours; Set4Hours is the only code shown that changes it,
        /// and nothing here sets it back.
        /// </summary>
        private int hoursInView = 24;

        public WeekProgramEditorViewModel()
        {
            // Convert.ToInt32 takes the parameter as the view passes it, so the string "2" and the
            // number 2 both give speed 2, null gives 0, and text that is not a number throws.
            SetSpeedCommand = new RelayCommand<object>(parameter => Speed = Convert.ToInt32(parameter));
        }

        public ICommand SetSpeedCommand { get; }

        public int Speed
        {
            get { return speed; }
            private set
            {
                speed = value;
                RaisePropertyChanged("Speed");
            }
        }

        public int HoursInView
        {
            get { return hoursInView; }
            private set
            {
                hoursInView = value;
                RaisePropertyChanged("HoursInView");
            }
        }

        public void Set4Hours()
        {
            HoursInView = 4;
        }
    }

    public class DemandModeViewModel : ViewModelLocal
    {
        private DemandModePrograms program;

        public DemandModePrograms Program
        {
            get { return program; }
            set
            {
                program = value;
                RaisePropertyChanged("Program");
            }
        }
    }
}
