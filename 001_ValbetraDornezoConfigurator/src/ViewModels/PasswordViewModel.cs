using Unity;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Core;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// The password dialog's choice: no password opens the user role, the customer's service
    /// password the service role.
    /// </summary>
    public class PasswordViewModel : ViewModelLocal, IPasswordViewModel
    {
        private readonly ISystemSettings systemSettings;

        public PasswordViewModel()
        {
            systemSettings = InstanceManager.Container.Resolve<ISystemSettings>();
        }

        public string Password { get; set; }

        public Account GetAccount()
        {
            if (string.IsNullOrEmpty(Password))
            {
                return new Account(Role.User);
            }

            return Password == systemSettings.CustomerSettings.ServicePassword ? new Account(Role.Service) : null;
        }
    }
}
