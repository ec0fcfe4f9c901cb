/*
 * Fills a two-column list with every error, then every warning, each row tagged with its kind, and
 * writes a summary line from their counts. The caller chooses the text of the single button, which
 * closes the dialog with OK on click, Enter or Escape.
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
    /// Lists the errors and warnings of a design rule check; the one button closes it.
    /// </summary>
    public class DesignRuleCheckForm : XtraForm
    {
        private Label labelSummary;
        private ListView listViewResults;
        private SimpleButton simpleButtonClose;

        public DesignRuleCheckForm(IEnumerable<string> errors, IEnumerable<string> warnings, string buttonText)
        {
            InitializeComponent();
            this.simpleButtonClose.Text = buttonText;

            // A null sequence counts as empty. Each sequence is turned into an array once, so it
            // is enumerated only once and its length is ready for the summary.
            string[] errorList = (errors ?? new string[0]).ToArray();
            string[] warningList = (warnings ?? new string[0]).ToArray();
            foreach (string error in errorList)
            {
                this.listViewResults.Items.Add(new ListViewItem(new string[] { "Error", error }));
            }
            foreach (string warning in warningList)
            {
                this.listViewResults.Items.Add(new ListViewItem(new string[] { "Warning", warning }));
            }

            // With nothing found, the summary says so. Otherwise the counts are filled in; for
            // example, 2 errors and 1 warning give "found 2 error(s) and 1 warning(s)".
            if (errorList.Length == 0 && warningList.Length == 0)
            {
                this.labelSummary.Text = "The design rule check found no errors or warnings.";
            }
            else
            {
                this.labelSummary.Text = string.Format("The design rule check found {0} error(s) and {1} warning(s).", errorList.Length, warningList.Length);
            }
        }

        /// <summary>
        /// The listed lines as "Error: text" or "Warning: text".
        /// </summary>
        public string[] Results
        {
            get { return this.listViewResults.Items.Cast<ListViewItem>().Select(x => x.SubItems[0].Text + ": " + x.SubItems[1].Text).ToArray(); }
        }

        /// <summary>
        /// The filling list is added before the docked label and button panel. Docking works from
        /// the last added control to the first, so the list takes the space left between the top
        /// label and the bottom panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelSummary = new Label();
            this.listViewResults = new ListView();
            this.simpleButtonClose = new SimpleButton();
            FlowLayoutPanel bottom = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft };

            this.labelSummary.Dock = DockStyle.Top;
            this.labelSummary.Height = 28;
            this.labelSummary.Padding = new Padding(6);

            this.listViewResults.Dock = DockStyle.Fill;
            this.listViewResults.View = View.Details;
            this.listViewResults.FullRowSelect = true;
            this.listViewResults.Columns.Add("Type", 70);
            this.listViewResults.Columns.Add("Description", 520);

            bottom.Dock = DockStyle.Bottom;
            bottom.Height = 40;
            this.simpleButtonClose.DialogResult = DialogResult.OK;
            bottom.Controls.Add(this.simpleButtonClose);

            this.Controls.Add(this.listViewResults);
            this.Controls.Add(this.labelSummary);
            this.Controls.Add(bottom);
            this.AcceptButton = this.simpleButtonClose;
            this.CancelButton = this.simpleButtonClose;
            this.ClientSize = new Size(610, 340);
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Design Rule Check";
        }
    }
}
