/*
 * Defines the unit's parameter table once and serves it by name. RealTimeDataBase builds one row
 * per entry and reads the register span the entries cover, and XmlRtdbHandler asks Find for a
 * parameter's type and access to decide whether an imported value may be written. ReadOnly and
 * ReadWrite build the entries with the access already fixed, so an entry's access is set only by
 * which helper builds it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Valbetra.Dornezo.Rtdb
{
    /// <summary>
    /// The definition of the unit's real-time database of this generation: each parameter's holding
    /// register address, value type and access. Every parameter takes two registers.
    /// </summary>
    public class RtdbConstStorage
    {
        /// <summary>
        /// ToDictionary on Name throws ArgumentException at construction if two entries share a
        /// name, so each name may appear once. Addresses step by two because each parameter takes
        /// two registers. RealTimeDataBase reads from the lowest address through the highest plus
        /// one: here 0 to 77, so 76 + 2 - 0 = 78 registers. It takes each row's words at offset and
        /// offset + 1, so entries must not overlap, and any gap between them is read too.
        /// </summary>
        private readonly Dictionary<ParameterNames, ParameterConfig> parameters = new[]
        {
            ReadOnly(ParameterNames.CustomerId, 0, ParameterType.UInt),
            ReadOnly(ParameterNames.SystemType, 2, ParameterType.UInt),
            ReadOnly(ParameterNames.RtdbGenerationId, 4, ParameterType.UInt),
            ReadOnly(ParameterNames.FirmwareVersion, 6, ParameterType.UInt),
            ReadOnly(ParameterNames.SerialNumber, 8, ParameterType.UInt),
            ReadOnly(ParameterNames.HAC1Version, 10, ParameterType.UInt),
            ReadOnly(ParameterNames.HAC1IsPresent, 12, ParameterType.UInt),
            ReadOnly(ParameterNames.BypassState, 14, ParameterType.UInt),
            ReadOnly(ParameterNames.HALByp_F, 16, ParameterType.UInt),
            ReadOnly(ParameterNames.HALByp_R, 18, ParameterType.UInt),
            ReadOnly(ParameterNames.HALDI1, 20, ParameterType.UInt),
            ReadOnly(ParameterNames.HALDI2, 22, ParameterType.UInt),
            ReadOnly(ParameterNames.RamIdxT1, 24, ParameterType.Float),
            ReadOnly(ParameterNames.RamIdxT2, 26, ParameterType.Float),
            ReadOnly(ParameterNames.RamIdxT3, 28, ParameterType.Float),
            ReadOnly(ParameterNames.RamIdxT4, 30, ParameterType.Float),
            ReadOnly(ParameterNames.RamIdxT5, 32, ParameterType.Float),
            ReadOnly(ParameterNames.HALPressIN1, 34, ParameterType.Float),
            ReadOnly(ParameterNames.HALPressIN2, 36, ParameterType.Float),
            ReadOnly(ParameterNames.HALTaho1, 38, ParameterType.Float),
            ReadOnly(ParameterNames.HALTaho2, 40, ParameterType.Float),
            ReadOnly(ParameterNames.HACRh3Corrected, 42, ParameterType.UInt),
            ReadOnly(ParameterNames.HACVOC_Val, 44, ParameterType.UInt),
            ReadOnly(ParameterNames.HAC_CO2_Val, 46, ParameterType.UInt),
            ReadOnly(ParameterNames.H2O2_Preheater_Advance_Value, 48, ParameterType.UInt),
            ReadWrite(ParameterNames.prmUnitMode, 50, ParameterType.UInt),
            ReadWrite(ParameterNames.prmNightModeStartHour, 52, ParameterType.UInt),
            ReadWrite(ParameterNames.prmNightModeStartMin, 54, ParameterType.UInt),
            ReadWrite(ParameterNames.prmNightModeEndHour, 56, ParameterType.UInt),
            ReadWrite(ParameterNames.prmNightModeEndMin, 58, ParameterType.UInt),
            ReadWrite(ParameterNames.OutdoorTempLimit, 60, ParameterType.Float),
            ReadWrite(ParameterNames.DefrostTempLowLimit, 62, ParameterType.Float),
            ReadWrite(ParameterNames.DefrostTempUpLimit, 64, ParameterType.UInt),
            ReadWrite(ParameterNames.DefrostEffLimit, 66, ParameterType.Float),
            ReadWrite(ParameterNames.DefrostMinTimeBefore, 68, ParameterType.UInt),
            ReadWrite(ParameterNames.DefrostMinTime, 70, ParameterType.UInt),
            ReadWrite(ParameterNames.OpenDOor1UsageMode, 72, ParameterType.UInt),
            ReadWrite(ParameterNames.OpenDOor2UsageMode, 74, ParameterType.UInt),
            ReadWrite(ParameterNames.BOARD_CMD_RST, 76, ParameterType.UInt)
        }.ToDictionary(p => p.Name);

        /// <summary>The generation a unit must report in RtdbGenerationId to match this definition.</summary>
        public uint DbGenerationId
        {
            // A constant, so it changes only together with this class and the table above.
            get { return 3; }
        }

        public IEnumerable<ParameterConfig> Parameters
        {
            // These are a dictionary's values. Callers that need address order sort them
            // themselves, as RealTimeDataBase does with OrderBy.
            get { return parameters.Values; }
        }

        /// <summary>The parameter's definition, or null for a name the unit's database does not hold.</summary>
        public ParameterConfig Find(ParameterNames name)
        {
            ParameterConfig config;
            // TryGetValue leaves config null on a miss, so log-only names such as VOC or
            // PreheaterDutyCycle return null instead of throwing. OnlyWritable relies on that to
            // skip them.
            parameters.TryGetValue(name, out config);
            return config;
        }

        /// <summary>
        /// OnlyWritable drops an imported value for any parameter built here, so a file never
        /// writes it.
        /// </summary>
        private static ParameterConfig ReadOnly(ParameterNames name, int address, ParameterType type)
        {
            return new ParameterConfig(name, address, type, ParameterAccess.ReadOnly);
        }

        /// <summary>
        /// Only entries built here survive OnlyWritable. To let a file set a parameter, its entry
        /// must be declared with this helper.
        /// </summary>
        private static ParameterConfig ReadWrite(ParameterNames name, int address, ParameterType type)
        {
            return new ParameterConfig(name, address, type, ParameterAccess.ReadWrite);
        }
    }
}
