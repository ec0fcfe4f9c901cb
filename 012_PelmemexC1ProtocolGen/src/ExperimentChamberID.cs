namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// None is 0, so an unset chamber reads as None.
	/// </summary>
	public enum ExperimentChamberID
	{
		None = 0,
		C = 1,
		E1 = 2,
		E2 = 3,
		E3 = 4,
		E4 = 5,
		E5 = 6,
		PH1S0 = 7,

		// Names other files give the same six chambers: the capture chamber and the five
		// experiment chambers in order.
		c_unknown = None,
		c_A1 = C,
		c_A2 = E1,
		c_A3 = E2,
		c_A4 = E3,
		c_A5 = E4,
		c_A6 = E5,
		Capture1 = C,
		Reagent1 = E1,
		Reagent2 = E2,
		Reagent3 = E3,
		DeliveryInlet1 = E4,
		DeliveryOutlet1 = E5,
	}
}
