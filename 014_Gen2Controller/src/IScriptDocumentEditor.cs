/*
 * Adds whitespace visibility and a read-only mode to the document editor.
 */
namespace Gen2Controller
{
	public interface IScriptDocumentEditor : IDocumentEditor
	{
		void SetSpaceVisibility(bool state);
		void SetReadOnlyMode();
	}
}
