namespace Pelmemex.C1.ProtocolGen.Controls
{
    partial class ControlProtocolTemplateEditor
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlProtocolTemplateEditor));
            this.imageCollectionSteps = new DevExpress.Utils.ImageCollection(this.components);
            this.imageListBoxControlSteps = new DevExpress.XtraEditors.ImageListBoxControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.groupControl2 = new DevExpress.XtraEditors.GroupControl();
            this.imageListBoxControlScripts = new DevExpress.XtraEditors.ImageListBoxControl();
            this.imageCollectionScripts = new DevExpress.Utils.ImageCollection(this.components);
            this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
            this.imageListBoxControlTemplates = new DevExpress.XtraEditors.ImageListBoxControl();
            this.imageCollectionTemplates = new DevExpress.Utils.ImageCollection(this.components);
            this.groupControl3 = new DevExpress.XtraEditors.GroupControl();
            this.protocolFlowChartControl1 = new Pelmemex.C1.ProtocolGen.UI.Controls.ProtocolFlowChartControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonImport = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollectionSteps)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageListBoxControlSteps)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl2)).BeginInit();
            this.groupControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageListBoxControlScripts)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollectionScripts)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
            this.groupControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageListBoxControlTemplates)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollectionTemplates)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl3)).BeginInit();
            this.groupControl3.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageCollectionSteps
            // 
            this.imageCollectionSteps.ImageSize = new System.Drawing.Size(32, 32);
            this.imageCollectionSteps.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollectionSteps.ImageStream")));
            this.imageCollectionSteps.Images.SetKeyName(0, "Flowthrough");
            this.imageCollectionSteps.Images.SetKeyName(1, "Harvest");
            this.imageCollectionSteps.Images.SetKeyName(2, "Capture");
            this.imageCollectionSteps.Images.SetKeyName(3, "Mix");
            this.imageCollectionSteps.Images.SetKeyName(4, "Backload");
            // 
            // imageListBoxControlSteps
            // 
            this.imageListBoxControlSteps.Appearance.BackColor = System.Drawing.Color.White;
            this.imageListBoxControlSteps.Appearance.Options.UseBackColor = true;
            this.imageListBoxControlSteps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imageListBoxControlSteps.GlyphAlignment = DevExpress.Utils.HorzAlignment.Default;
            this.imageListBoxControlSteps.ImageList = this.imageCollectionSteps;
            this.imageListBoxControlSteps.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageListBoxItem[] {
            new DevExpress.XtraEditors.Controls.ImageListBoxItem("Capture", 5),
            new DevExpress.XtraEditors.Controls.ImageListBoxItem("Harvest", 4),
            new DevExpress.XtraEditors.Controls.ImageListBoxItem("Flow-through", 2),
            new DevExpress.XtraEditors.Controls.ImageListBoxItem("Mix", 8),
            new DevExpress.XtraEditors.Controls.ImageListBoxItem("Backload", 9),
            new DevExpress.XtraEditors.Controls.ImageListBoxItem("Eject", 10)});
            this.imageListBoxControlSteps.Location = new System.Drawing.Point(2, 22);
            this.imageListBoxControlSteps.Name = "imageListBoxControlSteps";
            this.imageListBoxControlSteps.Size = new System.Drawing.Size(254, 110);
            this.imageListBoxControlSteps.TabIndex = 1;
            this.imageListBoxControlSteps.MouseDown += new System.Windows.Forms.MouseEventHandler(this.imageListBoxControl1_MouseDown);
            this.imageListBoxControlSteps.MouseMove += new System.Windows.Forms.MouseEventHandler(this.imageListBoxControl1_MouseMove);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33443F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33445F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20.00067F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 13.33045F));
            this.tableLayoutPanel1.Controls.Add(this.groupControl2, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.groupControl1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.groupControl3, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.protocolFlowChartControl1, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.labelControl1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelControl2, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 2, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(792, 436);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // groupControl2
            // 
            this.groupControl2.Controls.Add(this.imageListBoxControlScripts);
            this.groupControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControl2.Location = new System.Drawing.Point(267, 3);
            this.groupControl2.Name = "groupControl2";
            this.groupControl2.Size = new System.Drawing.Size(258, 134);
            this.groupControl2.TabIndex = 6;
            this.groupControl2.Text = "Default Scripts";
            // 
            // imageListBoxControlScripts
            // 
            this.imageListBoxControlScripts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imageListBoxControlScripts.ImageList = this.imageCollectionScripts;
            this.imageListBoxControlScripts.Location = new System.Drawing.Point(2, 22);
            this.imageListBoxControlScripts.Name = "imageListBoxControlScripts";
            this.imageListBoxControlScripts.Size = new System.Drawing.Size(254, 110);
            this.imageListBoxControlScripts.TabIndex = 1;
            this.imageListBoxControlScripts.MouseDown += new System.Windows.Forms.MouseEventHandler(this.imageListBoxControlScripts_MouseDown);
            this.imageListBoxControlScripts.MouseMove += new System.Windows.Forms.MouseEventHandler(this.imageListBoxControlScripts_MouseMove);
            // 
            // imageCollectionScripts
            // 
            this.imageCollectionScripts.ImageSize = new System.Drawing.Size(32, 32);
            this.imageCollectionScripts.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollectionScripts.ImageStream")));
            this.imageCollectionScripts.Images.SetKeyName(0, "square-outline-32.png");
            // 
            // groupControl1
            // 
            this.groupControl1.Controls.Add(this.imageListBoxControlTemplates);
            this.groupControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControl1.Location = new System.Drawing.Point(3, 3);
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Size = new System.Drawing.Size(258, 134);
            this.groupControl1.TabIndex = 5;
            this.groupControl1.Text = "Default Templates";
            // 
            // imageListBoxControlTemplates
            // 
            this.imageListBoxControlTemplates.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imageListBoxControlTemplates.ImageList = this.imageCollectionTemplates;
            this.imageListBoxControlTemplates.Location = new System.Drawing.Point(2, 22);
            this.imageListBoxControlTemplates.Name = "imageListBoxControlTemplates";
            this.imageListBoxControlTemplates.Size = new System.Drawing.Size(254, 110);
            this.imageListBoxControlTemplates.TabIndex = 0;
            this.imageListBoxControlTemplates.MouseDown += new System.Windows.Forms.MouseEventHandler(this.imageListBoxControlTemplates_MouseDown);
            this.imageListBoxControlTemplates.MouseMove += new System.Windows.Forms.MouseEventHandler(this.imageListBoxControlTemplates_MouseMove);
            // 
            // imageCollectionTemplates
            // 
            this.imageCollectionTemplates.ImageSize = new System.Drawing.Size(32, 32);
            this.imageCollectionTemplates.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollectionTemplates.ImageStream")));
            this.imageCollectionTemplates.Images.SetKeyName(0, "organizational_chart_32 - Copy.png");
            // 
            // groupControl3
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.groupControl3, 2);
            this.groupControl3.Controls.Add(this.imageListBoxControlSteps);
            this.groupControl3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControl3.Location = new System.Drawing.Point(531, 3);
            this.groupControl3.Name = "groupControl3";
            this.groupControl3.Size = new System.Drawing.Size(258, 134);
            this.groupControl3.TabIndex = 7;
            this.groupControl3.Text = "Script Steps";
            // 
            // protocolFlowChartControl1
            // 
            this.protocolFlowChartControl1.AllowDrop = true;
            this.protocolFlowChartControl1.AllowScriptSelection = true;
            this.protocolFlowChartControl1.AllowStepSelection = true;
            this.protocolFlowChartControl1.Appearance.BackColor = System.Drawing.Color.White;
            this.protocolFlowChartControl1.Appearance.Options.UseBackColor = true;
            this.protocolFlowChartControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.protocolFlowChartControl1.CenterX = false;
            this.protocolFlowChartControl1.ColorHotTrack = System.Drawing.Color.Yellow;
            this.tableLayoutPanel1.SetColumnSpan(this.protocolFlowChartControl1, 4);
            this.protocolFlowChartControl1.DisplayHiddenScripts = false;
            this.protocolFlowChartControl1.DisplaySize = Pelmemex.C1.ProtocolGen.UI.Controls.ProtocolFlowChartControl.RenderSize.Medium;
            this.protocolFlowChartControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.protocolFlowChartControl1.HotTrackEnabled = false;
            this.protocolFlowChartControl1.Location = new System.Drawing.Point(3, 176);
            this.protocolFlowChartControl1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.protocolFlowChartControl1.Name = "protocolFlowChartControl1";
            this.protocolFlowChartControl1.ShowCompleteness = false;
            this.protocolFlowChartControl1.ShowScriptEdit = false;
            this.protocolFlowChartControl1.Size = new System.Drawing.Size(786, 256);
            this.protocolFlowChartControl1.StepYPerScript = false;
            this.protocolFlowChartControl1.TabIndex = 4;
            this.protocolFlowChartControl1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.protocolFlowChartControl1_MouseClick);
            this.protocolFlowChartControl1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.protocolFlowChartControl1_MouseDoubleClick);
            this.protocolFlowChartControl1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.protocolFlowChartControl1_MouseDown);
            this.protocolFlowChartControl1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.protocolFlowChartControl1_MouseMove);
            // 
            // labelControl1
            // 
            this.labelControl1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.tableLayoutPanel1.SetColumnSpan(this.labelControl1, 2);
            this.labelControl1.Location = new System.Drawing.Point(3, 143);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.labelControl1.Size = new System.Drawing.Size(382, 13);
            this.labelControl1.TabIndex = 13;
            this.labelControl1.Text = "Drag and drop templates, scripts or steps into this area to create the protocol.";
            // 
            // labelControl2
            // 
            this.labelControl2.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelControl2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.labelControl2.Location = new System.Drawing.Point(3, 159);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.labelControl2.Size = new System.Drawing.Size(206, 13);
            this.labelControl2.TabIndex = 13;
            this.labelControl2.Text = "Click on a script or step to edit or remove.";
            // 
            // flowLayoutPanel1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.flowLayoutPanel1, 2);
            this.flowLayoutPanel1.Controls.Add(this.simpleButton1);
            this.flowLayoutPanel1.Controls.Add(this.simpleButtonImport);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(531, 143);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.tableLayoutPanel1.SetRowSpan(this.flowLayoutPanel1, 2);
            this.flowLayoutPanel1.Size = new System.Drawing.Size(258, 26);
            this.flowLayoutPanel1.TabIndex = 14;
            // 
            // simpleButton1
            // 
            this.simpleButton1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.simpleButton1.Location = new System.Drawing.Point(155, 3);
            this.simpleButton1.Name = "simpleButton1";
            this.simpleButton1.Size = new System.Drawing.Size(100, 20);
            this.simpleButton1.TabIndex = 10;
            this.simpleButton1.Text = "Clear";
            this.simpleButton1.Click += new System.EventHandler(this.simpleButton1_Click);
            // 
            // simpleButtonImport
            // 
            this.simpleButtonImport.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.simpleButtonImport.Location = new System.Drawing.Point(49, 3);
            this.simpleButtonImport.Name = "simpleButtonImport";
            this.simpleButtonImport.Size = new System.Drawing.Size(100, 20);
            this.simpleButtonImport.TabIndex = 10;
            this.simpleButtonImport.Text = "Import";
            this.simpleButtonImport.Click += new System.EventHandler(this.simpleButtonImport_Click);
            // 
            // ControlProtocolTemplateEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ControlProtocolTemplateEditor";
            this.Size = new System.Drawing.Size(792, 436);
            ((System.ComponentModel.ISupportInitialize)(this.imageCollectionSteps)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageListBoxControlSteps)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl2)).EndInit();
            this.groupControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imageListBoxControlScripts)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollectionScripts)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
            this.groupControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imageListBoxControlTemplates)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollectionTemplates)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl3)).EndInit();
            this.groupControl3.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.Utils.ImageCollection imageCollectionSteps;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraEditors.ImageListBoxControl imageListBoxControlSteps;
        private DevExpress.XtraEditors.GroupControl groupControl2;
        private DevExpress.XtraEditors.GroupControl groupControl1;
        private DevExpress.XtraEditors.GroupControl groupControl3;
        private Pelmemex.C1.ProtocolGen.UI.Controls.ProtocolFlowChartControl protocolFlowChartControl1;
        private DevExpress.XtraEditors.ImageListBoxControl imageListBoxControlTemplates;
        private DevExpress.XtraEditors.ImageListBoxControl imageListBoxControlScripts;
        private DevExpress.XtraEditors.SimpleButton simpleButton1;
        private DevExpress.Utils.ImageCollection imageCollectionTemplates;
        private DevExpress.Utils.ImageCollection imageCollectionScripts;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.SimpleButton simpleButtonImport;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
    }
}
