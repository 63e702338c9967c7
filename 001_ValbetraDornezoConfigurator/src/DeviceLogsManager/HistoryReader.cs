using System.Linq;
using Ektos.Communication.Modbus.DataTypes;

namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
	/// <summary>
	/// Class for getting log data from device.
	/// </summary>
	class HistoryReader : LogReader
	{
		private const int StartAddress = 0;
		/// <summary>
		/// Upper end of the device address range that is read for the history log.
		/// </summary>
		private const int EndAddress = 248318;

		public HistoryReader()
			: base(StartAddress, EndAddress)
		{
		}
	}
}
