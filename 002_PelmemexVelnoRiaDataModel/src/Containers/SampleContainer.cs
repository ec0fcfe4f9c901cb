// Sample containers, written from their callers in ChipRun (creation, CSV import and export,
// combined runs) and ChipDefinition.
using System;
using System.Collections;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel
{
	/// <summary>
	/// A plain sample container is its own single source plate. NumberofSourcePlates is 1, and
	/// GetSampleContainerByIndex returns this for any index. MultiSBS96DNASampleContainer overrides
	/// both to hand out its separate plates.
	/// </summary>
	[Serializable]
	public class SampleContainer : ContainerBase
	{
		public Sample[] SampleArray;

		public SampleContainer() { }
		protected SampleContainer(ContainerBase chipContainer) : base(chipContainer) { }
		protected SampleContainer(eContainerFormat format) : base(format) { }

		public virtual int NumberofSourcePlates { get { return 1; } }

		public virtual SampleContainer GetSampleContainerByIndex(int index) { return this; }

		public bool IsContentDefined()
		{
			return SampleArray != null && SampleArray.Length > 0;
		}

		/// <summary>The sample at (column, row), both 1-based; null when outside the container.</summary>
		public Sample GetSample(int col, int row)
		{
			// WellArrayIndex follows IndexedMethod. On a column-indexed SBS96 plate (8 rows),
			// column 2, row 1 gives (2-1)*8+0 = 8. Row by row with 12 columns, it gives 1. The
			// length check also covers a SampleArray shorter than iNumberOfWells.
			int index = WellArrayIndex(col, row);
			if (SampleArray == null || index < 0 || index >= SampleArray.Length)
				return null;
			return SampleArray[index];
		}

		/// <summary>Clears comparisons with reference samples that are no longer in the container.</summary>
		public virtual void RefreshReferenceContents()
		{
			if (SampleArray == null)
				return;
			// A reference is matched by Name against every sample, including the sample itself. A
			// CompareRefToID that names any sample still in the array is kept.
			foreach (Sample s in SampleArray)
			{
				if (s == null || string.IsNullOrEmpty(s.CompareRefToID))
					continue;
				bool found = false;
				foreach (Sample r in SampleArray)
				{
					if (r != null && r.Name == s.CompareRefToID)
					{
						found = true;
						break;
					}
				}
				if (!found)
					s.CompareRefToID = string.Empty;
			}
		}

		/// <summary>Recounts the used wells.</summary>
		public virtual void UpdateContainer()
		{
			// The loop runs over rows, then columns, both 1-based. iNumberOfRows rounds up, so a
			// last row may be partly off the container. With 10 wells and 4 columns there are 3
			// rows, but well (3,3) maps to index 10 and is not counted.
			int used = 0;
			for (int row = 1; row <= iNumberOfRows; row++)
				for (int col = 1; col <= iNumberOfColumns; col++)
					if (IsWellUsed(col, row))
						used++;
			iNumberOfUsedWells = used;
		}

		public virtual void UpdatePassiveReference(Dye dye) { }
	}

	/// <summary>What a DNA sample container holds besides its samples.</summary>
	[Serializable]
	public class DNASampleContents
	{
		[Serializable]
		public class DNASampleTypeContent
		{
			public eDNASampleType SampleType;
			public bool bIncluded;
		}

		public string PassiveReferenceName = string.Empty;
		public ArrayList TypeContents = new ArrayList();

		/// <summary>
		/// Each eDNASampleType gets one entry, and every type starts out included.
		/// </summary>
		public DNASampleContents()
		{
			foreach (eDNASampleType t in Enum.GetValues(typeof(eDNASampleType)))
			{
				DNASampleTypeContent c = new DNASampleTypeContent();
				c.SampleType = t;
				c.bIncluded = true;
				TypeContents.Add(c);
			}
		}
	}

	/// <summary>DNA samples of gene expression, genotyping, digital PCR and melting curve runs.</summary>
	[Serializable]
	public class DNASampleContainer : SampleContainer
	{
		public DNASampleContents dnaSampleContents = new DNASampleContents();
		protected VelnoRiaApplications applicationType;

		/// <summary>
		/// The base constructor has already copied iNumberOfWells from the chip container. With a
		/// null chip container that count stays 0, the sample array is empty, and IsContentDefined
		/// returns false.
		/// </summary>
		public DNASampleContainer(ContainerBase chipContainer, VelnoRiaApplications app) : base(chipContainer)
		{
			applicationType = app;
			InitSamples();
		}

		public DNASampleContainer(eContainerFormat format, VelnoRiaApplications app) : base(format)
		{
			applicationType = app;
			InitSamples();
		}

		private void InitSamples()
		{
			SampleArray = new Sample[iNumberOfWells];
			for (int i = 0; i < iNumberOfWells; i++)
				SampleArray[i] = new DNASample();
		}

		public override void UpdatePassiveReference(Dye dye)
		{
			if (dye != null)
				dnaSampleContents.PassiveReferenceName = dye.Name;
		}
	}

	/// <summary>A chip with more sample inlets than one SBS96 plate: several column-indexed SBS96 plates.</summary>
	[Serializable]
	public class MultiSBS96DNASampleContainer : DNASampleContainer
	{
		public ArrayList SourcePlates = new ArrayList();
		private int currentPlate;

		/// <summary>
		/// The multi container is itself a column-indexed SBS96 plate with its own samples. Each
		/// extra plate is added to SourcePlates and named "SBS96 Plate #1", "SBS96 Plate #2" and so
		/// on, the names GetCurrentSampleContainer(string) looks for.
		/// </summary>
		public MultiSBS96DNASampleContainer(int numberOfPlates, ContainerBase chipContainer, VelnoRiaApplications app)
			: base(eContainerFormat.Column_SBS96_Plate, app)
		{
			for (int i = 0; i < numberOfPlates; i++)
			{
				DNASampleContainer plate = new DNASampleContainer(eContainerFormat.Column_SBS96_Plate, app);
				plate.Name = "SBS96 Plate #" + (i + 1);
				SourcePlates.Add(plate);
			}
		}

		public override int NumberofSourcePlates { get { return SourcePlates.Count; } }

		public override SampleContainer GetSampleContainerByIndex(int index)
		{
			// An index outside SourcePlates makes the ArrayList indexer throw rather than return
			// null.
			return SourcePlates[index] as SampleContainer;
		}

		public SampleContainer GetCurrentSampleContainer()
		{
			return GetSampleContainerByIndex(currentPlate);
		}

		/// <summary>Makes the plate with this name the current one; unknown names keep the current plate.</summary>
		public SampleContainer GetCurrentSampleContainer(string name)
		{
			// The first plate with a matching name wins, and currentPlate keeps that choice for
			// later calls without a name.
			for (int i = 0; i < SourcePlates.Count; i++)
			{
				if ((SourcePlates[i] as SampleContainer).Name == name)
				{
					currentPlate = i;
					break;
				}
			}
			return GetCurrentSampleContainer();
		}

		/// <summary>
		/// Only the source plates are refreshed, not this container's own SampleArray.
		/// </summary>
		public override void RefreshReferenceContents()
		{
			foreach (SampleContainer sc in SourcePlates)
				sc.RefreshReferenceContents();
		}

		/// <summary>
		/// Only the source plates are recounted; this container's own iNumberOfUsedWells is left as
		/// it was.
		/// </summary>
		public override void UpdateContainer()
		{
			foreach (SampleContainer sc in SourcePlates)
				sc.UpdateContainer();
		}

		public override void UpdatePassiveReference(Dye dye)
		{
			// The base call sets this container's passive reference name, then each plate gets the
			// same dye.
			base.UpdatePassiveReference(dye);
			foreach (SampleContainer sc in SourcePlates)
				sc.UpdatePassiveReference(dye);
		}
	}
}
