namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// The explicit values are kept because code may depend on the numbers.
	/// </summary>
	public enum ChipWellType
	{
		Undefined = 0,
		CaptureInlet = 1,
		ReagentInlet = 2,
		HarvestOutput = 3,
		HarvestInput = 4,
		Accumulators = 5,
		PrimeInlets = 6,
		Backload = 7,

		// Names other files use for the reagent inlet.
		REAGENT_INLET = ReagentInlet,
		Reagent = ReagentInlet
	}
}
