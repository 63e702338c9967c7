/*
 * Holds one alarm entry for display: its identifier, name, short and full descriptions, time stamp
 * and hidden flag, plus a localized text form of that flag.
 */
using System;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Logs;
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class AlarmEntryViewModel : ViewModelLocal
    {
        public Valbetra.Dornezo.Rtdb.Logs.AlarmId ID { get; set; }

        public string Name { get; set; }
       
        public String Description { get; set; }
       
        public String FullDescription { get; set; }
       
        public DateTime TimeStamp { get; set; }
       
        public bool IsHide { get; set; }

        /// <summary>
        /// Computed on every read, so it always follows IsHide.
        /// </summary>
        public string sIsHide => IsHide ? Resources.Alarms_true : Resources.Alarms_false;
    }
}
