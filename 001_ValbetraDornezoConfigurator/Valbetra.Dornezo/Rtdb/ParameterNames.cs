/*
 * Names every parameter the program handles. They serve as keys in the database definition, the
 * database rows, the history log records and the values read from RTDB files.
 */
namespace Valbetra.Dornezo.Rtdb
{
    /// <summary>
    /// Import maps file names to members with case-sensitive Enum.Parse, so renaming a member stops
    /// files that spell the old name from loading. The members after BOARD_CMD_RST have no
    /// RtdbConstStorage entry, so Find returns null for them and indexing RealTimeDataBase with
    /// them throws.
    /// </summary>
    public enum ParameterNames
    {
        // Identification
        CustomerId,
        SystemType,
        RtdbGenerationId,
        FirmwareVersion,
        SerialNumber,
        HAC1Version,
        HAC1IsPresent,
        BypassState,

        // Measured values
        HALByp_F,
        HALByp_R,
        HALDI1,
        HALDI2,
        RamIdxT1,
        RamIdxT2,
        RamIdxT3,
        RamIdxT4,
        RamIdxT5,
        HALPressIN1,
        HALPressIN2,
        HALTaho1,
        HALTaho2,
        HACRh3Corrected,
        HACVOC_Val,
        HAC_CO2_Val,
        H2O2_Preheater_Advance_Value,

        // Settings and commands
        prmUnitMode,
        prmNightModeStartHour,
        prmNightModeStartMin,
        prmNightModeEndHour,
        prmNightModeEndMin,
        OutdoorTempLimit,
        DefrostTempLowLimit,
        DefrostTempUpLimit,
        DefrostEffLimit,
        DefrostMinTimeBefore,
        DefrostMinTime,
        OpenDOor1UsageMode,
        OpenDOor2UsageMode,
        BOARD_CMD_RST,

        // History log values that the unit's database holds under the names above
        RamIdxRh3Corrected,
        VOC,
        HACCO2Val,
        PreheaterDutyCycle
    }
}
