/*
 * Keeps the night-mode switch and its start and end times in sync with the device's real-time
 * database. SetDepending subscribes to change events on the unit-mode word and on the four hour
 * and minute parameters, and turns them into IsNightModeEnable, StartTime and EndTime.
 * GetDepending names the same five parameters, and GetRtdbData turns the current properties back
 * into raw values for them. OnReset can instead load the three values from the customer settings.
 * Every property setter raises PropertyChanged, so each of these paths updates bound views.
 */
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class NightModeViewModel : SettingPartViewModel, IRtdbDependent, IRtdbUpdates
    {
		private readonly ISystemSettings systemSettings;
        public NightModeViewModel() : base(CitizenId.SettingNightMode, ResetSettingsAvailable.Allowed)
        {
			// Resolved from the shared container once, at construction, so OnReset can later read
			// customer defaults from it.
			systemSettings = Valbetra.Dornezo.Core.InstanceManager.Container.Resolve<ISystemSettings>();
        }

        private bool isNightModeEnable;
        public bool IsNightModeEnable
        {
            get
            {
                return isNightModeEnable;
            }
            set
            {
                isNightModeEnable = value;
                RaisePropertyChanged("IsNightModeEnable");
            }
        }

        private TimeSpan startTime;
        public TimeSpan StartTime
        {
            get
            {
                return startTime;
            }
            set
            {
                startTime = value;
                RaisePropertyChanged("StartTime");
            }
        }

        private TimeSpan endTime;
        public TimeSpan EndTime
        {
            get
            {
                return endTime;
            }
            set
            {
                endTime = value;
                RaisePropertyChanged("EndTime");
            }
        }

        /// <summary>
        /// Last unit mode read from the database. It starts at the enum's default value, so a first
        /// reading equal to that default leaves IsNightModeEnable unchanged.
        /// </summary>
        private UnitModes ramIdxUnitModeValue;
        public void SetDepending(DataManager dataManager)
        {
            dataManager.RamIdxUnitMode.Changed += () =>
            {
                var val = (UnitModes)(Int32)dataManager.RamIdxUnitMode.Value;
                // Only a changed mode re-derives the flag. The flag is set whenever the Night bit
                // is present, whatever other bits are set.
                if (ramIdxUnitModeValue != val)
                {
                    ramIdxUnitModeValue = val;
                    IsNightModeEnable = ((val & UnitModes.Night) == UnitModes.Night);
                }
            };

            // Hour and minute arrive as separate parameters, so each of the four handlers rebuilds
            // the time from both current values. For example, hour 22 and minute 30 give 22:30:00
            // whichever of the two changed last.
            dataManager.RomIdxNightModeStartHour.Changed += () =>
            {
                StartTime = new TimeSpan((int)dataManager.RomIdxNightModeStartHour.Value, (int)dataManager.RomIdxNightModeStartMin.Value, 0);
            };
            dataManager.RomIdxNightModeStartMin.Changed += () =>
            {
                StartTime = new TimeSpan((int)dataManager.RomIdxNightModeStartHour.Value, (int)dataManager.RomIdxNightModeStartMin.Value, 0);
            };
            dataManager.RomIdxNightModeEndHour.Changed += () =>
            {
                EndTime = new TimeSpan((int)dataManager.RomIdxNightModeEndHour.Value, (int)dataManager.RomIdxNightModeEndMin.Value, 0);
            };
            dataManager.RomIdxNightModeEndMin.Changed += () =>
            {
                EndTime = new TimeSpan((int)dataManager.RomIdxNightModeEndHour.Value, (int)dataManager.RomIdxNightModeEndMin.Value, 0);
            };
        }

        public IEnumerable<ParameterNames> GetDepending()
        {
            return new ParameterNames[]
            {
				ParameterNames.prmUnitMode,
				ParameterNames.prmNightModeStartHour,
				ParameterNames.prmNightModeStartMin,
				ParameterNames.prmNightModeEndHour,
				ParameterNames.prmNightModeEndMin
            };
        }

        /// <summary>
        /// The unit-mode entry is one of two fixed words, picked only by IsNightModeEnable. Each
        /// time is split back into whole hours and minutes, so 22:30 is sent as 22 and 30.
        /// </summary>
        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            //UnitMode
            return new ParameterRawData[]
            {
				new ParameterRawData(ParameterNames.prmUnitMode, RtdbDataConverter.ToRaw((uint)(IsNightModeEnable ? 32 : 32800)))
				, new ParameterRawData(ParameterNames.prmNightModeStartHour, RtdbDataConverter.ToRaw((uint)this.StartTime.Hours))
				, new ParameterRawData(ParameterNames.prmNightModeStartMin, RtdbDataConverter.ToRaw((uint)this.StartTime.Minutes))
				, new ParameterRawData(ParameterNames.prmNightModeEndHour, RtdbDataConverter.ToRaw((uint)this.EndTime.Hours)),
				new ParameterRawData(ParameterNames.prmNightModeEndMin, RtdbDataConverter.ToRaw((uint)this.EndTime.Minutes))
            };
        }

        public override void OnReset()
        {
            // Only customer reset type 1 applies values; for any other type the current values are
            // kept. TimeSpan.Parse throws on a string it cannot read, while "22:00" gives 22
            // hours.
            if (systemSettings.CustomerSettings.TypeReset == 1)
            {
                this.IsNightModeEnable = systemSettings.CustomerSettings.prmNightModeEnable;
                this.StartTime = TimeSpan.Parse(systemSettings.CustomerSettings.prmNightModeStart);
                this.EndTime = TimeSpan.Parse(systemSettings.CustomerSettings.prmNightModeEnd);
            }
        }
    }
}
