using System;
using System.IO;
using System.Linq;
using Ektos.Communication.Modbus;
using Valbetra.Dornezo.Configurator.DeviceLogsManager;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;
using Xunit;

namespace Valbetra.Dornezo.Tests
{
    public class LogTests
    {
        private static readonly string[] Values =
        {
            "HALByp_F", "HALByp_R", "HALDI1", "HALDI2", "RamIdxT5", "RamIdxT1", "RamIdxT2", "RamIdxT3", "RamIdxT4",
            "HALPressIN1", "HALPressIN2", "HALTaho1", "HALTaho2", "RamIdxRh3Corrected", "VOC", "HACCO2Val", "PreheaterDutyCycle"
        };

        /// <summary>
        /// Reads each named property by reflection. If a ChartDataModel property is renamed or
        /// removed, GetProperty returns null and the test fails with a NullReferenceException.
        /// </summary>
        private static object[] ValuesOf(ChartDataModel row)
        {
            return Values.Select(name => typeof(ChartDataModel).GetProperty(name).GetValue(row)).ToArray();
        }

        [Fact]
        public void Job10_HistoryReaderReadsTheHeaderAndTheRecordsItCounts()
        {
            using (var unit = TestProgram.StartUnit())
            using (var client = new ModbusTcpClient("127.0.0.1", unit.Port, 1000))
            {
                var words = new HistoryReader().Read(client).Select(w => w.Value).ToArray();

                // Two header words, then three records of 19 words each. The second header word,
                // 3, agrees with that record count.
                Assert.Equal(2 + 3 * 19, words.Length);
                Assert.Equal(new ushort[] { 17, 3, 39584, 27406 }, words.Take(4));
                Assert.Equal(32, words.Last());
            }
        }

        [Fact]
        public void Job10_ParseEntryReadsTheRecordsWordsAsTheLogEncodesThem()
        {
            // The timestamp comes first, then 17 record words in the order of Values. The digital
            // words 1, 0, 0, 1 become true, false, false, true; 19808 reads as 21.5 for RamIdxT5
            // and 26376 as 1800 for HALTaho1. The last four words come through as the same
            // numbers.
            var entry = new HistoryParser().ParseEntry(1796119200,
                1, 0, 0, 1, 19808, 50432, 19584, 19744, 17152, 15616, 15872, 26376, 26326, 45, 120, 650, 30);

            Assert.Equal(DateTimeConverter.UnixTimeStampToDateTime(1796119200), entry.TimeStamp);
            // The timestamp must survive the trip to DateTime and back to the same count of
            // seconds.
            Assert.Equal(1796119200, HistoryParser.DateTimeToUnixTimestamp(entry.TimeStamp));
            Assert.Equal(
                new object[] { true, false, false, true, 21.5, -5.0, 18.0, 20.5, 3.5, 1.25, 1.5, 1800.0, 1750.0, 45.0, 120.0, 650.0, 30.0 },
                ValuesOf(ChartDataFactory.CreateData(entry)));
        }

        [Fact]
        public void Job10_SavedCsvImportsBackAsTheSameChartRows()
        {
            var parser = new HistoryParser();
            // Some arguments here are already plain numbers and others raw words. Only the round
            // trip matters, so the rows are compared with what ChartDataFactory makes of the same
            // entries.
            var entries = new[]
            {
                parser.ParseEntry(1796119200, 1, 0, 0, 1, 21.5, -5.25, 18, 20.5, 3.5, 15616, 15872, 26376, 26326, 45.0, 120, 650, 30),
                parser.ParseEntry(1796119800, 0, 1, 1, 0, 22.125, -4.5, 18.5, 21, 4, 15667, 15923, 26386, 26336, 46.0, 125, 660, 31)
            };
            var converter = new HistoryLogCsvConverter();

            // The header's second value, 2, matches the two entries.
            var text = converter.Convert(new HistoryStorage(new HistoryLogHeader(17, 2), entries));
            // Splits on Environment.NewLine and drops empty entries, so a trailing line break does
            // not hand Parse an empty row.
            var rows = converter.Parse(text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)).ToList();

            Assert.Equal(entries.Select(e => e.TimeStamp), rows.Select(r => r.TimeStamp));
            // Compares chart values, not raw words, so the CSV only has to keep what the chart
            // shows.
            Assert.Equal(entries.Select(e => ValuesOf(ChartDataFactory.CreateData(e))), rows.Select(ValuesOf));
        }

