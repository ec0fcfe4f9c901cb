namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// None is 0, so an unset chamber reads as None.
	/// </summary>
	public enum ExperimentChamberID
	{
		// Names other files use for these members are aliases. Members stand in value order, each
		// value's own name where Enum.ToString looks first (Mono keeps a sorted declaration order),
		// so ToString gives the names that are not aliases.
		// The other files' names for the capture chamber and the five experiment chambers.
		c_unknown = None,
		None = 0,
		c_A1 = C,
		Capture1 = C,
		C = 1,
		c_A2 = E1,
		Reagent1 = E1,
		E1 = 2,
		c_A3 = E2,
		Reagent2 = E2,
		E2 = 3,
		c_A4 = E3,
		E3 = 4,
		Reagent3 = E3,
		c_A5 = E4,
		E4 = 5,
		DeliveryInlet1 = E4,
		c_A6 = E5,
		E5 = 6,
		DeliveryOutlet1 = E5,
		PH1S0 = 7,
	}
}
