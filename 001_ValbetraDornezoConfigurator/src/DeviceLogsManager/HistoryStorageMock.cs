using Valbetra.Dornezo.Rtdb.Logs;

namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    /// <summary>
    /// Mock implementation for history storage.
    /// </summary>
    public partial class HistoryStorageMock : IHistoryStorage
    {
        #region IHistoryStorage Members

        /// <summary>
        /// History log header
        /// </summary>
        public HistoryLogHeader Header
        {
            // Each read builds a new header with the same fixed values, so callers never share or
            // alter one instance.
            get { return new HistoryLogHeader(54, 4); }
        }
        #endregion
    }
}
