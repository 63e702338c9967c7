/*
 * Ties digital input 2 options to the shared enum item behaviour.
 */
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class Di2ItemViewModel: EnumItemViewModel<DigitalInput2Kind>
    {
    }
}
