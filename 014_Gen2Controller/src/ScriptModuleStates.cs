/*
 * Declares ten state values; Idle is zero and so the default.
 */
namespace Gen2Controller
{
	public enum ScriptModuleStates
	{
		Idle
		,Running
		,Paused
		,Pausing
		,Resuming
		,Aborting
		,Finished
		,Aborted
		,Simulating
		,Error
	}
}
