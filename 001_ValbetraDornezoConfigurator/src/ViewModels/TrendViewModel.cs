/*
 * One trend line of the plot: its title, parameter, colour and tooltip are fixed at construction,
 * and only visibility changes, starting as shown. As a citizen, each trend registers with the
 * policeman under its id.
 */
using System.Windows.Media;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>One trend of the plot: its title, colour, and whether it is shown.</summary>
    public class TrendViewModel : CitizenViewModel
    {
        private bool isVisible = true;

        public TrendViewModel(string title, ParameterNames parameter, Color color, CitizenId id, string toolTip = null)
            : base(id)
        {
            Title = title;
            Parameter = parameter;
            Color = color;
            // A null tooltip falls back to the title; an empty string is kept as given.
            ToolTip = toolTip ?? title;
        }

        public string Title { get; }

        public ParameterNames Parameter { get; }

        public Color Color { get; }

        public string ToolTip { get; }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }
    }
}
