/*
 * Declares fourteen event values numbered from zero in declaration order, so reordering members
 * changes their numeric values.
 */
namespace Gen2Controller
{
	public enum ScriptManagerEvents
	{
		ReadingScripts
		,ReadScriptsDone
		,ReadScriptsDoneZero
		,ReadExternalScriptsDoneZero
		,ReadProjectsDone
		,ReadProjectsDoneZero
		,DeletingScript
		,DeleteScriptDone
		,CopyAllScriptsNext
		,CopyAllScriptsNextDone
		,CopyAllScriptsDone
		,RequireConfirmation
		,UpdateAllScripts
		,ScriptIOError
	}
}
