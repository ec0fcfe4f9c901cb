/*
 * Reads its own copy of the user library from that library's file path and edits the mixes in that
 * copy. The list box shows the mixes sorted by name, and selecting one loads the editor through
 * UpdateMixEditor. While the editor loads, the updating flag stops the change handlers from
 * writing values back into the mix. Type and instruction edits are written to the mix at once, but
 * a name edit is committed only on Validating, after a uniqueness check. Add, Copy and Remove
 * change the mix collection and then rebuild the list. SaveLibrary commits any pending name edit
 * and writes the file.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Pelmemex.C1.ProtocolGen.Forms
{
    /// <summary>
    /// Edits the user reagent mix library: add, copy from the system library or remove mixes,
    /// edit a mix's components. The dialog edits the library as read from its file, so Cancel
    /// leaves the caller's library as it was; Save writes the file and returns OK (the caller
    /// reloads the library).
    /// </summary>
    public class ReagentLibraryForm : XtraForm
    {
        private ControllerProject protocolControl;
        /// <summary>
        /// A separate instance read from the file, so edits do not touch ctrl.UserReagentLibrary.
        /// </summary>
        private ReagentLibrary library;
        private ListBox listBoxMixes;
        private TextBox textBoxName;
        private ComboBox comboBoxType;
        private TextBox textBoxInstructions;
        private DataGridView dataGridViewComponents;
        private SimpleButton simpleButtonAdd;
        private SimpleButton simpleButtonImport;
        private SimpleButton simpleButtonRemove;
        private SimpleButton simpleButtonSave;
        private SimpleButton simpleButtonCancel;
        /// <summary>
        /// True while UpdateMixEditor fills the controls, so the handlers do not treat those
        /// assignments as user edits.
        /// </summary>
        private bool updating = false;

        public ReagentLibraryForm(ControllerProject ctrl)
        {
            this.protocolControl = ctrl;
            this.library = ReagentLibrary.ReadXmlFile(ctrl.UserReagentLibrary.LibraryPath);
            InitializeComponent();
            this.comboBoxType.Items.AddRange(new object[] { ReagentMix.ReagentMixType.Primary, ReagentMix.ReagentMixType.Secondary });
            UpdateMixList(null);
        }

        public ReagentLibrary Library
        {
            get { return this.library; }
        }

        private ReagentMix SelectedMix
        {
            get { return this.listBoxMixes.SelectedItem as ReagentMix; }
        }

        private void UpdateMixList(ReagentMix select)
        {
            // After the rebuild nothing is selected unless select is given, so UpdateMixEditor
            // then clears and disables the editor.
            this.listBoxMixes.Items.Clear();
            foreach (ReagentMix mix in this.library.ReagentMixes.OrderBy(x => x.Name))
            {
                this.listBoxMixes.Items.Add(mix);
            }
            if (select != null)
            {
                this.listBoxMixes.SelectedItem = select;
            }
            UpdateMixEditor();
        }

        private void UpdateMixEditor()
        {
            ReagentMix mix = this.SelectedMix;
            this.updating = true;
            // All four edit controls are enabled only while a mix is selected.
            this.textBoxName.Enabled = this.comboBoxType.Enabled = this.textBoxInstructions.Enabled = this.dataGridViewComponents.Enabled = (mix != null);
            this.textBoxName.Text = (mix != null) ? mix.Name : string.Empty;
            this.comboBoxType.SelectedItem = (mix != null) ? (object)mix.MixType : null;
            this.textBoxInstructions.Text = (mix != null) ? mix.SpecialInstructions : string.Empty;
            // When no mix is selected, mix?.ReagentComponents passes null.
            ListGrid.Show(this.dataGridViewComponents, mix?.ReagentComponents);
            this.updating = false;
        }

        /// <summary>
        /// Adds an empty primary mix with the name, which must not be in the library yet.
        /// </summary>
        public ReagentMix AddMix(string name)
        {
            ReagentMix mix = new ReagentMix();
            mix.Name = name;
            mix.MixType = ReagentMix.ReagentMixType.Primary;
            mix.SpecialInstructions = string.Empty;
            // The existence check needs a mix object, so the mix is built before the check; a
            // blank name throws the same exception, and nothing is added in either case.
            if (string.IsNullOrWhiteSpace(name) || this.library.ReagentMixNameExistsInLibrary(mix))
            {
                throw new ArgumentException("The reagent mix name is already used in the library");
            }
            this.library.ReagentMixes.Add(mix);
            // Rebuilding with the new mix selected loads it into the editor.
            UpdateMixList(mix);
            return mix;
        }

        /// <summary>
        /// Writes the library to its file.
        /// </summary>
        public void SaveLibrary()
        {
            // Validate raises Validating on the control being edited, so a name still being typed
            // is committed or reverted before the write.
            this.Validate();
            this.library.WriteXmlFile(null);
        }

        private void simpleButtonAdd_Click(object sender, EventArgs e)
        {
            // Picks the lowest unused number: with "New Reagent Mix 1" and "New Reagent Mix 2"
            // present, n ends at 3; this comparison is exact-case.
            int n = 1;
            while (this.library.ReagentMixes.Any(x => x.Name == "New Reagent Mix " + n))
            {
                n++;
            }
            try
            {
                // Any exception from AddMix is shown in the message box below.
                AddMix("New Reagent Mix " + n);
                this.textBoxName.Focus();
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(ex.Message, "Reagent Mix Library", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void simpleButtonImport_Click(object sender, EventArgs e)
        {
            // A picker built in code, listing the system library's mixes by name, and disposed
            // when this block ends.
            using (Form pick = new Form())
            {
                ListBox list = new ListBox { Dock = DockStyle.Fill, DisplayMember = "Name" };
                foreach (ReagentMix mix in this.protocolControl.SystemReagentLibrary.ReagentMixes.OrderBy(x => x.Name))
                {
                    list.Items.Add(mix);
                }
                Button ok = new Button { Text = "Copy", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                pick.Controls.Add(list);
                pick.Controls.Add(ok);
                pick.AcceptButton = ok;
                pick.Text = "System Reagent Mixes";
                pick.StartPosition = FormStartPosition.CenterParent;
                pick.ClientSize = new Size(300, 360);
                // Nothing is copied when the picker closes any other way or with no item selected.
                if ((pick.ShowDialog(this) == DialogResult.OK) && (list.SelectedItem != null))
                {
                    // The value returned by ImportReagentMix becomes the selection after the
                    // rebuild.
                    UpdateMixList(this.library.ImportReagentMix((ReagentMix)list.SelectedItem));
                }
            }
        }

        private void simpleButtonRemove_Click(object sender, EventArgs e)
        {
            ReagentMix mix = this.SelectedMix;
            if (mix == null)
            {
                return;
            }
            // Only the in-memory copy changes; the file changes only on Save.
            this.library.ReagentMixes.Remove(mix);
            UpdateMixList(null);
        }

        private void simpleButtonSave_Click(object sender, EventArgs e)
        {
            try
            {
                SaveLibrary();
                // Set only after the write succeeds; on failure the message is shown and the form
                // stays open.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("The reagent mix library could not be saved.\n" + ex.Message, "Reagent Mix Library", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void textBoxName_Validating(object sender, CancelEventArgs e)
        {
            ReagentMix mix = this.SelectedMix;
            // Skipped while the editor is loading, when no mix is selected, or when the name is
            // unchanged.
            if (this.updating || (mix == null) || (mix.Name == this.textBoxName.Text))
            {
                return;
            }
            // The check ignores case and skips the mix itself: with another mix named "Buffer",
            // the name "buffer" is rejected, but renaming "Buffer" to "BUFFER" passes. e.Cancel is
            // not set, so the old name is restored and focus moves on.
            if (string.IsNullOrWhiteSpace(this.textBoxName.Text) ||
                this.library.ReagentMixes.Any(x => x != mix && string.Equals(x.Name, this.textBoxName.Text, StringComparison.OrdinalIgnoreCase)))
            {
                XtraMessageBox.Show("Reagent mix names must be unique", "Reagent Mix Library", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                this.textBoxName.Text = mix.Name;
                return;
            }
            mix.Name = this.textBoxName.Text;
            int index = this.listBoxMixes.SelectedIndex;
            // Assigning the item at the same index makes the list show the new name; the list is
            // not re-sorted until the next UpdateMixList.
            this.listBoxMixes.Items[index] = mix;
        }

        private void comboBoxType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.updating && (this.SelectedMix != null) && (this.comboBoxType.SelectedItem != null))
            {
                // The type is written to the mix as soon as the selection changes.
                this.SelectedMix.MixType = (ReagentMix.ReagentMixType)this.comboBoxType.SelectedItem;
            }
        }

        private void textBoxInstructions_TextChanged(object sender, EventArgs e)
        {
            if (!this.updating && (this.SelectedMix != null))
            {
                // Each change to the text is written to the mix at once.
                this.SelectedMix.SpecialInstructions = this.textBoxInstructions.Text;
            }
        }

        /// <summary>
        /// Selecting a different mix in the list reloads the editor through UpdateMixEditor, and
        /// the list shows each mix by its Name.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBoxMixes = new ListBox();
            this.textBoxName = new TextBox();
            this.comboBoxType = new ComboBox();
            this.textBoxInstructions = new TextBox();
            this.dataGridViewComponents = new DataGridView();
            this.simpleButtonAdd = new SimpleButton();
            this.simpleButtonImport = new SimpleButton();
            this.simpleButtonRemove = new SimpleButton();
            this.simpleButtonSave = new SimpleButton();
            this.simpleButtonCancel = new SimpleButton();
            Label labelName = new Label();
            Label labelType = new Label();
            Label labelInstructions = new Label();
            Label labelComponents = new Label();

            this.listBoxMixes.Location = new Point(12, 12);
            this.listBoxMixes.Size = new Size(220, 400);
            this.listBoxMixes.DisplayMember = "Name";
            this.listBoxMixes.SelectedIndexChanged += (s, e) => UpdateMixEditor();

            this.simpleButtonAdd.Text = "Add";
            this.simpleButtonAdd.Location = new Point(12, 418);
            this.simpleButtonAdd.Width = 70;
            this.simpleButtonAdd.Click += new EventHandler(this.simpleButtonAdd_Click);
            this.simpleButtonImport.Text = "Copy...";
            this.simpleButtonImport.Location = new Point(87, 418);
            this.simpleButtonImport.Width = 70;
            this.simpleButtonImport.Click += new EventHandler(this.simpleButtonImport_Click);
            this.simpleButtonRemove.Text = "Remove";
            this.simpleButtonRemove.Location = new Point(162, 418);
            this.simpleButtonRemove.Width = 70;
            this.simpleButtonRemove.Click += new EventHandler(this.simpleButtonRemove_Click);

            labelName.Text = "Name";
            labelName.Location = new Point(244, 14);
            labelName.AutoSize = true;
            this.textBoxName.Location = new Point(330, 12);
            this.textBoxName.Width = 300;
            this.textBoxName.Validating += new CancelEventHandler(this.textBoxName_Validating);
            labelType.Text = "Mix type";
            labelType.Location = new Point(244, 42);
            labelType.AutoSize = true;
            this.comboBoxType.Location = new Point(330, 40);
            this.comboBoxType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxType.SelectedIndexChanged += new EventHandler(this.comboBoxType_SelectedIndexChanged);
            labelInstructions.Text = "Instructions";
            labelInstructions.Location = new Point(244, 70);
            labelInstructions.AutoSize = true;
            this.textBoxInstructions.Location = new Point(330, 68);
            this.textBoxInstructions.Size = new Size(300, 44);
            this.textBoxInstructions.Multiline = true;
            this.textBoxInstructions.TextChanged += new EventHandler(this.textBoxInstructions_TextChanged);
            labelComponents.Text = "Components";
            labelComponents.Location = new Point(244, 120);
            labelComponents.AutoSize = true;
            this.dataGridViewComponents.Location = new Point(244, 140);
            this.dataGridViewComponents.Size = new Size(520, 272);
            this.dataGridViewComponents.AllowUserToAddRows = true;
            this.dataGridViewComponents.AllowUserToDeleteRows = true;

            this.simpleButtonSave.Text = "Save";
            this.simpleButtonSave.Location = new Point(603, 418);
            this.simpleButtonSave.Click += new EventHandler(this.simpleButtonSave_Click);
            this.simpleButtonCancel.Text = "Cancel";
            this.simpleButtonCancel.DialogResult = DialogResult.Cancel;
            this.simpleButtonCancel.Location = new Point(684, 418);

            this.Controls.Add(this.listBoxMixes);
            this.Controls.Add(this.simpleButtonAdd);
            this.Controls.Add(this.simpleButtonImport);
            this.Controls.Add(this.simpleButtonRemove);
            this.Controls.Add(labelName);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(labelType);
            this.Controls.Add(this.comboBoxType);
            this.Controls.Add(labelInstructions);
            this.Controls.Add(this.textBoxInstructions);
            this.Controls.Add(labelComponents);
            this.Controls.Add(this.dataGridViewComponents);
            this.Controls.Add(this.simpleButtonSave);
            this.Controls.Add(this.simpleButtonCancel);
            this.CancelButton = this.simpleButtonCancel;
            this.ClientSize = new Size(776, 454);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Reagent Mix Library";
        }
    }
}
