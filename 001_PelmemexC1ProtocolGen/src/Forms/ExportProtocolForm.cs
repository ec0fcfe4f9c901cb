/*
 * Lets the user pick a version of the open project, name it and choose a file, then saves it alone
 * in a new project marked as a template. The constructor fills the version list in the project's
 * order and preselects the active version, its name and a default file. The Export handler checks
 * the inputs, writes the file and closes with OK only when the write succeeds. Any problem shows a
 * message and keeps the form open.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Pelmemex.C1.ProtocolGen.Properties;

namespace Pelmemex.C1.ProtocolGen.Forms
{
    /// <summary>
    /// File ▸ Export as template: writes a copy of one version of the open project, marked as a
    /// template, in a project file of its own. Modify Protocol imports such files (Import
    /// template). The open project and its file name are not changed.
    /// </summary>
    public class ExportProtocolForm : XtraForm
    {
        /// <summary>
        /// Supplies the project and active version; it is read here and never written.
        /// </summary>
        private ControllerProject protocolControl;
        private ComboBoxEdit comboBoxEditVersion;
        private TextEdit textEditName;
        private ButtonEdit buttonEditFile;
        private SimpleButton simpleButtonOK;
        private SimpleButton simpleButtonCancel;

        public ExportProtocolForm(ControllerProject protocolControl)
        {
            this.protocolControl = protocolControl;

            this.Text = "Export as Template";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ClientSize = new System.Drawing.Size(480, 150);

            Label labelVersion = new Label { Text = "Version", Location = new System.Drawing.Point(12, 15), AutoSize = true };
            this.comboBoxEditVersion = new ComboBoxEdit { Name = "comboBoxEditVersion", Location = new System.Drawing.Point(120, 12), Width = 348 };
            // Typing is disabled, so the selected index always matches a position in the project's
            // Versions array.
            this.comboBoxEditVersion.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            Label labelName = new Label { Text = "Template name", Location = new System.Drawing.Point(12, 45), AutoSize = true };
            this.textEditName = new TextEdit { Name = "textEditName", Location = new System.Drawing.Point(120, 42), Width = 348 };
            Label labelFile = new Label { Text = "File", Location = new System.Drawing.Point(12, 75), AutoSize = true };
            this.buttonEditFile = new ButtonEdit { Name = "buttonEditFile", Location = new System.Drawing.Point(120, 72), Width = 348 };
            this.buttonEditFile.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            this.buttonEditFile.ButtonClick += buttonEditFile_ButtonClick;
            this.simpleButtonOK = new SimpleButton { Name = "simpleButtonOK", Text = "Export", Location = new System.Drawing.Point(300, 112), Size = new System.Drawing.Size(80, 26) };
            this.simpleButtonCancel = new SimpleButton { Name = "simpleButtonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(388, 112), Size = new System.Drawing.Size(80, 26) };
            this.simpleButtonOK.Click += simpleButtonOK_Click;
            this.Controls.AddRange(new Control[] { labelVersion, comboBoxEditVersion, labelName, textEditName, labelFile, buttonEditFile, simpleButtonOK, simpleButtonCancel });
            this.AcceptButton = this.simpleButtonOK;
            this.CancelButton = this.simpleButtonCancel;

            // Without a project, the list stays empty and nothing is preselected, so Export
            // refuses.
            if (protocolControl.Project != null)
            {
                foreach (C1ProtocolVersion v in protocolControl.Project.Versions)
                {
                    this.comboBoxEditVersion.Properties.Items.Add(string.Format("{0} {1}", v.Name, v.VersionOrRevisionString));
                }
                // IndexOf returns -1 when the active version is null or not in the array, which
                // leaves nothing selected.
                this.comboBoxEditVersion.SelectedIndex = Array.IndexOf(protocolControl.Project.Versions, protocolControl.ActiveVersion);
                if (protocolControl.ActiveVersion != null)
                {
                    this.textEditName.Text = protocolControl.ActiveVersion.Name;
                    // The default path is the remembered template folder plus the version's
                    // file-safe name and the extension. With no remembered folder, only the file
                    // name is used.
                    this.buttonEditFile.EditValue = Path.Combine(Settings.Default.UserTemplatePath ?? string.Empty, protocolControl.ActiveVersion.FileSafeVersionName + Resources.FileNameExtension);
                }
            }
        }

        void buttonEditFile_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            SaveFileDialog fdlg = new SaveFileDialog();
            fdlg.InitialDirectory = Settings.Default.UserTemplatePath;
            fdlg.Filter = Resources.FileNameTemplateFilter;
            // Only the current file name is passed; the folder always starts at the remembered
            // template path.
            fdlg.FileName = Path.GetFileName(Convert.ToString(this.buttonEditFile.EditValue));
            if (fdlg.ShowDialog(this) == DialogResult.OK)
            {
                this.buttonEditFile.EditValue = fdlg.FileName;
            }
        }

        void simpleButtonOK_Click(object sender, EventArgs e)
        {
            int index = this.comboBoxEditVersion.SelectedIndex;
            string fileName = Convert.ToString(this.buttonEditFile.EditValue);
            // Each of the four inputs is required, and whitespace-only text counts as missing.
            if (protocolControl.Project == null || index < 0 || string.IsNullOrWhiteSpace(this.textEditName.Text) || string.IsNullOrWhiteSpace(fileName))
            {
                XtraMessageBox.Show("Select a version and enter a template name and file.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The selected version is passed to the constructor, and only the result gets the new
            // name and template state.
            C1ProtocolVersion template = new C1ProtocolVersion(protocolControl.Project.Versions[index]);
            template.Name = this.textEditName.Text.Trim();
            template.VersionState = C1ProtocolVersion.VersionStates.template;
            // The new project holds just this one version, so the file is a template project of
            // its own.
            C1ProtocolProject project = new C1ProtocolProject();
            project.AddVersion(template);

            try
            {
                // FileMode.Create replaces an existing file of that name, and FileShare.None keeps
                // others from opening it while it is written.
                using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    new BinaryFormatter().Serialize(stream, project);
                }
                // The folder is remembered only after a successful write, so the next export and
                // the browse dialog start there.
                Settings.Default.UserTemplatePath = Path.GetDirectoryName(Path.GetFullPath(fileName));
                Settings.Default.Save();
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("The template failed to save to the path:\n" + fileName + "\n" + ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // The Export button has no DialogResult of its own, so only this line closes the form.
            // Validation or save failures return earlier and leave it open.
            this.DialogResult = DialogResult.OK;
        }
    }
}
