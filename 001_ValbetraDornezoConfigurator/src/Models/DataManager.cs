/*
 * Wraps chosen rows of the shared RealTimeDataBase in handlers, built once in the constructor.
 * Each handler receives the IRtdbRow object itself rather than a copy of its value. It therefore
 * holds the same row that later Read and Update calls change.
 */
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.Models
{
    /// <summary>The values the pages depend on, one handler each, over the unit's database.</summary>
    public class DataManager
    {
        public DataManager(RealTimeDataBase rtdb)
        {
            // The indexer throws KeyNotFoundException for a name missing from RtdbConstStorage, so
            // every name here needs an entry there. All thirteen single-row names below are
            // ReadWrite parameters.
            RamIdxUnitMode = new ParameterRtdbDataHandler(rtdb[ParameterNames.prmUnitMode]);
            RomIdxNightModeStartHour = new ParameterRtdbDataHandler(rtdb[ParameterNames.prmNightModeStartHour]);
            RomIdxNightModeStartMin = new ParameterRtdbDataHandler(rtdb[ParameterNames.prmNightModeStartMin]);
            RomIdxNightModeEndHour = new ParameterRtdbDataHandler(rtdb[ParameterNames.prmNightModeEndHour]);
            RomIdxNightModeEndMin = new ParameterRtdbDataHandler(rtdb[ParameterNames.prmNightModeEndMin]);
            OutdoorTempLimit = new ParameterRtdbDataHandler(rtdb[ParameterNames.OutdoorTempLimit]);
            DefrostTempLowLimit = new ParameterRtdbDataHandler(rtdb[ParameterNames.DefrostTempLowLimit]);
            DefrostTempUpLimit = new ParameterRtdbDataHandler(rtdb[ParameterNames.DefrostTempUpLimit]);
            DefrostEffLimit = new ParameterRtdbDataHandler(rtdb[ParameterNames.DefrostEffLimit]);
            DefrostMinTimeBefore = new ParameterRtdbDataHandler(rtdb[ParameterNames.DefrostMinTimeBefore]);
            DefrostMinTime = new ParameterRtdbDataHandler(rtdb[ParameterNames.DefrostMinTime]);
            // Property and parameter names differ here: DI1OverrideUsingMode wraps
            // OpenDOor1UsageMode, and DI2OverrideUsingMode wraps OpenDOor2UsageMode.
            DI1OverrideUsingMode = new ParameterRtdbDataHandler(rtdb[ParameterNames.OpenDOor1UsageMode]);
            DI2OverrideUsingMode = new ParameterRtdbDataHandler(rtdb[ParameterNames.OpenDOor2UsageMode]);
            // This is the only handler built from two rows, SystemType and BypassState, and both
            // are ReadOnly.
            SystemNumber = new SystemNumberRtdbDataHandler(rtdb[ParameterNames.SystemType], rtdb[ParameterNames.BypassState]);
        }

        /// <summary>
        /// Wraps prmUnitMode, whose bits are the UnitModes flags.
        /// </summary>
        public ParameterRtdbDataHandler RamIdxUnitMode { get; }

        public ParameterRtdbDataHandler RomIdxNightModeStartHour { get; }

        public ParameterRtdbDataHandler RomIdxNightModeStartMin { get; }

        public ParameterRtdbDataHandler RomIdxNightModeEndHour { get; }

        public ParameterRtdbDataHandler RomIdxNightModeEndMin { get; }

        public ParameterRtdbDataHandler OutdoorTempLimit { get; }

        public ParameterRtdbDataHandler DefrostTempLowLimit { get; }

        public ParameterRtdbDataHandler DefrostTempUpLimit { get; }

        public ParameterRtdbDataHandler DefrostEffLimit { get; }

        public ParameterRtdbDataHandler DefrostMinTimeBefore { get; }

        public ParameterRtdbDataHandler DefrostMinTime { get; }

        public ParameterRtdbDataHandler DI1OverrideUsingMode { get; }

        public ParameterRtdbDataHandler DI2OverrideUsingMode { get; }

        public SystemNumberRtdbDataHandler SystemNumber { get; }
    }
}
