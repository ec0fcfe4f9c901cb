using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
namespace Gen2Instrument
{
    /// <summary>
    /// Variable regulator whose set point is read from its per-simulation state, not stored on the
    /// device.
    /// </summary>
    public class PressureRegulator : SingleInputMultipleOutputPneumaticDevice
    {
        public override PneumaticDeviceState CreateState()
        {
            return new PressureRegulatorState();
        }

        /// <summary>
        /// Output can never exceed the input, so a set point above the supply passes the supply
        /// pressure through. Requires currentStates to hold a PressureRegulatorState for this
        /// device, otherwise the cast yields null and the access throws.
        /// </summary>
        protected override PressureState InternalSimulateState(PneumaticDevice parentDevice, PressureState pressureState, Dictionary<PneumaticDevice, PneumaticDeviceState> currentStates)
        {
            return new PressureState()
            {
                Pressure = Math.Min((currentStates[this] as PressureRegulatorState).Pressure, pressureState.Pressure),
                Type = PressureStateTypes.Regulated
            };
        }

        /// <summary>
        /// Propagates depth-first: each child receives the same regulated state before the next
        /// child is visited.
        /// </summary>
        public override void SimulateState(PneumaticDevice parentDevice, PressureState pressureState, Dictionary<PneumaticDevice, PneumaticDeviceState> currentStates)
        {
            var newState = InternalSimulateState(parentDevice, pressureState, currentStates);
            childDevices.ForEach(d => d.SimulateState(this, newState, currentStates));
        }
    }

    /// <summary>
    /// Regulator with a set point fixed on the device; the state it creates is not consulted during
    /// simulation.
    /// </summary>
    public class FixedPressureRegulator : SingleInputMultipleOutputPneumaticDevice
    {
        protected double pressure = 0.0;
        public virtual double Pressure
        {
            get { return pressure; }
            set { pressure = value; }
        }

        public override PneumaticDeviceState CreateState()
        {
            return new PressureRegulatorState();
        }

        /// <summary>
        /// Example: with the pressure at 35 and an input of 95, the output is 35; with an input of
        /// 20, the output is 20.
        /// </summary>
        protected override PressureState InternalSimulateState(PneumaticDevice parentDevice, PressureState pressureState, Dictionary<PneumaticDevice, PneumaticDeviceState> currentStates)
        {
            return new PressureState()
            {
                Pressure = Math.Min(pressure, pressureState.Pressure),
                Type = PressureStateTypes.Regulated
            };
        }

        public override void SimulateState(PneumaticDevice parentDevice, PressureState pressureState, Dictionary<PneumaticDevice, PneumaticDeviceState> currentStates)
        {
            var newState = InternalSimulateState(parentDevice, pressureState, currentStates);
            childDevices.ForEach(d => d.SimulateState(this, newState, currentStates));
        }
    }

    /// <summary>
    /// While active, holds the pressure captured at the moment it became active and ignores further
    /// input changes. While inactive, it passes the input through and keeps recording it.
    /// </summary>
    public class IsolationValve : SingleInputMultipleOutputPneumaticDevice
    {
        public override PneumaticDeviceState CreateState()
        {
            return new IsolationValveState();
        }

        protected override PressureState InternalSimulateState(PneumaticDevice parentDevice, PressureState pressureState, Dictionary<PneumaticDevice, PneumaticDeviceState> currentStates)
        {
            var s = (currentStates[this] as IsolationValveState);

            if (s.IsActive)
            { // can only store new pressure when not isolated, because then we can't effect the pressure
                // The first active pass captures the pressure and later active passes return it
                // unchanged. Deactivating overwrites the stored state with a non-Isolated one, so
                // the next activation captures afresh.
                if (s.IsolatedPressureState.Type == PressureStateTypes.Isolated)
                {
                    // already isolated, return the same pressure state
                    return s.IsolatedPressureState;
                }

                // Requires IsolatedPressureState to be non-null on the first active pass, since
                // its Type is read just above.
                s.IsolatedPressureState = new PressureState()
                {
                    Pressure = pressureState.Pressure,
                    Type = PressureStateTypes.Isolated
                };
                
                return s.IsolatedPressureState;
            }
            else
            {  // store a new one
                s.IsolatedPressureState = pressureState;

                return pressureState;
            }
        }
    }

    public class ThreeWayValve : SingleInputMultipleOutputPneumaticDevice
    {
        /// <summary>
        /// The device list is built once from childDevices and cached. Children added after the
        /// first access are not included.
        /// </summary>
        public override List<PneumaticDevice> Devices
        {
            get
            {
                if (devices == null)
                {
                    devices = new List<PneumaticDevice>();
                    devices.AddRange(childDevices);
                }

                return devices;
            }
        }

        public override PneumaticDeviceState CreateState()
        {
            return new ThreeWayValveState();
        }

