/*
 * Loads an RTDB XML file into names, values and optional ranges, then turns the values into
 * register data for the parameters the definition marks writable. Import keeps every parameter the
 * file names, whatever its access. OnlyWritable is the filter: it drops read-only names and names
 * the definition lacks, and converts each kept value by its declared type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Valbetra.Dornezo.Rtdb
{
    public class ParameterRange
    {
        public ParameterRange(ParameterNames name, double minimum, double maximum)
        {
            Name = name;
            Minimum = minimum;
            Maximum = maximum;
        }

        public ParameterNames Name { get; }

        public double Minimum { get; }

        public double Maximum { get; }
    }

    /// <summary>The parameters of an RTDB file: each one's value, and the ranges that are given.</summary>
    public class ImportedRtdb
    {
        public ImportedRtdb(IDictionary<ParameterNames, double> values, IList<ParameterRange> ranges)
        {
            Values = values;
            Ranges = ranges;
        }

        public IDictionary<ParameterNames, double> Values { get; }

        public IList<ParameterRange> Ranges { get; }
    }

    public class ParameterWithRange
    {
        public ParameterWithRange(ParameterRawData parameterRawData, ParameterRange range)
        {
            ParameterRawData = parameterRawData;
            Range = range;
        }

        public ParameterRawData ParameterRawData { get; }

        public ParameterRange Range { get; }
    }

    /// <summary>
    /// Reads RTDB files: a root element holding one &lt;Parameter Name="..." Value="..."/&gt; per
    /// parameter, with Minimum and Maximum attributes where the parameter has a range.
    /// </summary>
    public class XmlRtdbHandler
    {
        public ImportedRtdb Import(XDocument document)
        {
            var values = new Dictionary<ParameterNames, double>();
            var ranges = new List<ParameterRange>();
            foreach (var element in document.Root.Elements("Parameter"))
            {
                // Enum.Parse is case-sensitive. It throws on a name that ParameterNames lacks or
                // on a missing Name attribute, so one bad element stops the whole import.
                var name = (ParameterNames)Enum.Parse(typeof(ParameterNames), (string)element.Attribute("Name"));
                // Assigning through the indexer means a name given twice keeps its last value
                // instead of throwing.
                values[name] = ParseNumber(element, "Value");
                // Only Minimum is tested. Maximum must then be present too, because ParseNumber
                // throws on a missing attribute.
                if (element.Attribute("Minimum") != null)
                {
                    ranges.Add(new ParameterRange(name, ParseNumber(element, "Minimum"), ParseNumber(element, "Maximum")));
                }
            }

            return new ImportedRtdb(values, ranges);
        }

        /// <summary>The values of the parameters that the unit's database lets one write, as raw data.</summary>
        public ParameterRawData[] OnlyWritable(ImportedRtdb imported, RtdbConstStorage storage)
        {
            var writable = new List<ParameterRawData>();
            foreach (var value in imported.Values)
            {
                var config = storage.Find(value.Key);
                // Example: a file value of 22.5 for OutdoorTempLimit (ReadWrite, Float) is kept as
                // a float's bits. A value for FirmwareVersion (ReadOnly) or for VOC (no entry) is
                // dropped.
                if (config != null && config.Access == ParameterAccess.ReadWrite)
                {
                    writable.Add(new ParameterRawData(value.Key, RtdbDataConverter.ToRaw(value.Value, config.Type)));
                }
            }

            return writable.ToArray();
        }

        private static double ParseNumber(XElement element, string attribute)
        {
            // The invariant culture makes "21.5" mean 21.5 whatever the machine's language
            // settings.
            return double.Parse((string)element.Attribute(attribute), CultureInfo.InvariantCulture);
        }
    }
}
