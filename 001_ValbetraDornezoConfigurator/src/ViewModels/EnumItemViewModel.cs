/*
 * Holds one enum option's value and display title. Both stay at their defaults until Init runs,
 * which the manager calls right after constructing each item.
 */
namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public abstract class EnumItemViewModel<T>: IEnumItemViewModel<T>
    {
        private T value;
        private string title;

        public T Value
        {
            get { return value; }
        }

        public string Title
        {
            get { return title; }
        }

        public virtual void Init(T itemValue, string itemTitle)
        {
            this.value = itemValue;
            this.title = itemTitle;
        }
    }
}
