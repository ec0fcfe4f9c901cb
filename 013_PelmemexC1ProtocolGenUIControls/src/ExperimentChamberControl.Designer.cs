namespace Pelmemex.C1.ProtocolGen.UI.Controls
{
	partial class ExperimentChamberControl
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
			this.SuspendLayout();
			// 
			// ExperimentChamberControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.DoubleBuffered = true;
			this.Name = "ExperimentChamberControl";
			this.Size = new System.Drawing.Size(352, 103);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.ExperimentChamberControl_Paint);
			this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ExperimentChamberControl_MouseClick);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ExperimentChamberControl_MouseDown);
			this.MouseLeave += new System.EventHandler(this.ExperimentChamberControl_MouseLeave);
			this.MouseHover += new System.EventHandler(this.ExperimentChamberControl_MouseHover);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ExperimentChamberControl_MouseMove);
			this.ResumeLayout(false);

		}

		#endregion

	}
}
