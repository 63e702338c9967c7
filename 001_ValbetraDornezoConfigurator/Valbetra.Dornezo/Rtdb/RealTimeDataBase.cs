using System.Collections.Generic;
using System.Linq;
using Ektos.Communication.Modbus;
using Ektos.Communication.Modbus.DataTypes;

namespace Valbetra.Dornezo.Rtdb
{
    /// <summary>The unit's parameters as last read from it, one row each, in address order.</summary>
    public class RealTimeDataBase
    {
        private readonly Dictionary<ParameterNames, RtdbRow> rows;
        private readonly ushort firstAddress;
        private readonly int registerCount;

        public RealTimeDataBase(RtdbConstStorage storage)
        {
            rows = storage.Parameters.OrderBy(p => p.Address).ToDictionary(p => p.Name, p => new RtdbRow(p));
            firstAddress = (ushort)storage.Parameters.Min(p => p.Address);
            registerCount = storage.Parameters.Max(p => p.Address) + 2 - firstAddress;
        }

        public IRtdbRow this[ParameterNames name]
        {
            get { return rows[name]; }
        }

        public IEnumerable<IRtdbRow> GetBuffer()
        {
            return rows.Values;
        }

        /// <summary>Reads every row from the unit, as Update takes them.</summary>
        public void Read(ModbusTcpClient client)
        {
            var words = client.ReadHoldingRegisters(firstAddress, registerCount);
            Update(rows.Values.Select(row =>
            {
                var offset = row.Config.Address - firstAddress;
                return new ParameterRawData(row.Name, new RawData(words[offset], words[offset + 1]));
            }));
        }

        /// <summary>Writes the values to the unit; the rows show them after the next read.</summary>
        public void Write(ModbusTcpClient client, IEnumerable<ParameterRawData> data)
        {
            foreach (var parameter in data)
            {
                client.WriteMultipleRegisters((ushort)rows[parameter.Name].Config.Address, parameter.Value.Words);
            }
        }

        /// <summary>
        /// Takes the values as the rows' own, then raises Changed for the rows whose value changed,
        /// so that what listens finds every row of the update in place.
        /// </summary>
        public void Update(IEnumerable<ParameterRawData> data)
        {
            var changed = new List<RtdbRow>();
            foreach (var parameter in data)
            {
                var row = rows[parameter.Name];
                if (row.Set(parameter.Value))
                {
                    changed.Add(row);
                }
            }

            foreach (var row in changed)
            {
                row.RaiseChanged();
            }
        }

        /// <summary>Raises Changed for every row that holds a value, so that what shows it shows it again.</summary>
        public void Refresh()
        {
            foreach (var row in rows.Values.Where(r => r.Value != null))
            {
                row.RaiseChanged();
            }
        }
    }
}
