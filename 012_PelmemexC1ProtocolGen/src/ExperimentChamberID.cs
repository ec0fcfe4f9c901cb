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
	}
}
