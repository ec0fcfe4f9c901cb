/*
 * Turns the inherited Gen2Chip layout into the Stem Cell chip. It first gives selected inlet
 * indexes functional names, then calls DeleteUnaliasedInlets, RenameSingleInletGroups and a series
 * of valve-group renames, in that order. All of this runs in the constructor after the Gen2Chip
 * base constructor, and StemCellChipCarrier pairs the resulting chip with a Gen2Carrier.
 */
namespace Gen2Instrument
{
    public class StemCellChip : Gen2Chip
    {
        /// <summary>
        /// base() runs first, so the two names assigned here replace any the Gen2Chip constructor
        /// set.
        /// </summary>
        public StemCellChip()
            : base()
        {
            displayName = "Stem Cell v0.5";
            name = "StemCell0.5";

            // R-side mux valves 5, 3 and 1 are at indexes 12, 14 and 16; their partners 2, 4 and 6
            // are aliased further down at 182, 184 and 186.
            AliasInlet(12, "R.Mux.Valve.5");
            AliasInlet(14, "R.Mux.Valve.3");
            AliasInlet(16, "R.Mux.Valve.1");

            AliasInlet(19, "Air");
            AliasInlet(21, "AirSelectorValve");

            // The odd C mux valves are aliased here; the even ones, 2–10, appear at indexes
            // 162–169, not in numeric order.
            AliasInlet(22, "C.Mux.Valve.1");
            AliasInlet(23, "C.Mux.Valve.3");
            AliasInlet(24, "Cells");
            AliasInlet(28, "C.Mux.Valve.5");
            AliasInlet(29, "C.Mux.Valve.7");
            AliasInlet(30, "C.Mux.Valve.9");

            AliasInlet(31, "Medium.1");
            AliasInlet(32, "Containment");
            AliasInlet(33, "Medium.2");
            AliasInlet(34, "Medium2SelectorValve");
            AliasInlet(35, "CellInletSelectorValve");
            AliasInlet(36, "Medium1SelectorValve");

            AliasInlet(41, "FeedsideSerpentineSelector");
            AliasInlet(42, "DosesideSerpentineSelector");
            AliasInlet(43, "StagingBypass");
            AliasInlet(48, "DoseBypass");

            AliasInlet(50, "FeedBypass");

            // Many indexes share the alias CO.W, while CO.P.1 through CO.P.32 each appear once,
            // numbered in rising index order. Repeated names are passed to AliasInlet exactly as
            // written.
            AliasInlet(52, "CO.W");
            AliasInlet(59, "CO.W");
            AliasInlet(60, "CO.P.1");
            AliasInlet(63, "CO.P.2");
            AliasInlet(64, "CO.W");
            AliasInlet(65, "CO.W");
            AliasInlet(66, "CO.W");
            AliasInlet(67, "CO.P.3");
            AliasInlet(70, "CO.P.4");
            AliasInlet(71, "CO.W");
            AliasInlet(72, "CO.W");
            AliasInlet(73, "CO.W");
            AliasInlet(74, "CO.P.5");
            AliasInlet(76, "CO.P.6");
            AliasInlet(77, "CO.P.7");
            AliasInlet(78, "CO.W");
            AliasInlet(79, "CO.W");
            AliasInlet(80, "CO.W");
            AliasInlet(81, "CO.P.8");
            AliasInlet(83, "CO.P.9");
            AliasInlet(84, "CO.P.10");
            AliasInlet(85, "CO.W");
            AliasInlet(86, "CO.W");
            AliasInlet(87, "CO.W");
            AliasInlet(88, "CO.P.11");
            AliasInlet(90, "CO.P.12");
            AliasInlet(91, "CO.P.13");
            AliasInlet(92, "CO.W");
            AliasInlet(93, "CO.W");
            AliasInlet(94, "CO.W");
            AliasInlet(95, "CO.P.14");
            AliasInlet(97, "CO.P.15");
            AliasInlet(98, "CO.P.16");
            AliasInlet(100, "CO.P.17");
            AliasInlet(101, "CO.P.18");
            AliasInlet(103, "CO.P.19");
            AliasInlet(104, "CO.W");
            AliasInlet(105, "CO.W");
            AliasInlet(106, "CO.W");
            AliasInlet(107, "CO.P.20");
            AliasInlet(108, "CO.P.21");
            AliasInlet(110, "CO.P.22");
            AliasInlet(111, "CO.W");
            AliasInlet(112, "CO.W");
            AliasInlet(113, "CO.W");
            AliasInlet(114, "CO.P.23");
            AliasInlet(115, "CO.P.24");
            AliasInlet(117, "CO.P.25");
            AliasInlet(118, "CO.W");
            AliasInlet(119, "CO.W");
            AliasInlet(120, "CO.W");
            AliasInlet(121, "CO.P.26");
            AliasInlet(122, "CO.P.27");
            AliasInlet(124, "CO.P.28");
            AliasInlet(125, "CO.W");
            AliasInlet(126, "CO.W");
            AliasInlet(127, "CO.W");
            AliasInlet(128, "CO.P.29");
            AliasInlet(131, "CO.P.30");
            AliasInlet(132, "CO.W");
            AliasInlet(133, "CO.W");
            AliasInlet(134, "CO.W");
            AliasInlet(135, "CO.P.31");
            AliasInlet(138, "CO.P.32");
            AliasInlet(139, "CO.W");
            AliasInlet(146, "FeedsideSerpentine");
            AliasInlet(148, "FeedsideChanberAccess");
            AliasInlet(150, "DosesideChanberAccess");
            AliasInlet(155, "StagingAccess");
            AliasInlet(156, "DosesideSerpentine");
            AliasInlet(157, "Waste2Access");
            AliasInlet(162, "C.Mux.Valve.6");
            AliasInlet(163, "C.Mux.Valve.10");
            AliasInlet(164, "C.Mux.Valve.8");
            AliasInlet(165, "Waste2");
            AliasInlet(166, "CO.Product");
            AliasInlet(167, "Waste1");
            AliasInlet(168, "C.Mux.Valve.4");
            AliasInlet(169, "C.Mux.Valve.2");
            AliasInlet(170, "Pump.Valve.3");

            AliasInlet(175, "Pump.Valve.2");
            AliasInlet(176, "Pump.Valve.1");
            AliasInlet(177, "Waste1Access");
            AliasInlet(182, "R.Mux.Valve.2");
            AliasInlet(184, "R.Mux.Valve.4");
            AliasInlet(186, "R.Mux.Valve.6");
            // R8 down to R1 each take two indexes, from 221/222 for R8 to 244/245 for R1, so the
            // numbering runs against index order.
            AliasInlet(221, "R8");
            AliasInlet(222, "R8");
            AliasInlet(224, "R7");
            AliasInlet(225, "R7");
            AliasInlet(228, "R6");
            AliasInlet(229, "R6");
            AliasInlet(231, "R5");
            AliasInlet(232, "R5");
            AliasInlet(234, "R4");
            AliasInlet(235, "R4");
            AliasInlet(237, "R3");
            AliasInlet(238, "R3");
            AliasInlet(241, "R2");
            AliasInlet(242, "R2");
            AliasInlet(244, "R1");
            AliasInlet(245, "R1");
            // Runs after every AliasInlet call; any new alias must go above this line to be in
            // place when it runs.
            DeleteUnaliasedInlets();
            //If inlet group only has one inlet in it, rename group to match inlet name.
            RenameSingleInletGroups();

            // These renames run after RenameSingleInletGroups, so they act on the group names as
            // that step leaves them.
            RenameValveGroup("B1", "ReagentA");
            RenameValveGroup("B2", "ReagentB");
            RenameValveGroup("B3", "ReagentC");
            // B4 and B5 are given the names ProductOutA and ProductOutB.
            RenameValveGroup("B4", "ProductOutA");
            RenameValveGroup("B5", "ProductOutB");
            RenameValveGroup("B6", "WasteA");
            RenameValveGroup("W2", "WasteB");
        }
    }
}
