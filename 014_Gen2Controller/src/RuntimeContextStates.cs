/*
 * Declares eight runtime states; Booting is zero, so an unset value reads as Booting.
 */
namespace Gen2Controller
{
	public enum RuntimeContextStates
	{
		Booting
		,BootingRunningSelfTest
		,RunningSelfTest
		,SelfTestCompletedWithErrors
		,RunningScript
		,Idle
		,ScriptCompleted
		,MajorError
	}
}
