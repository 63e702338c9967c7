/*
 * Generic view models behind the settings tab controls, plus the base class for each settings
 * section. The range, value, string and text-range models each hold one value and an enabled flag.
 * They raise PropertyChanged for the value and for any string derived from it, so bound text
 * refreshes together. SettingPartViewModel gives each section a title looked up once from its
 * CitizenId, a reset permission, a firmware version, fixed version numbers, and an OnReset hook
 * that sections such as night mode override.
 */
using System;
using System.Runtime.CompilerServices;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Core;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class RangeSettingViewModel : ViewModelLocal
    {
        public RangeSettingViewModel()
        {
            ValueFormat = "0";
        }

        private double exp = 1;
        /// <summary>
        /// Exponent defaults to 1, while Minimum, Maximum and Default start at 0; no setter here
        /// clamps Value into the range.
        /// </summary>
        public double Exponent { get { return exp; } set { exp = value; RaisePropertyChanged("Exponent"); } }

        private double min;
        public double Minimum { get { return min; } set { min = value;  RaisePropertyChanged("Minimum");  } }

        private double max;
        public double Maximum { get { return max; } set { max = value; RaisePropertyChanged("Maximum"); } }

        private double val;
        /// <summary>
        /// Setting Value also raises ValueString, since that text is derived from it.
        /// </summary>
        public double Value { get { return val; } set { val = value; RaisePropertyChanged("Value"); RaisePropertyChanged("ValueString"); } }

        private double def;
        public double Default { get { return def; } set { def = value; RaisePropertyChanged("Default"); } }

        /// <summary>
        /// Plain auto-property without notification: changing it alone does not refresh ValueString
        /// until Value is set again.
        /// </summary>
        public string ValueFormat { get; set; }



        public string ValueString
        {
            // Formats with the current culture; with the default "0" format, 21.6 shows as "22".
            get { return val.ToString(ValueFormat); }
        }

        private bool isEnabled;
        public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; RaisePropertyChanged("IsEnabled"); } }
    }

    public class ValueSettingViewModel : ViewModelLocal
    {
        public ValueSettingViewModel()
        {
            ValueFormat = "0";
        }

        private double val;
        public double Value { get { return val; } set { val = value; RaisePropertyChanged("Value"); RaisePropertyChanged("ValueString"); } }

        public string ValueFormat { get; set; }



        public string ValueString
        {
            get { return val.ToString(ValueFormat); }
        }

		/// <summary>
		/// Unlike RangeSettingViewModel, this one starts enabled.
		/// </summary>
		private bool isEnabled = true;
        public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; RaisePropertyChanged("IsEnabled"); } }
    }


    public class StringSettingViewModel : ViewModelLocal
    {
        private string val = "";
        public string Value { get { return val; } set { val = value; RaisePropertyChanged("Value"); } }


		private bool isEnabled = true;
        public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; RaisePropertyChanged("IsEnabled"); } }
    }

    public class RangeSettingTextViewModel : ViewModelLocal
    {
        private double min;
        /// <summary>
        /// Raises the min and max strings as well as ValueString, although those two always return
        /// the same resource texts.
        /// </summary>
        public double Value { get { return val; } set { val = value; RaisePropertyChanged("Value"); RaisePropertyChanged("ValueString"); RaisePropertyChanged("ValueMaxString"); RaisePropertyChanged("ValueMinString"); } }

        public String ValueString
        {
            get
            {
                // Uses exact comparisons: 1 maps to medium, 2 to high, and every other value,
                // including 0, 3 and 1.5, to low.
                if (val == 1)
                {
                    return Resources.SettingsTab_Autosetpoint_VocSetpointMedium;
                }
                if (val == 2)
                {
                    return Resources.SettingsTab_Autosetpoint_VocSetpointHigh;
                }
                return Resources.SettingsTab_Autosetpoint_VocSetpointLow;
            }
        }

        public String ValueMinString
        {
            get { return Resources.SettingsTab_Autosetpoint_VocSetpointLow; }
           
        }

        public String ValueMaxString
        {
            get { return Resources.SettingsTab_Autosetpoint_VocSetpointHigh; }
        }

        private double max = 3;

        private double val;

       
        public RangeSettingTextViewModel()
        {
            
        }

        private double exp = 1;
        public double Exponent { get { return exp; } set { exp = value; RaisePropertyChanged("Exponent"); } }

        private bool isEnabled;
        public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; RaisePropertyChanged("IsEnabled"); } }
    }

    public class SettingPartViewModel : CitizenViewModel
    {
        public UInt32 FirmwareVersion { get; set; }       
        /// <summary>
        /// Each version field is its named number plus a fixed offset of 312, so Version269 is 581.
        /// These are readonly instance fields, not constants.
        /// </summary>
        public readonly UInt32 Version269 = 269 + 312;    
        public readonly UInt32 Version277 = 277 + 312;    
        public readonly UInt32 Version296 = 296 + 312;
        public readonly UInt32 Version300 = 456 + 312;

        public SettingPartViewModel(CitizenId id, ResetSettingsAvailable canReset) : base(id)
        {
            // The title is computed once here and uppercased with the current culture, so it never
            // changes for the instance.
            ttl = GetTitle(id).ToUpper();
            rsa = canReset;
        }

        private readonly String ttl;
        public String Title { get { return ttl; } }

        /// <summary>
        /// Does nothing by default; sections override it to restore their own values.
        /// </summary>
        public virtual void OnReset()
        { }

        private readonly ResetSettingsAvailable rsa;
        /// <summary>
        /// Set from the constructor argument; NightModeViewModel, for example, passes Allowed.
        /// </summary>
        internal ResetSettingsAvailable ResetAvailable { get { return rsa; } }

        private static string GetTitle(CitizenId id)
        {
            switch (id)
            {
                case CitizenId.SettingWeekProg11: return Resources.SettingsTab_Parts_WeekProgTitle;
                case CitizenId.SettingFilter: return Resources.SettingsTab_Parts_FilterTitle;
                case CitizenId.SettingDateTime: return Resources.SettingsTab_Parts_DateTimeTitle;
                case CitizenId.SettingAfterheat: return Resources.SettingsTab_Parts_AfterHeaterTitle;
                case CitizenId.SettingTcpIp: return Resources.SettingsTab_Parts_NetworkTitle;
                case CitizenId.SettingUnitType: return Resources.SettingsTab_Parts_TypeTitle;
                case CitizenId.SettingUnitSettings: return Resources.SettingsTab_Parts_UnitTitle;
                case CitizenId.SettingBypass: return Resources.SettingsTab_Parts_BypassTitle;
                case CitizenId.SettingAutoSetpointDemand: return Resources.SettingsTab_Parts_DemandTitle;
                case CitizenId.SettingExternalOverride: return Resources.SettingsTab_Parts_ExtOverrideTitle;
                case CitizenId.SettingFanSteps: return Resources.SettingsTab_Parts_FanStepsTitle;
                case CitizenId.SettingDefrost: return Resources.SettingsTab_Parts_DefrostTitle;
                case CitizenId.SettingNightMode: return Resources.SettingsTab_Parts_NightModeTitle;
                case CitizenId.SettingPlot: return Resources.SettingsTab_Parts_plot;
                // Unknown ids log a warning and return the enum name, which the constructor then
                // uppercases as the title.
                default:
                    NLog.LogManager.GetCurrentClassLogger().Warn("Title of settings part not support.");
                    
                    return id.ToString();

                    
            }
        }
    }
}
