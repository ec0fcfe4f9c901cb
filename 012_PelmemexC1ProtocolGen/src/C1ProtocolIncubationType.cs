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
		None
	}
}
