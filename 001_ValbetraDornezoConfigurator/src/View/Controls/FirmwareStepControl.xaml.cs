using System.Windows.Controls;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>One step of the firmware update: its message, marked while current and once done.</summary>
    public partial class FirmwareStepControl : UserControl
    {
        public FirmwareStepControl()
        {
            InitializeComponent();
            ViewModel = new FirmwareStepViewModel();
            LayoutRoot.DataContext = ViewModel;
        }

        public FirmwareStepViewModel ViewModel { get; }
    }
}
