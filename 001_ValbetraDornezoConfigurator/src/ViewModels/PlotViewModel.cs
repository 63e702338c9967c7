/*
 * Backs a plot tab that turns a history log into chart data, saves that log as CSV, imports a CSV
 * into the chart and toggles monitoring. A log arrives through UpdateLogData, which stores it,
 * refreshes the statistics and rebuilds the chart. The stored log is shared by the save command,
 * whose CanSave check enables it only once a non-null log has been supplied. Viewing delegates to
 * the inherited OnLoad, and watching flips the inherited IsMonitoring flag and raises WatchChanged
 * for listeners.
 */
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Utils;
using Valbetra.Dornezo.Rtdb.Logs;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Plot view model.
    /// </summary>
    public class PlotViewModel : LogManagerViewModel, IPlotViewModel
    {
        private readonly ICommand          saveCmd;
        private readonly ICommand          watchCmd;
        private readonly ICommand          viewCmd;

        /// <summary>
        /// Null until UpdateLogData is called; read by CanSave, OnSave and ReloadViewLog.
        /// </summary>
        private IHistoryStorage             storage;
        private readonly HistoryStatisticViewModel statistic;
        private readonly ChartViewModel     chart;

        private readonly ICommand           importCsvCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlotViewModel"/> class.
        /// </summary>
        public PlotViewModel() : base(CitizenId.TabPlot)
        {
            saveCmd     = new RelayCommand(OnSave, CanSave);
            // The watch toggle uses the inherited CanLoad as its enable condition.
            watchCmd    = new RelayCommand(OnWatch, CanLoad);
            viewCmd     = new RelayCommand(OnViewLog, CanViewLog);

            importCsvCommand = new RelayCommand(OnImportCsv);

            storage     = null;
            // These placeholder texts stay until a log with at least one entry arrives.
            statistic   = new HistoryStatisticViewModel()
            {
                EntryCount      = 0,
                StartTime       = Resources.Plot_StartTimeUnknownDiscription,
                EndTime         = Resources.Plot_EndTimeUnknownDiscription,
                Interval        = Resources.Plot_IntervalUnknownDiscription,
                LoadTime        = Resources.Plot_LoadTimeNeverDiscription,
            };
            chart       = new ChartViewModel();
        }

        private void OnImportCsv()
        {
            OpenFileDialog dlg = new OpenFileDialog()
            {
                FileName = Resources.Plot_CvsFileDefaultName,
                AddExtension = true,
                Filter = Resources.Plot_CsvFilterForSaveDialog,
                FilterIndex = 0,
                Title = Resources.Plot_CsvFileOpenDialogTitle,
            };

            if (dlg.ShowDialog(Application.Current.MainWindow).Value)
            {
                // The whole file is read into memory first, so the converter receives every line
                // at once.
                var list = new List<string>();
                try
                {
                    using (StreamReader sr = new StreamReader(dlg.FileName))
                    {
                        String line;
                        while ((line = sr.ReadLine()) != null)
                        {
                            list.Add(line);
                        }
                    }

                    HistoryLogCsvConverter idc = new HistoryLogCsvConverter();
                    // ToArray runs the parse before the chart is touched, so a parse exception
                    // leaves the chart as it was.
                    var charts = idc.Parse(list).ToArray();

                    // Clearing first makes an import replace the chart contents rather than append
                    // to them. The stored log and the statistics are not changed, so Save still
                    // writes the stored log, not the imported data.
                    chart.Clear();
                    chart.Add(charts);
                }
                catch (Exception ex)
                {
                    // Any read or parse failure is shown with the exception message appended to
                    // the resource text.
                    CustomMessageBox.Show(Resources.Plot_ErrorFileImportMessage + ex.Message, Resources.ErrorMessageDialogTitel);
                }
            }
        }

        private bool CanViewLog()
        {
            // Viewing is blocked while the base class reports a read or monitoring in progress.
            return !IsReading && !IsMonitoring;
        }

        private void OnViewLog()
        {
            OnLoad();
        }

        private void ReloadViewLog()
        {
            chart.Clear();
            // Null entries are skipped, and each remaining entry becomes one chart data item.
            foreach (var log in storage.Entries)
            {
                if (log != null)
                {
                    var data = ChartDataFactory.CreateData(log);
                    chart.Add(data);
                }
            }
        }

        private void OnWatch()
        {
            IsMonitoring = !IsMonitoring;
            OnWatchChanged();
        }

        /// <summary>
        /// Gets the chart.
        /// </summary>
        public ChartViewModel Chart
        {
            get { return chart; }
        }

        /// <summary>
        /// Occurs when watch changed.
        /// </summary>
        public event Action WatchChanged;
        private void OnWatchChanged()
        {
            // The delegate is copied to a local so an unsubscribe between the null check and the
            // call cannot leave a null to invoke.
            Action handler = WatchChanged;
            if (handler != null)
                handler();
        }

        private bool CanSave()
        {
            return storage != null;
        }

        private void OnSave()
        {
            SaveFileDialog dlg = new SaveFileDialog()
            {
                FileName        = Resources.Plot_CvsFileDefaultName,
                AddExtension    = true,
                Filter          = Resources.Plot_CsvFilterForSaveDialog,
                FilterIndex     = 0,
                Title           = Resources.Plot_CsvFileSaveDialogTitle,
            };

            // If the user confirms, the converter's text for the stored log is written to the
            // chosen path with a StreamWriter.
            if (dlg.ShowDialog(Application.Current.MainWindow).Value)
            {
                var conv = new HistoryLogCsvConverter();
                var text = conv.Convert(storage);
                using(TextWriter sw = new StreamWriter(dlg.FileName))
                {
                    sw.Write(text);
                }
            }
        }

        /// <summary>
        /// Updates the log data.
        /// </summary>
        /// <param name="newStorage">The new history log.</param>
        public void UpdateLogData(IHistoryStorage newStorage)
        {
            storage = newStorage;
            // The load time is stamped even when the new log is null.
            statistic.LoadTime = DateTime.Now.ToString();
            if (storage != null)
            {
                // A null log leaves the count, the times and the chart from the previous log. An
                // empty log resets the count to 0 but keeps the earlier times and chart.
                statistic.EntryCount = storage.Entries.Count();
                if (statistic.EntryCount > 0)
                {
                    // The first and last entries are taken as start and end, so the entries are
                    // assumed to be in time order. For example, 10:00:00 and 10:05:30 give an
                    // interval of "00:05:30".
                    HistoryLogEntry first = storage.Entries.First();
                    HistoryLogEntry last = storage.Entries.Last();
                    var startTime = first.TimeStamp;
                    var endTime = last.TimeStamp;
                    statistic.StartTime = startTime.ToString();
                    statistic.EndTime = endTime.ToString();
                    statistic.Interval = (endTime - startTime).ToString();
                    // The chart is rebuilt only when the log has at least one entry.
                    ReloadViewLog();
                }
            }
        }

        /// <summary>
        /// Gets the save command.
        /// </summary>
        public ICommand SaveCommand
        {
            get { return saveCmd; }
        }

        /// <summary>
        /// Gets the watch command.
        /// </summary>
        public ICommand WatchCommand
        {
            get { return watchCmd; }
        }

        /// <summary>
        /// Gets the view command.
        /// </summary>
        public ICommand ViewCommand
        {
            get { return viewCmd; }
        }

        public ICommand ImportCsvCommand
        {
            get { return importCsvCommand; }
        }

        /// <summary>
        /// Gets the statistic.
        /// </summary>
        public HistoryStatisticViewModel Statistic
        {
            get { return statistic; }
        }
    }
}
