/*
 * One step of a firmware upgrade as shown to the user: its message, and whether it is the current
 * step or a finished one. Each setter stores the value and raises its change notification, even
 * when the value has not changed.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class FirmwareStepViewModel : ViewModelLocal
    {
        private string message;
        private bool isCurrent;
        private bool isDone;

        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                RaisePropertyChanged("Message");
            }
        }

        public bool IsCurrent
        {
            get { return isCurrent; }
            set
            {
                isCurrent = value;
                RaisePropertyChanged("IsCurrent");
            }
        }

        public bool IsDone
        {
            get { return isDone; }
            set
            {
                isDone = value;
                RaisePropertyChanged("IsDone");
            }
        }
    }
}
