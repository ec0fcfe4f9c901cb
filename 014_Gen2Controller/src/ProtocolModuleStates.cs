/*
 * Declares ten state values; Idle is zero and so the default of an unset field.
 */
namespace Gen2Controller
{
	public enum ProtocolModuleStates
	{
		Idle
		,Running
		,Paused
		,Pausing
		,Resuming
		,Aborting
		,Finished
		,Aborted
		,Parsing
		,Error
	}
}
