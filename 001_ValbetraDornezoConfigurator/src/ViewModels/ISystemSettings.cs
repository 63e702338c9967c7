/*
 * Describes the settings store and the data it loads. ISystemSettings gives the customer settings,
 * the known unit types and the chosen unit, and turns a unit's default parameters into raw data.
 * CustomerSettings carries the reset type, the service password, the night mode and digital input
 * override values, and the ranges for the temperature, efficiency and defrost limits. UnitSettings
 * pairs a unit id with its full name.
 */
using System.Collections.Generic;
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface ISystemSettings
    {
        CustomerSettings CustomerSettings { get; }

        IEnumerable<UnitSettings> UnitsSettings { get; }

        int CurrentUnit { get; set; }

        bool IsDemoSettings { get; set; }

        UnitSettings GetUnitSettings(int id);

        IEnumerable<ParameterWithRange> OpenUnitDefaultSettings(string unitName);

        ParameterRawData[] GetParameterRawData(IEnumerable<ParameterWithRange> parameterWithRanges);
    }

    /// <summary>The customer's defaults and limits, from CustomerSettings.xml.</summary>
    public class CustomerSettings
    {
        /// <summary>How the pages reset (see their OnReset); 1 takes the customer's values below.</summary>
        public int TypeReset { get; set; }

        /// <summary>The password that opens the service role.</summary>
        public string ServicePassword { get; set; }

        public bool prmNightModeEnable { get; set; }

        /// <summary>
        /// The night mode start and end are held as text, not as times, so any parsing happens
        /// where they are used.
        /// </summary>
        public string prmNightModeStart { get; set; }

        public string prmNightModeEnd { get; set; }

        public uint prmDI1OverrideUsingMode { get; set; }

        public uint prmDI2OverrideUsingMode { get; set; }

        public RangeSettingViewModel OutdorTempLimit { get; set; }

        public RangeSettingViewModel ExhaustTempLowLimit { get; set; }

        public RangeSettingViewModel ExhaustTempUpLimit { get; set; }

        public RangeSettingViewModel MinEfficiency { get; set; }

        public RangeSettingViewModel MinTimeBeforeDefrost { get; set; }

        public RangeSettingViewModel MinDefrostTime { get; set; }
    }

    /// <summary>A unit type, from its Unit_*.xml file.</summary>
    public class UnitSettings
    {
        public int UnitId { get; set; }

        public string FullUnitName { get; set; }
    }
}
