/*
 * Probes each configured address over Modbus TCP. For each address it reads the whole parameter
 * table into a fresh RealTimeDataBase, then turns the identification rows into a DeviceDescriptor
 * for the splash window.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Ektos.Communication.Modbus;
using NLog;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.Models
{
    /// <summary>A unit that answered, with its identification and the address it answered at.</summary>
    public class DeviceDescriptor
    {
        public string Address { get; set; }

        public string BoardName { get; set; }

        public int CustomerId { get; set; }

        public int SystemType { get; set; }

        public int RtdbGenerateVersion { get; set; }

        public string FirmwareVersion { get; set; }
    }

    public interface IDeviceRunner
    {
        IEnumerable<DeviceDescriptor> FindDevice();
    }

    /// <summary>Finds the units at the addresses of Settings.UnitAddresses.</summary>
    public class DeviceRunner : IDeviceRunner
    {
        private const int TimeoutMilliseconds = 1000;
        private readonly RtdbConstStorage storage;

        public DeviceRunner(RtdbConstStorage storage)
        {
            this.storage = storage;
        }

        /// <summary>Connects to a unit at "host:port".</summary>
        public static ModbusTcpClient Connect(string address)
        {
            // Everything before the last colon is the host, so "unit1:502" gives host "unit1" and
            // port 502. An address without a colon leaves separator at -1, and Substring throws.
            var separator = address.LastIndexOf(':');
            return new ModbusTcpClient(address.Substring(0, separator), int.Parse(address.Substring(separator + 1), CultureInfo.InvariantCulture), TimeoutMilliseconds);
        }

        /// <summary>A firmware version number as its hex digits after the point: 0x269 is "2.69".</summary>
        public static string FormatVersion(uint version)
        {
            // Example: 0x1A05 gives "1A.05". The low byte always prints as two hex digits, and the
            // rest prints without padding.
            return string.Format(CultureInfo.InvariantCulture, "{0:X}.{1:X2}", version >> 8, version & 0xFF);
        }

        /// <summary>Reads the identification of each address's unit; an address where none answers gives nothing.</summary>
        public IEnumerable<DeviceDescriptor> FindDevice()
        {
            var found = new List<DeviceDescriptor>();
            // Empty pieces are dropped, so "a:502;;b:502;" probes two addresses.
            foreach (var address in Settings.Default.UnitAddresses.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                try
                {
                    // A new database per address keeps one unit's values from showing as
                    // another's. It is separate from the shared singleton.
                    var rtdb = new RealTimeDataBase(storage);
                    using (var client = Connect(address))
                    {
                        // Read fetches every register from the first parameter to the last in one
                        // request, so a unit must answer for the whole span to be listed.
                        rtdb.Read(client);
                    }

                    found.Add(new DeviceDescriptor
                    {
                        Address = address,
                        BoardName = RtdbDataConverter.ToUInt(rtdb[ParameterNames.SerialNumber].Value).ToString(CultureInfo.InvariantCulture),
                        CustomerId = (int)RtdbDataConverter.ToUInt(rtdb[ParameterNames.CustomerId].Value),
                        SystemType = (int)RtdbDataConverter.ToUInt(rtdb[ParameterNames.SystemType].Value),
                        RtdbGenerateVersion = (int)RtdbDataConverter.ToUInt(rtdb[ParameterNames.RtdbGenerationId].Value),
                        FirmwareVersion = FormatVersion(RtdbDataConverter.ToUInt(rtdb[ParameterNames.FirmwareVersion].Value))
                    });
                }
                catch (Exception ex)
                {
                    // Any failure, from parsing the address to reading registers, is logged at
                    // Info level and skips only this address.
                    LogManager.GetCurrentClassLogger().Info(ex, "No unit at {0}", address);
                }
            }

            // The list holds only units that answered, in the order of the setting. An empty list
            // means none did.
            return found;
        }
    }
}
