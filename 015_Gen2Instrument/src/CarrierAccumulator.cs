/*
 * Simulates a carrier input that holds pressure behind a check valve. When its parent is a
 * check-valve actuator output, the accumulator copies that parent state's IsActive flag. While
 * active, it passes the incoming pressure through and records it. While inactive, it returns a
 * held pressure that can only rise, to the input minus 1.5 floored at 0. Any other parent leaves
 * the pressure unchanged, and the held value carries between passes only through the states
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gen2Instrument
{
    public class CarrierAccumulator : CarrierInput
    {
        private ThreeWayValve parentCheckValveActuatorValve;
        public ThreeWayValve ParentCheckValveActuatorValve
        {
            get { return parentCheckValveActuatorValve; }
            set { parentCheckValveActuatorValve = value; }
        }

        protected string checkValveName;
        public string CheckValveName
        {
            get { return checkValveName; }
        }

        /// <summary>
        /// Pairs this device with a state that can hold the accumulated pressure.
        /// </summary>
        public override PneumaticDeviceState CreateState()
        {
            return new CarrierAccumulatorState();
        }

        /// <summary>
        /// The drop applied to the input while inactive, and the floor the result is clamped to;
        /// e.g. an input of 1.0 gives max(0, -0.5) = 0.
        /// </summary>
        const double CheckValveCloseBurpingDrop = 1.5d;
        const double CheckValveCloseBurpingMinimum = 0;

        protected override PressureState InternalSimulateState(PneumaticDevice parentDevice, PressureState pressureState, Dictionary<PneumaticDevice, PneumaticDeviceState> currentStates)
        {
            // The states dictionary must already hold a CarrierAccumulatorState for this device,
            // and in the branch below one for the parent; a missing key throws
            // KeyNotFoundException.
            CarrierAccumulatorState nextState = currentStates[this] as CarrierAccumulatorState; 
            if (parentDevice is CheckValveActuatorPneumaticOutput)
            {
                CheckValveActuatorPneumaticOutputState checkValveOutputState = currentStates[parentDevice] as CheckValveActuatorPneumaticOutputState;

                // The parent's state, not this device, decides whether the valve is open on this
                // pass.
                nextState.IsActive = checkValveOutputState.IsActive;

                // If check valve is open, the pressure equalize in the entire pneumatic system
                // If check valve is closed, calculate the new accumulator pressure based on calibration data
                if (nextState.IsActive)
                {
                    // Storing the input here means the inactive branch starts from the last
                    // open-valve pressure.
                    nextState.AccumulatedPressureState = pressureState;
                    return pressureState;
                }
                else
                {
                    // Once accumulated, the value changes only when the input minus 1.5 exceeds
                    // the held value; it is then raised to input minus 1.5, so it never drops.
                    if (nextState.AccumulatedPressureState.Type == PressureStateTypes.Accumulated)
                    {
                        // Example: held 10 and input 12 give 10.5 > 10, so the held value becomes
                        // 10.5; input 11 gives 9.5, and the held 10 stays.
                        if (pressureState.Pressure - CheckValveCloseBurpingDrop > nextState.AccumulatedPressureState.Pressure)
                            nextState.AccumulatedPressureState = new PressureState()
                            {
                                Pressure = Math.Max(CheckValveCloseBurpingMinimum, pressureState.Pressure - CheckValveCloseBurpingDrop),
                                Type = PressureStateTypes.Accumulated
                            };
                        return nextState.AccumulatedPressureState;
                    }
                    else
                    {
                        // Reached when the stored pressure is not yet of Accumulated type, e.g.
                        // just after the active branch stored the input. It keeps the larger of
                        // that value and the dropped input: stored 8 and input 5 give max(8, 3.5)
                        // = 8, now marked Accumulated.
                        nextState.AccumulatedPressureState = new PressureState()
                        {
                            Pressure = Math.Max(nextState.AccumulatedPressureState.Pressure, Math.Max(CheckValveCloseBurpingMinimum, pressureState.Pressure - CheckValveCloseBurpingDrop)),
                            Type = PressureStateTypes.Accumulated
                        };

                        return nextState.AccumulatedPressureState;
                    }
                }
            }
            // Parents of other types pass the pressure through and leave IsActive and the held
            // pressure untouched.
            return pressureState;
        }
    }

    public class CarrierAccumulatorState : CarrierInputState
    {
        protected PressureState accumulatedPressureState;
        public virtual PressureState AccumulatedPressureState
        {
            get { return accumulatedPressureState; }
            set { accumulatedPressureState = value; }
        }

        private bool isActive;
        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        /// <summary>
        /// src must be a CarrierAccumulatorState; the base call then copies the received
        /// PressureState as well.
        /// </summary>
        public override void CopyState(PneumaticDeviceState src)
        {
            CarrierAccumulatorState cas = src as CarrierAccumulatorState;
            this.isActive = cas.isActive;
            this.accumulatedPressureState = cas.accumulatedPressureState;

            base.CopyState(src);
        }

    }

}
