// Iterates a chip run by sample: for each sample, the chamber image positions it fills. Written
// from its callers in ChipRun as the counterpart of ChipAssaysIterator/AssayChambersIterator.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Pelmemex.VelnoRia.DataModel
{
	public class SampleChambersIterator : IEnumerable
	{
		public int SampleInletIndex { get; set; }
		public List<Point> ChamberLocations { get; set; }

		public Point this[int i]
		{
			get
			{
				if (i < 0 || i > ChamberLocations.Count - 1)
				{
					throw new Exception(
						"Index out of bound in SampleChambersIterator indexer.");
				}
				return ChamberLocations[i];
			}
		}

		public IEnumerator GetEnumerator()
		{
			foreach (Point location in ChamberLocations)
			{
				yield return location;
			}
		}
	}

	public class ChipSamplesIterator : ChipIteratorBase
	{
		private List<SampleChambersIterator> sampleChambersIterators = new List<SampleChambersIterator>();
		private List<SampleChambersIterator> sampleChambersIteratorsByInletOrder = new List<SampleChambersIterator>();

		public ChipSamplesIterator(ChipRun chipRun)
		{
			this.chipRun = chipRun;
			Initialize();
		}

		public override IEnumerator GetEnumerator()
		{
			List<SampleChambersIterator> iterators = Ordering == ChipIteratorOrdering.ChamberOrder
				? sampleChambersIterators : sampleChambersIteratorsByInletOrder;
			foreach (SampleChambersIterator iterator in iterators)
			{
				yield return iterator;
			}
		}

		/// <summary>
		/// Sample j of the chamber order fills the j-th chamber of every assay, so its chambers are
		/// gathered from the assay iterator.
		/// </summary>
		private void Initialize()
		{
			if (chipRun == null || chipRun.CCDCamera == null) return;

			SetChamberDimensions();
			ChipAssaysIterator assays = chipRun.ChipAssaysIterator;
			int numberOfSamples = chipRun.chipDefinition.sampleContainer.iNumberOfWells;
			for (int j = 0; j < numberOfSamples; j++)
			{
				SampleChambersIterator si = new SampleChambersIterator();
				si.SampleInletIndex = GetSampleInletIndex(j);
				si.ChamberLocations = new List<Point>();
				for (int a = 0; a < assays.NumberOfAssays; a++)
				{
					si.ChamberLocations.Add(assays[a].ChamberLocations[j]);
				}
				sampleChambersIterators.Add(si);
			}
			sampleChambersIteratorsByInletOrder.AddRange(sampleChambersIterators);
			sampleChambersIteratorsByInletOrder.Sort((x, y) => x.SampleInletIndex.CompareTo(y.SampleInletIndex));
		}
	}
}
