/*
 * Gives view models a free or arrested state that a policeman object switches, plus a base for log
 * views. Each CitizenViewModel resolves IPoliceman from the shared Unity container and registers
 * itself while it is being constructed. After that, Arrest and Release set IsFree and raise its
 * change notification. LogManagerViewModel adds reading and monitoring flags and a LoadRequest
 * event, and subclasses use CanLoad and OnLoad to offer and ask for a load.
 */
using System;
using Unity;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Core;

namespace Valbetra.Dornezo.Configurator.ViewModels
{
    /// <summary>
    /// A view model that registers with the policeman; its view's IsEnabled follows IsFree.
    /// </summary>
    public class CitizenViewModel : ViewModelLocal, ICitizen
    {
        private bool isFree;

        public CitizenViewModel(CitizenId id)
        {
            Id = id;
            // This runs inside the base constructor, so the policeman gets the object before any
            // derived constructor body has set its own fields.
            InstanceManager.Container.Resolve<IPoliceman>().Register(this);
        }

        public CitizenId Id { get; }

        public bool IsFree
        {
            get { return isFree; }
            private set
            {
                isFree = value;
                RaisePropertyChanged("IsFree");
            }
        }

        public void Arrest()
        {
            IsFree = false;
        }

        public void Release()
        {
            IsFree = true;
        }
    }

    /// <summary>A citizen that loads a log from the unit (LoadRequest) and can watch it live.</summary>
    public abstract class LogManagerViewModel : CitizenViewModel
    {
        private bool isReading;
        private bool isMonitoring;

        protected LogManagerViewModel(CitizenId id)
            : base(id)
        {
        }

        public event Action LoadRequest;

        public bool IsReading
        {
            get { return isReading; }
            set
            {
                isReading = value;
                RaisePropertyChanged("IsReading");
            }
        }

        public bool IsMonitoring
        {
            get { return isMonitoring; }
            set
            {
                isMonitoring = value;
                RaisePropertyChanged("IsMonitoring");
            }
        }

        protected bool CanLoad()
        {
            // A load is offered only while no read is in progress; outside code sets IsReading,
            // this class never does.
            return !IsReading;
        }

        protected void OnLoad()
        {
            var handler = LoadRequest;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
