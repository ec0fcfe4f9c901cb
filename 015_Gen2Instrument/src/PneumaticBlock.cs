/*
 * Base class for pneumatic blocks. Subclasses fill ownedDevices and rootPressureSources in their
 * constructors, and this class exposes them as typed lists, connects an interface plate's inputs
 * to block outputs with matching names, and starts a simulation from the root pressure sources.
 * The typed lists and Devices are built on first read and then cached, so the device set must be
 * complete before any of them is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Gen2Instrument
{
    public class PneumaticBlock : IDeviceVisualizing
    {
        protected Rect boundingBox;
        protected String name;

        protected List<string> supportedInterfacePlates = new List<string>();

        protected List<PressureSource> rootPressureSources = new List<PressureSource>();

        protected List<PneumaticDevice> ownedDevices = new List<PneumaticDevice>();
        /// <summary>
        /// Caches for the typed views; each stays null until its property is first read.
        /// </summary>
        protected List<PneumaticOutput> outputs;
        protected List<ThreeWayValve> threeWayValves;
        protected List<IsolationValve> isolationValves;

        /// <summary>
        /// Cache for Devices, which is filled by walking the tree from the roots rather than by
        /// reading ownedDevices.
        /// </summary>
        protected List<PneumaticDevice> devices;

        public Rect BoundingBox
        {
            get { return boundingBox; }
            set { boundingBox = value; }
        }

        public String Name { get { return name; } }
        
        public List<String> SupportedInterfacePlates
        {
            get
            {
                return this.supportedInterfacePlates;
            }
        }

        public List<PressureSource> RootPressureSources
        {
            get
            {
                return this.rootPressureSources;
            }
        }

        public List<PneumaticOutput> Outputs
        {
            get
            {
                if (outputs == null)
                {
                    // Filters ownedDevices by type only once; devices added to ownedDevices
                    // afterwards do not appear in the returned list.
                    outputs = ownedDevices.OfType<PneumaticOutput>().ToList();
                }

                return this.outputs;
            }
        }

        public List<ThreeWayValve> ThreeWayValves
        {
            get
            {
                if (threeWayValves == null)
                {
                    threeWayValves = ownedDevices.OfType<ThreeWayValve>().ToList();
                }

                return this.threeWayValves;
            }
        }

        public List<IsolationValve> IsolationValves
        {
            get
            {
                if (isolationValves == null)
                {
                    isolationValves = ownedDevices.OfType<IsolationValve>().ToList();
                }

                return this.isolationValves;
            }
        }

        public List<PneumaticDevice> Devices
        {
            get
            {
                if (devices == null)
                {
                    // Walks depth first from each root in turn, so a device reachable from two
                    // roots is listed under the first root that reaches it.
                    devices = new List<PneumaticDevice>();

                    foreach (PressureSource ps in rootPressureSources)
                        CollectDevices(ps, this.devices);
                }

                return this.devices;
            }
        }

        public List<PneumaticDevice> OwnedDevices
        {
            get
            {
                return this.ownedDevices;
            }
        }

        private void CollectDevices(PneumaticDevice d, List<PneumaticDevice> list)
        {
            // The Contains check skips devices already listed, so a device with two parents
            // appears once, and a loop in the graph stops the walk instead of recursing without
            // end.
            if (!list.Contains(d))
            {
                list.Add(d);
                
                foreach (PneumaticDevice pd in d.Devices)
                    CollectDevices(pd, list);
            }
        }

        /// <summary>
        /// Runs the same name check as Mate but changes no link, so a plate can be rejected before
        /// anything is connected; it throws ArgumentException for the first plate input that has no
        /// block output of the same name.
        /// </summary>
        public void TestMate(InterfacePlate plate)
        {
            foreach (PneumaticInput input in plate.Inputs)
            {
                PneumaticOutput o = Outputs.Find(o1 => o1.Name == input.Name);

                if (o == null)
                {
                    throw new ArgumentException(string.Format("Incompatible interface plate/pneumatic block combination - missing pneumatic block output for interface plate input {0}", input.Name));
                }
            }
        }

        /// <summary>
        /// Links are changed one input at a time, so if a later name is missing, the earlier inputs
        /// are already connected when the ArgumentException is thrown; TestMate checks every name
        /// first.
        /// </summary>
        public void Mate(InterfacePlate plate)
        {
            foreach (PneumaticInput input in plate.Inputs)
            {
                PneumaticOutput o = Outputs.Find(o1 => o1.Name == input.Name);

                if (o == null)
                {
                    throw new ArgumentException(string.Format("Incompatible interface plate/pneumatic block combination - missing pneumatic block output for interface plate input {0}", input.Name));
                }

                // Clearing first leaves each matched output feeding only this input; if two plate
                // inputs share a name, the later one replaces the earlier one.
                o.ChildDevices.Clear();
                o.ChildDevices.Add(input);
                input.ParentDevice = o;
            }
        }

        public void Unmate()
        {
            // Removes all children of every output, including any that Mate did not add; the
            // inputs' ParentDevice links are left as Mate set them.
            foreach (PneumaticOutput o in this.Outputs)
            {
                o.ChildDevices.Clear();
            }
        }

        public virtual void Simulate(Dictionary<PneumaticDevice, PneumaticDeviceState> currentStates)
        {
            // Each root starts with a newly created default PressureState and null as its first
            // argument, and this method passes currentStates to every root unchanged.
            PressureState initialState = new PressureState();
                        
            foreach (PressureSource ps in rootPressureSources)
                ps.SimulateState(null, initialState, currentStates);
        }
    }
}
