/*
 * Edits the active version's submission data on a copy: the constructor copies the stored data, or
 * builds new data from the version when none is stored, and LoadData pushes it into controls that
 * InitializeComponent lays out row by row through AddRow. The attachment buttons change the copy's
 * attachment list at once and redraw the list box, while text, number and IFC fields are read back
 * only in AcceptChanges, which OK calls before closing. AcceptChanges ends by putting the copy on
 * the version. The read-only and publisher flags decide which controls can be changed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Pelmemex.C1.ProtocolGen.Forms
{
    /// <summary>
    /// Edits the publication summary (Script Hub submission data) of the active version on a copy;
    /// OK puts the copy on the version, so it is saved with the project. Read-only mode only shows
    /// it. The level of validation is set by publishers only.
    /// </summary>
    public class PublicationSummaryForm : XtraForm
    {
        private ControllerProject protocolControl;
        private C1ProtocolVersion version;
        /// <summary>
        /// The working copy; attachment add and remove change its FileAttachments at once, the
        /// other fields reach it only in AcceptChanges.
        /// </summary>
        private C1ProtocolVersionSubmissionData data;
        private bool readOnly;
        /// <summary>
        /// Only publishers can change the level of validation; for others AcceptChanges leaves the
        /// stored level as it was.
        /// </summary>
        private bool isPublisher;
        private TableLayoutPanel table;
        private TextBox textEditName;
        private TextBox textEditAuthors;
        private TextBox textEditInstitution;
        private TextBox textEditLab;
        private TextBox textEditTags;
        private TextBox memoEditOverview;
        private TextBox memoEditMethod;
        private NumericUpDown spinEditChipRuns;
        private NumericUpDown spinEditPrepTime;
        private NumericUpDown spinEditLevelOfValidation;
        private TextBox memoEditPerformance;
        private DataGridView gridTestedCells;
        private DataGridView gridPublications;
        private ListBox listBoxAttachments;
        private CheckedListBox checkedListBoxIFC;
        private SimpleButton simpleButtonAddAttachment;
        private SimpleButton simpleButtonRemoveAttachment;
        private SimpleButton simpleButtonOK;
        private SimpleButton simpleButtonCancel;

        public PublicationSummaryForm(ControllerProject ctrl, bool readOnly, bool isPublisher)
        {
            this.protocolControl = ctrl;
            this.version = ctrl.ActiveVersion;
            this.readOnly = readOnly;
            this.isPublisher = isPublisher;
            // A copy of the stored data when present; otherwise fresh data built from the version
            // itself.
            this.data = (this.version.AppStoreSubmissionData != null)
                ? new C1ProtocolVersionSubmissionData(this.version.AppStoreSubmissionData)
                : new C1ProtocolVersionSubmissionData(this.version);
            InitializeComponent();
            LoadData();
        }

        /// <summary>
        /// The copy being edited.
        /// </summary>
        public C1ProtocolVersionSubmissionData SubmissionData
        {
            get { return this.data; }
        }

        private void LoadData()
        {
            this.textEditName.Text = this.data.Name;
            this.textEditAuthors.Text = this.data.Authors;
            this.textEditInstitution.Text = this.data.Institution;
            this.textEditLab.Text = this.data.Lab;
            this.textEditTags.Text = this.data.Tags;
            this.memoEditOverview.Text = this.data.Overview;
            this.memoEditMethod.Text = this.data.Method;
            // NumericUpDown keeps its default minimum of 0 here, and a Value below the minimum
            // throws, so negative stored numbers load as 0 (e.g. -1 shows 0).
            this.spinEditChipRuns.Value = Math.Max(0, this.data.Performance.NumberofChipRuns);
            this.spinEditPrepTime.Value = Math.Max(0, this.data.Performance.PrepTimeHours);
            this.spinEditLevelOfValidation.Value = Math.Max(0, this.data.LevelOfValidation);
            this.memoEditPerformance.Text = this.data.Performance.Description;
            ListGrid.Show(this.gridTestedCells, this.data.Performance.TestedCells);
            ListGrid.Show(this.gridPublications, this.data.Performance.Publications);
            UpdateAttachments();

            // IFC choices come only from the chip definition's publication control; each key is
            // checked when the stored list holds it, compared via ToUpper, so a stored "abc"
            // checks key "ABC".
            if ((this.version.ChipDefinition != null) && (this.version.ChipDefinition.PublicationControl != null))
            {
                foreach (var support in this.version.ChipDefinition.PublicationControl.IFCSupports)
                {
                    this.checkedListBoxIFC.Items.Add(support.Key, this.data.IFCSupports.Any(x => x.ToUpper() == support.Key.ToUpper()));
                }
            }

            // Walks only the table's direct children; the attachment buttons sit inside a
            // FlowLayoutPanel there, so they are handled on the next line.
            foreach (Control c in this.table.Controls)
            {
                if (c is TextBox) ((TextBox)c).ReadOnly = this.readOnly;
                else if (c is NumericUpDown) c.Enabled = !this.readOnly;
                else if (c is DataGridView) ((DataGridView)c).ReadOnly = this.readOnly;
                else if (c is CheckedListBox || c is SimpleButton) c.Enabled = !this.readOnly;
            }
            this.simpleButtonAddAttachment.Enabled = this.simpleButtonRemoveAttachment.Enabled = !this.readOnly;
            // Must follow the loop, which enabled every NumericUpDown from readOnly alone; this
            // narrows the level of validation to publishers.
            this.spinEditLevelOfValidation.Enabled = !this.readOnly && this.isPublisher;
            // With OK hidden AcceptChanges cannot run, and Cancel still closes.
            this.simpleButtonOK.Visible = !this.readOnly;
        }

        private void UpdateAttachments()
        {
            this.listBoxAttachments.Items.Clear();
            // Items are added in FileAttachments order, so a list box index is also an index into
            // that list, which the remove handler relies on.
            foreach (var a in this.data.FileAttachments)
            {
                this.listBoxAttachments.Items.Add(a.Name + " (" + a.Path + ")");
            }
        }

        /// <summary>
        /// Attaches a file by its full path.
        /// </summary>
        public void AddAttachment(string fileName)
        {
            // Normalizing to a full path lets a relative and an absolute path to the same file
            // count as duplicates; the comparison ignores case. The stored name is the file-name
            // part, e.g. "run.csv" for "C:\Data\run.csv".
            string fullPath = Path.GetFullPath(fileName);
            if (this.data.FileAttachments.Any(x => string.Equals(x.Path, fullPath, StringComparison.OrdinalIgnoreCase)))
            {
                XtraMessageBox.Show(MessageStrings.AttachmentAlreadyIncluded, "Attachments", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            this.data.FileAttachments.Add(new C1ProtocolVersionSubmissionData.FileAttachment(Path.GetFileName(fullPath), fullPath));
            UpdateAttachments();
        }

        /// <summary>
        /// Takes the edited fields into the copy and puts it on the version.
        /// </summary>
        public void AcceptChanges()
        {
            // Validate gives the focused control its validation pass so a value still being typed,
            // such as in a NumericUpDown, is committed before the fields are read.
            this.Validate();
            this.data.Name = this.textEditName.Text;
            this.data.Authors = this.textEditAuthors.Text;
            this.data.Institution = this.textEditInstitution.Text;
            this.data.Lab = this.textEditLab.Text;
            this.data.Tags = this.textEditTags.Text;
            this.data.Overview = this.memoEditOverview.Text;
            this.data.Method = this.memoEditMethod.Text;
            this.data.Performance.NumberofChipRuns = (int)this.spinEditChipRuns.Value;
            this.data.Performance.PrepTimeHours = (int)this.spinEditPrepTime.Value;
            this.data.Performance.Description = this.memoEditPerformance.Text;
            if (this.isPublisher)
            {
                this.data.LevelOfValidation = (int)this.spinEditLevelOfValidation.Value;
            }
            // The list is replaced wholesale by the checked keys, so a stored support not offered
            // by the current chip definition is dropped.
            this.data.IFCSupports = this.checkedListBoxIFC.CheckedItems.Cast<string>().ToList();
            // This assignment is what makes the edits visible on the version and saved with the
            // project.
            this.version.AppStoreSubmissionData = this.data;
        }

        private void simpleButtonOK_Click(object sender, EventArgs e)
        {
            AcceptChanges();
            this.DialogResult = DialogResult.OK;
        }

        private void simpleButtonAddAttachment_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                // Starts in the project's folder when the project has a file name, otherwise in
                // the dialog's default folder.
                if (!string.IsNullOrWhiteSpace(this.protocolControl.ProjectFilename))
                {
                    dlg.InitialDirectory = Path.GetDirectoryName(this.protocolControl.ProjectFilename);
                }
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    AddAttachment(dlg.FileName);
                }
            }
        }

        private void simpleButtonRemoveAttachment_Click(object sender, EventArgs e)
        {
            int index = this.listBoxAttachments.SelectedIndex;
            // Nothing selected gives -1, and the click does nothing.
            if (index >= 0)
            {
                this.data.FileAttachments.RemoveAt(index);
                UpdateAttachments();
            }
        }

        private void AddRow(string caption, Control control, int height)
        {
            // The post-increment returns the old count as the new row index, so rows are numbered
            // 0, 1, 2 in call order; the first call, with RowCount 0, fills row 0 and leaves
            // RowCount 1.
            int row = this.table.RowCount++;
            this.table.RowStyles.Add(new RowStyle(SizeType.Absolute, height));
            // The caption goes in column 0 (150 px wide) and the control fills column 1, which
            // takes the rest of the width.
            Label label = new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left | AnchorStyles.Top, Margin = new Padding(3, 6, 3, 3) };
            control.Dock = DockStyle.Fill;
            this.table.Controls.Add(label, 0, row);
            this.table.Controls.Add(control, 1, row);
        }

        /// <summary>
        /// Multiline text box with a vertical scroll bar, used for the long free-text fields.
        /// </summary>
        private static TextBox Memo()
        {
            return new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical };
        }

        private static DataGridView Grid()
        {
            return new DataGridView { RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
        }

        /// <summary>
        /// The spin editors cap chip runs at 100000, prep time at 10000 hours and level of
        /// validation at 10. The table is added before the bottom button panel; WinForms docks the
        /// last-added control first, so the buttons take the bottom strip and the Fill table gets
        /// the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.table = new TableLayoutPanel();
            this.textEditName = new TextBox { Name = "textEditName" };
            this.textEditAuthors = new TextBox { Name = "textEditAuthors" };
            this.textEditInstitution = new TextBox { Name = "textEditInstitution" };
            this.textEditLab = new TextBox { Name = "textEditLab" };
            this.textEditTags = new TextBox { Name = "textEditTags" };
            this.memoEditOverview = Memo();
            this.memoEditOverview.Name = "memoEditOverview";
            this.memoEditMethod = Memo();
            this.memoEditMethod.Name = "memoEditMethod";
            this.spinEditChipRuns = new NumericUpDown { Name = "spinEditChipRuns", Maximum = 100000 };
            this.spinEditPrepTime = new NumericUpDown { Name = "spinEditPrepTime", Maximum = 10000 };
            this.spinEditLevelOfValidation = new NumericUpDown { Name = "spinEditLevelOfValidation", Maximum = 10 };
            this.memoEditPerformance = Memo();
            this.memoEditPerformance.Name = "memoEditPerformance";
            this.gridTestedCells = Grid();
            this.gridPublications = Grid();
            this.listBoxAttachments = new ListBox();
            this.checkedListBoxIFC = new CheckedListBox { CheckOnClick = true };
            this.simpleButtonAddAttachment = new SimpleButton { Text = "Add...", Width = 70 };
            this.simpleButtonRemoveAttachment = new SimpleButton { Text = "Remove", Width = 70 };
            this.simpleButtonOK = new SimpleButton { Text = "OK" };
            this.simpleButtonCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel };

            this.table.Dock = DockStyle.Fill;
            this.table.AutoScroll = true;
            this.table.ColumnCount = 2;
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150));
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            this.table.RowCount = 0;

            AddRow("Protocol name", this.textEditName, 28);
            AddRow("Authors", this.textEditAuthors, 28);
            AddRow("Institution", this.textEditInstitution, 28);
            AddRow("Lab", this.textEditLab, 28);
            AddRow("Tags", this.textEditTags, 28);
            AddRow("Overview", this.memoEditOverview, 60);
            AddRow("Method", this.memoEditMethod, 60);
            AddRow("Number of chip runs", this.spinEditChipRuns, 28);
            AddRow("Prep time (hours)", this.spinEditPrepTime, 28);
            AddRow("Performance", this.memoEditPerformance, 60);
            AddRow("Tested cells", this.gridTestedCells, 90);
            AddRow("Publications", this.gridPublications, 90);
            FlowLayoutPanel attachmentButtons = new FlowLayoutPanel();
            attachmentButtons.Controls.Add(this.simpleButtonAddAttachment);
            attachmentButtons.Controls.Add(this.simpleButtonRemoveAttachment);
            AddRow("Attachments", this.listBoxAttachments, 70);
            AddRow(string.Empty, attachmentButtons, 34);
            AddRow("IFC supports", this.checkedListBoxIFC, 70);
            AddRow("Level of validation", this.spinEditLevelOfValidation, 28);

            this.simpleButtonAddAttachment.Click += new EventHandler(this.simpleButtonAddAttachment_Click);
            this.simpleButtonRemoveAttachment.Click += new EventHandler(this.simpleButtonRemoveAttachment_Click);
            this.simpleButtonOK.Click += new EventHandler(this.simpleButtonOK_Click);

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(this.simpleButtonCancel);
            buttons.Controls.Add(this.simpleButtonOK);

            this.Controls.Add(this.table);
            this.Controls.Add(buttons);
            this.CancelButton = this.simpleButtonCancel;
            this.ClientSize = new Size(640, 700);
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Publication Summary";
        }
    }
}
