namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// The explicit values are kept because code may depend on the numbers.
	/// </summary>
	public enum ChipWellType
	{
		// Names other files use for these members are aliases. Members stand in value order, each
		// value's own name where Enum.ToString looks first (Mono keeps a sorted declaration order),
		// so ToString gives the names that are not aliases.
		Undefined = 0,
		CaptureInlet = 1,
		REAGENT_INLET = ReagentInlet,
		Reagent = ReagentInlet,
		ReagentInlet = 2,
		HarvestOutput = 3,
		HarvestInput = 4,
		Accumulators = 5,
		PrimeInlets = 6,
		Backload = 7
	}
}
