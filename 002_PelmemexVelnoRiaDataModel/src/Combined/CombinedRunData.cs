// Combined chip runs: the lattice the input runs are placed on while combining, and the record
// a combined run keeps of its input runs. Written from their callers in ChipRun's combine
// files (ChipRun.FileIOAndCombine.cs and ChipRun.Combine*.cs).
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Pelmemex.VelnoRia.DataModel
{
	/// <summary>
	/// Places each input run on a 2D lattice: one axis for runs with different samples, the other
	/// for runs with different reagents. A run not yet placed is at Point.Empty (run 0 sits at the
	/// origin).
	/// </summary>
	public class Combined2DConfiguration
	{
		public Point[] LatticeLocations;
		public bool ReagentsInX;
		/// <summary>Annotation keys of the runs along the sample axis, one per run.</summary>
		public List<string> SampleAxisKeys = new List<string>();
		/// <summary>Annotation keys of the runs along the reagent axis, one per run.</summary>
		public List<string> ReagentAxisKeys = new List<string>();

		public Combined2DConfiguration(int numberOfChipRuns)
		{
			LatticeLocations = new Point[numberOfChipRuns];
		}

		public int NumberOfSampleAxisChipRuns { get { return SampleAxisKeys.Count; } }
		public int NumberOfReagentAxisChipRuns { get { return ReagentAxisKeys.Count; } }

		/// <summary>Index of the input run at the lattice point; -1 when none is there.</summary>
		public int GetInputChipRunIndexFromLatticePoint(Point point)
		{
			return Array.IndexOf(LatticeLocations, point);
		}
	}

	/// <summary>What a combined chip run keeps of the runs it was combined from.</summary>
	[Serializable]
	public class CompositeChipRunData
	{
		public AnnotationMatchType AnnotationMatchType;
		public string[] ChipRunFileNames;
		public string[] ChipRunNames;
		public string[] ChipRunBarcodes;
		public int[] SelectedCycles;
		public double[][] DoseMeterReadings;
		/// <summary>Lattice position of each input run.</summary>
		public Point[] ChipRunLocs;
		public int nAssayChipRuns;
		public int nSampleChipRuns;
		/// <summary>Per input run, its chamber index along X/Y -> the matching chamber of the first run.</summary>
		public int[][] ChamberXMapping;
		public int[][] ChamberYMapping;

		/// <summary>
		/// Fills in the lattice positions a run saved without them must have had: a 1D combine
		/// lines its runs up along one axis, as ChipRun lays them out when combining.
		/// </summary>
		public void InitChipRunLocs(ChipDefinition.ChamberInfo.eMappingMethod reagentMappingMethod)
		{
			if (ChipRunLocs != null || ChipRunNames == null)
				return;
			bool reagentAsColumn = reagentMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
			ChipRunLocs = new Point[ChipRunNames.Length];
			for (int i = 0; i < ChipRunLocs.Length; i++)
			{
				if (AnnotationMatchType == AnnotationMatchType.Reagent)
					ChipRunLocs[i] = reagentAsColumn ? new Point(0, i) : new Point(i, 0);
				else if (AnnotationMatchType == AnnotationMatchType.Sample)
					ChipRunLocs[i] = reagentAsColumn ? new Point(i, 0) : new Point(0, i);
			}
		}
	}
}
