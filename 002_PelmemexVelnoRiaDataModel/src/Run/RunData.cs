// Run-level data held by a ChipRun, written from its callers in ChipRun: the camera, the run
// protocol, comments, heat-map layout and the application data of the three analysis types.
using System;
using System.Drawing;

namespace Pelmemex.VelnoRia.DataModel
{
	/// <summary>The camera geometry images of a run were taken with.</summary>
	[Serializable]
	public class CameraBase
	{
		/// <summary>Rotation of the image relative to the chip definition, in degrees.</summary>
		public double ImageRotationRelatedToChipDefinition;
		/// <summary>Size of one pixel on the chip, in the chip definition's length unit.</summary>
		public PointF PixelResolution = new PointF(1f, 1f);
		public Rectangle ActiveArea;
		public Size size;
		public int BitsPerColorPlane = 16;
		public int ColorFormat;
		public int ElementSizeInbytes = 2;

		public bool IsDirectionRotatedBy90Degrees
		{
			get
			{
				int ri = (int)(ImageRotationRelatedToChipDefinition + 0.5);
				return ri == 90 || ri == 270;
			}
		}
	}

	[Serializable]
	public class RunProtocol
	{
	}

	[Serializable]
	public class ChipRunComments
	{
	}

	[Serializable]
	public class CustomHeatMapLayout
	{
	}

	/// <summary>Which probe type gives which allele label in a genotyping run.</summary>
	[Serializable]
	public class GenoTypeLabelSetup
	{
		public string Allele1ProbeType = string.Empty;
		public string Allele2ProbeType = string.Empty;
		public string Allele1Label = "Allele X";
		public string Allele2Label = "Allele Y";

		public string GetAlleleLabelFromProbeType(string probeTypeName)
		{
			if (probeTypeName == Allele1ProbeType)
				return Allele1Label;
			if (probeTypeName == Allele2ProbeType)
				return Allele2Label;
			return probeTypeName;
		}
	}

	[Serializable]
	public class ChipRunAssayClassifiers
	{
		public DateTime CreateTime = DateTime.Now;
	}

	/// <summary>Genotyping (SNP) application data.</summary>
	[Serializable]
	public class GenoTypeAppData
	{
		public GenoTypeLabelSetup LabelSetup = new GenoTypeLabelSetup();
		public ChipRunAssayClassifiers ChipRunAssayClassifiers;
		public string QCRulesString = string.Empty;
		public CompositeChipRunData CompositeChipRun;
	}

	/// <summary>Gene expression (real-time PCR) application data.</summary>
	[Serializable]
	public class RealTimeAppData
	{
		public CompositeChipRunData CompositeChipRun;
	}

	/// <summary>Melting curve application data.</summary>
	[Serializable]
	public class MeltingCurveAppData
	{
		public CompositeChipRunData CompositeChipRun;
	}
}
