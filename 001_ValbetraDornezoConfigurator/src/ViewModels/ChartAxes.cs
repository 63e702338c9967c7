/*
 * Describes the chart's axes and series for drawing and labelling. An AxisViewModel with labels
 * gives a fixed scale, and its ticks are named through AxisValueToLabelConverter; one without
 * labels leaves SeriesPointsConverter to scale from the data. Each DataSeriesViewModel joins a
 * trend to an axis, and series that hold the same axis object share one scale.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Rtdb.Logs;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>A text shown at a value of an axis.</summary>
    public class AxisLabels
    {
        public AxisLabels(double value, string label)
        {
            Value = value;
            Label = label;
        }

        public double Value { get; }

        public string Label { get; }
    }

    /// <summary>The labelled axes: the digital traces at the levels ChartDataFactory gives them, and the sensor errors.</summary>
    public static class AxisDefine
    {
        public static AxisLabels[] DigitalAxis
        {
            get
            {
                // A new array is built on each read; each digital trace has a "0" level and a
                // named level one above it, e.g. bypass F at 3 and 4.
                return new[]
                {
                    new AxisLabels(3, "0"), new AxisLabels(4, Resources.Plot_BypassFTitle),
                    new AxisLabels(5, "0"), new AxisLabels(6, Resources.Plot_BypassRTitle),
                    new AxisLabels(9, "0"), new AxisLabels(10, Resources.Plot_Di1InputTitle),
                    new AxisLabels(11, "0"), new AxisLabels(12, Resources.Plot_Di2InputTitle)
                };
            }
        }

        public static AxisLabels[] ErrorAxis
        {
            get
            {
                // One label per TemperatureErrors member, in enum order, at the level
                // ChartDataFactory.NormalError gives it, with the member's name as its text.
                return Enum.GetValues(typeof(TemperatureErrors)).Cast<TemperatureErrors>()
                    .Select(error => new AxisLabels(ChartDataFactory.NormalError(error), error.ToString()))
                    .ToArray();
            }
        }
    }

    /// <summary>Shows an axis value as its label; a value without a label shows nothing.</summary>
    public abstract class AxisValueToLabelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var number = System.Convert.ToDouble(value, culture);
            // Values are compared exactly, so a tick at 3.5 finds no label and shows empty; where
            // two labels share a value, the first one wins.
            var label = GetLabels().FirstOrDefault(l => l.Value == number);
            return label == null ? string.Empty : label.Label;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        protected abstract AxisLabels[] GetLabels();
    }

    /// <summary>An axis of the chart; a labelled one spans its labels, another its data.</summary>
    public class AxisViewModel
    {
        public AxisViewModel()
        {
        }

        public AxisViewModel(AxisLabels[] labels)
        {
            Labels = labels;
        }

        /// <summary>
        /// Null when unlabelled; a labelled axis is widened by 1 on each side, so the digital
        /// labels 3 to 12 span 2 to 13.
        /// </summary>
        public AxisLabels[] Labels { get; }
    }

    public class DataSeriesViewModel
    {
        public DataSeriesViewModel(AxisViewModel axis, TrendViewModel trend)
        {
            Axis = axis;
            Trend = trend;
        }

        public AxisViewModel Axis { get; }

        public TrendViewModel Trend { get; }
    }
}
