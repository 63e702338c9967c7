using System;

namespace Valbetra.Dornezo.Core
{
    public enum ApplicationEventTypes
    {
        DemoEvent
    }

    public class InformedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Carries application events from the part that raises them to the parts that show them.
    /// </summary>
    public interface INotifier
    {
        event Action<ApplicationEventTypes, InformedEventArgs> Informed;

        void Notify(ApplicationEventTypes eventType, InformedEventArgs args);
    }

    public class Notifier : INotifier
    {
        public event Action<ApplicationEventTypes, InformedEventArgs> Informed;

        public void Notify(ApplicationEventTypes eventType, InformedEventArgs args)
        {
            var handler = Informed;
            if (handler != null)
            {
                handler(eventType, args);
            }
        }
    }
}