        [Fact]
        public void Job10_ChartRowsClampReadingsGiveMissingOnesZeroAndStackTheDigitalTraces()
        {
            // Readings are chosen out of range on both sides. RamIdxRh3Corrected, HACCO2Val and
            // PreheaterDutyCycle are left unset.
            var entry = new HistoryLogEntry(DateTime.Now)
            {
                HALByp_F = new UIntParam(2.0, ParameterNames.HALByp_F),
                HALByp_R = new UIntParam(0.0, ParameterNames.HALByp_R),
                HALDI1 = new UIntParam(1.0, ParameterNames.HALDI1),
                HALDI2 = new UIntParam(0.0, ParameterNames.HALDI2),
                RamIdxT5 = new FloatParam(120.0, ParameterNames.RamIdxT5),
                RamIdxT1 = new FloatParam(-40.0, ParameterNames.RamIdxT1),
                RamIdxT2 = new FloatParam(-35.0, ParameterNames.RamIdxT2),
                RamIdxT3 = new FloatParam(100.0, ParameterNames.RamIdxT3),
                RamIdxT4 = new FloatParam(0.0, ParameterNames.RamIdxT4),
                HALPressIN1 = new FloatParam(4.1, ParameterNames.HALPressIN1),
                HALPressIN2 = new FloatParam(-0.2, ParameterNames.HALPressIN2),
                HALTaho1 = new FloatParam(6000.0, ParameterNames.HALTaho1),
                HALTaho2 = new FloatParam(-1.0, ParameterNames.HALTaho2),
                VOC = new UIntParam(300.0, ParameterNames.VOC)
            };

            var row = ChartDataFactory.CreateData(entry);
            var point = ChartDataFactory.NormalizeData(row);

            // Traced values: T5 120 clamps to 100, T1 -40 and T2 -35 both give -35, and T3 stays
            // at 100. HALPressIN1 4.1 gives 3.3 and HALPressIN2 -0.2 gives 0; HALTaho1 6000 gives
            // 5000 and HALTaho2 -1 gives 0. HALByp_F 2.0 counts as true, and the three unset
            // readings give 0.
            Assert.Equal(
                new object[] { true, false, true, false, 100.0, -35.0, -35.0, 100.0, 0.0, 3.3, 0.0, 5000.0, 0.0, 0.0, 300.0, 0.0, 0.0 },
                ValuesOf(row));
            // NormalizeData puts each digital trace at its own height: HALByp_F true gives 4,
            // HALByp_R false 5, HALDI1 true 10, HALDI2 false 11.
            Assert.Equal(new[] { 4.0, 5.0, 10.0, 11.0 }, new[] { point.HALByp_F, point.HALByp_R, point.HALDI1, point.HALDI2 });
            Assert.Equal(row.TimeStamp, point.TimeStampValue);
            // A null entry is rejected with ArgumentNullException instead of giving an empty row.
            Assert.Throws<ArgumentNullException>(() => ChartDataFactory.CreateData(null));
        }

        [Fact]
        public void Job2_DemoLogHoldsTheRecordsItsHeaderCountsUpToNow()
        {
            var storage = new HistoryStorageMock();
            var entries = storage.Entries.ToList();

            // The entries must match the header's count, run oldest to newest, and end within the
            // last minute before now.
            Assert.Equal(storage.Header.EntryCount, entries.Count);
            Assert.Equal(entries.OrderBy(e => e.TimeStamp), entries);
            Assert.InRange(entries.Last().TimeStamp, DateTime.Now.AddMinutes(-1), DateTime.Now);
            // Every generated entry must also convert to a chart row without throwing.
            Assert.All(entries, e => ChartDataFactory.CreateData(e));
        }

        [Fact]
        public void Job5_ShippedSettingsFilesReadIntoTheirValues()
        {
            var handler = new XmlSettingsHandler();
            var customer = handler.OpenCustomerSystemSettings(TestProgram.ShippedFile("CustomerSettings.xml"));
            var units = Directory.GetFiles(TestProgram.SettingsFolder, "Unit_*.xml")
                .Select(file => handler.OpenUnitSettings(TestProgram.ShippedFile(Path.GetFileName(file))))
                .OrderBy(u => u.UnitId)
                .Select(u => u.UnitId + " " + u.FullUnitName);

            // The expected values are those in the shipped CustomerSettings.xml, read back as
            // typed values: an int, strings, a bool and two uints.
            Assert.Equal(Tuple.Create(1, "4711", true, "22:00", "06:00", 1u, 6u), Tuple.Create(customer.TypeReset, customer.ServicePassword, customer.prmNightModeEnable, customer.prmNightModeStart, customer.prmNightModeEnd, customer.prmDI1OverrideUsingMode, customer.prmDI2OverrideUsingMode));
            Assert.Equal(Tuple.Create(-20.0, 10.0, -5.0, true), Tuple.Create(customer.OutdorTempLimit.Minimum, customer.OutdorTempLimit.Maximum, customer.OutdorTempLimit.Value, customer.OutdorTempLimit.IsEnabled));
            Assert.Equal(0.5, customer.MinEfficiency.Value);
            // The results are ordered by UnitId, so the check does not depend on the order of the
            // directory listing.
            Assert.Equal(new[] { "1 HRV2-140_B", "2 HRV2-230_C", "3 HRV2-350_C" }, units);
        }

        [Fact]
        public void Job5_UnitDefaultsGiveOnlyTheWritableParametersWithTheirValuesAndRanges()
        {
            var handler = new XmlRtdbHandler();
            var imported = handler.Import(TestProgram.ShippedFile("DefaultRtdb_HRV2-230_C.xml"));

            // Filtering with a fresh RtdbConstStorage drops SystemType, the only imported value
            // that is not writable. The count is therefore one below the import.
            var writable = handler.OnlyWritable(imported, new RtdbConstStorage()).ToDictionary(p => p.Name, p => p.Value);

            Assert.True(imported.Values.ContainsKey(ParameterNames.SystemType));
            Assert.False(writable.ContainsKey(ParameterNames.SystemType));
            Assert.Equal(imported.Values.Count - 1, writable.Count);
            // Values stay raw until converted by their type: OutdoorTempLimit read as Float gives
            // -4, and DefrostMinTimeBefore read as an unsigned value gives 25.
            Assert.Equal(-4.0, RtdbDataConverter.ToDouble(writable[ParameterNames.OutdoorTempLimit], ParameterType.Float));
            Assert.Equal(25u, RtdbDataConverter.ToUInt(writable[ParameterNames.DefrostMinTimeBefore]));
            var range = imported.Ranges.Single(r => r.Name == ParameterNames.OutdoorTempLimit);
            Assert.Equal(Tuple.Create(-20.0, 10.0), Tuple.Create(range.Minimum, range.Maximum));
        }
    }
}
