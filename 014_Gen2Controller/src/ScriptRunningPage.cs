/*
 * Wraps a script-running control bound to the runtime context. Create must run first, because Show
 * and Hide both use the control it builds.
 */
using Gen2UI;
using Gen2Core;
using Gen2Instrument;
using ProtocolEditor;
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;
using System.Windows;

namespace Gen2Controller
{
	public class ScriptRunningPage : UIPage
	{
		public ScriptRunningControl scriptRunning;

		public override void Create(UIContext ui, RuntimeContext runtime) {
			scriptRunning = new ScriptRunningControl();
			scriptRunning.DataContext = runtime;
			// With ScreenRatioMode 1 the control height is fixed at 728; other modes keep the
			// control's default height.
			if (runtime.HwSettings.ScreenRatioMode == 1) {
				scriptRunning.Height = 728;
			}
		}

		public override void Show(UIContext ui, RuntimeContext runtime) {
			base.Show(ui, runtime);
			ui.Root.Show(scriptRunning, true);
		}

		public override void Hide(UIContext ui, RuntimeContext runtime) {
			ui.Root.Hide(scriptRunning);
		}
	}
}
