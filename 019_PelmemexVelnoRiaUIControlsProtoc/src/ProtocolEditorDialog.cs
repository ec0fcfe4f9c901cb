/*
 * Builds a WinForms dialog around a ProtocolControl, a tool strip and OK/Cancel buttons, all
 * created in code. The Template setter loads a copy into the control, and the control's click
 * events fill the segment and slice fields. Each button handler edits that copy through the
 * model's add and delete methods and then calls SetSelection. SetSelection keeps the buttons and
 * the label in step with the fields and redraws the control. Template is set before the dialog is
 * used, since every handler reads the copy.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor;

namespace Pelmemex.VelnoRia.UIControls.ThermalProtocolEditor
{
    /// <summary>
    /// Shows a thermal protocol in a ProtocolControl; unless read-only, a double click on a slice
    /// or segment edits it through its property form, and the buttons above add a segment after
    /// the segment last clicked or a slice after the slice last clicked, or delete either. The
    /// dialog works on a copy of Template (an empty protocol when there is none), so Cancel leaves
    /// the caller's template as it was; OK validates the protocol first.
    /// </summary>
    public class ProtocolEditorDialog : Form
    {
        /// <summary>
        /// The working copy that every edit goes to; the Template getter returns it, so after OK
        /// the caller reads the edited protocol from there.
        /// </summary>
        private ProtocolModelTemplate template;
        private ProtocolControl protocolControl;
        /// <summary>
        /// The current selection; SliceClicked writes slice directly, and the SegmentClicked raised
        /// right after passes it through SetSelection.
        /// </summary>
        private ProtocolSegmentTemplate segment;
        private ProtocolSliceTemplate slice;
        private Button buttonDeleteSegment;
        private Button buttonAddSlice;
        private Button buttonDeleteSlice;
        private Label labelSelection;
        private Button buttonOK;
        private Button buttonCancel;

        public ProtocolEditorDialog(bool readOnly)
        {
            protocolControl = new ProtocolControl();
            protocolControl.Name = "protocolControl";
            protocolControl.Dock = DockStyle.Fill;
            protocolControl.BorderStyle = BorderStyle.FixedSingle;
            protocolControl.TempMin = 0;
            protocolControl.TempMax = 100;
            protocolControl.SliceSizeMin = 30;
            protocolControl.AllowEdit = !readOnly;
            protocolControl.Zoom = ProtocolControl.FitTypeEnum.ZoomToFit;
            // A click on a slice raises SliceClicked, then SegmentClicked for its segment.
            protocolControl.SliceClicked += (s, e) => slice = e.slice.Slice;
            // A slice is kept only if it belongs to the clicked segment. With a slice of Segment 2
            // selected, a click on Segment 1 selects Segment 1 with no slice and disables Delete
            // Slice.
            protocolControl.SegmentClicked += (s, e) => SetSelection(e.segment.Segment, e.segment.Segment.Slices.Contains(slice) ? slice : null);
            // Edits made through a property form can rename the selection, so the label is rebuilt
            // from the same objects.
            protocolControl.ProtocolModified += (s, e) => SetSelection(segment, slice);

            FlowLayoutPanel tools = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34, Enabled = !readOnly };
            tools.Controls.Add(ToolButton("Add Segment", buttonAddSegment_Click));
            tools.Controls.Add(buttonDeleteSegment = ToolButton("Delete Segment", buttonDeleteSegment_Click));
            tools.Controls.Add(buttonAddSlice = ToolButton("Add Slice", buttonAddSlice_Click));
            tools.Controls.Add(buttonDeleteSlice = ToolButton("Delete Slice", buttonDeleteSlice_Click));
            tools.Controls.Add(labelSelection = new Label { Name = "labelSelection", AutoSize = true, Margin = new Padding(6, 9, 3, 0) });

            // OK has no DialogResult of its own, so the form stays open until buttonOK_Click sets
            // one; Cancel closes the form through its DialogResult alone.
            buttonOK = new Button { Name = "buttonOK", Text = "OK", Enabled = !readOnly };
            buttonCancel = new Button { Name = "buttonCancel", Text = readOnly ? "Close" : "Cancel", DialogResult = DialogResult.Cancel };
            buttonOK.Click += buttonOK_Click;
            FlowLayoutPanel buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Bottom, Height = 36 };
            buttons.Controls.Add(buttonCancel);
            buttons.Controls.Add(buttonOK);

            Text = "Thermal Protocol";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(640, 354);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            // Docked controls are laid out from the last added to the first. The bottom and top
            // panels therefore claim their edges before the Fill control takes what is left.
            Controls.Add(protocolControl);
            Controls.Add(tools);
            Controls.Add(buttons);
        }

        public ProtocolModelTemplate Template
        {
            get { return template; }
            set
            {
                // The copy keeps Cancel from touching the caller's object. Clearing the selection
                // drops references into the previous template.
                template = value == null ? new ProtocolModelTemplate { Name = "Thermal Protocol" } : Copy(value);
                protocolControl.LoadProtocol(template);
                SetSelection(null, null);
            }
        }

        /// <summary>
        /// A serialised round trip copies every member, including those the copy constructor
        /// leaves out (description, tags, hold temperature, segment groups).
        /// </summary>
        private static ProtocolModelTemplate Copy(ProtocolModelTemplate source)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, source);
                // Serialize leaves the position at the end, so the stream is rewound before
                // Deserialize reads it.
                stream.Position = 0;
                return (ProtocolModelTemplate)formatter.Deserialize(stream);
            }
        }

        private static Button ToolButton(string text, EventHandler click)
        {
            // The name drops the spaces, so "Add Segment" gives "buttonAddSegment".
            Button button = new Button { Name = "button" + text.Replace(" ", ""), Text = text, AutoSize = true };
            button.Click += click;
            return button;
        }

        /// <summary>
        /// The segment and slice the buttons act on; the label names them.
        /// </summary>
        private void SetSelection(ProtocolSegmentTemplate segment, ProtocolSliceTemplate slice)
        {
            this.segment = segment;
            this.slice = slice;
            // Delete Segment and Add Slice need only a segment, while Delete Slice needs a slice
            // as well.
            buttonDeleteSegment.Enabled = buttonAddSlice.Enabled = segment != null;
            buttonDeleteSlice.Enabled = slice != null;
            labelSelection.Text = segment == null ? "" : segment.Name + (slice == null ? "" : " / " + slice.Name);
            protocolControl.RefreshProtocol();
        }

        private void buttonAddSegment_Click(object sender, EventArgs e)
        {
            // With 3 segments the new one is named "Segment 4". It starts with one slice because
            // SegmentView.LoadSegment leaves out a segment that has no slices.
            ProtocolSegmentTemplate added = new ProtocolSegmentTemplate { Name = "Segment " + (template.Segments.Count + 1) };
            added.AddSlice(null, ProtocolSegmentTemplate.AddSliceType.Append, new ProtocolSliceTemplate { Name = "Slice 1" });
            template.AddSegment(segment, ProtocolModelTemplate.AddSegmentType.After, added);
            // The new segment and its first slice become the selection, so the next Add Slice
            // appends after that slice.
            SetSelection(added, (ProtocolSliceTemplate)added.Slices[0]);
        }

        private void buttonDeleteSegment_Click(object sender, EventArgs e)
        {
            template.DeleteSegment(segment);
            // Both selected objects may belong to the deleted segment, so the whole selection is
            // cleared.
            SetSelection(null, null);
        }

        private void buttonAddSlice_Click(object sender, EventArgs e)
        {
            // A segment with 2 slices gets "Slice 3"; it is inserted after the selected slice,
            // which may be null when only the segment was clicked.
            ProtocolSliceTemplate added = new ProtocolSliceTemplate { Name = "Slice " + (segment.Slices.Count + 1) };
            segment.AddSlice(slice, ProtocolSegmentTemplate.AddSliceType.After, added);
            SetSelection(segment, added);
        }

        private void buttonDeleteSlice_Click(object sender, EventArgs e)
        {
            try
            {
                template.DeleteSlice(slice);
                // This is reached only when the delete succeeds, so a refused delete keeps the
                // current selection.
                SetSelection(segment, null);
            }
            catch (Exception ex)
            {
                // The model keeps a segment's last slice.
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // On a failed validation DialogResult stays unset and the dialog stays open for more
            // edits.
            if (new ProtocolValidator(template).ValidateProtocol())
            {
                DialogResult = DialogResult.OK;
            }
        }
    }
}
