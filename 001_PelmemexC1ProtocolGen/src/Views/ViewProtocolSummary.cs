/*
 * Lists the active version's visible scripts in a list box. Selecting one runs ShowScript, which
 * fills the reagent table with that script's reagent steps and hands the script to the chip
 * picture. RefreshVersion rebuilds the script list and tries to keep the script that was selected;
 * EditorActivated calls it each time the page is shown. RedrawUI only repaints the chip picture.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Pelmemex.C1.ProtocolGen.Controls;

namespace Pelmemex.C1.ProtocolGen.Views
{
    /// <summary>
    /// "Reagent Assignment" page: for the script chosen on the left, every step with its reagent,
    /// volume and chip inlets, and the chip picture coloured by the script's reagents.
    /// </summary>
    public class ViewProtocolSummary : ProjectEditorView, IProtocolProjectEditor
    {
        private ListBoxControl listBoxControlScripts;
        private ListView listViewReagents;
        private ControlChipInletAssignment controlChipInletAssignment1;

        public ViewProtocolSummary()
        {
            this.listBoxControlScripts = new ListBoxControl();
            this.listBoxControlScripts.Name = "listBoxControlScripts";
            this.listBoxControlScripts.Dock = DockStyle.Left;
            this.listBoxControlScripts.Width = 220;
            // The items are the script objects themselves, and the list shows their Name.
            this.listBoxControlScripts.DisplayMember = "Name";
            this.listBoxControlScripts.SelectedIndexChanged += listBoxControlScripts_SelectedIndexChanged;

            this.listViewReagents = new ListView();
            this.listViewReagents.Name = "listViewReagents";
            this.listViewReagents.View = View.Details;
            this.listViewReagents.FullRowSelect = true;
            this.listViewReagents.Dock = DockStyle.Top;
            this.listViewReagents.Height = 220;
            this.listViewReagents.Columns.Add("Step", 150);
            this.listViewReagents.Columns.Add("Reagent", 200);
            this.listViewReagents.Columns.Add("Volume", 80);
            this.listViewReagents.Columns.Add("IFC Inlets", 200);

            this.controlChipInletAssignment1 = new ControlChipInletAssignment();
            this.controlChipInletAssignment1.Name = "controlChipInletAssignment1";
            this.controlChipInletAssignment1.AssignmentMode = ControlChipInletAssignment.ReagentAssignmentMode.None;
            this.controlChipInletAssignment1.Dock = DockStyle.Fill;

            // Docking lays out the last-added control first. The script list takes the full height
            // on the left, the reagent table takes the top of what remains, and the chip picture
            // fills the rest.
            this.Controls.Add(this.controlChipInletAssignment1);
            this.Controls.Add(this.listViewReagents);
            this.Controls.Add(this.listBoxControlScripts);
        }

        void listBoxControlScripts_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowScript(this.listBoxControlScripts.SelectedItem as C1ProtocolScript);
        }

        private void ShowScript(C1ProtocolScript script)
        {
            this.listViewReagents.Items.Clear();
            if (script != null)
            {
                // Steps without a reagent are left out of the table.
                foreach (C1ProtocolScriptStep step in script.Steps.Where(x => x.Reagent != null))
                {
                    string[] inlets = step.Reagent.ChipInletAssigments ?? new string[0];
                    ListViewItem item = new ListViewItem(new string[] { step.Name, step.Reagent.Name, step.Reagent.Volume, string.Join(", ", inlets) });
                    item.ForeColor = step.Reagent.DisplayColor;
                    this.listViewReagents.Items.Add(item);
                }
            }
            // This is set even for null, so the chip picture is cleared when no script is shown.
            this.controlChipInletAssignment1.ProtocolScript = script;
        }

        #region IProtocolProjectEditor
        public override void RefreshVersion()
        {
            C1ProtocolVersion version = protocolControl == null ? null : protocolControl.ActiveVersion;
            // Remembered before the list is cleared, so the same script can be selected again.
            object selected = this.listBoxControlScripts.SelectedItem;
            this.listBoxControlScripts.Items.Clear();
            if (version != null)
            {
                foreach (C1ProtocolScript script in version.VisibleScripts)
                {
                    this.listBoxControlScripts.Items.Add(script);
                }
            }
            if (this.listBoxControlScripts.Items.Count > 0)
            {
                // IndexOf finds the old item only if the same object was added again. Otherwise it
                // gives -1 and Math.Max falls back to 0, so a previous selection missing from the
                // new list leads to the first script.
                int index = selected == null ? 0 : this.listBoxControlScripts.Items.IndexOf(selected);
                this.listBoxControlScripts.SelectedIndex = Math.Max(index, 0);
                // Called directly as well, so the table and picture are rebuilt even when setting
                // SelectedIndex did not raise the change event.
                ShowScript(this.listBoxControlScripts.SelectedItem as C1ProtocolScript);
            }
            else
            {
                ShowScript(null);
            }
        }

        /// <summary>
        /// Assignments are made on the Protocol Recipe page, so the lists are read again whenever
        /// this page is shown.
        /// </summary>
        public void EditorActivated()
        {
            RefreshVersion();
        }

        public void RedrawUI()
        {
            // Only the chip picture is repainted; the lists are left as they are.
            this.controlChipInletAssignment1.RefreshView();
        }
        #endregion
    }
}
