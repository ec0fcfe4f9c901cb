/*
 * A user control for composing a protocol version by drag and drop and editing it in place. Three
 * list boxes show step, script and whole-protocol templates, refilled from the template arrays
 * each time one of them is set. An unmodified left-button press records a hit point, and the
 * matching MouseMove starts a copy drag once the pointer leaves a drag-size box around that point;
 * the flow chart, which the designer sets to accept drops, can also start drags of its own steps.
 * Clicking a step or script in the chart opens a popup editor that can remove it. Clear and Import
 * replace the version the chart holds.
 */
using Pelmemex.C1.ProtocolGen.Forms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Pelmemex.C1.ProtocolGen;

namespace Pelmemex.C1.ProtocolGen.Controls
{
    public partial class ControlProtocolTemplateEditor : DevExpress.XtraEditors.XtraUserControl
    {
        #region Member vars
        /// <summary>
        /// Press locations, one per drag source, set by each MouseDown handler and read by the
        /// matching MouseMove to tell a drag from a click.
        /// </summary>
        Point hitPointStep = Point.Empty;
        Point hitPointScript = Point.Empty;
        Point hitPointTemplate = Point.Empty;
        Point hitPointProtocol = Point.Empty;
        /// <summary>
        /// Template arrays behind the three list boxes; null is allowed and leaves that list empty.
        /// </summary>
        C1ProtocolScriptStep[] stepTemplates = null;
        C1ProtocolScript[] scriptTemplates = null;
        C1ProtocolVersion[] protocolTemplates = null;
        #endregion

        #region Constructor
        public ControlProtocolTemplateEditor()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returns the position of the step image whose key equals the step type's name, e.g. Mix
        /// gives 3 with the designer's keys Flowthrough, Harvest, Capture, Mix, Backload, and falls
        /// back to 0 when no key matches.
        /// </summary>
        private int GetImageIndex(C1ProtocolStepType type)
        {
            for (int i = 0; i < imageCollectionSteps.Images.Keys.Count; i++)
            {
                if (imageCollectionSteps.Images.Keys[i] == type.ToString())
                {
                    return i;
                }
            }
            return 0;
        }
        #endregion

        #region Public properties

        #region Version
        /// <summary>
        /// The version being edited is held by the flow chart control, so reading and writing here
        /// goes straight through to it.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public C1ProtocolVersion Version
        {
            get { return this.protocolFlowChartControl1.Version; }
            set { this.protocolFlowChartControl1.Version = (value == null) ? null : value; }
        }
        #endregion

        /// <summary>
        /// Empties the chart and all three template lists; each template setter rebuilds the lists,
        /// so they are refilled three times and end empty.
        /// </summary>
        public void ClearData()
        {
            this.protocolFlowChartControl1.Version = null;
            this.StepTemplates = null;
            this.ProtocolTemplates = null;
            this.ScriptTemplates = null;
        }

        #region Templates

        #region StepTemplates
        /// <summary>
        /// Setting this keeps the array reference and rebuilds all three lists, not only the step
        /// list.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public C1ProtocolScriptStep[] StepTemplates
        {
            get { return this.stepTemplates; }
            set
            {
                this.stepTemplates = value;
                UpdateTemplateList();
            }
        }
        #endregion

        #region ScriptTemplates
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public C1ProtocolScript[] ScriptTemplates
        {
            get { return this.scriptTemplates; }
            set
            {
                this.scriptTemplates = value;
                UpdateTemplateList();
            }
        }
        #endregion

        #region ProtocolTemplates
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public C1ProtocolVersion[] ProtocolTemplates
        {
            get { return this.protocolTemplates; }
            set
            {
                this.protocolTemplates = value;
                UpdateTemplateList();
            }
        }
        #endregion

        #endregion

        #endregion

