/*
 * Choice lists for the settings pages: the two digital input kinds have the same members in the
 * same order, followed by the fireplace, housing, insulation and demand mode program choices.
 * Members number from 0 in the order listed, so reordering them changes their values.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public enum DigitalInput1Kind
    {
        Disable,
        FanStepZero,
        FanStepOne,
        FanStepTwo,
        FanStepThree,
        FanStepFour,
        SmokeAlarm
    }

    public enum DigitalInput2Kind
    {
        Disable,
        FanStepZero,
        FanStepOne,
        FanStepTwo,
        FanStepThree,
        FanStepFour,
        SmokeAlarm
    }

    public enum FireplaceInHouse
    {
        NotPresent,
        Present
    }

    public enum HousingKind
    {
        None,
        NonSocial,
        Social
    }

    public enum IsolationOfHouseKind
    {
        Default,
        Good,
        Poor
    }

    public enum DemandModePrograms
    {
        A1,
        A2,
        A3
    }
}
