/*
 * Builds a chip description whose inlets and inlet groups come from fixed lookup tables, and gives
 * subclasses protected helpers to name, prune and regroup them. The constructor maps each Gen1
 * group index to a Gen2 group index and creates one ChipInlet per Gen1 index. It files that inlet
 * under a shared valve group keyed by the Gen2 index and a shared pressure group keyed by a
 * pressure index looked up from the Gen2 index. It then adds accumulator and isolation groups for
 * a few named inlets. Everything goes into the inherited inlets and groups lists, which the
 * helpers read and change. AddSingleValveGroups and AddValveGroupByCarrierInput mate a carrier and
 * walk its pneumatic device tree down to chip inlets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EM = Microsoft.Practices.EnterpriseLibrary.Logging;

namespace Gen2Instrument
{
    /// <summary>
    /// Chip subtype whose constructor fills the inherited inlets and groups lists; subclasses then
    /// call the protected helpers to alias inlets, add or rename groups and drop unaliased inlets.
    /// </summary>
    public class Gen2Chip : Chip
    {
        /// <summary>
        /// Builds the four tables first and the inlets and groups after, because the inlet loop
        /// reads every table. Any Gen2 index reached through gen1GroupToGen2GroupMap that is
        /// missing from gen2GroupIndexToNameMap or gen2GroupKeyIndexToPressureGroupIndexMap makes
        /// the dictionary indexer throw KeyNotFoundException, and construction fails.
        /// </summary>
        public Gen2Chip()
        {
           this.name = "Gen2Chip";
           this.displayName = "Generic Gen2 Chip"; // or any user-friendly chip name e.g. ELISA_Test
           this.carrierName = "Gen2Carrier"; // IMPORTANT: only define the family of carriers to which this chip will mate because this triggers the
                                             // generation of the chip inlets, the carrier inputs and the graphs with the information they were mated to.

           //
           // Map the Gen1 valves indexes to the Gen2 valves indexes. The right part of the Gen1 valve table is almost a mirror of the left and
           // the bottom part is a mirror of the top parts of the left and right parts. In the right and bottom parts most Gen1 valves need
           // to be re-mapped to their symmetric counterpart. Note that some electrical connections for the Gen1 valves are not respected in the
           // mapping because the symmetric counterparts of the Gen1 valves do not exist.
           //
           Dictionary<int, int> gen1GroupToGen2GroupMap = new Dictionary<int, int>();
           // Keys are Gen1 indexes and values are Gen2 indexes; the trailing comment repeats the
           // Gen1 name stored under the same key in gen1GroupIndexToNameMap. Many keys share one
           // value, which is how several Gen1 inlets end up in one Gen2 valve group: here 0 and 7
           // both go to 42 (W1). Add throws ArgumentException on a repeated key, so each Gen1
           // index may appear only once.
           gen1GroupToGen2GroupMap.Add(0, 42);      // W1.4
           gen1GroupToGen2GroupMap.Add(1, 52);      // B2.19
           gen1GroupToGen2GroupMap.Add(2, 46);      // B3.3
           gen1GroupToGen2GroupMap.Add(3, 46);      // B3.19
           gen1GroupToGen2GroupMap.Add(4, 52);      // B2.3
           gen1GroupToGen2GroupMap.Add(5, 43);      // B1.19
           gen1GroupToGen2GroupMap.Add(6, 43);      // B1.3
           gen1GroupToGen2GroupMap.Add(7, 42);      // W1.3
           gen1GroupToGen2GroupMap.Add(8, 52);      // B2.18
           gen1GroupToGen2GroupMap.Add(9, 46);      // B3.2
           gen1GroupToGen2GroupMap.Add(10, 46);     // B3.18
           gen1GroupToGen2GroupMap.Add(11, 52);     // B2.2
           // Entries whose Gen1 name starts with S each map to a Gen2 index that no other entry
           // uses, so every S inlet gets a valve group of its own, whereas the B and W entries fan
           // in.
           gen1GroupToGen2GroupMap.Add(12, 23);     // S7
           gen1GroupToGen2GroupMap.Add(13, 43);     // B1.18
           gen1GroupToGen2GroupMap.Add(14, 22);     // S8
           gen1GroupToGen2GroupMap.Add(15, 43);     // B1.2
           gen1GroupToGen2GroupMap.Add(16, 21);     // S9
           gen1GroupToGen2GroupMap.Add(17, 42);     // W1.2
           gen1GroupToGen2GroupMap.Add(18, 52);     // B2.17
           gen1GroupToGen2GroupMap.Add(19, 46);     // B3.1
           gen1GroupToGen2GroupMap.Add(20, 46);     // B3.17
           gen1GroupToGen2GroupMap.Add(21, 24);     // S4
           gen1GroupToGen2GroupMap.Add(22, 20);     // S5
           gen1GroupToGen2GroupMap.Add(23, 28);     // S6
           gen1GroupToGen2GroupMap.Add(24, 52);     // B2.1
           gen1GroupToGen2GroupMap.Add(25, 43);     // B1.17
           gen1GroupToGen2GroupMap.Add(26, 43);     // B1.1
           gen1GroupToGen2GroupMap.Add(27, 42);     // W1.1
           gen1GroupToGen2GroupMap.Add(28, 25);     // S1
           gen1GroupToGen2GroupMap.Add(29, 26);     // S2
           gen1GroupToGen2GroupMap.Add(30, 27);     // S3
           // L1, L2, L3, L4, ACCU1 and ACCU2 likewise each reach a distinct Gen2 index (55, 56,
           // 54, 57, 41, 40); the isolation groups built at the end of the constructor search for
           // 54 to 57.
           gen1GroupToGen2GroupMap.Add(31, 55);     // L1
           gen1GroupToGen2GroupMap.Add(32, 41);     // ACCU1
           gen1GroupToGen2GroupMap.Add(33, 56);     // L2
           gen1GroupToGen2GroupMap.Add(34, 30);     // S10
           gen1GroupToGen2GroupMap.Add(35, 31);     // S11
           gen1GroupToGen2GroupMap.Add(36, 32);     // S12
           gen1GroupToGen2GroupMap.Add(37, 45);     // W2.1
           gen1GroupToGen2GroupMap.Add(38, 44);     // B6.17
           gen1GroupToGen2GroupMap.Add(39, 44);     // B6.1
           gen1GroupToGen2GroupMap.Add(40, 53);     // B5.17
           gen1GroupToGen2GroupMap.Add(41, 29);     // S13
           gen1GroupToGen2GroupMap.Add(42, 37);     // S14
           gen1GroupToGen2GroupMap.Add(43, 33);     // S15
           gen1GroupToGen2GroupMap.Add(44, 47);     // B4.1
           gen1GroupToGen2GroupMap.Add(45, 47);     // B4.17
           gen1GroupToGen2GroupMap.Add(46, 53);     // B5.1
           gen1GroupToGen2GroupMap.Add(47, 45);     // W2.2
           gen1GroupToGen2GroupMap.Add(48, 36);     // S16
           gen1GroupToGen2GroupMap.Add(49, 44);     // B6.18
           gen1GroupToGen2GroupMap.Add(50, 35);     // S17
           gen1GroupToGen2GroupMap.Add(51, 44);     // B6.2
           gen1GroupToGen2GroupMap.Add(52, 34);     // S18
           gen1GroupToGen2GroupMap.Add(53, 53);     // B5.18
           gen1GroupToGen2GroupMap.Add(54, 47);     // B4.2
           gen1GroupToGen2GroupMap.Add(55, 47);     // B4.18
           gen1GroupToGen2GroupMap.Add(56, 53);     // B5.2
           gen1GroupToGen2GroupMap.Add(57, 45);     // W2.3
           gen1GroupToGen2GroupMap.Add(58, 44);     // B6.19
           gen1GroupToGen2GroupMap.Add(59, 44);     // B6.3
           gen1GroupToGen2GroupMap.Add(60, 53);     // B5.19
           gen1GroupToGen2GroupMap.Add(61, 47);     // B4.3
           gen1GroupToGen2GroupMap.Add(62, 47);     // B4.19
           gen1GroupToGen2GroupMap.Add(63, 53);     // B5.3
           gen1GroupToGen2GroupMap.Add(64, 45);     // W2.4
           gen1GroupToGen2GroupMap.Add(65, 44);     // B6.20
           gen1GroupToGen2GroupMap.Add(66, 44);     // B6.4
           gen1GroupToGen2GroupMap.Add(67, 53);     // B5.20
           gen1GroupToGen2GroupMap.Add(68, 47);     // B4.4
           gen1GroupToGen2GroupMap.Add(69, 47);     // B4.20
           gen1GroupToGen2GroupMap.Add(70, 53);     // B5.4
           gen1GroupToGen2GroupMap.Add(71, 45);     // W2.5
           gen1GroupToGen2GroupMap.Add(72, 44);     // B6.21
           gen1GroupToGen2GroupMap.Add(73, 44);     // B6.5
           gen1GroupToGen2GroupMap.Add(74, 53);     // B5.21
           gen1GroupToGen2GroupMap.Add(75, 47);     // B4.5
           gen1GroupToGen2GroupMap.Add(76, 47);     // B4.21
           gen1GroupToGen2GroupMap.Add(77, 53);     // B5.5
           gen1GroupToGen2GroupMap.Add(78, 45);     // W2.6
           gen1GroupToGen2GroupMap.Add(79, 44);     // B6.22
           gen1GroupToGen2GroupMap.Add(80, 44);     // B6.6
           gen1GroupToGen2GroupMap.Add(81, 53);     // B5.22
           gen1GroupToGen2GroupMap.Add(82, 47);     // B4.6
           gen1GroupToGen2GroupMap.Add(83, 47);     // B4.22
           gen1GroupToGen2GroupMap.Add(84, 53);     // B5.6
           gen1GroupToGen2GroupMap.Add(85, 45);     // W2.7
           gen1GroupToGen2GroupMap.Add(86, 44);     // B6.23
           gen1GroupToGen2GroupMap.Add(87, 44);     // B6.7
           gen1GroupToGen2GroupMap.Add(88, 53);     // B5.23
           gen1GroupToGen2GroupMap.Add(89, 47);     // B4.7
           gen1GroupToGen2GroupMap.Add(90, 47);     // B4.23
           gen1GroupToGen2GroupMap.Add(91, 53);     // B5.7
           gen1GroupToGen2GroupMap.Add(92, 45);     // W2.8
           gen1GroupToGen2GroupMap.Add(93, 44);     // B6.24
           gen1GroupToGen2GroupMap.Add(94, 44);     // B6.8
           gen1GroupToGen2GroupMap.Add(95, 53);     // B5.24
           gen1GroupToGen2GroupMap.Add(96, 47);     // B4.8
           gen1GroupToGen2GroupMap.Add(97, 47);     // B4.24
           gen1GroupToGen2GroupMap.Add(98, 53);     // B5.8
           // Keys are not contiguous: 98 is followed by 100, and 232 further down by 234. The
           // table therefore holds 266 entries, and that count, not the highest key plus one, is
           // the number of inlets the constructor creates.
           gen1GroupToGen2GroupMap.Add(100, 53);    // B5.9
           gen1GroupToGen2GroupMap.Add(101, 47);    // B4.25
           gen1GroupToGen2GroupMap.Add(102, 47);    // B4.9
           gen1GroupToGen2GroupMap.Add(103, 53);    // B5.25
           gen1GroupToGen2GroupMap.Add(104, 44);    // B6.9
           gen1GroupToGen2GroupMap.Add(105, 44);    // B6.25
           gen1GroupToGen2GroupMap.Add(106, 45);    // W2.9
           gen1GroupToGen2GroupMap.Add(107, 53);    // B5.10
           gen1GroupToGen2GroupMap.Add(108, 47);    // B4.26
           gen1GroupToGen2GroupMap.Add(109, 47);    // B4.10
           gen1GroupToGen2GroupMap.Add(110, 53);    // B5.26
           gen1GroupToGen2GroupMap.Add(111, 44);    // B6.10
           gen1GroupToGen2GroupMap.Add(112, 44);    // B6.26
           gen1GroupToGen2GroupMap.Add(113, 45);    // W2.10
           gen1GroupToGen2GroupMap.Add(114, 53);    // B5.11
           gen1GroupToGen2GroupMap.Add(115, 47);    // B4.27
           gen1GroupToGen2GroupMap.Add(116, 47);    // B4.11
           gen1GroupToGen2GroupMap.Add(117, 53);    // B5.27
           gen1GroupToGen2GroupMap.Add(118, 44);    // B6.11
           gen1GroupToGen2GroupMap.Add(119, 44);    // B6.27
           gen1GroupToGen2GroupMap.Add(120, 45);    // W2.11
           gen1GroupToGen2GroupMap.Add(121, 53);    // B5.12
           gen1GroupToGen2GroupMap.Add(122, 47);    // B4.28
           gen1GroupToGen2GroupMap.Add(123, 47);    // B4.12
           gen1GroupToGen2GroupMap.Add(124, 53);    // B5.28
           gen1GroupToGen2GroupMap.Add(125, 44);    // B6.12
           gen1GroupToGen2GroupMap.Add(126, 44);    // B6.28
           gen1GroupToGen2GroupMap.Add(127, 45);    // W2.12
           gen1GroupToGen2GroupMap.Add(128, 53);    // B5.13
           gen1GroupToGen2GroupMap.Add(129, 47);    // B4.29
           gen1GroupToGen2GroupMap.Add(130, 47);    // B4.13
           gen1GroupToGen2GroupMap.Add(131, 53);    // B5.29
           gen1GroupToGen2GroupMap.Add(132, 44);    // B6.13
           gen1GroupToGen2GroupMap.Add(133, 44);    // B6.29
           gen1GroupToGen2GroupMap.Add(134, 45);    // W2.13
           gen1GroupToGen2GroupMap.Add(135, 53);    // B5.14
           gen1GroupToGen2GroupMap.Add(136, 47);    // B4.30
           gen1GroupToGen2GroupMap.Add(137, 47);    // B4.14
           gen1GroupToGen2GroupMap.Add(138, 53);    // B5.30
           gen1GroupToGen2GroupMap.Add(139, 44);    // B6.14
           gen1GroupToGen2GroupMap.Add(140, 44);    // B6.30
           gen1GroupToGen2GroupMap.Add(141, 45);    // W2.14
           gen1GroupToGen2GroupMap.Add(142, 53);    // B5.15
           gen1GroupToGen2GroupMap.Add(143, 47);    // B4.31
           gen1GroupToGen2GroupMap.Add(144, 47);    // B4.15
           gen1GroupToGen2GroupMap.Add(145, 53);    // B5.31
           gen1GroupToGen2GroupMap.Add(146, 11);    // S30
           gen1GroupToGen2GroupMap.Add(147, 44);    // B6.15
           gen1GroupToGen2GroupMap.Add(148, 10);    // S29
           gen1GroupToGen2GroupMap.Add(149, 44);    // B6.31
           gen1GroupToGen2GroupMap.Add(150, 9);     // S28
           gen1GroupToGen2GroupMap.Add(151, 45);    // W2.15
           gen1GroupToGen2GroupMap.Add(152, 53);    // B5.16
           gen1GroupToGen2GroupMap.Add(153, 47);    // B4.32
           gen1GroupToGen2GroupMap.Add(154, 47);    // B4.16
           gen1GroupToGen2GroupMap.Add(155, 14);    // S33
           gen1GroupToGen2GroupMap.Add(156, 13);    // S32
           gen1GroupToGen2GroupMap.Add(157, 12);    // S31
           gen1GroupToGen2GroupMap.Add(158, 53);    // B5.32
           gen1GroupToGen2GroupMap.Add(159, 44);    // B6.16
           gen1GroupToGen2GroupMap.Add(160, 44);    // B6.32
           gen1GroupToGen2GroupMap.Add(161, 45);    // W2.16
           gen1GroupToGen2GroupMap.Add(162, 17);    // S36
           gen1GroupToGen2GroupMap.Add(163, 16);    // S35
           gen1GroupToGen2GroupMap.Add(164, 15);    // S34
           gen1GroupToGen2GroupMap.Add(165, 57);    // L4
           gen1GroupToGen2GroupMap.Add(166, 40);    // ACCU2
           gen1GroupToGen2GroupMap.Add(167, 54);    // L3
           gen1GroupToGen2GroupMap.Add(168, 2);     // S27
           gen1GroupToGen2GroupMap.Add(169, 1);     // S26
           gen1GroupToGen2GroupMap.Add(170, 0);     // S25
           gen1GroupToGen2GroupMap.Add(171, 42);    // W1.16
           gen1GroupToGen2GroupMap.Add(172, 43);    // B1.16
           gen1GroupToGen2GroupMap.Add(173, 43);    // B1.32
           gen1GroupToGen2GroupMap.Add(174, 52);    // B2.16
           gen1GroupToGen2GroupMap.Add(175, 5);     // S24
           gen1GroupToGen2GroupMap.Add(176, 4);     // S23
           gen1GroupToGen2GroupMap.Add(177, 3);     // S22
           gen1GroupToGen2GroupMap.Add(178, 46);    // B3.32
           gen1GroupToGen2GroupMap.Add(179, 46);    // B3.16
           gen1GroupToGen2GroupMap.Add(180, 52);    // B2.32
           gen1GroupToGen2GroupMap.Add(181, 42);    // W1.15
           gen1GroupToGen2GroupMap.Add(182, 8);     // S21
           gen1GroupToGen2GroupMap.Add(183, 43);    // B1.15
           gen1GroupToGen2GroupMap.Add(184, 7);     // S20
           gen1GroupToGen2GroupMap.Add(185, 43);    // B1.31
           gen1GroupToGen2GroupMap.Add(186, 6);     // S19
           gen1GroupToGen2GroupMap.Add(187, 52);    // B2.15
           gen1GroupToGen2GroupMap.Add(188, 46);    // B3.31
           gen1GroupToGen2GroupMap.Add(189, 46);    // B3.15
           gen1GroupToGen2GroupMap.Add(190, 52);    // B2.31
           gen1GroupToGen2GroupMap.Add(191, 42);    // W1.14
           gen1GroupToGen2GroupMap.Add(192, 43);    // B1.14
           gen1GroupToGen2GroupMap.Add(193, 43);    // B1.30
           gen1GroupToGen2GroupMap.Add(194, 52);    // B2.14
           gen1GroupToGen2GroupMap.Add(195, 46);    // B3.30
           gen1GroupToGen2GroupMap.Add(196, 46);    // B3.14
           gen1GroupToGen2GroupMap.Add(197, 52);    // B2.30
           gen1GroupToGen2GroupMap.Add(198, 42);    // W1.13
           gen1GroupToGen2GroupMap.Add(199, 43);    // B1.13
           gen1GroupToGen2GroupMap.Add(200, 43);    // B1.29
           gen1GroupToGen2GroupMap.Add(201, 52);    // B2.13
           gen1GroupToGen2GroupMap.Add(202, 46);    // B3.29
           gen1GroupToGen2GroupMap.Add(203, 46);    // B3.13
           gen1GroupToGen2GroupMap.Add(204, 52);    // B2.29
           gen1GroupToGen2GroupMap.Add(205, 42);    // W1.12
           gen1GroupToGen2GroupMap.Add(206, 43);    // B1.12
           gen1GroupToGen2GroupMap.Add(207, 43);    // B1.27
           gen1GroupToGen2GroupMap.Add(208, 52);    // B2.12
           gen1GroupToGen2GroupMap.Add(209, 46);    // B3.28
           gen1GroupToGen2GroupMap.Add(210, 46);    // B3.12
           gen1GroupToGen2GroupMap.Add(211, 52);    // B2.28
           gen1GroupToGen2GroupMap.Add(212, 42);    // W1.11
           gen1GroupToGen2GroupMap.Add(213, 43);    // B1.11
           gen1GroupToGen2GroupMap.Add(214, 43);    // B1.28
           gen1GroupToGen2GroupMap.Add(215, 52);    // B2.11
           gen1GroupToGen2GroupMap.Add(216, 46);    // B3.27
           gen1GroupToGen2GroupMap.Add(217, 46);    // B3.11
           gen1GroupToGen2GroupMap.Add(218, 52);    // B2.27
           gen1GroupToGen2GroupMap.Add(219, 42);    // W1.10
           gen1GroupToGen2GroupMap.Add(220, 43);    // B1.10
           gen1GroupToGen2GroupMap.Add(221, 43);    // B1.26
           gen1GroupToGen2GroupMap.Add(222, 52);    // B2.10
           gen1GroupToGen2GroupMap.Add(223, 46);    // B3.26
           gen1GroupToGen2GroupMap.Add(224, 46);    // B3.10
           gen1GroupToGen2GroupMap.Add(225, 52);    // B2.26
           gen1GroupToGen2GroupMap.Add(226, 42);    // W1.9
           gen1GroupToGen2GroupMap.Add(227, 43);    // B1.9
           gen1GroupToGen2GroupMap.Add(228, 43);    // B1.25
           gen1GroupToGen2GroupMap.Add(229, 52);    // B2.9
           gen1GroupToGen2GroupMap.Add(230, 46);    // B3.25
           gen1GroupToGen2GroupMap.Add(231, 46);    // B3.9
           gen1GroupToGen2GroupMap.Add(232, 52);    // B2.25
           gen1GroupToGen2GroupMap.Add(234, 52);    // B2.24
           gen1GroupToGen2GroupMap.Add(235, 46);    // B3.8
           gen1GroupToGen2GroupMap.Add(236, 46);    // B3.24
           gen1GroupToGen2GroupMap.Add(237, 52);    // B2.8
           gen1GroupToGen2GroupMap.Add(238, 43);    // B1.24
           gen1GroupToGen2GroupMap.Add(239, 43);    // B1.8
           gen1GroupToGen2GroupMap.Add(240, 42);    // W1.8
           gen1GroupToGen2GroupMap.Add(241, 52);    // B2.23
           gen1GroupToGen2GroupMap.Add(242, 46);    // B3.7
           gen1GroupToGen2GroupMap.Add(243, 46);    // B3.23
           gen1GroupToGen2GroupMap.Add(244, 52);    // B2.7
           gen1GroupToGen2GroupMap.Add(245, 43);    // B1.23
           gen1GroupToGen2GroupMap.Add(246, 43);    // B1.7
           gen1GroupToGen2GroupMap.Add(247, 42);    // W1.7
           gen1GroupToGen2GroupMap.Add(248, 52);    // B2.22
           gen1GroupToGen2GroupMap.Add(249, 46);    // B3.6
           gen1GroupToGen2GroupMap.Add(250, 46);    // B3.22
           gen1GroupToGen2GroupMap.Add(251, 52);    // B2.6
           gen1GroupToGen2GroupMap.Add(252, 43);    // B1.22
           gen1GroupToGen2GroupMap.Add(253, 43);    // B1.6
           gen1GroupToGen2GroupMap.Add(254, 42);    // W1.6
           gen1GroupToGen2GroupMap.Add(255, 52);    // B2.21
           gen1GroupToGen2GroupMap.Add(256, 46);    // B3.5
           gen1GroupToGen2GroupMap.Add(257, 46);    // B3.21
           gen1GroupToGen2GroupMap.Add(258, 52);    // B2.5
           gen1GroupToGen2GroupMap.Add(259, 43);    // B1.21
           gen1GroupToGen2GroupMap.Add(260, 43);    // B1.5
           gen1GroupToGen2GroupMap.Add(261, 42);    // W1.5
           gen1GroupToGen2GroupMap.Add(262, 52);    // B2.20
           gen1GroupToGen2GroupMap.Add(263, 46);    // B3.4
           gen1GroupToGen2GroupMap.Add(264, 46);    // B3.20
           gen1GroupToGen2GroupMap.Add(265, 52);    // B2.4
           gen1GroupToGen2GroupMap.Add(266, 43);    // B1.20
           gen1GroupToGen2GroupMap.Add(267, 43);    // B1.4

           //
           // Map the Gen1 group indexes to a user-friendly Gen1 group name and map the Gen2 group indexes to a user-friendly Gen2 group name.
           // A user-friendly name is needed to build the Gen1 layout diagram and the Gen2 layout diagram.
           //
           Dictionary<int, string> gen1GroupIndexToNameMap = new Dictionary<int, string>();
           // The first table gives each inlet its starting Name and is keyed by Gen1 index; the
           // second names the valve group created for a Gen2 index.
           Dictionary<int, string> gen2GroupIndexToNameMap = new Dictionary<int, string>();
           // Each key of gen1GroupToGen2GroupMap needs an entry here, or the name lookup in the
           // inlet loop throws.
           gen1GroupIndexToNameMap.Add(0, "W1.4");
           gen1GroupIndexToNameMap.Add(1, "B2.19");
           gen1GroupIndexToNameMap.Add(2, "B3.3");
           gen1GroupIndexToNameMap.Add(3, "B3.19");
           gen1GroupIndexToNameMap.Add(4, "B2.3");
           gen1GroupIndexToNameMap.Add(5, "B1.19");
           gen1GroupIndexToNameMap.Add(6, "B1.3");
           gen1GroupIndexToNameMap.Add(7, "W1.3");
           gen1GroupIndexToNameMap.Add(8, "B2.18");
           gen1GroupIndexToNameMap.Add(9, "B3.2");
           gen1GroupIndexToNameMap.Add(10, "B3.18");
           gen1GroupIndexToNameMap.Add(11, "B2.2");
           gen1GroupIndexToNameMap.Add(12, "S7");
           gen1GroupIndexToNameMap.Add(13, "B1.18");
           gen1GroupIndexToNameMap.Add(14, "S8");
           gen1GroupIndexToNameMap.Add(15, "B1.2");
           gen1GroupIndexToNameMap.Add(16, "S9");
           gen1GroupIndexToNameMap.Add(17, "W1.2");
           gen1GroupIndexToNameMap.Add(18, "B2.17");
           gen1GroupIndexToNameMap.Add(19, "B3.1");
           gen1GroupIndexToNameMap.Add(20, "B3.17");
           gen1GroupIndexToNameMap.Add(21, "S4");
           gen1GroupIndexToNameMap.Add(22, "S5");
           gen1GroupIndexToNameMap.Add(23, "S6");
           gen1GroupIndexToNameMap.Add(24, "B2.1");
           gen1GroupIndexToNameMap.Add(25, "B1.17");
           gen1GroupIndexToNameMap.Add(26, "B1.1");
           gen1GroupIndexToNameMap.Add(27, "W1.1");
           gen1GroupIndexToNameMap.Add(28, "S1");
           gen1GroupIndexToNameMap.Add(29, "S2");
           gen1GroupIndexToNameMap.Add(30, "S3");
           gen1GroupIndexToNameMap.Add(31, "L1");
           gen1GroupIndexToNameMap.Add(32, "ACCU1");
           gen1GroupIndexToNameMap.Add(33, "L2");
           gen1GroupIndexToNameMap.Add(34, "S10");
           gen1GroupIndexToNameMap.Add(35, "S11");
           gen1GroupIndexToNameMap.Add(36, "S12");
           gen1GroupIndexToNameMap.Add(37, "W2.1");
           gen1GroupIndexToNameMap.Add(38, "B6.17");
           gen1GroupIndexToNameMap.Add(39, "B6.1");
           gen1GroupIndexToNameMap.Add(40, "B5.17");
           gen1GroupIndexToNameMap.Add(41, "S13");
           gen1GroupIndexToNameMap.Add(42, "S14");
           gen1GroupIndexToNameMap.Add(43, "S15");
           gen1GroupIndexToNameMap.Add(44, "B4.1");
           gen1GroupIndexToNameMap.Add(45, "B4.17");
           gen1GroupIndexToNameMap.Add(46, "B5.1");
           gen1GroupIndexToNameMap.Add(47, "W2.2");
           gen1GroupIndexToNameMap.Add(48, "S16");
           gen1GroupIndexToNameMap.Add(49, "B6.18");
           gen1GroupIndexToNameMap.Add(50, "S17");
           gen1GroupIndexToNameMap.Add(51, "B6.2");
           gen1GroupIndexToNameMap.Add(52, "S18");
           gen1GroupIndexToNameMap.Add(53, "B5.18");
           gen1GroupIndexToNameMap.Add(54, "B4.2");
           gen1GroupIndexToNameMap.Add(55, "B4.18");
           gen1GroupIndexToNameMap.Add(56, "B5.2");
           gen1GroupIndexToNameMap.Add(57, "W2.3");
           gen1GroupIndexToNameMap.Add(58, "B6.19");
           gen1GroupIndexToNameMap.Add(59, "B6.3");
           gen1GroupIndexToNameMap.Add(60, "B5.19");
           gen1GroupIndexToNameMap.Add(61, "B4.3");
           gen1GroupIndexToNameMap.Add(62, "B4.19");
           gen1GroupIndexToNameMap.Add(63, "B5.3");
           gen1GroupIndexToNameMap.Add(64, "W2.4");
           gen1GroupIndexToNameMap.Add(65, "B6.20");
           gen1GroupIndexToNameMap.Add(66, "B6.4");
           gen1GroupIndexToNameMap.Add(67, "B5.20");
           gen1GroupIndexToNameMap.Add(68, "B4.4");
           gen1GroupIndexToNameMap.Add(69, "B4.20");
           gen1GroupIndexToNameMap.Add(70, "B5.4");
           gen1GroupIndexToNameMap.Add(71, "W2.5");
           gen1GroupIndexToNameMap.Add(72, "B6.21");
           gen1GroupIndexToNameMap.Add(73, "B6.5");
           gen1GroupIndexToNameMap.Add(74, "B5.21");
           gen1GroupIndexToNameMap.Add(75, "B4.5");
           gen1GroupIndexToNameMap.Add(76, "B4.21");
           gen1GroupIndexToNameMap.Add(77, "B5.5");
           gen1GroupIndexToNameMap.Add(78, "W2.6");
           gen1GroupIndexToNameMap.Add(79, "B6.22");
           gen1GroupIndexToNameMap.Add(80, "B6.6");
           gen1GroupIndexToNameMap.Add(81, "B5.22");
           gen1GroupIndexToNameMap.Add(82, "B4.6");
           gen1GroupIndexToNameMap.Add(83, "B4.22");
           gen1GroupIndexToNameMap.Add(84, "B5.6");
           gen1GroupIndexToNameMap.Add(85, "W2.7");
           gen1GroupIndexToNameMap.Add(86, "B6.23");
           gen1GroupIndexToNameMap.Add(87, "B6.7");
           gen1GroupIndexToNameMap.Add(88, "B5.23");
           gen1GroupIndexToNameMap.Add(89, "B4.7");
           gen1GroupIndexToNameMap.Add(90, "B4.23");
           gen1GroupIndexToNameMap.Add(91, "B5.7");
           gen1GroupIndexToNameMap.Add(92, "W2.8");
           gen1GroupIndexToNameMap.Add(93, "B6.24");
           gen1GroupIndexToNameMap.Add(94, "B6.8");
           gen1GroupIndexToNameMap.Add(95, "B5.24");
           gen1GroupIndexToNameMap.Add(96, "B4.8");
           gen1GroupIndexToNameMap.Add(97, "B4.24");
           gen1GroupIndexToNameMap.Add(98, "B5.8");
           gen1GroupIndexToNameMap.Add(99, "V2");
           gen1GroupIndexToNameMap.Add(100, "B5.9");
           gen1GroupIndexToNameMap.Add(101, "B4.25");
           gen1GroupIndexToNameMap.Add(102, "B4.9");
           gen1GroupIndexToNameMap.Add(103, "B5.25");
           gen1GroupIndexToNameMap.Add(104, "B6.9");
           gen1GroupIndexToNameMap.Add(105, "B6.25");
           gen1GroupIndexToNameMap.Add(106, "W2.9");
           gen1GroupIndexToNameMap.Add(107, "B5.10");
           gen1GroupIndexToNameMap.Add(108, "B4.26");
           gen1GroupIndexToNameMap.Add(109, "B4.10");
           gen1GroupIndexToNameMap.Add(110, "B5.26");
           gen1GroupIndexToNameMap.Add(111, "B6.10");
           gen1GroupIndexToNameMap.Add(112, "B6.26");
           gen1GroupIndexToNameMap.Add(113, "W2.10");
           gen1GroupIndexToNameMap.Add(114, "B5.11");
           gen1GroupIndexToNameMap.Add(115, "B4.27");
           gen1GroupIndexToNameMap.Add(116, "B4.11");
           gen1GroupIndexToNameMap.Add(117, "B5.27");
           gen1GroupIndexToNameMap.Add(118, "B6.11");
           gen1GroupIndexToNameMap.Add(119, "B6.27");
           gen1GroupIndexToNameMap.Add(120, "W2.11");
           gen1GroupIndexToNameMap.Add(121, "B5.12");
           gen1GroupIndexToNameMap.Add(122, "B4.28");
           gen1GroupIndexToNameMap.Add(123, "B4.12");
           gen1GroupIndexToNameMap.Add(124, "B5.28");
           gen1GroupIndexToNameMap.Add(125, "B6.12");
           gen1GroupIndexToNameMap.Add(126, "B6.28");
           gen1GroupIndexToNameMap.Add(127, "W2.12");
           gen1GroupIndexToNameMap.Add(128, "B5.13");
           gen1GroupIndexToNameMap.Add(129, "B4.29");
           gen1GroupIndexToNameMap.Add(130, "B4.13");
           gen1GroupIndexToNameMap.Add(131, "B5.29");
           gen1GroupIndexToNameMap.Add(132, "B6.13");
           gen1GroupIndexToNameMap.Add(133, "B6.29");
           gen1GroupIndexToNameMap.Add(134, "W2.13");
           gen1GroupIndexToNameMap.Add(135, "B5.14");
           gen1GroupIndexToNameMap.Add(136, "B4.30");
           gen1GroupIndexToNameMap.Add(137, "B4.14");
           gen1GroupIndexToNameMap.Add(138, "B5.30");
           gen1GroupIndexToNameMap.Add(139, "B6.14");
           gen1GroupIndexToNameMap.Add(140, "B6.30");
           gen1GroupIndexToNameMap.Add(141, "W2.14");
           gen1GroupIndexToNameMap.Add(142, "B5.15");
           gen1GroupIndexToNameMap.Add(143, "B4.31");
           gen1GroupIndexToNameMap.Add(144, "B4.15");
           gen1GroupIndexToNameMap.Add(145, "B5.31");
           gen1GroupIndexToNameMap.Add(146, "S30");
           gen1GroupIndexToNameMap.Add(147, "B6.15");
           gen1GroupIndexToNameMap.Add(148, "S29");
           gen1GroupIndexToNameMap.Add(149, "B6.31");
           gen1GroupIndexToNameMap.Add(150, "S28");
           gen1GroupIndexToNameMap.Add(151, "W2.15");
           gen1GroupIndexToNameMap.Add(152, "B5.16");
           gen1GroupIndexToNameMap.Add(153, "B4.32");
           gen1GroupIndexToNameMap.Add(154, "B4.16");
           gen1GroupIndexToNameMap.Add(155, "S33");
           gen1GroupIndexToNameMap.Add(156, "S32");
           gen1GroupIndexToNameMap.Add(157, "S31");
           gen1GroupIndexToNameMap.Add(158, "B5.32");
           gen1GroupIndexToNameMap.Add(159, "B6.16");
           gen1GroupIndexToNameMap.Add(160, "B6.32");
           gen1GroupIndexToNameMap.Add(161, "W2.16");
           gen1GroupIndexToNameMap.Add(162, "S36");
           gen1GroupIndexToNameMap.Add(163, "S35");
           gen1GroupIndexToNameMap.Add(164, "S34");
           gen1GroupIndexToNameMap.Add(165, "L4");
           gen1GroupIndexToNameMap.Add(166, "ACCU2");
           gen1GroupIndexToNameMap.Add(167, "L3");
           gen1GroupIndexToNameMap.Add(168, "S27");
           gen1GroupIndexToNameMap.Add(169, "S26");
           gen1GroupIndexToNameMap.Add(170, "S25");
           gen1GroupIndexToNameMap.Add(171, "W1.16");
           gen1GroupIndexToNameMap.Add(172, "B1.16");
           gen1GroupIndexToNameMap.Add(173, "B1.32");
           gen1GroupIndexToNameMap.Add(174, "B2.16");
           gen1GroupIndexToNameMap.Add(175, "S24");
           gen1GroupIndexToNameMap.Add(176, "S23");
           gen1GroupIndexToNameMap.Add(177, "S22");
           gen1GroupIndexToNameMap.Add(178, "B3.32");
           gen1GroupIndexToNameMap.Add(179, "B3.16");
           gen1GroupIndexToNameMap.Add(180, "B2.32");
           gen1GroupIndexToNameMap.Add(181, "W1.15");
           gen1GroupIndexToNameMap.Add(182, "S21");
           gen1GroupIndexToNameMap.Add(183, "B1.15");
           gen1GroupIndexToNameMap.Add(184, "S20");
           gen1GroupIndexToNameMap.Add(185, "B1.31");
           gen1GroupIndexToNameMap.Add(186, "S19");
           gen1GroupIndexToNameMap.Add(187, "B2.15");
           gen1GroupIndexToNameMap.Add(188, "B3.31");
           gen1GroupIndexToNameMap.Add(189, "B3.15");
           gen1GroupIndexToNameMap.Add(190, "B2.31");
           gen1GroupIndexToNameMap.Add(191, "W1.14");
           gen1GroupIndexToNameMap.Add(192, "B1.14");
           gen1GroupIndexToNameMap.Add(193, "B1.30");
           gen1GroupIndexToNameMap.Add(194, "B2.14");
           gen1GroupIndexToNameMap.Add(195, "B3.30");
           gen1GroupIndexToNameMap.Add(196, "B3.14");
           gen1GroupIndexToNameMap.Add(197, "B2.30");
           gen1GroupIndexToNameMap.Add(198, "W1.13");
           gen1GroupIndexToNameMap.Add(199, "B1.13");
           gen1GroupIndexToNameMap.Add(200, "B1.29");
           gen1GroupIndexToNameMap.Add(201, "B2.13");
           gen1GroupIndexToNameMap.Add(202, "B3.29");
           gen1GroupIndexToNameMap.Add(203, "B3.13");
           gen1GroupIndexToNameMap.Add(204, "B2.29");
           gen1GroupIndexToNameMap.Add(205, "W1.12");
           gen1GroupIndexToNameMap.Add(206, "B1.12");
           gen1GroupIndexToNameMap.Add(207, "B1.27");
           gen1GroupIndexToNameMap.Add(208, "B2.12");
           gen1GroupIndexToNameMap.Add(209, "B3.28");
           gen1GroupIndexToNameMap.Add(210, "B3.12");
           gen1GroupIndexToNameMap.Add(211, "B2.28");
           gen1GroupIndexToNameMap.Add(212, "W1.11");
           gen1GroupIndexToNameMap.Add(213, "B1.11");
           gen1GroupIndexToNameMap.Add(214, "B1.28");
           gen1GroupIndexToNameMap.Add(215, "B2.11");
           gen1GroupIndexToNameMap.Add(216, "B3.27");
           gen1GroupIndexToNameMap.Add(217, "B3.11");
           gen1GroupIndexToNameMap.Add(218, "B2.27");
           gen1GroupIndexToNameMap.Add(219, "W1.10");
           gen1GroupIndexToNameMap.Add(220, "B1.10");
           gen1GroupIndexToNameMap.Add(221, "B1.26");
           gen1GroupIndexToNameMap.Add(222, "B2.10");
           gen1GroupIndexToNameMap.Add(223, "B3.26");
           gen1GroupIndexToNameMap.Add(224, "B3.10");
           gen1GroupIndexToNameMap.Add(225, "B2.26");
           gen1GroupIndexToNameMap.Add(226, "W1.9");
           gen1GroupIndexToNameMap.Add(227, "B1.9");
           gen1GroupIndexToNameMap.Add(228, "B1.25");
           gen1GroupIndexToNameMap.Add(229, "B2.9");
           gen1GroupIndexToNameMap.Add(230, "B3.25");
           gen1GroupIndexToNameMap.Add(231, "B3.9");
           gen1GroupIndexToNameMap.Add(232, "B2.25");
           gen1GroupIndexToNameMap.Add(233, "V1");
           gen1GroupIndexToNameMap.Add(234, "B2.24");
           gen1GroupIndexToNameMap.Add(235, "B3.8");
           gen1GroupIndexToNameMap.Add(236, "B3.24");
           gen1GroupIndexToNameMap.Add(237, "B2.8");
           gen1GroupIndexToNameMap.Add(238, "B1.24");
           gen1GroupIndexToNameMap.Add(239, "B1.8");
           gen1GroupIndexToNameMap.Add(240, "W1.8");
           gen1GroupIndexToNameMap.Add(241, "B2.23");
           gen1GroupIndexToNameMap.Add(242, "B3.7");
           gen1GroupIndexToNameMap.Add(243, "B3.23");
           gen1GroupIndexToNameMap.Add(244, "B2.7");
           gen1GroupIndexToNameMap.Add(245, "B1.23");
           gen1GroupIndexToNameMap.Add(246, "B1.7");
           gen1GroupIndexToNameMap.Add(247, "W1.7");
           gen1GroupIndexToNameMap.Add(248, "B2.22");
           gen1GroupIndexToNameMap.Add(249, "B3.6");
           gen1GroupIndexToNameMap.Add(250, "B3.22");
           gen1GroupIndexToNameMap.Add(251, "B2.6");
           gen1GroupIndexToNameMap.Add(252, "B1.22");
           gen1GroupIndexToNameMap.Add(253, "B1.6");
           gen1GroupIndexToNameMap.Add(254, "W1.6");
           gen1GroupIndexToNameMap.Add(255, "B2.21");
           gen1GroupIndexToNameMap.Add(256, "B3.5");
           gen1GroupIndexToNameMap.Add(257, "B3.21");
           gen1GroupIndexToNameMap.Add(258, "B2.5");
           gen1GroupIndexToNameMap.Add(259, "B1.21");
           gen1GroupIndexToNameMap.Add(260, "B1.5");
           gen1GroupIndexToNameMap.Add(261, "W1.5");
           gen1GroupIndexToNameMap.Add(262, "B2.20");
           gen1GroupIndexToNameMap.Add(263, "B3.4");
           gen1GroupIndexToNameMap.Add(264, "B3.20");
           gen1GroupIndexToNameMap.Add(265, "B2.4");
           gen1GroupIndexToNameMap.Add(266, "B1.20");
           gen1GroupIndexToNameMap.Add(267, "B1.4");
           // Gen2 names drop the Gen1 suffix. Gen1 W1.1 through W1.16 all map to 42, which is
           // named just W1, so one valve group receives all 16 of those inlets.
           gen2GroupIndexToNameMap.Add(42, "W1");
           gen2GroupIndexToNameMap.Add(43, "B1");
           gen2GroupIndexToNameMap.Add(52, "B2");
           gen2GroupIndexToNameMap.Add(46, "B3");
           gen2GroupIndexToNameMap.Add(55, "L1");
           gen2GroupIndexToNameMap.Add(54, "L3");
           gen2GroupIndexToNameMap.Add(47, "B4");
           gen2GroupIndexToNameMap.Add(53, "B5");
           gen2GroupIndexToNameMap.Add(44, "B6");
           gen2GroupIndexToNameMap.Add(45, "W2");
           gen2GroupIndexToNameMap.Add(56, "L2");
           gen2GroupIndexToNameMap.Add(57, "L4");
           gen2GroupIndexToNameMap.Add(41, "ACCU1");
           gen2GroupIndexToNameMap.Add(40, "ACCU2");
           // S group names are rewritten to the C form by the inlet loop, so Gen2 index 29 (S13)
           // becomes a group named C2.4.
           gen2GroupIndexToNameMap.Add(25, "S1");
           gen2GroupIndexToNameMap.Add(26, "S2");
           gen2GroupIndexToNameMap.Add(27, "S3");
           gen2GroupIndexToNameMap.Add(24, "S4");
           gen2GroupIndexToNameMap.Add(20, "S5");
           gen2GroupIndexToNameMap.Add(28, "S6");
           gen2GroupIndexToNameMap.Add(23, "S7");
           gen2GroupIndexToNameMap.Add(22, "S8");
           gen2GroupIndexToNameMap.Add(21, "S9");
           gen2GroupIndexToNameMap.Add(30, "S10");
           gen2GroupIndexToNameMap.Add(31, "S11");
           gen2GroupIndexToNameMap.Add(32, "S12");
           gen2GroupIndexToNameMap.Add(29, "S13");
           gen2GroupIndexToNameMap.Add(37, "S14");
           gen2GroupIndexToNameMap.Add(33, "S15");
           gen2GroupIndexToNameMap.Add(36, "S16");
           gen2GroupIndexToNameMap.Add(35, "S17");
           gen2GroupIndexToNameMap.Add(34, "S18");
           gen2GroupIndexToNameMap.Add(6, "S19");
           gen2GroupIndexToNameMap.Add(7, "S20");
           gen2GroupIndexToNameMap.Add(8, "S21");
           gen2GroupIndexToNameMap.Add(3, "S22");
           gen2GroupIndexToNameMap.Add(4, "S23");
           gen2GroupIndexToNameMap.Add(5, "S24");
           gen2GroupIndexToNameMap.Add(0, "S25");
           gen2GroupIndexToNameMap.Add(1, "S26");
           gen2GroupIndexToNameMap.Add(2, "S27");
           gen2GroupIndexToNameMap.Add(9, "S28");
           gen2GroupIndexToNameMap.Add(10, "S29");
           gen2GroupIndexToNameMap.Add(11, "S30");
           gen2GroupIndexToNameMap.Add(12, "S31");
           gen2GroupIndexToNameMap.Add(13, "S32");
           gen2GroupIndexToNameMap.Add(14, "S33");
           gen2GroupIndexToNameMap.Add(15, "S34");
           gen2GroupIndexToNameMap.Add(16, "S35");
           gen2GroupIndexToNameMap.Add(17, "S36");
           gen2GroupIndexToNameMap.Add(1000, "V1");
           gen2GroupIndexToNameMap.Add(2000, "V2");

           //
           // Map the Gen2 group indexes to pressure group indexes.
           //
           Dictionary<int, int> gen2GroupKeyIndexToPressureGroupIndexMap = new Dictionary<int, int>();
           // Assigns each Gen2 index one of five pressure indexes, 0 to 4, and the inlet loop
           // turns index n into a ChipInletPressureGroup named Pn. Traced from these entries, P0
           // holds ACCU1, ACCU2 and all S groups; P1 holds B3 and B4; P2 holds W1, B1, B6 and W2;
           // P3 holds B2, B5, L1, L2 and L4; P4 holds L3 alone.
           gen2GroupKeyIndexToPressureGroupIndexMap.Add(42, 2);       // W1
           gen2GroupKeyIndexToPressureGroupIndexMap.Add(43, 2);       // B1
           gen2GroupKeyIndexToPressureGroupIndexMap.Add(52, 3);       // B2
           gen2GroupKeyIndexToPressureGroupIndexMap.Add(55, 3);       // L1
           gen2GroupKeyIndexToPressureGroupIndexMap.Add(54, 4);       // L3
           gen2GroupKeyIndexToPressureGroupIndexMap.Add(46, 1);       // B3
           gen2GroupKeyIndexToPressureGroupIndexMap.Add(40, 0);       // ACCU2
           gen2GroupKeyIndexToPressureGroupIndexMap.Add(41, 0);       // ACCU1
           // Per gen2GroupIndexToNameMap, Gen2 indexes 0 to 17 are the S19 to S36 groups, and 20
           // to 37 are the S1 to S18 groups; both ranges go to pressure index 0.
           for (int key = 0; key <= 17; key++)                        // S19,..., S36
              gen2GroupKeyIndexToPressureGroupIndexMap.Add(key, 0);
           for (int key = 20; key <= 37; key++)                       // S1,..., S18
              gen2GroupKeyIndexToPressureGroupIndexMap.Add(key, 0);
           gen2GroupKeyIndexToPressureGroupIndexMap.Add(47, 1);       // B4
           gen2GroupKeyIndexToPressureGroupIndexMap.Add(53, 3);       // B5
           gen2GroupKeyIndexToPressureGroupIndexMap.Add(56, 3);       // L2
           gen2GroupKeyIndexToPressureGroupIndexMap.Add(57, 3);       // L4
           gen2GroupKeyIndexToPressureGroupIndexMap.Add(44, 2);       // B6
           gen2GroupKeyIndexToPressureGroupIndexMap.Add(45, 2);       // W2

           //
           // Create the chip inlets.
           //
           Dictionary<int, ChipInlet> gen1InletIndexMap = new Dictionary<int, ChipInlet>();
           // Working maps for the loop below. gen1InletIndexMap finds an inlet by Gen1 index for
           // the isolation groups built later. The other two make each Gen2 index or pressure
           // index yield a single shared group object, created the first time that index is seen.
           Dictionary<int, ChipInletValveGroup> valveGroupIndexMap = new Dictionary<int, ChipInletValveGroup>();
           Dictionary<int, ChipInletPressureGroup> pressureGroupIndexMap = new Dictionary<int, ChipInletPressureGroup>();
           // One pass per Gen1 index, 266 in all. Each pass creates one inlet and files it under
           // its Gen2 valve group and its pressure group, creating either group on first use.
           // Within this loop, every inlet therefore joins exactly one valve group and one
           // pressure group.
           foreach (KeyValuePair<int, int> entry in gen1GroupToGen2GroupMap)
           {
              // Create the chip inlet.
              ChipInlet inlet = new ChipInlet();
              // The Gen1 name becomes the inlet's Name here, and it is the name the later Find
              // calls for ACCU1 and ACCU2 match against.
              inlet.Name = gen1GroupIndexToNameMap[entry.Key];
              // Index is the decimal string of the Gen1 index, for example 166 for ACCU2;
              // AliasInlet and both AddValveGroup overloads find inlets by comparing against this
              // string.
              inlet.Index = entry.Key.ToString();
              // Only names starting with S are rewritten; B, W, L and ACCU names stay as they are
              // in the Gen1 table.
              if (inlet.Name.StartsWith("S"))
              {
                 // Obtain the tube number.
                 int inletNumber = int.Parse(inlet.Name.Substring(1));
                 // Nine inlets make one C block. S13 gives (13-1)/9 = 1 and (13-1)%9 = 3, so the
                 // name becomes C2.4; S36 gives 3 and 8, hence C4.9; S1 gives C1.1. int.Parse
                 // throws FormatException on a name starting with S whose remainder is not an
                 // integer.
                 int i = (inletNumber - 1) / 9;                           // for S1 to S9, i = 0, for S10 to S18, i = 1, and so on
                 int j = (inletNumber - 1) % 9;
                 inlet.Name = String.Format("C{0}.{1}", i + 1, j + 1);    // change the inlet name from SX to CY.X
              }
              // The inlet goes into the inherited inlets list before grouping, and the same object
              // is then shared by that list and every group it joins.
              inlets.Add(inlet);
              gen1InletIndexMap.Add(entry.Key, inlet);

              // Create the chip inlet valve group.
              ChipInletValveGroup valveGroup;
              // Several Gen1 indexes share a Gen2 index, so the first one creates the group and
              // later ones reuse it; for 42 (W1), 16 inlets end up in one group.
              if (valveGroupIndexMap.ContainsKey(entry.Value))
                 valveGroup = valveGroupIndexMap[entry.Value];
              else
              {
                 valveGroup = new ChipInletValveGroup();
                 // The Gen2 name lookup runs only when the group is first created, so it happens
                 // once per distinct Gen2 index.
                 valveGroup.Name = gen2GroupIndexToNameMap[entry.Value];
                 // Same C renaming as for inlets. Each S Gen2 index has a single Gen1 inlet, so
                 // the group and its inlet end up with the same C name; for example, group S7 and
                 // inlet S7 both become C1.7.
                 if (valveGroup.Name.StartsWith("S"))
                 {
                    int groupNumber = int.Parse(valveGroup.Name.Substring(1));
                    int i = (groupNumber - 1) / 9;                               // for S1 to S9, i = 0, for S10 to S18, i = 1, and so on
                    int j = (groupNumber - 1) % 9;
                    valveGroup.Name = String.Format("C{0}.{1}", i + 1, j + 1);   // change the group name from SX to CY.X
                 }
                 // The group is recorded in the map and appended to the inherited groups list
                 // together, so the list holds each valve group once.
                 valveGroupIndexMap.Add(entry.Value, valveGroup);
                 groups.Add(valveGroup);    // note that a group added to the chip's collection of groups does not mean that it was added
                                            // to the collection of groups of the mating carrier
              }

              // Create the chip inlet pressure group.
              ChipInletPressureGroup pressureGroup;
              // The pressure index is looked up again on the next lines. The first Gen2 index that
              // reaches pressure index n creates and records the group, so at most five pressure
              // groups, P0 to P4, exist.
              if (pressureGroupIndexMap.ContainsKey(gen2GroupKeyIndexToPressureGroupIndexMap[entry.Value]))
                 pressureGroup = pressureGroupIndexMap[gen2GroupKeyIndexToPressureGroupIndexMap[entry.Value]];
              else
              {
                 pressureGroup = new ChipInletPressureGroup();
                 // The name is P followed by the pressure index, for example P3 for Gen2 index 52
                 // (B2).
                 pressureGroup.Name = "P" + gen2GroupKeyIndexToPressureGroupIndexMap[entry.Value];
                 pressureGroupIndexMap.Add(gen2GroupKeyIndexToPressureGroupIndexMap[entry.Value], pressureGroup);
                 // Pressure groups go into the same groups list as valve groups, placed in the
                 // order in which they are first needed.
                 groups.Add(pressureGroup);
              }

              // Add the inlet to the valve group and to the pressure group.
              valveGroup.Inlets.Add(inlet);
              // Both groups hold the same inlet object, so a later change to it, such as a
              // FunctionalName set by AliasInlet, is visible through every group.
              pressureGroup.Inlets.Add(inlet);
           }

           //
           // Create a few single inlet groups for easy carrier mating.
           //

           ChipInletAccumulatorGroup acc2Group = new ChipInletAccumulatorGroup();
           // The accumulator group takes the first inlet whose Name is ACCU2, the inlet created
           // for Gen1 index 166. The match works because the loop leaves ACCU names unchanged.
           acc2Group.Name = "ACCU2";
           acc2Group.Inlets.Add(inlets.Find(delegate (ChipInlet c) { return c.Name == "ACCU2"; }));
           groups.Add(acc2Group);

           // Built the same way for ACCU1, Gen1 index 32, so that inlet sits in its valve group,
           // in pressure group P0 and in this group.
           ChipInletAccumulatorGroup acc1Group = new ChipInletAccumulatorGroup();
           acc1Group.Name = "ACCU1";
           acc1Group.Inlets.Add(inlets.Find(delegate (ChipInlet c) { return c.Name == "ACCU1"; }));
           groups.Add(acc1Group);

           // Isolation groups select by Gen2 index rather than by name: every Gen1 entry whose
           // value is 55 joins L1. In the table only Gen1 index 31 maps to 55, so this group holds
           // one inlet. That inlet also belongs to the L1 valve group built in the loop, so groups
           // then contains two groups named L1 of different types.
           ChipInletIsolationGroup l1Group = new ChipInletIsolationGroup();
           l1Group.Name = "L1";
           foreach (KeyValuePair<int, int> entry in gen1GroupToGen2GroupMap)
              if (entry.Value == 55) l1Group.Inlets.Add(gen1InletIndexMap[entry.Key]);
           groups.Add(l1Group);

           // L2 collects Gen2 index 56, which only Gen1 index 33 reaches.
           ChipInletIsolationGroup l2Group = new ChipInletIsolationGroup();
           l2Group.Name = "L2";
           foreach (KeyValuePair<int, int> entry in gen1GroupToGen2GroupMap)
              if (entry.Value == 56) l2Group.Inlets.Add(gen1InletIndexMap[entry.Key]);
           groups.Add(l2Group);

           // L3 collects Gen2 index 54, which only Gen1 index 167 reaches; that inlet is also the
           // sole member of pressure group P4.
           ChipInletIsolationGroup l3Group = new ChipInletIsolationGroup();
           l3Group.Name = "L3";
           foreach (KeyValuePair<int, int> entry in gen1GroupToGen2GroupMap)
              if (entry.Value == 54) l3Group.Inlets.Add(gen1InletIndexMap[entry.Key]);
           groups.Add(l3Group);

           // L4 collects Gen2 index 57, which only Gen1 index 165 reaches.
           ChipInletIsolationGroup l4Group = new ChipInletIsolationGroup();
           l4Group.Name = "L4";
           foreach (KeyValuePair<int, int> entry in gen1GroupToGen2GroupMap)
              if (entry.Value == 57) l4Group.Inlets.Add(gen1InletIndexMap[entry.Key]);
           groups.Add(l4Group);
        }

        /// <summary>
        /// Sets the FunctionalName of the inlet whose Index equals inletIndex written as a string,
        /// that is, its Gen1 index. DeleteUnaliasedInlets keeps inlets by FunctionalName,
        /// RenameSingleInletGroups copies it into group names, and AddSingleValveGroups prefers it
        /// as a group name, so aliases need to be set before those run. An index with no inlet
        /// makes Find return null, and the assignment then throws NullReferenceException.
        /// </summary>
        protected void AliasInlet(int inletIndex, String name)
        {
           ChipInlet inlet = inlets.Find(delegate (ChipInlet c) { return c.Index == inletIndex.ToString(); });
           inlet.FunctionalName = name;
        }

        /// <summary>
        /// Adds a new valve group holding one inlet, found by Gen1 index as in AliasInlet. The
        /// inlet stays in every group it already belongs to, and the name is not checked against
        /// existing groups, so reusing a name gives two groups with that name.
        /// </summary>
        protected void AddValveGroup(String name, int inletIndex)
        {
           ChipInletValveGroup valveGroup = new ChipInletValveGroup();
           valveGroup.Name = name;
           valveGroup.Inlets.Add(inlets.Find(delegate (ChipInlet inlet) { return inlet.Index == inletIndex.ToString(); }));
           groups.Add(valveGroup);
        }

        /// <summary>
        /// Array form: one new group containing the inlet for each listed Gen1 index, in array
        /// order. A repeated index adds the same inlet twice, and an empty array gives an empty
        /// group, which DeleteUnaliasedInlets would later remove.
        /// </summary>
        protected void AddValveGroup(String name, int[] inletIndexes)
        {
           ChipInletValveGroup valveGroup = new ChipInletValveGroup();
           valveGroup.Name = name;
           // Find runs immediately inside each iteration, so each lookup uses the current value of
           // i.
           foreach (int i in inletIndexes)
              valveGroup.Inlets.Add(inlets.Find(delegate (ChipInlet inlet) { return inlet.Index == i.ToString(); }));
           groups.Add(valveGroup);
        }

        /// <summary>
        /// Prunes everything without a FunctionalName: first the chip's inlet list, then each
        /// group's members, then every group left with no inlets. The order matters, because a
        /// group only becomes empty once its members are gone. For example, P4 holds only the L3
        /// inlet, so if Gen1 index 167 was never aliased, P4 and the L3 valve and isolation groups
        /// all disappear.
        /// </summary>
        protected void DeleteUnaliasedInlets()
        {
           // Null and empty string are treated alike, so an alias set to an empty string does not
           // keep an inlet.
           inlets.RemoveAll(delegate (ChipInlet inlet) { return String.IsNullOrEmpty(inlet.FunctionalName); });
           // The foreach only changes each group's member list, not the groups list itself, so the
           // enumeration stays valid; groups is modified only after the loop ends.
           foreach(ChipInletGroup group in groups)
               group.Inlets.RemoveAll(delegate (ChipInlet inlet) { return String.IsNullOrEmpty(inlet.FunctionalName); });
           // Removes empty groups of any type, including the accumulator, isolation and pressure
           // groups built in the constructor.
           groups.RemoveAll(delegate (ChipInletGroup g) { return g.Inlets.Count == 0; });
        }

        /// <summary>
        /// Adds a one-inlet valve group for every carrier input that, after mating, leads to
        /// exactly one chip inlet. The group is named after that inlet's FunctionalName or, when
        /// that is null or empty, after its Name, for example C1.7 for an unaliased S7 inlet.
        /// Inputs that reach zero or several inlets get no group. Each call adds new groups without
        /// checking for existing ones, so calling it twice yields duplicates.
        /// </summary>
        protected void AddSingleValveGroups(Carrier targetCarrier)
        {
            // This function must be called after the aliases have been defined in the chip class.
            targetCarrier.Mate(this);
            // This local list shadows the inherited inlets field for the rest of the method and is
            // reused for every carrier input.
            List<ChipInlet> inlets = new List<ChipInlet>();
            String groupName;
            // Every input is examined once, and the order of Inputs decides the order in which the
            // new groups are appended to groups.
            foreach (CarrierInput ci in targetCarrier.Inputs)
            {
                // Clearing is required because CollectChipInlets only appends; without it, inlets
                // found for earlier inputs would push the count above one.
                inlets.Clear();
                // Gathers the distinct chip inlets reachable from this input.
                CollectChipInlets(ci, inlets);
                if (inlets.Count == 1)
                {
                    // The group copies the alias string now, so an alias set after this call does
                    // not reach the group name.
                    if (!String.IsNullOrEmpty(inlets[0].FunctionalName))
                        groupName = inlets[0].FunctionalName;
                    else
                        groupName = inlets[0].Name;
                    // The new group shares the inlet object with the groups it already belongs to;
                    // the inlet is not removed from any of them.
                    ChipInletValveGroup valveGroup = new ChipInletValveGroup();
                    valveGroup.Name = groupName;
                    valveGroup.Inlets.Add(inlets[0]);
                    groups.Add(valveGroup);
                }
            }
        }

        /// <summary>
        /// Walks the pneumatic device tree under parentDevice depth first and appends every
        /// ChipInlet it finds to inlets, skipping ones already present. A ChipInlet is treated as a
        /// leaf, and a SingleInputMultipleOutputPneumaticDevice is expanded into its ChildDevices.
        /// Any other device, and null, adds nothing. The list is appended to and never cleared, so
        /// resetting it is the caller's job.
        /// </summary>
        protected void CollectChipInlets(PneumaticDevice parentDevice, List<ChipInlet> inlets)
        {
            // The ChipInlet test comes first, so reaching a ChipInlet ends the descent along that
            // branch.
            if (parentDevice is ChipInlet)
            {
                // Contains keeps each inlet once when two branches reach it, so a count of one in
                // AddSingleValveGroups means one distinct inlet.
                if (!inlets.Contains(parentDevice as ChipInlet))
                    inlets.Add(parentDevice as ChipInlet);
            }
            else if (parentDevice is SingleInputMultipleOutputPneumaticDevice)
            {
                // Each child is visited with a recursive call, so the recursion goes as deep as
                // the tree does.
                List<PneumaticDevice> childDevices = (parentDevice as SingleInputMultipleOutputPneumaticDevice).ChildDevices;
                childDevices.ForEach(d => CollectChipInlets(d, inlets));
            }
        }

        /// <summary>
        /// Mates the carrier, finds the input named carrierInput, and adds one valve group named
        /// groupName holding every distinct chip inlet reachable from it; those inlets keep their
        /// other groups. If no input has that name, Find returns null, CollectChipInlets adds
        /// nothing for null, and an empty group is added, which DeleteUnaliasedInlets would later
        /// remove.
        /// </summary>
        protected void AddValveGroupByCarrierInput(Carrier targetCarrier, String carrierInput, String groupName)
        {
            targetCarrier.Mate(this);
            // The first input whose Name matches exactly is used, and the string comparison is
            // case-sensitive.
            CarrierInput ci = targetCarrier.Inputs.Find(d => d.Name == carrierInput);
            // Local list that shadows the inherited inlets field inside this method, as in
            // AddSingleValveGroups.
            List<ChipInlet> inlets = new List<ChipInlet>();
            CollectChipInlets(ci, inlets);
            ChipInletValveGroup valveGroup = new ChipInletValveGroup();
            valveGroup.Name = groupName;
            // AddRange keeps the order in which the depth-first walk found the inlets.
            valveGroup.Inlets.AddRange(inlets);
            groups.Add(valveGroup);
        }

        /// <summary>
        /// Renames every group of any type that holds exactly one inlet with a non-empty
        /// FunctionalName, giving it that alias; groups with zero or several inlets keep their
        /// names. Traced from the constructor, this covers the S valve groups, both ACCU groups,
        /// the L valve and isolation groups and pressure group P4. Groups that share one inlet,
        /// such as the ACCU1 valve group and the ACCU1 accumulator group, end up with the same
        /// name.
        /// </summary>
        protected void RenameSingleInletGroups()
        {
            String aliasedName;
            // Only the Name of each group changes, not the groups list, so modifying groups inside
            // this foreach is allowed.
            foreach (ChipInletGroup cig in groups)
            {
                if (cig.Inlets.Count == 1)
                {
                    aliasedName = cig.Inlets[0].FunctionalName;
                    if (!String.IsNullOrEmpty(aliasedName))
                        cig.Name = aliasedName;
                }
            }
        }

        /// <summary>
        /// Renames the first ChipInletValveGroup named oldName. The type test leaves isolation and
        /// accumulator groups of the same name untouched: RenameValveGroup("L1", ...) changes the
        /// L1 valve group but not the L1 isolation group. If several valve groups share the name,
        /// only the first is renamed. With no match, Find returns null and setting Name throws
        /// NullReferenceException.
        /// </summary>
        protected void RenameValveGroup(String oldName, String newName)
        {
            // The name comparison is exact and case-sensitive, so oldName must match the current
            // name, for example C1.7 rather than S7 for a renamed S group.
            ChipInletGroup valveGroup = groups.Find(g => g is ChipInletValveGroup && g.Name == oldName);
            valveGroup.Name = newName;
        }
    }
}
