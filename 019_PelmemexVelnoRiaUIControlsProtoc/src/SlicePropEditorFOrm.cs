/*
 * Builds the slice property dialog with the shared PropEditorLayout, offering rows for name,
 * temperature and duration. Each numeric range is widened to include the slice's current value so
 * it can be shown; OK writes all three values back into the template and closes the dialog, while
 * Cancel writes nothing.
 */
using System;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    /// <summary>
    /// Edits a slice's name, temperature (within LowerTemp..UpperTemp) and duration in seconds
    /// (within LowerDuration..UpperDuration). The slice is changed only when OK is pressed.
    /// </summary>
    public class SlicePropEditorFOrm : Form
    {
        private readonly ProtocolSliceTemplate slice;
        private TextBox textBoxName;
        private NumericUpDown numericTemperature;
        private NumericUpDown numericDuration;

        public SlicePropEditorFOrm(ProtocolSegmentTemplate segment, ProtocolSliceTemplate slice, ProtocolModelTemplate model)
        {
            this.slice = slice;

            textBoxName = new TextBox();
            textBoxName.Name = "textBoxName";
            textBoxName.Text = slice.Name;

            numericTemperature = new NumericUpDown();
            numericTemperature.Name = "numericTemperature";
            // Shows one decimal place and steps by 0.5 degrees.
            numericTemperature.DecimalPlaces = 1;
            numericTemperature.Increment = 0.5M;
            // Includes the current temperature; for example, LowerTemp 4, UpperTemp 99 and
            // Temperature 100 give 4..100.
            numericTemperature.Minimum = (decimal)Math.Min(slice.LowerTemp, slice.Temperature);
            numericTemperature.Maximum = (decimal)Math.Max(slice.UpperTemp, slice.Temperature);
            numericTemperature.Value = (decimal)slice.Temperature;

            numericDuration = new NumericUpDown();
            numericDuration.Name = "numericDuration";
            // Same widening for the duration in seconds, so Value below stays in range.
            numericDuration.Minimum = Math.Min(slice.LowerDuration, slice.Duration);
            numericDuration.Maximum = Math.Max(slice.UpperDuration, slice.Duration);
            numericDuration.Value = slice.Duration;

            PropEditorLayout.Build(this, "Slice Properties", buttonOK_Click,
                new Control[] { new Label { Text = "Name" }, textBoxName },
                new Control[] { new Label { Text = "Temperature (°C)" }, numericTemperature },
                new Control[] { new Label { Text = "Duration (s)" }, numericDuration });
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            slice.Name = textBoxName.Text.Trim();
            // The decimal values are converted back: temperature to double, and duration to int,
            // which, with no decimal places shown, holds whole seconds.
            slice.Temperature = (double)numericTemperature.Value;
            slice.Duration = (int)numericDuration.Value;
            DialogResult = DialogResult.OK;
        }
    }
}
