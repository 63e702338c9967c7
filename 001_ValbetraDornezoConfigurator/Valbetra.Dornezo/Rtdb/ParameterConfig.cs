namespace Valbetra.Dornezo.Rtdb
{
    public enum ParameterAccess
    {
        ReadOnly,
        ReadWrite
    }

    public enum ParameterType
    {
        UInt,
        Float
    }

    /// <summary>Where a parameter lies in the unit's holding registers and how it is read.</summary>
    public class ParameterConfig
    {
        public ParameterConfig(ParameterNames name, int address, ParameterType type, ParameterAccess access)
        {
            Name = name;
            Address = address;
            Type = type;
            Access = access;
        }

        public ParameterNames Name { get; }

        public int Address { get; }

        public ParameterType Type { get; }

        public ParameterAccess Access { get; }
    }
}
