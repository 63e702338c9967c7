/*
 * Holds one plotted row. SeriesPointsConverter finds a series' value by the property named as its
 * Trend id without the Trand prefix, so these names must match those ids.
 */
using System;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>One chart point: the values of a ChartDataModel as plotted.</summary>
    public class CharNormalDataModel
    {
        /// <summary>
        /// Stays DateTime.MinValue until SetTimeStamp is called, which marks the row as empty: the
        /// points converter skips such rows.
        /// </summary>
        public DateTime TimeStampValue { get; private set; }

        public double HALByp_F { get; set; }

        public double HALByp_R { get; set; }

        public double HALDI1 { get; set; }

        public double HALDI2 { get; set; }

        public double RamIdxT5 { get; set; }

        public double RamIdxT1 { get; set; }

        public double RamIdxT2 { get; set; }

        public double RamIdxT3 { get; set; }

        public double RamIdxT4 { get; set; }

        public double HALPressIN1 { get; set; }

        public double HALPressIN2 { get; set; }

        public double HALTaho1 { get; set; }

        public double HALTaho2 { get; set; }

        public double RamIdxRh3Corrected { get; set; }

        public double VOC { get; set; }

        public double HACCO2Val { get; set; }

        public double PreheaterDutyCycle { get; set; }

        public void SetTimeStamp(DateTime timeStamp)
        {
            TimeStampValue = timeStamp;
        }
    }
}
