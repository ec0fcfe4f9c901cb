/*
 * Builds one fixed carrier layout entirely in its constructor, as a tree of linked pneumatic
 * devices. Two accumulators and their outputs are wired first. Three lookup tables then drive a
 * loop that turns each numbered output into an output device, placed under a well or reservoir,
 * placed under a shared input. The two outputs whose names start with "V" become standalone vents
 * instead. A second pass finds the created inputs and wells by name, gives each a rectangle, and
 * renames the S-named inputs, wells and outputs into four C grids. That pass matches the names the
 * loop created, so a name change in the tables must be mirrored there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace Gen2Instrument
{
    /// <summary>
    /// Every device is created and linked inside the constructor. The class adds no members of its
    /// own, so its whole layout lives in the base collections ownedDevices, inputs, Inputs and
    /// Outputs, which are filled or searched here.
    /// </summary>
    public class Gen2Carrier : Carrier
    {
        /// <summary>
        /// base() runs before this body, so whatever the base sets up is in place before the body
        /// starts adding to its collections.
        /// </summary>
        public Gen2Carrier()
            : base()
        {
            this.name = "Gen2Carrier";
            this.displayName = "Gen2";
            // Outer extent of the carrier, 127.5 by 85.4. Every rectangle given to an input below
            // stays inside it: the widest reaches x 124.15 (W2) and the lowest reaches y 83.16
            // (bottom row of the C3 and C4 grids).
            boundingBox = new System.Windows.Rect(0, 0, 127.5, 85.4);

            // accumulators
            CarrierAccumulator acc = new CarrierAccumulator() { Name = "ACCU1" };
            // Each device goes into ownedDevices as soon as it is created, including the outputs,
            // wells and vents made in the loop below. The carrier therefore holds every device it
            // builds, not only the top-level ones.
            this.ownedDevices.Add(acc);
            // Rectangle from two corners: x 52 to 76 and y 2.26 to 15.67, which is 24 wide and
            // 13.41 tall. It sits between the C1 grid (ending at x 50.3) and the C2 grid (starting
            // at x 77.15).
            acc.BoundingBox = new Rect(new System.Windows.Point(52, 2.26), new System.Windows.Point(76, 15.67));
            // Index "32" is one of the two numbers missing from the keys of the output-to-input
            // table below, so the loop never creates a second device for it. ACCU2 uses the other
            // gap, 166.
            CarrierOutput output = new CarrierOutput() { Name = "ACCU1", Index = "32" };
            this.ownedDevices.Add(output);
            // Parent and child links are set in both directions; the loop below keeps the same
            // two-way rule for input, well and output.
            output.ParentDevice = acc;
            acc.ChildDevices.Add(output);
            // The accumulator itself goes into inputs, with its output directly beneath it and no
            // well in between, unlike every chain the loop builds.
            inputs.Add(acc);

            // The second accumulator reuses the acc and output variables. The first pair is
            // already stored in the collections, so overwriting the locals loses nothing.
            acc = new CarrierAccumulator() { Name = "ACCU2" };
            this.ownedDevices.Add(acc);
            // Same 24 by 13.41 box as ACCU1, moved down to start at y 69.66, level with the top of
            // the C3 and C4 grids.
            acc.BoundingBox = new Rect(new System.Windows.Point(52, 69.66), new System.Windows.Point(76, 83.07));
            output = new CarrierOutput() { Name = "ACCU2", Index = "166" };
            this.ownedDevices.Add(output);
            output.ParentDevice = acc;
            acc.ChildDevices.Add(output);
            inputs.Add(acc);

            // These values lie far outside the real input indices, which run from 0 to 57 in the
            // tables below. They appear only as the input index for outputs 99 and 233 and as keys
            // of the input-name table.
            int numWells = 1000;
            // The three tables below are joined on two keys. An output number (0 to 267) selects
            // both an input index and a well name, and that input index then selects the input's
            // name; for output 0 this gives input 42, well "W1.4" and input "W1". Every key of the
            // first table must also exist in the well-name table, and every input index reached by
            // a non-vent entry must exist in the input-name table, or the loop throws
            // KeyNotFoundException.
            int numReservoirsAndAccumulators = 2000;

            // used to lookup input index by output index
            Dictionary<int, int> inputIndexByOutputIndex = new Dictionary<int, int> {
                {0, 42},
                {1, 52},
                {2, 46},
                {3, 46},
                {4, 52},
                {5, 43},
                {6, 43},
                {7, 42},
                {8, 52},
                {9, 46},
                {10, 46},
                {11, 52},
                {12, 23},
                {13, 43},
                {14, 22},
                {15, 43},
                {16, 21},
                {17, 42},
                {18, 52},
                {19, 46},
                {20, 46},
                {21, 24},
                {22, 20},
                {23, 28},
                {24, 52},
                {25, 43},
                {26, 43},
                {27, 42},
                {28, 25},
                {29, 26},
                {30, 27},
                {31, 55},
                {33, 56},
                {34, 30},
                {35, 31},
                {36, 32},
                {37, 45},
                {38, 44},
                {39, 44},
                {40, 53},
                {41, 29},
                {42, 37},
                {43, 33},
                {44, 47},
                {45, 47},
                {46, 53},
                {47, 45},
                {48, 36},
                {49, 44},
                {50, 35},
                {51, 44},
                {52, 34},
                {53, 53},
                {54, 47},
                {55, 47},
                {56, 53},
                {57, 45},
                {58, 44},
                {59, 44},
                {60, 53},
                {61, 47},
                {62, 47},
                {63, 53},
                {64, 45},
                {65, 44},
                {66, 44},
                {67, 53},
                {68, 47},
                {69, 47},
                {70, 53},
                {71, 45},
                {72, 44},
                {73, 44},
                {74, 53},
                {75, 47},
                {76, 47},
                {77, 53},
                {78, 45},
                {79, 44},
                {80, 44},
                {81, 53},
                {82, 47},
                {83, 47},
                {84, 53},
                {85, 45},
                {86, 44},
                {87, 44},
                {88, 53},
                {89, 47},
                {90, 47},
                {91, 53},
                {92, 45},
                {93, 44},
                {94, 44},
                {95, 53},
                {96, 47},
                {97, 47},
                {98, 53},
                {99, numWells},
                {100, 53},
                {101, 47},
                {102, 47},
                {103, 53},
                {104, 44},
                {105, 44},
                {106, 45},
                {107, 53},
                {108, 47},
                {109, 47},
                {110, 53},
                {111, 44},
                {112, 44},
                {113, 45},
                {114, 53},
                {115, 47},
                {116, 47},
                {117, 53},
                {118, 44},
                {119, 44},
                {120, 45},
                {121, 53},
                {122, 47},
                {123, 47},
                {124, 53},
                {125, 44},
                {126, 44},
                {127, 45},
                {128, 53},
                {129, 47},
                {130, 47},
                {131, 53},
                {132, 44},
                {133, 44},
                {134, 45},
                {135, 53},
                {136, 47},
                {137, 47},
                {138, 53},
                {139, 44},
                {140, 44},
                {141, 45},
                {142, 53},
                {143, 47},
                {144, 47},
                {145, 53},
                {146, 11},
                {147, 44},
                {148, 10},
                {149, 44},
                {150, 9},
                {151, 45},
                {152, 53},
                {153, 47},
                {154, 47},
                {155, 14},
                {156, 13},
                {157, 12},
                {158, 53},
                {159, 44},
                {160, 44},
                {161, 45},
                {162, 17},
                {163, 16},
                {164, 15},
                {165, 57},
                {167, 54},
                {168, 2},
                {169, 1},
                {170, 0},
                {171, 42},
                {172, 43},
                {173, 43},
                {174, 52},
                {175, 5},
                {176, 4},
                {177, 3},
                {178, 46},
                {179, 46},
                {180, 52},
                {181, 42},
                {182, 8},
                {183, 43},
                {184, 7},
                {185, 43},
                {186, 6},
                {187, 52},
                {188, 46},
                {189, 46},
                {190, 52},
                {191, 42},
                {192, 43},
                {193, 43},
                {194, 52},
                {195, 46},
                {196, 46},
                {197, 52},
                {198, 42},
                {199, 43},
                {200, 43},
                {201, 52},
                {202, 46},
                {203, 46},
                {204, 52},
                {205, 42},
                {206, 43},
                {207, 43},
                {208, 52},
                {209, 46},
                {210, 46},
                {211, 52},
                {212, 42},
                {213, 43},
                {214, 43},
                {215, 52},
                {216, 46},
                {217, 46},
                {218, 52},
                {219, 42},
                {220, 43},
                {221, 43},
                {222, 52},
                {223, 46},
                {224, 46},
                {225, 52},
                {226, 42},
                {227, 43},
                {228, 43},
                {229, 52},
                {230, 46},
                {231, 46},
                {232, 52},
                {233, numReservoirsAndAccumulators},
                {234, 52},
                {235, 46},
                {236, 46},
                {237, 52},
                {238, 43},
                {239, 43},
                {240, 42},
                {241, 52},
                {242, 46},
                {243, 46},
                {244, 52},
                {245, 43},
                {246, 43},
                {247, 42},
                {248, 52},
                {249, 46},
                {250, 46},
                {251, 52},
                {252, 43},
                {253, 43},
                {254, 42},
                {255, 52},
                {256, 46},
                {257, 46},
                {258, 52},
                {259, 43},
                {260, 43},
                {261, 42},
                {262, 52},
                {263, 46},
                {264, 46},
                {265, 52},
                {266, 43},
                {267, 43}
            };

            // used to lookup well name by index
            Dictionary<int, string> wellByOutputIndex = new Dictionary<int, string> {
                {0, "W1.4"},
                {1, "B2.19"},
                {2, "B3.3"},
                {3, "B3.19"},
                {4, "B2.3"},
                {5, "B1.19"},
                {6, "B1.3"},
                {7, "W1.3"},
                {8, "B2.18"},
                {9, "B3.2"},
                {10, "B3.18"},
                {11, "B2.2"},
                {12, "S7"},
                {13, "B1.18"},
                {14, "S8"},
                {15, "B1.2"},
                {16, "S9"},
                {17, "W1.2"},
                {18, "B2.17"},
                {19, "B3.1"},
                {20, "B3.17"},
                {21, "S4"},
                {22, "S5"},
                {23, "S6"},
                {24, "B2.1"},
                {25, "B1.17"},
                {26, "B1.1"},
                {27, "W1.1"},
                {28, "S1"},
                {29, "S2"},
                {30, "S3"},
                {31, "L1"},
                {32, "ACCU1"},
                {33, "L2"},
                {34, "S10"},
                {35, "S11"},
                {36, "S12"},
                {37, "W2.1"},
                {38, "B6.17"},
                {39, "B6.1"},
                {40, "B5.17"},
                {41, "S13"},
                {42, "S14"},
                {43, "S15"},
                {44, "B4.1"},
                {45, "B4.17"},
                {46, "B5.1"},
                {47, "W2.2"},
                {48, "S16"},
                {49, "B6.18"},
                {50, "S17"},
                {51, "B6.2"},
                {52, "S18"},
                {53, "B5.18"},
                {54, "B4.2"},
                {55, "B4.18"},
                {56, "B5.2"},
                {57, "W2.3"},
                {58, "B6.19"},
                {59, "B6.3"},
                {60, "B5.19"},
                {61, "B4.3"},
                {62, "B4.19"},
                {63, "B5.3"},
                {64, "W2.4"},
                {65, "B6.20"},
                {66, "B6.4"},
                {67, "B5.20"},
                {68, "B4.4"},
                {69, "B4.20"},
                {70, "B5.4"},
                {71, "W2.5"},
                {72, "B6.21"},
                {73, "B6.5"},
                {74, "B5.21"},
                {75, "B4.5"},
                {76, "B4.21"},
                {77, "B5.5"},
                {78, "W2.6"},
                {79, "B6.22"},
                {80, "B6.6"},
                {81, "B5.22"},
                {82, "B4.6"},
                {83, "B4.22"},
                {84, "B5.6"},
                {85, "W2.7"},
                {86, "B6.23"},
                {87, "B6.7"},
                {88, "B5.23"},
                {89, "B4.7"},
                {90, "B4.23"},
                {91, "B5.7"},
                {92, "W2.8"},
                {93, "B6.24"},
                {94, "B6.8"},
                {95, "B5.24"},
                {96, "B4.8"},
                {97, "B4.24"},
                {98, "B5.8"},
                {99, "V2"},
                {100, "B5.9"},
                {101, "B4.25"},
                {102, "B4.9"},
                {103, "B5.25"},
                {104, "B6.9"},
                {105, "B6.25"},
                {106, "W2.9"},
                {107, "B5.10"},
                {108, "B4.26"},
                {109, "B4.10"},
                {110, "B5.26"},
                {111, "B6.10"},
                {112, "B6.26"},
                {113, "W2.10"},
                {114, "B5.11"},
                {115, "B4.27"},
                {116, "B4.11"},
                {117, "B5.27"},
                {118, "B6.11"},
                {119, "B6.27"},
                {120, "W2.11"},
                {121, "B5.12"},
                {122, "B4.28"},
                {123, "B4.12"},
                {124, "B5.28"},
                {125, "B6.12"},
                {126, "B6.28"},
                {127, "W2.12"},
                {128, "B5.13"},
                {129, "B4.29"},
                {130, "B4.13"},
                {131, "B5.29"},
                {132, "B6.13"},
                {133, "B6.29"},
                {134, "W2.13"},
                {135, "B5.14"},
                {136, "B4.30"},
                {137, "B4.14"},
                {138, "B5.30"},
                {139, "B6.14"},
                {140, "B6.30"},
                {141, "W2.14"},
                {142, "B5.15"},
                {143, "B4.31"},
                {144, "B4.15"},
                {145, "B5.31"},
                {146, "S30"},
                {147, "B6.15"},
                {148, "S29"},
                {149, "B6.31"},
                {150, "S28"},
                {151, "W2.15"},
                {152, "B5.16"},
                {153, "B4.32"},
                {154, "B4.16"},
                {155, "S33"},
                {156, "S32"},
                {157, "S31"},
                {158, "B5.32"},
                {159, "B6.16"},
                {160, "B6.32"},
                {161, "W2.16"},
                {162, "S36"},
                {163, "S35"},
                {164, "S34"},
                {165, "L4"},
                {166, "ACCU2"},
                {167, "L3"},
                {168, "S27"},
                {169, "S26"},
                {170, "S25"},
                {171, "W1.16"},
                {172, "B1.16"},
                {173, "B1.32"},
                {174, "B2.16"},
                {175, "S24"},
                {176, "S23"},
                {177, "S22"},
                {178, "B3.32"},
                {179, "B3.16"},
                {180, "B2.32"},
                {181, "W1.15"},
                {182, "S21"},
                {183, "B1.15"},
                {184, "S20"},
                {185, "B1.31"},
                {186, "S19"},
                {187, "B2.15"},
                {188, "B3.31"},
                {189, "B3.15"},
                {190, "B2.31"},
                {191, "W1.14"},
                {192, "B1.14"},
                {193, "B1.30"},
                {194, "B2.14"},
                {195, "B3.30"},
                {196, "B3.14"},
                {197, "B2.30"},
                {198, "W1.13"},
                {199, "B1.13"},
                {200, "B1.29"},
                {201, "B2.13"},
                {202, "B3.29"},
                {203, "B3.13"},
                {204, "B2.29"},
                {205, "W1.12"},
                {206, "B1.12"},
                {207, "B1.27"},
                {208, "B2.12"},
                {209, "B3.28"},
                {210, "B3.12"},
                {211, "B2.28"},
                {212, "W1.11"},
                {213, "B1.11"},
                {214, "B1.28"},
                {215, "B2.11"},
                {216, "B3.27"},
                {217, "B3.11"},
                {218, "B2.27"},
                {219, "W1.10"},
                {220, "B1.10"},
                {221, "B1.26"},
                {222, "B2.10"},
                {223, "B3.26"},
                {224, "B3.10"},
                {225, "B2.26"},
                {226, "W1.9"},
                {227, "B1.9"},
                {228, "B1.25"},
                {229, "B2.9"},
                {230, "B3.25"},
                {231, "B3.9"},
                {232, "B2.25"},
                {233, "V1"},
                {234, "B2.24"},
                {235, "B3.8"},
                {236, "B3.24"},
                {237, "B2.8"},
                {238, "B1.24"},
                {239, "B1.8"},
                {240, "W1.8"},
                {241, "B2.23"},
                {242, "B3.7"},
                {243, "B3.23"},
                {244, "B2.7"},
                {245, "B1.23"},
                {246, "B1.7"},
                {247, "W1.7"},
                {248, "B2.22"},
                {249, "B3.6"},
                {250, "B3.22"},
                {251, "B2.6"},
                {252, "B1.22"},
                {253, "B1.6"},
                {254, "W1.6"},
                {255, "B2.21"},
                {256, "B3.5"},
                {257, "B3.21"},
                {258, "B2.5"},
                {259, "B1.21"},
                {260, "B1.5"},
                {261, "W1.5"},
                {262, "B2.20"},
                {263, "B3.4"},
                {264, "B3.20"},
                {265, "B2.4"},
                {266, "B1.20"},
                {267, "B1.4"}
            };

            // used to lookup input name by input index
            Dictionary<int, string> inputByOutputIndex = new Dictionary<int, string> {
                {42, "W1"},
                {43, "B1"},
                {52, "B2"},
                {46, "B3"},
                {55, "L1"},
                {54, "L3"},
                {47, "B4"},
                {53, "B5"},
                {44, "B6"},
                {45, "W2"},
                {56, "L2"},
                {57, "L4"},
                {41, "ACCU1"},
                {40, "ACCU2"},
                {25, "S1"},
                {26, "S2"},
                {27, "S3"},
                {24, "S4"},
                {20, "S5"},
                {28, "S6"},
                {23, "S7"},
                {22, "S8"},
                {21, "S9"},
                {30, "S10"},
                {31, "S11"},
                {32, "S12"},
                {29, "S13"},
                {37, "S14"},
                {33, "S15"},
                {36, "S16"},
                {35, "S17"},
                {34, "S18"},
                {6, "S19"},
                {7, "S20"},
                {8, "S21"},
                {3, "S22"},
                {4, "S23"},
                {5, "S24"},
                {0, "S25"},
                {1, "S26"},
                {2, "S27"},
                {9, "S28"},
                {10, "S29"},
                {11, "S30"},
                {12, "S31"},
                {13, "S32"},
                {14, "S33"},
                {15, "S34"},
                {16, "S35"},
                {17, "S36"},
                {numWells, "V1"},
                {numReservoirsAndAccumulators, "V2"}
            };

            // used to store the created inputs by input index
            Dictionary<int, CarrierInput> inputByInputIndex = new Dictionary<int, CarrierInput>();

            // Walks every output number in the first table. Dictionary enumeration order is not a
            // documented guarantee, so the order in which inputs are created and added to Inputs
            // follows that enumeration. The bounding-box pass below finds everything by name and
            // does not depend on that order.
            foreach (KeyValuePair<int, int> outputDictionary in inputIndexByOutputIndex)
            {
                // Names starting with "V" (output 99, "V2", and output 233, "V1") become vents.
                // The check is on the well name, so the input tables are never consulted for those
                // two outputs.
                if (!wellByOutputIndex[outputDictionary.Key].StartsWith("V"))
                {
                    // The output takes the well name and its own number as a string; for example,
                    // output 27 becomes an output named "W1.1" with Index "27". The S-named
                    // outputs are renamed later.
                    CarrierOutput outputDevice = new CarrierOutput() { Name = wellByOutputIndex[outputDictionary.Key], Index = outputDictionary.Key.ToString() };
                    this.ownedDevices.Add(outputDevice);
                    CarrierWell well;

                    // The output name equals the well name, so an "L" prefix (L1 to L4, from
                    // outputs 31, 33, 165 and 167) selects a reservoir, and every other name gives
                    // a plain well.
                    if (outputDevice.Name.StartsWith("L"))
                    {
                        // The reservoir is held in a CarrierWell variable, so the later code that
                        // casts ChildDevices[0] to CarrierWell also finds it for the L inputs.
                        well = new CarrierReservoir() { Name = wellByOutputIndex[outputDictionary.Key] };
                    }
                    else
                    {
                        well = new CarrierWell() { Name = wellByOutputIndex[outputDictionary.Key] };
                    }

                    this.ownedDevices.Add(well);
                    CarrierInput input;
                    // Several outputs share one input index, so each input is created once and
                    // then reused. Outputs 1, 4, 8 and 11 all map to 52: the B2 input is built on
                    // the first of them, and the later ones only add wells under it. This is how
                    // the B inputs collect the 32 wells and W1 and W2 the 16 wells that the name
                    // lookups below expect.
                    if (inputByInputIndex.ContainsKey(outputDictionary.Value))
                    {
                        input = inputByInputIndex[outputDictionary.Value];
                    }
                    else
                    {
                        // A new input takes its name from the input-name table; for example, index
                        // 25 gives "S1". It is registered in three places: ownedDevices, the local
                        // cache keyed by index, and Inputs.
                        input = new CarrierInput() { Name = inputByOutputIndex[outputDictionary.Value] };
                        this.ownedDevices.Add(input);
                        // The cache is keyed by index, not by name, which is what makes the reuse
                        // above work. The S inputs are renamed later, but the cache is no longer
                        // used by then.
                        inputByInputIndex.Add(outputDictionary.Value, input);
                        this.Inputs.Add(input);
                    }
                    // The chain built here is input over well over output, linked both ways. The
                    // layout pass walks input.ChildDevices to reach the wells, so these links must
                    // exist before that pass runs.
                    input.ChildDevices.Add(well);
                    well.ParentDevice = input;
                    well.ChildDevices.Add(outputDevice);
                    outputDevice.ParentDevice = well;
                }
                else
                {
                    // A vent gets only a name and an index, with no parent or child links, and it
                    // is not added to Inputs, so the name-based pass below never reaches it.
                    CarrierVent vent = new CarrierVent() { Name = wellByOutputIndex[outputDictionary.Key], Index = outputDictionary.Key.ToString() };
                    this.ownedDevices.Add(vent);
                }
            }

            #region Set bounding boxes

            // These locals are shared by every section of the layout pass. The lambdas capture the
            // variable name itself, not its current value, so each predicate must be used by First
            // before name is reassigned. Here First runs right after each assignment.
            Func<PneumaticDevice, bool> getChildrenWithName;
            CarrierInput currentInput;
            CarrierWell currentWell;
            string name;
            
            // First throws InvalidOperationException if no input has the name, so every name
            // searched for here must be in the input-name table and reached by at least one
            // output.
            Func<CarrierInput, bool> getInputWithName = (CarrierInput v) => { return v.Name == "B1"; };
            currentInput = Inputs.First(getInputWithName);
            // B1's box is 9 wide (9.81 to 18.81) and 71.99 tall, enough for two columns of sixteen
            // 4.5 wells (9 by 72).
            currentInput.BoundingBox = new Rect(new System.Windows.Point(9.81, 6.67), new System.Windows.Point(18.81, 78.66));
            // i runs from 1 to 32, building the names B1.1 to B1.32. A missing name makes First
            // throw. A child that is not a CarrierWell gives null from the as cast, and setting
            // BoundingBox on the next line then fails.
            for (int i = 1; i < 33; i++)
            {
                name = currentInput.Name + "." + i.ToString();
                getChildrenWithName = (v) => { return v.Name == name; };
                currentWell = currentInput.ChildDevices.First(getChildrenWithName) as CarrierWell;
                // Two-column grid filled row by row, starting at 0,0 rather than at the input's
                // corner. The column is (i-1)%2 and the row is (i-1)/2 with integer division, so i
                // = 1 sits at 0,0, i = 2 at 4.5,0, i = 3 at 0,4.5 and i = 32 at 4.5,67.5.
                currentWell.BoundingBox = new Rect((((i - 1) % 2) * 4.5), (((i - 1) / 2) * 4.5), 4.5, 4.5);
            }

            getInputWithName = (CarrierInput v) => { return v.Name == "B2"; };
            currentInput = Inputs.First(getInputWithName);
            // B2 sits directly right of B1, from 18.81 to 27.81, and gets the same 32-well grid.
            currentInput.BoundingBox = new Rect(new System.Windows.Point(18.81, 6.67), new System.Windows.Point(27.81, 78.66));
            for (int i = 1; i < 33; i++)
            {
                name = currentInput.Name + "." + i.ToString();
                getChildrenWithName = (v) => { return v.Name == name; };
                currentWell = currentInput.ChildDevices.First(getChildrenWithName) as CarrierWell;
                currentWell.BoundingBox = new Rect((((i - 1) % 2) * 4.5), (((i - 1) / 2) * 4.5), 4.5, 4.5);
            }

            getInputWithName = (CarrierInput v) => { return v.Name == "B3"; };
            currentInput = Inputs.First(getInputWithName);
            // B3 ends at x 36.8, which is where the C1 and C3 grids begin.
            currentInput.BoundingBox = new Rect(new System.Windows.Point(27.81, 6.67), new System.Windows.Point(36.8, 78.66));
            for (int i = 1; i < 33; i++)
            {
                name = currentInput.Name + "." + i.ToString();
                getChildrenWithName = (v) => { return v.Name == name; };
                currentWell = currentInput.ChildDevices.First(getChildrenWithName) as CarrierWell;
                currentWell.BoundingBox = new Rect((((i - 1) % 2) * 4.5), (((i - 1) / 2) * 4.5), 4.5, 4.5);
            }

            getInputWithName = (CarrierInput v) => { return v.Name == "B4"; };
            currentInput = Inputs.First(getInputWithName);
            // B4 to B6 mirror B1 to B3 on the right side, spanning 90.65 to 117.65. B4's left edge
            // meets the right edge of the C2 and C4 grids (77.15 + 3 × 4.5 = 90.65).
            currentInput.BoundingBox = new Rect(new System.Windows.Point(90.65, 6.67), new System.Windows.Point(99.65, 78.66));
            for (int i = 1; i < 33; i++)
            {
                name = currentInput.Name + "." + i.ToString();
                getChildrenWithName = (v) => { return v.Name == name; };
                currentWell = currentInput.ChildDevices.First(getChildrenWithName) as CarrierWell;
                currentWell.BoundingBox = new Rect((((i - 1) % 2) * 4.5), (((i - 1) / 2) * 4.5), 4.5, 4.5);
            }

            getInputWithName = (CarrierInput v) => { return v.Name == "B5"; };
            currentInput = Inputs.First(getInputWithName);
            currentInput.BoundingBox = new Rect(new System.Windows.Point(99.65, 6.67), new System.Windows.Point(108.65, 78.66));
            for (int i = 1; i < 33; i++)
            {
                name = currentInput.Name + "." + i.ToString();
                getChildrenWithName = (v) => { return v.Name == name; };
                currentWell = currentInput.ChildDevices.First(getChildrenWithName) as CarrierWell;
                currentWell.BoundingBox = new Rect((((i - 1) % 2) * 4.5), (((i - 1) / 2) * 4.5), 4.5, 4.5);
            }

            getInputWithName = (CarrierInput v) => { return v.Name == "B6"; };
            currentInput = Inputs.First(getInputWithName);
            currentInput.BoundingBox = new Rect(new System.Windows.Point(108.65, 6.67), new System.Windows.Point(117.65, 78.66));
            for (int i = 1; i < 33; i++)
            {
                name = currentInput.Name + "." + i.ToString();
                getChildrenWithName = (v) => { return v.Name == name; };
                currentWell = currentInput.ChildDevices.First(getChildrenWithName) as CarrierWell;
                currentWell.BoundingBox = new Rect((((i - 1) % 2) * 4.5), (((i - 1) / 2) * 4.5), 4.5, 4.5);
            }

            getInputWithName = (CarrierInput v) => { return v.Name == "W1"; };
            currentInput = Inputs.First(getInputWithName);
            // W1 is a single column 4.49 wide, left of B1. Its 16 wells stack downward from y 0 in
            // steps of 4.5, so W1.16 sits at 0,67.5.
            currentInput.BoundingBox = new Rect(new System.Windows.Point(3.31, 6.67), new System.Windows.Point(7.8, 78.66));
            for (int i = 1; i < 17; i++)
            {
                name = currentInput.Name + "." + i.ToString();
                getChildrenWithName = (v) => { return v.Name == name; };
                currentWell = currentInput.ChildDevices.First(getChildrenWithName) as CarrierWell;
                currentWell.BoundingBox = new Rect(0, (((i - 1)) * 4.5), 4.5, 4.5);
            }

            getInputWithName = (CarrierInput v) => { return v.Name == "W2"; };
            currentInput = Inputs.First(getInputWithName);
            // W2 mirrors W1 on the right, from 119.65 to 124.15.
            currentInput.BoundingBox = new Rect(new System.Windows.Point(119.65, 6.67), new System.Windows.Point(124.15, 78.66));
            for (int i = 1; i < 17; i++)
            {
                name = currentInput.Name + "." + i.ToString();
                getChildrenWithName = (v) => { return v.Name == name; };
                currentWell = currentInput.ChildDevices.First(getChildrenWithName) as CarrierWell;
                currentWell.BoundingBox = new Rect(0, (((i - 1)) * 4.5), 4.5, 4.5);
            }

            getInputWithName = (CarrierInput v) => { return v.Name == "L1"; };
            currentInput = Inputs.First(getInputWithName);
            // L1 is a strip across the top of B1 to B3: x 9.81 to 36.8, y 2.26 to 6.67.
            currentInput.BoundingBox = new Rect(new System.Windows.Point(9.81, 2.26), new System.Windows.Point(36.8, 6.67));
            // ChildDevices[0] is the input's only child, because each L input index comes from
            // exactly one output. The reservoir created for it passes the CarrierWell cast.
            currentWell = currentInput.ChildDevices[0] as CarrierWell;
            // The well already has this name from the loop; setting it again keeps the well's name
            // equal to its input's name.
            currentWell.Name = currentInput.Name;
            // The single well fills the whole input with the same width and height from origin
            // 0,0, which is 26.99 by 4.41 here.
            currentWell.BoundingBox = new Rect(0, 0, currentInput.BoundingBox.Width, currentInput.BoundingBox.Height);

            getInputWithName = (CarrierInput v) => { return v.Name == "L2"; };
            currentInput = Inputs.First(getInputWithName);
            currentInput.BoundingBox = new Rect(new System.Windows.Point(90.65, 2.26), new System.Windows.Point(117.65, 6.67));
            currentWell = currentInput.ChildDevices[0] as CarrierWell;
            currentWell.Name = currentInput.Name;
            currentWell.BoundingBox = new Rect(0, 0, currentInput.BoundingBox.Width, currentInput.BoundingBox.Height);

            getInputWithName = (CarrierInput v) => { return v.Name == "L3"; };
            currentInput = Inputs.First(getInputWithName);
            // L3 is the matching strip below B1 to B3, from y 78.66 to 83.07.
            currentInput.BoundingBox = new Rect(new System.Windows.Point(9.81, 78.66), new System.Windows.Point(36.8, 83.07));
            currentWell = currentInput.ChildDevices[0] as CarrierWell;
            currentWell.Name = currentInput.Name;
            currentWell.BoundingBox = new Rect(0, 0, currentInput.BoundingBox.Width, currentInput.BoundingBox.Height);

            getInputWithName = (CarrierInput v) => { return v.Name == "L4"; };
            currentInput = Inputs.First(getInputWithName);
            currentInput.BoundingBox = new Rect(new System.Windows.Point(90.65, 78.66), new System.Windows.Point(117.65, 83.07));
            currentWell = currentInput.ChildDevices[0] as CarrierWell;
            currentWell.Name = currentInput.Name;
            currentWell.BoundingBox = new Rect(0, 0, currentInput.BoundingBox.Width, currentInput.BoundingBox.Height);

            // Renames S1 to S9 to C1.1 to C1.9 and lays them out as a 3 by 3 grid starting at
            // 36.8, 2.26. The column is (i-1)%3 and the row is (i-1)/3; for i = 5 that is column
            // 1, row 1, which gives 41.3, 6.76.
            for (int i = 1; i < 10; i++)
            {
                name = "S" + i.ToString();
                getInputWithName = (CarrierInput v) => { return v.Name == name; };
                // The input must be found by its old S name before the next line renames it.
                // Running this block a second time would fail, because no input named S1 would
                // remain.
                currentInput = Inputs.First(getInputWithName);
                currentInput.Name = "C1." + i.ToString();
                // Unlike the B and W wells, here the input itself gets the 4.5 cell, and its well
                // fills that cell from 0,0.
                currentInput.BoundingBox = new Rect(36.8 + ((i - 1) % 3) * 4.5, 2.26 + ((i - 1) / 3) * 4.5, 4.5, 4.5);
                // The matching output is found in Outputs by the same old name and renamed as
                // well, so input, well and output all end up named C1.i. This only works while the
                // output still carries the S name given in the loop.
                CarrierOutput currentOutput = Outputs.First((v) => { return v.Name == name; });
                currentOutput.Name = "C1." + i.ToString();
                // Each S input index occurs only once in the first table, so the input has exactly
                // one well, at position 0.
                currentWell = currentInput.ChildDevices[0] as CarrierWell;
                currentWell.Name = currentInput.Name;
                currentWell.BoundingBox = new Rect(0, 0, 4.5, 4.5);
            }

            // S10 to S18 become C2.1 to C2.9. Subtracting 10 from i for the position, and 9 for
            // the name, restarts both the grid and the numbering; for example, i = 10 gives C2.1
            // at 77.15, 2.26.
            for (int i = 10; i < 19; i++)
            {
                name = "S" + i.ToString();
                getInputWithName = (CarrierInput v) => { return v.Name == name; };
                currentInput = Inputs.First(getInputWithName);
                currentInput.Name = "C2." + (i - 9).ToString();
                currentInput.BoundingBox = new Rect(77.15 + ((i - 10) % 3) * 4.5, 2.26 + ((i - 10) / 3) * 4.5, 4.5, 4.5);
                CarrierOutput currentOutput = Outputs.First((v) => { return v.Name == name; });
                currentOutput.Name = "C2." + (i - 9).ToString();
                currentWell = currentInput.ChildDevices[0] as CarrierWell;
                currentWell.Name = currentInput.Name;
                currentWell.BoundingBox = new Rect(0, 0, 4.5, 4.5);
            }

            // S19 to S27 become C3.1 to C3.9 on the left, one grid lower at y 69.66. For example,
            // i = 27 gives column 2, row 2, which lands at 45.8, 78.66.
            for (int i = 19; i < 28; i++)
            {
                name = "S" + i.ToString();
                getInputWithName = (CarrierInput v) => { return v.Name == name; };
                currentInput = Inputs.First(getInputWithName);
                currentInput.Name = "C3." + (i - 18).ToString();
                currentInput.BoundingBox = new Rect(36.8 + ((i - 19) % 3) * 4.5, 69.66 + ((i - 19) / 3) * 4.5, 4.5, 4.5);
                CarrierOutput currentOutput = Outputs.First((v) => { return v.Name == name; });
                currentOutput.Name = "C3." + (i - 18).ToString();
                currentWell = currentInput.ChildDevices[0] as CarrierWell;
                currentWell.Name = currentInput.Name;
                currentWell.BoundingBox = new Rect(0, 0, 4.5, 4.5);
            }

            // S28 to S36 become C4.1 to C4.9 on the right at 77.15, 69.66, completing the four
            // corner grids on either side of the accumulators.
            for (int i = 28; i < 37; i++)
            {
                name = "S" + i.ToString();
                getInputWithName = (CarrierInput v) => { return v.Name == name; };
                currentInput = Inputs.First(getInputWithName);
                currentInput.Name = "C4." + (i - 27).ToString();
                currentInput.BoundingBox = new Rect(77.15 + ((i - 28) % 3) * 4.5, 69.66 + ((i - 28) / 3) * 4.5, 4.5, 4.5);
                CarrierOutput currentOutput = Outputs.First((v) => { return v.Name == name; });
                // After the four loops, no input, well or output created from the tables keeps an
                // S name, so any later search by name must use the C names.
                currentOutput.Name = "C4." + (i - 27).ToString();
                currentWell = currentInput.ChildDevices[0] as CarrierWell;
                currentWell.Name = currentInput.Name;
                currentWell.BoundingBox = new Rect(0, 0, 4.5, 4.5);
            }
            #endregion
        }
    }

}
