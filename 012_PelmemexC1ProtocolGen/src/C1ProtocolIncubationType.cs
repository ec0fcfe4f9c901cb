namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// SingleStep and RoomTemperature map to the two UtilsThermalProtocol builders.
	/// </summary>
	public enum C1ProtocolIncubationType
	{
		SingleStep,
		RoomTemperature,
		Protocol,
		None,

		// Names other files use for the members above, and the hold between split experiments.
		CycleAt = RoomTemperature,
		TemperatureProfile = Protocol,
		ThermalProfile = Protocol,
		NoIncubation = None,
		WaitAndHold = 4
	}
}
