/*
 * Every class the windows use comes from InstanceManager.Container. All registrations must
 * therefore finish before the first Resolve, which is why the splash window is created last.
 */
using System.Globalization;
using System.Threading;
using System.Windows;
using Unity;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.View;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator
{
    /// <summary>The start: registers the program's classes, applies the interface language, opens the splash window.</summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // This is set before any window exists, so resources load in the saved language. An
            // unknown culture name throws CultureNotFoundException here.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(Settings.Default.UICulture);

            var container = InstanceManager.Container;
            // This single storage instance is handed to every class that asks for
            // RtdbConstStorage, including each DeviceRunner.
            container.RegisterInstance(new RtdbConstStorage());
            // As a singleton, one RealTimeDataBase is shared, so DataManager's handlers and
            // everything else resolved see the same rows.
            container.RegisterSingleton<RealTimeDataBase>();
            container.RegisterSingleton<DataManager>();
            container.RegisterSingleton<IPoliceman, Policeman>();
            container.RegisterSingleton<INotifier, Notifier>();
            container.RegisterSingleton<ISystemSettings, SystemSettings>();
            container.RegisterSingleton<IGeneralInformationViewModel, GeneralInformationViewModel>();
            container.RegisterSingleton<IDatabaseViewModel, DatabaseViewModel>();
            container.RegisterSingleton<IConfiguratorViewModel, ConfiguratorViewModel>();
            container.RegisterSingleton<GeneralController>();
            // These three registrations give a new instance on each Resolve, unlike the singletons
            // above.
            container.RegisterType<IConfiguratorView, ConfiguratorView>();
            container.RegisterType<IPasswordViewModel, PasswordViewModel>();
            container.RegisterType<IDeviceRunner, DeviceRunner>();

            new SplashWindow(new SplashViewModel(container.Resolve<IDeviceRunner>())).Show();
        }
    }
}
