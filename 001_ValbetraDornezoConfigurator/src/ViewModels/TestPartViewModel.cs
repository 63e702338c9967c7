/*
 * View model for one part of a test screen, identified by a CitizenId. It keeps an upper-cased
 * title derived from that id and a reset-availability value passed in, and offers an empty OnReset
 * for derived parts to override.
 */
using NLog;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class TestPartViewModel : CitizenViewModel
    {
        private readonly string ttl;
        private readonly ResetSettingsAvailable rsa;
        public uint FirmwareVersion { get; set; }

        public readonly uint Version269 = 581u;
        public readonly uint Version277 = 589u;
        public readonly uint Version296 = 608u;
        /// <summary>
        /// Evaluates to 512 + 256 = 768.
        /// </summary>
        public readonly uint Version300 = (1 << 0x9) + (1 << 0x8);

        public TestPartViewModel(CitizenId id, ResetSettingsAvailable canReset)
            : base(id)
        {
            ttl = GetTitle(id).ToUpper();
            rsa = canReset;
        }

        /// <summary>
        /// Reset part of TestViewModel or its own parameters to defaults values. 
        /// TestVieModel will reset server values.
        /// </summary>
        public virtual void OnReset()
        {
        }

        internal ResetSettingsAvailable ResetAvailable => rsa;
        public string Title => ttl;

        /// <summary>
        /// Only TestBypass and TestPreheat have resource titles. Any other id logs a warning and
        /// falls back to the enum name, which the constructor then upper-cases.
        /// </summary>
        private static string GetTitle(CitizenId id)
        {
            switch (id)
            {
                case CitizenId.TestBypass: return Resources.TestTab_Parts_BypassTitle;
                case CitizenId.TestPreheat: return Resources.TestTab_Parts_PreheaterTitle;
                default:
                    LogManager.GetCurrentClassLogger().Warn("Title of settings part not support.");
                    return id.ToString();
            }
        }
    }
}
