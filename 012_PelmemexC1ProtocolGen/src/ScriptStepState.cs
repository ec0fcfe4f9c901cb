namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// None is 0, the default before a step runs.
	/// </summary>
	public enum ScriptStepState
	{
		None = 0,
		Completed,
		Incomplete,
		ready,
		ERROR,

		// Names other files use for the members above.
		New = None,
		Complete = Completed,
		Configured = Completed,
	}
}
