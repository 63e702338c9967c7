/*
 * Offers the digital input 1 modes as a selectable list with localized titles. It adds an enabled
 * flag that raises change notification for binding.
 */
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class Di1ViewModelManager: EnumViewModelManager<DigitalInput1Kind, Di1ItemViewModel>
    {
        private bool isEnabled;

        /// <summary>
        /// Disable is passed as the initial selection but is not in the item list. Selected
        /// therefore stays at its default until SetSelected finds a listed mode.
        /// </summary>
        public Di1ViewModelManager(): base(
            DigitalInput1Kind.Disable,
            new[] 
            {
                DigitalInput1Kind.FanStepZero,
                DigitalInput1Kind.FanStepOne,
                DigitalInput1Kind.FanStepTwo,
                DigitalInput1Kind.FanStepThree,
                DigitalInput1Kind.FanStepFour,
                DigitalInput1Kind.SmokeAlarm
            },
            GetTitle)
        {
            isEnabled = true;
        }

        /// <summary>
        /// The five fan steps and the smoke alarm map to localized resources. Any other value, such
        /// as Disable, falls back to its enum name.
        /// </summary>
        private static string GetTitle(DigitalInput1Kind value)
        {
            switch (value)
            {
                case DigitalInput1Kind.FanStepZero:
                    return Resources.SettingsTab_ExtOver_FanStepZero;

                case DigitalInput1Kind.FanStepOne:
                    return Resources.SettingsTab_ExtOver_FanStepOne;

                case DigitalInput1Kind.FanStepTwo:
                    return Resources.SettingsTab_ExtOver_FanStepTwo;

                case DigitalInput1Kind.FanStepThree:
                    return Resources.SettingsTab_ExtOver_FanStepThree;

                case DigitalInput1Kind.FanStepFour:
                    return Resources.SettingsTab_ExtOver_FanStepFour;

                case DigitalInput1Kind.SmokeAlarm:
                    return Resources.SettingsTab_ExtOver_SmokeAlarm;

                default:
                    return value.ToString();
            }
        }

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            // The setter raises notification on every assignment, even when the value is
            // unchanged.
            set
            {
                isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }
    }
}
