/*
 * Code-behind for a WPF user control that holds a timer whose callback shows an attention message
 * box with an error-dialog title. It also listens for its own visibility changes, acting only when
 * its DataContext is an ExternalOverrideSettingsViewModel.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    using Resources = Configurator.Properties.Resources;
    
    public partial class ExternalOverrideSettingsControl : UserControl
    {
        /// <summary>
        /// Created in the constructor and read by nothing else here; its callback is ShowMessage.
        /// </summary>
        private System.Threading.Timer stateTimer;

        public ExternalOverrideSettingsControl()
        {
            InitializeComponent();
            System.Threading.TimerCallback TimerCB = new System.Threading.TimerCallback(ShowMessage);
            // Passing Timeout.Infinite for both due time and period leaves the timer stopped, so
            // ShowMessage runs only after something calls Change on it.
            stateTimer = new System.Threading.Timer(TimerCB, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ExternalOverrideSettingsControl_IsVisibleChanged);
        }

        public void ExternalOverrideSettingsControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The "as" cast gives null for a null or differently typed DataContext, and the
            // handler then does nothing.
            var vm = this.DataContext as ViewModels.ExternalOverrideSettingsViewModel;
            if (vm != null)
            {
                var Visible = (bool)e.NewValue;
            }
        }

        private void ShowMessage(object sender)
        {
            // Invoked by the System.Threading.Timer on a thread-pool thread, with the null state
            // given at construction.
            ViewModels.CustomMessageBox.Show(Configurator.Properties.Resources.ExtOverrideSettings_AttensionMessage, Configurator.Properties.Resources.ErrorMessageDialogTitel, MessageBoxButton.OK);
        }
    }
}
