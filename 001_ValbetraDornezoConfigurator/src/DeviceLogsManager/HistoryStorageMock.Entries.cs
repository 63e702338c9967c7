/*
 * Generates history records without reading a unit. It yields Header.EntryCount records whose
 * values follow the loop index i, so the bypass flags alternate and most readings climb in steady
 * steps.
 */
using System;
using System.Collections.Generic;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;

namespace Valbetra.Dornezo.Configurator.DeviceLogsManager
{
    public partial class HistoryStorageMock
    {
        /// <summary>The records the header counts, a minute apart up to now, from a unit in a mild winter.</summary>
        public IEnumerable<HistoryLogEntry> Entries
        {
            // An iterator: nothing runs until it is enumerated. Each enumeration reads
            // DateTime.Now again and builds new objects, so two passes give different timestamps.
            get
            {
                var now = DateTime.Now;
                // Header is read on every enumeration. A count of zero or less yields no records.
                var count = Header.EntryCount;
                for (var i = 0; i < count; i++)
                {
                    // Timestamps run from count - 1 minutes ago up to now: with count 3, i = 0, 1
                    // and 2 give now - 2, now - 1 and now. At i = 3, HALByp_F is 1, HALByp_R is 0,
                    // HALDI2 is 1 (integer division), RamIdxT5 is 23.0, RamIdxT1 is -5.0 and
                    // RamIdxT2 is 19.5.
                    yield return new HistoryLogEntry(now.AddMinutes(i - count + 1))
                    {
                        HALByp_F = new UIntParam(i % 2, ParameterNames.HALByp_F),
                        HALByp_R = new UIntParam((i + 1) % 2, ParameterNames.HALByp_R),
                        HALDI1 = new UIntParam(0, ParameterNames.HALDI1),
                        HALDI2 = new UIntParam(i / 2, ParameterNames.HALDI2),
                        RamIdxT5 = new FloatParam(20.0 + i, ParameterNames.RamIdxT5),
                        RamIdxT1 = new FloatParam(-2.0 - i, ParameterNames.RamIdxT1),
                        RamIdxT2 = new FloatParam(18.0 + i / 2.0, ParameterNames.RamIdxT2),
                        RamIdxT3 = new FloatParam(21.0, ParameterNames.RamIdxT3),
                        RamIdxT4 = new FloatParam(3.0 + i / 2.0, ParameterNames.RamIdxT4),
                        HALPressIN1 = new FloatParam(1.2, ParameterNames.HALPressIN1),
                        HALPressIN2 = new FloatParam(1.4, ParameterNames.HALPressIN2),
                        HALTaho1 = new FloatParam(1800 + 10 * i, ParameterNames.HALTaho1),
                        HALTaho2 = new FloatParam(1750 + 10 * i, ParameterNames.HALTaho2),
                        RamIdxRh3Corrected = new UIntParam(45 + i, ParameterNames.RamIdxRh3Corrected),
                        VOC = new UIntParam(120 + 5 * i, ParameterNames.VOC),
                        HACCO2Val = new UIntParam(650 + 10 * i, ParameterNames.HACCO2Val),
                        PreheaterDutyCycle = new UIntParam(30, ParameterNames.PreheaterDutyCycle)
                    };
                }
            }
        }
    }
}
