namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// Eject comes first, so it has the value 0 and is the default.
	/// </summary>
	public enum ScriptType
	{
		// Names other files use for these members are aliases. Members stand in value order, each
		// value's own name where Enum.ToString looks first (Mono keeps a sorted declaration order),
		// so ToString gives the names that are not aliases.
		Eject,
		Script,
		Prime,
		C1Prime = Prime,
		Globalstage
	}
}
