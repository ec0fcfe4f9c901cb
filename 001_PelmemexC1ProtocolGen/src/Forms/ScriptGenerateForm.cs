/*
 * Generates the active version's scripts into a folder and reports an estimated run time for each
 * one. The constructor suggests a folder: the first ready removable drive, otherwise the project
 * file's folder. GenerateScripts builds each script once per chip barcode, saves the output, and
 * runs every saved file through the simulator to fill both the results list and the worksheet
 * data. It then writes the worksheet PDF and stamps the generation date on the version. The
 * Generate button wraps this with a folder prompt, a wait cursor and error messages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Pelmemex.C1.ProtocolGen.ScriptGenerator;

namespace Pelmemex.C1.ProtocolGen.Forms
{
    /// <summary>
    /// Writes the scripts of the active version to a chosen folder: one .pyc per script and chip
    /// barcode, the .prj, the thermal protocols and the Common libraries, then the run time of each
    /// script from the simulator and the protocol worksheet PDF.
    /// </summary>
    public class ScriptGenerateForm : XtraForm
    {
        /// <summary>
        /// The active version is read from this controller when generation runs, so the version
        /// written is the one active at that moment.
        /// </summary>
        private ControllerProject protocolControl;
        private Label labelInstructions;
        private TextBox textBoxFolder;
        private SimpleButton simpleButtonBrowse;
        private ListView listViewResults;
        private SimpleButton simpleButtonGenerate;
        private SimpleButton simpleButtonClose;

        public ScriptGenerateForm(ControllerProject ctrl)
        {
            this.protocolControl = ctrl;
            InitializeComponent();

            this.labelInstructions.Text = MessageStrings.ScriptGenerationInstructions;
            DriveInfo usbDrive = null;
            // Any exception while enumerating drives is swallowed. usbDrive then stays null and
            // the project-folder fallback applies.
            try
            {
                usbDrive = DriveInfo.GetDrives().FirstOrDefault(d => d.DriveType == DriveType.Removable && d.IsReady);
            }
            catch
            {
            }
            // A removable drive takes precedence over the project folder. With neither, the box
            // stays empty and Generate opens the folder browser first.
            if (usbDrive != null)
            {
                this.labelInstructions.Text = MessageStrings.ScriptGenerationUSBInstructions;
                this.textBoxFolder.Text = usbDrive.RootDirectory.FullName;
            }
            else if (!string.IsNullOrWhiteSpace(ctrl.ProjectFilename))
            {
                this.textBoxFolder.Text = Path.GetDirectoryName(ctrl.ProjectFilename);
            }
        }

        /// <summary>
        /// Reads and writes the text box directly, so a value set here is the folder that Generate
        /// uses.
        /// </summary>
        public string OutputFolder
        {
            get { return this.textBoxFolder.Text; }
            set { this.textBoxFolder.Text = value; }
        }

        /// <summary>
        /// One line per generated script: script name, barcode, estimated run time.
        /// </summary>
        public string[][] Results
        {
            // The third cell of a row may hold an error or unsupported-system message rather than
            // a time.
            get { return this.listViewResults.Items.Cast<ListViewItem>().Select(x => x.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray(); }
        }

        /// <summary>
        /// Generates the scripts of the active version into the folder and estimates their run
        /// times. Returns the estimates by script file.
        /// </summary>
        public Dictionary<string, TimeSpan> GenerateScripts(string outputFolder)
        {
            // This one version object is used by every step below, including the date stamp at the
            // end.
            C1ProtocolVersion version = this.protocolControl.ActiveVersion;
            Dictionary<string, TimeSpan> estimates = new Dictionary<string, TimeSpan>();
            // Rows from an earlier run are cleared, so the list reflects only this call. The
            // returned dictionary is also new on each call.
            this.listViewResults.Items.Clear();

            // CreateDirectory does nothing when the folder exists and otherwise creates any
            // missing parent folders too.
            Directory.CreateDirectory(outputFolder);

            C1ScriptGenerator gen = new C1ScriptGenerator(ControllerLicensing.GetSystemSecurity(), version.ChipDefinition, version, outputFolder);
            foreach (C1ProtocolScript script in version.Scripts)
            {
                // Each script is exploded once and then generated for every barcode of the chip
                // definition. S scripts and B barcodes therefore give S×B generate calls; for
                // example, 2 scripts and 3 barcodes give 6.
                C1ProtocolScript explodedScript = ControllerScript.GetExplodedScript(script);
                foreach (C1ProtocolChipDefinition.BarcodeDefinition barcode in version.ChipDefinition.Barcodes)
                {
                    gen.GenerateScriptForBarcode(explodedScript, barcode);
                }
            }
            // Saving follows generation of all scripts. The estimate loop below then walks
            // gen.SavedScriptBarcodeFiles.
            gen.SaveOutputFiles(version, outputFolder);

            // The worksheet data is created before the simulator loop because each successful
            // estimate is added to it.
            ReportDataSetFactory dsf = QRCGenerateForm.CreateWorksheetData(this.protocolControl, version, string.Empty);

            // The simulator runs each saved script against the output folder, which holds the
            // Scripts and Common folders it reads.
            ScriptValidateAndEstimate validate = new ScriptValidateAndEstimate(outputFolder);
            // Each tuple is used as follows: Item1 (script name) and Item2 (barcode) go to the
            // list and the worksheet, and Item3 (the file path) is passed to the simulator and
            // used as the dictionary key.
            foreach (var scriptFile in gen.SavedScriptBarcodeFiles)
            {
                string estimateText;
                // Failures are caught per file, so the remaining scripts are still estimated and
                // listed. Only successful runs enter the dictionary and the worksheet data.
                try
                {
                    if (ScriptValidateAndEstimate.SystemSupported())
                    {
                        validate.ValidateScript(scriptFile.Item3);
                        estimates[scriptFile.Item3] = validate.LastRun;
                        dsf.AddScriptBarcodeEstimate(scriptFile.Item1, scriptFile.Item2, validate.LastRun);
                        // Hours are floored from TotalHours, so runs over a day still show every
                        // hour, while Minutes is the 0–59 component. For example, 1 day 2 h 30 min
                        // gives "26 hours, 30 minutes".
                        estimateText = string.Format("{0} hours, {1} minutes", Math.Floor(validate.LastRun.TotalHours), validate.LastRun.Minutes);
                    }
                    else
                    {
                        estimateText = MessageStrings.SCRIPT_ESTIMATE_WINDOWS7_REQUIRED;
                    }
                }
                catch (Exception ex)
                {
                    estimateText = "No estimate: " + ex.Message.Trim();
                }
                this.listViewResults.Items.Add(new ListViewItem(new string[] { scriptFile.Item1, scriptFile.Item2, estimateText }));
            }

            string worksheet = Path.Combine(outputFolder, dsf.QRCFilename);
            // If the user answers No, the existing worksheet file is not deleted before
            // GenerateQRCPDF is called.
            if (File.Exists(worksheet))
            {
                if (XtraMessageBox.Show(MessageStrings.ScriptGenerationOverwriteQRC, "Generate Scripts", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    File.Delete(worksheet);
                }
            }
            dsf.GenerateQRCPDF(outputFolder);

            // DateTime.Now is local time. The stamp is set only after every step above has
            // finished without throwing.
            version.GenerateScriptsDate = DateTime.Now;
            // Closing now returns OK: the version changed (its scripts date) and is saved again.
            this.simpleButtonClose.DialogResult = DialogResult.OK;
            return estimates;
        }

        private void simpleButtonBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.SelectedPath = this.textBoxFolder.Text;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    this.textBoxFolder.Text = dlg.SelectedPath;
                }
            }
        }

        /// <summary>
        /// An empty folder opens the browser first. Cancelling it leaves the box empty, and nothing
        /// is generated.
        /// </summary>
        private void simpleButtonGenerate_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.textBoxFolder.Text))
            {
                simpleButtonBrowse_Click(sender, e);
                if (string.IsNullOrWhiteSpace(this.textBoxFolder.Text))
                {
                    return;
                }
            }

            // An exception skips the cursor reset inside try, so finally resets it as well. The
            // permission catch must stay ahead of the general catch to get its own message.
            try
            {
                this.UseWaitCursor = true;
                GenerateScripts(this.textBoxFolder.Text);
                this.UseWaitCursor = false;
                XtraMessageBox.Show(MessageStrings.ScriptGenerationComplete, "Generate Scripts", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (UnauthorizedAccessException)
            {
                XtraMessageBox.Show(MessageStrings.ScriptGenerateFolderPermissionsError, "Generate Scripts", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(MessageStrings.ScriptGenerateFolderGeneralError + "\n" + ex.Message, "Generate Scripts", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                this.UseWaitCursor = false;
            }
        }

        private void InitializeComponent()
        {
            this.labelInstructions = new Label();
            this.textBoxFolder = new TextBox();
            this.simpleButtonBrowse = new SimpleButton();
            this.listViewResults = new ListView();
            this.simpleButtonGenerate = new SimpleButton();
            this.simpleButtonClose = new SimpleButton();

            this.labelInstructions.Location = new Point(12, 10);
            this.labelInstructions.Size = new Size(560, 34);
            this.textBoxFolder.Location = new Point(12, 48);
            this.textBoxFolder.Width = 470;
            this.simpleButtonBrowse.Text = "Browse...";
            this.simpleButtonBrowse.Location = new Point(492, 46);
            this.simpleButtonBrowse.Click += new EventHandler(this.simpleButtonBrowse_Click);

            this.listViewResults.Location = new Point(12, 80);
            this.listViewResults.Size = new Size(560, 200);
            this.listViewResults.View = View.Details;
            this.listViewResults.FullRowSelect = true;
            this.listViewResults.Columns.Add("Script", 200);
            this.listViewResults.Columns.Add("Chip", 160);
            this.listViewResults.Columns.Add("Estimated Run Time", 190);

            this.simpleButtonGenerate.Text = "Generate";
            this.simpleButtonGenerate.Location = new Point(411, 290);
            this.simpleButtonGenerate.Click += new EventHandler(this.simpleButtonGenerate_Click);
            this.simpleButtonClose.Text = "Close";
            this.simpleButtonClose.DialogResult = DialogResult.Cancel;
            this.simpleButtonClose.Location = new Point(492, 290);

            this.Controls.Add(this.labelInstructions);
            this.Controls.Add(this.textBoxFolder);
            this.Controls.Add(this.simpleButtonBrowse);
            this.Controls.Add(this.listViewResults);
            this.Controls.Add(this.simpleButtonGenerate);
            this.Controls.Add(this.simpleButtonClose);
            this.CancelButton = this.simpleButtonClose;
            this.ClientSize = new Size(584, 326);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Generate Scripts";
        }
    }
}
