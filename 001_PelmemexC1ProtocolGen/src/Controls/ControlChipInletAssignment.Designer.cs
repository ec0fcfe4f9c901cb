namespace Pelmemex.C1.ProtocolGen.Controls
{
    partial class ControlChipInletAssignment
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlChipInletAssignment));
            this.barButtonItemSetReagent = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemAddReagent = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemClear = new DevExpress.XtraBars.BarButtonItem();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barSubItem1 = new DevExpress.XtraBars.BarSubItem();
            this.barSubItem2 = new DevExpress.XtraBars.BarSubItem();
            this.barStaticItem1 = new DevExpress.XtraBars.BarStaticItem();
            this.barStaticItemInletReused = new DevExpress.XtraBars.BarStaticItem();
            this.barStaticItem2 = new DevExpress.XtraBars.BarStaticItem();
            this.barButtonItemAssignInlet = new DevExpress.XtraBars.BarButtonItem();
            this.styleController1 = new DevExpress.XtraEditors.StyleController(this.components);
            this.imageOverlayControl1 = new Pelmemex.C1.ProtocolGen.UI.Controls.ImageOverlayControl();
            this.popupMenuMulti = new DevExpress.XtraBars.PopupMenu(this.components);
            this.labelControlSelectedInletVolume = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.styleController1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuMulti)).BeginInit();
            this.SuspendLayout();
            // 
            // barButtonItemSetReagent
            // 
            this.barButtonItemSetReagent.Caption = "Set reagent inlet";
            this.barButtonItemSetReagent.Id = 12;
            this.barButtonItemSetReagent.Name = "barButtonItemSetReagent";
            this.barButtonItemSetReagent.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem2_ItemClick);
            // 
            // barButtonItemAddReagent
            // 
            this.barButtonItemAddReagent.Caption = "Add reagent inlet";
            this.barButtonItemAddReagent.Id = 13;
            this.barButtonItemAddReagent.Name = "barButtonItemAddReagent";
            this.barButtonItemAddReagent.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem3_ItemClick);
            // 
            // barButtonItemClear
            // 
            this.barButtonItemClear.Caption = "Clear inlet assignment";
            this.barButtonItemClear.Id = 14;
            this.barButtonItemClear.Name = "barButtonItemClear";
            this.barButtonItemClear.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem4_ItemClick);
            // 
            // barManager1
            // 
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barButtonItemSetReagent,
            this.barButtonItemAddReagent,
            this.barButtonItemClear,
            this.barSubItem1,
            this.barSubItem2,
            this.barStaticItem1,
            this.barStaticItemInletReused,
            this.barStaticItem2,
            this.barButtonItemAssignInlet});
            this.barManager1.MaxItemId = 27;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.barDockControlTop.Size = new System.Drawing.Size(771, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 486);
            this.barDockControlBottom.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.barDockControlBottom.Size = new System.Drawing.Size(771, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 486);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(771, 0);
            this.barDockControlRight.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 486);
            // 
            // barSubItem1
            // 
            this.barSubItem1.Caption = "Assign inlet to reagent";
            this.barSubItem1.Id = 21;
            this.barSubItem1.Name = "barSubItem1";
            // 
            // barSubItem2
            // 
            this.barSubItem2.Caption = "Add reagent inlet";
            this.barSubItem2.Id = 22;
            this.barSubItem2.Name = "barSubItem2";
            this.barSubItem2.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            // 
            // barStaticItem1
            // 
            this.barStaticItem1.Caption = "barStaticItem1";
            this.barStaticItem1.Id = 23;
            this.barStaticItem1.Name = "barStaticItem1";
            this.barStaticItem1.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // barStaticItemInletReused
            // 
            this.barStaticItemInletReused.Appearance.BackColor = System.Drawing.Color.White;
            this.barStaticItemInletReused.Appearance.ForeColor = System.Drawing.Color.FromArgb(53, 90, 136);
            this.barStaticItemInletReused.Appearance.Options.UseBackColor = true;
            this.barStaticItemInletReused.Appearance.Options.UseForeColor = true;
            this.barStaticItemInletReused.Caption = "Inlet is used in another script";
            this.barStaticItemInletReused.Glyph = Properties.Resources.info_16;
            this.barStaticItemInletReused.Id = 24;
            this.barStaticItemInletReused.Name = "barStaticItemInletReused";
            this.barStaticItemInletReused.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // barStaticItem2
            // 
            this.barStaticItem2.Caption = "barStaticItem2";
            this.barStaticItem2.Id = 25;
            this.barStaticItem2.Name = "barStaticItem2";
            this.barStaticItem2.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // barButtonItemAssignInlet
            // 
            this.barButtonItemAssignInlet.Caption = "Assign";
            this.barButtonItemAssignInlet.Glyph = Properties.Resources.check_mark_3_16blue;
            this.barButtonItemAssignInlet.Id = 26;
            this.barButtonItemAssignInlet.Name = "barButtonItemAssignInlet";
            this.barButtonItemAssignInlet.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemAssignInlet_ItemClick);
            // 
            // imageOverlayControl1
            // 
            this.imageOverlayControl1.ChipImage = ((System.Drawing.Bitmap)(resources.GetObject("imageOverlayControl1.ChipImage")));
            this.imageOverlayControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imageOverlayControl1.Location = new System.Drawing.Point(0, 18);
            this.imageOverlayControl1.Margin = new System.Windows.Forms.Padding(5);
            this.imageOverlayControl1.Name = "imageOverlayControl1";
            this.imageOverlayControl1.ShowLabels = true;
            this.imageOverlayControl1.Size = new System.Drawing.Size(771, 468);
            this.imageOverlayControl1.TabIndex = 4;
            this.imageOverlayControl1.OverlayClicked += new System.EventHandler<Pelmemex.C1.ProtocolGen.UI.Controls.ImageOverlayControl.ImageOverlayClickedEventArgs>(this.imageOverlayControl1_OverlayClicked);
            // 
            // popupMenuMulti
            // 
            this.popupMenuMulti.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItemInletReused),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemAssignInlet, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemClear)});
            this.popupMenuMulti.Manager = this.barManager1;
            this.popupMenuMulti.Name = "popupMenuMulti";
            // 
            // labelControlSelectedInletVolume
            // 
            this.labelControlSelectedInletVolume.Appearance.ForeColor = System.Drawing.Color.DimGray;
            this.labelControlSelectedInletVolume.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControlSelectedInletVolume.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControlSelectedInletVolume.Location = new System.Drawing.Point(0, 0);
            this.labelControlSelectedInletVolume.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.labelControlSelectedInletVolume.Name = "labelControlSelectedInletVolume";
            this.labelControlSelectedInletVolume.Padding = new System.Windows.Forms.Padding(6, 0, 0, 0);
            this.labelControlSelectedInletVolume.Size = new System.Drawing.Size(771, 18);
            this.labelControlSelectedInletVolume.TabIndex = 9;
            this.labelControlSelectedInletVolume.Text = "111111";
            // 
            // ControlChipInletAssignment
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.imageOverlayControl1);
            this.Controls.Add(this.labelControlSelectedInletVolume);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "ControlChipInletAssignment";
            this.Size = new System.Drawing.Size(771, 486);
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.styleController1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuMulti)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraEditors.StyleController styleController1;
        private Pelmemex.C1.ProtocolGen.UI.Controls.ImageOverlayControl imageOverlayControl1;
        private DevExpress.XtraBars.BarButtonItem barButtonItemSetReagent;
        private DevExpress.XtraBars.BarButtonItem barButtonItemAddReagent;
        private DevExpress.XtraBars.BarButtonItem barButtonItemClear;
        private DevExpress.XtraBars.PopupMenu popupMenuMulti;
        private DevExpress.XtraBars.BarSubItem barSubItem1;
        private DevExpress.XtraBars.BarSubItem barSubItem2;
        private DevExpress.XtraEditors.LabelControl labelControlSelectedInletVolume;
        private DevExpress.XtraBars.BarStaticItem barStaticItem1;
        private DevExpress.XtraBars.BarStaticItem barStaticItemInletReused;
        private DevExpress.XtraBars.BarStaticItem barStaticItem2;
        private DevExpress.XtraBars.BarButtonItem barButtonItemAssignInlet;
    }
}
