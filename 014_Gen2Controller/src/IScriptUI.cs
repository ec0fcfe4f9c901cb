/*
 * Supplies the script UI container and common descriptors, and ends or cancels UI.
 */
namespace Gen2Controller
{
	public interface IScriptUI
	{
		object GetScriptUIContainer();
        ScriptUIDescriptor GetCommonScriptUI(string type);
		void EndUI(ScriptUIDescriptor ui);
		void CancelUI();
	}
}
