/*
 * Describes an HX interface plate: its name, two type flags, its accepted carrier, and the
 * pneumatic inputs that a block's outputs connect to by name. A name map drives construction, one
 * pass per entry. The two accumulator entries each become a check-valve output fed by one input
 * and actuated by a second input, and the other entries each become a plain input feeding one
 * output. Every created device goes into ownedDevices, but only inputs go into Inputs, the list
 * that PneumaticBlock.TestMate and Mate read, six in all.
 */
using System;
using System.Collections.Generic;

namespace Gen2Instrument
{
    public class HXInterfacePlate : InterfacePlate
    {
        public HXInterfacePlate()
        {
            this.name = "HXInterfacePlate";
            this.typeFlags = (TypeFlags.HXDispensing | TypeFlags.Gen2HX);
            this.displayName = "HX Interface Plate";
            this.supportedCarriers.Add("HXCarrier");

            //----PE
            Dictionary<String, String> PE_dict = new Dictionary<string, string>();
            //----Input--|--Output----------------

            //-----Water
            PE_dict.Add("ACCU2", "ACCU1");
            // Dictionary.Add throws ArgumentException on a repeated key, so each key appears only
            // once.
            PE_dict.Add("ACCU1", "ACCU2");
            PE_dict.Add("B4", "PORT1");
            PE_dict.Add("B3", "PORT2");

            //------Create Inputs
            foreach (KeyValuePair<string, string> kvp in PE_dict)
            {
                // The keys are already strings, so the switch compares the key itself; only ACCU1
                // and ACCU2 take the actuator wiring.
                switch (kvp.Key.ToString())
                {
                    case "ACCU2":
                        {
                            // In this plate the output takes the key and the input takes the
                            // value, so the entry ACCU2 → ACCU1 gives input ACCU1 feeding output
                            // ACCU2, actuated by input ACCU1_ACTUATOR.
                            CheckValveActuatorPneumaticOutput output = new CheckValveActuatorPneumaticOutput() { Name = kvp.Key.ToString() };
                            ownedDevices.Add(output);
                            PneumaticInput input = new PneumaticInput() { Name = PE_dict[kvp.Key] };
                            ownedDevices.Add(input);
                            PneumaticInput destinationInput = new PneumaticInput() { Name = "ACCU1_ACTUATOR" };
                            ownedDevices.Add(destinationInput);

                            // The output has both a flow parent and an actuator parent, and both
                            // inputs list it as a child, so it can be reached from either input.
                            output.ActuatorParent = destinationInput;
                            output.ParentDevice = input;
                            input.ChildDevices.Add(output);
                            destinationInput.ChildDevices.Add(output);

                            this.Inputs.Add(input);
                            this.Inputs.Add(destinationInput);
                            break;
                        }
                    case "ACCU1":
                        {
                            // Mirror of the case above: input ACCU2 feeds output ACCU1, which is
                            // actuated by ACCU2_ACTUATOR.
                            CheckValveActuatorPneumaticOutput output = new CheckValveActuatorPneumaticOutput() { Name = kvp.Key.ToString() };
                            ownedDevices.Add(output);
                            PneumaticInput input = new PneumaticInput() { Name = PE_dict[kvp.Key] };
                            ownedDevices.Add(input);
                            PneumaticInput destinationInput = new PneumaticInput() { Name = "ACCU2_ACTUATOR" };
                            ownedDevices.Add(destinationInput);

                            output.ActuatorParent = destinationInput;
                            output.ParentDevice = input;
                            input.ChildDevices.Add(output);
                            destinationInput.ChildDevices.Add(output);

                            this.Inputs.Add(input);
                            this.Inputs.Add(destinationInput);
                            break;
                        }
                    default:
                        {
                            // For example, B4 becomes input B4 feeding output PORT1; the output is
                            // reachable only through the input and ownedDevices, not through
                            // Inputs.
                            PneumaticInput input = new PneumaticInput() { Name = kvp.Key.ToString() };
                            ownedDevices.Add(input);
                            PneumaticOutput destinationOutput = new PneumaticOutput() { Name = PE_dict[kvp.Key] };
                            ownedDevices.Add(destinationOutput);

                            input.ChildDevices.Add(destinationOutput);
                            destinationOutput.ParentDevice = input;

                            this.Inputs.Add(input);
                            break;
                        }

                }
            }
        }
    }
}
