/*
 * The splash window binds its view model, closes on HideWindow, offers two languages and starts
 * the program download for the typed version.
 */
using System.Windows;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.View
{
    /// <summary>The first window: the units found, demo mode, the language and the program update.</summary>
    public partial class SplashWindow : Window
    {
        private readonly ISplashViewModel viewModel;

        public SplashWindow(ISplashViewModel splashViewModel)
        {
            InitializeComponent();
            viewModel = splashViewModel;
            DataContext = splashViewModel;
            splashViewModel.HideWindow += Close;
            languages.ItemsSource = new[] { "en", "ru-RU" };
            // The saved culture is selected before the handler is attached, so the initial
            // selection does not trigger a language change.
            languages.SelectedItem = Settings.Default.UICulture;
            languages.SelectionChanged += splashViewModel.Combo_SelectedLanguage;
        }

        private async void UpdateClick(object sender, RoutedEventArgs e)
        {
            // Both panels are made visible before the download is awaited, so its progress shows
            // while it runs.
            viewModel.ShowUpdate = Visibility.Visible;
            viewModel.ShowProgressValue = Visibility.Visible;
            await viewModel.DownloadNewVersion(version.Text);
        }
    }
}
