/*
 * Builds a bindable list of enum options from a value sequence and tracks which one is selected.
 * There are three ways to select: the Selected setter marks a user change, notifies and may show
 * an attention message. SetSelected notifies binding and Changed listeners.
 * SetSelectedWithoutNotify only notifies binding.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb.Models;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public abstract class EnumViewModelManager<T, I>: ViewModelLocal where I: IEnumItemViewModel<T>, new()
    {
        private readonly ObservableCollection<I> items;
        private I sel;

        /// <summary>
        /// Items keep the order of the collection. If the selected value appears more than once,
        /// the last match wins; if it is absent, sel keeps its default. A null titleGetter falls
        /// back to ToString.
        /// </summary>
        protected EnumViewModelManager(T selected, IEnumerable<T> collection, Func<T, string> titleGetter)
        {
            this.items = new ObservableCollection<I>();
            foreach (T item in collection)
            {
                var itemViewModel = new I();
                var itemValue = item;
                var itemTitle = titleGetter != null ? titleGetter(item) : item.ToString();
                itemViewModel.Init(itemValue, itemTitle);
                this.items.Add(itemViewModel);
                if (object.Equals(item, selected))
                    this.sel = itemViewModel;
            }
            this.IsUserChanged = false;
        }

        public event Action<I> Changed;

        public bool IsUserChanged { get; private set; }

        public IEnumerable<I> Items
        {
            get
            {
                return items;
            }
        }

        public I Selected
        {
            get
            {
                return this.sel;
            }
            // Notification goes to binding first and then to Changed. Choosing fan step zero or
            // four on either digital input shows the attention message afterwards. Values of other
            // enum types compare unequal here, so they never trigger it.
            set
            {
                this.sel = value;
                IsUserChanged = true;
                RaisePropertyChanged("Selected");
                RaiseChanged();
                if (sel.Value.Equals(DigitalInput1Kind.FanStepZero) || sel.Value.Equals(DigitalInput1Kind.FanStepFour) || sel.Value.Equals(DigitalInput2Kind.FanStepZero) || sel.Value.Equals(DigitalInput2Kind.FanStepFour))
                {
                    CustomMessageBox.Show(Resources.ExtOverrideSettings_AttensionMessage, Resources.ErrorMessageDialogTitel,
                        MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// The handler is copied to a local before the null check so that an unsubscription between
        /// the check and the call cannot cause a null call.
        /// </summary>
        public void RaiseChanged()
        {
            Action<I> action = this.Changed;
            if (action == null)
                return;
            action(this.Selected);
        }

        /// <summary>
        /// This path leaves IsUserChanged and the message box untouched. With no match, nothing
        /// changes and nothing is raised. Every matching item notifies, so duplicate values fire
        /// more than once.
        /// </summary>
        public void SetSelected(T newSelect)
        {
            foreach (I item in Items)
            {
                if (object.Equals(newSelect, item.Value))
                {
                    this.sel = item;
                    RaisePropertyChanged("Selected");
                    RaiseChanged();
                }
            }
        }

        /// <summary>
        /// This path stops at the first match and raises no Changed event. With no match, it clears
        /// the selection to default instead of keeping the old one.
        /// </summary>
        internal void SetSelectedWithoutNotify(T newSelect)
        {
            foreach (I item in Items)
            {
                if (object.Equals(newSelect, item.Value))
                {
                    this.sel = item;
                    RaisePropertyChanged("Selected");
                    return;
                }
            }
            this.sel = default(I);
            RaisePropertyChanged("Selected");
        }       
    }
}
