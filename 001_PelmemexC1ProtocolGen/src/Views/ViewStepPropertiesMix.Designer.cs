namespace Pelmemex.C1.ProtocolGen.Views
{
    partial class ViewStepPropertiesMix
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
            this.memoEditAdvanced = new DevExpress.XtraEditors.MemoEdit();
            this.checkEditMixIncubate = new DevExpress.XtraEditors.CheckEdit();
            this.buttonEditReagent = new DevExpress.XtraEditors.ButtonEdit();
            this.checkEditHarmful = new DevExpress.XtraEditors.CheckEdit();
            this.thermalProtocolViewer1 = new Pelmemex.C1.ProtocolGen.UI.Controls.ThermalProtocolViewer();
            this.buttonEditThermalProtocol = new DevExpress.XtraEditors.ButtonEdit();
            this.spinEditIncubationTemperatureDuration = new DevExpress.XtraEditors.SpinEdit();
            this.spinEditIncubationTemperature = new DevExpress.XtraEditors.SpinEdit();
            this.bindingSource1 = new System.Windows.Forms.BindingSource(this.components);
            this.comboBoxEditIncubationType = new DevExpress.XtraEditors.ComboBoxEdit();
            this.colorEditDisplayColor = new DevExpress.XtraEditors.ColorEdit();
            this.textEditStepName = new DevExpress.XtraEditors.TextEdit();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlGroupProperties = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemCheckEditHarmful = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem13 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlGroupAdvanced = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlGroupIncubation = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem12 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem8 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemMixWhileIncubate = new DevExpress.XtraLayout.LayoutControlItem();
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
            ((System.ComponentModel.ISupportInitialize)(this.memoEditAdvanced.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditMixIncubate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonEditReagent.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditHarmful.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonEditThermalProtocol.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditIncubationTemperatureDuration.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditIncubationTemperature.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEditIncubationType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.colorEditDisplayColor.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditStepName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCheckEditHarmful)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem13)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupAdvanced)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupIncubation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemMixWhileIncubate)).BeginInit();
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
            this.tableLayoutPanel1.Location = new System.Drawing.Point(2, 20);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(830, 645);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // layoutControlStepProperties
            // 
            this.layoutControlStepProperties.Controls.Add(this.memoEditAdvanced);
            this.layoutControlStepProperties.Controls.Add(this.checkEditMixIncubate);
            this.layoutControlStepProperties.Controls.Add(this.buttonEditReagent);
            this.layoutControlStepProperties.Controls.Add(this.checkEditHarmful);
            this.layoutControlStepProperties.Controls.Add(this.thermalProtocolViewer1);
            this.layoutControlStepProperties.Controls.Add(this.buttonEditThermalProtocol);
            this.layoutControlStepProperties.Controls.Add(this.spinEditIncubationTemperatureDuration);
            this.layoutControlStepProperties.Controls.Add(this.spinEditIncubationTemperature);
            this.layoutControlStepProperties.Controls.Add(this.comboBoxEditIncubationType);
            this.layoutControlStepProperties.Controls.Add(this.colorEditDisplayColor);
            this.layoutControlStepProperties.Controls.Add(this.textEditStepName);
            this.layoutControlStepProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControlStepProperties.Location = new System.Drawing.Point(3, 3);
            this.layoutControlStepProperties.LookAndFeel.SkinName = "Whiteprint";
            this.layoutControlStepProperties.Name = "layoutControlStepProperties";
            this.layoutControlStepProperties.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(952, 294, 250, 350);
            this.layoutControlStepProperties.Root = this.layoutControlGroup1;
            this.layoutControlStepProperties.Size = new System.Drawing.Size(367, 639);
            this.layoutControlStepProperties.TabIndex = 1;
            this.layoutControlStepProperties.Text = "layoutControl1";
            // 
            // memoEditAdvanced
            // 
            this.memoEditAdvanced.Location = new System.Drawing.Point(2, 97);
            this.memoEditAdvanced.Name = "memoEditAdvanced";
            this.memoEditAdvanced.Properties.ReadOnly = true;
            this.memoEditAdvanced.Size = new System.Drawing.Size(363, 125);
            this.memoEditAdvanced.StyleController = this.layoutControlStepProperties;
            this.memoEditAdvanced.TabIndex = 13;
            // 
            // checkEditMixIncubate
            // 
            this.checkEditMixIncubate.Location = new System.Drawing.Point(178, 280);
            this.checkEditMixIncubate.Name = "checkEditMixIncubate";
            this.checkEditMixIncubate.Properties.Caption = "";
            this.checkEditMixIncubate.Size = new System.Drawing.Size(175, 19);
            this.checkEditMixIncubate.StyleController = this.layoutControlStepProperties;
            this.checkEditMixIncubate.TabIndex = 12;
            // 
            // buttonEditReagent
            // 
            this.buttonEditReagent.Location = new System.Drawing.Point(166, 26);
            this.buttonEditReagent.Name = "buttonEditReagent";
            this.buttonEditReagent.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.buttonEditReagent.Size = new System.Drawing.Size(199, 20);
            this.buttonEditReagent.StyleController = this.layoutControlStepProperties;
            this.buttonEditReagent.TabIndex = 11;
            this.buttonEditReagent.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.buttonEdit1_ButtonClick);
            this.buttonEditReagent.EditValueChanged += new System.EventHandler(this.buttonEditReagent_EditValueChanged);
            this.buttonEditReagent.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.buttonEditReagent_EditValueChanging);
            // 
            // checkEditHarmful
            // 
            this.checkEditHarmful.Location = new System.Drawing.Point(166, 74);
            this.checkEditHarmful.Name = "checkEditHarmful";
            this.checkEditHarmful.Properties.Caption = "";
            this.checkEditHarmful.Size = new System.Drawing.Size(199, 19);
            this.checkEditHarmful.StyleController = this.layoutControlStepProperties;
            this.checkEditHarmful.TabIndex = 3;
            this.checkEditHarmful.CheckedChanged += new System.EventHandler(this.checkEditHarmful_CheckedChanged);
            // 
            // thermalProtocolViewer1
            // 
            this.thermalProtocolViewer1.Location = new System.Drawing.Point(14, 375);
            this.thermalProtocolViewer1.Name = "thermalProtocolViewer1";
            this.thermalProtocolViewer1.ShowSegmentGroupHeader = false;
            this.thermalProtocolViewer1.Size = new System.Drawing.Size(339, 176);
            this.thermalProtocolViewer1.TabIndex = 8;
            // 
            // buttonEditThermalProtocol
            // 
            this.buttonEditThermalProtocol.Enabled = false;
            this.buttonEditThermalProtocol.Location = new System.Drawing.Point(178, 351);
            this.buttonEditThermalProtocol.Name = "buttonEditThermalProtocol";
            this.buttonEditThermalProtocol.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.buttonEditThermalProtocol.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.buttonEditThermalProtocol.Size = new System.Drawing.Size(175, 20);
            this.buttonEditThermalProtocol.StyleController = this.layoutControlStepProperties;
            this.buttonEditThermalProtocol.TabIndex = 7;
            this.buttonEditThermalProtocol.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.buttonEditThermalProtocol_ButtonClick);
            // 
            // spinEditIncubationTemperatureDuration
            // 
            this.spinEditIncubationTemperatureDuration.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spinEditIncubationTemperatureDuration.Location = new System.Drawing.Point(178, 327);
            this.spinEditIncubationTemperatureDuration.Name = "spinEditIncubationTemperatureDuration";
            this.spinEditIncubationTemperatureDuration.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.spinEditIncubationTemperatureDuration.Size = new System.Drawing.Size(77, 20);
            this.spinEditIncubationTemperatureDuration.StyleController = this.layoutControlStepProperties;
            this.spinEditIncubationTemperatureDuration.TabIndex = 6;
            // 
            // spinEditIncubationTemperature
            // 
            this.spinEditIncubationTemperature.DataBindings.Add(new System.Windows.Forms.Binding("Tag", this.bindingSource1, "IncubationTemperature", true));
            this.spinEditIncubationTemperature.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spinEditIncubationTemperature.Location = new System.Drawing.Point(178, 303);
            this.spinEditIncubationTemperature.Name = "spinEditIncubationTemperature";
            this.spinEditIncubationTemperature.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.spinEditIncubationTemperature.Size = new System.Drawing.Size(77, 20);
            this.spinEditIncubationTemperature.StyleController = this.layoutControlStepProperties;
            this.spinEditIncubationTemperature.TabIndex = 5;
            // 
            // bindingSource1
            // 
            this.bindingSource1.DataSource = typeof(C1ProtocolScriptStep);
            // 
            // comboBoxEditIncubationType
            // 
            this.comboBoxEditIncubationType.Location = new System.Drawing.Point(178, 256);
            this.comboBoxEditIncubationType.Name = "comboBoxEditIncubationType";
            this.comboBoxEditIncubationType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxEditIncubationType.Properties.Items.AddRange(new object[] {
            "Single Step",
            "Thermal Protocol"});
            this.comboBoxEditIncubationType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.comboBoxEditIncubationType.Size = new System.Drawing.Size(175, 20);
            this.comboBoxEditIncubationType.StyleController = this.layoutControlStepProperties;
            this.comboBoxEditIncubationType.TabIndex = 4;
            this.comboBoxEditIncubationType.SelectedIndexChanged += new System.EventHandler(this.comboBoxEditIncubationType_SelectedIndexChanged);
            // 
            // colorEditDisplayColor
            // 
            this.colorEditDisplayColor.EditValue = System.Drawing.Color.Empty;
            this.colorEditDisplayColor.Location = new System.Drawing.Point(166, 50);
            this.colorEditDisplayColor.Name = "colorEditDisplayColor";
            this.colorEditDisplayColor.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.colorEditDisplayColor.Properties.ShowSystemColors = false;
            this.colorEditDisplayColor.Properties.ShowWebColors = false;
            this.colorEditDisplayColor.Size = new System.Drawing.Size(199, 20);
            this.colorEditDisplayColor.StyleController = this.layoutControlStepProperties;
            this.colorEditDisplayColor.TabIndex = 2;
            // 
            // textEditStepName
            // 
            this.textEditStepName.Location = new System.Drawing.Point(166, 2);
            this.textEditStepName.Name = "textEditStepName";
            this.textEditStepName.Properties.MaxLength = 100;
            this.textEditStepName.Size = new System.Drawing.Size(199, 20);
            this.textEditStepName.StyleController = this.layoutControlStepProperties;
            this.textEditStepName.TabIndex = 0;
            this.textEditStepName.Validating += new System.ComponentModel.CancelEventHandler(this.textEditStepName_Validating);
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.CustomizationFormText = "Properties";
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.False;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlGroupProperties,
            this.layoutControlGroupAdvanced,
            this.layoutControlGroupIncubation});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Size = new System.Drawing.Size(367, 639);
            this.layoutControlGroup1.Text = "Properties";
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlGroupProperties
            // 
            this.layoutControlGroupProperties.CustomizationFormText = "General";
            this.layoutControlGroupProperties.GroupBordersVisible = false;
            this.layoutControlGroupProperties.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem2,
            this.layoutControlItem7,
            this.layoutControlItemCheckEditHarmful,
            this.layoutControlItem13,
            this.layoutControlItem3});
            this.layoutControlGroupProperties.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroupProperties.Name = "layoutControlGroupProperties";
            this.layoutControlGroupProperties.Size = new System.Drawing.Size(367, 224);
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
            this.layoutControlItem2.TextSize = new System.Drawing.Size(161, 13);
            // 
            // layoutControlItem7
            // 
            this.layoutControlItem7.Control = this.colorEditDisplayColor;
            this.layoutControlItem7.CustomizationFormText = "Display Color";
            this.layoutControlItem7.Location = new System.Drawing.Point(0, 48);
            this.layoutControlItem7.Name = "layoutControlItem7";
            this.layoutControlItem7.Size = new System.Drawing.Size(367, 24);
            this.layoutControlItem7.Text = "Display Color";
            this.layoutControlItem7.TextSize = new System.Drawing.Size(161, 13);
            // 
            // layoutControlItemCheckEditHarmful
            // 
            this.layoutControlItemCheckEditHarmful.Control = this.checkEditHarmful;
            this.layoutControlItemCheckEditHarmful.CustomizationFormText = "Neutralize";
            this.layoutControlItemCheckEditHarmful.Location = new System.Drawing.Point(0, 72);
            this.layoutControlItemCheckEditHarmful.Name = "layoutControlItemCheckEditHarmful";
            this.layoutControlItemCheckEditHarmful.Size = new System.Drawing.Size(367, 23);
            this.layoutControlItemCheckEditHarmful.Text = "Require Neutralize Reagent Mix";
            this.layoutControlItemCheckEditHarmful.TextSize = new System.Drawing.Size(161, 13);
            // 
            // layoutControlItem13
            // 
            this.layoutControlItem13.Control = this.buttonEditReagent;
            this.layoutControlItem13.CustomizationFormText = "Reagent";
            this.layoutControlItem13.Location = new System.Drawing.Point(0, 24);
            this.layoutControlItem13.Name = "layoutControlItem13";
            this.layoutControlItem13.Size = new System.Drawing.Size(367, 24);
            this.layoutControlItem13.Text = "Reagent Mix";
            this.layoutControlItem13.TextSize = new System.Drawing.Size(161, 13);
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.memoEditAdvanced;
            this.layoutControlItem3.CustomizationFormText = "layoutControlItemAdvanced";
            this.layoutControlItem3.Location = new System.Drawing.Point(0, 95);
            this.layoutControlItem3.MinSize = new System.Drawing.Size(14, 60);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(367, 129);
            this.layoutControlItem3.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem3.Text = "layoutControlItemAdvanced";
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // layoutControlGroupAdvanced
            // 
            this.layoutControlGroupAdvanced.CustomizationFormText = "Advanced Properties";
            this.layoutControlGroupAdvanced.Location = new System.Drawing.Point(0, 565);
            this.layoutControlGroupAdvanced.Name = "layoutControlGroupAdvanced";
            this.layoutControlGroupAdvanced.Size = new System.Drawing.Size(367, 74);
            this.layoutControlGroupAdvanced.Text = "Advanced Properties";
            // 
            // layoutControlGroupIncubation
            // 
            this.layoutControlGroupIncubation.CustomizationFormText = "Incubation";
            this.layoutControlGroupIncubation.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem12,
            this.layoutControlItem8,
            this.layoutControlItem6,
            this.layoutControlItem5,
            this.layoutControlItem1,
            this.layoutControlItemMixWhileIncubate});
            this.layoutControlGroupIncubation.Location = new System.Drawing.Point(0, 224);
            this.layoutControlGroupIncubation.Name = "layoutControlGroupIncubation";
            this.layoutControlGroupIncubation.Size = new System.Drawing.Size(367, 341);
            this.layoutControlGroupIncubation.Text = "Incubation";
            // 
            // layoutControlItem12
            // 
            this.layoutControlItem12.Control = this.thermalProtocolViewer1;
            this.layoutControlItem12.CustomizationFormText = "Protocol Template";
            this.layoutControlItem12.Location = new System.Drawing.Point(0, 119);
            this.layoutControlItem12.MaxSize = new System.Drawing.Size(0, 180);
            this.layoutControlItem12.MinSize = new System.Drawing.Size(1, 180);
            this.layoutControlItem12.Name = "layoutControlItem12";
            this.layoutControlItem12.Size = new System.Drawing.Size(343, 180);
            this.layoutControlItem12.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem12.Text = "Protocol Template";
            this.layoutControlItem12.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem12.TextVisible = false;
            // 
            // layoutControlItem8
            // 
            this.layoutControlItem8.Control = this.buttonEditThermalProtocol;
            this.layoutControlItem8.CustomizationFormText = "Thermal Protocol";
            this.layoutControlItem8.Location = new System.Drawing.Point(0, 95);
            this.layoutControlItem8.Name = "layoutControlItem8";
            this.layoutControlItem8.Size = new System.Drawing.Size(343, 24);
            this.layoutControlItem8.Text = "Thermal Protocol";
            this.layoutControlItem8.TextSize = new System.Drawing.Size(161, 13);
            // 
            // layoutControlItem6
            // 
            this.layoutControlItem6.Control = this.spinEditIncubationTemperatureDuration;
            this.layoutControlItem6.CustomizationFormText = "Duration";
            this.layoutControlItem6.Location = new System.Drawing.Point(0, 71);
            this.layoutControlItem6.Name = "layoutControlItem6";
            this.layoutControlItem6.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 100, 2, 2);
            this.layoutControlItem6.Size = new System.Drawing.Size(343, 24);
            this.layoutControlItem6.Text = "Duration (s)";
            this.layoutControlItem6.TextSize = new System.Drawing.Size(161, 13);
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.spinEditIncubationTemperature;
            this.layoutControlItem5.CustomizationFormText = "Temperature";
            this.layoutControlItem5.FillControlToClientArea = false;
            this.layoutControlItem5.Location = new System.Drawing.Point(0, 47);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 100, 2, 2);
            this.layoutControlItem5.Size = new System.Drawing.Size(343, 24);
            this.layoutControlItem5.Text = "Temperature  (C)";
            this.layoutControlItem5.TextSize = new System.Drawing.Size(161, 13);
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.comboBoxEditIncubationType;
            this.layoutControlItem1.CustomizationFormText = "Type";
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(343, 24);
            this.layoutControlItem1.Text = "Type";
            this.layoutControlItem1.TextSize = new System.Drawing.Size(161, 13);
            // 
            // layoutControlItemMixWhileIncubate
            // 
            this.layoutControlItemMixWhileIncubate.Control = this.checkEditMixIncubate;
            this.layoutControlItemMixWhileIncubate.CustomizationFormText = "Continue mixing during incubation";
            this.layoutControlItemMixWhileIncubate.Location = new System.Drawing.Point(0, 24);
            this.layoutControlItemMixWhileIncubate.Name = "layoutControlItemMixWhileIncubate";
            this.layoutControlItemMixWhileIncubate.Size = new System.Drawing.Size(343, 23);
            this.layoutControlItemMixWhileIncubate.Text = "Continue mixing during incubation";
            this.layoutControlItemMixWhileIncubate.TextSize = new System.Drawing.Size(161, 13);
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
            this.layoutControlEditors.Size = new System.Drawing.Size(451, 639);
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
            this.groupControlExperimentChambers.Name = "groupControlExperimentChambers";
            this.groupControlExperimentChambers.Size = new System.Drawing.Size(447, 175);
            this.groupControlExperimentChambers.TabIndex = 0;
            this.groupControlExperimentChambers.Text = "Experiment Chambers";
            // 
            // experimentChamberAssignmentControl1
            // 
            this.experimentChamberAssignmentControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.experimentChamberAssignmentControl1.Location = new System.Drawing.Point(2, 26);
            this.experimentChamberAssignmentControl1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.experimentChamberAssignmentControl1.Name = "experimentChamberAssignmentControl1";
            this.experimentChamberAssignmentControl1.Size = new System.Drawing.Size(443, 147);
            this.experimentChamberAssignmentControl1.TabIndex = 0;
            // 
            // groupControlReagentInlets
            // 
            this.groupControlReagentInlets.AppearanceCaption.BackColor = System.Drawing.Color.CornflowerBlue;
            this.groupControlReagentInlets.AppearanceCaption.Options.UseBackColor = true;
            this.groupControlReagentInlets.Controls.Add(this.inletAssignmentImageControl1);
            this.groupControlReagentInlets.Location = new System.Drawing.Point(2, 181);
            this.groupControlReagentInlets.LookAndFeel.SkinName = "Seven Classic";
            this.groupControlReagentInlets.Name = "groupControlReagentInlets";
            this.groupControlReagentInlets.Size = new System.Drawing.Size(447, 456);
            this.groupControlReagentInlets.TabIndex = 1;
            this.groupControlReagentInlets.Text = "IFC Inlets";
            // 
            // inletAssignmentImageControl1
            // 
            this.inletAssignmentImageControl1.AssignmentMode = Pelmemex.C1.ProtocolGen.Controls.ControlChipInletAssignment.ReagentAssignmentMode.Step;
            this.inletAssignmentImageControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.inletAssignmentImageControl1.Location = new System.Drawing.Point(2, 26);
            this.inletAssignmentImageControl1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.inletAssignmentImageControl1.Name = "inletAssignmentImageControl1";
            this.inletAssignmentImageControl1.ShowUsedOutlets = false;
            this.inletAssignmentImageControl1.Size = new System.Drawing.Size(443, 428);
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
            this.layoutControlGroup2.Size = new System.Drawing.Size(451, 639);
            this.layoutControlGroup2.TextVisible = false;
            // 
            // layoutControlItem10
            // 
            this.layoutControlItem10.Control = this.groupControlReagentInlets;
            this.layoutControlItem10.CustomizationFormText = "layoutControlItem10";
            this.layoutControlItem10.Location = new System.Drawing.Point(0, 179);
            this.layoutControlItem10.Name = "layoutControlItem10";
            this.layoutControlItem10.Size = new System.Drawing.Size(451, 460);
            this.layoutControlItem10.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem10.TextVisible = false;
            // 
            // layoutControlItem11
            // 
            this.layoutControlItem11.Control = this.groupControlExperimentChambers;
            this.layoutControlItem11.CustomizationFormText = "layoutControlItem11";
            this.layoutControlItem11.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem11.MinSize = new System.Drawing.Size(1, 145);
            this.layoutControlItem11.Name = "layoutControlItem11";
            this.layoutControlItem11.Size = new System.Drawing.Size(451, 179);
            this.layoutControlItem11.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.layoutControlItem11.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem11.TextVisible = false;
            // 
            // dxErrorProvider1
            // 
            this.dxErrorProvider1.ContainerControl = this;
            // 
            // ViewStepPropertiesMix
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupControlStepProperties);
            this.Name = "ViewStepPropertiesMix";
            this.Size = new System.Drawing.Size(834, 667);
            ((System.ComponentModel.ISupportInitialize)(this.groupControlStepProperties)).EndInit();
            this.groupControlStepProperties.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlStepProperties)).EndInit();
            this.layoutControlStepProperties.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.memoEditAdvanced.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditMixIncubate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonEditReagent.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditHarmful.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.buttonEditThermalProtocol.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditIncubationTemperatureDuration.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditIncubationTemperature.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEditIncubationType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.colorEditDisplayColor.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditStepName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCheckEditHarmful)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem13)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupAdvanced)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupIncubation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemMixWhileIncubate)).EndInit();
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
        private DevExpress.XtraEditors.ButtonEdit buttonEditThermalProtocol;
        private DevExpress.XtraEditors.SpinEdit spinEditIncubationTemperatureDuration;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxEditIncubationType;
        private DevExpress.XtraEditors.SpinEdit spinEditIncubationTemperature;
        private Pelmemex.C1.ProtocolGen.Controls.ControlChipInletAssignment inletAssignmentImageControl1;
        private DevExpress.XtraLayout.LayoutControl layoutControlEditors;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem10;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem11;
        private Pelmemex.C1.ProtocolGen.UI.Controls.ThermalProtocolViewer thermalProtocolViewer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private Pelmemex.C1.ProtocolGen.Controls.ControlExperimentChamberAssignment experimentChamberAssignmentControl1;
        private System.Windows.Forms.BindingSource bindingSource1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem12;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupIncubation;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem8;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupProperties;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem7;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupAdvanced;
        private DevExpress.XtraEditors.CheckEdit checkEditHarmful;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemCheckEditHarmful;
        private DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider dxErrorProvider1;
        private DevExpress.XtraEditors.ButtonEdit buttonEditReagent;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem13;
        private DevExpress.XtraEditors.CheckEdit checkEditMixIncubate;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemMixWhileIncubate;
        private DevExpress.XtraEditors.MemoEdit memoEditAdvanced;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
    }
}
