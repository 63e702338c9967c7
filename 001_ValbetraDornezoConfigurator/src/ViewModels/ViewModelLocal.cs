using GalaSoft.MvvmLight;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>Base of the program's view models.</summary>
    public abstract class ViewModelLocal : ViewModelBase
    {
    }
}
