namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// SingleStep and RoomTemperature map to the two UtilsThermalProtocol builders.
	/// </summary>
	public enum C1ProtocolIncubationType
	{
		// Names other files use for these members are aliases. Members stand in value order, each
		// value's own name where Enum.ToString looks first (Mono keeps a sorted declaration order),
		// so ToString gives the names that are not aliases.
		// WaitAndHold is the hold between the experiments a step is split into.
		SingleStep,
		RoomTemperature,
		CycleAt = RoomTemperature,
		TemperatureProfile = Protocol,
		Protocol = 2,
		ThermalProfile = Protocol,
		None,
		NoIncubation = None,
		WaitAndHold
	}
}
