using System;
using Ektos.Communication.Modbus.DataTypes;

namespace Valbetra.Dornezo.Rtdb
{
    public interface IRtdbRow
    {
        ParameterNames Name { get; }

        ParameterConfig Config { get; }

        /// <summary>The last value read from the unit; null until the first read.</summary>
        RawData Value { get; }

        /// <summary>Raised when the value changes.</summary>
        event Action<IRtdbRow> Changed;
    }

    public class RtdbRow : IRtdbRow
    {
        public RtdbRow(ParameterConfig config)
        {
            Config = config;
        }

        public ParameterNames Name
        {
            get { return Config.Name; }
        }

        public ParameterConfig Config { get; }

        public RawData Value { get; private set; }

        public event Action<IRtdbRow> Changed;

        /// <summary>Takes the value; true when it differs from the one held.</summary>
        internal bool Set(RawData value)
        {
            if (Value != null && RtdbDataConverter.ToUInt(Value) == RtdbDataConverter.ToUInt(value))
            {
                return false;
            }

            Value = value;
            return true;
        }

        internal void RaiseChanged()
        {
            var handler = Changed;
            if (handler != null)
            {
                handler(this);
            }
        }
    }
}
