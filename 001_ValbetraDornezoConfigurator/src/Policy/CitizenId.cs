namespace Valbetra.Dornezo.Configurator.Policy
{
    /// <summary>
    /// The parts whose use the account's role decides. The Trand ids double as indexes of the plot's
    /// trends and series, in ChartViewModel's order.
    /// </summary>
    public enum CitizenId
    {
        TrandRamIdxT5 = 0,
        TrandRamIdxT1,
        TrandRamIdxT2,
        TrandRamIdxT3,
        TrandRamIdxT4,
        TrandHALPressIN1,
        TrandHALPressIN2,
        TrandHALTaho1,
        TrandHALTaho2,
        TrandRamIdxRh3Corrected,
        TrandVOC,
        TrandHACCO2Val,
        TrandPreheaterDutyCycle,
        TrandHALByp_F,
        TrandHALByp_R,
        TrandHALDI1,
        TrandHALDI2,

        SettingWeekProg11,
        SettingFilter,
        SettingDateTime,
        SettingAfterheat,
        SettingTcpIp,
        SettingUnitType,
        SettingUnitSettings,
        SettingBypass,
        SettingAutoSetpointDemand,
        SettingExternalOverride,
        SettingFanSteps,
        SettingDefrost,
        SettingNightMode,
        SettingPlot,

        TestBypass,
        TestPreheat,

        TabPlot,
        TabSoftware,

        SoftwareUpdateFunction
    }

    public enum ResetSettingsAvailable
    {
        Allowed
    }
}