        #region Methods
        /// <summary>
        /// Clears all three lists first, then refills each from its array if that array is not
        /// null, so the lists always match the current arrays. Steps take the image whose key is
        /// their step type's name, every script uses image 0, and protocol versions are wrapped in
        /// ListBoxItem so the list shows the version name while the drag handler still reaches the
        /// version.
        /// </summary>
        private void UpdateTemplateList()
        {
            this.imageListBoxControlTemplates.Items.Clear();
            this.imageListBoxControlSteps.Items.Clear();
            this.imageListBoxControlScripts.Items.Clear();

            if (this.stepTemplates != null)
            {
                foreach (C1ProtocolScriptStep s in this.stepTemplates)
                {
                    this.imageListBoxControlSteps.Items.Add(s, this.imageCollectionSteps.Images.IndexOf(this.imageCollectionSteps.Images[s.StepType.ToString()]));
                }
            }
            if (this.scriptTemplates != null)
            {
                foreach (C1ProtocolScript s in this.scriptTemplates)
                {
                    this.imageListBoxControlScripts.Items.Add(s, 0);
                }
            }
            if (this.protocolTemplates != null)
            {
                foreach (C1ProtocolVersion v in this.protocolTemplates)
                {
                    ListBoxItem item = new ListBoxItem(v.Name, v);
                    this.imageListBoxControlTemplates.Items.Add(item, 0);
                }
            }
        }
        #endregion

        #region Event Handlers
        #region imageListBoxControlSteps MouseDown
        /// <summary>
        /// Ignores right-button or modified presses so a later drag only starts from a plain left
        /// press.
        /// </summary>
        private void imageListBoxControl1_MouseDown(object sender, MouseEventArgs e)
        {
            if ((e.Button != MouseButtons.Left) || (ModifierKeys != Keys.None))
            {
                return;
            }
            hitPointStep = e.Location;
        }
        #endregion

