/*
 * Declares five operation modes, with None at zero as the default.
 */
namespace Gen2Controller
{
	public enum ScriptOperationMode
	{
		None
		,Delete
		,Read
		,CopyAll
		,Refresh
	}
}
