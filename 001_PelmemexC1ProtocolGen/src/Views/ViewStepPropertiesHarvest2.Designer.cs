#pragma warning disable 1591

namespace Pelmemex.C1.ProtocolGen.Views
{
    partial class ViewStepPropertiesHarvest2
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
            this.groupControlStepProperties = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.layoutControlStepProperties = new DevExpress.XtraLayout.LayoutControl();
            this.colorEditDisplayColor = new DevExpress.XtraEditors.ColorEdit();
            this.textEditStepName = new DevExpress.XtraEditors.TextEdit();
            this.bindingSource1 = new System.Windows.Forms.BindingSource(this.components);
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlGroupProperties = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlGroupAdvanced = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlEditors = new DevExpress.XtraLayout.LayoutControl();
            this.groupControlExperimentChambers = new DevExpress.XtraEditors.GroupControl();
            this.experimentChamberAssignmentControl1 = new Pelmemex.C1.ProtocolGen.Controls.ControlExperimentChamberAssignment();
            this.groupControlReagentInlets = new DevExpress.XtraEditors.GroupControl();
            this.inletAssignmentImageControl1 = new Pelmemex.C1.ProtocolGen.Controls.ControlChipInletAssignment();
            this.layoutControlGroup2 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem10 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem11 = new DevExpress.XtraLayout.LayoutControlItem();
            this.dxErrorProvider1 = new DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.groupControlStepProperties)).BeginInit();
            this.groupControlStepProperties.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlStepProperties)).BeginInit();
            this.layoutControlStepProperties.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.colorEditDisplayColor.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditStepName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupAdvanced)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlEditors)).BeginInit();
            this.layoutControlEditors.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControlExperimentChambers)).BeginInit();
            this.groupControlExperimentChambers.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControlReagentInlets)).BeginInit();
            this.groupControlReagentInlets.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dxErrorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // groupControlStepProperties
            // 
            this.groupControlStepProperties.Controls.Add(this.tableLayoutPanel1);
            this.groupControlStepProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupControlStepProperties.Location = new System.Drawing.Point(0, 0);
            this.groupControlStepProperties.LookAndFeel.SkinName = "Whiteprint";
            this.groupControlStepProperties.Name = "groupControlStepProperties";
            this.groupControlStepProperties.Size = new System.Drawing.Size(834, 667);
            this.groupControlStepProperties.TabIndex = 0;
            this.groupControlStepProperties.Text = "Step Properties";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 373F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.layoutControlStepProperties, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.layoutControlEditors, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(2, 22);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(830, 643);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // layoutControlStepProperties
            // 
            this.layoutControlStepProperties.Controls.Add(this.colorEditDisplayColor);
            this.layoutControlStepProperties.Controls.Add(this.textEditStepName);
            this.layoutControlStepProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControlStepProperties.Location = new System.Drawing.Point(3, 3);
            this.layoutControlStepProperties.LookAndFeel.SkinName = "Whiteprint";
            this.layoutControlStepProperties.Name = "layoutControlStepProperties";
            this.layoutControlStepProperties.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(952, 294, 250, 350);
            this.layoutControlStepProperties.Root = this.layoutControlGroup1;
            this.layoutControlStepProperties.Size = new System.Drawing.Size(367, 637);
            this.layoutControlStepProperties.TabIndex = 0;
            this.layoutControlStepProperties.Text = "layoutControl1";
            // 
            // colorEditDisplayColor
            // 
            this.colorEditDisplayColor.EditValue = System.Drawing.Color.Empty;
            this.colorEditDisplayColor.Location = new System.Drawing.Point(67, 26);
            this.colorEditDisplayColor.Name = "colorEditDisplayColor";
            this.colorEditDisplayColor.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.colorEditDisplayColor.Properties.ShowSystemColors = false;
            this.colorEditDisplayColor.Properties.ShowWebColors = false;
            this.colorEditDisplayColor.Size = new System.Drawing.Size(298, 20);
            this.colorEditDisplayColor.StyleController = this.layoutControlStepProperties;
            this.colorEditDisplayColor.TabIndex = 1;
            // 
            // textEditStepName
            // 
            this.textEditStepName.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSource1, "Name", true));
            this.textEditStepName.Location = new System.Drawing.Point(67, 2);
            this.textEditStepName.Name = "textEditStepName";
            this.textEditStepName.Properties.MaxLength = 100;
            this.textEditStepName.Size = new System.Drawing.Size(298, 20);
            this.textEditStepName.StyleController = this.layoutControlStepProperties;
            this.textEditStepName.TabIndex = 0;
            this.textEditStepName.Validating += new System.ComponentModel.CancelEventHandler(this.textEditStepName_Validating);
            // 
            // bindingSource1
            // 
            this.bindingSource1.DataSource = typeof(Pelmemex.C1.ProtocolGen.C1ProtocolScriptStep);
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.CustomizationFormText = "Properties";
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.False;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlGroupProperties,
            this.layoutControlGroupAdvanced});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Size = new System.Drawing.Size(367, 637);
            this.layoutControlGroup1.Text = "Properties";
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlGroupProperties
            // 
            this.layoutControlGroupProperties.CustomizationFormText = "General";
            this.layoutControlGroupProperties.GroupBordersVisible = false;
            this.layoutControlGroupProperties.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem2,
            this.layoutControlItem7});
            this.layoutControlGroupProperties.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroupProperties.Name = "layoutControlGroupProperties";
            this.layoutControlGroupProperties.Size = new System.Drawing.Size(367, 48);
            this.layoutControlGroupProperties.Text = "General";
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.textEditStepName;
            this.layoutControlItem2.CustomizationFormText = "Step Name";
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(367, 24);
            this.layoutControlItem2.Text = "Step Name";
            this.layoutControlItem2.TextSize = new System.Drawing.Size(62, 13);
            // 
            // layoutControlItem7
            // 
            this.layoutControlItem7.Control = this.colorEditDisplayColor;
            this.layoutControlItem7.CustomizationFormText = "Display Color";
            this.layoutControlItem7.Location = new System.Drawing.Point(0, 24);
            this.layoutControlItem7.Name = "layoutControlItem7";
            this.layoutControlItem7.Size = new System.Drawing.Size(367, 24);
            this.layoutControlItem7.Text = "Display Color";
            this.layoutControlItem7.TextSize = new System.Drawing.Size(62, 13);
            // 
            // layoutControlGroupAdvanced
            // 
            this.layoutControlGroupAdvanced.CustomizationFormText = "Advanced Properties";
            this.layoutControlGroupAdvanced.Location = new System.Drawing.Point(0, 48);
            this.layoutControlGroupAdvanced.Name = "layoutControlGroupAdvanced";
            this.layoutControlGroupAdvanced.Size = new System.Drawing.Size(367, 589);
            this.layoutControlGroupAdvanced.Text = "Advanced Properties";
            // 
            // layoutControlEditors
            // 
            this.layoutControlEditors.Controls.Add(this.groupControlExperimentChambers);
            this.layoutControlEditors.Controls.Add(this.groupControlReagentInlets);
            this.layoutControlEditors.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControlEditors.Location = new System.Drawing.Point(376, 3);
            this.layoutControlEditors.Name = "layoutControlEditors";
            this.layoutControlEditors.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(1028, 347, 250, 350);
            this.layoutControlEditors.Root = this.layoutControlGroup2;
            this.layoutControlEditors.Size = new System.Drawing.Size(451, 637);
            this.layoutControlEditors.TabIndex = 5;
            this.layoutControlEditors.Text = "layoutControl1";
            // 
            // groupControlExperimentChambers
            // 
            this.groupControlExperimentChambers.AppearanceCaption.BackColor = System.Drawing.Color.CornflowerBlue;
            this.groupControlExperimentChambers.AppearanceCaption.Options.UseBackColor = true;
            this.groupControlExperimentChambers.Controls.Add(this.experimentChamberAssignmentControl1);
            this.groupControlExperimentChambers.Location = new System.Drawing.Point(2, 2);
            this.groupControlExperimentChambers.LookAndFeel.SkinName = "Seven Classic";
            this.groupControlExperimentChambers.LookAndFeel.UseDefaultLookAndFeel = false;
            this.groupControlExperimentChambers.Name = "groupControlExperimentChambers";
            this.groupControlExperimentChambers.Size = new System.Drawing.Size(447, 143);
            this.groupControlExperimentChambers.TabIndex = 0;
            this.groupControlExperimentChambers.Text = "Experiment Chambers";
            // 
            // experimentChamberAssignmentControl1
            // 
            this.experimentChamberAssignmentControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.experimentChamberAssignmentControl1.Location = new System.Drawing.Point(2, 27);
            this.experimentChamberAssignmentControl1.Name = "experimentChamberAssignmentControl1";
            this.experimentChamberAssignmentControl1.Size = new System.Drawing.Size(443, 114);
            this.experimentChamberAssignmentControl1.TabIndex = 0;
            // 
            // groupControlReagentInlets
            // 
            this.groupControlReagentInlets.AppearanceCaption.BackColor = System.Drawing.Color.CornflowerBlue;
            this.groupControlReagentInlets.AppearanceCaption.Options.UseBackColor = true;
            this.groupControlReagentInlets.Controls.Add(this.inletAssignmentImageControl1);
            this.groupControlReagentInlets.Location = new System.Drawing.Point(2, 149);
            this.groupControlReagentInlets.LookAndFeel.SkinName = "Seven Classic";
            this.groupControlReagentInlets.LookAndFeel.UseDefaultLookAndFeel = false;
            this.groupControlReagentInlets.Name = "groupControlReagentInlets";
            this.groupControlReagentInlets.Size = new System.Drawing.Size(447, 486);
            this.groupControlReagentInlets.TabIndex = 1;
            this.groupControlReagentInlets.Text = "IFC Inlets";
            // 
            // inletAssignmentImageControl1
            // 
            this.inletAssignmentImageControl1.AssignmentMode = Pelmemex.C1.ProtocolGen.Controls.ControlChipInletAssignment.ReagentAssignmentMode.Step;
            this.inletAssignmentImageControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.inletAssignmentImageControl1.Location = new System.Drawing.Point(2, 27);
            this.inletAssignmentImageControl1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.inletAssignmentImageControl1.Name = "inletAssignmentImageControl1";
            this.inletAssignmentImageControl1.ShowUsedOutlets = false;
            this.inletAssignmentImageControl1.Size = new System.Drawing.Size(443, 457);
            this.inletAssignmentImageControl1.TabIndex = 0;
            // 
            // layoutControlGroup2
            // 
            this.layoutControlGroup2.CustomizationFormText = "layoutControlGroup2";
            this.layoutControlGroup2.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.False;
            this.layoutControlGroup2.GroupBordersVisible = false;
            this.layoutControlGroup2.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem10,
            this.layoutControlItem11});
            this.layoutControlGroup2.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup2.Name = "layoutControlGroup2";
            this.layoutControlGroup2.Size = new System.Drawing.Size(451, 637);
            this.layoutControlGroup2.Text = "layoutControlGroup2";
            this.layoutControlGroup2.TextVisible = false;
            // 
            // layoutControlItem10
            // 
            this.layoutControlItem10.Control = this.groupControlReagentInlets;
            this.layoutControlItem10.CustomizationFormText = "layoutControlItem10";
            this.layoutControlItem10.Location = new System.Drawing.Point(0, 147);
            this.layoutControlItem10.Name = "layoutControlItem10";
            this.layoutControlItem10.Size = new System.Drawing.Size(451, 490);
            this.layoutControlItem10.Text = "layoutControlItem10";
            this.layoutControlItem10.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem10.TextToControlDistance = 0;
            this.layoutControlItem10.TextVisible = false;
            // 
            // layoutControlItem11
            // 
            this.layoutControlItem11.Control = this.groupControlExperimentChambers;
            this.layoutControlItem11.CustomizationFormText = "layoutControlItem11";
            this.layoutControlItem11.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem11.MinSize = new System.Drawing.Size(1, 145);
            this.layoutControlItem11.Name = "layoutControlItem11";
            this.layoutControlItem11.Size = new System.Drawing.Size(451, 147);
            this.layoutControlItem11.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem11.Text = "layoutControlItem11";
            this.layoutControlItem11.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem11.TextToControlDistance = 0;
            this.layoutControlItem11.TextVisible = false;
            // 
            // dxErrorProvider1
            // 
            this.dxErrorProvider1.ContainerControl = this;
            // 
            // ViewStepPropertiesHarvest2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupControlStepProperties);
            this.Name = "ViewStepPropertiesHarvest2";
            this.Size = new System.Drawing.Size(834, 667);
            ((System.ComponentModel.ISupportInitialize)(this.groupControlStepProperties)).EndInit();
            this.groupControlStepProperties.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlStepProperties)).EndInit();
            this.layoutControlStepProperties.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.colorEditDisplayColor.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditStepName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupAdvanced)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlEditors)).EndInit();
            this.layoutControlEditors.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupControlExperimentChambers)).EndInit();
            this.groupControlExperimentChambers.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupControlReagentInlets)).EndInit();
            this.groupControlReagentInlets.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dxErrorProvider1)).EndInit();
            this.ResumeLayout(false);

        }

        

        #endregion

        private DevExpress.XtraEditors.GroupControl groupControlStepProperties;
        private DevExpress.XtraLayout.LayoutControl layoutControlStepProperties;
        private DevExpress.XtraEditors.TextEdit textEditStepName;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraEditors.GroupControl groupControlReagentInlets;
        private DevExpress.XtraEditors.GroupControl groupControlExperimentChambers;
        private DevExpress.XtraEditors.ColorEdit colorEditDisplayColor;
        private Pelmemex.C1.ProtocolGen.Controls.ControlChipInletAssignment inletAssignmentImageControl1;
        private DevExpress.XtraLayout.LayoutControl layoutControlEditors;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem10;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem11;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private Pelmemex.C1.ProtocolGen.Controls.ControlExperimentChamberAssignment experimentChamberAssignmentControl1;
        private System.Windows.Forms.BindingSource bindingSource1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupProperties;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem7;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupAdvanced;
        private System.Collections.Generic.List<System.Windows.Forms.Control> advancedLayoutItems = new System.Collections.Generic.List<System.Windows.Forms.Control>();
        private DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider dxErrorProvider1;
    }
}

#pragma warning restore 1591
