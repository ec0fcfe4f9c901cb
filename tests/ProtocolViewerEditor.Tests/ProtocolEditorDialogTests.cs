/*
 * Exercises the thermal protocol editor dialog, shown modelessly on the test thread. MakeTemplate
 * builds a two-segment template, Scan clicks across the drawing to learn where each slice lies,
 * and the tests then click or double-click those places and press the dialog's buttons.
 * AnswerNextForm fills in the property forms that a double-click opens modally, through a timer
 * ticking on the same message loop. The tests check the slice order, that OK hands back an edited
 * copy while the template given in stays unchanged, and that the buttons act on the segment last
 * clicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor;
using Pelmemex.VelnoRia.UIControls.ThermalProtocolEditor;
using Xunit;

// Runs under Xvfb: the thermal protocol editor as Script Builder's step editors open it.
public class ProtocolEditorDialogTests
{
    /// <summary>
    /// Hot Start has one slice and Cycle two, so the drawing holds three slices in order: Activate,
    /// Denature, Anneal.
    /// </summary>
    static ProtocolModelTemplate MakeTemplate()
    {
        var template = new ProtocolModelTemplate { Name = "PCR" };
        var hot = new ProtocolSegmentTemplate { Name = "Hot Start" };
        hot.Slices.Add(new ProtocolSliceTemplate { Name = "Activate", Temperature = 95, Duration = 120 });
        var cycle = new ProtocolSegmentTemplate { Name = "Cycle", Repeat = 30, MaxRepeats = 40 };
        cycle.Slices.Add(new ProtocolSliceTemplate { Name = "Denature", Temperature = 95, Duration = 15 });
        cycle.Slices.Add(new ProtocolSliceTemplate { Name = "Anneal", Temperature = 60, Duration = 60 });
        template.Segments.Add(hot);
        template.Segments.Add(cycle);
        return template;
    }

    static T Find<T>(Control parent, string name) where T : Control
    {
        // Index 0 throws when no control has the name, failing the test.
        return (T)parent.Controls.Find(name, true)[0];
    }

    /// <summary>
    /// The mouse handlers are protected, so they are invoked by reflection with a left button and
    /// the given click count.
    /// </summary>
    static void Mouse(Control c, string handler, int x, int y, int clicks)
    {
        typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, clicks, x, y, 0) });
    }

    /// <summary>Clicks across the control at height y; returns each slice hit with its first x.</summary>
    static List<Tuple<string, string, int>> Scan(ProtocolControl control, int y)
    {
        var hits = new List<Tuple<string, string, int>>();
        // Shared with the handler, so each hit records the x of the click that raised it.
        int x = 0;
        ProtocolControl.SliceClickedEventHandler onSlice = (s, e) =>
        {
            // Consecutive clicks on the same slice add one entry, so Item3 is the leftmost sampled
            // x: a slice covering x 41 to 120 records 41, since samples run 1, 5, 9 and so on.
            if (hits.Count == 0 || hits.Last().Item2 != e.slice.ToString())
                hits.Add(Tuple.Create(e.slice.ParentSegmentView.ToString(), e.slice.ToString(), x));
        };
        control.SliceClicked += onSlice;
        for (x = 1; x < control.ClientSize.Width; x += 4)
            Mouse(control, "OnMouseClick", x, y, 1);
        control.SliceClicked -= onSlice;
        return hits;
    }

    static void AnswerNextForm<T>(Action<T> edit) where T : Form
    {
        // Stops at the first visible form, so each call answers one form; it is started before the
        // double-click that opens it.
        var timer = new Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            T form = Application.OpenForms.OfType<T>().FirstOrDefault();
            if (form == null || !form.Visible)
                return;
            timer.Stop();
            edit(form);
            // OK closes the property form and ends the modal loop the double-click entered.
            Find<Button>(form, "buttonOK").PerformClick();
        };
        timer.Start();
    }

    [Fact]
    public void ShowsTheSegmentsAndSlicesLeftToRightWithinTheWidth()
    {
        using (var dialog = new ProtocolEditorDialog(false))
        {
            dialog.Template = MakeTemplate();
            dialog.Show();
            Application.DoEvents();
            var control = Find<ProtocolControl>(dialog, "protocolControl");

            // The middle of the height crosses every slice.
            var hits = Scan(control, control.ClientSize.Height / 2);

            Assert.Equal(new[] { "Hot Start/Activate", "Cycle/Denature", "Cycle/Anneal" },
                hits.Select(h => h.Item1 + "/" + h.Item2).ToArray());
        }
    }

    [Fact]
    public void PropertyFormsEditACopyThatOkReturns()
    {
        var original = MakeTemplate();
        using (var dialog = new ProtocolEditorDialog(false))
        {
            dialog.Template = original;
            dialog.Show();
            Application.DoEvents();
            var control = Find<ProtocolControl>(dialog, "protocolControl");
            int y = control.ClientSize.Height / 2;
            var hits = Scan(control, y);
            // Two pixels past the first sampled x is inside the slice.
            int annealX = hits.Single(h => h.Item2 == "Anneal").Item3 + 2;
            int cycleX = hits.Single(h => h.Item2 == "Denature").Item3 + 2;

            AnswerNextForm<SlicePropEditorFOrm>(f => Find<NumericUpDown>(f, "numericTemperature").Value = 58);
            // The modal slice form opens and the timer sets the temperature and presses OK.
            Mouse(control, "OnMouseDoubleClick", annealX, y, 2);
            // The segment header lies above the slices.
            AnswerNextForm<SegmentPropEditorForm>(f => Find<NumericUpDown>(f, "numericRepeat").Value = 35);
            // Near the top, where the header lies; an x inside Denature falls within the Cycle
            // segment.
            Mouse(control, "OnMouseDoubleClick", cycleX, 5, 2);
            Find<Button>(dialog, "buttonOK").PerformClick();

            Assert.Equal(DialogResult.OK, dialog.DialogResult);
            var cycle = (ProtocolSegmentTemplate)dialog.Template.Segments[1];
            Assert.Equal(35, cycle.Repeat);
            Assert.Equal(58.0, ((ProtocolSliceTemplate)cycle.Slices[1]).Temperature);
            // The template assigned in keeps its values, so the dialog edited a copy.
            var originalCycle = (ProtocolSegmentTemplate)original.Segments[1];
            Assert.Equal(30, originalCycle.Repeat);
            Assert.Equal(60.0, ((ProtocolSliceTemplate)originalCycle.Slices[1]).Temperature);
        }
    }

    [Fact]
    public void ButtonsBuildAProtocolFromNoneOnTheSegmentAndSliceLastClicked()
    {
        using (var dialog = new ProtocolEditorDialog(false))
        {
            dialog.Template = null;
            dialog.Show();
            Application.DoEvents();
            var control = Find<ProtocolControl>(dialog, "protocolControl");
            int y = control.ClientSize.Height / 2;
            // Two presses give two segments from no template.
            Find<Button>(dialog, "buttonAddSegment").PerformClick();
            Find<Button>(dialog, "buttonAddSegment").PerformClick();

            // Clicking the first slice makes its segment the target of Add Slice.
            Mouse(control, "OnMouseClick", Scan(control, y).First().Item3 + 2, y, 1);
            Find<Button>(dialog, "buttonAddSlice").PerformClick();
            // Scanned again because the added slice moves the later ones; the last slice lies in
            // the second segment, which is then deleted.
            Mouse(control, "OnMouseClick", Scan(control, y).Last().Item3 + 2, y, 1);
            Find<Button>(dialog, "buttonDeleteSegment").PerformClick();
            Find<Button>(dialog, "buttonOK").PerformClick();

            Assert.Equal(DialogResult.OK, dialog.DialogResult);
            var segment = (ProtocolSegmentTemplate)dialog.Template.Segments.Single();
            // Segment 1 keeps its first slice plus the added one.
            Assert.Equal("Segment 1: Slice 1, Slice 2", segment.Name + ": " + string.Join(", ", segment.Slices.Cast<ProtocolSliceTemplate>().Select(s => s.Name)));
        }
    }
}
