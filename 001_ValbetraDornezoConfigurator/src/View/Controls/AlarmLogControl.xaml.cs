/*
 * Code-behind for a user control. Its constructor loads the XAML-declared content, and its
 * selection-changed and loaded handlers have empty bodies.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for AlarmLogControl.xaml
    /// </summary>
    public partial class AlarmLogControl : UserControl
    {
        public AlarmLogControl()
        {
            // Builds the elements declared in the XAML, which must be done before any named
            // element is used.
            InitializeComponent();
        }

        private void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
