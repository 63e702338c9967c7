using System.Collections.Generic;
using System.Linq;

namespace Valbetra.Dornezo.Configurator.Policy
{
    public enum Role
    {
        User,
        Service
    }

    public class Account
    {
        public Account(Role role)
        {
            Role = role;
        }

        public Role Role { get; }
    }

    /// <summary>A part that the policeman lets be used (Release) or not (Arrest).</summary>
    public interface ICitizen
    {
        void Arrest();

        void Release();

        bool IsFree { get; }

        CitizenId Id { get; }
    }

    public interface IPoliceman
    {
        void Register(ICitizen citizen);

        void SetRole(Role role);

        void Raid();
    }

    public class Policeman : IPoliceman
    {
        /// <summary>What only the service role may use; the user role has the rest.</summary>
        private static readonly CitizenId[] ServiceOnly =
        {
            CitizenId.TabSoftware,
            CitizenId.SoftwareUpdateFunction,
            CitizenId.TestBypass,
            CitizenId.TestPreheat
        };

        private readonly List<ICitizen> citizens = new List<ICitizen>();
        private Role role;

        public void Register(ICitizen citizen)
        {
            citizens.Add(citizen);
        }

        public void SetRole(Role newRole)
        {
            role = newRole;
        }

        /// <summary>Releases each registered citizen that the role may use and arrests the others.</summary>
        public void Raid()
        {
            foreach (var citizen in citizens)
            {
                if (role == Role.Service || !ServiceOnly.Contains(citizen.Id))
                {
                    citizen.Release();
                }
                else
                {
                    citizen.Arrest();
                }
            }
        }
    }
}
