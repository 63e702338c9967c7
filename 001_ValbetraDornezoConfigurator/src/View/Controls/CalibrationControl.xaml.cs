/*
 * Code-behind for a user control whose constructor only loads the layout and bindings declared in
 * its XAML.
 */
using System.Windows.Controls;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for CalibrationControl.xaml
    /// </summary>
    public partial class CalibrationControl : UserControl
    {
        public CalibrationControl()
        {
            InitializeComponent();
        }
    }
}
