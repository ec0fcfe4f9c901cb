namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// Undefined is first, so it has the value 0 and is the default.
	/// </summary>
	public enum C1ProtocolStepType
	{
		Undefined,
		Capture,
		Harvest,
		Flowthrough,
		Mix,
		Backload,
		Script,
		Eject,
		Neutralize,
		Prime
	}
}
