/*
 * Feeds AxisDefine.DigitalAxis, the labels ChartViewModel gives its digital axis, to the base
 * label conversion.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class DigitAxisValueToLabelConverter : AxisValueToLabelConverter
    {
        protected override AxisLabels[] GetLabels()
        {
            return AxisDefine.DigitalAxis;
        }
    }
}