        protected override PressureState InternalSimulateState(PneumaticDevice parentDevice, PressureState pressureState, Dictionary<PneumaticDevice, PneumaticDeviceState> currentStates)
        {
            var s = (currentStates[this] as ThreeWayValveState);

            // Inactive valves output zero. Active valves output the input unchanged, or as a pulse
            // train when Period is non-zero.
            if (s.IsActive)
            {
                if (s.Period != 0)
                {
                    // output a pulse train
                    return new PressureState()
                    {
                        Pressure = pressureState.Pressure,
                        Period = s.Period,
                        Start = s.Start,
                        End = s.End,
                        Type = PressureStateTypes.Pulsed
                    };
                }
                else 
                {
                    // output raw pressure
                    return pressureState;
                }  
            }
            else
            {
                // output zero pressure
                return new PressureState()
                {
                    Pressure = 0.0,
                    Type = PressureStateTypes.Regulated
                };
            }
        }
    }

    /// <summary>
    /// Output which is connected to 3-way valves, but which also has a check valve which is
    /// actuated by the output (outputs are dual-acting).
    /// 
    /// The actuator is simulated outside the normal child/parent scope, as a dictionary is 
    /// used to lookup states for individual three-way valves from pressure states provided
    /// by the corresponding two-way (being connected to a two-way valve) valve actuator.
    /// 
    /// 1) In simulation when a pressure state comes from the actuator connection then the valve
    /// state in the dictionary is used to determine whether or not the output is active
    ///    - update state in dictionary, then..
    /// 2) When simulating the next state, we set the active flag based on the pressure state
    /// but then we don't call the default simulation since this is the interface between the
    /// two different valve types simulation.
    /// 
    /// </summary>
    public class CheckValveActuatorPneumaticOutput : PneumaticOutput
    {
        protected double actuatorPressureThreshold = 10;
        protected PneumaticDevice actuatorParent;

        public double ActuatorPressureThreshold
        {
            get { return actuatorPressureThreshold; }
            set { actuatorPressureThreshold = value; }
        }

        public PneumaticDevice ActuatorParent
        {
            get { return actuatorParent; }
            set { actuatorParent = value; }
        }

        /// <summary>
        /// Includes the parent and the actuator parent as well as the children. It is cached on
        /// first access, so ActuatorParent must be set before then or null is stored in the list.
        /// </summary>
        public override List<PneumaticDevice> Devices
        {
            get
            {
                if (devices == null)
                {
                    devices = new List<PneumaticDevice>();
                    devices.Add(parentDevice);
                    devices.Add(actuatorParent);
                    devices.AddRange(childDevices);
                }

                return devices;
            }
        }

        public override PneumaticDeviceState CreateState()
        {
            return new CheckValveActuatorPneumaticOutputState();
        }

        public override void SimulateState(PneumaticDevice parentDevice, PressureState pressureState, Dictionary<PneumaticDevice, PneumaticDeviceState> currentStates)
        {
            var s = (currentStates[this] as CheckValveActuatorPneumaticOutputState);

            // Input arriving from the actuator only sets IsActive and is not propagated to
            // children. Example: with the default threshold of 10, an input of 10 activates and
            // 9.9 does not.
            if (parentDevice == actuatorParent)
            {
                // pressure state is determined by the pressure from the actuator
                s.IsActive = pressureState.Pressure >= actuatorPressureThreshold;
            }
            else
            {
                base.SimulateState(parentDevice, pressureState, currentStates);
            }
        }
    }

    /// <summary>
    /// Root of a pneumatic tree. Simulation starts here with a null or ignored parent and feeds the
    /// fixed regulators before the variable ones.
    /// </summary>
    public class PressureSource : PneumaticDevice
    {
        protected List<FixedPressureRegulator> fixedRegulators = new List<FixedPressureRegulator>();
        protected List<PressureRegulator> variableRegulators = new List<PressureRegulator>();

        protected double pressure = 0;
        public virtual double Pressure
        {
            get { return pressure; }
            set { pressure = value; }
        }

        public List<FixedPressureRegulator> FixedRegulators
        {
            get { return fixedRegulators; }
        }

        public List<PressureRegulator> VariableRegulators
        {
            get { return variableRegulators; }
        }

        /// <summary>
        /// Cached on first access. Regulators added to either list afterwards are missing from
        /// Devices but still get simulated.
        /// </summary>
        protected List<PneumaticDevice> devices;
        public override List<PneumaticDevice> Devices
        {
            get
            {
                if (devices == null)
                {
                    devices = new List<PneumaticDevice>();
                    devices.AddRange(fixedRegulators);
                    devices.AddRange(variableRegulators);
                }

                return devices;
            }
        }

        public override PneumaticDeviceState CreateState()
        {
            return new PressureSourceState() { Pressure = pressure };
        }

        public override void SimulateState(PneumaticDevice parentDevice, PressureState pressureState, Dictionary<PneumaticDevice, PneumaticDeviceState> currentStates)
        {
            // NOTE: pressure sources are always simulated as root devices
            
            var s = (currentStates[this] as PressureSourceState);

            // The state's pressure is refreshed from the device, so the device's Pressure value
            // wins over whatever the state held.
            s.Pressure = pressure;

            var ps = new PressureState()
                        {
                            Type = PressureStateTypes.Regulated,
                            Pressure = pressure
                        };

            fixedRegulators.ForEach(d => d.SimulateState(this, ps, currentStates));
            variableRegulators.ForEach(d => d.SimulateState(this, ps, currentStates));
        }
    }
}
