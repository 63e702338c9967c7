/*
 * Builds every view model the configurator window binds to, once, in the constructor. Settings,
 * plot, software upgrade, demand mode and the two test parts are created directly. The database
 * and general information view models come from the shared Unity container, so they must be
 * registered there before this runs. The explicit IConfiguratorViewModel members expose the plot
 * and upgrade view models through their interfaces.
 */
using System.Collections.Generic;
using Unity;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Core;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>Everything the configurator window shows.</summary>
    public class ConfiguratorViewModel : ViewModelLocal, IConfiguratorViewModel
    {
        public ConfiguratorViewModel()
        {
            Settings = new SettingsViewModel();
            PlotViewModel = new PlotViewModel();
            SoftwareUpgrade = new SoftwareUpgradeViewModel();
            Database = InstanceManager.Container.Resolve<IDatabaseViewModel>();
            DemandMode = new DemandModeViewModel();
            GeneralInformation = InstanceManager.Container.Resolve<IGeneralInformationViewModel>();
            Tests = new[]
            {
                new TestPartViewModel(CitizenId.TestBypass, ResetSettingsAvailable.Allowed),
                new TestPartViewModel(CitizenId.TestPreheat, ResetSettingsAvailable.Allowed)
            };
        }

        public SettingsViewModel Settings { get; }

        public PlotViewModel PlotViewModel { get; }

        public SoftwareUpgradeViewModel SoftwareUpgrade { get; }

        public IDatabaseViewModel Database { get; }

        public DemandModeViewModel DemandMode { get; }

        public IGeneralInformationViewModel GeneralInformation { get; }

        public IEnumerable<TestPartViewModel> Tests { get; }

        IPlotViewModel IConfiguratorViewModel.Plot
        {
            get { return PlotViewModel; }
        }

        ISoftwareUpgradeViewModel IConfiguratorViewModel.Software
        {
            get { return SoftwareUpgrade; }
        }
    }
}
