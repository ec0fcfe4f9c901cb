/*
 * Describes an RX interface plate: its name, dispensing flag, accepted carrier, and the named
 * inputs that a pneumatic block's outputs connect to. A map from input name to output name drives
 * construction. The two accumulator entries each create a check-valve output with a flow input and
 * a separate actuator input, and the other twelve entries each create a plain input feeding one
 * output. All created devices go into ownedDevices but only inputs go into Inputs, sixteen in all.
 */
using System;
using System.Collections.Generic;

namespace Gen2Instrument
{
    public class RXInterfacePlate : InterfacePlate
    {
        public RXInterfacePlate()
        {
            this.name = "RXInterfacePlate";
            this.typeFlags = TypeFlags.RXDispensing;
            this.displayName = "RX Interface Plate";
            this.supportedCarriers.Add("RXCarrier");

            //----PE
            Dictionary<String, String> PE_dict = new Dictionary<string, string>();
            //----Input--|--Output----------------

            //-----Water
            PE_dict.Add("ACCU1", "ACCU2");
            // Dictionary.Add throws ArgumentException on a repeated key, so every input name in
            // the map is unique.
            PE_dict.Add("ACCU2", "ACCU1");

            //-----Conditioners
            PE_dict.Add("C1.9", "CON1");
            PE_dict.Add("C2.7", "CON2");
            PE_dict.Add("C3.3", "CON3");
            PE_dict.Add("C4.1", "CON4");

            //-----Wash
            PE_dict.Add("C1.1", "WASH1");
            PE_dict.Add("C4.9", "WASH2");
            
            //------Mast Wipe (left and right)
            PE_dict.Add("B2", "PORT1-L");
            PE_dict.Add("B5", "PORT1-R");
            
            //------Mast Flush (left and right)
            PE_dict.Add("W1", "PORT2-L");
            PE_dict.Add("W2", "PORT2-R");
            //------Waste
            PE_dict.Add("B6", "WASTE");
            //------Hydration
            PE_dict.Add("L3", "HYDRATION");

            //------Create Inputs
            foreach (KeyValuePair<string, string> kvp in PE_dict)
            {
                // Only ACCU1 and ACCU2 take the actuator path; every other key falls through to
                // default.
                switch (kvp.Key.ToString())
                {
                    case "ACCU2":
                        {
                            // In this plate the input takes the key and the output takes the
                            // value, so the entry ACCU2 → ACCU1 gives input ACCU2 feeding output
                            // ACCU1, actuated by input ACCU1_ACTUATOR.
                            CheckValveActuatorPneumaticOutput output = new CheckValveActuatorPneumaticOutput() { Name = PE_dict[kvp.Key] };
                            ownedDevices.Add(output);
                            PneumaticInput input = new PneumaticInput() { Name = kvp.Key.ToString() };
                            ownedDevices.Add(input);
                            PneumaticInput destinationInput = new PneumaticInput() { Name = "ACCU1_ACTUATOR" };
                            ownedDevices.Add(destinationInput);

                            // The output has both a flow parent and an actuator parent, and both
                            // inputs list it among their children, so either input reaches it.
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
                            // Mirror of the case above: input ACCU1 feeds output ACCU2, which is
                            // actuated by ACCU2_ACTUATOR.
                            CheckValveActuatorPneumaticOutput output = new CheckValveActuatorPneumaticOutput() { Name = PE_dict[kvp.Key] };
                            ownedDevices.Add(output);
                            PneumaticInput input = new PneumaticInput() { Name = kvp.Key.ToString() };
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
                            // For example, C1.9 becomes input C1.9 feeding output CON1, and W1
                            // becomes input W1 feeding PORT2-L.
                            PneumaticInput input = new PneumaticInput() { Name = kvp.Key.ToString() };
                            ownedDevices.Add(input);
                            PneumaticOutput destinationOutput = new PneumaticOutput() { Name = PE_dict[kvp.Key] };
                            ownedDevices.Add(destinationOutput);

                            input.ChildDevices.Add(destinationOutput);
                            destinationOutput.ParentDevice = input;

                            // Only the input is listed, because Mate connects block outputs to
                            // plate inputs by name and never looks at the plate's own outputs.
                            this.Inputs.Add(input);
                            break;
                        }

                }
            }
        }
    }    
}