        #region imageListBoxControlStep MouseMove
        /// <summary>
        /// The box is DragSize wide and high, centred on the press. With a 4 by 4 drag size and a
        /// press at (100,50) it covers x 98 to 101 and y 48 to 51, so moving to (103,50) starts the
        /// drag. A drag only starts when an item is selected, and the step itself is the payload.
        /// </summary>
        private void imageListBoxControl1_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.Button != MouseButtons.Left) || (ModifierKeys != Keys.None))
            {
                return;
            }
            if (imageListBoxControlSteps.SelectedValue == null)
            {
                return;
            }
            Rectangle dragRect = new Rectangle(
                hitPointStep.X - SystemInformation.DragSize.Width / 2,
                hitPointStep.Y - SystemInformation.DragSize.Height / 2,
                SystemInformation.DragSize.Width, SystemInformation.DragSize.Height);
            if (!dragRect.Contains(e.Location))
            {
                imageListBoxControlSteps.DoDragDrop(this.imageListBoxControlSteps.SelectedValue as C1ProtocolScriptStep, DragDropEffects.Copy);
            }
        }
        #endregion

        #region imageListBoxControlTemplates MouseDown
        private void imageListBoxControlTemplates_MouseDown(object sender, MouseEventArgs e)
        {
            if ((e.Button != MouseButtons.Left) || (ModifierKeys != Keys.None))
            {
                return;
            }
            hitPointTemplate = e.Location;
        }
        #endregion

        #region imageListBoxControlTemplates MouseMove
        /// <summary>
        /// Same drag threshold as the step list; the payload is the C1ProtocolVersion taken from
        /// the selected wrapper's Obj, not the wrapper.
        /// </summary>
        private void imageListBoxControlTemplates_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.Button != MouseButtons.Left) || (ModifierKeys != Keys.None))
            {
                return;
            }
            if (imageListBoxControlTemplates.SelectedValue == null)
            {
                return;
            }
            Rectangle dragRect = new Rectangle(
                hitPointTemplate.X - SystemInformation.DragSize.Width / 2,
                hitPointTemplate.Y - SystemInformation.DragSize.Height / 2,
                SystemInformation.DragSize.Width, SystemInformation.DragSize.Height);
            if (!dragRect.Contains(e.Location))
            {
                ListBoxItem item = this.imageListBoxControlTemplates.SelectedValue as ListBoxItem;
                imageListBoxControlSteps.DoDragDrop(item.Obj as C1ProtocolVersion, DragDropEffects.Copy);
            }
        }
        #endregion

        #region imageListBoxControlScripts MouseDown
        private void imageListBoxControlScripts_MouseDown(object sender, MouseEventArgs e)
        {
            if ((e.Button != MouseButtons.Left) || (ModifierKeys != Keys.None))
            {
                return;
            }
            hitPointScript = e.Location;
        }
        #endregion

        #region imageListBoxControlScripts MouseMove
        /// <summary>
        /// Same drag threshold as the step list; the selected script is dragged as a copy.
        /// </summary>
        private void imageListBoxControlScripts_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.Button != MouseButtons.Left) || (ModifierKeys != Keys.None))
            {
                return;
            }
            if (imageListBoxControlScripts.SelectedValue == null)
            {
                return;
            }
            Rectangle dragRect = new Rectangle(
                hitPointScript.X - SystemInformation.DragSize.Width / 2,
                hitPointScript.Y - SystemInformation.DragSize.Height / 2,
                SystemInformation.DragSize.Width, SystemInformation.DragSize.Height);
            if (!dragRect.Contains(e.Location))
            {
                imageListBoxControlSteps.DoDragDrop(this.imageListBoxControlScripts.SelectedValue as C1ProtocolScript, DragDropEffects.Copy);
            }
        }
        #endregion

        #region protocolFlowChartControl1 MouseDoubleClick
        private void protocolFlowChartControl1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }
        #endregion

        #region protocolFlowChartControl1 MouseClick
        /// <summary>
        /// Steps are hit-tested before scripts, so a click on a step never opens the script editor.
        /// The popup is placed at the click point converted to screen coordinates.
        /// </summary>
        private void protocolFlowChartControl1_MouseClick(object sender, MouseEventArgs e)
        {
            this.protocolFlowChartControl1.PointToClient(new Point(e.X, e.Y));
            bool find = false;
            C1ProtocolScriptStep step = this.protocolFlowChartControl1.GetHitStep(new Point(e.X, e.Y), out find);
            if (step != null)
            {
                ProtocolStepPopupEditorForm popup = new ProtocolStepPopupEditorForm(step);
                popup.Location = this.protocolFlowChartControl1.PointToScreen(new Point(e.X, e.Y));
                if (popup.ShowDialog(this) == DialogResult.OK)
                {
                    // Removal is only acted on when the dialog closes with OK and the step belongs
                    // to a script.
                    if (popup.RemoveStep)
                    {
                        if (step.Script != null)
                        {
                            // Chamber assignments after the step and its neutralizing reagent step
                            // are cleaned up while the step is still in the script, and only then
                            // is the step itself removed.
                            step.Script.ClearAllChamberAssignmentsAfterStep(step);
                            ControllerScript.RemoveNeutralizingReagentStep(step.Script, step);
                            step.Script.RemoveStep(step);
                        }
                    }
                }
                // The step branch redraws and returns here, so the redraw at the end of the method
                // runs only for the script branch or a miss.
                this.protocolFlowChartControl1.RefreshVersion(true);
                return;
            }
            else
            {
                C1ProtocolScript script = this.protocolFlowChartControl1.GetHitGroup(new Point(e.X, e.Y), out find);
                if (script != null)
                {
                    ProtocolGroupPopupEditorForm popup = new ProtocolGroupPopupEditorForm(script);
                    popup.Location = this.protocolFlowChartControl1.PointToScreen(new Point(e.X, e.Y));
                    if (popup.ShowDialog(this) == DialogResult.OK)
                    {
                        if (popup.RemoveGroup)
                        {
                            // When the last script is removed the chart's version is set to null,
                            // leaving the chart empty instead of holding a version with no
                            // scripts.
                            this.protocolFlowChartControl1.Version.RemoveScript(script);
                            if (this.protocolFlowChartControl1.Version.Scripts.Count() == 0)
                            {
                                this.protocolFlowChartControl1.Version = null;
                            }
                        }
                    }
                }
            }
            // Runs even when nothing was hit.
            this.protocolFlowChartControl1.RefreshVersion(true);
        }
        #endregion

        #region protocolFlowChartControl1 MouseDown
        /// <summary>
        /// Records the press in the chart, which anchors the drag box used when dragging a step out
        /// of the chart.
        /// </summary>
        private void protocolFlowChartControl1_MouseDown(object sender, MouseEventArgs e)
        {
            if ((e.Button != MouseButtons.Left) || (ModifierKeys != Keys.None))
            {
                return;
            }
            hitPointProtocol = e.Location;
        }
        #endregion

        #region protocolFlowChartControl1 MouseMove
        /// <summary>
        /// The hit test uses the current pointer position, so the step dragged is the one under the
        /// pointer once it leaves the drag box around the press; moving over empty space never
        /// starts a drag.
        /// </summary>
        private void protocolFlowChartControl1_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.Button != MouseButtons.Left) || (ModifierKeys != Keys.None))
            {
                return;
            }
            bool find = false;
            C1ProtocolScriptStep step = this.protocolFlowChartControl1.GetHitStep(new Point(e.X, e.Y), out find);
            if (step == null)
            {
                return;
            }
            Rectangle dragRect = new Rectangle(
                hitPointProtocol.X - SystemInformation.DragSize.Width / 2,
                hitPointProtocol.Y - SystemInformation.DragSize.Height / 2,
                SystemInformation.DragSize.Width, SystemInformation.DragSize.Height);
            if (!dragRect.Contains(e.Location))
            {
                this.protocolFlowChartControl1.DoDragDrop(step, DragDropEffects.Copy);
            }
        }
        #endregion

        /// <summary>
        /// Empties the chart only; the template lists are kept, unlike ClearData.
        /// </summary>
        private void simpleButton1_Click(object sender, EventArgs e)
        {
            this.protocolFlowChartControl1.Version = null;
            this.protocolFlowChartControl1.RefreshVersion(true);
        }

        /// <summary>
        /// The dialog opens in the last used template folder, and that folder is saved as soon as a
        /// file is chosen, even if loading then fails. Only the first version of the loaded project
        /// is used, and a new C1ProtocolVersion is built from it; a null project or one with no
        /// versions leaves the chart unchanged. Any exception in this path, including from the
        /// dialog or the settings save, ends in the same generic message box.
        /// </summary>
        private void simpleButtonImport_Click(object sender, EventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog1 = new OpenFileDialog();
                openFileDialog1.InitialDirectory = Properties.Settings.Default.UserTemplatePath;
                openFileDialog1.RestoreDirectory = true;
                openFileDialog1.Filter = Properties.Resources.FileNameTemplateFilter;
                if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
                {
                    Properties.Settings.Default.UserTemplatePath = System.IO.Path.GetDirectoryName(openFileDialog1.FileName);
                    Properties.Settings.Default.Save();

                    C1ProtocolProject protocol = ControllerProject.LoadProjectFile(openFileDialog1.FileName);
                    if ((protocol != null) && (protocol.Versions.Count() > 0))
                    {
                        this.protocolFlowChartControl1.Version = new C1ProtocolVersion(protocol.Versions[0]);
                    }
                }
            }
            catch
            {
                DevExpress.XtraEditors.XtraMessageBox.Show(MessageStrings.FailedToOpenApp);
            }
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Pairs display text with any object; ToString returns the text, so a list box showing
        /// this item shows the name while Obj carries the version.
        /// </summary>
        private class ListBoxItem
        {
            public ListBoxItem(string text, object item)
            {
                Text = text;
                Obj = item;
            }
            public object Obj { get; set; }
            public string Text { get; set; }
            public override string ToString()
            {
                return Text;
            }
        } 

        #endregion
    }
}
