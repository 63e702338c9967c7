/*
 * The main configurator window: it makes itself the application's main window, ticks a clock each
 * second and takes its view model through SetViewModel.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.View
{
    public interface IConfiguratorView
    {
        void SetViewModel(IConfiguratorViewModel viewModel);

        void Show();
    }

    /// <summary>The configurator window, the program's main window once the splash closes; its clock shows the time of day.</summary>
    public partial class ConfiguratorView : Window, IConfiguratorView
    {
        private readonly DispatcherTimer clockTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public ConfiguratorView()
        {
            InitializeComponent();
            Application.Current.MainWindow = this;
            // DispatcherTimer ticks on the window's thread, so the clock control is updated there
            // without marshalling.
            clockTimer.Tick += (sender, e) => clock.Update(DateTime.Now.TimeOfDay);
            clockTimer.Start();
        }

        public void SetViewModel(IConfiguratorViewModel viewModel)
        {
            // The software view model gets this window's Dispatcher before the binding is set.
            viewModel.Software.SetDispatcher(Dispatcher);
            DataContext = viewModel;
        }
    }
}
