using System.Collections.Generic;

namespace Valbetra.Dornezo.Rtdb.Logs
{
    /// <summary>The log's two header words: the words in a record's payload, and the records held.</summary>
    public class HistoryLogHeader
    {
        public HistoryLogHeader(int entrySize, int entryCount)
        {
            EntrySize = entrySize;
            EntryCount = entryCount;
        }

        public int EntrySize { get; }

        public int EntryCount { get; }
    }

    public interface IHistoryStorage
    {
        HistoryLogHeader Header { get; }

        IEnumerable<HistoryLogEntry> Entries { get; }
    }

    public class HistoryStorage : IHistoryStorage
    {
        public HistoryStorage(HistoryLogHeader header, IEnumerable<HistoryLogEntry> entries)
        {
            Header = header;
            Entries = entries;
        }

        public HistoryLogHeader Header { get; }

        public IEnumerable<HistoryLogEntry> Entries { get; }
    }

    public enum AlarmId
    {
    }

    /// <summary>A temperature sensor's state, plotted on the error axis.</summary>
    public enum TemperatureErrors
    {
        NoError,
        ShortCircuit,
        Disconnected
    }
}
