/*
 * Writes the history log as CSV text and reads such text back into chart rows. Both directions go
 * through reflection over the Columns names, so each column must name a HistoryLogEntry property
 * and a ParameterNames member or the lookups fail.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;

namespace Valbetra.Dornezo.Configurator.Utils
{
    /// <summary>
    /// The history log as CSV: a header line, then a line per entry with its time stamp and its
    /// values, separated by ';', in the invariant culture. Parse reads what Convert writes.
    /// </summary>
    public class HistoryLogCsvConverter
    {
        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>The entry's values in column order; each is a HistoryLogEntry property and a ParameterNames name.</summary>
        private static readonly string[] Columns =
        {
            "HALByp_F", "HALByp_R", "HALDI1", "HALDI2", "RamIdxT5", "RamIdxT1", "RamIdxT2", "RamIdxT3", "RamIdxT4",
            "HALPressIN1", "HALPressIN2", "HALTaho1", "HALTaho2", "RamIdxRh3Corrected", "VOC", "HACCO2Val", "PreheaterDutyCycle"
        };

        public string Convert(IHistoryStorage storage)
        {
            var text = new StringBuilder();
            text.AppendLine("TimeStamp;" + string.Join(";", Columns));
            foreach (var entry in storage.Entries)
            {
                text.Append(entry.TimeStamp.ToString(TimeFormat, CultureInfo.InvariantCulture));
                foreach (var column in Columns)
                {
                    // Each value must be a FloatParam or a UIntParam; any other type fails the
                    // cast below.
                    var value = typeof(HistoryLogEntry).GetProperty(column).GetValue(entry);
                    var floatParam = value as FloatParam;
                    // Floats use the round-trip format, so Parse gets back the same double; e.g.
                    // 0.1 is written as 0.1, not padded or rounded to a fixed digit count.
                    text.Append(';').Append(floatParam != null
                        ? floatParam.Value.ToString("R", CultureInfo.InvariantCulture)
                        : ((UIntParam)value).Value.ToString(CultureInfo.InvariantCulture));
                }

                text.AppendLine();
            }

            return text.ToString();
        }

        public IEnumerable<ChartDataModel> Parse(IEnumerable<string> lines)
        {
            // Skips the header line. Rows are parsed lazily as the caller enumerates, so a line
            // with a bad time stamp, a bad number or fewer than 18 fields throws only when it is
            // reached.
            foreach (var line in lines.Skip(1))
            {
                var fields = line.Split(';');
                var entry = new HistoryLogEntry(DateTime.ParseExact(fields[0], TimeFormat, CultureInfo.InvariantCulture));
                for (var i = 0; i < Columns.Length; i++)
                {
                    var property = typeof(HistoryLogEntry).GetProperty(Columns[i]);
                    var name = (ParameterNames)Enum.Parse(typeof(ParameterNames), Columns[i]);
                    // Field 0 is the time stamp, so column i is field i + 1; every value is read
                    // as a double and wrapped in the param type the property declares.
                    var value = double.Parse(fields[i + 1], CultureInfo.InvariantCulture);
                    property.SetValue(entry, property.PropertyType == typeof(FloatParam) ? (object)new FloatParam(value, name) : new UIntParam(value, name));
                }

                yield return ChartDataFactory.CreateData(entry);
            }
        }
    }
}
