/*
 * Builds the MX chip layout in its constructor. It creates 96 port inlets, split into P2 and P1
 * halves, plus ACCU1 and ACCU2. Each inlet is placed in one of four valve groups by key range, and
 * in pressure group P3 or P0 through headers2pressureGroup. Groups are created lazily and appended
 * to the inherited groups list, with ACCU2 and ACCU1 accumulator groups added last.
 */
using System;
using System.Collections.Generic;
namespace Gen2Instrument
{
    public class MXChip : Chip
    {
        public MXChip()
        {
            name = "MXChip";
            displayName = "MX Chip";
            carrierName = "MXCarrier";

            // convenient dictionaries for mapping inlet indexes to group
            Dictionary<int, string> inlet2group = new Dictionary<int, string>();

            // port number sequence :
            // 1..48 (47..0) <--> P2.xx;  49..96 (47..0) <--> P1.xx
            // accumulators
            for (int i = 0; i < 96; i++)
            {
                // Keys 0–47 give P2.1–P2.48 and keys 48–95 give P1.1–P1.48; key 60 gives P1.13.
                if (i < 48)
                    inlet2group.Add(i, "P2." + (i + 1));
                else
                    inlet2group.Add(i, "P1." + (i - 48 + 1));
            }
            // ACCU1 and ACCU2 take keys 96 and 97, so key - 94 below maps them to valve groups 2
            // and 3.
            inlet2group.Add(96, "ACCU1");
            inlet2group.Add(97, "ACCU2");
            
            // mapping between group names and the group "space", total 4:
            // HEADER1 grp 96 ; HEADER2 grp 97
            // 48 chambers for P1 and P2
            Dictionary<int, string> headerNames = new Dictionary<int, string>();
            headerNames.Add(0, "PORT2");
            headerNames.Add(1, "PORT1");
            headerNames.Add(2, "ACCU1");
            headerNames.Add(3, "ACCU2");
        
            // mapping between group ? and the PRESSURE group, total 4:
            // there are 2 pressure groups P0 and P3
            Dictionary<int, int> headers2pressureGroup = new Dictionary<int, int>();
            // Both port halves use pressure number 3 and both accumulators use 0, so the groups
            // created are P3 and P0.
            headers2pressureGroup.Add(0, 3);
            headers2pressureGroup.Add(1, 3);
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
                // A key above 97 would produce an index that headerNames lacks and throw
                // KeyNotFoundException.
                if (p.Key < 48)
                    groupIndex = 0;
                else if (p.Key < 96)
                    groupIndex = 1;
                else
                    groupIndex = p.Key - 94;             // maps accumulators to headers

                ChipInletValveGroup thisValveGroup;
                // A group is created and added to groups only when its first inlet arrives.
                if (indexedValveGroups.ContainsKey(groupIndex))
                    thisValveGroup = indexedValveGroups[groupIndex];
                else
                {
                    thisValveGroup = new ChipInletValveGroup() { Name = headerNames[groupIndex] };
                    indexedValveGroups.Add(groupIndex, thisValveGroup);
                    groups.Add(thisValveGroup);
                }

                ChipInletPressureGroup thisPressureGroup;
                // Keyed by pressure number, so PORT2 and PORT1 end up sharing the single P3 group.
                if (indexedPressureGroups.ContainsKey(headers2pressureGroup[groupIndex]))
                    thisPressureGroup = indexedPressureGroups[headers2pressureGroup[groupIndex]];
                else
                {
                    thisPressureGroup = new ChipInletPressureGroup() { Name = "P" + headers2pressureGroup[groupIndex] };
                    indexedPressureGroups.Add(headers2pressureGroup[groupIndex], thisPressureGroup);
                    groups.Add(thisPressureGroup);
                }
                
                thisValveGroup.Inlets.Add(thisInlet);
                thisPressureGroup.Inlets.Add(thisInlet);
            }
            //add pseudo groups ACCU1 and ACCU2 to enable accumulator pressure control
            // even if this is a dummy group to be completely transparent for valve settings
            
            ChipInletAccumulatorGroup pressureAccumulator2 = new ChipInletAccumulatorGroup() { Name = "ACCU2" };
            // The accumulator inlet is also still in its valve group and in P0, giving it three
            // memberships; ACCU2 is added before ACCU1.
            pressureAccumulator2.Inlets.Add(inlets.Find(c => c.Name == "ACCU2"));
            groups.Add(pressureAccumulator2);

            ChipInletAccumulatorGroup pressureAccumulator1 = new ChipInletAccumulatorGroup() { Name = "ACCU1" };
            pressureAccumulator1.Inlets.Add(inlets.Find(c => c.Name == "ACCU1"));
            groups.Add(pressureAccumulator1);
        }
    }
}
