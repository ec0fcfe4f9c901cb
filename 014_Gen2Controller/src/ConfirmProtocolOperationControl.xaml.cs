/*
 * Shows a yes/no prompt for a thermal protocol operation and, on Yes, runs the runtime's
 * OperateProtocol in the background. A caller first calls one of the AskProtocol overloads, which
 * set the prompt text and the action; the Yes and Cancel handlers both close the dialog through
 * the UIContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for ConfirmProtocolOperationControl.xaml
    /// </summary>
    public partial class ConfirmProtocolOperationControl : UserControl
    {
        /// <summary>
        /// yesAction is set by both AskProtocol overloads to the runtime's OperateProtocol, which
        /// carries out the operation the manager's mode asks for.
        /// </summary>
        ProtocolEditor.Protocol pcl;
        UIContext ui;
        Action yesAction = null;
        public ConfirmProtocolOperationControl(UIContext ui)            
        {
            this.ui = ui;
            InitializeComponent();
        }

        public void AskProtocol(ProtocolEditor.Protocol pi)
        {
            pcl = pi;
            yesAction = ui.Runtime.OperateProtocol;
            string psName = "";            
            // Only Delete and Save produce a message; any other mode leaves the text empty while
            // yesAction is still set.
            switch (ui.Runtime.PclManager.OperationMode)
            {
                case ProtocolOperationMode.Delete:
                    psName = "Do you want to delete thermal protocol file " + ui.Runtime.PclManager.CurrentProtocol.Filename;
                    break;
                case ProtocolOperationMode.Save:
                    psName = string.Format("Thermal protocol file {0} exists. Do you want to replace it?",ui.Runtime.PclManager.CurrentProtocol.Filename);
                    break;
            }
            this.NameTextBlock.Text = psName;
        }

        /// <summary>
        /// Shows the caller-supplied text instead of building one from the mode; a one-argument
        /// call binds to the overload above, since C# prefers the candidate with no omitted
        /// optional parameter.
        /// </summary>
        public void AskProtocol(ProtocolEditor.Protocol pi, ProtocolEditor.ProtocolOperateConfirmEventArgs args=null)
        {
            this.NameTextBlock.Text = args.Content;
            yesAction = ui.Runtime.OperateProtocol;
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            ui.HideProtocolOperationDialog();

            if (yesAction != null)
            {
                // The dialog is hidden first, then the action runs on a thread-pool task so the UI
                // thread is not held; if no AskProtocol call set yesAction, Yes only closes the
                // dialog.
                Task.Factory.StartNew(() =>
                {
                    yesAction();
                });
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ui.HideProtocolOperationDialog();
        }
    }
}
