/*
 * Holds the status bar's state: whether the unit is connected, which other code sets through
 * IsConnected, and whether the program runs in demo mode. The constructor subscribes to the
 * container's INotifier and turns IsDemo on at a DemoEvent. Other event types are ignored, and
 * nothing here turns IsDemo off again.
 */
using Unity;
using Valbetra.Dornezo.Core;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>What the status bar shows: the connection to the unit, and demo mode.</summary>
    public class GeneralInformationViewModel : ViewModelLocal, IGeneralInformationViewModel
    {
        private bool isConnected;
        private bool isDemo;

        public GeneralInformationViewModel()
        {
            InstanceManager.Container.Resolve<INotifier>().Informed += (eventType, args) =>
            {
                if (eventType == ApplicationEventTypes.DemoEvent)
                {
                    IsDemo = true;
                }
            };
        }

        public bool IsConnected
        {
            get { return isConnected; }
            set
            {
                isConnected = value;
                RaisePropertyChanged("IsConnected");
            }
        }

        public bool IsDemo
        {
            get { return isDemo; }
            private set
            {
                isDemo = value;
                RaisePropertyChanged("IsDemo");
            }
        }
    }
}
