/*
 * Declares three values; New is zero, so the default is New, not None.
 */
namespace Gen2Controller
{
	public enum SystemKeyFileState
	{
		New
		,Update
		,None
	}
}
