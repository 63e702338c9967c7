using System;
using Ektos.Communication.Modbus.DataTypes;

namespace Valbetra.Dornezo.Rtdb
{
    /// <summary>
    /// A parameter takes two registers, low word first: a UInt parameter as its 32 bits, a Float
    /// parameter as an IEEE 754 single.
    /// </summary>
    public static class RtdbDataConverter
    {
        public static RawData ToRaw(uint value)
        {
            // Example: 0x00012345 becomes the low word 0x2345 followed by the high word 0x0001.
            return new RawData(new Word((ushort)value), new Word((ushort)(value >> 16)));
        }

        public static RawData ToRaw(double value)
        {
            // The value is narrowed to float before its bits are taken, so 21.1 reads back as
            // about 21.1000004.
            return ToRaw(BitConverter.ToUInt32(BitConverter.GetBytes((float)value), 0));
        }

        public static RawData ToRaw(double value, ParameterType type)
        {
            // A UInt parameter drops any fraction: 12.7 is written as 12.
            return type == ParameterType.Float ? ToRaw(value) : ToRaw((uint)value);
        }

        public static RawData ToRaw(IRtdbRow row)
        {
            return row.Value;
        }

        public static uint ToUInt(RawData raw)
        {
            // The second word supplies the high 16 bits, matching the order ToRaw writes.
            return (uint)(raw.Words[0].Value | raw.Words[1].Value << 16);
        }

        public static double ToDouble(RawData raw, ParameterType type)
        {
            var bits = ToUInt(raw);
            return type == ParameterType.Float ? BitConverter.ToSingle(BitConverter.GetBytes(bits), 0) : bits;
        }

        public static double ToDouble(IRtdbRow row)
        {
            return ToDouble(row.Value, row.Config.Type);
        }
    }
}
