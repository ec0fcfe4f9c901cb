namespace Pelmemex.C1.ProtocolGen.Forms
{
    partial class PublishToScriptHubReviewForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.c1ProtocolVersionBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.flowLayoutPanel3 = new System.Windows.Forms.FlowLayoutPanel();
            this.simpleButton4 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton5 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.progressBarControl1 = new DevExpress.XtraEditors.ProgressBarControl();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.listBoxControl1 = new DevExpress.XtraEditors.ListBoxControl();
            this.memoEditCustomerData = new DevExpress.XtraEditors.MemoEdit();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.listBoxControlScripts = new DevExpress.XtraEditors.ListBoxControl();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.labelControlGenerateProgress = new DevExpress.XtraEditors.LabelControl();
            this.xtraTabPage1 = new DevExpress.XtraTab.XtraTabPage();
            this.xtraTabControl1 = new DevExpress.XtraTab.XtraTabControl();
            this.xtraTabPage2 = new DevExpress.XtraTab.XtraTabPage();
            this.printControl1 = new DevExpress.XtraPrinting.Control.PrintControl();
            this.xtraTabPage4 = new DevExpress.XtraTab.XtraTabPage();
            this.memoEditSciptText = new DevExpress.XtraEditors.MemoEdit();
            this.labelControlInstructions = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.c1ProtocolVersionBindingSource)).BeginInit();
            this.flowLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarControl1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.listBoxControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditCustomerData.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.listBoxControlScripts)).BeginInit();
            this.xtraTabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).BeginInit();
            this.xtraTabControl1.SuspendLayout();
            this.xtraTabPage2.SuspendLayout();
            this.xtraTabPage4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditSciptText.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // c1ProtocolVersionBindingSource
            // 
            this.c1ProtocolVersionBindingSource.DataSource = typeof(C1ProtocolVersion);
            // 
            // flowLayoutPanel3
            // 
            this.flowLayoutPanel3.BackColor = System.Drawing.Color.WhiteSmoke;
            this.flowLayoutPanel3.Controls.Add(this.simpleButton4);
            this.flowLayoutPanel3.Controls.Add(this.simpleButton5);
            this.flowLayoutPanel3.Controls.Add(this.simpleButton1);
            this.flowLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.flowLayoutPanel3.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flowLayoutPanel3.Location = new System.Drawing.Point(0, 575);
            this.flowLayoutPanel3.Name = "flowLayoutPanel3";
            this.flowLayoutPanel3.Size = new System.Drawing.Size(829, 30);
            this.flowLayoutPanel3.TabIndex = 1;
            this.flowLayoutPanel3.UseWaitCursor = true;
            // 
            // simpleButton4
            // 
            this.simpleButton4.Location = new System.Drawing.Point(702, 3);
            this.simpleButton4.Name = "simpleButton4";
            this.simpleButton4.Size = new System.Drawing.Size(124, 23);
            this.simpleButton4.TabIndex = 2;
            this.simpleButton4.Text = "Cancel";
            this.simpleButton4.UseWaitCursor = true;
            this.simpleButton4.Click += new System.EventHandler(this.simpleButton4_Click);
            // 
            // simpleButton5
            // 
            this.simpleButton5.Location = new System.Drawing.Point(520, 3);
            this.simpleButton5.Name = "simpleButton5";
            this.simpleButton5.Size = new System.Drawing.Size(176, 23);
            this.simpleButton5.TabIndex = 0;
            this.simpleButton5.Text = "Save Upload Zip Package";
            this.simpleButton5.UseWaitCursor = true;
            this.simpleButton5.Click += new System.EventHandler(this.simpleButton5_Click);
            // 
            // simpleButton1
            // 
            this.simpleButton1.Location = new System.Drawing.Point(390, 3);
            this.simpleButton1.Name = "simpleButton1";
            this.simpleButton1.Size = new System.Drawing.Size(124, 23);
            this.simpleButton1.TabIndex = 1;
            this.simpleButton1.Text = "Review Files";
            this.simpleButton1.UseWaitCursor = true;
            this.simpleButton1.Click += new System.EventHandler(this.simpleButton1_Click);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // progressBarControl1
            // 
            this.progressBarControl1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.progressBarControl1.Location = new System.Drawing.Point(151, 307);
            this.progressBarControl1.Name = "progressBarControl1";
            this.progressBarControl1.Size = new System.Drawing.Size(534, 17);
            this.progressBarControl1.StyleController = this.layoutControl1;
            this.progressBarControl1.TabIndex = 7;
            this.progressBarControl1.UseWaitCursor = true;
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.listBoxControl1);
            this.layoutControl1.Controls.Add(this.memoEditCustomerData);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(1039, 422, 250, 350);
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new System.Drawing.Size(823, 457);
            this.layoutControl1.TabIndex = 2;
            this.layoutControl1.Text = "layoutControl1";
            this.layoutControl1.UseWaitCursor = true;
            // 
            // listBoxControl1
            // 
            this.listBoxControl1.Location = new System.Drawing.Point(144, 309);
            this.listBoxControl1.Name = "listBoxControl1";
            this.listBoxControl1.Size = new System.Drawing.Size(667, 136);
            this.listBoxControl1.StyleController = this.layoutControl1;
            this.listBoxControl1.TabIndex = 2;
            this.listBoxControl1.UseWaitCursor = true;
            // 
            // memoEditCustomerData
            // 
            this.memoEditCustomerData.Location = new System.Drawing.Point(144, 12);
            this.memoEditCustomerData.Name = "memoEditCustomerData";
            this.memoEditCustomerData.Properties.ReadOnly = true;
            this.memoEditCustomerData.Size = new System.Drawing.Size(667, 293);
            this.memoEditCustomerData.StyleController = this.layoutControl1;
            this.memoEditCustomerData.TabIndex = 1;
            this.memoEditCustomerData.UseWaitCursor = true;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.AppearanceItemCaption.BackColor = System.Drawing.Color.WhiteSmoke;
            this.layoutControlGroup1.AppearanceItemCaption.Options.UseBackColor = true;
            this.layoutControlGroup1.CustomizationFormText = "layoutControlGroup1";
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItem2});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Size = new System.Drawing.Size(823, 457);
            this.layoutControlGroup1.Text = "layoutControlGroup1";
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.memoEditCustomerData;
            this.layoutControlItem1.CustomizationFormText = "Customer Submission Data";
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(803, 297);
            this.layoutControlItem1.Text = "Customer Submission Data";
            this.layoutControlItem1.TextSize = new System.Drawing.Size(129, 13);
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.listBoxControl1;
            this.layoutControlItem2.CustomizationFormText = "Customer File Attachments";
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 297);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(803, 140);
            this.layoutControlItem2.Text = "Customer File Attachments";
            this.layoutControlItem2.TextSize = new System.Drawing.Size(129, 13);
            // 
            // listBoxControlScripts
            // 
            this.listBoxControlScripts.Dock = System.Windows.Forms.DockStyle.Top;
            this.listBoxControlScripts.Location = new System.Drawing.Point(0, 0);
            this.listBoxControlScripts.Name = "listBoxControlScripts";
            this.listBoxControlScripts.Size = new System.Drawing.Size(823, 140);
            this.listBoxControlScripts.TabIndex = 3;
            this.listBoxControlScripts.UseWaitCursor = true;
            this.listBoxControlScripts.SelectedIndexChanged += new System.EventHandler(this.listBoxControlScripts_SelectedIndexChanged);
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // labelControlGenerateProgress
            // 
            this.labelControlGenerateProgress.Location = new System.Drawing.Point(180, 293);
            this.labelControlGenerateProgress.Name = "labelControlGenerateProgress";
            this.labelControlGenerateProgress.Size = new System.Drawing.Size(124, 13);
            this.labelControlGenerateProgress.TabIndex = 8;
            this.labelControlGenerateProgress.Text = "Generate Publish Package";
            this.labelControlGenerateProgress.UseWaitCursor = true;
            // 
            // xtraTabPage1
            // 
            this.xtraTabPage1.Controls.Add(this.layoutControl1);
            this.xtraTabPage1.Name = "xtraTabPage1";
            this.xtraTabPage1.Size = new System.Drawing.Size(823, 457);
            this.xtraTabPage1.Text = "Package Contents";
            this.xtraTabPage1.UseWaitCursor = true;
            // 
            // xtraTabControl1
            // 
            this.xtraTabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraTabControl1.Location = new System.Drawing.Point(0, 92);
            this.xtraTabControl1.Name = "xtraTabControl1";
            this.xtraTabControl1.SelectedTabPage = this.xtraTabPage1;
            this.xtraTabControl1.Size = new System.Drawing.Size(829, 483);
            this.xtraTabControl1.TabIndex = 3;
            this.xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPage1,
            this.xtraTabPage2,
            this.xtraTabPage4});
            this.xtraTabControl1.UseWaitCursor = true;
            // 
            // xtraTabPage2
            // 
            this.xtraTabPage2.Controls.Add(this.printControl1);
            this.xtraTabPage2.Name = "xtraTabPage2";
            this.xtraTabPage2.Size = new System.Drawing.Size(823, 457);
            this.xtraTabPage2.Text = "Protocol Worksheet";
            this.xtraTabPage2.UseWaitCursor = true;
            // 
            // printControl1
            // 
            this.printControl1.BackColor = System.Drawing.Color.Empty;
            this.printControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.printControl1.ForeColor = System.Drawing.Color.Empty;
            this.printControl1.IsMetric = false;
            this.printControl1.Location = new System.Drawing.Point(0, 0);
            this.printControl1.Name = "printControl1";
            this.printControl1.Size = new System.Drawing.Size(823, 457);
            this.printControl1.TabIndex = 0;
            this.printControl1.TooltipFont = new System.Drawing.Font("Tahoma", 8.25F);
            this.printControl1.UseWaitCursor = true;
            // 
            // xtraTabPage4
            // 
            this.xtraTabPage4.Controls.Add(this.memoEditSciptText);
            this.xtraTabPage4.Controls.Add(this.listBoxControlScripts);
            this.xtraTabPage4.Name = "xtraTabPage4";
            this.xtraTabPage4.Size = new System.Drawing.Size(823, 457);
            this.xtraTabPage4.Text = "Script Files";
            this.xtraTabPage4.UseWaitCursor = true;
            // 
            // memoEditSciptText
            // 
            this.memoEditSciptText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.memoEditSciptText.Location = new System.Drawing.Point(0, 140);
            this.memoEditSciptText.Name = "memoEditSciptText";
            this.memoEditSciptText.Size = new System.Drawing.Size(823, 317);
            this.memoEditSciptText.TabIndex = 5;
            this.memoEditSciptText.UseWaitCursor = true;
            // 
            // labelControlInstructions
            // 
            this.labelControlInstructions.AllowHtmlString = true;
            this.labelControlInstructions.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.labelControlInstructions.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControlInstructions.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControlInstructions.Location = new System.Drawing.Point(0, 0);
            this.labelControlInstructions.Name = "labelControlInstructions";
            this.labelControlInstructions.Padding = new System.Windows.Forms.Padding(5);
            this.labelControlInstructions.Size = new System.Drawing.Size(829, 92);
            this.labelControlInstructions.TabIndex = 9;
            this.labelControlInstructions.Text = "labelControlInstructions";
            this.labelControlInstructions.UseWaitCursor = true;
            // 
            // PublishToScriptHubReviewForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(829, 605);
            this.ControlBox = false;
            this.Controls.Add(this.xtraTabControl1);
            this.Controls.Add(this.labelControlGenerateProgress);
            this.Controls.Add(this.progressBarControl1);
            this.Controls.Add(this.flowLayoutPanel3);
            this.Controls.Add(this.labelControlInstructions);
            this.Name = "PublishToScriptHubReviewForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Review Script Hub Publication Data";
            this.UseWaitCursor = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PublishToAppStoreForm_FormClosed);
            this.Shown += new System.EventHandler(this.SubmitForPublishForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.c1ProtocolVersionBindingSource)).EndInit();
            this.flowLayoutPanel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarControl1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.listBoxControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditCustomerData.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.listBoxControlScripts)).EndInit();
            this.xtraTabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).EndInit();
            this.xtraTabControl1.ResumeLayout(false);
            this.xtraTabPage2.ResumeLayout(false);
            this.xtraTabPage4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.memoEditSciptText.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel3;
        private DevExpress.XtraEditors.SimpleButton simpleButton4;
        private DevExpress.XtraEditors.SimpleButton simpleButton5;
        private System.Windows.Forms.BindingSource c1ProtocolVersionBindingSource;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private DevExpress.XtraEditors.ProgressBarControl progressBarControl1;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private DevExpress.XtraEditors.LabelControl labelControlGenerateProgress;
        private DevExpress.XtraTab.XtraTabControl xtraTabControl1;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage1;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraEditors.ListBoxControl listBoxControlScripts;
        private DevExpress.XtraEditors.ListBoxControl listBoxControl1;
        private DevExpress.XtraEditors.MemoEdit memoEditCustomerData;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage2;
        private DevExpress.XtraPrinting.Control.PrintControl printControl1;
        private DevExpress.XtraEditors.SimpleButton simpleButton1;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage4;
        private DevExpress.XtraEditors.MemoEdit memoEditSciptText;
        private DevExpress.XtraEditors.LabelControl labelControlInstructions;
    }
}
