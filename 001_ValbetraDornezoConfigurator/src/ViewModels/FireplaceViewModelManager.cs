/*
 * Lists the two fireplace presence options with localized titles. Not present is selected at
 * construction by setting the field directly, so no notification fires.
 */
using System;
using Valbetra.Dornezo.Configurator.Properties;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    public class FireplaceViewModelManager: EnumViewModelManager<FireplaceInHouse, FireplaceItemViewModel>
    {
        public FireplaceViewModelManager()
            : base(FireplaceInHouse.NotPresent/*default, do not produce notify property event*/, 
            new[]
            {
                FireplaceInHouse.NotPresent,
                FireplaceInHouse.Present
            },
            GetTitle)
        {
        }

        /// <summary>
        /// Unlike the digital input managers, any value other than the two listed ones throws
        /// instead of falling back to the enum name.
        /// </summary>
        private static string GetTitle(FireplaceInHouse value)
    {
        switch (value)
        {
            case FireplaceInHouse.NotPresent:
                return Resources.SettingsTab_House_FareplaseNotPresent;
            case FireplaceInHouse.Present:
                return Resources.SettingsTab_House_FareplasePresent;
            default:
                throw new ArgumentOutOfRangeException("value");
        }
    }
    }
}
