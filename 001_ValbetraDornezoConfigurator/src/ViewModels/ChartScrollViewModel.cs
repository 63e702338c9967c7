using System;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// The chart's page of 20 rows. Moving it, and every new row count, raises Scrolled (load the
    /// page) and Slide (label it) for the page shown.
    /// </summary>
    public class ChartScrollViewModel : ViewModelLocal
    {
        public const int PageSize = 20;
        private int maximum;
        private int position;

        public event Action<int> Scrolled;

        public event Action<int> Slide;

        /// <summary>The last page.</summary>
        public int Maximum
        {
            get { return maximum; }
            private set
            {
                maximum = value;
                RaisePropertyChanged("Maximum");
            }
        }

        /// <summary>The page shown.</summary>
        public int Position
        {
            get { return position; }
            set
            {
                position = value;
                RaisePropertyChanged("Position");
                Show();
            }
        }

        public void Update(int count)
        {
            Maximum = Math.Max(0, (count - 1) / PageSize);
            Position = Math.Min(position, Maximum);
        }

        private void Show()
        {
            var scrolled = Scrolled;
            if (scrolled != null)
            {
                scrolled(position);
            }

            var slide = Slide;
            if (slide != null)
            {
                slide(position);
            }
        }
    }
}
