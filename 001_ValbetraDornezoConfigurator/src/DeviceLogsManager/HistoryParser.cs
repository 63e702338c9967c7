/*
 * Turns a buffer of 16-bit words read from a device into a HistoryStorage of timestamped log
 * entries. ParseData reads a two-word header (entry size and total entry count), then walks
 * fixed-stride records. For each record it rebuilds a 32-bit timestamp from two words, drops
 * records with blank or out-of-range times, and hands the remaining seventeen values to
 * ParseEntry. The ParseEntry overloads build one HistoryLogEntry, wrapping each value as a
 * UIntParam or FloatParam under its parameter name. DateCurrent must be set before ParseData runs,
 * because it bounds the newest timestamp accepted.
 */
using System;
using System.Collections.Generic;
using Ektos.Communication.Modbus.DataTypes;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.ViewModels;
using NLog;
using Valbetra.Dornezo.Rtdb.Models;
using System.Windows;

namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
	/// <summary>
	/// Class that acts as entry point to the underlaying libraries and parses the logs.
	/// All logs are parsed in the same way, so it makes sense to use single parser.
	/// </summary>
	public class HistoryParser
	{
		/// <summary>
		/// Reference time that ParseData uses as the upper limit for record timestamps; if left at
		/// its default it lies far before 2015, so every record is skipped.
		/// </summary>
		public DateTime DateCurrent { get; set; }

		/// <summary>
		/// Returns the seconds elapsed since 1970-01-01, with that epoch converted to local time
		/// before subtracting, so the result is negative for earlier dates.
		/// </summary>
		public static double DateTimeToUnixTimestamp(DateTime dateTime)
		{
			return (dateTime - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds;
		}

		/// <summary>
		/// Parses the array into a history storage.
		/// </summary>
		/// <param name="inputBuffer"></param>
		public HistoryStorage ParseData(Word[] inputBuffer)
		{
			// A null buffer yields null without logging or a message, the same result a parse
			// failure gives.
			if (inputBuffer == null)
			{
				return null;
			}

			// Lower bound: records stamped before 2015-01-01 are treated as invalid.
			var startTime = DateTimeToUnixTimestamp(new DateTime(2015, 1, 1));
			double currentTime = 0; 

			// These header reads sit outside the try, so a buffer shorter than two words throws to
			// the caller instead of being reported.
			var entrySize = inputBuffer[0].Value; 
			var totalEntryCount = inputBuffer[1].Value;

			try
			{
				var entries = new List<HistoryLogEntry>();
				var header = new HistoryLogHeader(entrySize, totalEntryCount);
				// Each record takes entrySize words plus two for the timestamp, after the two
				// header words, and integer division drops a trailing partial record. Example:
				// entrySize 17 and 59 words give (59 - 2) / 19 = 3 records.
				var recordCount = (inputBuffer.Length - 2) / (entrySize + 2);
				for (var i = 0; i < recordCount; i++)
				{
					// Record i starts after the header at a stride of entrySize + 2; with
					// entrySize 17, record 1 starts at index 21.
					var startIdx = 2 + (i * (entrySize + 2));

					// Stops at the first record whose span would run past the buffer end, since
					// later records cannot fit either.
					if (startIdx + entrySize > inputBuffer.Length)
					{
						break; // We will not exceed addresses
					}

					var unixTime = (inputBuffer[startIdx].Value);
					var unixTimeHi = inputBuffer[startIdx + 1].Value << 16;
					// The timestamp is stored low word first; the high word is shifted up 16 bits
					// and ORed in. Example: low 0x5A00 and high 0x6000 give 0x60005A00.
					var unixTime32 = unixTimeHi | unixTime;
					
					// Both words at 0xFFFF combine to -1, which marks an empty slot; such records,
					// and those older than the lower bound, are skipped rather than ending the
					// loop.
					if ((unixTime32 == -1 || unixTime32 < startTime))
					{
						continue;
					}

					// The upper bound is DateCurrent plus 7200 seconds (two hours), recomputed for
					// each record that passes the first check.
					currentTime = (DateTimeToUnixTimestamp(DateCurrent) + 7200);
					
					if (unixTime32 > currentTime)
					{
						continue;
					}

					// Parse the entry
					entries.Add(ParseEntry(unixTime32,
						inputBuffer[startIdx + 2].Value,
						inputBuffer[startIdx + 3].Value,
						inputBuffer[startIdx + 4].Value,
						inputBuffer[startIdx + 5].Value,
						inputBuffer[startIdx + 6].Value,
						inputBuffer[startIdx + 7].Value,
						inputBuffer[startIdx + 8].Value,
						inputBuffer[startIdx + 9].Value,
						inputBuffer[startIdx + 10].Value,
						inputBuffer[startIdx + 11].Value,
						inputBuffer[startIdx + 12].Value,
						inputBuffer[startIdx + 13].Value,
						inputBuffer[startIdx + 14].Value,
						inputBuffer[startIdx + 15].Value,
						inputBuffer[startIdx + 16].Value,
						inputBuffer[startIdx + 17].Value,
						inputBuffer[startIdx + 18].Value));
				}

				// The header keeps the counts reported by the device, while entries holds only the
				// records that passed the checks, so its length can be smaller.
				return new HistoryStorage(header, entries);
			}
			catch (Exception ex)
			{
				// Any exception inside the loop, including an index past the buffer end while
				// reading record fields, is logged and shown to the user in a message box, and the
				// method then returns null.
				LogManager.GetCurrentClassLogger().Error<Exception>("Hystory log parse error", ex);
				CustomMessageBox.Show(Resources.ErrorMessage_HystoryLogCanNotParse + ex.Message, Resources.ErrorMessageDialogTitel, MessageBoxButton.OK);
			}

			return null;
		}

		/// <summary>
		/// Parse RawData to HistoryLogEntry. Parses the values accoring to the parameter data type.
		/// </summary>
		public HistoryLogEntry ParseEntry(int timeStamp,
			RawData prmHALBypF,
			RawData prmHALBypR,
			RawData prmHALDI1,
			RawData prmHALDI2,
			RawData prmRamIdxT5,
			RawData prmRamIdxT1,
			RawData prmRamIdxT2,
			RawData prmRamIdxT3,
			RawData prmRamIdxT4,
			RawData prmHALPressIN1,
			RawData prmHALPressIN2,
			RawData prmHALTaho1,
			RawData prmHALTaho2,
			RawData prmRamIdxRh3Corrected,
			RawData prmVOC,
			RawData prmHACCO2Val,
			RawData prmPreheaterDutyCycle)
		{
			// Builds an entry stamped with the converted Unix time: the four HALByp/HALDI values
			// and the last four values become UIntParam, and the nine from RamIdxT5 through
			// HALTaho2 become FloatParam.
			return new HistoryLogEntry(DateTimeConverter.UnixTimeStampToDateTime(timeStamp))
			{
				HALByp_F = new UIntParam(prmHALBypF, ParameterNames.HALByp_F),
				HALByp_R = new UIntParam(prmHALBypR, ParameterNames.HALByp_R),
				HALDI1 = new UIntParam(prmHALDI1, ParameterNames.HALDI1),
				HALDI2 = new UIntParam(prmHALDI2, ParameterNames.HALDI2),

				RamIdxT5 = new FloatParam(prmRamIdxT5, ParameterNames.RamIdxT5),
				RamIdxT1 = new FloatParam(prmRamIdxT1, ParameterNames.RamIdxT1),
				RamIdxT2 = new FloatParam(prmRamIdxT2, ParameterNames.RamIdxT2),
				RamIdxT3 = new FloatParam(prmRamIdxT3, ParameterNames.RamIdxT3),
				RamIdxT4 = new FloatParam(prmRamIdxT4, ParameterNames.RamIdxT4),
				HALPressIN1 = new FloatParam(prmHALPressIN1, ParameterNames.HALPressIN1),
				HALPressIN2 = new FloatParam(prmHALPressIN2, ParameterNames.HALPressIN2),
				HALTaho1 = new FloatParam(prmHALTaho1, ParameterNames.HALTaho1),
				HALTaho2 = new FloatParam(prmHALTaho2, ParameterNames.HALTaho2),

				RamIdxRh3Corrected = new UIntParam(prmRamIdxRh3Corrected, ParameterNames.RamIdxRh3Corrected),
				VOC = new UIntParam(prmVOC, ParameterNames.VOC),
				HACCO2Val = new UIntParam(prmHACCO2Val, ParameterNames.HACCO2Val),
				PreheaterDutyCycle = new UIntParam(prmPreheaterDutyCycle, ParameterNames.PreheaterDutyCycle)
			};
		}

		/// <summary>
		/// Same mapping as the RawData overload, taking the raw 16-bit values directly.
		/// </summary>
		public HistoryLogEntry ParseEntry(int timeStamp,
			ushort prmHalBypF,
			ushort prmHalBypR,
			ushort prmHALDI1,
			ushort prmHALDI2,
			ushort prmRamIdxT5,
			ushort prmRamIdxT1,
			ushort prmRamIdxT2,
			ushort prmRamIdxT3,
			ushort prmRamIdxT4,
			ushort prmHalPressIN1,
			ushort prmHALPressIN2,
			ushort prmHALTaho1,
			ushort prmHALTaho2,
			ushort prmRamIdxRh3Corrected,
			ushort prmVOC,
			ushort prmHACCO2Val,
			ushort prmPreheaterDutyCycle)
		{
			return new HistoryLogEntry(DateTimeConverter.UnixTimeStampToDateTime(timeStamp))
			{
				HALByp_F = new UIntParam(prmHalBypF, ParameterNames.HALByp_F),
				HALByp_R = new UIntParam(prmHalBypR, ParameterNames.HALByp_R),
				HALDI1 = new UIntParam(prmHALDI1, ParameterNames.HALDI1),
				HALDI2 = new UIntParam(prmHALDI2, ParameterNames.HALDI2),

				RamIdxT5 = new FloatParam(prmRamIdxT5, ParameterNames.RamIdxT5),
				RamIdxT1 = new FloatParam(prmRamIdxT1, ParameterNames.RamIdxT1),
				RamIdxT2 = new FloatParam(prmRamIdxT2, ParameterNames.RamIdxT2),
				RamIdxT3 = new FloatParam(prmRamIdxT3, ParameterNames.RamIdxT3),
				RamIdxT4 = new FloatParam(prmRamIdxT4, ParameterNames.RamIdxT4),
				HALPressIN1 = new FloatParam(prmHalPressIN1, ParameterNames.HALPressIN1),
				HALPressIN2 = new FloatParam(prmHALPressIN2, ParameterNames.HALPressIN2),
				HALTaho1 = new FloatParam(prmHALTaho1, ParameterNames.HALTaho1),
				HALTaho2 = new FloatParam(prmHALTaho2, ParameterNames.HALTaho2),

				RamIdxRh3Corrected = new UIntParam(prmRamIdxRh3Corrected, ParameterNames.RamIdxRh3Corrected),
				VOC = new UIntParam(prmVOC, ParameterNames.VOC),
				HACCO2Val = new UIntParam(prmHACCO2Val, ParameterNames.HACCO2Val),
				PreheaterDutyCycle = new UIntParam(prmPreheaterDutyCycle, ParameterNames.PreheaterDutyCycle)
			};
		}
		/// <summary>
		/// Same mapping again, for callers that already hold the RamIdxT values and
		/// RamIdxRh3Corrected as doubles; the other values stay 16-bit.
		/// </summary>
		public HistoryLogEntry ParseEntry(int timeStamp,
			ushort prmHalBypF,
			ushort prmHalBypR,
			ushort prmHALDI1,
			ushort prmHALDI2,
			double prmRamIdxT5,
			double prmRamIdxT1,
			double prmRamIdxT2,
			double prmRamIdxT3,
			double prmRamIdxT4,
			ushort prmHalPressIN1,
			ushort prmHALPressIN2,
			ushort prmHALTaho1,
			ushort prmHALTaho2,
			double prmRamIdxRh3Corrected,
			ushort prmVOC,
			ushort prmHACCO2Val,
			ushort prmPreheaterDutyCycle)
		{
			return new HistoryLogEntry(DateTimeConverter.UnixTimeStampToDateTime(timeStamp))
			{
				HALByp_F = new UIntParam(prmHalBypF, ParameterNames.HALByp_F),
				HALByp_R = new UIntParam(prmHalBypR, ParameterNames.HALByp_R),
				HALDI1 = new UIntParam(prmHALDI1, ParameterNames.HALDI1),
				HALDI2 = new UIntParam(prmHALDI2, ParameterNames.HALDI2),

				RamIdxT5 = new FloatParam(prmRamIdxT5, ParameterNames.RamIdxT5),
				RamIdxT1 = new FloatParam(prmRamIdxT1, ParameterNames.RamIdxT1),
				RamIdxT2 = new FloatParam(prmRamIdxT2, ParameterNames.RamIdxT2),
				RamIdxT3 = new FloatParam(prmRamIdxT3, ParameterNames.RamIdxT3),
				RamIdxT4 = new FloatParam(prmRamIdxT4, ParameterNames.RamIdxT4),
				HALPressIN1 = new FloatParam(prmHalPressIN1, ParameterNames.HALPressIN1),
				HALPressIN2 = new FloatParam(prmHALPressIN2, ParameterNames.HALPressIN2),
				HALTaho1 = new FloatParam(prmHALTaho1, ParameterNames.HALTaho1),
				HALTaho2 = new FloatParam(prmHALTaho2, ParameterNames.HALTaho2),

				RamIdxRh3Corrected = new UIntParam(prmRamIdxRh3Corrected, ParameterNames.RamIdxRh3Corrected),
				VOC = new UIntParam(prmVOC, ParameterNames.VOC),
				HACCO2Val = new UIntParam(prmHACCO2Val, ParameterNames.HACCO2Val),
				PreheaterDutyCycle = new UIntParam(prmPreheaterDutyCycle, ParameterNames.PreheaterDutyCycle)
			};
		}
	}
}
