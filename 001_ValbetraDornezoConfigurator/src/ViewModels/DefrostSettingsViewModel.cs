/*
 * Exposes six defrost range settings for binding, keeps them in step with the real-time database
 * and encodes them back into raw parameters. Five settings are taken as-is from the resolved
 * customer settings, while minimum efficiency is rebuilt as a new RangeSettingViewModel from the
 * customer setting's minimum, maximum, value and enabled flag. SetDepending wires each data
 * manager parameter's Changed event to overwrite the matching Value. GetRtdbData reads whatever
 * values are current at the moment it is enumerated.
 */
using System.Collections.Generic;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Unity;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Settings page for the defrost limits; the same six parameters are listed in GetDepending,
    /// subscribed in SetDepending and written in GetRtdbData, so all three must change together.
    /// </summary>
    public class DefrostSettingsViewModel: SettingPartViewModel, IRtdbDependent, IRtdbUpdates
    {
        private readonly RangeSettingViewModel outdorTempLimit;
        private readonly RangeSettingViewModel exhaustTempLowLimit;
        private readonly RangeSettingViewModel exhaustTempUpLimit;
        private readonly RangeSettingViewModel minEfficiency;
        private readonly RangeSettingViewModel minTimeBeforeDefrost;
        private readonly RangeSettingViewModel minDefrostTime;
        private readonly ISystemSettings systemSettings;
        
        public DefrostSettingsViewModel(): base(CitizenId.SettingDefrost, ResetSettingsAvailable.Allowed)
        {
            // Resolve fails if no ISystemSettings is registered in the container before this page
            // is constructed.
            this.systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            this.outdorTempLimit = systemSettings.CustomerSettings.OutdorTempLimit;
            this.exhaustTempLowLimit = systemSettings.CustomerSettings.ExhaustTempLowLimit;
            this.exhaustTempUpLimit = systemSettings.CustomerSettings.ExhaustTempUpLimit;
            // The four fields are copied once here, so later changes to the customer setting's
            // MinEfficiency do not reach this object. It also gets Exponent 0.05 and a two-decimal
            // display format.
            this.minEfficiency = new RangeSettingViewModel
            {
                Minimum = systemSettings.CustomerSettings.MinEfficiency.Minimum,
                Maximum = systemSettings.CustomerSettings.MinEfficiency.Maximum,
                Value = systemSettings.CustomerSettings.MinEfficiency.Value,
                IsEnabled = systemSettings.CustomerSettings.MinEfficiency.IsEnabled,
                Exponent = 0.05,
                ValueFormat = "0.00"
            };
            this.minTimeBeforeDefrost = systemSettings.CustomerSettings.MinTimeBeforeDefrost;
            this.minDefrostTime = systemSettings.CustomerSettings.MinDefrostTime;
        }
        
        public RangeSettingViewModel OutdorTempLimit
        {
            get { return outdorTempLimit;}
        }

        public RangeSettingViewModel ExhaustTempLowLimit
        {
            get { return exhaustTempLowLimit; }
        }

        public RangeSettingViewModel ExhaustTempUpLimit
        {
            get { return exhaustTempUpLimit; }
        }

        public RangeSettingViewModel MinEfficiency
        {
            get { return minEfficiency; }
        }

        public RangeSettingViewModel MinTimeBeforeDefrost
        {
            get { return minTimeBeforeDefrost; }
        }

        public RangeSettingViewModel MinDefrostTime
        {
            get { return minDefrostTime; }
        }

        /// <summary>
        /// Call this once per data manager, because each call adds another set of handlers and none
        /// is ever removed. Each handler copies the parameter's current value into the bound
        /// setting, so database changes overwrite user edits.
        /// </summary>
        public void SetDepending(DataManager dataManager)
        {
            dataManager.OutdoorTempLimit.Changed += () => { outdorTempLimit.Value = dataManager.OutdoorTempLimit.Value; };
            dataManager.DefrostTempLowLimit.Changed += () => { exhaustTempLowLimit.Value = dataManager.DefrostTempLowLimit.Value; };
            dataManager.DefrostTempUpLimit.Changed += () => { exhaustTempUpLimit.Value = dataManager.DefrostTempUpLimit.Value; };
            dataManager.DefrostEffLimit.Changed += () => { minEfficiency.Value = dataManager.DefrostEffLimit.Value; };
            dataManager.DefrostMinTimeBefore.Changed += () => { minTimeBeforeDefrost.Value = dataManager.DefrostMinTimeBefore.Value; };
            dataManager.DefrostMinTime.Changed += () => { minDefrostTime.Value = dataManager.DefrostMinTime.Value; };
        }

        /// <summary>
        /// A new array is returned on each call; its order matches the yields in GetRtdbData.
        /// </summary>
        public IEnumerable<ParameterNames> GetDepending()
        {
            return new[]
            {
                ParameterNames.OutdoorTempLimit,
                ParameterNames.DefrostTempLowLimit,
                ParameterNames.DefrostTempUpLimit,
                ParameterNames.DefrostEffLimit,
                ParameterNames.DefrostMinTimeBefore,
                ParameterNames.DefrostMinTime
            };
        }

        /// <summary>
        /// Yields in the same order as GetDepending; the casts pick which ToRaw overload encodes
        /// each value.
        /// </summary>
        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            yield return new ParameterRawData(ParameterNames.OutdoorTempLimit, RtdbDataConverter.ToRaw(outdorTempLimit.Value));
            yield return new ParameterRawData(ParameterNames.DefrostTempLowLimit, RtdbDataConverter.ToRaw(exhaustTempLowLimit.Value));
            // This value and both times are cast to uint before encoding, which selects the
            // unsigned ToRaw overload. The outdoor limit, lower exhaust limit and efficiency keep
            // Value's own type.
            yield return new ParameterRawData(ParameterNames.DefrostTempUpLimit, RtdbDataConverter.ToRaw((uint) exhaustTempUpLimit.Value));
            yield return new ParameterRawData(ParameterNames.DefrostEffLimit, RtdbDataConverter.ToRaw(minEfficiency.Value));
            yield return new ParameterRawData(ParameterNames.DefrostMinTimeBefore, RtdbDataConverter.ToRaw((uint) minTimeBeforeDefrost.Value));
            yield return new ParameterRawData(ParameterNames.DefrostMinTime, RtdbDataConverter.ToRaw((uint) minDefrostTime.Value));
        }
    }
}
