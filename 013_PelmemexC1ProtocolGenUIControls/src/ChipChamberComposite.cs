/*
 * Stacks an ExperimentChamberControl over a full-size ImageOverlayControl and keeps the chamber
 * control fitted between two reference-point overlays, cornerTL and cornerBR. A resize, and the
 * first mouse move over the image, read the overlays' HitRect values. Each then places the chamber
 * control from the top-left of cornerTL to the top-left of cornerBR. Both handlers find the
 * corners by name, so those names must match the ones set in the constructor. Clicking an overlay
 * shows its name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Pelmemex.C1.ProtocolGen.UI.Controls
{
	public partial class ChipChamberComposite : UserControl
	{
		/// <summary>
		/// Gives a host the inner chamber control so it can enable, color and listen to chambers;
		/// it is hidden from the designer so it is never serialized.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ExperimentChamberControl expChamberControl
		{
			get { return experimentChamberControl1; }
		}


		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ImageOverlayControl imageOverlayControl
		{
			get { return imageOverlayControl1; }
		}

		public ChipChamberComposite()
		{
			this.InitializeComponent();
			ImageOverlay ov = new ImageOverlay();
			ov.Name = "cornerTL";
			ov.OverlayType = ImageOverlay.ImageOverlayType.ReferencePoint;
			ov.Origin = new Point(278, 150);
			ov.Size = new Size(10, 10);
			imageOverlayControl1.Overlays.Add(ov);

			imageOverlayControl.ShowLabels = true;

			ov = new ImageOverlay();
			ov.Name = "cornerBR";
			ov.OverlayType = ImageOverlay.ImageOverlayType.ReferencePoint;
			ov.Origin = new Point(475, 345);
			ov.Size = new Size(10, 10);
			imageOverlayControl1.Overlays.Add(ov);

			experimentChamberControl1.DrawChamberText = false;
			experimentChamberControl1.DrawChamberLabels = false;
			experimentChamberControl1.AllowSelection = true;
		}


		private void ChipChamberComposite_SizeChanged(object sender, System.EventArgs e)
		{
			ImageOverlay topLeft = imageOverlayControl1.Overlays.FirstOrDefault(x=>x.Name == "cornerTL");
			ImageOverlay bottomRight = imageOverlayControl1.Overlays.FirstOrDefault(x=>x.Name == "cornerBR");
			// Auto-scaling at any DPI but 96 (and under Mono) resizes the control inside
			// InitializeComponent, before the constructor has added the two corners.
			if (topLeft == null || bottomRight == null)
			{
				return;
			}
			experimentChamberControl1.Location = new Point(topLeft.HitRect.Left, topLeft.HitRect.Top);
			// If the reported corners were (278,150) and (475,345), the chamber control would span
			// 197 by 195.
			experimentChamberControl1.Size = new Size(bottomRight.HitRect.Left - topLeft.HitRect.Left, bottomRight.HitRect.Top - topLeft.HitRect.Top );
		}

		private void imageOverlayControl1_OverlayClicked(object sender, ImageOverlayControl.ImageOverlayClickedEventArgs e)
		{
			if (e.Overlay != null)
			{
				MessageBox.Show(e.Overlay.Name);
			}
		}

		/// <summary>
		/// Set after the first mouse move, so the fit below and its repaint happen once; later
		/// moves return at once.
		/// </summary>
		private bool runOnce = false;
		private void imageOverlayControl1_MouseMove(object sender, MouseEventArgs e)
		{
			if ( runOnce )
			{
				return;
			}
			ImageOverlay topLeft = imageOverlayControl1.Overlays.FirstOrDefault(x=>x.Name == "cornerTL");
			ImageOverlay bottomRight = imageOverlayControl1.Overlays.FirstOrDefault(x=>x.Name == "cornerBR");
			experimentChamberControl1.Location = new Point(topLeft.HitRect.Left, topLeft.HitRect.Top);
			experimentChamberControl1.Size = new Size(bottomRight.HitRect.Left - topLeft.HitRect.Left, bottomRight.HitRect.Top - topLeft.HitRect.Top );
			experimentChamberControl1.Invalidate();
			runOnce = true;
		}
	}
}
