/*
 * Builds one pneumatic block's device tree and drawing layout in its constructor. A pump at 60
 * feeds a fixed regulator at 35 and four variable regulators, P0 to P3, and these feed three-way
 * valves, four isolation valves and one output per valve. Every device is linked both ways, with
 * ParentDevice on the child and an entry in the parent's ChildDevices, and is also appended to
 * ownedDevices, from which the base class builds its Outputs, ThreeWayValves and IsolationValves
 * lists. Output Names are the keys that Mate matches against interface plate inputs, and each
 * BoundingBox places the part on a 254 by 188 drawing.
 */
using System;
using System.Windows;

namespace Gen2Instrument
{
    /// <summary>
    /// Declares no members of its own; everything specific to this block is set by the constructor
    /// on PneumaticBlock's protected fields.
    /// </summary>
    public class Gen2PneumaticBlock : PneumaticBlock
    {
        public Gen2PneumaticBlock()
        {
            // Every rectangle below fits inside this size: the rightmost valve ends at 229.9 + 10
            // = 239.9, and the lowest output ends at 181 + 2 = 183.
            boundingBox = new Rect(0, 0, 254, 188);

            name = "Eastern Plastics Valve Block";

            // Interface plates are identified by name strings, and only this one is listed,
            // although Mate and TestMate in the base class do not read this list.
            supportedInterfacePlates.Add("Gen2InterfacePlate");

            // The pump is the only root pressure source, so the Devices walk and Simulate in the
            // base class both start from it.
            PressureSource pump = new PressureSource();
            pump.Name = "Pump";
            pump.Pressure = 60.0;
            ownedDevices.Add(pump);
            rootPressureSources.Add(pump);

            // The fixed regulator is kept in pump.FixedRegulators, apart from the variable
            // regulators, and later feeds only valves 48 to 51.
            FixedPressureRegulator fixedReg = new FixedPressureRegulator();
            fixedReg.Name = "Fixed";
            fixedReg.Pressure = 35;
            ownedDevices.Add(fixedReg);
            pump.FixedRegulators.Add(fixedReg);
            fixedReg.ParentDevice = pump;

            // P0 feeds valves 0 to 17, 20 to 37, 40 and 41.
            PressureRegulator p0Reg = new PressureRegulator();
            p0Reg.Name = "P0";
            ownedDevices.Add(p0Reg);
            pump.VariableRegulators.Add(p0Reg);
            p0Reg.ParentDevice = pump;

            // P1 feeds only valves 46 and 47; adding to the regulator list before ownedDevices
            // leaves ownedDevices in the same order as for P0.
            PressureRegulator p1Reg = new PressureRegulator();
            p1Reg.Name = "P1";
            pump.VariableRegulators.Add(p1Reg);
            ownedDevices.Add(p1Reg);
            p1Reg.ParentDevice = pump;

            // P2 feeds valves 42 to 45.
            PressureRegulator p2Reg = new PressureRegulator();
            p2Reg.Name = "P2";
            pump.VariableRegulators.Add(p2Reg);
            ownedDevices.Add(p2Reg);
            p2Reg.ParentDevice = pump;

            // P3 feeds valves 52 to 57, and the last four of these reach their outputs through
            // isolation valves.
            PressureRegulator p3Reg = new PressureRegulator();
            p3Reg.Name = "P3";
            pump.VariableRegulators.Add(p3Reg);
            ownedDevices.Add(p3Reg);
            p3Reg.ParentDevice = pump;

            // First valve row, at y 141.7, with slots 12.7 apart starting at x 14; for i = 8 the
            // valve sits at 14 + 8 × 12.7 = 115.6.
            for (int i = 0; i < 9; ++i)
            {
                ThreeWayValve pump0Valve = new ThreeWayValve();
                pump0Valve.Name = i.ToString();
                // In the first two loops Name and Index are equal; from the third loop on, Index
                // lags behind Name.
                pump0Valve.Index = i.ToString();
                pump0Valve.BoundingBox = new Rect(14 + i * 12.7, 141.7, 10, 18); 

                pump0Valve.ParentDevice = p0Reg;
                p0Reg.ChildDevices.Add(pump0Valve);
                ownedDevices.Add(pump0Valve);

                PneumaticOutput out0 = new PneumaticOutput();
                out0.Name = i.ToString();
                // Each 2-wide square is centred on 51.5 + 3i, which is why 1 is subtracted: i = 0
                // gives x 50.5 and i = 8 gives 74.5.
                out0.BoundingBox = new Rect(51.5 + i * 3 - 1, 181, 2, 2);
                out0.ParentDevice = pump0Valve;
                pump0Valve.ChildDevices.Add(out0);
                ownedDevices.Add(out0);
            }

            // Continues the same valve row, so the valve x still uses i: i = 9 lands at 128.3,
            // next after 115.6, and i = 17 lands at 229.9, giving 18 slots in the row.
            for (int i = 9; i < 18; ++i)
            {
                ThreeWayValve pump0Valve = new ThreeWayValve();
                pump0Valve.Name = i.ToString();
                pump0Valve.Index = i.ToString();
                pump0Valve.BoundingBox = new Rect(14 + i * 12.7, 141.7, 10, 18); 

                pump0Valve.ParentDevice = p0Reg;
                p0Reg.ChildDevices.Add(pump0Valve);
                ownedDevices.Add(pump0Valve);

                PneumaticOutput out0 = new PneumaticOutput();
                out0.Name = i.ToString();
                // These outputs form a second group with the offset restarted at i - 9: i = 9
                // gives 151.5 - 1 = 150.5 and i = 17 gives 174.5.
                out0.BoundingBox = new Rect(151.5 + (i - 9) * 3 - 1, 181, 2, 2);
                out0.ParentDevice = pump0Valve;
                pump0Valve.ChildDevices.Add(out0);
                ownedDevices.Add(out0);
            }

            // Second row, at y 97.7. Names are 20 to 28 but Index is i - 2 = 18 to 26, so Index
            // continues from the first row while Names 18 and 19 are never used; the valve slot
            // restarts at i - 20.
            for (int i = 20; i < 29; ++i)
            {
                ThreeWayValve pump0Valve = new ThreeWayValve();
                pump0Valve.Name = i.ToString();
                pump0Valve.BoundingBox = new Rect(14 + (i - 20) * 12.7, 97.7, 10, 18);  // on bottom
                pump0Valve.Index = (i - 2).ToString();

                pump0Valve.ParentDevice = p0Reg;
                p0Reg.ChildDevices.Add(pump0Valve);
                ownedDevices.Add(pump0Valve);

                PneumaticOutput out0 = new PneumaticOutput();
                out0.Name = i.ToString();
                // These outputs sit 3 units above the first row's outputs, at y 178, with the same
                // x spacing: i = 20 gives 50.5.
                out0.BoundingBox = new Rect(51.5 + (i - 20) * 3 - 1, 178, 2, 2);  // on bottom
                out0.ParentDevice = pump0Valve;
                pump0Valve.ChildDevices.Add(out0);
                ownedDevices.Add(out0);
            }

            // Second half of the second row: slot i - 20 = 9 puts valve 29 at 128.3, the same x as
            // valve 9, and Index runs from 27 to 35.
            for (int i = 29; i < 38; ++i)
            {
                ThreeWayValve pump0Valve = new ThreeWayValve();
                pump0Valve.Name = i.ToString();
                pump0Valve.BoundingBox = new Rect(14 + (i - 20) * 12.7, 97.7, 10, 18);  // on bottom
                pump0Valve.Index = (i - 2).ToString();

                pump0Valve.ParentDevice = p0Reg;
                p0Reg.ChildDevices.Add(pump0Valve);
                ownedDevices.Add(pump0Valve);

                PneumaticOutput out0 = new PneumaticOutput();
                out0.Name = i.ToString();
                // i = 29 gives 151.5 + 0 - 1 = 150.5, matching the x of the first row's second
                // output group.
                out0.BoundingBox = new Rect(151.5 + (i - 29) * 3 - 1, 178, 2, 2);    // on bottom
                out0.ParentDevice = pump0Valve;
                pump0Valve.ChildDevices.Add(out0);
                ownedDevices.Add(out0);
            }

            // The third row, at y 53.7, is built valve by valve or in small loops. In this row
            // every valve x equals 14 + (Name - 40) × 12.7 and every Index equals Name - 4, so
            // valve 40 sits at x 14 with Index 36, continuing from 35; Names 38 and 39 are never
            // used.
            ThreeWayValve accu1Valve = new ThreeWayValve();
            accu1Valve.Name = 40.ToString();
            accu1Valve.Index = 36.ToString();
            accu1Valve.BoundingBox = new Rect(14, 53.7, 10, 18);   // on bottom

            accu1Valve.ParentDevice = p0Reg;
            p0Reg.ChildDevices.Add(accu1Valve);
            ownedDevices.Add(accu1Valve);

            PneumaticOutput accu1 = new PneumaticOutput();
            accu1.Name = 40.ToString();
            // Third-row outputs sit at y 175, and their x values are set one by one rather than by
            // a formula.
            accu1.BoundingBox = new Rect(50.5, 175, 2, 2);  // on bottom
            accu1.ParentDevice = accu1Valve;
            accu1Valve.ChildDevices.Add(accu1);
            ownedDevices.Add(accu1);

            ThreeWayValve accu2Valve = new ThreeWayValve();
            accu2Valve.Name = 41.ToString();
            accu2Valve.Index = 37.ToString();
            accu2Valve.BoundingBox = new Rect(26.7, 53.7, 10, 18); // on bottom  

            accu2Valve.ParentDevice = p0Reg;
            p0Reg.ChildDevices.Add(accu2Valve);
            ownedDevices.Add(accu2Valve);

            PneumaticOutput accu2 = new PneumaticOutput();
            accu2.Name = 41.ToString();
            accu2.BoundingBox = new Rect(74.5, 175, 2, 2);    // on bottom
            accu2.ParentDevice = accu2Valve;
            accu2Valve.ChildDevices.Add(accu2);
            ownedDevices.Add(accu2);

            // Valves 46 and 47 hang off P1 rather than P0 and fill slots 6 and 7 of the row: 14 +
            // 6 × 12.7 = 90.2.
            ThreeWayValve rxWipeValve = new ThreeWayValve();
            rxWipeValve.Name = 46.ToString();
            rxWipeValve.Index = 42.ToString();
            rxWipeValve.BoundingBox = new Rect(90.2, 53.7, 10, 18);  // on bottom

            rxWipeValve.ParentDevice = p1Reg;
            p1Reg.ChildDevices.Add(rxWipeValve);
            ownedDevices.Add(rxWipeValve);

            PneumaticOutput rxWipe = new PneumaticOutput();
            rxWipe.Name = 46.ToString();
            rxWipe.BoundingBox = new Rect(65.5, 175, 2, 2);    // on bottom
            rxWipe.ParentDevice = rxWipeValve;
            rxWipeValve.ChildDevices.Add(rxWipe);
            ownedDevices.Add(rxWipe);

            ThreeWayValve rxFlushValve = new ThreeWayValve();
            rxFlushValve.Name = 47.ToString();
            rxFlushValve.Index = 43.ToString();
            rxFlushValve.BoundingBox = new Rect(102.9, 53.7, 10, 18);   // on bottom 

            rxFlushValve.ParentDevice = p1Reg;
            p1Reg.ChildDevices.Add(rxFlushValve);
            ownedDevices.Add(rxFlushValve);

            PneumaticOutput rxFlush = new PneumaticOutput();
            rxFlush.Name = 47.ToString();
            rxFlush.BoundingBox = new Rect(159.5, 175, 2, 2);  // on bottom
            rxFlush.ParentDevice = rxFlushValve;
            rxFlushValve.ChildDevices.Add(rxFlush);
            ownedDevices.Add(rxFlush);

            // Valves 42 to 45 fill slots 2 to 5 and hang off P2; i - 4 gives them Index 38 to 41.
            for (int i = 42; i <= 45; ++i)
            {
                ThreeWayValve valve = new ThreeWayValve();
                valve.Name = i.ToString();
                valve.Index = (i - 4).ToString();
                valve.BoundingBox = new Rect(14 + (i - 40) * 12.7, 53.7, 10, 18); // on bottom

                valve.ParentDevice = p2Reg;
                p2Reg.ChildDevices.Add(valve);
                ownedDevices.Add(valve);

                PneumaticOutput output = new PneumaticOutput();
                output.Name = i.ToString();
                // Splits the four outputs between two x groups but keeps the offset (i - 42) × 3
                // in both: i = 42 gives 56.5, i = 43 gives 59.5, i = 44 gives 160.5 + 6 - 1 =
                // 165.5 and i = 45 gives 168.5.
                output.BoundingBox = new Rect((i >= 44 ? 160.5 : 57.5) + (i - 42) * 3 - 1, 175, 2, 2); // on bottom
                output.ParentDevice = valve;
                valve.ChildDevices.Add(output);
                ownedDevices.Add(output);
            }

            // Valves 52 and 53 take Index 48 and 49 and slots 12 and 13 (x 166.4 and 179.1), and
            // hang off P3.
            for (int i = 52; i < 54; ++i)
            {
                ThreeWayValve valve = new ThreeWayValve();
                valve.Name = i.ToString();
                valve.Index = (i - 4).ToString();
                valve.BoundingBox = new Rect(14 + (i - 40) * 12.7, 53.7, 10, 18); // on bottom

                valve.ParentDevice = p3Reg;
                p3Reg.ChildDevices.Add(valve);
                ownedDevices.Add(valve);

                PneumaticOutput output = new PneumaticOutput();
                output.Name = i.ToString();
                // There is no per-i offset here: i = 52 gets 63.5 - 1 = 62.5 and i = 53 gets 163.5
                // - 1 = 162.5.
                output.BoundingBox = new Rect((i >= 53 ? 163.5 : 63.5) - 1, 175, 2, 2);  // on bottom
                output.ParentDevice = valve;
                valve.ChildDevices.Add(output);
                ownedDevices.Add(output);
            }

            // Valves 54 to 57 each form the chain P3, three-way valve, isolation valve, output,
            // instead of connecting the output straight to the three-way valve.
            ThreeWayValve valve54 = new ThreeWayValve();
            valve54.Name = 54.ToString();
            valve54.Index = 50.ToString();
            valve54.BoundingBox = new Rect(191.8, 53.7, 10, 18);  // on bottom

            valve54.ParentDevice = p3Reg;
            p3Reg.ChildDevices.Add(valve54);
            ownedDevices.Add(valve54);

            // Isolation valves are named ISO0 to ISO3, and their Index equals the Name of their
            // three-way valve (54), not its Index (50). Each is drawn at y 9.7 with the same x as
            // its three-way valve.
            IsolationValve valve54Iso = new IsolationValve();
            valve54Iso.Name = "ISO0";
            valve54Iso.Index = "54";
            valve54Iso.BoundingBox = new Rect(191.8, 9.7, 10, 18);  // on bottom

            valve54Iso.ParentDevice = valve54;
            valve54.ChildDevices.Add(valve54Iso);
            ownedDevices.Add(valve54Iso);

            PneumaticOutput output54 = new PneumaticOutput();
            output54.Name = "54";
            output54.BoundingBox = new Rect(53.5, 175, 2, 2);   // on bottom
            // The output's parent is the isolation valve, so valve54's ChildDevices holds only
            // ISO0.
            output54.ParentDevice = valve54Iso;
            valve54Iso.ChildDevices.Add(output54);
            ownedDevices.Add(output54);

            ThreeWayValve valve55 = new ThreeWayValve();
            valve55.Name = 55.ToString();
            valve55.Index = 51.ToString();
            valve55.BoundingBox = new Rect(204.5, 53.7, 10, 18);   // on bottom

            valve55.ParentDevice = p3Reg;
            p3Reg.ChildDevices.Add(valve55);
            ownedDevices.Add(valve55);

            IsolationValve valve55Iso = new IsolationValve();
            valve55Iso.Name = "ISO1";
            valve55Iso.Index = "55";
            valve55Iso.BoundingBox = new Rect(204.5, 9.7, 10, 18);    // on bottom

            valve55Iso.ParentDevice = valve55;
            valve55.ChildDevices.Add(valve55Iso);
            ownedDevices.Add(valve55Iso);

            PneumaticOutput output55 = new PneumaticOutput();
            output55.Name = 55.ToString();
            output55.BoundingBox = new Rect(71.5, 175, 2, 2);   // on bottom
            output55.ParentDevice = valve55Iso;
            valve55Iso.ChildDevices.Add(output55);
            ownedDevices.Add(output55);

            ThreeWayValve valve56 = new ThreeWayValve();
            valve56.Name = 56.ToString();
            valve56.Index = 52.ToString();
            valve56.BoundingBox = new Rect(217.2, 53.7, 10, 18);   // on bottom

            valve56.ParentDevice = p3Reg;
            p3Reg.ChildDevices.Add(valve56);
            ownedDevices.Add(valve56);

            IsolationValve valve56Iso = new IsolationValve();
            valve56Iso.Name = "ISO2";
            valve56Iso.Index = "56";
            valve56Iso.BoundingBox = new Rect(217.2, 9.7, 10, 18);   // on bottom

            valve56Iso.ParentDevice = valve56;
            valve56.ChildDevices.Add(valve56Iso);
            ownedDevices.Add(valve56Iso);

            PneumaticOutput output56 = new PneumaticOutput();
            output56.Name = 56.ToString();
            output56.BoundingBox = new Rect(153.5, 175, 2, 2);   // on bottom
            output56.ParentDevice = valve56Iso;
            valve56Iso.ChildDevices.Add(output56);
            ownedDevices.Add(output56);

            ThreeWayValve valve57 = new ThreeWayValve();
            valve57.Name = 57.ToString();
            valve57.Index = 53.ToString();
            valve57.BoundingBox = new Rect(229.9, 53.7, 10, 18);   // on bottom 

            valve57.ParentDevice = p3Reg;
            p3Reg.ChildDevices.Add(valve57);
            ownedDevices.Add(valve57);

            IsolationValve valve57Iso = new IsolationValve();
            valve57Iso.Name = "ISO3";
            valve57Iso.Index = "57";
            valve57Iso.BoundingBox = new Rect(229.9, 9.7, 10, 18);    // on bottom

            valve57Iso.ParentDevice = valve57;
            valve57.ChildDevices.Add(valve57Iso);
            ownedDevices.Add(valve57Iso);

            PneumaticOutput output57 = new PneumaticOutput();
            output57.Name = 57.ToString();
            output57.BoundingBox = new Rect(171.5, 175, 2, 2);   // on bottom  
            output57.ParentDevice = valve57Iso;
            valve57Iso.ChildDevices.Add(output57);
            ownedDevices.Add(output57);

            // Valves 48 to 51 are the only ones fed by the fixed regulator at 35. They are built
            // in the order 50, 51, 48, 49, and that order carries into fixedReg.ChildDevices,
            // ownedDevices and the base class lists built from them.
            ThreeWayValve valveBand1 = new ThreeWayValve();
            valveBand1.Name = 50.ToString();
            valveBand1.Index = 46.ToString();
            valveBand1.BoundingBox = new Rect(141, 53.7, 10, 18);   // on bottom

            valveBand1.ParentDevice = fixedReg;
            fixedReg.ChildDevices.Add(valveBand1);
            ownedDevices.Add(valveBand1);

            PneumaticOutput outputBand1 = new PneumaticOutput();
            outputBand1.Name = 50.ToString();
            outputBand1.BoundingBox = new Rect(150.5, 175, 2, 2);     // on bottom
            outputBand1.ParentDevice = valveBand1;
            valveBand1.ChildDevices.Add(outputBand1);
            ownedDevices.Add(outputBand1);

            ThreeWayValve valveBand2 = new ThreeWayValve();
            valveBand2.Name = 51.ToString();
            valveBand2.Index = 47.ToString();
            valveBand2.BoundingBox = new Rect(153.7, 53.7, 10, 18);   // on bottom

            valveBand2.ParentDevice = fixedReg;
            fixedReg.ChildDevices.Add(valveBand2);
            ownedDevices.Add(valveBand2);

            PneumaticOutput outputBand2 = new PneumaticOutput();
            outputBand2.Name = 51.ToString();
            outputBand2.BoundingBox = new Rect(174.5, 175, 2, 2);  // on bottom 
            outputBand2.ParentDevice = valveBand2;
            valveBand2.ChildDevices.Add(outputBand2);
            ownedDevices.Add(outputBand2);

            ThreeWayValve valveBand3 = new ThreeWayValve();
            valveBand3.Name = 48.ToString();
            valveBand3.Index = 44.ToString();
            valveBand3.BoundingBox = new Rect(115.60, 53.7, 10, 18);   // on bottom

            valveBand3.ParentDevice = fixedReg;
            fixedReg.ChildDevices.Add(valveBand3);
            ownedDevices.Add(valveBand3);

            PneumaticOutput outputBand3 = new PneumaticOutput();
            outputBand3.Name = 48.ToString();
            // Outputs 48 and 49 sit on the y 178 line with the second-row outputs, while 50 and 51
            // sit at y 175.
            outputBand3.BoundingBox = new Rect(47.5, 178, 2, 2);  // on bottom
            outputBand3.ParentDevice = valveBand3;
            valveBand3.ChildDevices.Add(outputBand3);
            ownedDevices.Add(outputBand3);

            ThreeWayValve valveBand4 = new ThreeWayValve();
            valveBand4.Name = 49.ToString();
            valveBand4.Index = 45.ToString();
            valveBand4.BoundingBox = new Rect(128.30, 53.7, 10, 18);    // on bottom 

            valveBand4.ParentDevice = fixedReg;
            fixedReg.ChildDevices.Add(valveBand4);
            ownedDevices.Add(valveBand4);

            PneumaticOutput outputBand4 = new PneumaticOutput();
            outputBand4.Name = 49.ToString();
            outputBand4.BoundingBox = new Rect(177.5, 178, 2, 2);   // on bottom 
            outputBand4.ParentDevice = valveBand4;
            valveBand4.ChildDevices.Add(outputBand4);
            ownedDevices.Add(outputBand4);
        }
    }
}
