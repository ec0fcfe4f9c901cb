/*
 * Models a carrier as a set of pneumatic inputs whose connected device graph is discovered on
 * demand, and joins a chip to it. Devices walks outward from each input through every device's
 * Devices list, which holds parents as well as children. Outputs and Accumulators are filters over
 * Devices and OwnedDevices. Mate checks that the chip names this carrier, then wires each chip
 * inlet as the sole child of the carrier output with the same name. All three lists are built on
 * first access and not rebuilt afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Gen2Instrument
{
    public class Carrier : IDeviceVisualizing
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
        }

        protected string displayName;
        public string DisplayName
        {
            // Falls back to Name when no display name, or an empty one, was set.
            get { return !String.IsNullOrEmpty(displayName) ? displayName : name; }
            set { displayName = value; }
        }

        protected List<CarrierInput> inputs = new List<CarrierInput>();
        public List<CarrierInput> Inputs
        {
            get { return inputs; }
        }

        protected List<PneumaticDevice> ownedDevices = new List<PneumaticDevice>();
        public List<PneumaticDevice> OwnedDevices
        {
            get { return ownedDevices; }
        }

        protected List<PneumaticDevice> devices;
        public List<PneumaticDevice> Devices
        {
            get
            {
                if (devices == null)
                {
                    devices = new List<PneumaticDevice>();
                    foreach (PneumaticInput pi in inputs)
                        CollectDevices(pi, devices);
                }
                return devices;
            }
        }

        private void CollectDevices(PneumaticDevice d, List<PneumaticDevice> list)
        {
            // The Contains check stops revisits, so links running both ways between parent and
            // child do not loop; each device appears once, in depth-first order.
            if( !list.Contains( d ) )
            {
                list.Add(d);
                foreach( PneumaticDevice d1 in d.Devices )
                    CollectDevices( d1, list );
            }
        }

        protected List<CarrierOutput> outputs;
        public List<CarrierOutput> Outputs
        {
            get
            {
                if( outputs == null )
                    outputs = Devices.OfType<CarrierOutput>().ToList();
                return outputs;
            }
        }

        protected List<CarrierAccumulator> accumulators;
        public List<CarrierAccumulator> Accumulators
        {
            get
            {
                if (accumulators == null)
                    accumulators = OwnedDevices.OfType<CarrierAccumulator>().ToList();
                return accumulators;
            }
        }

        /// <summary>
        /// Throws ArgumentException before wiring anything when the carrier names differ. A missing
        /// output found part-way through leaves the earlier inlets already wired.
        /// </summary>
        public void Mate( Chip chip )
        {
            //  Validate that the chip support this carrier
            if (chip.CarrierName != name)
                throw new ArgumentException(String.Format("Incompatible carrier/chip combination - chip {0} does not support carrier {1}", chip.Name, name));

            // Link chip inlets to carrier
            foreach (ChipInlet input in chip.Inlets)
            {
                // Matching is by exact name, and the first match wins.
                PneumaticOutput carrierOutput = Outputs.Find(o => o.Name == input.Name);
                if (carrierOutput == null)
                    throw new ArgumentException(String.Format("Incompatible carrier/chip combination - missing carrier output for chip input {0}", input.Name));

                // Clearing first makes the inlet the only child, replacing any chip mated before.
                carrierOutput.ChildDevices.Clear();
                carrierOutput.ChildDevices.Add(input);
                // Sets the back link as well, so the connection exists in both directions.
                input.ParentDevice = carrierOutput;
            }
        }

        public override string ToString()
        {
            return String.Format("{0} Carrier", this.DisplayName);
        }

        /// <summary>
        /// Same effect as the DisplayName setter.
        /// </summary>
        public void SetDisplayName(string name)
        {
            this.displayName = name;
        }
    }
}
