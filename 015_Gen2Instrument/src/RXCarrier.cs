/*
 * Builds the fixed device tree of a carrier with two accumulators and twelve pressurised inputs,
 * then lays out their wells. The constructor first gives each accumulator a single output, then
 * fills lookup tables for output names, input names and pressure sensor names. One pass over the
 * output table creates an output and a well per entry and hangs each well under the input for its
 * channel, creating that input on first use. Later steps find inputs and wells by name to give
 * them bounding boxes, so they depend on the names built here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Gen2Instrument
{
    public class RXCarrier : Carrier
    {
        public RXCarrier()
            : base()
        {
            // The board outline is 127.5 by 85.4 units, and the port and reservoir boxes set below
            // lie inside it.
            name = "RXCarrier";
            displayName = "192.24 Dynamic Array";
            boundingBox = new Rect(0, 0, 127.5, 85.4);

            // Parent and child links are set on both sides, so the tree can be walked in either
            // direction.
            CarrierAccumulator accu2 = new CarrierAccumulator { Name = "ACCU2", PressureSensorName = "ACCU2" };
            ownedDevices.Add(accu2);
            accu2.BoundingBox = new Rect(new Point(52, 2.26), new Point(76, 15.67));
            CarrierOutput out2 = new CarrierOutput { Name = "ACCU2", Index = "5" };
            ownedDevices.Add(out2);
            out2.ParentDevice = accu2;
            accu2.ChildDevices.Add(out2);

            inputs.Add(accu2);

            CarrierAccumulator accu1 = new CarrierAccumulator { Name = "ACCU1", PressureSensorName = "ACCU1" };
            ownedDevices.Add(accu1);
            accu1.BoundingBox = new Rect(new Point(52, 69.66), new Point(76, 83.07));
            CarrierOutput out1 = new CarrierOutput { Name = "ACCU1", Index = "4" };
            ownedDevices.Add(out1);
            out1.ParentDevice = accu1;
            accu1.ChildDevices.Add(out1);

            inputs.Add(accu1);

            // Output keys map to well and output names, while channel keys map to input names and
            // to pressure sensor names.
            Dictionary<int, string> outputindex = new Dictionary<int, string>();
            Dictionary<int, string> inputindex = new Dictionary<int, string>();
            Dictionary<int, string> pressuresource = new Dictionary<int, string>();

            // Keys 0 to 191 are the 192 P1 wells, split across two ports in alternating blocks of
            // six. Below 96, j = (i + 1) + i / 6 * 6, so i = 0..5 gives 1..6 and i = 6..11 gives
            // 13..18. From 96, j = i - 89 + (i - 96) / 6 * 6, so i = 96..101 gives 7..12 and i =
            // 102 gives 19. Keys 192 to 223 become P2.1 to P2.32.
            for (int i = 0; i < 224; i++)
            {
                if (i < 192)
                {
                    int j = 0;
                    if (i < 96)
                    {
                        j = (i + 1) + i / 6 * 6;
                        outputindex.Add(i, "P1." + j.ToString());
                    }
                    else
                    {
                        j = i - 89 + (i - 96) / 6 * 6;
                        outputindex.Add(i, "P1." + j.ToString());
                    }
                }
                else
                {
                    outputindex.Add(i, "P2." + (i - 192 + 1).ToString());
                }
            }

            // Keys 224 and 225 are skipped, so the channel formula below maps these eight keys to
            // channels 6 to 13 and never to 4 or 5, which have no entry in the input or sensor
            // tables.
            outputindex.Add(226, "CON1");
            outputindex.Add(227, "CON2");
            outputindex.Add(228, "CON3");
            outputindex.Add(229, "CON4");
            outputindex.Add(230, "WASH1");
            outputindex.Add(231, "WASH2");
            outputindex.Add(232, "HYDRATION");
            outputindex.Add(233, "WASTE");

            // Every channel the loop can compute must appear in both this table and the sensor
            // table, or the dictionary lookup made when that channel's input is created throws.
            inputindex.Add(0, "PORT1-L");
            inputindex.Add(1, "PORT1-R");
            inputindex.Add(2, "PORT2-L");
            inputindex.Add(3, "PORT2-R");
            inputindex.Add(6, "CON1");
            inputindex.Add(7, "CON2");
            inputindex.Add(8, "CON3");
            inputindex.Add(9, "CON4");
            inputindex.Add(10, "WASH1");
            inputindex.Add(11, "WASH2");
            inputindex.Add(12, "HYDRATION");
            inputindex.Add(13, "WASTE");

            pressuresource.Add(0, "B2");
            pressuresource.Add(1, "B5");
            pressuresource.Add(2, "W1");
            pressuresource.Add(3, "W2");
            pressuresource.Add(6, "C1.9");
            pressuresource.Add(7, "C2.7");
            pressuresource.Add(8, "C3.3");
            pressuresource.Add(9, "C4.1");
            pressuresource.Add(10, "C1.1");
            pressuresource.Add(11, "C4.9");
            pressuresource.Add(12, "L3");
            pressuresource.Add(13, "B6");

            // Holds the input created for each channel, so later outputs on the same channel
            // attach to it instead of creating another.
            Dictionary<int, CarrierInput> tmpInputs = new Dictionary<int, CarrierInput>();

            foreach (KeyValuePair<int, string> p in outputindex)
            {
                CarrierOutput carOutput = new CarrierOutput { Name = outputindex[p.Key], Index = p.Key.ToString() };
                ownedDevices.Add(carOutput);

                CarrierWell carWell = new CarrierWell { Name = outputindex[p.Key] };
                ownedDevices.Add(carWell);

                // Keys 0 to 95 go to PORT1-L, 96 to 191 to PORT1-R, 192 to 207 to PORT2-L and 208
                // to 223 to PORT2-R. Named keys use key minus 220, so 226 gives 6 (CON1) and 233
                // gives 13 (WASTE).
                int chipchan = 0;

                if (p.Key < 96)
                {
                    chipchan = 0;
                }

                else if (p.Key < 192)
                {
                    chipchan = 1;
                }

                else if (p.Key < 208)
                {
                    chipchan = 2;
                }

                else if (p.Key < 224)
                {
                    chipchan = 3;
                }

                else
                {
                    chipchan = p.Key - 220;
                }

                CarrierInput carInput;
                if (tmpInputs.ContainsKey(chipchan))
                {
                    carInput = tmpInputs[chipchan];
                }
                else
                {
                    carInput = new CarrierInput { Name = inputindex[chipchan], PressureSensorName = pressuresource[chipchan] };
                    tmpInputs.Add(chipchan, carInput);
                    ownedDevices.Add(carInput);
                    Inputs.Add(carInput);
                }
                // The chain runs from input to well to output.
                carInput.ChildDevices.Add(carWell);
                carWell.ParentDevice = carInput;
                carWell.ChildDevices.Add(carOutput);
                carOutput.ParentDevice = carWell;
            }

            // First throws if no input has the name. Each P2 port is one column of 16 wells of 4.5
            // units, 72 units in all, stacked from offset zero.
            CarrierInput port2left = Inputs.First(v => v.Name == "PORT2-L");
            port2left.BoundingBox = new System.Windows.Rect(new System.Windows.Point(3.31, 6.67), new System.Windows.Point(7.8, 78.66));
            for (int i = 1; i < 17; i++)
            {
                string label = "P2." + i.ToString();
                CarrierWell well = port2left.ChildDevices.First(v => v.Name == label) as CarrierWell;
                well.BoundingBox = new Rect(0, (i - 1) * 4.5, 4.5, 4.5);
            }

            // The right column holds P2.17 to P2.32.
            CarrierInput port2right = Inputs.First(v => v.Name == "PORT2-R");
            port2right.BoundingBox = new System.Windows.Rect(new System.Windows.Point(119.65, 6.67), new System.Windows.Point(124.15, 78.66));
            for (int i = 1; i < 17; i++)
            {
                string label = "P2." + (i + 16).ToString();
                CarrierWell well = port2right.ChildDevices.First(v => v.Name == label) as CarrierWell;
                well.BoundingBox = new Rect(0, (i - 1) * 4.5, 4.5, 4.5);
            }

            // The label formula reverses the block numbering above, so i = 6 gives P1.6 and i = 7
            // gives 7 + 6 = P1.13. Positions fill a grid six columns wide and sixteen rows high,
            // 27 by 72 units, so i = 7 lands at column 0, row 1.
            CarrierInput port1left = Inputs.First(v => v.Name == "PORT1-L");
            port1left.BoundingBox = new System.Windows.Rect(new System.Windows.Point(9.81, 6.67), new System.Windows.Point(36.81, 78.66));
            for (int i = 1; i <= 96; i++)
            {
                string label = "P1." + (i + (i - 1) / 6 * 6).ToString();
                CarrierWell well = port1left.ChildDevices.First(v => v.Name == label) as CarrierWell;
                well.BoundingBox = new Rect((i - 1) % 6 * 4.5, (i - 1) / 6 * 4.5, 4.5, 4.5);
            }

            // The same grid is used with i starting at 7, so i - 7 gives the position. For
            // example, i = 7 gives P1.7 at column 0, row 0, and i = 13 gives P1.19 at column 0,
            // row 1.
            CarrierInput port1right = Inputs.First(v => v.Name == "PORT1-R");
            port1right.BoundingBox = new System.Windows.Rect(new System.Windows.Point(90.65, 6.67), new System.Windows.Point(117.65, 78.67));
            for (int i = 7; i <= 102; i++)
            {
                string label = "P1." + (i + (i - 7) / 6 * 6).ToString();
                CarrierWell well = port1right.ChildDevices.First(v => v.Name == label) as CarrierWell;
                well.BoundingBox = new Rect((i - 7) % 6 * 4.5, (i - 7) / 6 * 4.5, 4.5, 4.5);
            }

            // Each of these channels receives exactly one output key, so ChildDevices[0] is its
            // only well, and that well is sized to fill the whole input box.
            CarrierInput wash = Inputs.First(v => v.Name == "WASH1");
            wash.BoundingBox = new System.Windows.Rect(new System.Windows.Point(9.81, 2.26), new System.Windows.Point(36.8, 6.67));
            CarrierWell carWell1 = wash.ChildDevices[0] as CarrierWell;
            carWell1.Name = wash.Name;
            carWell1.BoundingBox = new Rect(0, 0, wash.BoundingBox.Width, wash.BoundingBox.Height);

            CarrierInput waste = Inputs.First(v => v.Name == "WASTE");
            waste.BoundingBox = new System.Windows.Rect(new System.Windows.Point(90.65, 2.26), new System.Windows.Point(117.65, 6.67));
            carWell1 = waste.ChildDevices[0] as CarrierWell;
            carWell1.Name = waste.Name;
            carWell1.BoundingBox = new Rect(0, 0, waste.BoundingBox.Width, waste.BoundingBox.Height);

            CarrierInput hydration = Inputs.First(v => v.Name == "HYDRATION");
            hydration.BoundingBox = new System.Windows.Rect(new System.Windows.Point(9.81, 78.66), new System.Windows.Point(36.8, 83.07));
            carWell1 = hydration.ChildDevices[0] as CarrierWell;
            carWell1.Name = hydration.Name;
            carWell1.BoundingBox = new Rect(0, 0, hydration.BoundingBox.Width, hydration.BoundingBox.Height);

            CarrierInput wash2 = Inputs.First(v => v.Name == "WASH2");
            wash2.BoundingBox = new System.Windows.Rect(new System.Windows.Point(90.65, 78.66), new System.Windows.Point(117.65, 83.07));
            carWell1 = wash2.ChildDevices[0] as CarrierWell;
            carWell1.Name = wash2.Name;
            carWell1.BoundingBox = new Rect(0, 0, wash2.BoundingBox.Width, wash2.BoundingBox.Height);

            // Each CON input is a 9 by 9 box whose single well takes one 4.5 quadrant. The offset
            // is (4.5, 4.5) for CON1 and CON3, (0, 4.5) for CON2 and (0, 0) for CON4.
            CarrierInput con1 = Inputs.First(v => v.Name == "CON1");
            con1.BoundingBox = new System.Windows.Rect(41.3, 6.76, 9, 9);
            CarrierWell carWell2 = con1.ChildDevices[0] as CarrierWell;
            carWell2.Name = con1.Name;
            carWell2.BoundingBox = new Rect(4.5, 4.5, 4.5, 4.5);

            CarrierInput con2 = Inputs.First(v => v.Name == "CON2");
            con2.BoundingBox = new System.Windows.Rect(77.15, 6.76, 9, 9);
            CarrierWell carWell3 = con2.ChildDevices[0] as CarrierWell;
            carWell3.Name = con2.Name;
            carWell3.BoundingBox = new Rect(0, 4.5, 4.5, 4.5);

            CarrierInput con3 = Inputs.First(v => v.Name == "CON3");
            con3.BoundingBox = new System.Windows.Rect(41.3, 69.66, 9, 9);
            CarrierWell carWell4 = con3.ChildDevices[0] as CarrierWell;
            carWell4.Name = con3.Name;
            carWell4.BoundingBox = new Rect(4.5, 4.5, 4.5, 4.5);

            CarrierInput con4 = Inputs.First(v => v.Name == "CON4");
            con4.BoundingBox = new System.Windows.Rect(77.15, 69.66, 9, 9);
            CarrierWell carWell5 = con4.ChildDevices[0] as CarrierWell;
            carWell5.Name = con4.Name;
            carWell5.BoundingBox = new Rect(0, 0, 4.5, 4.5);
        }
    }
}
