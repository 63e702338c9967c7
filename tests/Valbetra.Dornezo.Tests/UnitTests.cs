using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Ektos.Communication.Modbus;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Rtdb;
using Xunit;
using Unit = UnitStandIn.UnitStandIn;

namespace Valbetra.Dornezo.Tests
{
    /// <summary>The configurator against the unit's stand-in, joined as GeneralController joins them.</summary>
    public class UnitTests
    {
        /// <summary>
        /// One database per test instance, so values read in one test do not carry over to another.
        /// </summary>
        private readonly RealTimeDataBase rtdb = new RealTimeDataBase(new RtdbConstStorage());
        private readonly DataManager dataManager;

        public UnitTests()
        {
            TestProgram.Start();
            dataManager = new DataManager(rtdb);
        }

        [Fact]
        public void Job1_FindDeviceDescribesEachUnitThatAnswersAndNoneWhereNothingListens()
        {
            // The second register file is the default one with SystemType 1 changed to 2 and
            // SerialNumber 140001 changed to 230001.
            var secondFile = Path.GetTempFileName();
            File.WriteAllText(secondFile, File.ReadAllText(TestProgram.RegisterFile)
                .Replace("SystemType 1", "SystemType 2").Replace("SerialNumber 140001", "SerialNumber 230001"));
            // Binding to port 0 gets a free port from the system. Stopping the listener at once
            // leaves that port with nothing listening.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var silentPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            using (var first = TestProgram.StartUnit())
            using (var second = TestProgram.StartUnit(secondFile))
            {
                // Three addresses with the middle one silent. The result lists only the two units
                // that answer, in the order given.
                Settings.Default.UnitAddresses = string.Format("127.0.0.1:{0};127.0.0.1:{1};127.0.0.1:{2}", first.Port, silentPort, second.Port);
                var found = new DeviceRunner(new RtdbConstStorage()).FindDevice()
                    .Select(d => Tuple.Create(d.Address, d.BoardName, d.CustomerId, d.SystemType, d.RtdbGenerateVersion, d.FirmwareVersion));

                // Only BoardName and SystemType differ between the units, matching the two edits
                // made to the second file.
                Assert.Equal(new[]
                {
                    Tuple.Create("127.0.0.1:" + first.Port, "140001", 2, 1, 3, "2.69"),
                    Tuple.Create("127.0.0.1:" + second.Port, "230001", 2, 2, 3, "2.69")
                }, found);
            }
        }

        [Fact]
        public void Job6_NightModeWrittenToTheUnitComesBackSetThenClearedAndResetsToTheCustomerDefaults()
        {
            var page = new NightModeViewModel();
            page.SetDepending(dataManager);
            using (var unit = TestProgram.StartUnit())
            using (var client = new ModbusTcpClient("127.0.0.1", unit.Port, 1000))
            {
                // The read fills the database and, through DataManager, the page. Night mode off
                // and the 6:30 end time come from the register file.
                rtdb.Read(client);
                Assert.False(page.IsNightModeEnable);
                Assert.Equal(new TimeSpan(6, 30, 0), page.EndTime);

                var unitModeChanges = 0;
                // Subscribed before the write, so changes seen during the following read count.
                dataManager.RamIdxUnitMode.Changed += () => unitModeChanges++;
                page.IsNightModeEnable = true;
                page.StartTime = new TimeSpan(21, 15, 0);
                rtdb.Write(client, page.GetRtdbData());
                rtdb.Read(client);
                Assert.Equal(1, unitModeChanges);
                // With night mode on, the unit reports mode 32 and keeps the 21:15 start as
                // separate hour and minute values.
                Assert.Equal(32, dataManager.RamIdxUnitMode.Value);
                Assert.Equal(21, dataManager.RomIdxNightModeStartHour.Value);
                Assert.Equal(15, dataManager.RomIdxNightModeStartMin.Value);

                page.IsNightModeEnable = false;
                rtdb.Write(client, page.GetRtdbData());
                // The page is set back to true without writing, to show that the read overwrites
                // the page with the unit's value.
                page.IsNightModeEnable = true;
                rtdb.Read(client);
                Assert.Equal(0, dataManager.RamIdxUnitMode.Value);
                Assert.False(page.IsNightModeEnable);
                Assert.Equal(new TimeSpan(21, 15, 0), page.StartTime);
            }

            // OnReset restores the shipped customer defaults (on, 22:00 to 06:00), not the values
            // last read from the unit.
            page.OnReset();
            Assert.Equal(Tuple.Create(true, new TimeSpan(22, 0, 0), new TimeSpan(6, 0, 0)), Tuple.Create(page.IsNightModeEnable, page.StartTime, page.EndTime));
        }

