/*
 * Feeds AxisDefine.ErrorAxis, the labels on ChartViewModel's error axis, to the base label
 * conversion.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class ErrorAxisValueToLabelConverter : AxisValueToLabelConverter
    {
        protected override AxisLabels[] GetLabels()
        {
            return AxisDefine.ErrorAxis;
        }
    }
}
