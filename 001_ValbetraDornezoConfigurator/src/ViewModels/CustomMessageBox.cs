/*
 * Static wrappers that pass their arguments unchanged to the matching overloads of WPF's
 * MessageBox.Show and return its result, so the view models show dialogs through one place.
 */
using System.Windows;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public static class CustomMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            return MessageBox.Show(messageBoxText, caption);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return MessageBox.Show(messageBoxText, caption, button);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return MessageBox.Show(messageBoxText, caption, button, icon);
        }
    }
}
