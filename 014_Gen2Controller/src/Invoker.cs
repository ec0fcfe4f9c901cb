using System.Threading;
using System.Windows.Forms;

namespace Gen2Controller
{
    /// <summary>
    /// Shows an open file dialog on its own STA thread and waits for the result
    /// </summary>
    public class Invoker
    {
        public OpenFileDialog InvokeDialog;
        private Thread InvokeThread;
        private DialogResult InvokeResult;

        public Invoker(string title, string filter)
        {
            InvokeDialog = new OpenFileDialog();
            InvokeDialog.Title = title;
            InvokeDialog.Filter = filter;
            // The thread is created once here, and Thread.Start throws on a second call, so each
            // Invoker can show its dialog only once.
            InvokeThread = new Thread(new ThreadStart(InvokeMethod));
            // Windows Forms common dialogs require an STA thread.
            InvokeThread.SetApartmentState(ApartmentState.STA);
            InvokeResult = DialogResult.None;
        }

        /// <summary>
        /// Show the dialog and block until it is closed
        /// </summary>
        public DialogResult Invoke()
        {
            InvokeThread.Start();
            // Blocks the calling thread until the dialog closes.
            InvokeThread.Join();
            return InvokeResult;
        }

        private void InvokeMethod()
        {
            InvokeResult = InvokeDialog.ShowDialog();
        }
    }
}
