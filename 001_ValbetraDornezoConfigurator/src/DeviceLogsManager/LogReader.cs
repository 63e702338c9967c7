using System;
using System.Linq;
using Ektos.Communication.Modbus;
using Ektos.Communication.Modbus.DataTypes;

namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    /// <summary>Reads a log from the unit's input registers between two addresses.</summary>
    public abstract class LogReader
    {
        private const int HeaderSize = 2;
        private readonly int startAddress;
        private readonly int endAddress;

        protected LogReader(int startAddress, int endAddress)
        {
            this.startAddress = startAddress;
            this.endAddress = endAddress;
        }

        /// <summary>
        /// Reads the log's two header words (entry size, entry count), then the records the header
        /// counts, each a two-word timestamp and its entry; never past the end address.
        /// </summary>
        public Word[] Read(ModbusTcpClient client)
        {
            var header = client.ReadInputRegisters((ushort)startAddress, HeaderSize);
            var logSize = HeaderSize + header[1].Value * (header[0].Value + 2);
            var count = Math.Min(logSize, endAddress - startAddress + 1);
            var records = client.ReadInputRegisters((ushort)(startAddress + HeaderSize), count - HeaderSize);
            return header.Concat(records).ToArray();
        }
    }
}
