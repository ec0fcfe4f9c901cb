namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// A view that edits one step.
	/// </summary>
	public interface IStepEditor
	{
		bool ReadOnly { get; set; }

		C1ProtocolScriptStep Step { get; set; }

		ControllerProject ProtocolControl { get; set; }

		void RefreshStep();
	}
}
