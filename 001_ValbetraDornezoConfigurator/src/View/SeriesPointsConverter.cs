using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.View
{
    /// <summary>
    /// Draws a series over the chart's page: values are the series, the page's rows, their count
    /// (so that the line follows the page), the plot's width and height, and all the chart's series.
    /// A labelled axis spans its labels; another spans the values on the page of all the series on it.
    /// </summary>
    public class SeriesPointsConverter : IMultiValueConverter
    {
        private const string TrandPrefix = "Trand";

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var series = (DataSeriesViewModel)values[0];
            var rows = ((IEnumerable<CharNormalDataModel>)values[1]).ToList();
            var width = (double)values[3];
            var height = (double)values[4];
            var shown = rows.Select((row, index) => new { row, index })
                .Where(p => p.row.TimeStampValue != DateTime.MinValue)
                .ToList();
            if (shown.Count == 0)
            {
                return new PointCollection();
            }

            var labels = series.Axis.Labels;
            var spanned = labels != null
                ? labels.Select(l => l.Value).ToList()
                : ((IEnumerable<DataSeriesViewModel>)values[5]).Where(s => s.Axis == series.Axis).SelectMany(s => shown.Select(p => Value(s, p.row))).ToList();
            var margin = labels != null ? 1 : 0;
            var minimum = spanned.Min() - margin;
            var maximum = spanned.Max() + margin;
            if (maximum <= minimum)
            {
                minimum -= 1;
                maximum += 1;
            }

            var step = width / Math.Max(1, rows.Count - 1);
            return new PointCollection(shown.Select(p => new Point(p.index * step, height - (Value(series, p.row) - minimum) / (maximum - minimum) * height)));
        }

        private static double Value(DataSeriesViewModel series, CharNormalDataModel row)
        {
            return (double)typeof(CharNormalDataModel).GetProperty(series.Trend.Id.ToString().Substring(TrandPrefix.Length)).GetValue(row);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
