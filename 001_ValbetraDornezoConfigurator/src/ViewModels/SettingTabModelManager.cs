/*
 * Small view models for the settings tab: two enum pickers and two address editors. The house
 * pickers hand a default value, a fixed list of choices and a title function to
 * EnumViewModelManager, with titles taken from resources. The IP and MAC editors hold one byte per
 * field, each raising PropertyChanged, and pack or unpack those bytes into the unsigned integers
 * the rest of the settings use.
 */
using System;
using System.Linq;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Core.Containers;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// Adds nothing to the generic enum item; it only closes the generic type over HousingKind.
    /// </summary>
    public class HousingItemViewModel : EnumItemViewModel<HousingKind>
    {

    }

    public class HousingViewModelManager : EnumViewModelManager<HousingKind, HousingItemViewModel>
    {
        /// <summary>
        /// HousingKind.None goes to the base as the first argument and is not in the list of
        /// choices; NonSocial is listed before Social.
        /// </summary>
        public HousingViewModelManager() : base(
            HousingKind.None,
            new[]
            {
                HousingKind.NonSocial,
                HousingKind.Social
            },
            GetTitle
        )
        {
        }

        /// <summary>
        /// Values without a resource string, such as None, fall back to the enum member's name.
        /// </summary>
        private static string GetTitle(HousingKind value)
        {
            switch (value)
            {
                case HousingKind.Social: return Resources.SettingsTab_House_HousingSocial;
                case HousingKind.NonSocial: return Resources.SettingsTab_House_HousingNonSocial;
                default: return value.ToString();
            }
        }
    }

    public class IsolationItemViewModel : EnumItemViewModel<IsolationOfHouseKind>
    {
    }

    public class IsolationViewModelManager : EnumViewModelManager<IsolationOfHouseKind, IsolationItemViewModel>
    {
        public IsolationViewModelManager() : base(
            IsolationOfHouseKind.Default,
            new[]
            {
                IsolationOfHouseKind.Good,
                IsolationOfHouseKind.Poor
            },
            GetTitle
        )
        {
            // The isolation picker starts enabled, and IsEnabled can later switch it off while
            // notifying bound views.
            isEnabled = true;
        }

        private static string GetTitle(IsolationOfHouseKind value)
        {
            switch (value)
            {
                case IsolationOfHouseKind.Good: return Resources.SettingsTab_House_IsolationGood;
                case IsolationOfHouseKind.Poor: return Resources.SettingsTab_House_IsolationPoor;
                default: return value.ToString();
            }
        }

        private bool isEnabled;
        public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; RaisePropertyChanged("IsEnabled"); } }

    }

    public class IpAddressViewModel : ViewModelLocal
    {
        /// <summary>
        /// Data0 is the most significant byte of the packed value and Data3 the least significant.
        /// </summary>
        private Byte data0;
        public Byte Data0
        {
            get { return data0; }
            set
            {
                data0 = value;
                RaisePropertyChanged("Data0");
            }
        }

        private Byte data1;
        public Byte Data1
        {
            get { return data1; }
            set
            {
                data1 = value;
                RaisePropertyChanged("Data1");
            }
        }

        private Byte data2;
        public Byte Data2
        {
            get { return data2; }
            set
            {
                data2 = value;
                RaisePropertyChanged("Data2");
            }
        }

        private Byte data3;
        public Byte Data3
        {
            get { return data3; }
            set
            {
                data3 = value;
                RaisePropertyChanged("Data3");
            }
        }

        public UInt32 GetValue()
        {
            // Each byte is shifted as an int before the cast. A Data0 of 128 or more therefore
            // gives a negative int, but its bits still land in the top byte. Bytes 1, 2, 3, 4 give
            // 0x01020304.
            return (UInt32)(data0 << 24) | (UInt32)(data1 << 16) | (UInt32)(data2 << 8) | data3;
        }

        /// <summary>
        /// Inverse of GetValue: 0x01020304 sets Data0 to 1 through Data3 to 4, raising four
        /// PropertyChanged events.
        /// </summary>
        public void SetValue(UInt32 val)
        {
            Data0 = (Byte)(val >> 24);
            Data1 = (Byte)((val >> 16) & 0xFF);
            Data2 = (Byte)((val >> 8) & 0xFF);
            Data3 = (Byte)((val) & 0xFF);
        }

        /// <summary>
        /// Reads the bytes in the opposite order to SetValue. 0x01020304 sets Data3 to 1 and Data0
        /// to 4, so GetValue called afterwards returns 0x04030201.
        /// </summary>
        public void SetValue1(UInt32 val)
        {
            Data3 = (Byte)(val >> 24);
            Data2 = (Byte)((val >> 16) & 0xFF);
            Data1 = (Byte)((val >> 8) & 0xFF);
            Data0 = (Byte)((val) & 0xFF);
        }
    }

    public class MacAddressViewModel : ViewModelLocal
    {

        private Byte data0;
        public Byte Data0
        {
            get { return data0; }
            set
            {
                data0 = value;
                RaisePropertyChanged("Data0");
            }
        }

        private Byte data1;
        public Byte Data1
        {
            get { return data1; }
            set
            {
                data1 = value;
                RaisePropertyChanged("Data1");
            }
        }

        private Byte data2;
        public Byte Data2
        {
            get { return data2; }
            set
            {
                data2 = value;
                RaisePropertyChanged("Data2");
            }
        }

        private Byte data3;
        public Byte Data3
        {
            get { return data3; }
            set
            {
                data3 = value;
                RaisePropertyChanged("Data3");
            }
        }

        private Byte data4;
        public Byte Data4
        {
            get { return data4; }
            set
            {
                data4 = value;
                RaisePropertyChanged("Data4");
            }
        }

        private Byte data5;
        public Byte Data5
        {
            get { return data5; }
            set
            {
                data5 = value;
                RaisePropertyChanged("Data5");
            }
        }

        /// <summary>
        /// Splits the six bytes across two words. First carries Data0 and Data1 in its low 16 bits,
        /// and Second carries Data2 to Data5. Bytes 1 through 6 give First 0x0102 and Second
        /// 0x03040506.
        /// </summary>
        public Pair<UInt32, UInt32> GetValue()
        {
            return new Pair<UInt32, UInt32>
            {
                First = (uint) (data0 << 8) | data1,
                Second = (uint) (data2 << 24) | (uint) (data3 << 16) | (uint) (data4 << 8) | data5
            };
        }

        /// <summary>
        /// Inverse of GetValue; any bits of First above its low 16 are dropped by the masks.
        /// </summary>
        public void SetValue(Pair<UInt32, UInt32> data)
        {
            Data2 = (Byte)(data.Second >> 24);
            Data3 = (Byte)((data.Second >> 16) & 0xFF);
            Data4 = (Byte)((data.Second >> 8) & 0xFF);
            Data5 = (Byte)((data.Second) & 0xFF);
            Data0 = (Byte)((data.First >> 8) & 0xFF);
            Data1 = (Byte)((data.First) & 0xFF);
        }
    }
}
