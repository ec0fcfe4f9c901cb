using System;
using System.Collections.Generic;
using System.Linq;

namespace Gen2Instrument
{
    /// <summary>
    /// The plate between the pneumatic block and the carrier. Its Inputs mate with block outputs
    /// of the same name (PneumaticBlock.Mate); its outputs mate with the carrier inputs of the same
    /// name (Mate). Only the carriers named in SupportedCarriers fit.
    /// </summary>
    public abstract class InterfacePlate
    {
        protected string name;
        protected string displayName;
        protected TypeFlags typeFlags;
        protected List<string> supportedCarriers = new List<string>();
        protected List<PneumaticDevice> ownedDevices = new List<PneumaticDevice>();
        protected List<PneumaticInput> inputs = new List<PneumaticInput>();

        public string Name
        {
            get { return name; }
        }

        public string DisplayName
        {
            get { return !String.IsNullOrEmpty(displayName) ? displayName : name; }
        }

        /// <summary>
        /// The plate type as the shuttle reads it: the value of its InterfacePlateFlags member.
        /// </summary>
        public TypeFlags TypeFlags
        {
            get { return typeFlags; }
        }

        public List<string> SupportedCarriers
        {
            get { return supportedCarriers; }
        }

        public List<PneumaticDevice> OwnedDevices
        {
            get { return ownedDevices; }
        }

        public List<PneumaticInput> Inputs
        {
            get { return inputs; }
        }

        /// <summary>
        /// The plate outputs the carrier inputs mate with.
        /// </summary>
        public List<PneumaticOutput> Outputs
        {
            get { return ownedDevices.OfType<PneumaticOutput>().ToList(); }
        }

        /// <summary>
        /// Checks fit without changing any links: the carrier must be supported and every carrier
        /// input must have a plate output of the same name.
        /// </summary>
        public void TestMate(Carrier carrier)
        {
            if (!supportedCarriers.Contains(carrier.Name))
                throw new ArgumentException(string.Format("Incompatible interface plate/carrier combination - {0} does not support carrier {1}", DisplayName, carrier.Name));

            foreach (CarrierInput input in carrier.Inputs)
            {
                if (Outputs.Find(o => o.Name == input.Name) == null)
                    throw new ArgumentException(string.Format("Incompatible interface plate/carrier combination - missing interface plate output for carrier input {0}", input.Name));
            }
        }

        /// <summary>
        /// Each matched plate output drops its previous children and takes the carrier input as
        /// its only child.
        /// </summary>
        public void Mate(Carrier carrier)
        {
            TestMate(carrier);

            foreach (CarrierInput input in carrier.Inputs)
            {
                PneumaticOutput o = Outputs.Find(o1 => o1.Name == input.Name);
                o.ChildDevices.Clear();
                o.ChildDevices.Add(input);
                input.ParentDevice = o;
            }
        }

        public void Unmate()
        {
            foreach (PneumaticOutput o in Outputs)
                o.ChildDevices.Clear();
        }

        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// A plain line: a plate input named for the block output feeding one plate output named
        /// for the carrier input it feeds.
        /// </summary>
        protected void AddLine(string blockOutput, string carrierInput)
        {
            PneumaticInput input = new PneumaticInput() { Name = blockOutput };
            ownedDevices.Add(input);
            PneumaticOutput output = new PneumaticOutput() { Name = carrierInput };
            ownedDevices.Add(output);
            input.ChildDevices.Add(output);
            output.ParentDevice = input;
            inputs.Add(input);
        }

        /// <summary>
        /// An accumulator line: a check valve output named for the carrier accumulator, fed by the
        /// block output and opened by the block's actuator output (blockOutput + "_ACTUATOR").
        /// </summary>
        protected void AddAccumulatorLine(string blockOutput, string carrierAccumulator)
        {
            CheckValveActuatorPneumaticOutput output = new CheckValveActuatorPneumaticOutput() { Name = carrierAccumulator };
            ownedDevices.Add(output);
            PneumaticInput input = new PneumaticInput() { Name = blockOutput };
            ownedDevices.Add(input);
            PneumaticInput actuator = new PneumaticInput() { Name = blockOutput + "_ACTUATOR" };
            ownedDevices.Add(actuator);

            output.ActuatorParent = actuator;
            output.ParentDevice = input;
            input.ChildDevices.Add(output);
            actuator.ChildDevices.Add(output);

            inputs.Add(input);
            inputs.Add(actuator);
        }
    }

    /// <summary>
    /// Plate type bits. A plate's flags equal the InterfacePlateFlags value the shuttle reports for
    /// it: HXDispensing | Gen2HX is HX (5), RXDispensing is RX (2).
    /// </summary>
    [Flags]
    public enum TypeFlags
    {
        Gen2HX = 1,
        RXDispensing = 2,
        HXDispensing = 4
    }

    /// <summary>
    /// The standard plate (type C1) for the Gen2 carrier: every block line goes straight to the
    /// carrier input of the same name; the accumulators are cross-wired like the HX and RX plates.
    /// </summary>
    public class GranicusInterfacePlate : InterfacePlate
    {
        public GranicusInterfacePlate()
        {
            this.name = "GranicusInterfacePlate";
            this.typeFlags = (TypeFlags)InterfacePlateFlags.C1;
            this.displayName = "Granicus Interface Plate";
            this.supportedCarriers.Add("Gen2Carrier");

            foreach (string line in new string[] { "W1", "W2", "B1", "B2", "B3", "B4", "B5", "B6", "L1", "L2", "L3", "L4" })
                AddLine(line, line);
            for (int block = 1; block <= 4; block++)
                for (int i = 1; i <= 9; i++)
                    AddLine(string.Format("C{0}.{1}", block, i), string.Format("C{0}.{1}", block, i));

            AddAccumulatorLine("ACCU1", "ACCU2");
            AddAccumulatorLine("ACCU2", "ACCU1");
        }
    }

    /// <summary>
    /// The Summit plate: the Granicus lines, for the Gen2 Summit carrier.
    /// </summary>
    public class SummitInterfacePlate : GranicusInterfacePlate
    {
        public SummitInterfacePlate()
        {
            this.name = "SummitInterfacePlate";
            this.typeFlags = (TypeFlags)InterfacePlateFlags.Summit;
            this.displayName = "Summit Interface Plate";
            this.supportedCarriers.Clear();
            this.supportedCarriers.Add("Gen2CarrierSummit");
        }
    }

    /// <summary>
    /// The plate for the Access Array (AX) and Dynamic Array 48 (MX) carriers: each carrier input
    /// is fed from the block output its carrier names as its pressure sensor.
    /// </summary>
    public class AXMXInterfacePlate : InterfacePlate
    {
        public AXMXInterfacePlate()
        {
            this.name = "AXMXInterfacePlate";
            this.typeFlags = (TypeFlags)InterfacePlateFlags.AXMX;
            this.displayName = "AX/MX Interface Plate";
            this.supportedCarriers.Add("AXCarrier");
            this.supportedCarriers.Add("MXCarrier");

            AddLine("B2", "PORT2");
            AddLine("B5", "PORT1");
            AddLine("C2.7", "PUMP1");
            AddLine("C3.3", "PUMP2");
            AddLine("C4.1", "HV");
            AddLine("L1", "HR");

            AddAccumulatorLine("ACCU1", "ACCU2");
            AddAccumulatorLine("ACCU2", "ACCU1");
        }
    }
}
