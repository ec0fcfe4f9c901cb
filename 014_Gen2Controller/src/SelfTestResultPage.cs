/*
 * Shows a self-test result control bound to the runtime context: Create builds it, Show calls the
 * base page then adds it to the root, and Hide removes it.
 */
using Gen2UI;
using Gen2Core;
using Gen2Instrument;

namespace Gen2Controller {
	public class SelfTestResultPage : UIPage {
		public SelfTestResultControl selfTestResult;

		public override void Create(UIContext ui, RuntimeContext runtime) {
			selfTestResult = new SelfTestResultControl();
			selfTestResult.DataContext = runtime;
			if (runtime.HwSettings.ScreenRatioMode == 1) {
				selfTestResult.Height = 728;
			}
		}
		public override void Show(UIContext ui, RuntimeContext runtime) {
			base.Show(ui, runtime);
			ui.Root.Show(selfTestResult, true);
		}
		public override void Hide(UIContext ui, RuntimeContext runtime) {
			ui.Root.Hide(selfTestResult);
		}
	}
}
