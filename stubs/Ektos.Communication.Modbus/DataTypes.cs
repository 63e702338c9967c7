// Stand-in for the Ektos Modbus library's data types, which no registry serves: only the members
// that the configurator's code calls.
namespace Ektos.Communication.Modbus.DataTypes
{
    /// <summary>One 16-bit Modbus register.</summary>
    public struct Word
    {
        public Word(ushort value)
        {
            Value = value;
        }

        public ushort Value { get; }
    }

    /// <summary>The registers that hold one value.</summary>
    public class RawData
    {
        public RawData(params Word[] words)
        {
            Words = words;
        }

        public Word[] Words { get; }
    }
}
