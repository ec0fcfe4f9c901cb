namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// None is 0, the default before a step runs.
	/// </summary>
	public enum ScriptStepState
	{
		// Names other files use for these members are aliases. Members stand in value order, each
		// value's own name where Enum.ToString looks first (Mono keeps a sorted declaration order),
		// so ToString gives the names that are not aliases.
		New = None,
		None = 0,
		Complete = Completed,
		Completed = 1,
		Configured = Completed,
		Incomplete,
		ready,
		ERROR,
	}
}
