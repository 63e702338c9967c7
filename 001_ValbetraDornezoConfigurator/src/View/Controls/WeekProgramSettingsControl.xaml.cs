/*
 * Code-behind for the week-program settings view, working through a SettingsViewModel DataContext.
 * It relays a routed command's parameter to the week-program editor's SetSpeedCommand and calls
 * WeekProgramEditorSet4Hours whenever visibility changes. Both paths do nothing when the
 * DataContext is not a SettingsViewModel or has no WeekProgramEditorViewModel.
 */
using System.Windows.Controls;
using Valbetra.Dornezo.Configurator.ViewModels;
using System.Windows.Input;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for WeekProgramSettingsControl.xaml
    /// </summary>
    public partial class WeekProgramSettingsControl : UserControl
    {
        public WeekProgramSettingsControl()
        {
            InitializeComponent();
            this.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(WeekProgramSettingsControl_IsVisibleChanged);
        }

        /// <summary>
        /// Passes e.Parameter on unchanged, so the editor's SetSpeedCommand receives the value
        /// chosen in the view.
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SettingsViewModel SetVm = this.DataContext as SettingsViewModel;
            if (SetVm != null)
            {
                if(SetVm.WeekProgramEditorViewModel != null)
                {
                    SetVm.WeekProgramEditorViewModel.SetSpeedCommand.Execute(e.Parameter);
                }
            }
        }

        /// <summary>
        /// NewValue is not checked, so this runs on both show and hide transitions.
        /// </summary>
        public void WeekProgramSettingsControl_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SettingsViewModel SetVm = this.DataContext as SettingsViewModel;
            if (SetVm != null)
            {
                if (SetVm.WeekProgramEditorViewModel != null)
                {
                    // Called on the settings view model itself; the editor check above only gates
                    // whether the call happens.
                    SetVm.WeekProgramEditorSet4Hours();
                }
            }
        }

        private void WeekProgramEditor_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {

        }
    }
}
