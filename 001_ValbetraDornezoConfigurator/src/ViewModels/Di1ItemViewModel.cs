/*
 * Ties digital input 1 options to the shared enum item behaviour.
 */
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class Di1ItemViewModel: EnumItemViewModel<DigitalInput1Kind>
    {
    }
}
