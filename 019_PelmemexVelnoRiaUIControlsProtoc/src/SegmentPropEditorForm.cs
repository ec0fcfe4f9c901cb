/*
 * Builds the segment property dialog in code, with the shared PropEditorLayout helper providing
 * rows, buttons and form settings. OK copies the trimmed name and the repeat count into the
 * template and sets DialogResult, which closes a modally shown form; Cancel closes through its own
 * DialogResult and writes nothing.
 */
using System;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    /// <summary>
    /// Edits a segment's name and repeat count (within its MinRepeats..MaxRepeats). The segment is
    /// changed only when OK is pressed.
    /// </summary>
    public class SegmentPropEditorForm : Form
    {
        private readonly ProtocolSegmentTemplate segment;
        private TextBox textBoxName;
        private NumericUpDown numericRepeat;

        public SegmentPropEditorForm(ProtocolSegmentTemplate segment, ProtocolModelTemplate model)
        {
            this.segment = segment;

            textBoxName = new TextBox();
            textBoxName.Name = "textBoxName";
            textBoxName.Text = segment.Name;

            numericRepeat = new NumericUpDown();
            numericRepeat.Name = "numericRepeat";
            // The range is widened to include the current Repeat, so setting Value below cannot
            // throw; for example, MinRepeats 1, MaxRepeats 10 and Repeat 12 give 1..12.
            numericRepeat.Minimum = Math.Min(segment.MinRepeats, segment.Repeat);
            numericRepeat.Maximum = Math.Max(segment.MaxRepeats, segment.Repeat);
            // Set only after Minimum and Maximum, since NumericUpDown rejects a value outside its
            // range.
            numericRepeat.Value = segment.Repeat;

            PropEditorLayout.Build(this, "Segment Properties", buttonOK_Click,
                new Control[] { new Label { Text = "Name" }, textBoxName },
                new Control[] { new Label { Text = "Repeat" }, numericRepeat });
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The trimmed text is written as is; nothing here rejects an empty name.
            segment.Name = textBoxName.Text.Trim();
            segment.Repeat = (int)numericRepeat.Value;
            DialogResult = DialogResult.OK;
        }
    }

    /// <summary>
    /// The shared layout of the two property forms: one row per label and editor, then OK and
    /// Cancel.
    /// </summary>
    internal static class PropEditorLayout
    {
        public static void Build(Form form, string title, EventHandler okClick, params Control[][] rows)
        {
            TableLayoutPanel table = new TableLayoutPanel();
            table.ColumnCount = 2;
            // One row per label and editor, plus a last row for the buttons.
            table.RowCount = rows.Length + 1;
            table.Dock = DockStyle.Fill;
            table.Padding = new Padding(8);
            // The label column is a fixed 100 px; the editor column takes the remaining width.
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            for (int i = 0; i < rows.Length; i++)
            {
                // Each row is taken as label then editor: element 0 goes to column 0 and element 1
                // to column 1.
                rows[i][0].AutoSize = true;
                rows[i][0].Anchor = AnchorStyles.Left;
                rows[i][1].Dock = DockStyle.Fill;
                table.Controls.Add(rows[i][0], 0, i);
                table.Controls.Add(rows[i][1], 1, i);
            }

            Button buttonOK = new Button { Name = "buttonOK", Text = "OK" };
            Button buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            buttonOK.Click += okClick;
            // RightToLeft puts Cancel, added first, at the far right, with OK to its left.
            FlowLayoutPanel buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill, AutoSize = true };
            buttons.Controls.Add(buttonCancel);
            buttons.Controls.Add(buttonOK);
            table.Controls.Add(buttons, 0, rows.Length);
            table.SetColumnSpan(buttons, 2);

            form.Text = title;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;
            // Height is 50 plus 30 per row: two rows give 300x110, three give 300x140.
            form.ClientSize = new System.Drawing.Size(300, 50 + 30 * rows.Length);
            // Enter presses OK and Esc presses Cancel.
            form.AcceptButton = buttonOK;
            form.CancelButton = buttonCancel;
            form.Controls.Add(table);
        }
    }
}
