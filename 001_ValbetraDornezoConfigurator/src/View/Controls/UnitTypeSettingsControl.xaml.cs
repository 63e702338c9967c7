/*
 * Code-behind that asks the user to confirm before editing the serial-number text box. A flag arms
 * the confirmation each time the control becomes visible and disarms it when the control is
 * hidden. The first key press after that prompts once, and confirming lets typing continue freely
 * until the next show.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for UnitTypeSettingsControl.xaml
    /// </summary>
    public partial class UnitTypeSettingsControl : UserControl
    {
        /// <summary>
        /// True means the next key pressed in TextBoxSerial must be confirmed first.
        /// </summary>
        bool bTextch = true;

        public UnitTypeSettingsControl()
        {
            InitializeComponent();
            // Cleared after construction so that only becoming visible arms the prompt.
            bTextch = false;
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(UnitTypeSettingsControl_IsVisibleChanged);
            TextBoxSerial.KeyDown += new KeyEventHandler(TextBox_KeyDown);
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if(bTextch)
            {
                // On Cancel the key is marked handled, so it is not entered, and the flag stays
                // set, so the next key prompts again. On OK the flag is cleared and the key goes
                // through.
                if (CustomMessageBox.Show(Properties.Resources.Message_change_serial_number, Properties.Resources.Splash_WarningMessageWindowTitle, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
                {
                    e.Handled = true;//Cancel to input
                }
                else
                {
                    bTextch = false;
                    e.Handled = false;
                }
            }
        }

        public void UnitTypeSettingsControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Example: hide then show sets true, and the first keystroke prompts. Hiding sets
            // false.
            if ((bool)e.NewValue == true)
            {
                bTextch = true;
            }
            else
            {
                bTextch = false;
            }
        }
    }
}
