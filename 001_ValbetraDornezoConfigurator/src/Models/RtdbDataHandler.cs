using System;
using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.Models
{
    public abstract class RtdbDataHandler : IRtdbDataHandler
    {
        /// <summary>
        /// Subscribes to each row's Changed, so a change in any row raises this handler's Changed.
        /// </summary>
        protected RtdbDataHandler(params IRtdbRow[] rows)
        {
            foreach (var row in rows)
            {
                row.Changed += OnChanged;
            }
        }

        protected abstract object GetValue();

        public object Value
        {
            // Recomputed on every read, never cached.
            get { return GetValue(); }
        }

        public event Action Changed;

        protected virtual void OnChanged(IRtdbRow sender)
        {
            RaiseChanged();
        }

        private void RaiseChanged()
        {
            // Local copy avoids a null call if the last subscriber detaches between check and
            // invoke.
            var handler = Changed;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
