// Chemistry of a run (dyes, quenchers, probe types), written from the callers in
// AppDataCollection, ChemistryData, ChipRun and the system calibration classes.
using System;

namespace Pelmemex.VelnoRia.DataModel
{
	/// <summary>A fluorescent dye with its wavelengths, filters and auto-exposure targets.</summary>
	[Serializable]
	public class Dye : Element
	{
		public double dEmissionWaveLength;
		public double dExcitationWaveLength;
		public double dEmissionFilterWaveLength;
		public double dExcitationFilterWaveLength;
		public double dEmissionFilterWaveBandwidth;
		public double dExcitationFilterWaveBandwidth;
		public bool bCanBeUsedAsPassiveReference;
		public double d60To20ExposureRatio = 1.0;
		public double dPassiveReferenceDefaultExposureTime;
		public double dTargetInitialUpperIntensity;
		public double dTargetInitialDesiredIntensity;
		public double dTargetInitialLowerIntensity;

		/// <summary>Two dyes have the same setup when their wavelengths and filters agree.</summary>
		public static bool HasSameSetup(Dye d1, Dye d2)
		{
			if (d1 == null || d2 == null)
				return d1 == d2;
			return d1.dEmissionWaveLength == d2.dEmissionWaveLength &&
				d1.dExcitationWaveLength == d2.dExcitationWaveLength &&
				d1.dEmissionFilterWaveLength == d2.dEmissionFilterWaveLength &&
				d1.dExcitationFilterWaveLength == d2.dExcitationFilterWaveLength &&
				d1.dEmissionFilterWaveBandwidth == d2.dEmissionFilterWaveBandwidth &&
				d1.dExcitationFilterWaveBandwidth == d2.dExcitationFilterWaveBandwidth;
		}
	}

	[Serializable]
	public class Quencher : Element
	{
		public bool bEmissionType;
		public double dEmissionWaveLength;
		public double dExcitationWaveLength;
		public double dEmissionFilterWaveLength;
		public double dExcitationFilterWaveLength;
		public double dEmissionFilterWaveBandwidth;
		public double dExcitationFilterWaveBandwidth;
	}

	/// <summary>A probe type: reporter dye plus quencher, with its exposure targets.</summary>
	[Serializable]
	public class ProbeType : Element
	{
		public Dye ReporterDye;
		public Quencher quencher;
		public double dDefaultExposureTime;
		public double dTargetInitialUpperIntensity;
		public double dTargetInitialDesiredIntensity;
		public double dTargetInitialLowerIntensity;
	}

	/// <summary>The default auto-exposure block of the application data file.</summary>
	public class _DyeDefaultAutoExposure
	{
		public double dPassiveReferenceDefaultExposureTime;
		public double dTargetInitialUpperIntensity;
		public double dTargetInitialDesiredIntensity;
		public double dTargetInitialLowerIntensity;
	}

	/// <summary>Chemistry helpers (name spelled as its callers write it).</summary>
	public static class Chemitry
	{
		/// <summary>
		/// True for the type name a sample or detector has when nothing marks it as standard,
		/// control, reference or NTC: a plain data well.
		/// </summary>
		public static bool IsDataName(string typeName)
		{
			return string.IsNullOrEmpty(typeName) ||
				typeName == eDNASampleType.Unknown.ToString() ||
				typeName == eDetectorType.Unknown.ToString();
		}
	}
}
