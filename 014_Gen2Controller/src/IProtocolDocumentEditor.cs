/*
 * Adds insert mode, undo and redo, fixed slice width and the current protocol control to the
 * document editor.
 */
namespace Gen2Controller
{
	public interface IProtocolDocumentEditor : IDocumentEditor
	{
		void SetInsertMode(bool state);
		bool GetInsertMode();
		bool CanRedo();
		bool CanUndo();
		void Redo();
		void Undo();
        ProtocolEditor.ProtocolControl GetCurrentProtocolControl();
        bool IsFixedSliceWidth { get; set; }
	}
}