        [Fact]
        public void Job7_DefrostLimitsWrittenToTheUnitComeBackByTheirTypes()
        {
            var page = new DefrostSettingsViewModel();
            page.SetDepending(dataManager);
            using (var unit = TestProgram.StartUnit())
            using (var client = new ModbusTcpClient("127.0.0.1", unit.Port, 1000))
            {
                rtdb.Read(client);
                Assert.Equal(-5, page.OutdorTempLimit.Value);
                Assert.True(page.MinEfficiency.IsEnabled);

                page.OutdorTempLimit.Value = -7.5;
                page.ExhaustTempUpLimit.Value = 8.6;
                page.MinEfficiency.Value = 0.75;
                page.MinDefrostTime.Value = 12;
                rtdb.Write(client, page.GetRtdbData());
                var changes = 0;
                // Subscribed after the write, so the one change counted comes from the read.
                dataManager.DefrostTempUpLimit.Changed += () => changes++;
                rtdb.Read(client);

                Assert.Equal(1, changes);
                Assert.Equal(-7.5, dataManager.OutdoorTempLimit.Value);
                // 8.6 comes back as the whole number 8, not 9, while the float limit and the
                // efficiency return exactly.
                Assert.Equal(8, dataManager.DefrostTempUpLimit.Value);
                Assert.Equal(0.75, dataManager.DefrostEffLimit.Value);
                Assert.Equal(12, dataManager.DefrostMinTime.Value);
                Assert.Equal(0.75, page.MinEfficiency.Value);
            }
        }

        [Fact]
        public void Job8_ExternalOverrideWrittenToTheUnitComesBackAndResetsToTheCustomerDefaults()
        {
            var page = new ExternalOverrideSettingsViewModel();
            page.SetDepending(dataManager);
            using (var unit = TestProgram.StartUnit())
            using (var client = new ModbusTcpClient("127.0.0.1", unit.Port, 1000))
            {
                rtdb.Read(client);
                Assert.Equal(DigitalInput1Kind.FanStepZero, page.DI1.Selected.Value);

                page.DI1.SetSelected(DigitalInput1Kind.FanStepTwo);
                page.DI2.SetSelected(DigitalInput2Kind.FanStepThree);
                rtdb.Write(client, page.GetRtdbData());
                // Changed on the page after the write and never sent, so the following read sets
                // it back to FanStepTwo.
                page.DI1.SetSelected(DigitalInput1Kind.FanStepFour);
                rtdb.Read(client);

                // The unit holds FanStepTwo as the raw mode 3.
                Assert.Equal(3, dataManager.DI1OverrideUsingMode.Value);
                Assert.Equal(DigitalInput1Kind.FanStepTwo, page.DI1.Selected.Value);
                Assert.Equal(DigitalInput2Kind.FanStepThree, page.DI2.Selected.Value);
            }

            page.OnReset();
            // OnReset returns DI1 to FanStepZero and DI2 to SmokeAlarm, whatever the unit held.
            Assert.Equal(DigitalInput1Kind.FanStepZero, page.DI1.Selected.Value);
            Assert.Equal(DigitalInput2Kind.SmokeAlarm, page.DI2.Selected.Value);
        }

        [Fact]
        public void Job12_DatabaseListsTheWritableAndTheReadOnlyParametersApartWithTheirValues()
        {
            var database = new DatabaseViewModel(rtdb);
            using (var unit = TestProgram.StartUnit())
            using (var client = new ModbusTcpClient("127.0.0.1", unit.Port, 1000))
            {
                rtdb.Read(client);
            }

            var writable = database.WritableParameters.Cast<ParameterViewModel>().ToList();
            var readOnly = database.ReadOnlyParameters.Cast<ParameterViewModel>().ToList();
            // Values are shown as text: OutdoorTempLimit as "-5" and RamIdxT5 as "20.5".
            Assert.Equal("-5", writable.Single(p => p.Name == "OutdoorTempLimit").Value);
            Assert.Equal("20.5", readOnly.Single(p => p.Name == "RamIdxT5").Value);
            Assert.DoesNotContain(writable, p => p.Name == "RamIdxT5");
            // The two lists together are as many as the buffer entries. Every writable one has
            // ReadWrite access in its config.
            Assert.Equal(rtdb.GetBuffer().Count(), writable.Count + readOnly.Count);
            Assert.All(writable, p => Assert.Equal(ParameterAccess.ReadWrite, rtdb[(ParameterNames)Enum.Parse(typeof(ParameterNames), p.Name)].Config.Access));
        }

        [Fact]
        public void Job18_ComputedValueFollowsItsRowsOnlyWhenTheyChange()
        {
            // SystemNumber is a computed value, updated from the SystemType and BypassState rows.
            var systemNumber = dataManager.SystemNumber;
            var changes = 0;
            systemNumber.Changed += () => changes++;
            var values = new[]
            {
                new ParameterRawData(ParameterNames.SystemType, RtdbDataConverter.ToRaw(2u)),
                new ParameterRawData(ParameterNames.BypassState, RtdbDataConverter.ToRaw(1u))
            };

            rtdb.Update(values);
            // The second Update repeats the same raw values and adds no event, leaving two changes
            // after both calls.
            rtdb.Update(values);

            Assert.Equal(2, changes);
            Assert.Equal(2, systemNumber.Value);
            Assert.Equal(1, SystemNumberRtdbDataHandler.BypassState);

            // Refresh raises Changed twice more even though no value changed, bringing the count
            // to 4.
            rtdb.Refresh();
            Assert.Equal(4, changes);
        }
    }
}
