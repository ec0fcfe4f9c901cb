namespace Pelmemex.C1.ProtocolGen.UI.Controls
{
    partial class ProtocolFlowChartControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.Utils.ImageCollection imageCollectionStepStates;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProtocolFlowChartControl));
            this.imageCollectionStepStates = new DevExpress.Utils.ImageCollection(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.imageCollectionStepStates)).BeginInit();
            this.SuspendLayout();
            // 
            // imageCollectionStepStates
            // 
            this.imageCollectionStepStates.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollectionStepStates.ImageStream")));
            this.imageCollectionStepStates.Images.SetKeyName(0, "check-mark-3-16 (1).png");
            this.imageCollectionStepStates.Images.SetKeyName(1, "error-16.png");
            this.imageCollectionStepStates.Images.SetKeyName(2, "check-mark-3-16.png");
            this.imageCollectionStepStates.Images.SetKeyName(3, "error-4-16.png");
            // 
            // ProtocolFlowChartControl
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "ProtocolFlowChartControl";
            this.Size = new System.Drawing.Size(282, 95);
            this.SizeChanged += new System.EventHandler(this.ProtocolFlowChartControl_SizeChanged);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ProtocolFlowChartControl_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.ProtocolFlowChartControl_DragEnter);
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.ProtocolFlowChartControl_DragOver);
            this.DragLeave += new System.EventHandler(this.ProtocolFlowChartControl_DragLeave);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.FlowChart_Paint);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ProtocolFlowChartControl_MouseClick);
            this.MouseLeave += new System.EventHandler(this.ProtocolFlowChartControl_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ProtocolFlowChartControl_MouseMove);
            ((System.ComponentModel.ISupportInitialize)(this.imageCollectionStepStates)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
