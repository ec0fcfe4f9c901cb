/*
 * Drives the forms that edit and build a protocol. ModifyProtocolForm's flow chart receives drops
 * and clicks through its private event handlers, which are invoked by reflection at points found
 * by scanning the chart's hit tests. The worksheet and script-generation tests call form methods
 * directly, then check the report text and the files written. Each test builds its controller and
 * version with ScriptBuilder and removes temp output in finally.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Pelmemex.C1.ProtocolGen;
using Pelmemex.C1.ProtocolGen.Controls;
using Pelmemex.C1.ProtocolGen.Forms;
using Pelmemex.C1.ProtocolGen.UI.Controls;
using Pelmemex.VelnoRia.Common;
using Xunit;

namespace ProtocolGen.Tests
{
    public class FormFlowTests
    {
        static object Call(object target, string method, params object[] args)
        {
            // Finds only non-public instance methods. A wrong name makes GetMethod return null,
            // and an exception from the handler arrives wrapped in TargetInvocationException.
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        /// <summary>A point on the chart over the step (or, with step null, over the script's label).</summary>
        static Point PointOn(ProtocolFlowChartControl chart, C1ProtocolScript script, C1ProtocolScriptStep step)
        {
            bool before;
            // Scans every second pixel row by row and returns the first match, which is the
            // top-left-most hit. Hit tests follow the chart's current layout, so callers refresh
            // the chart after each change.
            for (int y = 0; y < chart.ClientSize.Height; y += 2)
                for (int x = 0; x < chart.ClientSize.Width; x += 2)
                {
                    var p = new Point(x, y);
                    var hitStep = chart.GetHitStep(p, out before);
                    // A script match needs a point that hits no step but does hit that script's
                    // group, which is its label area.
                    if (step != null ? hitStep == step : (hitStep == null && chart.GetHitGroup(p, out before) == script))
                        return p;
                }
            throw new InvalidOperationException("not on the chart");
        }

        static void Drop(ProtocolFlowChartControl chart, object data, Point at)
        {
            // DragEventArgs carries screen coordinates, so the chart point is converted first.
            var screen = chart.PointToScreen(at);
            Call(chart, "ProtocolFlowChartControl_DragDrop", chart, new DragEventArgs(new DataObject(data), 0, screen.X, screen.Y, DragDropEffects.Copy, DragDropEffects.Copy));
            // The redraw lays the chart out again, so later hit tests see the changed protocol.
            chart.Refresh();
        }

        [Fact]
        public void ModifyProtocolAddsAndRemovesAStepAndAScript()
        {
            var ctrl = ScriptBuilder.LoadController();
            var version = ScriptBuilder.NewProject(ctrl);
            var templates = ctrl.GetSystemTemplates("V01.1");
            using (var dlg = new ModifyProtocolForm(ctrl, version))
            {
                dlg.Show();
                // Pending messages are processed so the chart exists and is sized before it is
                // scanned.
                Application.DoEvents();
                var chart = DialogAnswers.All(dlg).OfType<ProtocolFlowChartControl>().Single();
                chart.Refresh();
                // The dialog edits a copy. The checks below work on the copy, and the caller's
                // version is checked last.
                var copy = dlg.Version;
                Assert.NotSame(version, copy);

                // A Wash step dragged from the palette onto the Stain script.
                var stain = copy.Scripts.Single(s => s.Name == "Stain");
                Drop(chart, templates.StepTemplates.First(s => s.Name == "Wash"), PointOn(chart, stain, stain.Steps[0]));
                // The names are sorted, so the check does not depend on where the dropped step was
                // inserted.
                Assert.Equal(new[] { "Stain Cells", "Wash" }, stain.Steps.Select(s => s.Name).OrderBy(n => n));

                // A Harvest script dragged from the palette onto the chart.
                Drop(chart, templates.ScriptTemplates.First(s => s.Name == "Harvest"), PointOn(chart, stain, null));
                // The template's Harvest script plus the one dropped makes two.
                Assert.Equal(2, copy.Scripts.Count(s => s.Name == "Harvest"));

                // The step popup removes the Load Cells step, the script popup the added Harvest script.
                var cellLoad = copy.Scripts.Single(s => s.Name == "Cell Load");
                var editor = dlg.Editor;
                // On its first sighting, a step popup is answered with Remove Step and any other
                // popup with Remove Script.
                using (new DialogAnswers((f, n) => { if (n == 0) DialogAnswers.Click(f, f is ProtocolStepPopupEditorForm ? "Remove Step" : "Remove Script"); }))
                {
                    var p = PointOn(chart, cellLoad, cellLoad.Steps.First(s => s.Name == "Load Cells"));
                    Call(editor, "protocolFlowChartControl1_MouseClick", chart, new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
                    // The last Harvest script is the one dropped above.
                    var added = copy.Scripts.Last(s => s.Name == "Harvest");
                    chart.Refresh();
                    p = PointOn(chart, added, null);
                    Call(editor, "protocolFlowChartControl1_MouseClick", chart, new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
                }
                Assert.Equal(new[] { "Wash" }, cellLoad.Steps.Select(s => s.Name));
                Assert.Single(copy.Scripts, s => s.Name == "Harvest");

                DialogAnswers.Click(dlg, "OK");
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
                // The edited copy keeps the original's version number.
                Assert.Equal(version.VersionNumber, dlg.Version.VersionNumber);
                // The original is untouched until the caller puts the copy in its place.
                Assert.Equal(2, version.Scripts.Single(s => s.Name == "Cell Load").Steps.Length);
            }
        }

        [Fact]
        public void WorksheetPreviewsAndWritesItsPdf()
        {
            var ctrl = ScriptBuilder.LoadController();
            var version = ScriptBuilder.NewProject(ctrl);
            version.Name = "Staining";
            ScriptBuilder.AssignAll(version);
            string pdf = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            try
            {
                using (var dlg = new QRCGenerateForm(ctrl))
                {
                    var report = dlg.CreateReport();
                    // The text of all report pages is joined into one string for the checks.
                    var text = string.Join("\n", report.PrintingSystem.Pages.SelectMany(p => p));
                    Assert.Contains("Staining Mix", text);
                    Assert.Contains("Protocol Worksheet Staining v1", text);
                    // Kit columns under the kit's part number, colours as colours, images left out.
                    Assert.Contains("PMX-100: True", text);
                    Assert.Contains("Color: #32CD32", text);
                    Assert.DoesNotContain("System.Drawing", text);
                    // The preview dialog is closed as soon as it is seen, so ShowPreviewDialog
                    // returns.
                    using (new DialogAnswers((f, n) => { if (n == 0) f.Close(); }))
                    {
                        report.ShowPreviewDialog();
                    }
                    dlg.SavePdf(pdf);
                }
                // A PDF file begins with the bytes "%PDF".
                Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(pdf), 0, 4));
            }
            finally
            {
                File.Delete(pdf);
            }
        }

        [Fact]
        public void ScriptGenerationWritesTheScriptsAndTheirRunTimes()
        {
            var ctrl = ScriptBuilder.LoadController();
            var version = ScriptBuilder.NewProject(ctrl);
            version.Name = "Staining";
            ScriptBuilder.AssignAll(version);
            string output = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                using (var dlg = new ScriptGenerateForm(ctrl))
                {
                    var estimates = dlg.GenerateScripts(output);
                    string scripts = Path.Combine(output, "Scripts");
                    int pyc = Directory.GetFiles(scripts, "*.pyc").Length;
                    // One compiled script is written per script for each chip barcode.
                    Assert.Equal(version.Scripts.Length * version.ChipDefinition.Barcodes.Length, pyc);
                    Assert.True(File.Exists(Path.Combine(scripts, "Staining v1.prj")));
                    Assert.True(File.Exists(Path.Combine(output, "Protocol Worksheet Staining v1.pdf")));
                    Assert.NotNull(version.GenerateScriptsDate);
                    Assert.Equal(pyc, dlg.Results.Length);
                    Assert.Equal(pyc, estimates.Count);
                    // Stain: load 60 s, mix 120 s and its 10 min incubation at 37 °C.
                    Assert.True(estimates.Single(x => x.Key.Contains(" Stain v1")).Value >= TimeSpan.FromSeconds(60 + 120 + 600));
                }
            }
            finally
            {
                // The folder is checked first because generation may fail before creating it.
                if (Directory.Exists(output)) Directory.Delete(output, true);
            }
        }
    }
}
