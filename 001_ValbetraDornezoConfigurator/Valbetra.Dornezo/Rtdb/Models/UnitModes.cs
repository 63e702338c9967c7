using System;

namespace Valbetra.Dornezo.Rtdb.Models
{
    /// <summary>
    /// Bits of the unit-mode parameter. Writing a value with bit 15 set clears the other bits it
    /// carries; without it, sets them.
    /// </summary>
    [Flags]
    public enum UnitModes
    {
        Night = 32
    }
}
