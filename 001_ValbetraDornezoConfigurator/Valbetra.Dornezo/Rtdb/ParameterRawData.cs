using Ektos.Communication.Modbus.DataTypes;

namespace Valbetra.Dornezo.Rtdb
{
    /// <summary>A parameter's value as the unit's registers hold it.</summary>
    public class ParameterRawData
    {
        public ParameterRawData(ParameterNames name, RawData value)
        {
            Name = name;
            Value = value;
        }

        public ParameterNames Name { get; }

        public RawData Value { get; }
    }
}
