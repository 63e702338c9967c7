using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Unity;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Xunit;
using Unit = UnitStandIn.UnitStandIn;

// The program's container is one for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valbetra.Dornezo.Tests
{
    /// <summary>
    /// Registers what the program's start registers, for the parts that run without WPF. The real
    /// SystemSettings names WPF types and cannot load under Mono; its stand-in here holds the shipped
    /// CustomerSettings.xml as read by the program's XmlSettingsHandler.
    /// </summary>
    internal static class TestProgram
    {
        /// <summary>
        /// Resource/systemSettings is expected beside the test binaries.
        /// </summary>
        public static readonly string SettingsFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resource", "systemSettings");

        public static readonly string RegisterFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HRV2-140_B.txt");

        public static void Start()
        {
            var container = InstanceManager.Container;
            // Each call registers fresh instances, and with Unity these replace the earlier
            // registrations for the same types. The database gets its own RtdbConstStorage, not
            // the one registered here.
            container.RegisterInstance(new RtdbConstStorage());
            container.RegisterInstance(new RealTimeDataBase(new RtdbConstStorage()));
            container.RegisterInstance<IPoliceman>(new Policeman());
            container.RegisterInstance<INotifier>(new Notifier());
            container.RegisterInstance<ISystemSettings>(new ShippedSettings());
            container.RegisterInstance<IGeneralInformationViewModel>(new GeneralInformationViewModel());
        }

        public static XDocument ShippedFile(string name)
        {
            return XDocument.Load(Path.Combine(SettingsFolder, name));
        }

        public static Unit StartUnit(string registerFile = null)
        {
            return new Unit(registerFile ?? RegisterFile, 0);
        }

        private sealed class ShippedSettings : ISystemSettings
        {
            /// <summary>
            /// Read once when the instance is made, so every resolution sees the same parsed
            /// customer settings.
            /// </summary>
            public CustomerSettings CustomerSettings { get; } = new XmlSettingsHandler().OpenCustomerSystemSettings(ShippedFile("CustomerSettings.xml"));

            /// <summary>
            /// The unit-level members throw, so this instance only serves code that needs
            /// CustomerSettings, CurrentUnit or IsDemoSettings.
            /// </summary>
            public IEnumerable<UnitSettings> UnitsSettings => throw new NotSupportedException();

            public int CurrentUnit { get; set; }

            public bool IsDemoSettings { get; set; }

            public UnitSettings GetUnitSettings(int id) => throw new NotSupportedException();

            public IEnumerable<ParameterWithRange> OpenUnitDefaultSettings(string unitName) => throw new NotSupportedException();

            public ParameterRawData[] GetParameterRawData(IEnumerable<ParameterWithRange> parameterWithRanges) => throw new NotSupportedException();
        }
    }
}
