/*
 * Fills the composite record of a chip run merged from several runs: grid placement of each source
 * run, per-run chamber X and Y remapping tables, and flattened per-run names, barcodes, file names
 * and dose meter readings. The placement depends on whether runs were matched by reagent, by
 * sample or by both, and the result is attached to whichever of the three application data types
 * the combined run carries. The top-level fields, chip type, description and barcode, are
 * rewritten to mark the run as combined, and genotyping classifiers and QC rules are reset or
 * merged. A serialization binder redirects three parameter types to the current assembly when
 * files are read.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.Images;

namespace Pelmemex.VelnoRia.DataModel
{
    public partial class ChipRun : Element, IParameterStore
    {
        private enum AnnotationType
        {
            Sample,
            Reagent
        }

        /// <summary>
        /// Sets how many source runs lie along the assay and sample axes and where each source run
        /// sits on that lattice, then copies the chamber mapping for the axis or axes along which
        /// runs are joined.
        /// </summary>
        private static void SetSubArrayChamberMappingData(CompositeChipRunData combinedChipRunData,
                                                    int numberOfOriginalChipRuns,
                                                    Combined2DConfiguration combined2DConfiguration,
                                                    AnnotationMatchType annotationMatchType,
                                                    ChipDefinition.ChamberInfo.eMappingMethod reagentMappingMethod,
                                                    int[][][] combinedChamberToChamberMapping)
        {
            // This is the outer length of the mapping array, one entry per source run, and it
            // becomes the run count on the sample axis when matching by reagent.
            int numberOfChambersPerChipRun = combinedChamberToChamberMapping.Length;
            bool reagentAsColumn = reagentMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;

            if (annotationMatchType == AnnotationMatchType.Reagent)
            {
                combinedChipRunData.nAssayChipRuns = 1;
                combinedChipRunData.nSampleChipRuns = numberOfChambersPerChipRun;

                combinedChipRunData.ChipRunLocs = new Point[numberOfOriginalChipRuns];
                for (int i = 0; i < numberOfOriginalChipRuns; i++)
                {
                    // Matching by reagent stacks the runs along the sample direction: down the Y
                    // axis when reagents are columns, otherwise across X.
                    combinedChipRunData.ChipRunLocs[i] = reagentAsColumn ? new Point(0, i) : new Point(i, 0);
                }

                if (reagentAsColumn)
                {
                    SetXChamberMapping(combinedChipRunData, combinedChamberToChamberMapping);
                }
                else
                {
                    SetYChamberMapping(combinedChipRunData, combinedChamberToChamberMapping);
                }
            }
            else if (annotationMatchType == AnnotationMatchType.Sample)
            {
                combinedChipRunData.nAssayChipRuns = numberOfOriginalChipRuns;
                combinedChipRunData.nSampleChipRuns = 1;

                combinedChipRunData.ChipRunLocs = new Point[numberOfOriginalChipRuns];
                for (int i = 0; i < numberOfOriginalChipRuns; i++)
                {
                    // Matching by sample stacks the runs along the assay direction, which is the
                    // reverse of the reagent case.
                    combinedChipRunData.ChipRunLocs[i] = reagentAsColumn ? new Point(i, 0) : new Point(0, i);
                }

                if (reagentAsColumn)
                {
                    SetYChamberMapping(combinedChipRunData, combinedChamberToChamberMapping);
                }
                else
                {
                    SetXChamberMapping(combinedChipRunData, combinedChamberToChamberMapping);
                }
            }
            else if (annotationMatchType == AnnotationMatchType.ReagentAndSample)
            {
                // With both annotations matched, the lattice size and positions come from the 2D
                // configuration, and both axis mappings are needed.
                combinedChipRunData.nAssayChipRuns = combined2DConfiguration.NumberOfReagentAxisChipRuns;
                combinedChipRunData.nSampleChipRuns = combined2DConfiguration.NumberOfSampleAxisChipRuns;

                SetChipRunLocations(numberOfOriginalChipRuns, combined2DConfiguration, combinedChipRunData);

                SetXChamberMapping(combinedChipRunData, combinedChamberToChamberMapping);
                SetYChamberMapping(combinedChipRunData, combinedChamberToChamberMapping);
            }
        }

        /// <summary>
        /// Copies the first numberOfOriginalChipRuns lattice locations into new Points; the
        /// configuration must hold at least that many.
        /// </summary>
        private static void SetChipRunLocations(int numberOfOriginalChipRuns,
                                                    Combined2DConfiguration combined2DConfiguration,
                                                    CompositeChipRunData combinedChipRunData)
        {
            combinedChipRunData.ChipRunLocs = new Point[numberOfOriginalChipRuns];
            for (int i = 0; i < numberOfOriginalChipRuns; i++)
            {
                Point chipRunLocation = combined2DConfiguration.LatticeLocations[i];
                combinedChipRunData.ChipRunLocs[i] = new Point(chipRunLocation.X, chipRunLocation.Y);
            }
        }

        /// <summary>
        /// Reads element [i][0] of each run, the X remapping, into fresh arrays, so the composite
        /// data shares no inner arrays with the input; the width comes from run 0, so every run's
        /// entry must be at least that long.
        /// </summary>
        private static void SetXChamberMapping(CompositeChipRunData combinedChipRunData,
                                                    int[][][] combinedChamberToChamberMapping)
        {
            int numberOfChipRuns = combinedChamberToChamberMapping.Length;

            combinedChipRunData.ChamberXMapping = new int[numberOfChipRuns][];

            int xIndex = 0;
            int numberOfChambersPerChipRun = combinedChamberToChamberMapping[0][xIndex].Length;

            for (int i = 0; i < numberOfChipRuns; i++)
            {
                combinedChipRunData.ChamberXMapping[i] = new int[numberOfChambersPerChipRun];
                for (int j = 0; j < numberOfChambersPerChipRun; j++)
                {
                    combinedChipRunData.ChamberXMapping[i][j] = combinedChamberToChamberMapping[i][xIndex][j];
                }
            }
        }

        /// <summary>
        /// Same copy as SetXChamberMapping, for element [i][1], the Y remapping.
        /// </summary>
        private static void SetYChamberMapping(CompositeChipRunData combinedChipRunData,
                                                    int[][][] combinedChamberToChamberMapping)
        {
            int numberOfChipRuns = combinedChamberToChamberMapping.Length;

            combinedChipRunData.ChamberYMapping = new int[numberOfChipRuns][];

            int yIndex = 1;
            int numberOfChambersPerChipRun = combinedChamberToChamberMapping[0][yIndex].Length;

            for (int i = 0; i < numberOfChipRuns; i++)
            {
                combinedChipRunData.ChamberYMapping[i] = new int[numberOfChambersPerChipRun];
                for (int j = 0; j < numberOfChambersPerChipRun; j++)
                {
                    combinedChipRunData.ChamberYMapping[i][j] = combinedChamberToChamberMapping[i][yIndex][j];
                }
            }
        }

        /// <summary>
        /// Returns the composite record held by a real-time, genotyping or melting-curve
        /// application data object, or null when the run has no application data or has another
        /// type.
        /// </summary>
        private static CompositeChipRunData GetCompositeChipRunData(ChipRun chipRun)
        {
            CompositeChipRunData compositeChipRunData = null;

            if (chipRun.ApplicationData == null)
                return compositeChipRunData;

            RealTimeAppData realTimeAppData = null;
            GenoTypeAppData genoTypeAppData = null;
            MeltingCurveAppData meltingCurveAppData = null;

            if ((realTimeAppData = chipRun.ApplicationData as RealTimeAppData) != null)
            {
                compositeChipRunData = realTimeAppData.CompositeChipRun;
            }
            else if ((genoTypeAppData = chipRun.ApplicationData as GenoTypeAppData) != null)
            {
                compositeChipRunData = genoTypeAppData.CompositeChipRun;
            }
            else if ((meltingCurveAppData = chipRun.ApplicationData as MeltingCurveAppData) != null)
            {
                compositeChipRunData = meltingCurveAppData.CompositeChipRun;
            }

            return compositeChipRunData;
        }

        /// <summary>
        /// Writes one source run's file name, name, barcode and per-image dose meter readings into
        /// slot flattenedChipRunsCount, then advances the counter; the composite arrays must
        /// already be sized for every flattened run.
        /// </summary>
        private static void SetOriginalCompositeChipRunData(string[] inputFileNames, ChipRun[] chipRuns, int chipRunIndex,
                                    CompositeChipRunData combinedChipRunData, ref int flattenedChipRunsCount)
        {
            combinedChipRunData.ChipRunFileNames[flattenedChipRunsCount] = inputFileNames[chipRunIndex];
            combinedChipRunData.ChipRunNames[flattenedChipRunsCount] = chipRuns[chipRunIndex].Name;
            combinedChipRunData.ChipRunBarcodes[flattenedChipRunsCount] = chipRuns[chipRunIndex].Barcode;
            // -1 marks that no cycle is selected for this run.
            combinedChipRunData.SelectedCycles[flattenedChipRunsCount] = -1;
            combinedChipRunData.DoseMeterReadings[flattenedChipRunsCount] = new double[chipRuns[chipRunIndex].iNumOfImageData];

            for (int j = 0; j < chipRuns[chipRunIndex].iNumOfImageData; j++)
            {
                // Each image entry is read as a BMImage to obtain its dose meter reading.
                BMImage bmImage = (chipRuns[chipRunIndex].ImageDataArrayList[j] as BMImage);
                combinedChipRunData.DoseMeterReadings[flattenedChipRunsCount][j] = bmImage.DoseMeterReading;
            }
            ++flattenedChipRunsCount;
        }

        /// <summary>
        /// Flattens an already-combined source run by copying each of its recorded runs into
        /// consecutive slots, with dose readings copied into new arrays.
        /// </summary>
        private static void SetMultipleCompositeChipRunData(CompositeChipRunData combinedChipRunData,
                                CompositeChipRunData subCombinedChipRunData, ref int flattenedChipRunsCount)
        {
            for (int i = 0; i < subCombinedChipRunData.ChipRunNames.Length; i++)
            {
                combinedChipRunData.ChipRunFileNames[flattenedChipRunsCount] = subCombinedChipRunData.ChipRunFileNames[i];
                combinedChipRunData.ChipRunNames[flattenedChipRunsCount] = subCombinedChipRunData.ChipRunNames[i];
                combinedChipRunData.ChipRunBarcodes[flattenedChipRunsCount] = subCombinedChipRunData.ChipRunBarcodes[i];
                combinedChipRunData.SelectedCycles[flattenedChipRunsCount] = -1;

                combinedChipRunData.DoseMeterReadings[flattenedChipRunsCount] = new double[subCombinedChipRunData.DoseMeterReadings[i].Length];
                for (int j = 0; j < subCombinedChipRunData.DoseMeterReadings[i].Length; j++)
                {
                    combinedChipRunData.DoseMeterReadings[flattenedChipRunsCount][j] = subCombinedChipRunData.DoseMeterReadings[i][j];
                }
                ++flattenedChipRunsCount;
            }
        }

        /// <summary>
        /// Attaches the composite record to the combined run's application data; only gene
        /// expression runs without application data get a new RealTimeAppData, and any other type
        /// without a supported application data throws InvalidOperationException.
        /// </summary>
        private static void SetCombinedChipAppData(ChipRun combinedChipRun, CompositeChipRunData combinedChipRunData)
        {
            RealTimeAppData realTimeAppData = null;
            GenoTypeAppData genoTypeAppData = null;
            MeltingCurveAppData meltingCurveAppData = null;

            //ChipRun needs an AppData if none is created when copying only chamber and well information
            if (combinedChipRun.ApplicationData == null && combinedChipRun.ApplicationType == VelnoRiaApplications.GeneExpression)
            {
                combinedChipRun.ApplicationData = new RealTimeAppData();
            }

            if ((realTimeAppData = combinedChipRun.ApplicationData as RealTimeAppData) != null)
            {
                realTimeAppData.CompositeChipRun = combinedChipRunData;
            }
            else if ((genoTypeAppData = combinedChipRun.ApplicationData as GenoTypeAppData) != null)
            {
                genoTypeAppData.CompositeChipRun = combinedChipRunData;
            }
            else if ((meltingCurveAppData = combinedChipRun.ApplicationData as MeltingCurveAppData) != null)
            {
                meltingCurveAppData.CompositeChipRun = combinedChipRunData;
            }
            else
            {
                throw new System.InvalidOperationException(
                    "The application data doesn't exists.");
            }
        }

        private static void SetCombinedChipRunTopLevelFields(ChipRun combinedChipRun,
                                    CompositeChipRunData combinedChipRunData,
                                    int numberOfChipRuns)
        {
            ModifyChipTypeForSubarray(combinedChipRun);

            ModifyChipRunDescription(combinedChipRun, combinedChipRunData, numberOfChipRuns);

            combinedChipRun.Barcode = "Combined Chip Run";
        }

        /// <summary>
        /// Replaces the bracketed suffix with "Combined" only when a '[' exists and the first ']'
        /// is the final character; for example, "Type[abc]" becomes "Type[Combined]", and a type
        /// with no brackets is left unchanged.
        /// </summary>
        private static void ModifyChipTypeForSubarray(ChipRun combinedChipRun)
        {
            string chipType = combinedChipRun.chipDefinition.Type;
            int startIndex = chipType.IndexOf('[');
            int endIndex = chipType.IndexOf(']');
            if (startIndex != -1 && endIndex == chipType.Length - 1)
            {
                string prefix = chipType.Substring(0, startIndex + 1);
                combinedChipRun.chipDefinition.Type = prefix + "Combined]";
            }
        }

        /// <summary>
        /// Lists every barcode with a comma after each one and a period after the one at position
        /// numberOfChipRuns - 1; for example, barcodes A, B and C with a count of 3 give " A, B,
        /// C.".
        /// </summary>
        private static void ModifyChipRunDescription(ChipRun combinedChipRun,
                                            CompositeChipRunData combinedChipRunData,
                                            int numberOfChipRuns)
        {
            combinedChipRun.Description = "This chip run was combined from the following chip runs:";
            for (int i = 0; i < combinedChipRunData.ChipRunBarcodes.Length; i++)
            {
                if (i != numberOfChipRuns - 1)
                {
                    combinedChipRun.Description += " " + combinedChipRunData.ChipRunBarcodes[i] + ",";
                }
                else
                {
                    combinedChipRun.Description += " " + combinedChipRunData.ChipRunBarcodes[i] + ".";
                }
            }
        }

        /// <summary>
        /// Drops any assay classifiers copied into the combined genotyping data, then clears QC
        /// rules.
        /// </summary>
        private static void SetGenoTypingSpecificData(ChipRun combinedChipRun, ChipRun[] chipRuns)
        {
            GenoTypeAppData genoTypeAppData = combinedChipRun.ApplicationData as GenoTypeAppData;
            if (genoTypeAppData != null)
            {
                if (genoTypeAppData.ChipRunAssayClassifiers != null)
                {
                    genoTypeAppData.ChipRunAssayClassifiers = null;
                }
            }
            ClearQCRules(combinedChipRun);
        }

        /// <summary>
        /// Keeps the classifier set with the latest CreateTime among the source runs; on equal
        /// times, the earlier run's set stays, because only strictly newer sets replace it.
        /// </summary>
        private static void SetCombinedChipRunAssayClassifiers(ChipRun combinedChipRun, ChipRun[] chipRuns)
        {
            GenoTypeAppData genoTypeAppData = combinedChipRun.ApplicationData as GenoTypeAppData;

            if (genoTypeAppData == null)
            {
                return;
            }

            int runsCount = chipRuns.Length;
            for (int i = 0; i < runsCount; i++)
            {
                GenoTypeAppData subGenotypingAppData = chipRuns[i].ApplicationData as GenoTypeAppData;
                if (subGenotypingAppData != null && subGenotypingAppData.ChipRunAssayClassifiers != null)
                {
                    if (genoTypeAppData.ChipRunAssayClassifiers == null)
                    {
                        genoTypeAppData.ChipRunAssayClassifiers = subGenotypingAppData.ChipRunAssayClassifiers;
                    }
                    else
                    {
                        DateTime combinedChipRunAssayClassifierTime = genoTypeAppData.ChipRunAssayClassifiers.CreateTime;
                        bool isNewer = subGenotypingAppData.ChipRunAssayClassifiers.CreateTime.CompareTo
                                                                        (combinedChipRunAssayClassifierTime) > 0;
                        if (isNewer)
                        {
                            genoTypeAppData.ChipRunAssayClassifiers = subGenotypingAppData.ChipRunAssayClassifiers;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies only to genotyping runs: it blanks the reagent container description and the QC
        /// rules string.
        /// </summary>
        private static void ClearQCRules(ChipRun combinedChipRun)
        {
            GenoTypeAppData genoTypeAppData = combinedChipRun.ApplicationData as GenoTypeAppData;
            if (genoTypeAppData == null)
            {
                return;
            }
            if (combinedChipRun.reagentContainer != null)
            {
                combinedChipRun.reagentContainer.Description = string.Empty;
            }

            if (!String.IsNullOrEmpty(genoTypeAppData.QCRulesString))
            {
                genoTypeAppData.QCRulesString = string.Empty;
            }
        }

        /// <summary>
        /// Returns a parallel array holding each run's secondary analysis run at the same position;
        /// entries are whatever that property holds, including null.
        /// </summary>
        private static ChipRun[] GetSecondaryChipRuns(ChipRun[] chipRuns)
        {
            int chipRunsCount = chipRuns.Length;
            ChipRun[] secondaryChipRuns = new ChipRun[chipRunsCount];
            for (int i = 0; i < chipRunsCount; i++)
            {
                secondaryChipRuns[i] = chipRuns[i].SecondaryAnalysisChipRun;
            }
            return secondaryChipRuns;
        }
    }

    // Defines how to serialize and deserialize the chip run file.
    // required only when DLLs strong name are changed.
    public class ChipRunSerializationBinder : SerializationBinder
    {
        /// <summary>
        /// Compares type names case-insensitively and maps the three parameter types to the current
        /// assembly's types whatever assembly name was recorded; any other name goes to
        /// Type.GetType with the assembly-qualified name, which returns null when the type cannot
        /// be found.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName.ToUpper() == "Pelmemex.VelnoRia.DataModel.ParameterCollection".ToUpper())
            {
                return typeof(ParameterCollection);
            }
            else if (typeName.ToUpper() == "Pelmemex.VelnoRia.DataModel.Range".ToUpper())
            {
                return typeof(Range);
            }
            else if (typeName.ToUpper() == "Pelmemex.VelnoRia.DataModel.Parameter".ToUpper())
            {
                return typeof(Parameter);
            }

            return Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
        }
    }
}
