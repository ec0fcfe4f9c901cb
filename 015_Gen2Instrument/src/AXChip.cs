/*
 * Builds the AX chip's inlet and group layout in its constructor. It creates 96 numbered port
 * inlets plus ACCU1, ACCU2, PUMP1, PUMP2, HV and HR, in key order. Each inlet goes into one valve
 * group, chosen by key range, and into one pressure group, looked up from that valve group. Groups
 * are created on first use and appended to the groups list inherited from Chip, and two
 * accumulator groups are appended at the very end. The layout is complete as soon as construction
 * finishes.
 */
using System;
using System.Collections.Generic;
namespace Gen2Instrument
{
	public class AXChip : Chip
	{
		public AXChip()
		{
            name = "AXChip";
            displayName = "AX Chip";
            carrierName = "AXCarrier";

            // convenient dictionaries for mapping inlet indexes to group
            Dictionary<int, string> inlet2group = new Dictionary<int, string>();

            // port number sequence :
            // 1..48 (47..0) <--> P2.xx;  49..96 (47..0) <--> P1.xx
            // accumulators / pumps / hydration / harvest
            for (int i = 0; i < 96; i++)
            {
                // Keys 0–47 become P2.1–P2.48 and keys 48–95 become P1.1–P1.48; for example, key
                // 50 gives "P1." + (50-48+1) = P1.3.
                if (i<48)
                    inlet2group.Add(i, "P2." + (i+1));
                else
                    inlet2group.Add(i, "P1." + (i-48+1));
            }
            // The named inlets take keys 96–101, straight after the ports; the valve-group formula
            // below relies on these exact keys.
            inlet2group.Add(96, "ACCU1");
            inlet2group.Add(97, "ACCU2");
            inlet2group.Add(98, "PUMP1");
            inlet2group.Add(99, "PUMP2");
            inlet2group.Add(100, "HV");
            inlet2group.Add(101, "HR");
            // mapping between group names and the group "space", total 8:
            // HEADER1 grp 96 ; HEADER2 grp 97
            // PUMP1 grp 98; PUMP2 grp 99
            // 48 chambers for P1 and P2
            Dictionary<int, string> headerNames = new Dictionary<int, string>();
            // Valve-group index to name: 0 and 1 are the two port halves, and 2–7 line up with
            // keys 96–101.
            headerNames.Add(0, "PORT2");
            headerNames.Add(1, "PORT1");
            headerNames.Add(2, "ACCU1");
            headerNames.Add(3, "ACCU2");
            headerNames.Add(4, "PUMP1");
            headerNames.Add(5, "PUMP2");
            headerNames.Add(6, "HV");
            headerNames.Add(7, "HR");
            
            // mapping between group ? and the PRESSURE group, total 8:
            // there are 2 pressure groups P0 and P3
            Dictionary<int, int> headers2pressureGroup = new Dictionary<int, int>();
            // Valve-group index to pressure number: both port halves and HR share 3, while the
            // accumulators, pumps and HV share 0.
            headers2pressureGroup.Add(0, 3);
            headers2pressureGroup.Add(1, 3);
            headers2pressureGroup.Add(2, 0);
            headers2pressureGroup.Add(3, 0);
            headers2pressureGroup.Add(4, 0);
            headers2pressureGroup.Add(5, 0);
            headers2pressureGroup.Add(6, 0);
            headers2pressureGroup.Add(7, 3);


            Dictionary<int, ChipInlet> indexedInlets = new Dictionary<int, ChipInlet>();
            Dictionary<int, ChipInletValveGroup> indexedValveGroups = new Dictionary<int, ChipInletValveGroup>();
            Dictionary<int, ChipInletPressureGroup> indexedPressureGroups = new Dictionary<int, ChipInletPressureGroup>();
            foreach (KeyValuePair<int, string> p in inlet2group)
            {
                var thisInlet = new ChipInlet() { Name = inlet2group[p.Key], Index = p.Key.ToString() };
                inlets.Add(thisInlet);
                indexedInlets.Add(p.Key, thisInlet);

                // Ports go to group 0 or 1 by half, and every other key maps by key - 94, so 96
                // (ACCU1) gives 2 and 101 (HR) gives 7. A key above 101 would give an index
                // missing from headerNames and throw KeyNotFoundException.
                int groupIndex = 0;
                if (p.Key < 48)
                    groupIndex = 0;
                else if (p.Key < 96)
                    groupIndex = 1;
                else
                    groupIndex = p.Key - 94;

                ChipInletValveGroup thisValveGroup;
                // A valve group is created once, on its first inlet, and is added to groups only
                // at that moment.
                if (indexedValveGroups.ContainsKey(groupIndex))
                    thisValveGroup = indexedValveGroups[groupIndex];
                else
                {
                    thisValveGroup = new ChipInletValveGroup() { Name = headerNames[groupIndex] };
                    indexedValveGroups.Add(groupIndex, thisValveGroup);
                    groups.Add(thisValveGroup);
                }

                ChipInletPressureGroup thisPressureGroup;
                // Pressure groups are keyed by pressure number, not by valve group, so several
                // valve groups feed one pressure group; PORT2, PORT1 and HR all land in P3.
                if (indexedPressureGroups.ContainsKey(headers2pressureGroup[groupIndex]))
                    thisPressureGroup = indexedPressureGroups[headers2pressureGroup[groupIndex]];
                else
                {
                    thisPressureGroup = new ChipInletPressureGroup() { Name = "P"+headers2pressureGroup[groupIndex] };
                    indexedPressureGroups.Add(headers2pressureGroup[groupIndex], thisPressureGroup);
                    groups.Add(thisPressureGroup);
                }

                // Every inlet ends up in exactly one valve group and one pressure group.
                thisValveGroup.Inlets.Add(thisInlet);
                thisPressureGroup.Inlets.Add(thisInlet);
            }
            //add pseudo groups ACCU1 and ACCU2 to enable accumulator pressure control
            // even if this is a dummy group to be completely transparent for valve settings

            ChipInletAccumulatorGroup pressureAccumulator2 = new ChipInletAccumulatorGroup() { Name = "ACCU2" };
            // The accumulator inlet, found by name, keeps its valve-group and P0 membership and
            // also joins this extra group, so it belongs to three groups. ACCU2 is appended before
            // ACCU1.
            pressureAccumulator2.Inlets.Add(inlets.Find(c => c.Name == "ACCU2"));
		    groups.Add(pressureAccumulator2);
            
            ChipInletAccumulatorGroup pressureAccumulator1 = new ChipInletAccumulatorGroup() { Name = "ACCU1" };
            pressureAccumulator1.Inlets.Add(inlets.Find(c => c.Name == "ACCU1"));
            groups.Add(pressureAccumulator1);
		}
	}
}
