/*
 * Maps three radio buttons to the program on a demand-mode view model. The checked handler also
 * runs when the data context changes, so a newly attached view model gets the current selection at
 * once.
 */
using System.Windows;
using System.Windows.Controls;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for DemandModeControl.xaml
    /// </summary>
    public partial class DemandModeControl : UserControl
    {
        public DemandModeControl()
        {
            InitializeComponent();
            DataContextChanged += DemandModeControl_DataContextChanged;
        }

        private void DemandModeControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Passing nulls is fine because the handler ignores both arguments.
            RadioButton_Checked(null, null);
        }

        private DemandModeViewModel ViewModel
        {
            get
            {
                // Is null for any other data context, which makes the handler do nothing.
                return DataContext as DemandModeViewModel;
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.Program = GetProgram(rbA1.IsChecked, rbA2.IsChecked, rbA3.IsChecked);
            }
        }

        private DemandModePrograms GetProgram(bool? a1, bool? a2, bool? a3)
        {
            // A2 wins over A3. A1 is the fallback when neither is checked or IsChecked is null, so
            // a1 itself is never read.
            if (a2.HasValue && a2.Value)
            {
                return DemandModePrograms.A2;
            }
            
            if (a3.HasValue && a3.Value)
            {
                return DemandModePrograms.A3;
            }

            return DemandModePrograms.A1;
        }
    }
}
