/*
 * Lists the unit's real-time database parameters for display, split by access. DatabaseViewModel
 * builds one ParameterViewModel for each row of the database buffer. Each ParameterViewModel
 * listens to its row's Changed event and raises a change for Value. The Value getter then converts
 * the row to a double and formats it in the current culture, or gives an empty string when the row
 * has no value.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>The unit's parameters, writable and read-only apart.</summary>
    public class DatabaseViewModel : ViewModelLocal, IDatabaseViewModel
    {
        public DatabaseViewModel(RealTimeDataBase rtdb)
        {
            // Rows with ReadWrite access go under the key true and every other access under false;
            // a key with no rows gives an empty list.
            var rows = rtdb.GetBuffer().ToLookup(row => row.Config.Access == ParameterAccess.ReadWrite);
            WritableParameters = rows[true].Select(row => new ParameterViewModel(row)).ToList();
            ReadOnlyParameters = rows[false].Select(row => new ParameterViewModel(row)).ToList();
        }

        public IEnumerable<IParameterViewModel> WritableParameters { get; }

        public IEnumerable<IParameterViewModel> ReadOnlyParameters { get; }
    }

    /// <summary>A parameter's name and its value as last read.</summary>
    public class ParameterViewModel : ViewModelLocal, IParameterViewModel
    {
        private readonly IRtdbRow row;

        public ParameterViewModel(IRtdbRow row)
        {
            this.row = row;
            row.Changed += changed => RaisePropertyChanged("Value");
        }

        public string Name
        {
            get { return row.Name.ToString(); }
        }

        public string Value
        {
            get { return row.Value == null ? string.Empty : RtdbDataConverter.ToDouble(row).ToString(CultureInfo.CurrentCulture); }
        }
    }
}
