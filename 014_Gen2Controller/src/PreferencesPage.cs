/*
 * Hosts a preferences control bound to the UI context rather than the runtime, and refreshes it
 * through ShowPreferences each time the page is shown.
 */
using Gen2Core;
using Gen2UI;
using Gen2Instrument;
using ProtocolEditor;
using Gen2Controller.Properties;

namespace Gen2Controller {
	public class PreferencesPage : UIPage {
		public PreferencesControl diag;

		public override void Create(UIContext ui, RuntimeContext runtime) {
			diag = new PreferencesControl(ui);
			diag.DataContext = ui;
			if (runtime.HwSettings.ScreenRatioMode == 1) {
				diag.Height = 728;
			}

			// Registers the tools toolbar item as one this page requires.
			RequiredToolbarItems.Add(ui.ToolsToolbarItem);
		}

		public override void Show(UIContext ui, RuntimeContext runtime) {
			base.Show(ui, runtime);
			diag.ShowPreferences();
			ui.Root.Show(diag, true);
		}

		public override void Hide(UIContext ui, RuntimeContext runtime) {
			ui.Root.Hide(diag);
		}
	}
}
