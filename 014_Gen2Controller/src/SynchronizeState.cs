/*
 * Declares four values; Copying is zero, so the default is Copying rather than non.
 */
namespace Gen2Controller
{
	public enum SynchronizeState
	{
		Copying
		,Confirming
		,Updateing
		,non
	}
}
