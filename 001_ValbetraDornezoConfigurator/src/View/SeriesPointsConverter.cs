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
            var onAxis = ((IEnumerable<DataSeriesViewModel>)values[5]).Where(s => s.Axis == series.Axis).ToList();
            var points = rows.Select((row, index) => new { row, index })
                .Where(p => p.row.TimeStampValue != DateTime.MinValue)
                .Select(p => new { x = p.index, y = Value(series, p.row), axis = onAxis.Select(s => Value(s, p.row)).ToList() })
                .ToList();
            if (points.Count == 0)
            {
                return new PointCollection();
            }

            var labels = series.Axis.Labels;
            var minimum = labels != null ? labels.Min(l => l.Value) - 1 : points.Min(p => p.axis.Min());
            var maximum = labels != null ? labels.Max(l => l.Value) + 1 : points.Max(p => p.axis.Max());
            if (maximum <= minimum)
            {
                minimum -= 1;
                maximum += 1;
            }

            var step = width / Math.Max(1, rows.Count - 1);
            return new PointCollection(points.Select(p => new Point(p.x * step, height - (p.y - minimum) / (maximum - minimum) * height)));
        }

        private static double Value(DataSeriesViewModel series, CharNormalDataModel row)
        {
            return (double)typeof(CharNormalDataModel).GetProperty(series.Trand.Id.ToString().Substring(TrandPrefix.Length)).GetValue(row);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
