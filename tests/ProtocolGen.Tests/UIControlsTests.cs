/*
 * Drives the WinForms controls for the protocol flow chart, the experiment chambers, the chip
 * picture and the thermal protocol view by hosting each in a shown form and feeding it synthetic
 * mouse events. Mouse calls the protected OnMouseClick or OnMouseMove handlers through reflection,
 * so no real pointer is needed, and Host shows, lays out and paints the control before any hit
 * test. ClickAcross and the flow chart test sweep points across the control and record each new
 * hit, keeping only the first of a run of hits on the same item. Step and Script build minimal
 * model objects holding just a name, a type and a colour.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Pelmemex.C1.ProtocolGen;
using Pelmemex.C1.ProtocolGen.UI.Controls;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor;
using Xunit;

// Script Builder's UI controls (013) under Xvfb, shown in a form as the views host them.
public class UIControlsTests
{
    static void Mouse(Control c, string handler, int x, int y)
    {
        // The handler is looked up on the base Control class, and Invoke dispatches virtually, so
        // the control's own override receives the event.
        typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
    }

    static Form Host(Control control, Size size)
    {
        // At the top left, away from the pointer (the screen's centre), whose moves would come first.
        var form = new Form { ClientSize = size, StartPosition = FormStartPosition.Manual, Location = Point.Empty };
        // Filling the form makes the control's client size match the requested form size.
        control.Dock = DockStyle.Fill;
        form.Controls.Add(control);
        form.Show();
        // DoEvents lets the new form process its pending messages before Refresh paints the
        // control synchronously, so hit areas exist when the tests start clicking.
        Application.DoEvents();
        control.Refresh();
        return form;
    }

    static C1ProtocolScriptStep Step(string name, C1ProtocolStepType type, Color color)
    {
        var step = new C1ProtocolScriptStep { Name = name, StepType = type };
        step.Reagent.DisplayColor = color;
        return step;
    }

    static C1ProtocolScript Script(string name, params C1ProtocolScriptStep[] steps)
    {
        var script = new C1ProtocolScript { Name = name };
        foreach (var step in steps)
            script.AddStep(step);
        return script;
    }

    /// <summary>Clicks every 4 px across the row at y, returning each newly reported chamber.</summary>
    static List<ExperimentChamberID> ClickAcross(ExperimentChamberControl control)
    {
        var hits = new List<ExperimentChamberID>();
        // An id is added only when it differs from the last one recorded, so a chamber several
        // steps wide reports once; the handler stays attached, which is harmless because each test
        // builds a new control.
        control.ChamberClicked += (id, keys) => { if (hits.Count == 0 || hits.Last() != id) hits.Add(id); };
        for (int x = 0; x < control.ClientSize.Width; x += 4)
            Mouse(control, "OnMouseClick", x, control.ClientSize.Height / 2);
        return hits;
    }

    [Fact]
    public void FlowChartLaysOutScriptsAndStepsInOrderAndReportsTheClickedStep()
    {
        var version = new C1ProtocolVersion();
        var load = Script("Load", Step("Cells", C1ProtocolStepType.Capture, Color.Red), Step("Stain", C1ProtocolStepType.Mix, Color.Green));
        var harvest = Script("Harvest", Step("Collect", C1ProtocolStepType.Harvest, Color.Blue));
        version.AddScript(load);
        version.AddScript(harvest);
        var chart = new ProtocolFlowChartControl { DisplaySize = ProtocolFlowChartControl.RenderSize.Medium };
        using (Host(chart, new Size(500, 200)))
        {
            chart.Version = version;
            var steps = new List<Tuple<C1ProtocolScriptStep, Point>>();
            var scripts = new List<C1ProtocolScript>();
            Point at = Point.Empty;
            // The handler captures the loop's current point, recording where each step was first
            // hit so the test can click there again later.
            chart.StepClicked += s => { if (steps.Count == 0 || steps.Last().Item1 != s) steps.Add(Tuple.Create(s, at)); };
            chart.ScriptClicked += s => { if (scripts.Count == 0 || scripts.Last() != s) scripts.Add(s); };
            // The sweep goes column by column on a 6 px grid, and only consecutive repeats are
            // dropped, so each list holds items in the order their first hit pixels appear.
            for (int x = 0; x < chart.ClientSize.Width; x += 6)
                for (int y = 0; y < chart.ClientSize.Height; y += 6)
                {
                    at = new Point(x, y);
                    Mouse(chart, "OnMouseClick", x, y);
                }

            Assert.Equal(new[] { "Cells", "Stain", "Collect" }, steps.Select(s => s.Item1.Name).ToArray());
            Assert.Same(load.Steps[1], steps[1].Item1);
            Assert.Equal(new[] { load, harvest }, scripts.ToArray());

            // With step selection off, a click on a step selects its script instead.
            chart.AllowStepSelection = false;
            C1ProtocolScriptStep clickedStep = null;
            C1ProtocolScript clickedScript = null;
            chart.StepClicked += s => clickedStep = s;
            chart.ScriptClicked += s => clickedScript = s;
            // This clicks the point where Collect was first hit, which now selects the Harvest
            // script instead.
            Mouse(chart, "OnMouseClick", steps[2].Item2.X, steps[2].Item2.Y);
            Assert.Null(clickedStep);
            Assert.Same(harvest, clickedScript);
        }
    }

    [Fact]
    public void FlowChartScrolledSidewaysTellsOnWhichSideOfAStepADropFalls()
    {
        var version = new C1ProtocolVersion();
        for (int i = 0; i < 6; i++)
            version.AddScript(Script("Script " + i, Step("Cells", C1ProtocolStepType.Capture, Color.Red), Step("Stain", C1ProtocolStepType.Mix, Color.Green)));
        var chart = new ProtocolFlowChartControl { DisplaySize = ProtocolFlowChartControl.RenderSize.Medium };
        using (Host(chart, new Size(200, 200)))
        {
            chart.Version = version;
            // AutoScrollPosition is set with positive offsets but read back as negative ones,
            // which the next assertion checks before the coordinates are converted.
            chart.AutoScrollPosition = new Point(150, 0);
            chart.Refresh();
            Assert.True(chart.AutoScrollPosition.X < 0);
            // The hit rectangles are in content coordinates; the drop point is a client point.
            var hits = (List<Tuple<C1ProtocolScriptStep, Rectangle>>)typeof(ProtocolFlowChartControl)
                .GetField("hitRectsStep", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(chart);
            // The first step whose left edge is still visible after scrolling is chosen, so the
            // test points lie inside the client area.
            var hit = hits.First(h => h.Item2.Left + chart.AutoScrollPosition.X > 0);
            var rc = hit.Item2;
            // Offsetting by the negative scroll position turns the content rectangle into client
            // coordinates, the same space as GetHitStep's point.
            rc.Offset(chart.AutoScrollPosition);
            bool insertBefore;
            // A point a quarter of the way in from the left counts as a drop before the step, and
            // one a quarter in from the right as a drop after it.
            Assert.Same(hit.Item1, chart.GetHitStep(new Point(rc.Left + rc.Width / 4, rc.Top + rc.Height / 2), out insertBefore));
            Assert.True(insertBefore);
            Assert.Same(hit.Item1, chart.GetHitStep(new Point(rc.Right - rc.Width / 4, rc.Top + rc.Height / 2), out insertBefore));
            Assert.False(insertBefore);
        }
    }

    [Fact]
    public void ExperimentChamberControlReportsOnlySelectableChambers()
    {
        var chambers = new ExperimentChamberControl { AllowSelection = true };
        using (Host(chambers, new Size(352, 103)))
        {
            // After ClearDisplay only the two chambers made selectable below may be reported, in
            // left-to-right order.
            chambers.ClearDisplay();
            chambers.GetChamberByID(ExperimentChamberID.Reagent1).Selectable = true;
            chambers.GetChamberByID(ExperimentChamberID.DeliveryOutlet1).Selectable = true;
            chambers.Refresh();

            Assert.Equal(new[] { ExperimentChamberID.Reagent1, ExperimentChamberID.DeliveryOutlet1 }, ClickAcross(chambers).ToArray());
        }
    }

    [Fact]
    public void ChipChamberCompositePlacesTheChambersBetweenItsReferencePointsAndSelects()
    {
        var composite = new ChipChamberComposite();
        using (Host(composite, new Size(596, 352)))
        {
            // The first mouse move over the chip picture fits the chambers to the painted corners;
            // the picture is drawn here first, since the window may not have been painted yet.
            using (var bitmap = new Bitmap(composite.Width, composite.Height))
            using (var graphics = Graphics.FromImage(bitmap))
                typeof(Control).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(composite.imageOverlayControl,
                    new object[] { new PaintEventArgs(graphics, composite.imageOverlayControl.ClientRectangle) });
            // A move at (10, 10) is the first one over the picture, which fits the chamber control
            // to the painted corner overlays.
            Mouse(composite.imageOverlayControl, "OnMouseMove", 10, 10);
            var topLeft = composite.imageOverlayControl.Overlays.Single(o => o.Name == "cornerTL").HitRect;
            var bottomRight = composite.imageOverlayControl.Overlays.Single(o => o.Name == "cornerBR").HitRect;
            var chambers = composite.expChamberControl;
            // The chamber control spans from the top-left corner of the TL marker to the top-left
            // corner of the BR marker.
            Assert.Equal(new Rectangle(topLeft.Left, topLeft.Top, bottomRight.Left - topLeft.Left, bottomRight.Top - topLeft.Top), chambers.Bounds);
            // A minimum size rules out the case where both corners sit at the same point and the
            // bounds collapse.
            Assert.True(chambers.Width > 50 && chambers.Height > 20);

            chambers.GetChamberByID(ExperimentChamberID.Capture1).Selectable = true;
            chambers.Refresh();
            Assert.Equal(new[] { ExperimentChamberID.Capture1 }, ClickAcross(chambers).ToArray());
        }
    }

    [Fact]
    public void ThermalProtocolViewerHeadsEachStepsSegmentsWithTheStepName()
    {
        // Three segments, each one 60-unit slice at 37, fall into the groups Load, Mix and Mix.
        var template = new ProtocolModelTemplate { Name = "Mix" };
        foreach (var group in new[] { "Load", "Mix", "Mix" })
        {
            var segment = new ProtocolSegmentTemplate { Name = group, SegmentGroupName = group };
            segment.Slices.Add(new ProtocolSliceTemplate { Name = group + " slice", Temperature = 37, Duration = 60 });
            template.Segments.Add(segment);
        }
        var script = Script("Stain", Step("Load", C1ProtocolStepType.Capture, Color.Red), Step("Mix", C1ProtocolStepType.Mix, Color.Green));
        var viewer = new ThermalProtocolViewer { ShowSegmentGroupHeader = true };
        using (Host(viewer, new Size(400, 200)))
        {
            // The script's step names are loaded first, then the template whose segment group
            // names match them.
            viewer.LoadProtocolSegmentGroups(script);
            viewer.LoadProtocolTemplate(template);
            var groups = ((ProtocolControl)viewer.Controls[0]).SegmentGroups;

            // Segments sharing a group name merge into one header, so three segments give two
            // groups.
            Assert.Equal(new[] { "Load", "Mix" }, groups.Select(g => g.Name).ToArray());
            Assert.Equal(0, groups[0].StartX);
            // The headers are contiguous: Mix starts exactly where Load ends, and Load starts at
            // zero.
            Assert.Equal(groups[0].EndX, groups[1].StartX);
            // Two segments of equal slices: the Mix header spans twice the Load header.
            Assert.Equal(2 * groups[0].EndX, groups[1].EndX - groups[1].StartX, 1);
        }
    }
}
