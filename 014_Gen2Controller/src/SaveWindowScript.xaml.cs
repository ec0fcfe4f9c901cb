using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using Ionic.Zip;

namespace Gen2Controller
{
    public partial class SaveWindowScript : Window
    {



        RuntimeContext context;
        string returnFileName; // the new filename to be sent back or null if the user cancels
        bool doLibraries = false; // save to libraries or not

        public SaveWindowScript()
        {
            InitializeComponent();
        }

        // we all have our own methodology for knocking together a quick window to edit some data - here it is...
        public static string SaveScript(RuntimeContext context, bool doLibraries)
        {
            SaveWindowScript SaveDialog = new SaveWindowScript();
            SaveDialog.doLibraries = doLibraries;
            if (doLibraries)
            {
                SaveDialog.scriptDataGrid.ItemsSource = context.ScriptManager.CommonScripts; // no problem we can bind the script list to the grid
                SaveDialog.Title = "Save To Installed Script Libraries";
            }
            else
            {
                SaveDialog.scriptDataGrid.ItemsSource = context.ScriptManager.Scripts; // no problem we can bind the script list to the grid
            }
            // Must be set before ShowDialog because the button handlers use it.
            SaveDialog.context = context;
            SaveDialog.ShowDialog();
            return SaveDialog.returnFileName;
        }


        
        public bool CheckFileName(bool skipOK = false)
        {
            // A null result means the name is invalid, false means it clashes with an existing
            // file, and true means it can be saved.
            bool? canSave = (doLibraries) ? context.ScriptManager.Storage.CanSaveCommonScript(returnFileName) : 
                                            context.ScriptManager.Storage.CanSaveScript(returnFileName);
            if (canSave == null)
            {
                MessageBox.Show("The filename is not valid");
                return false;
            }
            else
                if (canSave == true)
                {
                    if (!skipOK)
                        MessageBox.Show("The filename is valid and does not conflict with existing " +  ((doLibraries) ? "script libraries" : "scripts"));
                    return true;
                }
                else
                {
                    MessageBox.Show("The filename conflicts with an existing " + ((doLibraries) ? "script library" : "script"));
                    return false;
                }
        }

        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            // IsCancel also routes Escape here.
            returnFileName = null;
            Close();
        }

        private void Button_Click_Save(object sender, RoutedEventArgs e)
        {
            // Empty text becomes ".py" and is left to the storage check.
            returnFileName = newFileNameTextBox.Text.Trim();
            // check if the filename needs a .py added to it
            if (!returnFileName.EndsWith(".py", StringComparison.InvariantCultureIgnoreCase) &&
                !returnFileName.EndsWith(".pyd", StringComparison.InvariantCultureIgnoreCase) &&
                !returnFileName.EndsWith(".pyc", StringComparison.InvariantCultureIgnoreCase))
            {
                // GetFileNameWithoutExtension drops any other extension and any folder part, so
                // "tests\run.txt" becomes "run.py" and "run" becomes "run.py".
                returnFileName = Path.GetFileNameWithoutExtension(returnFileName) + ".py";
            }
            // The success message is skipped because the window closes at once; on failure the
            // name is cleared so that nothing is returned.
            if (CheckFileName(true))
                Close();
            else
                returnFileName = null;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            returnFileName = newFileNameTextBox.Text.Trim();
            // check if the filename needs a .py added to it
            if (!returnFileName.EndsWith(".py", StringComparison.InvariantCultureIgnoreCase) &&
                !returnFileName.EndsWith(".pyd", StringComparison.InvariantCultureIgnoreCase) &&
                !returnFileName.EndsWith(".pyc", StringComparison.InvariantCultureIgnoreCase))
            {
                returnFileName = Path.GetFileNameWithoutExtension(returnFileName) + ".py";
            }

            CheckFileName();
            // Cleared after every check so that closing the window any way other than a successful
            // Save makes SaveScript return null.
            returnFileName = null;
        }

        private void newFileNameTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Save stays enabled once any text has been typed.
            saveButton.IsEnabled = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            newFileNameTextBox.Focus();
        }
    }
}
