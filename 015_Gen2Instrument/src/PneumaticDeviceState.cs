/*
 * Holds per-device simulation values apart from the device objects, so each state can be copied or
 * observed on its own. Only the single-input, multiple-output state carries data, the last
 * pressure received, and it raises a change notification when that is set to a different value.
 * The empty subclasses give each device kind a distinct state type for CreateState.
 */
using Gen2Core;

namespace Gen2Instrument
{
    public class PneumaticDeviceState : ObservableObject
    {
        public virtual void CopyState(PneumaticDeviceState src)
        {
        }
    }

    public class SingleInputMultipleOutputPneumaticDeviceState : PneumaticDeviceState
    {
        protected PressureState pressureState;
        public PressureState PressureState
        {
            get { return pressureState; }
            set
            {
                // Compared with !=, so assigning the same value again raises no notification.
                if( pressureState != value )
                {
                    pressureState = value;
                    RaisePropertyChanged("PressureState");
                }
            }
        }

        public override void CopyState(PneumaticDeviceState src)
        {
            base.CopyState(src);
            // Writes the field directly, so CopyState raises no PropertyChanged; src must be this
            // type or a subclass.
            this.pressureState = (src as SingleInputMultipleOutputPneumaticDeviceState).pressureState;
        }

    }

    public class PneumaticOutputState : SingleInputMultipleOutputPneumaticDeviceState
    {
    }

    public class CarrierInputState : PneumaticOutputState
    {
    }

    public class PneumaticInputState : SingleInputMultipleOutputPneumaticDeviceState
    {
    }

    public class CarrierVentState : PneumaticInputState
    {
    }
}
