/*
 * Presents the two digital input override modes as selection lists and keeps them synchronized
 * with the real-time database. Database changes and resets go through SetSelected, so they update
 * listeners without the attention message or the user-change flag. GetRtdbData encodes each
 * current selection as a uint under the door usage mode parameters.
 */
using System.Collections.Generic;
using System.Windows;
using Valbetra.Dornezo.Configurator.Models;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Rtdb;
using Valbetra.Dornezo.Rtdb.Models;
using Unity;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class ExternalOverrideSettingsViewModel: SettingPartViewModel, IRtdbDependent, IRtdbUpdates
    {
        private readonly ISystemSettings systemSettings;
        private readonly Di1ViewModelManager di1;
        private readonly Di2ViewModelManager di2;

        public ExternalOverrideSettingsViewModel(): base(CitizenId.SettingExternalOverride, ResetSettingsAvailable.Allowed)
        {
            systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
            this.di1 = new Di1ViewModelManager();
            this.di2 = new Di2ViewModelManager();
        }

        /// <summary>
        /// TypeReset 0 runs the base reset and then forces both inputs to fan step zero. TypeReset
        /// 1 restores the modes stored in customer settings without the base reset. Any other value
        /// leaves everything unchanged.
        /// </summary>
        public override void OnReset()
        {
            if (systemSettings.CustomerSettings.TypeReset == 0)
            {
                base.OnReset();
                DI1.SetSelected(DigitalInput1Kind.FanStepZero);
                DI2.SetSelected(DigitalInput2Kind.FanStepZero);
            }
            if (systemSettings.CustomerSettings.TypeReset == 1)
            {
                DI1.SetSelected((DigitalInput1Kind)systemSettings.CustomerSettings.prmDI1OverrideUsingMode);
                DI2.SetSelected((DigitalInput2Kind)systemSettings.CustomerSettings.prmDI2OverrideUsingMode);
            }
        }

        public Di1ViewModelManager DI1
        {
            get { return di1; }
        }

        public Di2ViewModelManager DI2
        {
            get { return di2; }
        }

        /// <summary>
        /// Call this once per data manager, because each call adds another pair of handlers and
        /// none is removed. A raw value that matches no listed mode leaves the selection as it was.
        /// </summary>
        public void SetDepending(DataManager dataManager)
        {
            dataManager.DI1OverrideUsingMode.Changed += () =>
            {
                DI1.SetSelected((DigitalInput1Kind)dataManager.DI1OverrideUsingMode.Value);
            };
            dataManager.DI2OverrideUsingMode.Changed += () =>
            {
                DI2.SetSelected((DigitalInput2Kind)dataManager.DI2OverrideUsingMode.Value);
            };
        }

        public IEnumerable<ParameterNames> GetDepending()
        {
            yield return ParameterNames.OpenDOor1UsageMode;
            yield return ParameterNames.OpenDOor2UsageMode;
        }

        /// <summary>
        /// Both managers need a selection before this is enumerated. Initially they have none,
        /// because Disable is not among their items.
        /// </summary>
        public IEnumerable<ParameterRawData> GetRtdbData()
        {
            yield return new ParameterRawData(ParameterNames.OpenDOor1UsageMode, RtdbDataConverter.ToRaw((uint)di1.Selected.Value));
            yield return new ParameterRawData(ParameterNames.OpenDOor2UsageMode, RtdbDataConverter.ToRaw((uint)di2.Selected.Value));
        }

        /// <summary>
        /// The sender is ignored; this shows the same attention message as the Selected setter.
        /// </summary>
        public void ShowMessage(object sender)
        {
            CustomMessageBox.Show(Resources.ExtOverrideSettings_AttensionMessage, Resources.ErrorMessageDialogTitel,
                MessageBoxButton.OK);
        }
    }
}
