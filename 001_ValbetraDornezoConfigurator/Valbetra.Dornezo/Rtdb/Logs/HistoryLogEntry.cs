/*
 * Holds one history record: a timestamp fixed at construction, plus one settable value for each
 * logged quantity. Whole-number quantities are UIntParam and the rest are FloatParam. Each value
 * is a reference that stays null until it is assigned, so code that builds an entry must fill
 * every property it later reads.
 */
using System;

namespace Valbetra.Dornezo.Rtdb.Logs
{
    /// <summary>One record of the unit's history log.</summary>
    public class HistoryLogEntry
    {
        public HistoryLogEntry(DateTime timeStamp)
        {
            TimeStamp = timeStamp;
        }

        /// <summary>
        /// This is the only read-only member. The mock builds its entries one minute apart on this
        /// value.
        /// </summary>
        public DateTime TimeStamp { get; }

        public UIntParam HALByp_F { get; set; }

        public UIntParam HALByp_R { get; set; }

        public UIntParam HALDI1 { get; set; }

        public UIntParam HALDI2 { get; set; }

        public FloatParam RamIdxT5 { get; set; }

        public FloatParam RamIdxT1 { get; set; }

        public FloatParam RamIdxT2 { get; set; }

        public FloatParam RamIdxT3 { get; set; }

        public FloatParam RamIdxT4 { get; set; }

        public FloatParam HALPressIN1 { get; set; }

        public FloatParam HALPressIN2 { get; set; }

        public FloatParam HALTaho1 { get; set; }

        public FloatParam HALTaho2 { get; set; }

        public UIntParam RamIdxRh3Corrected { get; set; }

        public UIntParam VOC { get; set; }

        public UIntParam HACCO2Val { get; set; }

        public UIntParam PreheaterDutyCycle { get; set; }
    }
}
