/*
 * Turns the active version into a plain-text report with GetReviewText and shows it in a read-only
 * multiline text box. The inherited controller subscription and EditorActivated both rebuild the
 * whole text, so the report is replaced rather than updated in place.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Pelmemex.C1.ProtocolGen.Views
{
    /// <summary>
    /// "Script Review" page: the active version as text, script by script and step by step, with
    /// what each step still lacks (StepCompleteness).
    /// </summary>
    public class ViewProtocolReview : ProjectEditorView, IProtocolProjectEditor
    {
        private TextBox memoEditReview;

        public ViewProtocolReview()
        {
            this.memoEditReview = new TextBox();
            this.memoEditReview.Name = "memoEditReview";
            this.memoEditReview.Multiline = true;
            this.memoEditReview.ScrollBars = ScrollBars.Both;
            this.memoEditReview.ReadOnly = true;
            this.memoEditReview.Dock = DockStyle.Fill;
            this.Controls.Add(this.memoEditReview);
        }

        /// <summary>
        /// Static, so the report can be built for any version without a page. It returns an empty
        /// string for null.
        /// </summary>
        public static string GetReviewText(C1ProtocolVersion version)
        {
            StringBuilder text = new StringBuilder();
            if (version == null)
                return string.Empty;

            text.AppendFormat("{0} {1} ({2}, chip family {3}){4}", version.Name, version.VersionOrRevisionString, version.VersionState, version.ChipFamily, Environment.NewLine);
            if (!string.IsNullOrWhiteSpace(version.Description))
                text.AppendLine(version.Description);
            // Only VisibleScripts are listed. Each script starts its own numbering at 1, so three
            // steps print as 1., 2. and 3.
            foreach (C1ProtocolScript script in version.VisibleScripts)
            {
                text.AppendLine();
                text.AppendFormat("Script: {0}{1}", script.Name, Environment.NewLine);
                int number = 1;
                foreach (C1ProtocolScriptStep step in script.Steps)
                {
                    text.AppendFormat("  {0}. {1} [{2}] {3}{4}", number++, step.Name, step.StepType, step.StepState, Environment.NewLine);
                    if (step.Reagent != null)
                    {
                        // A null inlet list prints as an empty list instead of making string.Join
                        // throw.
                        string[] inlets = step.Reagent.ChipInletAssigments ?? new string[0];
                        text.AppendFormat("     Reagent: {0}, {1}, inlets: {2}{3}", step.Reagent.Name, step.Reagent.Volume, string.Join(", ", inlets), Environment.NewLine);
                    }
                    // Chamber and incubation lines appear only when there is something to show: a
                    // non-empty chamber list, or an incubation other than NoIncubation.
                    if (step.ExperimentChamberAssigments != null && step.ExperimentChamberAssigments.Length > 0)
                        text.AppendFormat("     Chambers: {0}{1}", string.Join(", ", step.ExperimentChamberAssigments), Environment.NewLine);
                    if (step.Incubation != null && step.Incubation.IncubationType != C1ProtocolIncubationType.NoIncubation)
                        text.AppendFormat("     Incubation: {0}, {1} °C, {2} s{3}", step.Incubation.IncubationType, step.Incubation.Temperature, step.Incubation.Duration, Environment.NewLine);
                    // The To do line appears only when StepCompleteness reports something still
                    // missing for the step. The message is trimmed so it fits on that line.
                    string incomplete = new StepCompleteness(step).IncompleteMessage;
                    if (!string.IsNullOrWhiteSpace(incomplete))
                        text.AppendFormat("     To do: {0}{1}", incomplete.Trim(), Environment.NewLine);
                }
            }
            return text.ToString();
        }

        #region IProtocolProjectEditor
        public override void RefreshVersion()
        {
            // Without a controller the box is emptied, since GetReviewText returns an empty string
            // for null.
            this.memoEditReview.Text = GetReviewText(protocolControl == null ? null : protocolControl.ActiveVersion);
        }

        public void EditorActivated()
        {
            RefreshVersion();
        }

        public void RedrawUI()
        {
        }
        #endregion
    }
}
