namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// A page of the main window that edits the open project.
	/// </summary>
	public interface IProtocolProjectEditor
	{
		ControllerProject ProtocolControl { set; }

		void RefreshVersion();

		void EditorActivated();

		void RedrawUI();
	}
}
