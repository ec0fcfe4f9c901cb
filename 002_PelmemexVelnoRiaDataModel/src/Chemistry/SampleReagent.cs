// Samples, reagents and reagent mixes held by the containers, written from their callers
// (ChipRun, the CSV import/export and the combined-run code).
using System;

namespace Pelmemex.VelnoRia.DataModel
{
	[Serializable]
	public enum eDNASampleType
	{
		Unknown,
		Standard,
		Control,
		Reference,
		NTC
	}

	[Serializable]
	public enum eDetectorType
	{
		Unknown,
		Reference,
		NRC
	}

	/// <summary>A sample in one well or inlet.</summary>
	[Serializable]
	public class Sample
	{
		public string Name = string.Empty;
		/// <summary>Name of the reference sample this one is compared with.</summary>
		public string CompareRefToID = string.Empty;
		protected double dRelativeConcentration = 1.0;

		public double GetRelativeConcentration() { return dRelativeConcentration; }
		public void SetRelativeConcentration(double d) { dRelativeConcentration = d; }

		public virtual string GetTypeName() { return string.Empty; }
		public virtual bool SetTypeByName(string name) { return false; }
	}

	[Serializable]
	public class DNASample : Sample
	{
		public eDNASampleType SampleType = eDNASampleType.Unknown;

		public override string GetTypeName() { return SampleType.ToString(); }

		/// <summary>Sets the type from its name (any case); an unknown name leaves it as it is.</summary>
		public override bool SetTypeByName(string name)
		{
			foreach (eDNASampleType t in Enum.GetValues(typeof(eDNASampleType)))
			{
				if (string.Compare(t.ToString(), name, true) == 0)
				{
					SampleType = t;
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>A reagent of a reagent mix.</summary>
	[Serializable]
	public class Reagent
	{
		public string Name = string.Empty;
		public string CompareRefToID = string.Empty;
		protected string probeTypeName = string.Empty;

		public string GetProbeTypeName() { return probeTypeName; }
		public virtual string GetTypeName() { return string.Empty; }
		public virtual bool SetTypeByName(string name) { return false; }
	}

	/// <summary>A detector (assay) for one probe type.</summary>
	[Serializable]
	public class Detector : Reagent
	{
		public eDetectorType detectorType = eDetectorType.Unknown;

		public Detector() { }
		public Detector(string probeType) { probeTypeName = probeType; }

		public override string GetTypeName() { return detectorType.ToString(); }

		public override bool SetTypeByName(string name)
		{
			foreach (eDetectorType t in Enum.GetValues(typeof(eDetectorType)))
			{
				if (string.Compare(t.ToString(), name, true) == 0)
				{
					detectorType = t;
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>The reagents dispensed together into one well or inlet, one per probe type.</summary>
	[Serializable]
	public class ReagentMix
	{
		public string Name = string.Empty;
		public Reagent[] ReagentArray;

		/// <summary>The reagent of the given probe type, or null.</summary>
		public Reagent GetReagent(string probeTypeName)
		{
			if (ReagentArray == null)
				return null;
			foreach (Reagent r in ReagentArray)
			{
				if (r != null && r.GetProbeTypeName() == probeTypeName)
					return r;
			}
			return null;
		}
	}

	/// <summary>An immuno component (antibody or antigen solution) in one well or inlet.</summary>
	[Serializable]
	public class ImmunoComponentSolutionMix
	{
		public string Name = string.Empty;
		public string Comment = string.Empty;

		public string GetTypeName() { return string.Empty; }
	}
}
