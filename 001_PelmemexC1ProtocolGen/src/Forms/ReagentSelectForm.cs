/*
 * Lets the user pick a step's reagent from one of two lists: reagents already attached to steps of
 * the given type in the script, or mixes from the system and user reagent libraries. The
 * constructor fills both lists and checks the library option. Each radio button enables only its
 * own list through UpdateEnabled. The OK button or a double-click on either list reads the
 * selected item of the checked list and stores its object in one of the two result fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Pelmemex.C1.ProtocolGen.Forms
{
    /// <summary>
    /// Picks the reagent of a step: either a reagent another step of the same kind in the script
    /// already uses (SelectedReuseReagent), or a mix from the system or user library
    /// (SelectedReagentMix). Only one of the two is set on OK.
    /// </summary>
    public class ReagentSelectForm : XtraForm
    {
        private RadioButton radioButtonReuse;
        private RadioButton radioButtonLibrary;
        private ListBox listBoxReuse;
        private ListBox listBoxLibrary;
        private SimpleButton simpleButtonOK;
        private SimpleButton simpleButtonCancel;
        /// <summary>
        /// Both fields are cleared at every OK press, including a press that returns without
        /// closing the dialog.
        /// </summary>
        private C1ProtocolReagent selectedReuseReagent = null;
        private ReagentMix selectedReagentMix = null;

        public ReagentSelectForm(C1ProtocolScript script, C1ProtocolStepType stepType, ControllerProject ctrl)
        {
            InitializeComponent();

            if (script != null)
            {
                // Steps without a reagent are skipped. Distinct, using the reagent type's own
                // equality, keeps a reagent shared by several steps of this type to a single
                // entry.
                foreach (C1ProtocolReagent reagent in script.Steps.Where(x => x.StepType == stepType && x.Reagent != null).Select(x => x.Reagent).Distinct())
                {
                    this.listBoxReuse.Items.Add(new Item(reagent.Name, reagent));
                }
            }

            // System mixes are added before user mixes and the whole list is then sorted by name,
            // so the two libraries end up interleaved. Nothing removes duplicates, so a mix
            // present in both libraries is listed twice.
            List<ReagentMix> mixes = new List<ReagentMix>();
            if (ctrl.SystemReagentLibrary != null)
            {
                mixes.AddRange(ctrl.SystemReagentLibrary.ReagentMixes);
            }
            if (ctrl.UserReagentLibrary != null)
            {
                mixes.AddRange(ctrl.UserReagentLibrary.ReagentMixes);
            }
            foreach (ReagentMix mix in mixes.OrderBy(x => x.Name))
            {
                this.listBoxLibrary.Items.Add(new Item(mix.Name, mix));
            }

            // With no reusable reagents the reuse option cannot be chosen. Checking the library
            // option raises CheckedChanged, and UpdateEnabled then leaves only the library list
            // enabled.
            this.radioButtonReuse.Enabled = this.listBoxReuse.Items.Count > 0;
            this.radioButtonLibrary.Checked = true;
        }

        public C1ProtocolReagent SelectedReuseReagent
        {
            get { return this.selectedReuseReagent; }
        }

        public ReagentMix SelectedReagentMix
        {
            get { return this.selectedReagentMix; }
        }

        /// <summary>
        /// Only the list under the checked option is read. If that list has no selection, the
        /// method returns without setting DialogResult, so the dialog stays open with both results
        /// null. Setting DialogResult to OK is what closes the modal dialog.
        /// </summary>
        private void simpleButtonOK_Click(object sender, EventArgs e)
        {
            this.selectedReuseReagent = null;
            this.selectedReagentMix = null;
            if (this.radioButtonReuse.Checked && (this.listBoxReuse.SelectedItem != null))
            {
                this.selectedReuseReagent = ((Item)this.listBoxReuse.SelectedItem).Obj as C1ProtocolReagent;
            }
            else if (this.radioButtonLibrary.Checked && (this.listBoxLibrary.SelectedItem != null))
            {
                this.selectedReagentMix = ((Item)this.listBoxLibrary.SelectedItem).Obj as ReagentMix;
            }
            else
            {
                return;
            }
            this.DialogResult = DialogResult.OK;
        }

        private void UpdateEnabled()
        {
            this.listBoxReuse.Enabled = this.radioButtonReuse.Checked;
            this.listBoxLibrary.Enabled = this.radioButtonLibrary.Checked;
        }

        /// <summary>
        /// ListBox shows each entry through ToString, so the user sees Text while Obj carries the
        /// reagent or mix that OK hands back.
        /// </summary>
        private class Item
        {
            public Item(string text, object obj)
            {
                Text = text;
                Obj = obj;
            }
            public string Text { get; set; }
            public object Obj { get; set; }
            public override string ToString()
            {
                return Text;
            }
        }

        private void InitializeComponent()
        {
            this.radioButtonReuse = new RadioButton();
            this.radioButtonLibrary = new RadioButton();
            this.listBoxReuse = new ListBox();
            this.listBoxLibrary = new ListBox();
            this.simpleButtonOK = new SimpleButton();
            this.simpleButtonCancel = new SimpleButton();

            this.radioButtonReuse.Text = "Reuse a reagent of this script";
            this.radioButtonReuse.Location = new Point(12, 10);
            this.radioButtonReuse.AutoSize = true;
            this.radioButtonReuse.CheckedChanged += (s, e) => UpdateEnabled();
            this.listBoxReuse.Location = new Point(12, 32);
            this.listBoxReuse.Size = new Size(360, 90);
            this.listBoxReuse.DoubleClick += new EventHandler(this.simpleButtonOK_Click);

            this.radioButtonLibrary.Text = "Reagent mix from the library";
            this.radioButtonLibrary.Location = new Point(12, 132);
            this.radioButtonLibrary.AutoSize = true;
            this.radioButtonLibrary.CheckedChanged += (s, e) => UpdateEnabled();
            this.listBoxLibrary.Location = new Point(12, 154);
            this.listBoxLibrary.Size = new Size(360, 200);
            this.listBoxLibrary.DoubleClick += new EventHandler(this.simpleButtonOK_Click);

            this.simpleButtonOK.Text = "OK";
            this.simpleButtonOK.Location = new Point(216, 364);
            this.simpleButtonOK.Click += new EventHandler(this.simpleButtonOK_Click);
            this.simpleButtonCancel.Text = "Cancel";
            this.simpleButtonCancel.DialogResult = DialogResult.Cancel;
            this.simpleButtonCancel.Location = new Point(297, 364);

            this.Controls.Add(this.radioButtonReuse);
            this.Controls.Add(this.listBoxReuse);
            this.Controls.Add(this.radioButtonLibrary);
            this.Controls.Add(this.listBoxLibrary);
            this.Controls.Add(this.simpleButtonOK);
            this.Controls.Add(this.simpleButtonCancel);
            this.AcceptButton = this.simpleButtonOK;
            this.CancelButton = this.simpleButtonCancel;
            this.ClientSize = new Size(384, 400);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select Reagent";
        }
    }
}
