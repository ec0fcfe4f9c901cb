/*
 * Defines the pneumatic device graph and how a pressure value is pushed through it. Each device
 * creates its own state object, and simulation keeps all mutable values in a dictionary from
 * device to state rather than in the devices. A single-input, multiple-output device records the
 * pressure it receives, lets InternalSimulateState transform it, and passes the result to each
 * child recursively with itself as parent. Devices lists each node's neighbours in both directions
 * for graph walks.
 */
using System.Collections.Generic;
using System.Windows;
using System;

namespace Gen2Instrument
{
    public class PneumaticDevice : IDeviceVisualizing
    {
        protected Rect boundingBox;
        public Rect BoundingBox
        {
            get { return boundingBox; }
            set { boundingBox = value; }
        }

        protected string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        protected string index;
        public string Index
        {
            // Falls back to Name when no index is set.
            get { return index ?? name; }
            set { this.index = value; }
        }

        public virtual List<PneumaticDevice> Devices
        {
            // A fresh empty list on every call, since plain devices have no links.
            get { return new List<PneumaticDevice>(); }
        }

        public virtual PneumaticDeviceState CreateState()
        {
            return new PneumaticDeviceState();
        }

        /// <summary>
        /// Does nothing for plain devices, which ends a propagation branch.
        /// </summary>
        public virtual void SimulateState( PneumaticDevice parentDevice, PressureState pressureState, Dictionary<PneumaticDevice, PneumaticDeviceState> currentStates )
        {
        }
    }

    public class SingleInputPneumaticDevice : PneumaticDevice
    {
        protected PneumaticDevice parentDevice;
        public PneumaticDevice ParentDevice
        {
            get { return parentDevice; }
            set { parentDevice = value; }
        }

        protected List<PneumaticDevice> devices;
        public override List<PneumaticDevice> Devices
        {
            get
            {
                // Built once; a parent set after the first access is not added.
                if (devices == null)
                {   
                    devices = new List<PneumaticDevice>();
                    if( this.parentDevice != null )
                        devices.Add(this.parentDevice);
                }
                return devices;
            }
        }
    }

    public class SingleInputMultipleOutputPneumaticDevice : SingleInputPneumaticDevice
    {
        protected List<PneumaticDevice> childDevices = new List<PneumaticDevice>();
        public List<PneumaticDevice> ChildDevices
        {
            get { return childDevices;  }
        }

        public override List<PneumaticDevice> Devices
        {
            get
            {
                if (devices == null)
                {
                    devices = new List<PneumaticDevice>();
                    if (this.parentDevice != null)
                        devices.Add(this.parentDevice);
                    // Parent first, then children, as they were at first access.
                    devices.AddRange(childDevices);
                }
                return devices;
            }
        }

        public override PneumaticDeviceState CreateState()
        {
            return new SingleInputMultipleOutputPneumaticDeviceState();
        }

        /// <summary>
        /// Pass-through by default; subclasses such as CarrierAccumulator override it to change
        /// what the children receive.
        /// </summary>
        protected virtual PressureState InternalSimulateState(PneumaticDevice parentDevice, PressureState pressureState, Dictionary<PneumaticDevice, PneumaticDeviceState> currentStates)
        {
            return pressureState;
        }

        /// <summary>
        /// This device's state records the incoming pressure before InternalSimulateState runs, and
        /// the children only see the transformed value. The dictionary must hold a
        /// SingleInputMultipleOutputPneumaticDeviceState for this device and entries for every
        /// child reached.
        /// </summary>
        public override void SimulateState(PneumaticDevice parentDevice, PressureState pressureState, Dictionary<PneumaticDevice, PneumaticDeviceState> currentStates)
        {
            (currentStates[this] as SingleInputMultipleOutputPneumaticDeviceState).PressureState = pressureState;
            PressureState newState = InternalSimulateState(parentDevice, pressureState, currentStates);
            childDevices.ForEach(d =>
            {
                // Depth-first: each child's whole subtree is simulated before the next child, and
                // a cycle through ChildDevices would recurse without end.
                d.SimulateState(this, newState, currentStates);
            }
            );
        }
    }

    /// <summary>
    /// Adds a pressure sensor name to an input; simulation is inherited unchanged.
    /// </summary>
    public class CarrierInput : PneumaticInput
    {
        protected string pressureSensorName;
        public string PressureSensorName
        {
            get { return pressureSensorName; }
            set { pressureSensorName = value; }
        }

        public override PneumaticDeviceState CreateState()
        {
            return new CarrierInputState();
        }
    }

    public class PneumaticInput : SingleInputMultipleOutputPneumaticDevice
    {
        public override PneumaticDeviceState CreateState()
        {
            return new PneumaticInputState();
        }
    }
    public class PneumaticOutput : SingleInputMultipleOutputPneumaticDevice
    {
        public override PneumaticDeviceState CreateState()
        {
            return new PneumaticOutputState();
        }
    }

    /// <summary>
    /// A vent uses its own state type; simulation is the inherited pass-through.
    /// </summary>
    public class CarrierVent : PneumaticOutput
    {
        public override PneumaticDeviceState CreateState()
        {
            return new CarrierVentState();
        }
    }

}
