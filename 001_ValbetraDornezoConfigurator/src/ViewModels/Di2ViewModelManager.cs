/*
 * Offers the digital input 2 modes as a selectable list with localized titles. It adds an enabled
 * flag that raises change notification for binding.
 */
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class Di2ViewModelManager: EnumViewModelManager<DigitalInput2Kind, Di2ItemViewModel>
    {
        private bool isEnabled;

        /// <summary>
        /// Disable is passed as the initial selection but is not in the item list. Selected
        /// therefore stays at its default until SetSelected finds a listed mode.
        /// </summary>
        public Di2ViewModelManager(): base(
            DigitalInput2Kind.Disable,
            new[] 
            {
                DigitalInput2Kind.FanStepZero,
                DigitalInput2Kind.FanStepOne,
                DigitalInput2Kind.FanStepTwo,
                DigitalInput2Kind.FanStepThree,
                DigitalInput2Kind.FanStepFour,
                DigitalInput2Kind.SmokeAlarm
            },
            GetTitle)
        {
            isEnabled = true;
        }

        /// <summary>
        /// These cases reuse the same localized titles as digital input 1. Values outside the
        /// listed cases fall back to their enum name.
        /// </summary>
        private static string GetTitle(DigitalInput2Kind value)
        {
            switch (value)
            {
                case DigitalInput2Kind.FanStepZero:
                    return Resources.SettingsTab_ExtOver_FanStepZero;

                case DigitalInput2Kind.FanStepOne:
                    return Resources.SettingsTab_ExtOver_FanStepOne;

                case DigitalInput2Kind.FanStepTwo:
                    return Resources.SettingsTab_ExtOver_FanStepTwo;

                case DigitalInput2Kind.FanStepThree:
                    return Resources.SettingsTab_ExtOver_FanStepThree;

                case DigitalInput2Kind.FanStepFour:
                    return Resources.SettingsTab_ExtOver_FanStepFour;

                case DigitalInput2Kind.SmokeAlarm:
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
