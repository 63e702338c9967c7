/*
 * Ties fireplace presence options to the shared enum item behaviour.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class FireplaceItemViewModel: EnumItemViewModel<FireplaceInHouse>
    {
    
    }
}
