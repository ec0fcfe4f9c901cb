/*
 * Shows a thermal protocol in a read-only WinForms control: a single ProtocolControl docked to
 * fill it does all the drawing. A template is passed straight to that control. A script becomes
 * one coloured, named segment group per step. The sizing methods each pick a zoom mode on the
 * inner control and set the size that mode uses.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor;

namespace Pelmemex.C1.ProtocolGen.UI.Controls
{
    public class ThermalProtocolViewer : DevExpress.XtraEditors.XtraUserControl
    {
        public ThermalProtocolViewer()
        {
            InitializeComponent();
        }

        public void LoadProtocolTemplate(ProtocolModelTemplate template)
        {
            protocolViewer1.LoadProtocol(template);
        }

        public void LoadProtocolSegmentGroups(C1ProtocolScript script)
        {
            // Earlier groups are cleared first, so a null script leaves the viewer with no groups
            // rather than stale ones.
            protocolViewer1.SegmentGroups.Clear();
            if (script == null)
            {
                return;
            }

            // One group per step, added in step order, so the Nth group matches the Nth script
            // step and takes its reagent's colour.
            foreach (C1ProtocolScriptStep step in script.Steps)
            {
                var tempGroup = new ProtocolControl.SegmentGroup();
                tempGroup.DisplayColor = step.Reagent.DisplayColor;
                tempGroup.Name = step.Name;
                protocolViewer1.SegmentGroups.Add(tempGroup);

            }
        }

        public bool ShowSegmentGroupHeader
        {
            get { return protocolViewer1.ShowSegmentGroupHeader; }
            set { protocolViewer1.ShowSegmentGroupHeader = value; }
        }
        public void SetStaticSegmentSize(int size)
        {
            // The mode is switched together with its size value; the size alone does not pick a
            // mode.
            protocolViewer1.Zoom = ProtocolControl.FitTypeEnum.FixedSegmentSize;
            protocolViewer1.StaticSegmentSize = size;
        }
        public void SetStaticSliceSize(int size)
        {
            protocolViewer1.Zoom = ProtocolControl.FitTypeEnum.FixedSliceSize;
            protocolViewer1.StaticSliceSize = size;
        }
        public void SetZoomToFit()
        {
            // Only the mode changes here, so the stored segment and slice sizes are kept for a
            // later switch back.
            protocolViewer1.Zoom = ProtocolControl.FitTypeEnum.ZoomToFit;
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThermalProtocolViewer));
            this.protocolViewer1 = new Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor.ProtocolControl();
            this.SuspendLayout();
            // 
            // protocolViewer1
            // 
            this.protocolViewer1.AllowEdit = false;
            this.protocolViewer1.AnnotateTimes = true;
            this.protocolViewer1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.protocolViewer1.BackColor = System.Drawing.SystemColors.Control;
            this.protocolViewer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.protocolViewer1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.protocolViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.protocolViewer1.DrawRectangle = ((System.Drawing.RectangleF)(resources.GetObject("protocolViewer1.DrawRectangle")));
            this.protocolViewer1.Location = new System.Drawing.Point(0, 0);
            this.protocolViewer1.Margin = new System.Windows.Forms.Padding(0);
            this.protocolViewer1.Name = "protocolViewer1";
            this.protocolViewer1.ShowHitInfo = false;
            this.protocolViewer1.Size = new System.Drawing.Size(588, 414);
            this.protocolViewer1.SliceSizeMin = 30;
            this.protocolViewer1.StaticSegmentSize = 100;
            this.protocolViewer1.StaticSliceSize = 30;
            this.protocolViewer1.TabIndex = 0;
            this.protocolViewer1.TempMax = 100F;
            this.protocolViewer1.TempMin = 0F;
            this.protocolViewer1.Zoom = Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor.ProtocolControl.FitTypeEnum.ZoomToFit;
            // 
            // ThermalProtocolViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.protocolViewer1);
            this.Name = "ThermalProtocolViewer";
            this.Size = new System.Drawing.Size(588, 414);
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private ProtocolControl protocolViewer1;

    }
}
