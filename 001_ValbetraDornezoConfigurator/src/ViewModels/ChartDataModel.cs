/*
 * Holds one chart sample in source units. ChartDataFactory.CreateData fills it from a history log
 * entry, or CreateRandomData fills it with test values, and ChartDataFactory.NormalizeData later
 * turns it into plotting form.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using System;

    public class ChartDataModel
    {
        /// <summary>
        /// Set from the log entry or DateTime.Now, and passed on through SetTimeStamp during
        /// normalization.
        /// </summary>
        public DateTime TimeStamp
        {
            get;
            set;
        }

        /// <summary>
        /// NormalizeData maps each flag to 0 or 1 plus a per-flag offset.
        /// </summary>
        public bool HALByp_F
        {
            get;
            set;
        }

        public bool HALByp_R
        {
            get;
            set;
        }

        public bool HALDI1
        {
            get;
            set;
        }

        public bool HALDI2
        {
            get;
            set;
        }

        public bool HALLeft
        {
            get;
            set;
        }

        public bool HALRight
        {
            get;
            set;
        }

        /// <summary>
        /// CreateData clamps these to -35..100.
        /// </summary>
        public double RamIdxT5
        {
            get;
            set;
        }

        public double RamIdxT1
        {
            get;
            set;
        }

        public double RamIdxT2
        {
            get;
            set;
        }

        public double RamIdxT3
        {
            get;
            set;
        }

        public double RamIdxT4
        {
            get;
            set;
        }

        /// <summary>
        /// CreateData clamps these voltages to 0..3.3.
        /// </summary>
        public double HALPressIN1
        {
            get;
            set;
        }

        public double HALPressIN2
        {
            get;
            set;
        }

        /// <summary>
        /// CreateData clamps these to 0..5000.
        /// </summary>
        public double HALTaho1
        {
            get;
            set;
        }

        public double HALTaho2
        {
            get;
            set;
        }

        /// <summary>
        /// These four are not clamped; a missing log value becomes 0.
        /// </summary>
        public double RamIdxRh3Corrected
        {
            get;
            set;
        }

        public double VOC
        {
            get;
            set;
        }

        public double HACCO2Val
        {
            get;
            set;
        }

        public double PreheaterDutyCycle
        {
            get;
            set;
        }
    }
}
