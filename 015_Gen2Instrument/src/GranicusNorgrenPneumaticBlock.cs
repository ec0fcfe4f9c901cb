/*
 * Builds the fixed pneumatic layout of one valve block as a tree of simulated devices, all created
 * in the constructor. A single pump at pressure 95 is the root. It feeds a fixed regulator at 35
 * and four variable regulators P0–P3, each of which feeds numbered three-way valves, and every
 * valve ends in one named output, four of them through an isolation valve. Two lookup tables
 * (valve index to connector name, and connector name to drawing point) place each output as a 2×2
 * box on the block's 256×300 drawing. Every device is also appended to ownedDevices, and the pump
 * is registered as the only root pressure source.
 */
using System;
using System.Collections.Generic;
using System.Windows;


namespace Gen2Instrument
{
    /// <summary>
    /// Declares no members of its own; the whole layout is built by the constructor into the
    /// collections it inherits from PneumaticBlock.
    /// </summary>
    public class GranicusNorgrenPneumaticBlock : PneumaticBlock
    {
        public GranicusNorgrenPneumaticBlock()
        {
            // Every child box below uses these same coordinates, with regulators at y 180 to 270
            // and valve rows between y 10.3 and 128.
            this.boundingBox = new Rect(0, 0, 256, 300);
            this.name = "Norgren Valve Block";
            // Registers the supported interface plate by a string name rather than a type
            // reference.
            supportedInterfacePlates.Add("GranicusInterfacePlate");

            // valve, output and isolationValve are reassigned for each device, so each one must be
            // fully wired (parent, child list, ownedDevices) before the next assignment.
            FixedPressureRegulator regulator;
            PressureRegulator pressureRegulator0;
            PressureRegulator pressureRegulator1;
            PressureRegulator pressureRegulator2;
            PressureRegulator pressureRegulator3;
            ThreeWayValve valve;
            PneumaticOutput output;
            IsolationValve isolationValve;

            // The pump's 95 is the ceiling for the whole tree: PressureSource.SimulateState sends
            // it unchanged to every fixed and variable regulator, and each regulator passes on
            // min(its setting, 95).
            PressureSource pressureSource = new PressureSource() { Name = "Pump", Pressure = 95 };
            ownedDevices.Add(pressureSource);
            
            // Every other device is reached only through child lists starting here, so this root
            // entry is what lets simulation reach the tree.
            rootPressureSources.Add(pressureSource);

            // With the pump at 95, this regulator's children see min(35, 95) = 35. It feeds only
            // valves 20–22 and 30.
            regulator = new FixedPressureRegulator() { Name = "Fixed", Pressure = 35 };
            ownedDevices.Add(regulator);
            // Devices are linked both ways: listed in the parent's collection, which simulation
            // walks, and given a ParentDevice back-reference. PressureSource builds and caches its
            // Devices list from these two lists on first read, so they must be filled before
            // anything reads Devices.
            pressureSource.FixedRegulators.Add(regulator);
            regulator.ParentDevice = pressureSource;

            // PressureRegulator holds no pressure field; at simulation time it reads the setting
            // from its PressureRegulatorState and outputs min(setting, input). P0 feeds valves
            // 0–19, 23–29 and 31–41; P1, P2 and P3 feed the wide valves.
            pressureRegulator0 = new PressureRegulator() { Name = "P0" };
            // The four 40×20 regulator boxes stack at x 10, y 180, 210, 240 and 270.
            pressureRegulator0.BoundingBox = new Rect(10, 180, 40, 20);
            ownedDevices.Add(pressureRegulator0);
            pressureSource.VariableRegulators.Add(pressureRegulator0);
            pressureRegulator0.ParentDevice = pressureSource;

            pressureRegulator1 = new PressureRegulator() { Name = "P1" };
            pressureRegulator1.BoundingBox = new Rect(10, 210, 40, 20);
            pressureSource.VariableRegulators.Add(pressureRegulator1);
            ownedDevices.Add(pressureRegulator1);
            pressureRegulator1.ParentDevice = pressureSource;

            pressureRegulator2 = new PressureRegulator() { Name = "P2" };
            pressureRegulator2.BoundingBox = new Rect(10, 240, 40, 20);
            pressureSource.VariableRegulators.Add(pressureRegulator2);
            ownedDevices.Add(pressureRegulator2);
            pressureRegulator2.ParentDevice = pressureSource;

            pressureRegulator3 = new PressureRegulator() { Name = "P3" };
            pressureRegulator3.BoundingBox = new Rect(10, 270, 40, 20);
            pressureSource.VariableRegulators.Add(pressureRegulator3);
            ownedDevices.Add(pressureRegulator3);
            pressureRegulator3.ParentDevice = pressureSource;

            // Maps valve index to output connector name. Keys are 0–49 plus 52, 55, 56 and 57.
            // Isolation valve indices 50, 51, 53 and 54 are never looked up, because those outputs
            // use the three-way valve's index. A missing key throws KeyNotFoundException below,
            // and Add throws on a duplicate.
            Dictionary<int, string> names = new Dictionary<int, string>();
            names.Add(45, "W1");
            names.Add(47, "W2");
            names.Add(46, "B1");
            names.Add(52, "B2");
            names.Add(49, "B3");
            names.Add(48, "B4");
            names.Add(43, "B5");
            names.Add(44, "B6");
            names.Add(57, "L1");
            names.Add(42, "L2");
            names.Add(56, "L3");
            names.Add(55, "L4");
            names.Add(19, "C1.1");
            names.Add(18, "C1.2");
            names.Add(17, "C1.3");
            names.Add(23, "C1.4");
            names.Add(24, "C1.5");
            names.Add(16, "C1.6");
            names.Add(25, "C1.7");
            names.Add(15, "C1.8");
            names.Add(14, "C1.9");
            names.Add(27, "C2.1");
            names.Add(28, "C2.2");
            names.Add(13, "C2.3");
            names.Add(29, "C2.4");
            names.Add(31, "C2.5");
            names.Add(12, "C2.6");
            names.Add(32, "C2.7");
            names.Add(10, "C2.8");
            names.Add(11, "C2.9");
            names.Add(41, "C3.1");
            names.Add(38, "C3.2");
            names.Add(37, "C3.3");
            names.Add(40, "C3.4");
            names.Add(39, "C3.5");
            names.Add(3, "C3.6");
            names.Add(0, "C3.7");
            names.Add(1, "C3.8");
            names.Add(2, "C3.9");
            names.Add(34, "C4.1");
            names.Add(33, "C4.2");
            names.Add(8, "C4.3");
            names.Add(36, "C4.4");
            names.Add(35, "C4.5");
            names.Add(9, "C4.6");
            names.Add(5, "C4.7");
            names.Add(6, "C4.8");
            names.Add(7, "C4.9");
            names.Add(26, "ACCU1");
            names.Add(4, "ACCU2");
            names.Add(20, "ACCU1_ACTUATOR");
            names.Add(21, "ACCU2_ACTUATOR");
            names.Add(30, "ACCU1_ALT_ACTUATOR");
            names.Add(22, "ACCU2_ALT_ACTUATOR");

            // Maps each connector name to its drawing point, so every name from the table above
            // must appear here. C-group points form columns such as 89.75/94.25/98.75 and rows 4.5
            // apart, for example 263.25, 258.75 and 254.25.
            Dictionary<string, Point> connectorLocations = new Dictionary<string, Point>();
            connectorLocations.Add("W1", new Point(159.5,294.25));
            connectorLocations.Add("W2", new Point(96.5,182.9));
            connectorLocations.Add("B1", new Point(96.5,288.3));
            connectorLocations.Add("B2", new Point(96.5,279.1));
            connectorLocations.Add("B3", new Point(96.5,269.8));
            connectorLocations.Add("B4", new Point(159.5,207.3));
            connectorLocations.Add("B5", new Point(159.5,198.1));
            connectorLocations.Add("B6", new Point(159.5,188.8));
            connectorLocations.Add("L1", new Point(89.75,283.6));
            connectorLocations.Add("L2", new Point(89.75,200.6));
            connectorLocations.Add("L3", new Point(166.25,276.6));
            connectorLocations.Add("L4", new Point(166.25,193.6));
            connectorLocations.Add("C1.1", new Point(89.75,263.25));
            connectorLocations.Add("C1.2", new Point(89.75,258.75));
            connectorLocations.Add("C1.3", new Point(89.75,254.25));
            connectorLocations.Add("C1.4", new Point(94.25,263.25));
            connectorLocations.Add("C1.5", new Point(94.25,258.75));
            connectorLocations.Add("C1.6", new Point(94.25,254.25));
            connectorLocations.Add("C1.7", new Point(98.75,263.25));
            connectorLocations.Add("C1.8", new Point(98.75,258.75));
            connectorLocations.Add("C1.9", new Point(98.75,254.25));
            connectorLocations.Add("C2.1", new Point(89.75,222.9));
            connectorLocations.Add("C2.2", new Point(89.75,218.4));
            connectorLocations.Add("C2.3", new Point(89.75,213.9));
            connectorLocations.Add("C2.4", new Point(94.25,222.9));
            connectorLocations.Add("C2.5", new Point(94.25,218.4));
            connectorLocations.Add("C2.6", new Point(94.25,213.9));
            connectorLocations.Add("C2.7", new Point(98.75,222.9));
            connectorLocations.Add("C2.8", new Point(98.75,218.4));
            connectorLocations.Add("C2.9", new Point(98.75,213.9));
            connectorLocations.Add("C3.1", new Point(157.25,263.25));
            connectorLocations.Add("C3.2", new Point(157.25,258.75));
            connectorLocations.Add("C3.3", new Point(157.25,254.25));
            connectorLocations.Add("C3.4", new Point(161.75,263.25));
            connectorLocations.Add("C3.5", new Point(161.75,258.75));
            connectorLocations.Add("C3.6", new Point(161.75,254.25));
            connectorLocations.Add("C3.7", new Point(166.25,263.25));
            connectorLocations.Add("C3.8", new Point(166.25,258.75));
            connectorLocations.Add("C3.9", new Point(166.25,254.25));
            connectorLocations.Add("C4.1", new Point(157.25,222.9));
            connectorLocations.Add("C4.2", new Point(157.25,218.4));
            connectorLocations.Add("C4.3", new Point(157.25,213.9));
            connectorLocations.Add("C4.4", new Point(161.75,222.9));
            connectorLocations.Add("C4.5", new Point(161.75,218.4));
            connectorLocations.Add("C4.6", new Point(161.75,213.9));
            connectorLocations.Add("C4.7", new Point(166.25,222.9));
            connectorLocations.Add("C4.8", new Point(166.25,218.4));
            connectorLocations.Add("C4.9", new Point(166.25,213.9));
            connectorLocations.Add("ACCU1", new Point(89.75,229.6));
            connectorLocations.Add("ACCU2", new Point(166.25,244.5));
            connectorLocations.Add("ACCU1_ACTUATOR", new Point(96.5,236.1));
            connectorLocations.Add("ACCU2_ACTUATOR", new Point(159.5,236.1));
            connectorLocations.Add("ACCU1_ALT_ACTUATOR", new Point(128,288.3));
            connectorLocations.Add("ACCU2_ALT_ACTUATOR", new Point(128,188.8));

            // Valves 0–19 form one row at y 128, all fed by P0, each with one output named from
            // the table.
            for (var index = 0; index < 20; index++)
            {
                valve = new ThreeWayValve() { Name = index.ToString() };
                valve.Index = index.ToString();
                // The row runs right to left with x = 8.92 + (19 − index) × 11.43. Index 19 sits
                // at 8.92 and index 0 at 8.92 + 217.17 = 226.09, each box 10×31.
                valve.BoundingBox = new Rect(8.92 + (19 - index) * 11.43, 128, 10, 31);
                valve.ParentDevice = pressureRegulator0;
                pressureRegulator0.ChildDevices.Add(valve);
                ownedDevices.Add(valve);

                output = new PneumaticOutput() { Name = names[index] };
                // A 2×2 square centred on the connector point; index 0 → "C3.7" at (166.25,
                // 263.25) gives Rect(165.25, 262.25, 2, 2).
                output.BoundingBox = new Rect(connectorLocations[names[index]].X - 1, connectorLocations[names[index]].Y - 1, 2, 2);
                output.ParentDevice = valve;
                valve.ChildDevices.Add(output);
                ownedDevices.Add(output);
            }

            // Valves 20–29 start a second row at y 90, running left to right: index 20 at x 8.92
            // and index 29 at 8.92 + 9 × 11.43 = 111.79.
            for (var index = 20; index < 30; index++)
            {
                valve = new ThreeWayValve() { Name = index.ToString() };
                valve.Index = index.ToString();
                valve.BoundingBox = new Rect(8.92 + (index - 20) * 11.43, 90, 10, 31);
                // 20, 21 and 22 hang off the fixed regulator and 23–29 off P0. With the pump at
                // 95, the first three see 35 whatever P0 is set to.
                if (index >= 23)
                {
                    valve.ParentDevice = pressureRegulator0;
                    pressureRegulator0.ChildDevices.Add(valve);
                }
                else
                {
                    valve.ParentDevice = regulator;
                    regulator.ChildDevices.Add(valve);
                }

                ownedDevices.Add(valve);

                output = new PneumaticOutput() { Name = names[index] };
                output.BoundingBox = new Rect(connectorLocations[names[index]].X - 1, connectorLocations[names[index]].Y - 1, 2, 2);
                output.ParentDevice = valve;
                valve.ChildDevices.Add(output);
                ownedDevices.Add(output);
            }

            // Valve 30 also takes the fixed 35 but sits alone in another row at (8.92, 53.5)
            // rather than in the y-90 row.
            valve = new ThreeWayValve() { Name = "30" };
            valve.Index = "30";
            valve.BoundingBox = new Rect(8.92, 53.5, 10, 31);
            valve.ParentDevice = regulator;
            regulator.ChildDevices.Add(valve);
            ownedDevices.Add(valve);

            output = new PneumaticOutput() { Name = names[30] };
            output.BoundingBox = new Rect(connectorLocations[names[30]].X - 1, connectorLocations[names[30]].Y - 1, 2, 2);
            output.ParentDevice = valve;
            valve.ChildDevices.Add(output);
            ownedDevices.Add(output);

            // Continues the y-90 row from P0. The offset is index − 21, so 31 lands at 8.92 + 10 ×
            // 11.43 = 123.22, right after 29. Index 42 stops the loop because it is wired through
            // an isolation valve below.
            for (var index = 31; index < 42; index++)
            {
                valve = new ThreeWayValve() { Name = index.ToString() };
                valve.Index = index.ToString();
                valve.BoundingBox = new Rect(8.92 + (index - 21) * 11.43, 90, 10, 31);
                valve.ParentDevice = pressureRegulator0;
                pressureRegulator0.ChildDevices.Add(valve);
                ownedDevices.Add(valve);

                output = new PneumaticOutput() { Name = names[index] };
                output.BoundingBox = new Rect(connectorLocations[names[index]].X - 1, connectorLocations[names[index]].Y - 1, 2, 2);
                output.ParentDevice = valve;
                valve.ChildDevices.Add(output);
                ownedDevices.Add(output);
            }

            // Valves 43–49 use wider 15.2×26 boxes at y 48.4, spaced 25.4 and running right to
            // left: 49 at x 37.4, 43 at 37.4 + 6 × 25.4 = 189.8.
            for (var index = 43; index < 50; index++)
            {
                valve = new ThreeWayValve() { Name = index.ToString() };
                valve.BoundingBox = new Rect(37.4 + (49 - index) * 25.4, 48.4, 15.2, 26);
                valve.Index = index.ToString();
                // Because the loop starts at 43, only 43 goes to P3; 44–47 go to P2, and 48–49 to
                // P1.
                if (index <= 43)
                {
                    valve.ParentDevice = pressureRegulator3;
                    pressureRegulator3.ChildDevices.Add(valve);
                }
                else if (index <= 47)
                {
                    valve.ParentDevice = pressureRegulator2;
                    pressureRegulator2.ChildDevices.Add(valve);
                }
                else
                {
                    valve.ParentDevice = pressureRegulator1;
                    pressureRegulator1.ChildDevices.Add(valve);
                }

                ownedDevices.Add(valve);

                output = new PneumaticOutput() { Name = names[index] };
                output.BoundingBox = new Rect(connectorLocations[names[index]].X - 1, connectorLocations[names[index]].Y - 1, 2, 2);
                output.ParentDevice = valve;
                valve.ChildDevices.Add(output);
                ownedDevices.Add(output);
            }

            // Valve 52 drives its output directly from P3 and takes the third slot (x 88.2) of the
            // top row at y 10.3.
            valve = new ThreeWayValve() { Name = "52" };
            valve.BoundingBox = new Rect(88.2, 10.3, 15.2, 26);
            valve.Index = "52";
            valve.ParentDevice = pressureRegulator3;
            pressureRegulator3.ChildDevices.Add(valve);
            ownedDevices.Add(valve);

            output = new PneumaticOutput() { Name = names[52] };
            output.BoundingBox = new Rect(connectorLocations[names[52]].X - 1, connectorLocations[names[52]].Y - 1, 2, 2);
            output.ParentDevice = valve;
            valve.ChildDevices.Add(output);
            ownedDevices.Add(output);

            // Valves 42, 57, 56 and 55 each chain regulator → three-way valve → isolation valve →
            // output under P3. Valve 42 fills the last y-48.4 slot at 215.2, after 43 at 189.8.
            valve = new ThreeWayValve() { Name = "42" };
            valve.Index = "42";
            valve.BoundingBox = new Rect(215.2, 48.4, 15.2, 26);
            valve.ParentDevice = pressureRegulator3;
            pressureRegulator3.ChildDevices.Add(valve);
            ownedDevices.Add(valve);

            // IsolationValve passes input through while inactive. On its first simulation while
            // active it captures the incoming pressure as Isolated and returns that until it is
            // deactivated.
            isolationValve = new IsolationValve() { Name = "50" };
            isolationValve.Index = "50";
            isolationValve.BoundingBox = new Rect(37.4, 10.3, 15.2, 26);
            isolationValve.ParentDevice = valve;
            valve.ChildDevices.Add(isolationValve);
            ownedDevices.Add(isolationValve);

            // The output hangs off the isolation valve but is named from the three-way index:
            // names[42] = "L2".
            output = new PneumaticOutput() { Name = names[42] };
            output.BoundingBox = new Rect(connectorLocations[names[42]].X - 1, connectorLocations[names[42]].Y - 1, 2, 2);
            output.ParentDevice = isolationValve;
            isolationValve.ChildDevices.Add(output);
            ownedDevices.Add(output);

            // Valve 57 ends the top row at x 215.2 and feeds isolation valve 51 and output L1.
            valve = new ThreeWayValve() { Name = "57" };
            valve.Index = "57";
            valve.BoundingBox = new Rect(215.2, 10.3, 15.2, 26);
            valve.ParentDevice = pressureRegulator3;
            pressureRegulator3.ChildDevices.Add(valve);
            ownedDevices.Add(valve);

            isolationValve = new IsolationValve() { Name = "51" };
            isolationValve.Index = "51";
            // Isolation boxes are placed apart from their three-way valves: 51 sits at x 62.8
            // while 57 is at 215.2.
            isolationValve.BoundingBox = new Rect(62.8, 10.3, 15.2, 26);
            isolationValve.ParentDevice = valve;
            valve.ChildDevices.Add(isolationValve);
            ownedDevices.Add(isolationValve);

            output = new PneumaticOutput() { Name = names[57] };
            output.BoundingBox = new Rect(connectorLocations[names[57]].X - 1, connectorLocations[names[57]].Y - 1, 2, 2);
            output.ParentDevice = isolationValve;
            isolationValve.ChildDevices.Add(output);
            ownedDevices.Add(output);

            // Valve 56 (x 189.8) feeds isolation valve 53 (x 113.6) and output L3.
            valve = new ThreeWayValve() { Name = "56" };
            valve.Index = "56";
            valve.BoundingBox = new Rect(189.8, 10.3, 15.2, 26);
            valve.ParentDevice = pressureRegulator3;
            pressureRegulator3.ChildDevices.Add(valve);
            ownedDevices.Add(valve);

            isolationValve = new IsolationValve() { Name = "53" };
            isolationValve.Index = "53";
            isolationValve.BoundingBox = new Rect(113.6, 10.3, 15.2, 26);
            isolationValve.ParentDevice = valve;
            valve.ChildDevices.Add(isolationValve);
            ownedDevices.Add(isolationValve);

            output = new PneumaticOutput() { Name = names[56] };
            output.BoundingBox = new Rect(connectorLocations[names[56]].X - 1, connectorLocations[names[56]].Y - 1, 2, 2);
            output.ParentDevice = isolationValve;
            isolationValve.ChildDevices.Add(output);
            ownedDevices.Add(output);

            // Valve 55 (x 164.4) feeds isolation valve 54 (x 139) and output L4. Together with
            // 50–54 and 56–57, this fills the top row's eight slots from 37.4 to 215.2 in steps of
            // 25.4.
            valve = new ThreeWayValve() { Name = "55" };
            valve.Index = "55";
            valve.BoundingBox = new Rect(164.4, 10.3, 15.2, 26);
            valve.ParentDevice = pressureRegulator3;
            pressureRegulator3.ChildDevices.Add(valve);
            ownedDevices.Add(valve);

            isolationValve = new IsolationValve() { Name = "54" };
            isolationValve.Index = "54";
            isolationValve.BoundingBox = new Rect(139, 10.3, 15.2, 26);
            isolationValve.ParentDevice = valve;
            valve.ChildDevices.Add(isolationValve);
            ownedDevices.Add(isolationValve);

            output = new PneumaticOutput() { Name = names[55] };
            output.BoundingBox = new Rect(connectorLocations[names[55]].X - 1, connectorLocations[names[55]].Y - 1, 2, 2);
            output.ParentDevice = isolationValve;
            isolationValve.ChildDevices.Add(output);
            ownedDevices.Add(output);
        }
    }

}
