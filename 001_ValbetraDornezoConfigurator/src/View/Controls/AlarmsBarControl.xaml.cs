/*
 * Code-behind for a user control whose constructor only loads the content declared in its XAML.
 */
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for AlarmsBarControl.xaml
    /// </summary>
    public partial class AlarmsBarControl : UserControl
    {
        public AlarmsBarControl()
        {
            InitializeComponent();
        }
    }
}
