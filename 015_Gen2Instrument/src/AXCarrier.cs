/*
 * Builds the fixed device tree and layout of the Access Array carrier, all inside the constructor.
 * Two accumulators each own one output. Ninety-six numbered outputs and four named ones each get a
 * well, and each well hangs under an input picked from the output's key. Each input is created
 * once and shared through cInputs. After the wiring, inputs are found by name to set their
 * bounding boxes, and the wells of both ports are placed on a 3-column grid of 4.5-unit cells.
 * Every device created is also added to ownedDevices.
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
    /// Carrier (Access Array)
    /// </summary>
    public class AXCarrier:Carrier
    {
        
        
        public AXCarrier()            
        {
            base.name = "AXCarrier";
            base.displayName = "Access Array";                        
            base.boundingBox = new Rect(0, 0, 127.5,  85.4);
            // The port and accumulator boxes below all lie inside the 127.5 by 85.4 outline. Each
            // accumulator is linked both ways to its single output, through ParentDevice and
            // ChildDevices, and is registered in inputs.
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
            // Keys 0-47 become P2.1-P2.48 and keys 48-95 become P1.1-P1.48; for example, key 48
            // gives P1.(48-47) = P1.1.
            for (int index = 0; index < 96; index++)
            {
                if (index < 48)
                    outputNames.Add(index, "P2." + (index + 1));
                else
                    outputNames.Add(index, "P1." + (index - 47));
            }
            // Keys 96 and 97 are not used, so the named outputs start at 98 and key-94 lands on
            // input indexes 4-7.
            outputNames.Add(98, "PUMP1");
            outputNames.Add(99, "PUMP2");
            outputNames.Add(100, "HV");
            outputNames.Add(101, "HR");
            // inputNames and pressureSensorNames are keyed by the same input indexes. Every index
            // the loop computes must exist in both, or the indexer throws KeyNotFoundException.
            inputNames.Add(0, "PORT2");
            inputNames.Add(1, "PORT1");
            inputNames.Add(4, "PUMP1");
            inputNames.Add(5, "PUMP2");
            inputNames.Add(6, "HV");
            inputNames.Add(7, "HR");
            pressureSensorNames.Add(0, "B2");
            pressureSensorNames.Add(1, "B5");
            pressureSensorNames.Add(4, "C2.7");
            pressureSensorNames.Add(5, "C3.3");
            pressureSensorNames.Add(6, "C4.1");
            pressureSensorNames.Add(7, "L1");
            // Caches each CarrierInput by its input index, so all wells with the same index join
            // one shared input instead of each creating its own.
            Dictionary<int, CarrierInput> cInputs = new Dictionary<int, CarrierInput>();
            
            foreach (var pair in outputNames)
            {
                output = new CarrierOutput() { Name = outputNames[pair.Key],Index=pair.Key.ToString() };
                ownedDevices.Add(output);
                CarrierWell well = new CarrierWell() { Name = outputNames[pair.Key] };
                ownedDevices.Add(well);
                int inputIndex = 0;
                // Maps the output key to its input: 0-47 go to PORT2 (index 0), 48-95 go to PORT1
                // (index 1), and 98-101 go to key-94; for example, 100 gives 6, which is HV.
                if (pair.Key < 48)
                    inputIndex = 0;
                else if (pair.Key < 96)
                    inputIndex = 1;
                else
                    inputIndex = pair.Key - 94;
                CarrierInput input;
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
            // First throws InvalidOperationException if no input has this name, so the names used
            // here must match the ones in inputNames.
            CarrierInput port2 = Inputs.First(v => v.Name == "PORT2");
            port2.BoundingBox = new Rect(new Point(23.31, 6.67), new Point(36.81, 78.66));
            for(int index=1;index<=48;++index)
            {
               CarrierWell child= port2.ChildDevices.First(v => v.Name == "P2." + index) as CarrierWell;
               // Wells fill a 3-wide grid row by row. P2.5 gives column 4%3 = 1 and row 4/3 = 1,
               // so Rect(4.5, 4.5, 4.5, 4.5). The 48 wells make 16 rows, 72 high and 13.5 wide,
               // about the size of the port box.
               child.BoundingBox = new Rect(((index - 1) % 3) * 4.5, ((index - 1) / 3) * 4.5, 4.5, 4.5);
            }
            CarrierInput hr = Inputs.First(v => v.Name == "HR");
            hr.BoundingBox = new Rect(new Point(54.73, 6.67), new Point(63.73, 15.67));
            // Each named input has exactly one well, so its first child is that well. The well is
            // sized to fill the 9 by 9 input box, starting from 0,0.
            CarrierWell wellhr = hr.ChildDevices[0] as CarrierWell;
            wellhr.Name = hr.Name;
            wellhr.BoundingBox = new Rect(0, 0, hr.BoundingBox.Width, hr.BoundingBox.Height);
            CarrierInput pump1=  Inputs.First(v => v.Name == "PUMP1");
            pump1.BoundingBox = new Rect(new Point(63.73, 6.67), new Point(72.73, 15.67));
            CarrierWell wellpump1 = pump1.ChildDevices[0] as CarrierWell;
            wellpump1.Name = pump1.Name;
            wellpump1.BoundingBox = new Rect(0, 0, pump1.BoundingBox.Width, pump1.BoundingBox.Height);
            CarrierInput pump2=  Inputs.First(v => v.Name == "PUMP2");
            pump2.BoundingBox = new Rect(new Point(54.73, 69.66), new Point(63.73, 78.66));
            CarrierWell wellpump2 = pump2.ChildDevices[0] as CarrierWell;
            wellpump2.Name = pump2.Name;
            wellpump2.BoundingBox = new Rect(0, 0, pump2.BoundingBox.Width, pump2.BoundingBox.Height);
            CarrierInput hv = Inputs.First(v => v.Name == "HV");
            hv.BoundingBox = new Rect(new Point(63.73, 69.66), new Point(72.73, 78.66));
            CarrierWell wellhv = hv.ChildDevices[0] as CarrierWell;
            wellhv.Name = hv.Name;
            wellhv.BoundingBox = new Rect(0, 0, hv.BoundingBox.Width, hv.BoundingBox.Height);
            CarrierInput port1 = Inputs.First(v => v.Name == "PORT1");
            port1.BoundingBox = new Rect(new Point(90.65, 6.67), new Point(104.15, 78.66));
            for (int index = 1; index <= 48; ++index)
            {
                CarrierWell child = port1.ChildDevices.First(v => v.Name == "P1." + index) as CarrierWell;
                child.BoundingBox = new Rect(((index - 1) % 3) * 4.5, ((index - 1) / 3) * 4.5, 4.5, 4.5);
            }
        }
    }
}
