/*
 * Builds the device tree and layout of the Dynamic Array 48 carrier inside the constructor. Two
 * accumulators each own one output. The 96 outputs each get a well, hung under one of two shared
 * port inputs chosen from the output key. The ports are then found by name, and their 48 wells
 * each are laid out on a 3-column grid of 4.5-unit cells. Every device created is also added to
 * ownedDevices.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;


namespace Gen2Instrument
{
    /// <summary>
    /// Carrier (Dynamic Array 48 )
    /// </summary>
    public class MXCarrier:Carrier
    {
        
        
        public MXCarrier():base()                        
        {
            base.name = "MXCarrier";
            base.displayName = "Dynamic Array 48";                        
            base.boundingBox = new Rect(0, 0, 127.5,  85.4);
            // The accumulators sit beside the ports: ACCU1 starts at x 104.15, where PORT1 ends,
            // and ACCU2 ends at x 23.31, where PORT2 starts.
            CarrierAccumulator accumulator = new CarrierAccumulator() { Name = "ACCU1", PressureSensorName = "C2.9" };
            ownedDevices.Add(accumulator);
            accumulator.BoundingBox = new Rect(new Point(104.15, 6.67), new Point(117.65, 78.66));
            CarrierOutput output = new CarrierOutput() { Name = "ACCU1", Index = "2" };
            ownedDevices.Add(output);
            output.ParentDevice = accumulator;
            accumulator.ChildDevices.Add(output);
            inputs.Add(accumulator);           
            
            accumulator = new CarrierAccumulator() { Name = "ACCU2", PressureSensorName = "C3.1" };
            ownedDevices.Add(accumulator);
            accumulator.BoundingBox = new Rect(new Point(9.81, 6.67), new Point(23.31, 78.66));
            output = new CarrierOutput() { Name = "ACCU2", Index = "3" };
            ownedDevices.Add(output);
            output.ParentDevice = accumulator;
            accumulator.ChildDevices.Add(output);
            inputs.Add(accumulator);
            Dictionary<int, string> outputNames = new Dictionary<int, string>();
            Dictionary<int, string> inputNames = new Dictionary<int, string>();
            Dictionary<int, string> pressureSensorNames = new Dictionary<int, string>();
            // Keys 0-47 become P2.1-P2.48 and keys 48-95 become P1.1-P1.48; for example, key 95
            // gives P1.(95-47) = P1.48.
            for (int index = 0; index < 96; index++)
            {
                if (index < 48)
                    outputNames.Add(index, "P2." + (index + 1));
                else
                    outputNames.Add(index, "P1." + (index - 47));
            }
            
            // Only input indexes 0 and 1 occur, and both dictionaries must hold both keys for the
            // lookups in the loop to succeed.
            inputNames.Add(0, "PORT2");
            inputNames.Add(1, "PORT1");
            pressureSensorNames.Add(0, "B2");
            pressureSensorNames.Add(1, "B5");            
            Dictionary<int, CarrierInput> cInputs = new Dictionary<int, CarrierInput>();
            
            foreach (var pair in outputNames)
            {
                output = new CarrierOutput() { Name = outputNames[pair.Key],Index=pair.Key.ToString() };
                ownedDevices.Add(output);
                CarrierWell well = new CarrierWell() { Name = outputNames[pair.Key] };
                ownedDevices.Add(well);
                int inputIndex = 0;
                // Keys below 48 go to PORT2 and keys 48-95 go to PORT1. A key of 96 or more would
                // keep inputIndex 0.
                if (pair.Key < 48)
                    inputIndex = 0;
                else if (pair.Key < 96)
                    inputIndex = 1;
                
                CarrierInput input;
                // The first output of each port creates that port's CarrierInput; later outputs
                // reuse it from cInputs.
                if (cInputs.ContainsKey(inputIndex))
                    input = cInputs[inputIndex];
                else
                {
                    input = new CarrierInput() { Name = inputNames[inputIndex], PressureSensorName = pressureSensorNames[inputIndex] };
                    cInputs.Add(inputIndex, input);
                    ownedDevices.Add(input);
                    this.Inputs.Add(input);
                }
                // Links input to well to output in both directions, giving a three-level chain for
                // every output.
                input.ChildDevices.Add(well);
                well.ParentDevice = input;
                well.ChildDevices.Add(output);
                output.ParentDevice = well;

            }
            CarrierInput port2 = Inputs.First(v => v.Name == "PORT2");
            port2.BoundingBox = new Rect(new Point(23.31, 6.67), new Point(36.81, 78.66));
            for(int index=1;index<=48;++index)
            {
               CarrierWell child= port2.ChildDevices.First(v => v.Name == "P2." + index) as CarrierWell;
               // Wells fill a 3-wide grid row by row. P2.48 gives column 47%3 = 2 and row 47/3 =
               // 15, so Rect(9, 67.5, 4.5, 4.5), which is the last cell of the 13.5 by 72 grid.
               child.BoundingBox = new Rect(((index - 1) % 3) * 4.5, ((index - 1) / 3) * 4.5, 4.5, 4.5);
            }
            
            CarrierInput port1 = Inputs.First(v => v.Name == "PORT1");
            // PORT1 mirrors PORT2 with the same 13.5-wide box, placed at x 90.65.
            port1.BoundingBox = new Rect(new Point(90.65, 6.67), new Point(104.15, 78.66));
            for (int index = 1; index <= 48; ++index)
            {
                CarrierWell child = port1.ChildDevices.First(v => v.Name == "P1." + index) as CarrierWell;
                child.BoundingBox = new Rect(((index - 1) % 3) * 4.5, ((index - 1) / 3) * 4.5, 4.5, 4.5);
            }
        }
    }
}
