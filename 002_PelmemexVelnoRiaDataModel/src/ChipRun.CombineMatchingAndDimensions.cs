/*
 * Merges several chip runs into one by growing the first run's chip definition in place. Matching
 * decides how runs line up: TryMatch1D compares each later run's annotations with the first run's
 * to pick a shared reagent or sample side, while the 2D path places runs on a lattice keyed by
 * joined axis names and checks that the lattice forms a full grid.
 * CreateCombinedChipRunByExpandingTheFirstChipRun then widens container counts, resets chamber and
 * block dimensions, merges chamber mappings and fills annotations and fields, in that order,
 * because each step reads counts and mappings that earlier steps left on the combined run. A
 * Reagent match keeps the reagent side fixed and concatenates the sample side across runs, Sample
 * does the reverse, and ReagentAndSample grows both sides from the lattice.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using System.IO.Compression;
using System.Windows.Forms;
using System.ComponentModel;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel
{
  using System.Linq;

  /// <summary>
  /// ChipRun
  ///
  /// Description:
  ///	    This is the top-level class of the data model in the tree.
  /// </summary>
  public partial class ChipRun : Element, IParameterStore
  {
    /// <summary>
    /// Places chip runs that still sit at Point.Empty onto the lattice by looking up their joined
    /// sample and reagent names in the axis key lists. Only key indices of 1 or more are used, so
    /// this fills positions off both axes. Run 0 is never touched. For example, with ReagentsInX
    /// set, a run whose reagent key is at index 2 and whose sample key is at index 1 goes to (2,
    /// 1). The method always returns true.
    /// </summary>
    private static bool AssignInteriorChipRuns(
      int numberOfChipRuns,
      List<string[]> chipRunsSampleNames,
      List<string[]> chipRunsReagentNames,
      Combined2DConfiguration combined2DConfiguration)
    {
      for (int i = 1; i < numberOfChipRuns; ++i)
      {
        // Point.Empty is (0, 0) and is read here as "not yet placed", so a run that already has a
        // location keeps it.
        if (combined2DConfiguration.LatticeLocations[i] == Point.Empty)
        {
          string sampleAxisNameKey = CreateAnnotationKey(chipRunsSampleNames[i]);
          string reagentAxisNameKey = CreateAnnotationKey(chipRunsReagentNames[i]);

          // IndexOf returns -1 when a key is absent, and the >= 1 test rejects that too.
          int sampleAxisNameIndex = combined2DConfiguration.SampleAxisKeys.IndexOf(sampleAxisNameKey);
          int reagentAixsNameIndex = combined2DConfiguration.ReagentAxisKeys.IndexOf(reagentAxisNameKey);

          if (sampleAxisNameIndex >= 1 && reagentAixsNameIndex >= 1)
          {
            // ReagentsInX puts the reagent index on X; otherwise the sample index is on X.
            Point point = combined2DConfiguration.ReagentsInX ? new Point(reagentAixsNameIndex, sampleAxisNameIndex) :
                                                                new Point(sampleAxisNameIndex, reagentAixsNameIndex);
            // A point already claimed by another run is not reassigned, so a run whose key pair
            // repeats another's stays at (0, 0).
            if (false == combined2DConfiguration.LatticeLocations.Contains(point))
            {
              combined2DConfiguration.LatticeLocations[i] = new Point(point.X, point.Y);
            }
          }
        }
      }

      return (true);
    }

    /// <summary>
    /// Joins names with "$" between them, but adds a separator only once the key is non-empty, so
    /// leading empty names vanish. {"A","B"} gives "A$B" and {"","B"} gives "B", while {"A","","C"}
    /// gives "A$$C". An empty array gives an empty string.
    /// </summary>
    private static string CreateAnnotationKey(string[] names)
    {
      string nameKey = string.Empty;

      foreach (string name in names)
      {
        if (!string.IsNullOrEmpty(nameKey))
        {
          nameKey += "$";
        }

        nameKey += name;
      }

      return (nameKey);
    }

    /// <summary>
    /// Accepts the configuration only when the run count equals the sample-axis count times the
    /// reagent-axis count, and every point of the resulting grid occurs among LatticeLocations.
    /// With 2 sample-axis and 3 reagent-axis runs and ReagentsInX set, the grid is x 0..2 by y
    /// 0..1, so all six points from (0,0) to (2,1) must be present.
    /// </summary>
    private static bool ValidateCombined2DConfiguration(int numberOfChipRuns, Combined2DConfiguration combined2DConfiguration)
    {
      int numberOfSampleAxisChipRuns = combined2DConfiguration.NumberOfSampleAxisChipRuns;
      int numberOfReagentAxisChipRuns = combined2DConfiguration.NumberOfReagentAxisChipRuns;

      if (numberOfChipRuns != numberOfSampleAxisChipRuns * numberOfReagentAxisChipRuns)
      {
        return (false);
      }

      int xDimension = numberOfSampleAxisChipRuns;
      int yDimension = numberOfReagentAxisChipRuns;

      // ReagentsInX swaps which count spans X, matching the point order used in
      // AssignInteriorChipRuns.
      if (true == combined2DConfiguration.ReagentsInX)
      {
        xDimension = numberOfReagentAxisChipRuns;
        yDimension = numberOfSampleAxisChipRuns;
      }

      Point[] latticePoints = combined2DConfiguration.LatticeLocations;

      for (int x = 0; x < xDimension; ++x)
      {
        for (int y = 0; y < yDimension; ++y)
        {
          Point point = new Point(x, y);

          if (false == latticePoints.Contains(point))
          {
            return (false);
          }
        }
      }

      return (true);
    }

    /// <summary>
    /// Decides which side all runs share by comparing each later run with run 0, taking well counts
    /// from run 0's chip definition. If only reagents are annotated, the reagents must match and
    /// the result is Reagent; if only samples are annotated, the result is Sample. If both are
    /// annotated, reagents are tried first and then samples, and the first success returns at once.
    /// With neither annotated nothing is compared, and None comes back with szError untouched. Any
    /// error forces None.
    /// </summary>
    private static AnnotationMatchType TryMatch1D(ChipRun[] chipRuns, bool allSamplesAnnotated, bool allReagentsAnnotated, ref string szError)
    {
      AnnotationMatchType annotationMatchType = AnnotationMatchType.None;
      AnnotationMatchType annotationMatchTypePre = AnnotationMatchType.None;
      ChipRun chipRun0 = chipRuns[0];
      ChipDefinition chipDefinition = chipRun0.chipDefinition;
      int numberOfChipRuns = chipRuns.Length;

      for (int i = 1; i < numberOfChipRuns; ++i)
      {
        ChipRun chipRun1 = chipRuns[i];

        if (false == allSamplesAnnotated && true == allReagentsAnnotated)
        {
          int numberOfWells = chipDefinition.reagentContainer.iNumberOfWells;
          CheckAllReagentsMatched(chipRun0, chipRun1, numberOfWells, ref szError);
          if (true == string.IsNullOrEmpty(szError))
          {
            annotationMatchType = AnnotationMatchType.Reagent;
          }
        }
        else if (true == allSamplesAnnotated && false == allReagentsAnnotated)
        {
          int numberOfWells = chipDefinition.sampleContainer.iNumberOfWells;
          CheckAllSamplesMatched(chipRun0, chipRun1, numberOfWells, ref szError);
          if (true == string.IsNullOrEmpty(szError))
          {
            annotationMatchType = AnnotationMatchType.Sample;
          }
        }
        else if (true == allSamplesAnnotated)
        {
          if (true == allReagentsAnnotated)
          {
            int numberOfWells = chipDefinition.reagentContainer.iNumberOfWells;
            CheckAllReagentsMatched(chipRun0, chipRun1, numberOfWells, ref szError);
            if (true == string.IsNullOrEmpty(szError))
            {
              annotationMatchType = AnnotationMatchType.Reagent;
              return (annotationMatchType);
            }

            // The reagent failure text is set aside and szError is cleared, because
            // CheckAllSamplesMatched signals success only by leaving szError empty.
            string szBackupError = szError;
            szError = string.Empty;

            numberOfWells = chipDefinition.sampleContainer.iNumberOfWells;
            CheckAllSamplesMatched(chipRun0, chipRun1, numberOfWells, ref szError);
            if (true == string.IsNullOrEmpty(szError))
            {
              annotationMatchType = AnnotationMatchType.Sample;
              return (annotationMatchType);
            }

            // Both failure messages are joined with a space so the caller sees why each side
            // failed.
            szError = szBackupError + " " + szError;
          }
        }

        // Check to see if there is an error.
        if (false == string.IsNullOrEmpty(szError))
        {
          annotationMatchType = AnnotationMatchType.None;
          return (annotationMatchType);
        }

        // All chip runs should have the same annotation match types.
        if (AnnotationMatchType.None != annotationMatchTypePre &&
          annotationMatchType != annotationMatchTypePre)
        {
          szError = "Changing annotation match type among chip runs is not allowed.";
          annotationMatchType = AnnotationMatchType.None;
          return (annotationMatchType);
        }

        // Remembers this run's result so the next iteration can compare against it.
        annotationMatchTypePre = annotationMatchType;
      }

      return (annotationMatchType);
    }

    /// <summary>
    /// Walks sample inlets 1 to numberOfWells on both runs. Each inlet needs a sample on both sides
    /// with equal Name, relative concentration string, type name and CompareRefToID. Stops at the
    /// first difference and writes one generic message. It never clears szError, so the caller must
    /// pass it in empty for an empty result to mean a match.
    /// </summary>
    private static void CheckAllSamplesMatched(ChipRun chipRun0, ChipRun chipRun1, int numberOfWells, ref string szError)
    {
      for (int i = 0; i < numberOfWells; ++i)
      {
        // iWellNumberOneBased is set to 1 for the first well.
        Sample sample0 = chipRun0.GetSampleByInlet(i + 1);
        Sample sample1 = chipRun1.GetSampleByInlet(i + 1);

        // A missing sample on either side fails before any of its members are read.
        if (sample0 == null || sample1 == null)
        {
          szError = "Inconsistant Sample Annotation.";
          return;
        }

        string refD0s0 = GetRelativeConcentrationString(sample0);
        string refD1s0 = GetRelativeConcentrationString(sample1);

        string type0s0 = sample0.GetTypeName();
        string type0s1 = sample1.GetTypeName();

        string compareToID0 = sample0.CompareRefToID;
        string compareToID1 = sample1.CompareRefToID;

        if (sample0 == null ||
            sample1 == null ||
            sample0.Name != sample1.Name ||
            refD0s0 != refD1s0 ||
            type0s0 != type0s1 ||
            compareToID0 != compareToID1
            )
        {
          szError = "Inconsistant Sample Annotation.";
          return;
        }
      }
    }

    /// <summary>
    /// Compares reagent mixes inlet by inlet (1-based) and stops at the first failure. A failure is
    /// a missing mix, different mix names, a reagent array on only one side, arrays of different
    /// lengths, or a reagent slot whose name, type name or CompareRefToID differs. Like the sample
    /// check, it writes szError only on failure.
    /// </summary>
    private static void CheckAllReagentsMatched(
      ChipRun chipRun0, ChipRun chipRun1, 
      int numberOfWells, ref string szError)
    {
      for (int i = 0; i < numberOfWells; ++i)
      {
        // iWellNumberOneBased is set to 1 for the first well.
        ReagentMix reagentMix0 = chipRun0.GetReagentMixByInlet(i + 1);
        ReagentMix reagentMix1 = chipRun1.GetReagentMixByInlet(i + 1);

        if (reagentMix0 == null ||
            reagentMix1 == null || 
            reagentMix0.Name != reagentMix1.Name)
        {
          szError = "Inconsistant Reagent Mix Names.";
          return;
        }

        // Two mixes that both lack reagent arrays count as matching for this inlet.
        if (null == reagentMix0.ReagentArray &&
            null == reagentMix1.ReagentArray)
        {
          continue;
        }

        if ((null == reagentMix0.ReagentArray && 
             null != reagentMix1.ReagentArray) ||
            (null != reagentMix0.ReagentArray && 
             null == reagentMix1.ReagentArray))
        {
          szError = "Inconsistant Reagent Arrays.";
          return;
        }

        if (reagentMix0.ReagentArray.Length != reagentMix1.ReagentArray.Length)
        {
          szError = "Inconsistant Lengths of Reagent Arrays.";
          return;
        }

        int numberOfReagents = reagentMix0.ReagentArray.Length;

        for (int k = 0; k < numberOfReagents; ++k)
        {
          // Slots where both reagent names are null or empty are skipped, so unnamed positions
          // never cause a mismatch.
          if (false == string.IsNullOrEmpty(reagentMix0.ReagentArray[k].Name) ||
            false == string.IsNullOrEmpty(reagentMix1.ReagentArray[k].Name))
          {
            Reagent reagent0 = reagentMix0.ReagentArray[k];
            Reagent reagent1 = reagentMix1.ReagentArray[k];

            if (reagent0.Name != reagent1.Name ||
                reagent0.GetTypeName() != reagent1.GetTypeName() ||
                reagent0.CompareRefToID != reagent1.CompareRefToID)
            {
              szError = "Inconsistant Reagent Names.";
              return;
            }
          }
        }
      }
    }

    /// <summary>
    /// Builds the result by mutating chipRuns[0], so after the call the first input run is the
    /// combined run. The original-run count is taken first. Dimensions and mappings are expanded
    /// next, which yields wellSizes and the chamber-to-chamber mapping. Annotations are set only
    /// when both containers exist. Finally the remaining fields are filled and chip iterators are
    /// reset so they follow the new shape.
    /// </summary>
    private static ChipRun CreateCombinedChipRunByExpandingTheFirstChipRun(
      string[] inputFileNames, ChipRun[] chipRuns, 
      Combined2DConfiguration combined2DConfiguration, 
      AnnotationMatchType annotationMatchType)
    {
      // We will modify the chip definition of the first chip run.
      ChipRun combinedChipRun = chipRuns[0];
      int[] wellSizes;
      int[][][] combinedChamberToChamberMapping;

      int numberOfOriginalChipRuns = 
        CalculateTotalNumberOfOriginalChipRuns(chipRuns);

      ExpandChipDefinitionDimensions(combinedChipRun, chipRuns, 
        combined2DConfiguration, annotationMatchType, 
        numberOfOriginalChipRuns, 
        out wellSizes, out combinedChamberToChamberMapping);

      // Annotations need both containers; a run lacking either skips this step but is still
      // combined.
      if (null != combinedChipRun.reagentContainer &&
          null != combinedChipRun.sampleContainer)
      {
        SetContainerAnnotations(combinedChipRun, chipRuns, 
          combined2DConfiguration, annotationMatchType, wellSizes);
      }

      SetCombinedChipRunFields(combinedChipRun, inputFileNames, chipRuns, 
        combined2DConfiguration, annotationMatchType, 
        numberOfOriginalChipRuns, combinedChamberToChamberMapping);

      if (null != combinedChipRun)
      {
        combinedChipRun.ResetChipIterators();
      }

      return (combinedChipRun);
    }

    /// <summary>
    /// Counts the underlying runs, expanding runs that are themselves composites. A composite
    /// contributes the length of its ChipRunNames and any other run contributes 1, so a 3-run
    /// composite plus two plain runs gives 5.
    /// </summary>
    private static int CalculateTotalNumberOfOriginalChipRuns(ChipRun[] chipRuns)
    {
      int totalSize = 0;
      int numberOfChipRuns = chipRuns.Length;
      for (int i = 0; i < numberOfChipRuns; ++i)
      {
        CompositeChipRunData compositeChipRunData =
          GetCompositeChipRunData(chipRuns[i]);
        if (null != compositeChipRunData)
        {
          totalSize +=
            compositeChipRunData.ChipRunNames.Length;
        }
        else
        {
          ++totalSize;
        }
      }

      return (totalSize);
    }

    /// <summary>
    /// Runs four steps in a fixed order. Container counts come first, because
    /// SetChipDefinitionFromContainerDimensions reads the widened well counts. Chamber and block
    /// dimensions come next, and that step returns the pre-collapse block count the block-info step
    /// needs. The block mappings follow, and the chamber-to-chamber mapping comes last. wellSizes
    /// is null on the ReagentAndSample path.
    /// </summary>
    private static void ExpandChipDefinitionDimensions(
      ChipRun combinedChipRun, ChipRun[] chipRuns, 
      Combined2DConfiguration combined2DConfiguration, 
      AnnotationMatchType annotationMatchType, int numberOfOriginalChipRuns, 
      out int[] wellSizes, out int[][][] combinedChamberToChamberMapping)
    {
      ExpandChipDefinitionContainerDimensions(combinedChipRun, chipRuns, 
        combined2DConfiguration, annotationMatchType, out wellSizes);

      int originalNumberOfBlocks = SetChipDefinitionFromContainerDimensions(
        combinedChipRun, chipRuns, wellSizes, combined2DConfiguration, 
        annotationMatchType);

      SetCombinedBlockInfoArray(combinedChipRun, chipRuns, wellSizes,
        originalNumberOfBlocks, combined2DConfiguration, annotationMatchType);

      CreateCombinedChamberToChamberMapping(combinedChipRun, chipRuns, wellSizes,
        combined2DConfiguration, annotationMatchType, numberOfOriginalChipRuns,
        out combinedChamberToChamberMapping);
    }

    /// <summary>
    /// In the 2D case both containers are handled by CalculateAndSet2DCombinedContainersDimensions
    /// and wellSizes stays null. Otherwise the non-shared side is summed across all runs and
    /// written to the combined run.
    /// </summary>
    private static void ExpandChipDefinitionContainerDimensions(
      ChipRun combinedChipRun, ChipRun[] chipRuns, 
      Combined2DConfiguration combined2DConfiguration, 
      AnnotationMatchType annotationMatchType, out int[] wellSizes)
    {
      wellSizes = null;

      if (AnnotationMatchType.ReagentAndSample == annotationMatchType)
      {
        CalculateAndSet2DCombinedContainersDimensions(
          combinedChipRun, chipRuns, combined2DConfiguration);
        return;
      }

      int columnSum = 0; 
      int wellSum = 0; 
      int usedWellSum = 0;

      CalculateCombinedContainerDimensions(chipRuns, annotationMatchType,
        ref columnSum, ref wellSum, ref usedWellSum, out wellSizes);

      SetChipDefinitionContainerDimensions(combinedChipRun, 
        annotationMatchType, columnSum, wellSum, usedWellSum);
    }

    /// <summary>
    /// Computes and writes the sample-axis totals, then the reagent-axis totals, each taken from
    /// the runs along one lattice axis.
    /// </summary>
    private static void CalculateAndSet2DCombinedContainersDimensions(
      ChipRun combinedChipRun, ChipRun[] chipRuns, 
      Combined2DConfiguration combined2DConfiguration)
    {
      int columnSum = 0;
      int wellSum = 0;
      int usedWellSum = 0;

      Calcluate2DCombinedContainerDimensions(
        chipRuns, combined2DConfiguration, AnnotationType.Sample,
        ref columnSum, ref wellSum, ref usedWellSum);

      SetChipDefinitionContainerDimensions(combinedChipRun,
        AnnotationMatchType.Sample, columnSum, wellSum, usedWellSum);

      columnSum = 0;
      wellSum = 0;
      usedWellSum = 0;

      Calcluate2DCombinedContainerDimensions(
        chipRuns, combined2DConfiguration, AnnotationType.Reagent,
        ref columnSum, ref wellSum, ref usedWellSum);

      SetChipDefinitionContainerDimensions(combinedChipRun,
        AnnotationMatchType.Reagent, columnSum, wellSum, usedWellSum);
    }

    /// <summary>
    /// Takes the container of the first run on the given axis and multiplies its columns, wells and
    /// used wells by the number of runs on that axis, so every axis run is counted at the first
    /// run's size. For example, 3 sample-axis runs with 8 wells in 4 columns give 24 wells and 12
    /// columns. The ref sums are overwritten, not added to.
    /// </summary>
    private static void Calcluate2DCombinedContainerDimensions(
      ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration,
      AnnotationType annotationType, ref int columnSum, ref int wellSum, ref int usedWellSum)
    {
      var axisChipRuns = GetAxisChipRuns(chipRuns,
        combined2DConfiguration, annotationType);

      int axisRuns = axisChipRuns.Count;

      ChipDefinition chipDefinition = axisChipRuns[0].chipDefinition;

      ContainerBase container = chipDefinition.sampleContainer;

      if (AnnotationType.Reagent == annotationType)
      {
        container = chipDefinition.reagentContainer;
      }

      columnSum = container.iNumberOfColumns * axisRuns;
      wellSum = container.iNumberOfWells * axisRuns;
      usedWellSum = container.iNumberOfUsedWells * axisRuns;
    }

    /// <summary>
    /// Collects the runs along one lattice axis through the origin, in increasing index order.
    /// Sample runs lie along X unless ReagentsInX is set, in which case they lie along Y; reagent
    /// runs use the swapped coordinates. For example, with ReagentsInX set, reagent index 2 first
    /// gives (0, 2), and the swap turns that into (2, 0). Throws InvalidOperationException if any
    /// expected point has no run.
    /// </summary>
    private static List<ChipRun> GetAxisChipRuns(
      ChipRun[] chipRuns, 
      Combined2DConfiguration combined2DConfiguration, 
      AnnotationType annotationType)
    {
      bool reagentsInX = combined2DConfiguration.ReagentsInX;
      int numberOfSampleAxisChipRuns = combined2DConfiguration.NumberOfSampleAxisChipRuns;
      int numberOfReagentAxisChipRuns = combined2DConfiguration.NumberOfReagentAxisChipRuns;

      int numberOfAxisChipRuns = numberOfSampleAxisChipRuns;
      if (AnnotationType.Reagent == annotationType)
      {
        numberOfAxisChipRuns = numberOfReagentAxisChipRuns;
      }

      var axisChipRuns = new List<ChipRun>();

      for (int i = 0; i < numberOfAxisChipRuns; ++i)
      {
        int x = reagentsInX ? 0 : i;
        int y = reagentsInX ? i : 0;
        if (AnnotationType.Reagent == annotationType)
        {
          int swap = x;
          x = y;
          y = swap;
        }

        ChipRun axisChipRun = GetChipRunByLatticeLocation(
          chipRuns, combined2DConfiguration, x, y);
        if (null == axisChipRun)
        {
          throw new InvalidOperationException(
            "Can't not find chip run in GetSampleAxisChipRuns() method.");
        }

        axisChipRuns.Add(axisChipRun);
      }

      return (axisChipRuns);
    }

    /// <summary>
    /// Does a linear search that pairs chipRuns[i] with LatticeLocations[i] and returns the first
    /// run at (x, y), or null if none is there. LatticeLocations must have at least as many entries
    /// as chipRuns.
    /// </summary>
    private static ChipRun GetChipRunByLatticeLocation(
      ChipRun[] chipRuns, 
      Combined2DConfiguration combined2DConfiguration, int x, int y)
    {
      int numOfChipRuns = chipRuns.Length;
      for (int iChip = 0; iChip < numOfChipRuns; iChip++)
      {
        Point latticePoint = combined2DConfiguration.LatticeLocations[iChip];
        if ((latticePoint.X == x) && (latticePoint.Y == y))
        {
          return chipRuns[iChip];
        }
      }

      return null;
    }

    /// <summary>
    /// Sums the non-shared container of each run: the sample container for a Reagent match and the
    /// reagent container for a Sample match. Each run's well count is recorded in wellSizes in
    /// input order. Sample containers of 16, 16 and 8 wells under a Reagent match give wellSum 40
    /// and wellSizes {16, 16, 8}. Any other match type leaves container null, so only Reagent and
    /// Sample are expected here.
    /// </summary>
    private static void CalculateCombinedContainerDimensions(
      ChipRun[] chipRuns, AnnotationMatchType annotationMatchType,
      ref int columnSum, ref int wellSum, ref int usedWellSum,
      out int[] wellSizes)
    {
      int totalChipRuns = chipRuns.Length;
      wellSizes = new int[totalChipRuns];
      for (int i = 0; i < totalChipRuns; ++i)
      {
        ChipDefinition chipDefinition = chipRuns[i].chipDefinition;

        ContainerBase container = null;
        if (AnnotationMatchType.Reagent == annotationMatchType)
        {
          container = chipDefinition.sampleContainer;
        }
        else if (AnnotationMatchType.Sample == annotationMatchType)
        {
          container = chipDefinition.reagentContainer;
        }

        int columns = container.iNumberOfColumns;
        int wells = container.iNumberOfWells;
        int usedWells = container.iNumberOfUsedWells;

        columnSum += columns;
        wellSum += wells;
        usedWellSum += usedWells;
        wellSizes[i] = wells;
      }
    }

    /// <summary>
    /// Writes the summed dimensions into the combined run's container. Sample targets the reagent
    /// container and Reagent targets the sample container, the same side choice
    /// CalculateCombinedContainerDimensions makes.
    /// </summary>
    private static void SetChipDefinitionContainerDimensions(
      ChipRun combinedChipRun, AnnotationMatchType annotationMatchType,
      int columnSum, int wellSum, int usedWellSum)
    {
      ContainerBase container = null;
      if (AnnotationMatchType.Sample == annotationMatchType)
      {
        container = combinedChipRun.chipDefinition.reagentContainer;
      }
      else if (AnnotationMatchType.Reagent == annotationMatchType)
      {
        container = combinedChipRun.chipDefinition.sampleContainer;
      }

      container.iNumberOfColumns = columnSum;
      container.iNumberOfWells = wellSum;
      container.iNumberOfUsedWells = usedWellSum;
    }

    /// <summary>
    /// Collapses a multi-block layout to a single 1x1 block, resizes chambers per block to the
    /// combined well counts, and returns the block count from before the collapse. The side that
    /// grew takes the sum of wellSizes and the shared side keeps the combined container's well
    /// count. In the 2D case both counts come from the already widened containers.
    /// </summary>
    private static int SetChipDefinitionFromContainerDimensions(
      ChipRun combinedChipRun, ChipRun[] chipRuns, int[] wellSizes,
      Combined2DConfiguration combined2DConfiguration, 
      AnnotationMatchType annotationMatchType)
    {
      ChipDefinition.ChamberInfo chamberInformation =
        combinedChipRun.chipDefinition.CamberInformation;

      int originalNumberOfBlocks =
        chamberInformation.NumOfBlocks.X * chamberInformation.NumOfBlocks.Y;
      // The product is captured before the reset so the caller still learns how many blocks the
      // first run had.
      if (originalNumberOfBlocks > 1)
      {
        chamberInformation.NumOfBlocks.X = 1;
        chamberInformation.NumOfBlocks.Y = 1;
      }

      // Block 0's reagent mapping method decides orientation: MatrixColumn puts reagent chambers
      // on X and sample chambers on Y, and any other method does the reverse.
      ChipDefinition.ChamberInfo.eMappingMethod mappingMethod =
        combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod;

      bool isMatrixColumnMapping =
        (ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn == mappingMethod);

      int newNumberOfSampleChambersPerBlock = 0;
      int newNumberOfReagentChambersPerBlock = 0;
      if (AnnotationMatchType.ReagentAndSample != annotationMatchType)
      {
        int numberOfChipRuns = chipRuns.Length;
        if (AnnotationMatchType.Reagent == annotationMatchType)
        {
          newNumberOfReagentChambersPerBlock =
            combinedChipRun.chipDefinition.reagentContainer.iNumberOfWells;
          for (int i = 0; i < numberOfChipRuns; ++i)
          {
            newNumberOfSampleChambersPerBlock += wellSizes[i];
          }
        }
        else if (AnnotationMatchType.Sample == annotationMatchType)
        {
          newNumberOfSampleChambersPerBlock =
            combinedChipRun.chipDefinition.sampleContainer.iNumberOfWells;
          for (int i = 0; i < numberOfChipRuns; ++i)
          {
            newNumberOfReagentChambersPerBlock += wellSizes[i];
          }
        }
      }
      else
      {
        newNumberOfReagentChambersPerBlock =
          combinedChipRun.chipDefinition.reagentContainer.iNumberOfWells;
        newNumberOfSampleChambersPerBlock =
          combinedChipRun.chipDefinition.sampleContainer.iNumberOfWells;
      }

      // For a Reagent match with 12 reagent wells, wellSizes {16, 16, 8} and MatrixColumn, this
      // gives X = 12 and Y = 40.
      chamberInformation.NumOfChambersPerBlock.X =
        isMatrixColumnMapping ? newNumberOfReagentChambersPerBlock : newNumberOfSampleChambersPerBlock;
      chamberInformation.NumOfChambersPerBlock.Y =
        isMatrixColumnMapping ? newNumberOfSampleChambersPerBlock : newNumberOfReagentChambersPerBlock;

      return originalNumberOfBlocks;
    }

    /// <summary>
    /// Merges the varying-side chamber mappings into block 0 of the combined run. The 2D case
    /// delegates to the lattice-based expansion. When every input has exactly one block, mappings
    /// are appended run by run; otherwise the blocks are first collapsed by
    /// ResetMultipleBlocksInfoArray and then expanded per run.
    /// </summary>
    private static void SetCombinedBlockInfoArray(
      ChipRun combinedChipRun, ChipRun[] chipRuns, int[] wellSizes,
      int originalNumberOfBlocks, 
      Combined2DConfiguration combined2DConfiguration, 
      AnnotationMatchType annotationMatchType)
    {
      if (AnnotationMatchType.ReagentAndSample == annotationMatchType)
      {
        ExpandingSampleAndReagentMappingsByCombined2DConfiguration(
          combinedChipRun, chipRuns, combined2DConfiguration);
        return;
      }

      // Check to see if the incoming chip runs have a single block.
      bool bChipHasSingleBlock = true;
      int iChip;
      for (iChip = 0; iChip < chipRuns.Length; iChip++)
      {
        ChipRun chipRun = chipRuns[iChip];
        if (chipRun.chipDefinition.CamberInformation.BlockInfoArray.Length != 1)
        {
          bChipHasSingleBlock = false;
          break;
        }
      }

      if (bChipHasSingleBlock)
      {
        int numberOfWells = 0;
        for (iChip = 0; iChip < wellSizes.Length; iChip++)
        {
          numberOfWells += wellSizes[iChip];
        }

        // A Reagent match grows the sample mapping and a Sample match grows the reagent mapping,
        // in each case to the summed well count.
        if (AnnotationMatchType.Reagent == annotationMatchType)
        {
          ExpandIntegerArrayDimension(
            ref combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].SampeToChamberMapping, numberOfWells);
        }
        else if (AnnotationMatchType.Sample == annotationMatchType)
        {
          ExpandIntegerArrayDimension(
            ref combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping, numberOfWells);
        }

        // Run 0's entries occupy the first wellSizes[0] positions and are left as they are. Each
        // later run's entries go after them and are shifted by the same offset, so chamber numbers
        // don't collide. With wellSizes {16, 16, 8}, run 1 fills positions 16..31 with its values
        // plus 16, and run 2 fills 32..39 with its values plus 32.
        int wellOffset = wellSizes[0];
        for (iChip = 1; iChip < chipRuns.Length; iChip++)
        {
          int numberOfWellsCrntChipRun = wellSizes[iChip];

          int[] mappingArray = null;
          if (AnnotationMatchType.Reagent == annotationMatchType)
          {
            mappingArray = chipRuns[iChip].chipDefinition.CamberInformation.BlockInfoArray[0].SampeToChamberMapping;
          }
          else if (AnnotationMatchType.Sample == annotationMatchType)
          {
            mappingArray = chipRuns[iChip].chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping;
          }

          for (int iChamber = 0; iChamber < numberOfWellsCrntChipRun; iChamber++)
          {
            int destChamberLoc = iChamber + wellOffset;
            int newValue = mappingArray[iChamber] + wellOffset;
            if (AnnotationMatchType.Reagent == annotationMatchType)
            {
              combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].SampeToChamberMapping[destChamberLoc] = newValue;
            }
            else if (AnnotationMatchType.Sample == annotationMatchType)
            {
              combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping[destChamberLoc] = newValue;
            }
          }

          wellOffset += wellSizes[iChip];
        }

        return;
      }

      // For multi-block layouts, the existing blocks are snapshotted and collapsed first, and the
      // returned snapshot feeds the per-run expansion.
      ChipDefinition.ChamberInfo.BlockInfo[] tempBlockInfoArray =
        ResetMultipleBlocksInfoArray(combinedChipRun,
          originalNumberOfBlocks, combined2DConfiguration, annotationMatchType);

      ExpandingMutlipleBlcoksMappingByNumberOfChipRuns(combinedChipRun, chipRuns,
        wellSizes, annotationMatchType, tempBlockInfoArray);
    }

    /// <summary>
    /// Snapshots the current blocks, replaces the array with a single block, and then refills the
    /// matching side's mapping from the snapshot. The copy has to come first because
    /// RecreateBlockInfoArray discards the old array.
    /// </summary>
    private static ChipDefinition.ChamberInfo.BlockInfo[] ResetMultipleBlocksInfoArray(
      ChipRun combinedChipRun, int originalNumberOfBlocks, 
      Combined2DConfiguration combined2DConfiguration, 
      AnnotationMatchType annotationMatchType)
    {
      ChipDefinition.ChamberInfo.BlockInfo[] tempBlockInfoArray =
        CopyBlockInfoArray(combinedChipRun, originalNumberOfBlocks);

      RecreateBlockInfoArray(combinedChipRun, originalNumberOfBlocks,
        tempBlockInfoArray, annotationMatchType);

      ModifyMultipleBlocksMatchingSideMapping(combinedChipRun, originalNumberOfBlocks,
        tempBlockInfoArray, combined2DConfiguration, annotationMatchType);

      return (tempBlockInfoArray);
    }

    /// <summary>
    /// Copies the first originalNumberOfBlocks blocks, allocating new arrays for both mappings and
    /// copying them element by element. Later writes to the combined run's mappings therefore don't
    /// reach the snapshot.
    /// </summary>
    private static ChipDefinition.ChamberInfo.BlockInfo[] 
      CopyBlockInfoArray(ChipRun combinedChipRun, int originalNumberOfBlocks)
    {
      var tempBlockInfoArray = new ChipDefinition.ChamberInfo.BlockInfo[originalNumberOfBlocks];
      for (int iBlock = 0; iBlock < originalNumberOfBlocks; iBlock++)
      {
        tempBlockInfoArray[iBlock].BlockXIndex =
          combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[iBlock].BlockXIndex;
        tempBlockInfoArray[iBlock].BlockYIndex =
          combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[iBlock].BlockYIndex;
        tempBlockInfoArray[iBlock].ReagentToChamberMappingMethod =
          combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[iBlock].ReagentToChamberMappingMethod;
        tempBlockInfoArray[iBlock].SampleToChamberMappingMethod =
          combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[iBlock].SampleToChamberMappingMethod;
        int numOfElement =
          combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[iBlock].ReagentToChamberMapping.Length;
        tempBlockInfoArray[iBlock].ReagentToChamberMapping = new int[numOfElement];
        int iElement;
        for (iElement = 0; iElement < numOfElement; iElement++)
        {
          tempBlockInfoArray[iBlock].ReagentToChamberMapping[iElement] =
            combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[iBlock].ReagentToChamberMapping[iElement];
        }

        numOfElement =
          combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[iBlock].SampeToChamberMapping.Length;
        tempBlockInfoArray[iBlock].SampeToChamberMapping = new int[numOfElement];
        for (iElement = 0; iElement < numOfElement; iElement++)
        {
          tempBlockInfoArray[iBlock].SampeToChamberMapping[iElement] =
            combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[iBlock].SampeToChamberMapping[iElement];
        }
      }

      return (tempBlockInfoArray);
    }

    /// <summary>
    /// Replaces the block array with one new block at index (1, 1) that inherits block 0's two
    /// mapping methods. Its mapping arrays are left for ModifyMultipleBlocksMatchingSideMapping and
    /// later steps to fill.
    /// </summary>
    private static void RecreateBlockInfoArray(
      ChipRun combinedChipRun, int originalNumberOfBlocks, 
      ChipDefinition.ChamberInfo.BlockInfo[] tempBlockInfoArray, 
      AnnotationMatchType annotationMatchType)
    {
      combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray =
        new ChipDefinition.ChamberInfo.BlockInfo[1];

      combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0] = new 
        ChipDefinition.ChamberInfo.BlockInfo();

      combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].BlockXIndex = 1;
      combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].BlockYIndex = 1;
      combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod =
        tempBlockInfoArray[0].ReagentToChamberMappingMethod;
      combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod =
        tempBlockInfoArray[0].SampleToChamberMappingMethod;
    }

    /// <summary>
    /// Rebuilds only the shared side's mapping: the reagent mapping for a Reagent match and the
    /// sample mapping for a Sample match. Other match types change nothing.
    /// </summary>
    private static void ModifyMultipleBlocksMatchingSideMapping(
      ChipRun combinedChipRun, int originalNumberOfBlocks, 
      ChipDefinition.ChamberInfo.BlockInfo[] tempBlockInfoArray, 
      Combined2DConfiguration combined2DConfiguration, 
      AnnotationMatchType annotationMatchType)
    {
      if (AnnotationMatchType.Reagent == annotationMatchType)
      {
        SetReagentMappingForMultipleBlocks(combinedChipRun, 
          originalNumberOfBlocks, tempBlockInfoArray);
        return;
      }

      if (AnnotationMatchType.Sample == annotationMatchType)
      {
        SetSampleMappingForMultipleBlocks(combinedChipRun,
          originalNumberOfBlocks, tempBlockInfoArray);
        return;
      }
    }

    /// <summary>
    /// If the combined reagent well count differs from one block's mapping length, every block's
    /// reagent mapping is laid end to end without shifting values, giving block length times block
    /// count entries. For 4 blocks of 24 entries that is 96 entries, with block 2 at positions
    /// 48..71. If the two counts are equal, block 0's mapping is copied as is.
    /// </summary>
    private static void SetReagentMappingForMultipleBlocks(
      ChipRun combinedChipRun, int originalNumberOfBlocks, 
      ChipDefinition.ChamberInfo.BlockInfo[] tempBlockInfoArray)
    {
      int totalReagentWells = 
        combinedChipRun.chipDefinition.reagentContainer.iNumberOfWells;
      int blockReagentWells =
        tempBlockInfoArray[0].ReagentToChamberMapping.Length;
      
      // If the total reagent wells extends one side of the line, we need to 
      // create enough block arrays for ReagentToChamberMapping.
      if (totalReagentWells != blockReagentWells)
      {
        combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].
          ReagentToChamberMapping = 
            new int[blockReagentWells * originalNumberOfBlocks];
        for (int idBlock = 0; idBlock < originalNumberOfBlocks; ++idBlock)
        {
          int arrayOffset = idBlock * blockReagentWells;
          for (int i = 0; i < blockReagentWells; ++i)
          {
            int index = arrayOffset + i;
            combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].
              ReagentToChamberMapping[index] = 
                tempBlockInfoArray[idBlock].ReagentToChamberMapping[i];
          }
        }

        return;
      }

      // Create a single block array for ReagentToChamberMapping.
      combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].
        ReagentToChamberMapping = new int[totalReagentWells];
      for (int i = 0; i < totalReagentWells; ++i)
      {
        combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].
          ReagentToChamberMapping[i] = 
            tempBlockInfoArray[0].ReagentToChamberMapping[i];
      }
    }

    /// <summary>
    /// Applies the same rule as SetReagentMappingForMultipleBlocks, but to the sample container and
    /// the sample mappings.
    /// </summary>
    private static void SetSampleMappingForMultipleBlocks(
      ChipRun combinedChipRun, int originalNumberOfBlocks, 
      ChipDefinition.ChamberInfo.BlockInfo[] tempBlockInfoArray)
    {
      int totalSampleWells =
        combinedChipRun.chipDefinition.sampleContainer.iNumberOfWells;
      int blockSampleWells = tempBlockInfoArray[0].SampeToChamberMapping.Length;

      // If the total sample wells extends one side of the line, we need to 
      // create enough block arrays for SampleToChamberMapping.
      if (totalSampleWells != blockSampleWells)
      {
        combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].SampeToChamberMapping =
          new int[blockSampleWells * originalNumberOfBlocks];
        for (int idBlock = 0; idBlock < originalNumberOfBlocks; ++idBlock)
        {
          int arrayOffset = idBlock * blockSampleWells;
          for (int i = 0; i < blockSampleWells; ++i)
          {
            int index = arrayOffset + i;
            combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].SampeToChamberMapping[index] =
              tempBlockInfoArray[idBlock].SampeToChamberMapping[i];
          }
        }

        return;
      }

      // Create a single block array for SampleToChamberMapping.
      combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].
        SampeToChamberMapping = new int[totalSampleWells];
      for (int i = 0; i < totalSampleWells; ++i)
      {
        combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].
          SampeToChamberMapping[i] =
            tempBlockInfoArray[0].SampeToChamberMapping[i];
      }
    }

    /// <summary>
    /// Rebuilds both mappings of block 0 from a block snapshot for the 2D layout, using per-side
    /// block counts from GetReagentSampleBlockSizes. A side with one block gets block 0's mapping
    /// copied directly. A side with several blocks gets an array of total wells divided by that
    /// axis's run count, and its blocks are placed back to back.
    /// </summary>
    private static void SetReagentAndSampleMappingForMultipleBlocks(ChipRun combinedChipRun,
      Combined2DConfiguration combined2DConfiguration,
      int originalNumberOfBlocks, ChipDefinition.ChamberInfo.BlockInfo[] tempBlockInfoArray)
    {
      // Reagent size and sampel size should be at least 1.
      int reagentBlockSize = 1;
      int sampleBlockSize = 1;

      GetReagentSampleBlockSizes(combined2DConfiguration, tempBlockInfoArray,
        ref reagentBlockSize, ref sampleBlockSize);

      int blockReagentWells = tempBlockInfoArray[0].ReagentToChamberMapping.Length;
      if (reagentBlockSize > 1)
      {
        int totalReagentWells = 
          combinedChipRun.chipDefinition.reagentContainer.iNumberOfWells;
        int numberOfWellsPerChipRun =
          combined2DConfiguration.NumberOfReagentAxisChipRuns;
        // For example, 48 reagent wells over 2 reagent-axis runs gives 24 entries.
        int wellsPerIndividualBlock =
          totalReagentWells / numberOfWellsPerChipRun;

        combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping =
          new int[wellsPerIndividualBlock];
        for (int i = 0; i < originalNumberOfBlocks; ++i)
        {
          int arrayOffset = i * blockReagentWells;
          for (int j = 0; j < blockReagentWells; ++j)
          {
            int index = arrayOffset + j;
            combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].
              ReagentToChamberMapping[index] = 
                tempBlockInfoArray[i].ReagentToChamberMapping[j];
          }
        }
      }
      else
      {
        combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].
          ReagentToChamberMapping = new int[blockReagentWells];
        for (int i = 0; i < blockReagentWells; ++i)
        {
          combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].
            ReagentToChamberMapping[i] = 
              tempBlockInfoArray[0].ReagentToChamberMapping[i];
        }
      }

      int blockSampleWells = tempBlockInfoArray[0].SampeToChamberMapping.Length;
      if (sampleBlockSize > 1)
      {
        int totalSampleWells = 
          combinedChipRun.chipDefinition.sampleContainer.iNumberOfWells;
        int numberOfWellsPerChipRun =
          combined2DConfiguration.NumberOfSampleAxisChipRuns;
        int wellsPerIndividualBlock =
          totalSampleWells / numberOfWellsPerChipRun;

        combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].
          SampeToChamberMapping = new int[wellsPerIndividualBlock];
        for (int i = 0; i < originalNumberOfBlocks; ++i)
        {
          int arrayOffset = i * blockSampleWells;
          for (int j = 0; j < blockSampleWells; ++j)
          {
            int index = arrayOffset + j;
            combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].
              SampeToChamberMapping[index] = 
                tempBlockInfoArray[i].SampeToChamberMapping[j];
          }
        }
      }
      else
      {
        combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].
          SampeToChamberMapping = new int[blockSampleWells];
        for (int i = 0; i < blockSampleWells; ++i)
        {
          combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0].
            SampeToChamberMapping[i] = 
              tempBlockInfoArray[0].SampeToChamberMapping[i];
        }
      }
    }

    /// <summary>
    /// Maps the block grid onto the two sides: by default samples span X and reagents span Y, and
    /// ReagentsInX swaps them. The ref values keep their incoming defaults if GetBlockSize returns
    /// Point.Empty.
    /// </summary>
    private static void GetReagentSampleBlockSizes(
      Combined2DConfiguration combined2DConfiguration,
      ChipDefinition.ChamberInfo.BlockInfo[] tempBlockInfoArray,
      ref int reagentBlockSize, ref int sampleBlockSize)
    {
      Point blockSize = GetBlockSize(tempBlockInfoArray);
      if (blockSize == Point.Empty)
      {
        return;
      }

      reagentBlockSize = blockSize.Y;
      sampleBlockSize = blockSize.X;

      if (combined2DConfiguration.ReagentsInX)
      {
        reagentBlockSize = blockSize.X;
        sampleBlockSize = blockSize.Y;
      }
    }

    /// <summary>
    /// Takes the largest X and Y block indices as the grid size, so blocks indexed (1,1), (2,1),
    /// (1,2) and (2,2) give (2, 2). If either maximum is 0, which includes an empty array, it
    /// returns (1, 1).
    /// </summary>
    private static Point GetBlockSize(
      ChipDefinition.ChamberInfo.BlockInfo[] tempBlockInfoArray)
    {
      int numOfBlocks = tempBlockInfoArray.Length;
      int blockSizeX = 0;
      int blockSizeY = 0;
      for (int iBlock = 0; iBlock < numOfBlocks; iBlock++)
      {
        int blockIndexX =
          tempBlockInfoArray[iBlock].BlockXIndex;
        int blockIndexY =
          tempBlockInfoArray[iBlock].BlockYIndex;
        if (blockIndexX > blockSizeX)
        {
          blockSizeX = blockIndexX;
        }
        if (blockIndexY > blockSizeY)
        {
          blockSizeY = blockIndexY;
        }
      }

      if (blockSizeX == 0 || blockSizeY == 0)
      {
        return new Point(1, 1);
      }

      return new Point(blockSizeX, blockSizeY);
    }

    /// <summary>
    /// Expands the reagent side first and then the sample side, both from the lattice.
    /// </summary>
    private static void ExpandingSampleAndReagentMappingsByCombined2DConfiguration(
      ChipRun combinedChipRun, ChipRun[] chipRuns, 
      Combined2DConfiguration combined2DConfiguration)
    {
      SetReagentSideMapping(combinedChipRun, chipRuns, combined2DConfiguration);
      SetSampleSideMapping(combinedChipRun, chipRuns, combined2DConfiguration);
    }

    /// <summary>
    /// Grows block 0's reagent mapping to its current length times the number of reagent-axis runs.
    /// Then it appends block 0's reagent mapping from each further reagent-axis run, shifted by a
    /// running offset. Each such run is found by its lattice point: (iAxis, 0) when ReagentsInX is
    /// set, otherwise (0, iAxis). With 12 entries and 3 axis runs the mapping holds 36 entries;
    /// axis run 1 fills 12..23 with its values plus 12, and run 2 fills 24..35 with its values plus
    /// 24.
    /// </summary>
    private static void SetReagentSideMapping(
      ChipRun combinedChipRun, ChipRun[] chipRuns, 
      Combined2DConfiguration combined2DConfiguration)
    {
      int numberOfRegentAxisChipRuns = 
        combined2DConfiguration.NumberOfReagentAxisChipRuns;
      ChipDefinition.ChamberInfo.BlockInfo[] blockInfoArray =
        combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray;

      // The first chip run's mapping has been there;
      int eachReagentMappingLength =
        blockInfoArray[0].ReagentToChamberMapping.Length;

      int reagentMappingCount =
        eachReagentMappingLength * numberOfRegentAxisChipRuns;
      ExpandIntegerArrayDimension(
        ref blockInfoArray[0].ReagentToChamberMapping, reagentMappingCount);

      bool reagentsInX = combined2DConfiguration.ReagentsInX;
      int offsetReagentWells = eachReagentMappingLength;
      for (int iAxis = 1; iAxis < numberOfRegentAxisChipRuns; ++iAxis)
      {
        Point inputChipRunPosition = reagentsInX ?
          new Point(iAxis, 0) :
          new Point(0, iAxis);

        int chipIndex = combined2DConfiguration.
          GetInputChipRunIndexFromLatticePoint(inputChipRunPosition);
        ChipDefinition.ChamberInfo.BlockInfo eachBlockInfo =
          chipRuns[chipIndex].chipDefinition.CamberInformation.BlockInfoArray[0];

        // Each axis run's mapping is read for the first run's length, so every reagent-axis run
        // needs at least that many entries.
        for (int iWell = 0; iWell < eachReagentMappingLength; ++iWell)
        {
          int nextWell = iWell + offsetReagentWells;
          int nextValue =
            eachBlockInfo.ReagentToChamberMapping[iWell] + offsetReagentWells;

          blockInfoArray[0].ReagentToChamberMapping[nextWell] = nextValue;
        }

        offsetReagentWells += eachReagentMappingLength;
      }
    }
  }
}
