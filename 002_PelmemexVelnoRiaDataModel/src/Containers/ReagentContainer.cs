// Reagent containers, written from their callers in ChipRun and ChipDefinition.
using System;
using System.Collections;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel
{
	[Serializable]
	public class ReagentContainer : ContainerBase
	{
		public ReagentMix[] ReagentMixArray;

		public ReagentContainer() { }
		protected ReagentContainer(ContainerBase chipContainer) : base(chipContainer) { }
		protected ReagentContainer(eContainerFormat format) : base(format) { }

		public bool IsContentDefined()
		{
			return ReagentMixArray != null && ReagentMixArray.Length > 0;
		}

		/// <summary>The mix at (column, row), both 1-based; null when outside the container.</summary>
		public ReagentMix GetReagentMix(int col, int row)
		{
			int index = WellArrayIndex(col, row);
			if (ReagentMixArray == null || index < 0 || index >= ReagentMixArray.Length)
				return null;
			return ReagentMixArray[index];
		}

		public Reagent GetReagent(int col, int row, string probeTypeName)
		{
			ReagentMix mix = GetReagentMix(col, row);
			return mix == null ? null : mix.GetReagent(probeTypeName);
		}

		/// <summary>Clears comparisons with reference reagents that are no longer in the container.</summary>
		public void RefreshReferenceContents()
		{
			if (ReagentMixArray == null)
				return;
			foreach (ReagentMix m in ReagentMixArray)
			{
				if (m == null || m.ReagentArray == null)
					continue;
				foreach (Reagent r in m.ReagentArray)
				{
					if (r == null || string.IsNullOrEmpty(r.CompareRefToID))
						continue;
					if (!HasReagentNamed(r.CompareRefToID))
						r.CompareRefToID = string.Empty;
				}
			}
		}

		private bool HasReagentNamed(string name)
		{
			foreach (ReagentMix m in ReagentMixArray)
			{
				if (m == null || m.ReagentArray == null)
					continue;
				foreach (Reagent r in m.ReagentArray)
					if (r != null && r.Name == name)
						return true;
			}
			return false;
		}

		public virtual void UpdateProbeTypes(ProbeType[] probeTypes) { }
	}

	/// <summary>The probe types a detector container holds, in reagent-array order.</summary>
	[Serializable]
	public class DetectorMixContents
	{
		public ArrayList ProbeTypeNames = new ArrayList();

		public void AddProbeTypeName(string name, VelnoRiaApplications app)
		{
			if (!ProbeTypeNames.Contains(name))
				ProbeTypeNames.Add(name);
		}
	}

	/// <summary>Detector (assay) mixes: one detector per probe type in every well.</summary>
	[Serializable]
	public class DetectorContainer : ReagentContainer
	{
		public DetectorMixContents detectorMixContents = new DetectorMixContents();

		public DetectorContainer(ContainerBase chipContainer) : base(chipContainer) { }
		public DetectorContainer(eContainerFormat format) : base(format) { }

		/// <summary>Fills every well with a mix holding one detector per probe type.</summary>
		public void InitReagents(ProbeType[] probeTypes)
		{
			ReagentMixArray = new ReagentMix[iNumberOfWells];
			for (int i = 0; i < iNumberOfWells; i++)
			{
				ReagentMix mix = new ReagentMix();
				mix.ReagentArray = new Reagent[probeTypes.Length];
				for (int p = 0; p < probeTypes.Length; p++)
					mix.ReagentArray[p] = new Detector(probeTypes[p].Name);
				ReagentMixArray[i] = mix;
			}
		}

		/// <summary>
		/// Follows a change of the run's probe types: detectors keep their names and types by
		/// position and take the new probe type names.
		/// </summary>
		public override void UpdateProbeTypes(ProbeType[] probeTypes)
		{
			if (probeTypes == null)
				return;
			detectorMixContents.ProbeTypeNames.Clear();
			foreach (ProbeType pt in probeTypes)
				detectorMixContents.ProbeTypeNames.Add(pt.Name);
			if (ReagentMixArray == null)
				return;
			foreach (ReagentMix mix in ReagentMixArray)
			{
				Reagent[] old = mix.ReagentArray ?? new Reagent[0];
				mix.ReagentArray = new Reagent[probeTypes.Length];
				for (int p = 0; p < probeTypes.Length; p++)
				{
					Detector d = new Detector(probeTypes[p].Name);
					if (p < old.Length && old[p] != null)
					{
						d.Name = old[p].Name;
						d.CompareRefToID = old[p].CompareRefToID;
						d.SetTypeByName(old[p].GetTypeName());
					}
					mix.ReagentArray[p] = d;
				}
			}
		}
	}
}
