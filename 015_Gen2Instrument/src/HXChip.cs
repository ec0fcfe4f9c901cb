/*
 * Builds the HX chip layout in its constructor. It creates 192 port inlets, split into P2 and P1
 * halves, plus ACCU1 and ACCU2. Each inlet goes into one of four valve groups by key range, and
 * into pressure group P1 or P0 via headers2pressureGroup. Groups are created on first use and
 * appended to the inherited groups list, followed by ACCU2 and ACCU1 accumulator groups.
 */
using System;
using System.Collections.Generic;
namespace Gen2Instrument
{
    public class HXChip : Chip
    {
        public HXChip()
        {
            name = "HXChip";
            displayName = "HX Chip";
            carrierName = "HXCarrier";

            // convenient dictionaries for mapping inlet indexes to group
            Dictionary<int, string> inlet2group = new Dictionary<int, string>();

            // port number sequence :
            // 1..96 (95..0) <--> P2.xx;  97..192 (95..0) <--> P1.xx
            // accumulators
            for (int i = 0; i < 192; i++)
            {
                // Keys 0–95 become P2.1–P2.96 and keys 96–191 become P1.1–P1.96; key 100 gives
                // P1.5.
                if (i < 96)
                    inlet2group.Add(i, "P2." + (i + 1));
                else
                    inlet2group.Add(i, "P1." + (i - 96 + 1));
            }
            // The accumulators sit at keys 192 and 193, so key - 190 below gives valve groups 2
            // and 3.
            inlet2group.Add(192, "ACCU1");
            inlet2group.Add(193, "ACCU2");

            // mapping between group names and the group "space", total 4:
            // HEADER1 grp 192 ; HEADER2 grp 193
            // 96 chambers for P1 and P2
            Dictionary<int, string> headerNames = new Dictionary<int, string>();
            headerNames.Add(0, "PORT2");
            headerNames.Add(1, "PORT1");
            headerNames.Add(2, "ACCU1");
            headerNames.Add(3, "ACCU2");

            // mapping between group ? and the PRESSURE group, total 4:
            // there are 2 pressure groups P0 and P1
            Dictionary<int, int> headers2pressureGroup = new Dictionary<int, int>();
            // Port halves use pressure number 1 and accumulators use 0, so only groups P1 and P0
            // are created.
            headers2pressureGroup.Add(0, 1);
            headers2pressureGroup.Add(1, 1);
            headers2pressureGroup.Add(2, 0);
            headers2pressureGroup.Add(3, 0);
         
            Dictionary<int, ChipInlet> indexedInlets = new Dictionary<int, ChipInlet>();
            Dictionary<int, ChipInletValveGroup> indexedValveGroups = new Dictionary<int, ChipInletValveGroup>();
            Dictionary<int, ChipInletPressureGroup> indexedPressureGroups = new Dictionary<int, ChipInletPressureGroup>();
            foreach (KeyValuePair<int, string> p in inlet2group)
            {
                var thisInlet = new ChipInlet() { Name = inlet2group[p.Key], Index = p.Key.ToString() };
                inlets.Add(thisInlet);
                indexedInlets.Add(p.Key, thisInlet);

                int groupIndex = 0;
                // 192 maps to 2 (ACCU1) and 193 to 3 (ACCU2). A key added above 193 also needs
                // entries in headerNames and headers2pressureGroup, or the lookups below throw
                // KeyNotFoundException.
                if (p.Key < 96)
                    groupIndex = 0;
                else if (p.Key < 192)
                    groupIndex = 1;
                else
                    groupIndex = p.Key - 190;             // maps accumulators to headers

                ChipInletValveGroup thisValveGroup;
                // Each valve group is made on its first inlet and added to groups only then.
                if (indexedValveGroups.ContainsKey(groupIndex))
                    thisValveGroup = indexedValveGroups[groupIndex];
                else
                {
                    thisValveGroup = new ChipInletValveGroup() { Name = headerNames[groupIndex] };
                    indexedValveGroups.Add(groupIndex, thisValveGroup);
                    groups.Add(thisValveGroup);
                }

                ChipInletPressureGroup thisPressureGroup;
                // Looked up by pressure number, so PORT2 and PORT1 share one P1 group and ACCU1
                // and ACCU2 share P0.
                if (indexedPressureGroups.ContainsKey(headers2pressureGroup[groupIndex]))
                    thisPressureGroup = indexedPressureGroups[headers2pressureGroup[groupIndex]];
                else
                {
                    thisPressureGroup = new ChipInletPressureGroup() { Name = "P" + headers2pressureGroup[groupIndex] };
                    indexedPressureGroups.Add(headers2pressureGroup[groupIndex], thisPressureGroup);
                    groups.Add(thisPressureGroup);
                }
                
                // Each inlet joins exactly one valve group and one pressure group.
                thisValveGroup.Inlets.Add(thisInlet);
                thisPressureGroup.Inlets.Add(thisInlet);
            }

            //add pseudo groups ACCU1 and ACCU2 to enable accumulator pressure control
            // even if this is a dummy group to be completely transparent for valve settings
            
            ChipInletAccumulatorGroup pressureAccumulator2 = new ChipInletAccumulatorGroup() { Name = "ACCU2" };
            // The accumulator inlet stays in its own valve group and in P0 and is added here too,
            // so it sits in three groups; ACCU2 is appended first.
            pressureAccumulator2.Inlets.Add(inlets.Find(c => c.Name == "ACCU2"));
            groups.Add(pressureAccumulator2);

            ChipInletAccumulatorGroup pressureAccumulator1 = new ChipInletAccumulatorGroup() { Name = "ACCU1" };
            pressureAccumulator1.Inlets.Add(inlets.Find(c => c.Name == "ACCU1"));
            groups.Add(pressureAccumulator1);
        }
    }
}
