// Enums of the data model, written from their callers.
using System;

namespace Pelmemex.VelnoRia.DataModel
{
	/// <summary>Application types; a chip definition holds them as a bit mask.</summary>
	[Serializable]
	public enum VelnoRiaApplications
	{
		Undefined = 0,
		None = Undefined,
		GeneExpression = 0x01,
		SNP = 0x02,
		DID = 0x04,
		ImmunoMatrix = 0x08,
		MeltingCurve = 0x10,
		ThermalOnly = 0x20,
		Unknown = 0x40
	}

	/// <summary>How the runs of a combined chip run match each other.</summary>
	[Serializable]
	public enum AnnotationMatchType
	{
		None,
		Sample,
		Reagent,
		ReagentAndSample
	}

	public enum ChipIteratorOrdering
	{
		ChamberOrder,
		InletOrder
	}

	public enum ScanOrder
	{
		RowByRow_TL2BR,
		RowByRow_BR2TL
	}

	public enum CalculationType
	{
		Normalization
	}

	public enum SurfaceType
	{
		/// <summary>2D polynomial of degree 3.</summary>
		Poly2D_3
	}
}
