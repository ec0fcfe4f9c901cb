/*
 * Asks the user to confirm a script operation chosen by the ScriptManager's mode, then on Yes
 * closes the dialog and calls the runtime's OperateScript. AskScript must run before the prompt is
 * shown, since it sets the message and the Yes button label.
 */
using System.Windows;
using System.Windows.Controls;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for ConfirmScriptOperationControl.xaml
    /// </summary>
    public partial class ConfirmScriptOperationControl : UserControl
    {
        ScriptInformation scriptInfo;
        UIContext ui;
        public ConfirmScriptOperationControl(UIContext ui)            
        {
            this.ui = ui;
            InitializeComponent();
        }

        public void AskScript(ScriptInformation si)
        {
            scriptInfo = si;
            // Delete names the script and Refresh lists new chip types; any other mode, or Refresh
            // with no new chip types, leaves the text and button label from an earlier prompt.
            switch (ui.Runtime.ScriptManager.OperationMode)
            {
                 case ScriptOperationMode.Delete:
                    this.NameTextBlock.Text = string.Format("Are you sure you want to delete script:\n '{0}'?",scriptInfo.Name);
                    this.YesButton.Content = "Yes, delete it";
                    break;
                 case ScriptOperationMode.Refresh:
                     if (ui.Runtime.ScriptManager.NewChipTypes.Count > 0)
                     {
                         // Appending to a null string in C# treats it as empty; each prefix gets
                         // an "X" and entries are joined by " ,", so prefixes A and B give "AX
                         // ,BX".
                         string s = null;
                         for (int i = 0; i < ui.Runtime.ScriptManager.NewChipTypes.Count;i++ )
                         {
                             s += ui.Runtime.ScriptManager.NewChipTypes[i].BarcodePrefix + "X";
                             if (i < (ui.Runtime.ScriptManager.NewChipTypes.Count - 1))
                                 s += " ,";
                         }

                         this.NameTextBlock.Text = string.Format("New chip type {0} detected. Do you want to update system?", s);
                         this.YesButton.Content = "Yes, update" ;
                         
                     }
                     break;
            }
            
        }
        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            // Here OperateScript runs synchronously on the UI thread after the dialog is hidden.
            ui.HideScriptOperationDialog();
            ui.Runtime.OperateScript();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ui.HideScriptOperationDialog();
        }
    }
}
