using System;
using Ektos.Communication.Modbus.DataTypes;

namespace Valbetra.Dornezo.Rtdb.Logs
{
    // How a value is taken from its source, decided here once:
    // - one history log word (ushort): a UIntParam is the word itself; a FloatParam is the word read
    //   as an IEEE 754 half-precision number (0x4D60 = 21.5, 0xD060 = -35.0);
    // - RawData from the unit's database: the parameter's two registers (RtdbDataConverter);
    // - double: the value itself, as a CSV file holds it.

    public class UIntParam
    {
        public UIntParam(ushort word, ParameterNames name)
            : this((uint)word, name)
        {
        }

        public UIntParam(RawData raw, ParameterNames name)
            : this(RtdbDataConverter.ToUInt(raw), name)
        {
        }

        public UIntParam(double value, ParameterNames name)
            : this((uint)value, name)
        {
        }

        private UIntParam(uint value, ParameterNames name)
        {
            Value = value;
            Name = name;
        }

        public ParameterNames Name { get; }

        public uint Value { get; }
    }

    public class FloatParam
    {
        public FloatParam(ushort word, ParameterNames name)
            : this(FromHalf(word), name)
        {
        }

        public FloatParam(RawData raw, ParameterNames name)
            : this(RtdbDataConverter.ToDouble(raw, ParameterType.Float), name)
        {
        }

        public FloatParam(double value, ParameterNames name)
        {
            Value = value;
            Name = name;
        }

        public ParameterNames Name { get; }

        public double Value { get; }

        private static double FromHalf(ushort word)
        {
            var sign = (word & 0x8000) != 0 ? -1 : 1;
            var exponent = (word >> 10) & 0x1F;
            var fraction = word & 0x3FF;
            if (exponent == 0)
            {
                return sign * fraction * Math.Pow(2, -24);
            }

            if (exponent == 0x1F)
            {
                return fraction == 0 ? sign * double.PositiveInfinity : double.NaN;
            }

            return sign * (1 + fraction / 1024.0) * Math.Pow(2, exponent - 15);
        }
    }
}
