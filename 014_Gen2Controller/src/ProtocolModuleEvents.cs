/*
 * Declares eleven event values numbered from zero, so Started is the default.
 */
namespace Gen2Controller
{
	public enum ProtocolModuleEvents
	{
		Started
		,Paused
		,Resumed
		,Aborted
		,Finished
		,Parsed
		,RunNextInstruction
		,UpdateActiveSlice
		,Error
		,SimulationStarted
		,SimulationFinished
	}
}
