/*
 * Builds the RX chip layout in its constructor. It creates 192 P1 ports numbered in interleaved
 * blocks of six, 32 P2 ports, and ten named inlets for accumulators, concentrates, wash, hydration
 * and waste. Each inlet joins one of 14 valve groups by key range, and one of three pressure
 * groups (P0, P2 or P3) through headers2pressureGroup. Groups are created on first use and
 * appended to the inherited groups list, and ACCU2 and ACCU1 accumulator groups are appended at
 * the end.
 */
using System;
using System.Collections.Generic;
namespace Gen2Instrument
{
    public class RXChip : Chip
    {
        public RXChip()
        {
            name = "RXChip";
            displayName = "RX Chip";
            carrierName = "RXCarrier";

            // convenient dictionaries for mapping inlet indexes to group
            Dictionary<int, string> inlet2group = new Dictionary<int, string>();

            // port number sequence :
            // 0..191 <--> P1.xx, interleaved in blocks of 6;  192..223 <--> P2.xx
            // accumulators / concentrates / wash / hydration / waste
            int i1;
            for (int i = 0; i < 224; i++)
            {
                if (i < 192)
                {
                    if (i < 96)
                    {
                        // Integer division counts completed blocks of six, and each one adds six
                        // to the number. So keys 0–5 give P1.1–6, keys 6–11 give P1.13–18, and key
                        // 95 gives 96 + 90 = P1.186.
                        i1 = (i + 1) + (i / 6 * 6);
                        inlet2group.Add(i, "P1." + i1);
                    }
                    else
                    {
                        // The second half starts six higher: key 96 gives P1.7, key 102 gives
                        // (6+7)+6 = P1.19, and key 191 gives P1.192. Together the two halves cover
                        // P1.1–P1.192 once each.
                        i1 = (i - 96 + 7) + ((i - 96) / 6 * 6);
                        inlet2group.Add(i,"P1." + i1);
                    }
                }
                else
                    inlet2group.Add(i, "P2." + (i - 192 + 1));
            }
            // The named inlets follow the ports at keys 224–233, which the key - 220 formula below
            // depends on.
            inlet2group.Add(224, "ACCU1");
            inlet2group.Add(225, "ACCU2");
            inlet2group.Add(226, "CON1");
            inlet2group.Add(227, "CON2");
            inlet2group.Add(228, "CON3");
            inlet2group.Add(229, "CON4");
            inlet2group.Add(230, "WASH1");
            inlet2group.Add(231, "WASH2");
            inlet2group.Add(232, "HYDRATION");
            inlet2group.Add(233, "WASTE");

            // mapping between group names and the group "space", total 14:
            // 4 grp for ports + 2 grp for accumulators + 4 grp for concentrates + 2 grp for wash + 1 grp for hydration + 1 grp for waste
            // 192 chambers for P1 and 32 for P2
            Dictionary<int, string> headerNames = new Dictionary<int, string>();
            headerNames.Add(0, "PORT1-L");
            headerNames.Add(1, "PORT1-R");
            headerNames.Add(2, "PORT2-L");
            headerNames.Add(3, "PORT2-R");
            headerNames.Add(4, "ACCU1");
            headerNames.Add(5, "ACCU2");
            headerNames.Add(6, "CON1");
            headerNames.Add(7, "CON2");
            headerNames.Add(8, "CON3");
            headerNames.Add(9, "CON4");
            headerNames.Add(10, "WASH1");
            headerNames.Add(11, "WASH2");
            headerNames.Add(12, "HYDRATION");
            headerNames.Add(13, "WASTE");
            // mapping between group ? and the PRESSURE group, total 14:
            // there are 3 pressure groups P0, P2 and P3
            Dictionary<int, int> headers2pressureGroup = new Dictionary<int, int>();
            // Both P1 halves and HYDRATION share P3, both P2 halves and WASTE share P2, and the
            // accumulators, concentrates and wash share P0.
            headers2pressureGroup.Add(0, 3);
            headers2pressureGroup.Add(1, 3);
            headers2pressureGroup.Add(2, 2);
            headers2pressureGroup.Add(3, 2);
            headers2pressureGroup.Add(4, 0);
            headers2pressureGroup.Add(5, 0);
            headers2pressureGroup.Add(6, 0);
            headers2pressureGroup.Add(7, 0);
            headers2pressureGroup.Add(8, 0);
            headers2pressureGroup.Add(9, 0);
            headers2pressureGroup.Add(10, 0);
            headers2pressureGroup.Add(11, 0);
            headers2pressureGroup.Add(12, 3);
            headers2pressureGroup.Add(13, 2);
 
            Dictionary<int, ChipInlet> indexedInlets = new Dictionary<int, ChipInlet>();
            Dictionary<int, ChipInletValveGroup> indexedValveGroups = new Dictionary<int, ChipInletValveGroup>();
            Dictionary<int, ChipInletPressureGroup> indexedPressureGroups = new Dictionary<int, ChipInletPressureGroup>();
            foreach (KeyValuePair<int, string> p in inlet2group)
            {
                var thisInlet = new ChipInlet() { Name = inlet2group[p.Key], Index = p.Key.ToString() };
                inlets.Add(thisInlet);
                indexedInlets.Add(p.Key, thisInlet);

                int groupIndex = 0;
                // Keys 0–95 go to PORT1-L (the odd blocks above) and 96–191 to PORT1-R. Keys
                // 192–207 (P2.1–16) go to PORT2-L and 208–223 (P2.17–32) to PORT2-R. Named keys
                // map by key - 220, so 224 (ACCU1) gives 4 and 233 (WASTE) gives 13.
                if (p.Key < 96)
                    groupIndex = 0;
                else if (p.Key < 192)
                    groupIndex = 1;
                else if (p.Key < 208)
                    groupIndex = 2;
                else if (p.Key < 224)
                    groupIndex = 3;
                else
                    groupIndex = p.Key - 220;

                ChipInletValveGroup thisValveGroup;
                // A valve group is created on its first inlet and added to groups only then.
                if (indexedValveGroups.ContainsKey(groupIndex))
                    thisValveGroup = indexedValveGroups[groupIndex];
                else
                {
                    thisValveGroup = new ChipInletValveGroup() { Name = headerNames[groupIndex] };
                    indexedValveGroups.Add(groupIndex, thisValveGroup);
                    groups.Add(thisValveGroup);
                }

                ChipInletPressureGroup thisPressureGroup;
                // Keyed by pressure number, so for example PORT1-L, PORT1-R and HYDRATION all
                // share one P3 group.
                if (indexedPressureGroups.ContainsKey(headers2pressureGroup[groupIndex]))
                    thisPressureGroup = indexedPressureGroups[headers2pressureGroup[groupIndex]];
                else
                {
                    thisPressureGroup = new ChipInletPressureGroup() { Name = "P" + headers2pressureGroup[groupIndex] };
                    indexedPressureGroups.Add(headers2pressureGroup[groupIndex], thisPressureGroup);
                    groups.Add(thisPressureGroup);
                }
                
                thisValveGroup.Inlets.Add(thisInlet);
                // Each inlet ends up in exactly one valve group and one pressure group.
                thisPressureGroup.Inlets.Add(thisInlet);
            }

            //add pseudo groups ACCU1 and ACCU2 to enable accumulator pressure control
            // even if this is a dummy group to be completely transparent for valve settings

            ChipInletAccumulatorGroup pressureAccumulator2 = new ChipInletAccumulatorGroup() { Name = "ACCU2" };
            // The accumulator inlet keeps its valve and P0 memberships and joins this group too;
            // ACCU2 is appended before ACCU1.
            pressureAccumulator2.Inlets.Add(inlets.Find(c => c.Name == "ACCU2"));
            groups.Add(pressureAccumulator2);

            ChipInletAccumulatorGroup pressureAccumulator1 = new ChipInletAccumulatorGroup() { Name = "ACCU1" };
            pressureAccumulator1.Inlets.Add(inlets.Find(c => c.Name == "ACCU1"));
            groups.Add(pressureAccumulator1);

        }
    }
}
