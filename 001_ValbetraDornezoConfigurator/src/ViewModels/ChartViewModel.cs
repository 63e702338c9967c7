/*
 * Drives the history chart. It defines the trends, the eight axes and the series that tie each
 * trend to an axis, keeps every normalized sample in source, and exposes one page of them through
 * Graphs. Add and Clear change source and pass the new count to the scroll view model. That view
 * model calls back through two events: Scrolled refills Graphs with the selected page, and Slide
 * refreshes the begin and end time stamp labels for a page. Graphs is only rebuilt inside the
 * Scrolled handler, so new samples appear once a scroll event arrives.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Media;
    using Configurator.Models;
    using Policy;
    using Rtdb;
    using Properties;
    using Rtdb.Logs;

    public class ChartViewModel : ViewModelLocal
    {
        /// <summary>
        /// The page of points bound to the chart. After a scroll it holds PageSize+1 items, padded
        /// with empty samples where needed.
        /// </summary>
        private readonly ObservableCollection<CharNormalDataModel> graphs;
        private readonly AxisViewModel[] axes;
        private readonly DataSeriesViewModel[] series;
        private readonly TrendViewModel[] trends;
        /// <summary>
        /// All normalized samples in insertion order; each page is a slice of this list.
        /// </summary>
        private readonly List<CharNormalDataModel> source;
        private readonly ChartScrollViewModel scrollVm;

        public ChartViewModel()
        {
            var bypassState = SystemNumberRtdbDataHandler.BypassState;
            this.graphs = new ObservableCollection<CharNormalDataModel>();
            this.source = new List<CharNormalDataModel>();
            this.scrollVm = new ChartScrollViewModel();
            // Update(0) runs before the handlers are attached, so any events it raises don't reach
            // ScrollVmScrolled or ScrollVmSlide.
            this.scrollVm.Update(0);
            this.scrollVm.Scrolled += this.ScrollVmScrolled;
            this.scrollVm.Slide += this.ScrollVmSlide;

            var bypassFTitle = Resources.Plot_BypassFTitle;
            var bypassRTitle = Resources.Plot_BypassRTitle;
            // When the bypass state is 1, the F and R titles are swapped. Only the labels change;
            // each trend still reads its own parameter.
            if (bypassState == 1)
            {
                bypassFTitle = Resources.Plot_BypassRTitle;
                bypassRTitle = Resources.Plot_BypassFTitle;
            }

            // The order here must match the CitizenId values, because series below picks each
            // trend with trends[(int)CitizenId...]. Inserting or reordering entries would attach
            // series to the wrong trend.
            this.trends = new[]
                          {
                              new TrendViewModel(Resources.Plot_Hrc2TemperatureTitle, ParameterNames.RamIdxT5, ToColor(0xCCCC00), CitizenId.TrandRamIdxT5, Resources.Tool_Tip_Plot_Hrc2TemperatureTitle),
                              new TrendViewModel(Resources.Plot_T1TemperatureTitle, ParameterNames.RamIdxT1, ToColor(0xFFCC00), CitizenId.TrandRamIdxT1),
                              new TrendViewModel(Resources.Plot_T2TemperatureTitle, ParameterNames.RamIdxT2, ToColor(0xFF9900), CitizenId.TrandRamIdxT2),
                              new TrendViewModel(Resources.Plot_T3TemperatureTitle, ParameterNames.RamIdxT3, ToColor(0xCC6600), CitizenId.TrandRamIdxT3),
                              new TrendViewModel(Resources.Plot_T4TemperatureTitle, ParameterNames.RamIdxT4, ToColor(0xFF3300), CitizenId.TrandRamIdxT4),
                              new TrendViewModel(Resources.Plot_Press1InVoltTitle, ParameterNames.HALPressIN1, ToColor(0x6600CC), CitizenId.TrandHALPressIN1),
                              new TrendViewModel(Resources.Plot_Press2InVoltTitle, ParameterNames.HALPressIN2, ToColor(0x333399), CitizenId.TrandHALPressIN2),
                              new TrendViewModel(Resources.Plot_Fan1TahoTitle, ParameterNames.HALTaho1, ToColor(0x3300FF), CitizenId.TrandHALTaho1),
                              new TrendViewModel(Resources.Plot_Fan2TahoTitle, ParameterNames.HALTaho2, ToColor(0x336699), CitizenId.TrandHALTaho2),
                              new TrendViewModel(Resources.Plot_RH3CorrectedTitle, ParameterNames.HACRh3Corrected, ToColor(0x999900), CitizenId.TrandRamIdxRh3Corrected),
                              new TrendViewModel(Resources.Plot_VOC, ParameterNames.HACVOC_Val, ToColor(0x666666), CitizenId.TrandVOC),
                              new TrendViewModel(Resources.Plot_HAC_CO2Tltle, ParameterNames.HAC_CO2_Val, ToColor(0x000000), CitizenId.TrandHACCO2Val),
                              new TrendViewModel(Resources.Plot_PreheaterDutyCycleTitle, ParameterNames.H2O2_Preheater_Advance_Value, ToColor(0x33CCCC), CitizenId.TrandPreheaterDutyCycle),
                              new TrendViewModel(bypassFTitle, ParameterNames.HALByp_F, ToColor(0x006633), CitizenId.TrandHALByp_F),
                              new TrendViewModel(bypassRTitle, ParameterNames.HALByp_R, ToColor(0x339933), CitizenId.TrandHALByp_R),
                              new TrendViewModel(Resources.Plot_Di1InputTitle, ParameterNames.HALDI1, ToColor(0x999900), CitizenId.TrandHALDI1),
                              new TrendViewModel(Resources.Plot_Di2InputTitle, ParameterNames.HALDI2, ToColor(0x999999), CitizenId.TrandHALDI2),
                          };

            var digitAxis = AxisDefine.DigitalAxis;
            var errorAxis = AxisDefine.ErrorAxis;
            // Axis slots: 0 takes temperatures, 1 pressure voltages, 3 the digital flags with
            // DigitalAxis labels, 4 Taho values, 6 RH3 and preheater duty, and 7 VOC and CO2. Slot
            // 2 gets the ErrorAxis labels. All eight slots are filled before the series are built.
            this.axes = new AxisViewModel[8];
            this.axes[0] = new AxisViewModel();
            this.axes[1] = new AxisViewModel();

            // outputs
            this.axes[3] = new AxisViewModel(digitAxis);
            this.axes[4] = new AxisViewModel();

            // errors
            this.axes[2] = new AxisViewModel(errorAxis);
            this.axes[5] = new AxisViewModel();
            this.axes[6] = new AxisViewModel();
            this.axes[7] = new AxisViewModel();

            // Sized from trends, so each CitizenId used as an index must be below the trend count.
            this.series = new DataSeriesViewModel[this.trends.Length];
            // The four flags share axis 3, where the offsets from NormalizeData keep them in
            // separate bands.
            this.series[(int)CitizenId.TrandHALByp_F] = new DataSeriesViewModel(this.axes[3], this.trends[(int)CitizenId.TrandHALByp_F]);
            this.series[(int)CitizenId.TrandHALByp_R] = new DataSeriesViewModel(this.axes[3], this.trends[(int)CitizenId.TrandHALByp_R]);
            this.series[(int)CitizenId.TrandHALDI1] = new DataSeriesViewModel(this.axes[3], this.trends[(int)CitizenId.TrandHALDI1]);
            this.series[(int)CitizenId.TrandHALDI2] = new DataSeriesViewModel(this.axes[3], this.trends[(int)CitizenId.TrandHALDI2]);

            this.series[(int)CitizenId.TrandRamIdxT5] = new DataSeriesViewModel(this.axes[0], this.trends[(int)CitizenId.TrandRamIdxT5]);
            this.series[(int)CitizenId.TrandRamIdxT1] = new DataSeriesViewModel(this.axes[0], this.trends[(int)CitizenId.TrandRamIdxT1]);
            this.series[(int)CitizenId.TrandRamIdxT2] = new DataSeriesViewModel(this.axes[0], this.trends[(int)CitizenId.TrandRamIdxT2]);
            this.series[(int)CitizenId.TrandRamIdxT3] = new DataSeriesViewModel(this.axes[0], this.trends[(int)CitizenId.TrandRamIdxT3]);
            this.series[(int)CitizenId.TrandRamIdxT4] = new DataSeriesViewModel(this.axes[0], this.trends[(int)CitizenId.TrandRamIdxT4]);

            this.series[(int)CitizenId.TrandHALPressIN1] = new DataSeriesViewModel(this.axes[1], this.trends[(int)CitizenId.TrandHALPressIN1]);
            this.series[(int)CitizenId.TrandHALPressIN2] = new DataSeriesViewModel(this.axes[1], this.trends[(int)CitizenId.TrandHALPressIN2]);

            this.series[(int)CitizenId.TrandHALTaho1] = new DataSeriesViewModel(this.axes[4], this.trends[(int)CitizenId.TrandHALTaho1]);
            this.series[(int)CitizenId.TrandHALTaho2] = new DataSeriesViewModel(this.axes[4], this.trends[(int)CitizenId.TrandHALTaho2]);

            this.series[(int)CitizenId.TrandRamIdxRh3Corrected] = new DataSeriesViewModel(this.axes[6], this.trends[(int)CitizenId.TrandRamIdxRh3Corrected]);
            this.series[(int)CitizenId.TrandVOC] = new DataSeriesViewModel(this.axes[7], this.trends[(int)CitizenId.TrandVOC]);
            this.series[(int)CitizenId.TrandHACCO2Val] = new DataSeriesViewModel(this.axes[7], this.trends[(int)CitizenId.TrandHACCO2Val]);
            this.series[(int)CitizenId.TrandPreheaterDutyCycle] = new DataSeriesViewModel(this.axes[6], this.trends[(int)CitizenId.TrandPreheaterDutyCycle]);
        }

        /// <summary>
        /// Updates the page's time range labels: the begin label comes from the page's first
        /// sample, and the end label is set only when the page is full. With a page size of 100,
        /// part 2 and 250 samples, begin is 200, so source[200] gives the begin label. End is 300,
        /// which is more than 250, so the end label becomes ZeroTimeStamp.
        /// </summary>
        void ScrollVmSlide(int part)
        {
            var begin = part * ChartScrollViewModel.PageSize;
            var end = begin + ChartScrollViewModel.PageSize;
            if (this.source.Count > begin)
            {
                this.BeginPartTimeStamp = this.source[begin].TimeStampValue.ToString("yyyy.MM.dd HH:mm:ss");
            }
            else
            {
                this.BeginPartTimeStamp = ZeroTimeStamp;
            }
            
            if (this.source.Count >= end)
            {
                this.EndPartTimeStamp = this.source[end - 1].TimeStampValue.ToString("yyyy.MM.dd HH:mm:ss");
            }
            else
            {
                this.EndPartTimeStamp = ZeroTimeStamp;
            }

            // Both properties have private setters without notification, so the change is
            // announced here explicitly.
            this.RaisePropertyChanged("BeginPartTimeStamp");
            this.RaisePropertyChanged("EndPartTimeStamp");
        }

        /// <summary>
        /// Rebuilds Graphs for a page: PageSize+1 points starting at begin, the last one being the
        /// first point of the next page. Slots past the end of source get empty samples stamped
        /// DateTime.MinValue, so the point count stays fixed. With 250 samples and a page size of
        /// 100, part 2 shows 50 real points and 51 empty ones.
        /// </summary>
        void ScrollVmScrolled(int part)
        {
            this.graphs.Clear();
            var begin = part * ChartScrollViewModel.PageSize;
            var until = begin + ChartScrollViewModel.PageSize + 1;
            for (var i = begin; i < until; i++)
            {
                if (this.source.Count > i)
                {
                    this.graphs.Add(this.source[i]);
                }
                else
                {
                    var emptyData = new CharNormalDataModel();
                    emptyData.SetTimeStamp(DateTime.MinValue);
                    this.graphs.Add(emptyData);
                }
            }
        }

        public IEnumerable<CharNormalDataModel> Graphs
        {
            get { return this.graphs; }
        }

        public AxisViewModel[] Axes
        {
            get { return this.axes; }
        }

        public DataSeriesViewModel[] Series
        {
            get { return this.series; }
        }

        public IEnumerable<TrendViewModel> Trends
        {
            get { return this.trends; }
        }

        /// <summary>
        /// Normalizes one sample, appends it, then passes the new count to the scroll view model;
        /// Graphs isn't touched here.
        /// </summary>
        public void Add(ChartDataModel cdm)
        {
            this.source.Add(ChartDataFactory.NormalizeData(cdm));
            this.ScrollViewModel.Update(this.source.Count);
        }

        /// <summary>
        /// Throws ArgumentNullException for a null sequence. Update runs once, after the whole
        /// batch. A null element fails inside NormalizeData, which leaves the earlier elements in
        /// source and skips Update.
        /// </summary>
        public void Add(IEnumerable<ChartDataModel> cdms)
        {
            if (cdms == null)
            {
                throw new ArgumentNullException("cdms");
            }

            foreach (var cdm in cdms)
            {
                this.source.Add(ChartDataFactory.NormalizeData(cdm));
            }

            this.ScrollViewModel.Update(this.source.Count);
        }

        /// <summary>
        /// Empties source and reports a count of 0; Graphs keeps its current points until the next
        /// scroll event.
        /// </summary>
        public void Clear()
        {
            this.source.Clear();
            this.ScrollViewModel.Update(this.source.Count);
        }

        public ChartScrollViewModel ScrollViewModel
        {
            get { return this.scrollVm; }
        }

        /// <summary>
        /// Formatted as yyyy.MM.dd HH:mm:ss, or ZeroTimeStamp when the page has no sample there;
        /// null until the first Slide event.
        /// </summary>
        public string BeginPartTimeStamp
        {
            get;
            private set;
        }

        public string EndPartTimeStamp
        {
            get;
            private set;
        }

        /// <summary>
        /// Placeholder shown when a page boundary has no sample.
        /// </summary>
        private const string ZeroTimeStamp = "--:--:--";

        /// <summary>
        /// Splits a 0xRRGGBB value into bytes with shifts and byte casts, with alpha fixed at 255:
        /// 0xCC6600 gives red 0xCC, green 0x66 and blue 0x00.
        /// </summary>
        private static Color ToColor(uint iCol)
        {
            return Color.FromArgb(255, (byte)(iCol >> 16), (byte)(iCol >> 8), (byte)(iCol));
        }
    }
}
