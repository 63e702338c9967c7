/*
 * Declares the contracts between the configurator's view models and the code that uses them
 * through interfaces. Several of them expose events that ask for work, such as load, read, write
 * and update. Others have write-only properties for pushing values in, such as firmware versions,
 * the reading state or splash visibility. IConfiguratorViewModel ties the settings, plot and
 * software upgrade parts together.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public interface IEnumItemViewModel<T>
    {
        T Value { get; }

        void Init(T itemValue, string itemTitle);
    }

    public interface ISplashViewModel
    {
        event Action HideWindow;

        Visibility ShowUpdate { set; }

        Visibility ShowProgressValue { set; }

        void Combo_SelectedLanguage(object sender, SelectionChangedEventArgs args);

        Task DownloadNewVersion(string ver);
    }

    public interface IPasswordViewModel
    {
        string Password { set; }

        /// <summary>The account the password opens, or null for a wrong password.</summary>
        Account GetAccount();
    }

    public interface IGeneralInformationViewModel
    {
        bool IsConnected { get; set; }
    }

    public interface IPlotViewModel
    {
        event Action LoadRequest;

        event Action WatchChanged;

        /// <summary>
        /// Through this interface IsReading can only be set and IsMonitoring can only be read,
        /// although LogManagerViewModel has both as public read-write properties.
        /// </summary>
        bool IsReading { set; }

        bool IsMonitoring { get; }

        ChartViewModel Chart { get; }

        void UpdateLogData(IHistoryStorage newStorage);
    }

    public interface ISoftwareUpgradeViewModel
    {
        event Action<ParameterRawData[]> WriteRequest;

        event Action ReadRequest;

        event Action<bool> UpdateChanged;

        void SetDispatcher(Dispatcher dispatcher);

        uint UintFirmwareVersion { set; }

        string FirmwareVersion { set; }

        string HAC1Version { set; }

        bool HAC1IsPresent { set; }
    }

    public interface IConfiguratorViewModel
    {
        SettingsViewModel Settings { get; }

        IPlotViewModel Plot { get; }

        ISoftwareUpgradeViewModel Software { get; }
    }

    public interface IDatabaseViewModel
    {
        IEnumerable<IParameterViewModel> WritableParameters { get; }

        IEnumerable<IParameterViewModel> ReadOnlyParameters { get; }
    }

    public interface IParameterViewModel
    {
        string Name { get; }
    }
}
