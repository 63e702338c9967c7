/*
 * Holds a count and display strings describing a loaded history set. Each setter stores the value
 * and calls RaisePropertyChanged with the property's name, even when the value is unchanged, so
 * bound views refresh on every assignment.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public sealed class HistoryStatisticViewModel : ViewModelLocal
    {
        /// <summary>
        /// Fields start as 0 and null until a caller assigns them.
        /// </summary>
        private int entryCount;

        private string startTime;

        private string endTime;

        private string interval;

        private string loadTime;

        public int EntryCount
        {
            get { return this.entryCount; }

            set
            {
                this.entryCount = value;
                this.RaisePropertyChanged("EntryCount");
            }
        }

        public string StartTime
        {
            get { return this.startTime; }

            set
            {
                this.startTime = value;
                this.RaisePropertyChanged("StartTime");
            }
        }

        public string EndTime
        {
            get { return this.endTime; }

            set
            {
                this.endTime = value;
                this.RaisePropertyChanged("EndTime");
            }
        }

        public string LoadTime
        {
            get { return this.loadTime; }

            set
            {
                this.loadTime = value;
                this.RaisePropertyChanged("LoadTime");
            }
        }

        /// <summary>
        /// Kept as a string, so any formatting of the interval is done by whoever sets it.
        /// </summary>
        public string Interval
        {
            get { return this.interval; }

            set
            {
                this.interval = value;
                this.RaisePropertyChanged("Interval");
            }
        }
    }
}
