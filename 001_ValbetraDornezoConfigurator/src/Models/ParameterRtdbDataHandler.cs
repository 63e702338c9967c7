using Valbetra.Dornezo.Rtdb;

namespace Valbetra.Dornezo.Configurator.Models
{
    /// <summary>One parameter's value as a number.</summary>
    public class ParameterRtdbDataHandler : RtdbDataHandler
    {
        private readonly IRtdbRow row;

        public ParameterRtdbDataHandler(IRtdbRow row)
            : base(row)
        {
            this.row = row;
        }

        public new double Value
        {
            get { return (double)GetValue(); }
        }

        protected override object GetValue()
        {
            return RtdbDataConverter.ToDouble(row);
        }
    }

    /// <summary>The unit's system number (its type), and the bypass state that comes with it.</summary>
    public class SystemNumberRtdbDataHandler : RtdbDataHandler
    {
        private readonly IRtdbRow systemType;
        private readonly IRtdbRow bypassState;

        public SystemNumberRtdbDataHandler(IRtdbRow systemType, IRtdbRow bypassState)
            : base(systemType, bypassState)
        {
            this.systemType = systemType;
            this.bypassState = bypassState;
        }

        /// <summary>The unit's last bypass state; 1 when bypass F and R are swapped.</summary>
        public static int BypassState { get; private set; }

        protected override object GetValue()
        {
            return (int)RtdbDataConverter.ToUInt(systemType.Value);
        }

        protected override void OnChanged(IRtdbRow sender)
        {
            if (sender == bypassState)
            {
                BypassState = (int)RtdbDataConverter.ToUInt(bypassState.Value);
            }

            base.OnChanged(sender);
        }
    }
}
