/*
 * Builds the device tree and layout of the Dynamic Array 96 carrier inside the constructor. Two
 * accumulators each own one output. The 192 outputs each get a well, hung under one of two shared
 * port inputs chosen from the output key. The ports are then found by name, and their 96 wells
 * each are laid out on a 6-column grid of 4.5-unit cells. Every device created is also added to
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
    public class HXCarrier:Carrier
    {
        public HXCarrier()            
        {
            base.name = "HXCarrier";
            base.displayName = "Dynamic Array 96";                        
            base.boundingBox = new Rect(0, 0, 127.5,  85.4);
            // Both accumulators sit in the middle column, each 18 by 9, and use their own names as
            // their pressure sensor names.
            CarrierAccumulator accumulator = new CarrierAccumulator() { Name = "ACCU1", PressureSensorName = "ACCU1" };
            ownedDevices.Add(accumulator);
            accumulator.BoundingBox = new Rect(new Point(54.73,69.66), new Point(72.73, 78.66));
            CarrierOutput output = new CarrierOutput() { Name = "ACCU1", Index = "2" };
            ownedDevices.Add(output);
            output.ParentDevice = accumulator;
            accumulator.ChildDevices.Add(output);
            inputs.Add(accumulator);           
            
            accumulator = new CarrierAccumulator() { Name = "ACCU2", PressureSensorName = "ACCU2" };
            ownedDevices.Add(accumulator);
            accumulator.BoundingBox = new Rect(new Point(54.73, 6.67), new Point(72.73, 15.67));
            output = new CarrierOutput() { Name = "ACCU2", Index = "3" };
            ownedDevices.Add(output);
            output.ParentDevice = accumulator;
            accumulator.ChildDevices.Add(output);
            inputs.Add(accumulator);
            Dictionary<int, string> outputNames = new Dictionary<int, string>();
            Dictionary<int, string> inputNames = new Dictionary<int, string>();
            Dictionary<int, string> pressureSensorNames = new Dictionary<int, string>();
            // Keys 0-95 become P2.1-P2.96 and keys 96-191 become P1.1-P1.96; for example, key 96
            // gives P1.(96-95) = P1.1.
            for (int index = 0; index < 192; index++)
            {
                if (index < 96)
                    outputNames.Add(index, "P2." + (index + 1));
                else
                    outputNames.Add(index, "P1." + (index - 95));
            }
            
            // Only input indexes 0 and 1 occur, and both dictionaries must hold both keys for the
            // lookups in the loop to succeed.
            inputNames.Add(0, "PORT2");
            inputNames.Add(1, "PORT1");
            pressureSensorNames.Add(0, "B3");
            pressureSensorNames.Add(1, "B4");            
            Dictionary<int, CarrierInput> cInputs = new Dictionary<int, CarrierInput>();
            
            foreach (var pair in outputNames)
            {
                output = new CarrierOutput() { Name = outputNames[pair.Key],Index=pair.Key.ToString() };
                ownedDevices.Add(output);
                CarrierWell well = new CarrierWell() { Name = outputNames[pair.Key] };
                ownedDevices.Add(well);
                int inputIndex = 0;
                // Keys below 96 go to PORT2 and the rest go to PORT1. A key of 192 or more would
                // skip both branches and keep inputIndex 0.
                if (pair.Key < 96)
                    inputIndex = 0;
                else if (pair.Key < 192)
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
                input.ChildDevices.Add(well);
                well.ParentDevice = input;
                well.ChildDevices.Add(output);
                output.ParentDevice = well;

            }
            CarrierInput port2 = Inputs.First(v => v.Name == "PORT2");
            port2.BoundingBox = new Rect(new Point(9.81, 6.67), new Point(36.81, 78.66));
            for(int index=1;index<=96;++index)
            {
               // First throws InvalidOperationException if no child has this name, so the names
               // must match those built in outputNames.
               CarrierWell child= port2.ChildDevices.First(v => v.Name == "P2." + index) as CarrierWell;
               // Wells are placed six per row: P2.7 gives column 6%6 = 0 and row 6/6 = 1, so
               // Rect(0, 4.5, 4.5, 4.5). The 96 wells make 16 rows, giving a grid 27 wide and 72
               // high, about the size of the port box.
               child.BoundingBox = new Rect(((index - 1) % 6) * 4.5, ((index - 1) / 6) * 4.5, 4.5, 4.5);
            }
            
            
            CarrierInput port1 = Inputs.First(v => v.Name == "PORT1");
            // PORT1 is 27 wide like PORT2, placed at x 90.65, and its wells use the same 6-column
            // grid.
            port1.BoundingBox = new Rect(new Point(90.65, 6.67), new Point(117.65, 78.67));
            for (int index = 1; index <= 96; ++index)
            {
                CarrierWell child = port1.ChildDevices.First(v => v.Name == "P1." + index) as CarrierWell;
                child.BoundingBox = new Rect(((index - 1) % 6) * 4.5, ((index - 1) / 6) * 4.5, 4.5, 4.5);
            }
        }
    }
}
