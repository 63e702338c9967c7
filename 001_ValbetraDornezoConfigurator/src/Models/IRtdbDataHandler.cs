using System;
using System.Collections.Generic;
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.Models
{
    /// <summary>A value computed from rows of the unit's database, raising Changed when they change.</summary>
    public interface IRtdbDataHandler
    {
        object Value { get; }

        event Action Changed;
    }

    /// <summary>A part that shows the unit's values as they arrive.</summary>
    public interface IRtdbDependent
    {
        void SetDepending(DataManager dataManager);

        IEnumerable<ParameterNames> GetDepending();
    }

    /// <summary>A part whose values are written to the unit.</summary>
    public interface IRtdbUpdates
    {
        IEnumerable<ParameterRawData> GetRtdbData();
    }

    public enum AppWorkMode
    {
        Board,
        Demo
    }
}
