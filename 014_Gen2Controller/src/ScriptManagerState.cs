/*
 * Declares seven state values; Ready is zero and thus the default.
 */
namespace Gen2Controller
{
    public enum ScriptManagerState
	{
		Ready
		,Reading
		,Adding
		,Deleting
		,CopyingAll
		,Updating
		,IOError
	}
}
