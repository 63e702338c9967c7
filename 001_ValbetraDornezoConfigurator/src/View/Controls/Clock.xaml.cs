/*
 * Turns a TimeSpan into rotation angles for the second, minute and hour hands defined in the XAML.
 */
using System;
using System.Windows.Controls;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for Clock.xaml
    /// </summary>
    public partial class Clock : UserControl
    {
        public Clock()
        {
            InitializeComponent();
        }

        public void Update(TimeSpan time)
        {
            // Seconds and minutes move 6 degrees per unit (360/60). The hour hand moves 30 degrees
            // per hour plus 0.5 per minute, so 3:30 gives 90 + 15 = 105.
            secondRotate.Angle = time.Seconds * 6;
            minuteRotate.Angle = time.Minutes * 6;
            hourRotate.Angle = time.Hours * 30 + time.Minutes * 0.5;
        }
    }
}
