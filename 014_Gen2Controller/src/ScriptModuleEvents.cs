/*
 * Declares eight event values numbered from zero, so Started is the default.
 */
namespace Gen2Controller
{
	public enum ScriptModuleEvents
	{
		Started
		,Paused
		,Resumed
		,Aborted
		,Finished
		,Error
		,SimulationStarted
		,SimulationFinished
	}
}
