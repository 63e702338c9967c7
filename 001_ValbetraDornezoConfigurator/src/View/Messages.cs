/*
 * A plain window showing the message text as its content, sized to fit it and centred on the
 * screen.
 */
using System.Windows;

namespace Valbetra.Dornezo.Configurator.View
{
    /// <summary>A small window that shows one message.</summary>
    public class Messages : Window
    {
        public Messages(string message)
        {
            Content = message;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }
}
