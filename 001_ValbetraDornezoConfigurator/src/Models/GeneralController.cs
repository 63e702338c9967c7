/*
 * Connects the configurator to one unit over Modbus TCP or, in demo mode, to the unit's default
 * settings loaded into the database. Init must run first: it hooks the pages' write and read
 * requests, the firmware rows and the plot's events to this class, then loads the defaults or
 * starts the poll loop. Every exchange with the unit, whether a poll, a page write or a history
 * read, passes through Exchange, which serializes them on one lock and one shared client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ektos.Communication.Modbus;
using Ektos.Communication.Modbus.DataTypes;
using NLog;
using Valbetra.Dornezo.Configurator.DeviceLogsManager;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;

namespace Valbetra.Dornezo.Configurator.Models
{
    /// <summary>
    /// Joins the configurator's parts to the unit: polls its database, writes what the pages and the
    /// firmware tab send, reads the history log for the plot and feeds its live rows. In demo mode
    /// the unit's default values stand in for the unit.
    /// </summary>
    public class GeneralController
    {
        /// <summary>
        /// Period of the poll loop and of live rows; the delay follows each round's work, so a
        /// round takes a second plus the exchange.
        /// </summary>
        private const int PollMilliseconds = 1000;
        /// <summary>
        /// Shared by Exchange and Refresh, so the pool-thread poll, page writes and the history
        /// read never use the client or the database at once.
        /// </summary>
        private readonly object sync = new object();
        private readonly RealTimeDataBase rtdb;
        private readonly DataManager dataManager;
        private readonly ISystemSettings systemSettings;
        private readonly IConfiguratorViewModel configurator;
        private readonly IGeneralInformationViewModel information;
        private AppWorkMode mode;
        private string address;
        private ModbusTcpClient client;

        public GeneralController(RealTimeDataBase rtdb, DataManager dataManager, ISystemSettings systemSettings, IConfiguratorViewModel configurator, IGeneralInformationViewModel information)
        {
            this.rtdb = rtdb;
            this.dataManager = dataManager;
            this.systemSettings = systemSettings;
            this.configurator = configurator;
            this.information = information;
        }

        public void Init(AppWorkMode workMode, Account account, DeviceDescriptor descriptor)
        {
            mode = workMode;
            foreach (var part in configurator.Settings.Parts.OfType<IRtdbDependent>())
            {
                part.SetDepending(dataManager);
            }

            configurator.Settings.WriteRequest += Write;
            configurator.Settings.ReadRequest += Refresh;
            var software = configurator.Software;
            software.WriteRequest += Write;
            software.ReadRequest += Refresh;
            // Refreshes only when an update ends, not when one starts.
            software.UpdateChanged += updating =>
            {
                if (!updating)
                {
                    Refresh();
                }
            };
            rtdb[ParameterNames.FirmwareVersion].Changed += row =>
            {
                var version = RtdbDataConverter.ToUInt(row.Value);
                software.UintFirmwareVersion = version;
                software.FirmwareVersion = DeviceRunner.FormatVersion(version);
            };
            rtdb[ParameterNames.HAC1Version].Changed += row => software.HAC1Version = DeviceRunner.FormatVersion(RtdbDataConverter.ToUInt(row.Value));
            rtdb[ParameterNames.HAC1IsPresent].Changed += row => software.HAC1IsPresent = RtdbDataConverter.ToUInt(row.Value) != 0;
            configurator.Plot.LoadRequest += LoadLog;
            configurator.Plot.WatchChanged += Watch;

            // The handlers above are attached before the first update, so any Changed it raises
            // already reaches the pages. Demo mode starts no poll and leaves address null; Write
            // and LoadLog then bypass Exchange.
            if (mode == AppWorkMode.Demo)
            {
                var unit = systemSettings.GetUnitSettings(systemSettings.CurrentUnit);
                rtdb.Update(systemSettings.GetParameterRawData(systemSettings.OpenUnitDefaultSettings(unit.FullUnitName)));
            }
            else
            {
                address = descriptor.Address;
                Poll();
            }
        }

        /// <summary>
        /// Never ends once started: each round reads the database from the unit on a pool thread
        /// and shows success as IsConnected, so one failed round marks the unit disconnected until
        /// a later one succeeds.
        /// </summary>
        private async void Poll()
        {
            while (true)
            {
                information.IsConnected = await Task.Run(() => Exchange(unit => rtdb.Read(unit)));
                await Task.Delay(PollMilliseconds);
            }
        }

        /// <summary>
        /// Runs one exchange with the unit, connecting first where needed; after a failure the
        /// connection is dropped, so the next exchange connects again.
        /// </summary>
        private bool Exchange(Action<ModbusTcpClient> exchange)
        {
            lock (sync)
            {
                try
                {
                    // Reuses the open client; only the first call, or one after a failure,
                    // connects, e.g. a failed poll makes the next write connect anew.
                    client = client ?? DeviceRunner.Connect(address);
                    exchange(client);
                    return true;
                }
                catch (Exception ex)
                {
                    LogManager.GetCurrentClassLogger().Warn(ex, "Exchange with the unit at {0} failed", address);
                    // Clearing the client matters: otherwise the ?? above would keep handing back
                    // the failed one.
                    if (client != null)
                    {
                        client.Dispose();
                        client = null;
                    }

                    return false;
                }
            }
        }

        /// <summary>
        /// In demo mode unit-mode commands are applied to the current mode as the unit would and
        /// the rest stored as sent; otherwise the rows go to the unit and a failure is only logged.
        /// </summary>
        private void Write(IEnumerable<ParameterRawData> data)
        {
            if (mode == AppWorkMode.Demo)
            {
                rtdb.Update(data.Select(item => item.Name == ParameterNames.prmUnitMode
                    ? new ParameterRawData(item.Name, RtdbDataConverter.ToRaw(TakeUnitModeCommand(RtdbDataConverter.ToUInt(item.Value))))
                    : item));
            }
            else
            {
                Exchange(unit => rtdb.Write(unit, data));
            }
        }

        /// <summary>Takes a unit-mode command as the unit does: with bit 15 it clears the bits it carries, without it sets them.</summary>
        private uint TakeUnitModeCommand(uint command)
        {
            // With the current mode 0x0005, command 0x0002 sets bit 1 and gives 0x0007, while
            // command 0x8001 clears bit 0 and gives 0x0004.
            var current = RtdbDataConverter.ToUInt(rtdb[ParameterNames.prmUnitMode].Value);
            return (command & 0x8000) != 0 ? current & ~(command & 0x7FFF) : current | command;
        }

        private void Refresh()
        {
            lock (sync)
            {
                rtdb.Refresh();
            }
        }

        private async void LoadLog()
        {
            var plot = configurator.Plot;
            plot.IsReading = true;
            IHistoryStorage storage = null;
            if (mode == AppWorkMode.Demo)
            {
                storage = new HistoryStorageMock();
            }
            else
            {
                // The blocking read runs on a pool thread inside Exchange; its result reaches the
                // caller through the captured local read.
                var words = await Task.Run(() =>
                {
                    Word[] read = null;
                    Exchange(unit => read = new HistoryReader().Read(unit));
                    return read;
                });
                storage = new HistoryParser { DateCurrent = DateTime.Now }.ParseData(words);
            }

            plot.UpdateLogData(storage);
            plot.IsReading = false;
        }

        /// <summary>
        /// While the plot watches, adds a row a second: the unit's values while it is connected, or
        /// random ones in demo mode.
        /// </summary>
        private async void Watch()
        {
            var plot = configurator.Plot;
            // IsMonitoring is checked once a second, so the loop ends within a second of
            // monitoring stopping; disconnected seconds in board mode add no row.
            while (plot.IsMonitoring)
            {
                if (mode == AppWorkMode.Demo)
                {
                    plot.Chart.Add(ChartDataFactory.CreateRandomData());
                }
                else if (information.IsConnected)
                {
                    plot.Chart.Add(LiveRow());
                }

                await Task.Delay(PollMilliseconds);
            }
        }

        private ChartDataModel LiveRow()
        {
            // Stamps the row with the current Unix time and passes the database's present values
            // in the same order as HistoryLogCsvConverter's columns.
            var entry = new HistoryParser().ParseEntry(
                (int)HistoryParser.DateTimeToUnixTimestamp(DateTime.Now),
                rtdb[ParameterNames.HALByp_F].Value,
                rtdb[ParameterNames.HALByp_R].Value,
                rtdb[ParameterNames.HALDI1].Value,
                rtdb[ParameterNames.HALDI2].Value,
                rtdb[ParameterNames.RamIdxT5].Value,
                rtdb[ParameterNames.RamIdxT1].Value,
                rtdb[ParameterNames.RamIdxT2].Value,
                rtdb[ParameterNames.RamIdxT3].Value,
                rtdb[ParameterNames.RamIdxT4].Value,
                rtdb[ParameterNames.HALPressIN1].Value,
                rtdb[ParameterNames.HALPressIN2].Value,
                rtdb[ParameterNames.HALTaho1].Value,
                rtdb[ParameterNames.HALTaho2].Value,
                rtdb[ParameterNames.HACRh3Corrected].Value,
                rtdb[ParameterNames.HACVOC_Val].Value,
                rtdb[ParameterNames.HAC_CO2_Val].Value,
                rtdb[ParameterNames.H2O2_Preheater_Advance_Value].Value);
            return ChartDataFactory.CreateData(entry);
        }
    }
}
