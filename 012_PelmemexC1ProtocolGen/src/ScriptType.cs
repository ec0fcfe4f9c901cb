namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// Eject comes first, so it has the value 0 and is the default.
	/// </summary>
	public enum ScriptType
	{
		Eject,
		Script,
		Prime,
		Globalstage,

		// Name the generator uses for Prime.
		C1Prime = Prime
	}
}
