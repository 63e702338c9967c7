/*
 * A password dialog: OK hands the typed password to the view model and accepts only if it yields
 * an account; SetViewModel must be called before OK is clicked.
 */
using System.Windows;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.View
{
    /// <summary>Asks for the password; closes with OK only for a password that opens an account.</summary>
    public partial class PasswordWindow : Window
    {
        private IPasswordViewModel viewModel;

        public PasswordWindow()
        {
            InitializeComponent();
        }

        public void SetViewModel(IPasswordViewModel passwordViewModel)
        {
            viewModel = passwordViewModel;
            DataContext = passwordViewModel;
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            viewModel.Password = passwordBox.Password;
            if (viewModel.GetAccount() != null)
            {
                // Setting DialogResult closes a dialog shown with ShowDialog; on a wrong password
                // the box is cleared and the window stays open for another try.
                DialogResult = true;
            }
            else
            {
                passwordBox.Clear();
            }
        }
    }
}
