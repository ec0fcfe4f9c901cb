namespace Pelmemex.C1.ProtocolGen.Controls
{
    partial class ControlExperimentChamberAssignment
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.experimentChamberControl1 = new Pelmemex.C1.ProtocolGen.UI.Controls.ExperimentChamberControl();
            this.labelControlRequiredVolume = new DevExpress.XtraEditors.LabelControl();
            this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
            this.popupMenu1 = new DevExpress.XtraBars.PopupMenu(this.components);
            this.barStaticItemMessage = new DevExpress.XtraBars.BarStaticItem();
            this.barButtonItemChamberAssignment = new DevExpress.XtraBars.BarButtonItem();
            this.barStaticItemAssignmentMessage = new DevExpress.XtraBars.BarStaticItem();
            this.barButtonItemClearAssignment = new DevExpress.XtraBars.BarButtonItem();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barStaticItemAssignment = new DevExpress.XtraBars.BarStaticItem();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // experimentChamberControl1
            // 
            this.experimentChamberControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.experimentChamberControl1.Location = new System.Drawing.Point(0, 0);
            this.experimentChamberControl1.Name = "experimentChamberControl1";
            this.experimentChamberControl1.Size = new System.Drawing.Size(439, 123);
            this.experimentChamberControl1.TabIndex = 0;
            this.experimentChamberControl1.ChamberClicked += new System.Action<ExperimentChamberID, System.Windows.Forms.Keys>(this.experimentChamberControl1_ChamberClicked_1);
            this.experimentChamberControl1.MouseHover += new System.EventHandler(this.experimentChamberControl1_MouseHover);
            this.experimentChamberControl1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.experimentChamberControl1_MouseMove);
            // 
            // labelControlRequiredVolume
            // 
            this.labelControlRequiredVolume.Appearance.ForeColor = System.Drawing.Color.DimGray;
            this.labelControlRequiredVolume.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControlRequiredVolume.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControlRequiredVolume.Location = new System.Drawing.Point(0, 0);
            this.labelControlRequiredVolume.Name = "labelControlRequiredVolume";
            this.labelControlRequiredVolume.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.labelControlRequiredVolume.Size = new System.Drawing.Size(439, 13);
            this.labelControlRequiredVolume.TabIndex = 1;
            this.labelControlRequiredVolume.Text = "11111";
            // 
            // popupMenu1
            // 
            this.popupMenu1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItemMessage),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemChamberAssignment, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItemAssignmentMessage),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemClearAssignment)});
            this.popupMenu1.Manager = this.barManager1;
            this.popupMenu1.Name = "popupMenu1";
            // 
            // barStaticItemMessage
            // 
            this.barStaticItemMessage.Appearance.BackColor = System.Drawing.Color.White;
            this.barStaticItemMessage.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(53)))), ((int)(((byte)(90)))), ((int)(((byte)(136)))));
            this.barStaticItemMessage.Appearance.Options.UseBackColor = true;
            this.barStaticItemMessage.Appearance.Options.UseForeColor = true;
            this.barStaticItemMessage.Caption = "Message";
            this.barStaticItemMessage.Glyph = global::Pelmemex.C1.ProtocolGen.Properties.Resources.info_16;
            this.barStaticItemMessage.Id = 2;
            this.barStaticItemMessage.Name = "barStaticItemMessage";
            this.barStaticItemMessage.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // barButtonItemChamberAssignment
            // 
            this.barButtonItemChamberAssignment.Caption = "Assignment";
            this.barButtonItemChamberAssignment.Glyph = global::Pelmemex.C1.ProtocolGen.Properties.Resources.check_mark_3_16blue;
            this.barButtonItemChamberAssignment.Id = 1;
            this.barButtonItemChamberAssignment.Name = "barButtonItemChamberAssignment";
            this.barButtonItemChamberAssignment.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemChamberAssignment_ItemClick);
            // 
            // barStaticItemAssignmentMessage
            // 
            this.barStaticItemAssignmentMessage.Appearance.ForeColor = System.Drawing.Color.DimGray;
            this.barStaticItemAssignmentMessage.Appearance.Options.UseForeColor = true;
            this.barStaticItemAssignmentMessage.Caption = "     Assignment Message";
            this.barStaticItemAssignmentMessage.Id = 4;
            this.barStaticItemAssignmentMessage.Name = "barStaticItemAssignmentMessage";
            this.barStaticItemAssignmentMessage.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // barButtonItemClearAssignment
            // 
            this.barButtonItemClearAssignment.Caption = "Clear assignment";
            this.barButtonItemClearAssignment.Id = 3;
            this.barButtonItemClearAssignment.Name = "barButtonItemClearAssignment";
            this.barButtonItemClearAssignment.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemClearAssignment_ItemClick);
            // 
            // barManager1
            // 
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barStaticItemAssignment,
            this.barButtonItemChamberAssignment,
            this.barStaticItemMessage,
            this.barButtonItemClearAssignment,
            this.barStaticItemAssignmentMessage});
            this.barManager1.MaxItemId = 5;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(439, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 123);
            this.barDockControlBottom.Size = new System.Drawing.Size(439, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 123);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(439, 0);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 123);
            // 
            // barStaticItemAssignment
            // 
            this.barStaticItemAssignment.Caption = "barStaticItem1";
            this.barStaticItemAssignment.Id = 0;
            this.barStaticItemAssignment.Name = "barStaticItemAssignment";
            this.barStaticItemAssignment.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // ControlExperimentChamberAssignment
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelControlRequiredVolume);
            this.Controls.Add(this.experimentChamberControl1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "ControlExperimentChamberAssignment";
            this.Size = new System.Drawing.Size(439, 123);
            this.MouseHover += new System.EventHandler(this.ControlExperimentChamberAssignment_MouseHover);
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private UI.Controls.ExperimentChamberControl experimentChamberControl1;
        private DevExpress.XtraEditors.LabelControl labelControlRequiredVolume;
        private DevExpress.Utils.ToolTipController toolTipController1;
        private DevExpress.XtraBars.PopupMenu popupMenu1;
        private DevExpress.XtraBars.BarStaticItem barStaticItemAssignment;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem barButtonItemChamberAssignment;
        private DevExpress.XtraBars.BarStaticItem barStaticItemMessage;
        private DevExpress.XtraBars.BarButtonItem barButtonItemClearAssignment;
        private DevExpress.XtraBars.BarStaticItem barStaticItemAssignmentMessage;

    }
}
