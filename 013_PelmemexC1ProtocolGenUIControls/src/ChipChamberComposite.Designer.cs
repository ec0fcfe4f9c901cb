namespace Pelmemex.C1.ProtocolGen.UI.Controls
{
	partial class ChipChamberComposite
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
			this.experimentChamberControl1 = new Pelmemex.C1.ProtocolGen.UI.Controls.ExperimentChamberControl();
			this.imageOverlayControl1 = new Pelmemex.C1.ProtocolGen.UI.Controls.ImageOverlayControl();
			this.SuspendLayout();
			// 
			// experimentChamberControl1
			// 
			this.experimentChamberControl1.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.experimentChamberControl1.BackColor = System.Drawing.Color.Transparent;
			this.experimentChamberControl1.Location = new System.Drawing.Point(217, 106);
			this.experimentChamberControl1.Name = "experimentChamberControl1";
			this.experimentChamberControl1.Size = new System.Drawing.Size(162, 141);
			this.experimentChamberControl1.TabIndex = 1;
			// 
			// imageOverlayControl1
			// 
			this.imageOverlayControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.imageOverlayControl1.Location = new System.Drawing.Point(0, 0);
			this.imageOverlayControl1.Name = "imageOverlayControl1";
			this.imageOverlayControl1.Size = new System.Drawing.Size(596, 352);
			this.imageOverlayControl1.TabIndex = 0;
			this.imageOverlayControl1.OverlayClicked += new System.EventHandler<Pelmemex.C1.ProtocolGen.UI.Controls.ImageOverlayControl.ImageOverlayClickedEventArgs>(this.imageOverlayControl1_OverlayClicked);
			this.imageOverlayControl1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.imageOverlayControl1_MouseMove);
			// 
			// ChipChamberComposite
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.experimentChamberControl1);
			this.Controls.Add(this.imageOverlayControl1);
			this.Name = "ChipChamberComposite";
			this.Size = new System.Drawing.Size(596, 352);
			this.SizeChanged += new System.EventHandler(this.ChipChamberComposite_SizeChanged);
			this.ResumeLayout(false);
		}

		#endregion

		private ImageOverlayControl imageOverlayControl1;
		private ExperimentChamberControl experimentChamberControl1;
	}
}
