/*
 * Wraps an error control bound to the runtime context: Create builds it, Show calls the base page
 * then adds it to the root, and Hide removes it.
 */
using Gen2UI;
using Gen2Core;
using Gen2Instrument;

namespace Gen2Controller {
	public class MajorErrorPage : UIPage {
		public MajorErrorControl error;

		public override void Create(UIContext ui, RuntimeContext runtime) {
			error = new MajorErrorControl();
			error.DataContext = runtime;
		}
		public override void Show(UIContext ui, RuntimeContext runtime) {
			base.Show(ui, runtime);
			ui.Root.Show(error, true);
		}
		public override void Hide(UIContext ui, RuntimeContext runtime) {
			ui.Root.Hide(error);
		}
	}
}
