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
	}
}
