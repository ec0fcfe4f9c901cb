/*
 * Draws a chip bitmap scaled to fit and centred in the control, paints each overlay over it, and
 * can place text labels in the margins beside it. Paint uses the current Overlays list, image and
 * ShowLabels flag, and it stores the inverse of its drawing transform in a field. Mouse moves mark
 * the first selectable overlay under the pointer as hot and repaint only the affected areas. A
 * click on a selectable overlay raises OverlayClicked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Pelmemex.C1.ProtocolGen.UI.Controls {
  public class ImageOverlayControl : UserControl {

    /// <summary>
    /// Overlays are drawn in list order, so later ones paint over earlier ones, while hit tests
    /// take the earliest match.
    /// </summary>
    public List<ImageOverlay> Overlays = new List<ImageOverlay>();
    Bitmap img = Properties.Resources.chipCapture;
    /// <summary>
    /// Kept between mouse moves so that a change of hot overlay can be detected.
    /// </summary>
    ImageOverlay hotImageOverlay;
    /// <summary>
    /// Rebuilt on every paint as the inverse of the image-to-client transform.
    /// </summary>
    Matrix transform;

    public class ImageOverlayClickedEventArgs : EventArgs {
      public readonly ImageOverlay Overlay;
      public ImageOverlayClickedEventArgs(ImageOverlay overlay) {
        this.Overlay = overlay;
      }
    }

    public ImageOverlayControl() {
      this.InitializeComponent();
      // Paint is done only in the Paint handler and is double-buffered, which avoids flicker when
      // small regions are redrawn.
      this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
    }

    public Bitmap ChipImage {
      get {
        return this.img;
      }
      // Setting the image does not invalidate the control, so the new image appears on the next
      // repaint.
      set {
        this.img = value;
      }
    }

    public bool ShowLabels { get; set; }

    public event EventHandler<ImageOverlayControl.ImageOverlayClickedEventArgs> OverlayClicked;

    void OnOverlayClicked(ImageOverlay overlay) {
      if(this.OverlayClicked != null) {
        this.OverlayClicked(this, new ImageOverlayClickedEventArgs(overlay));
      }
    }

    private void ImageOverlayControl_Paint(object sender, PaintEventArgs e) {

      e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
      // calculate the size of the control that each value in each overlay defines
      // scale the image to accomodate the overlays

      int labelMargin = this.ShowLabels ? 150 : 0;
      int imageWidth = this.img.Width;
      float imageAspectRatio = (float)this.img.Height / (float)this.img.Width;
      // size of the chip region, accounts for the space that the labels require and maintains aspect ratio
      int chipRegionWidth = this.ClientRectangle.Width - labelMargin;
      // With a 650x300 client, labels on and a 400x200 image, the width is 500 and the height is
      // 250, which fits.
      int chipRegionHeight = (int)Math.Floor((chipRegionWidth) * imageAspectRatio);

      // If the region is too tall, fit by height instead: in a 650x200 client the height becomes
      // 200 and the width 400.
      if(chipRegionHeight > this.ClientRectangle.Height) {
        chipRegionHeight = this.ClientRectangle.Height;
        chipRegionWidth = (int)Math.Floor((this.ClientRectangle.Height) / imageAspectRatio);
      }
      // translate our range so the chip image is centered in the control
      e.Graphics.TranslateTransform((this.ClientRectangle.Width - chipRegionWidth) / 2, (this.ClientRectangle.Height - chipRegionHeight) / 2);
      // scale our range so that the units of the overlay match the size of the ControlRectangle
      float widthScale = (float)chipRegionWidth / (float)this.img.Width;
      float heightScale = (float)chipRegionHeight / (float)this.img.Height;
      e.Graphics.ScaleTransform(widthScale, heightScale);

      // Matching the bitmap DPI to the device means DrawImageUnscaled draws one image pixel per
      // unit, so only the scale transform sets the size.
      this.img.SetResolution(e.Graphics.DpiX, e.Graphics.DpiY);
      e.Graphics.DrawImageUnscaled(this.img, new Point(0, 0));

      this.transform = e.Graphics.Transform;
      this.transform.Invert();

      // This is the side gap in image units: (650-500)/2 is 75 in integer maths, and 75/1.25 gives
      // 60.
      float labelMarginWidthScaled = (this.ClientRectangle.Width - chipRegionWidth) / 2 / widthScale;
      foreach(ImageOverlay io in this.Overlays) {
        e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
        io.Draw(e.Graphics);
        if (this.ShowLabels && io.LabelVisible) {
          if(!io.LabelPoint.IsEmpty) {
            float labelX = this.ClientRectangle.Left - labelMarginWidthScaled;
            RectangleF labelRect = new RectangleF(labelX, io.LabelPoint.Y, labelMarginWidthScaled, io.Size.Height);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Far;
            sf.LineAlignment = StringAlignment.Center;
            sf.FormatFlags = StringFormatFlags.NoWrap;
            sf.Trimming = StringTrimming.EllipsisCharacter;

            // Overlays right of the image centre put their label in the right gap, left-aligned
            // and starting at the image's right edge.
            if(io.Origin.X > (this.img.Width / 2)) {
              labelRect = new RectangleF(this.img.Width, io.LabelPoint.Y, labelMarginWidthScaled, io.Size.Height);
              sf.Alignment = StringAlignment.Near;
            }
            // The size is clamped to between 10 and 15 and is measured in image units because of
            // the scale transform.
            float fontSize = Math.Max(Math.Min(15, io.Size.Height), 10);
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            using(Font fnt = new Font("arial narrow", fontSize, FontStyle.Regular, GraphicsUnit.Pixel)) {
              e.Graphics.DrawString(io.Label, fnt, Brushes.Black, labelRect, sf);
            }
          }
        }
      }
    }

    private void ImageOverlayControl_MouseMove(object sender, MouseEventArgs e) {
      ImageOverlay lastHotImageOverlay = this.hotImageOverlay;
      this.hotImageOverlay = this.Overlays.FirstOrDefault(a => a.HitRect.Contains(new Point(e.X, e.Y)) && a.AllowSelect);
      // Flags and repaints change only when the hot overlay changes, and both the old and the new
      // areas are redrawn.
      if(lastHotImageOverlay != this.hotImageOverlay) {
        if(this.hotImageOverlay != null) {
          this.hotImageOverlay.Hot = true;
          this.InvalidateOverlay(this.hotImageOverlay);
        }
        if(lastHotImageOverlay != null) {
          lastHotImageOverlay.Hot = false;
          this.InvalidateOverlay(lastHotImageOverlay);
        }
      }
    }

    void InvalidateOverlay(ImageOverlay io) {
      if(io == null) {
        return;
      }
      Rectangle r = io.HitRect;
      // Each side grows by a fifth of the size, so 50x20 becomes 70x28.
      r.Inflate(r.Width / 5, r.Height / 5);
      this.Invalidate(r);
    }

    private void ImageOverlayControl_SizeChanged(object sender, EventArgs e) {
      // The scale and offset depend on the client size, so the whole control is repainted.
      this.Invalidate();
    }

    private void ImageOverlayControl_MouseClick(object sender, MouseEventArgs e) {
      // Only the first overlay containing the point is checked; if it is not selectable, no event
      // is raised even when a later overlay matches.
      ImageOverlay hit = this.Overlays.FirstOrDefault(a => a.HitRect.Contains(new Point(e.X, e.Y)));
      if(hit != null && hit.AllowSelect) {
        this.OnOverlayClicked(hit);
      }
    }

    #region Designer generated code

    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if(disposing && (this.components != null)) {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.SuspendLayout();
      // 
      // ImageOverlayControl
      // 
      this.AutoScaleMode = AutoScaleMode.None;
      this.Margin = new Padding(4, 4, 4, 4);
      this.Name = "ImageOverlayControl";
      this.Size = new System.Drawing.Size(317, 204);
      this.SizeChanged += new EventHandler(this.ImageOverlayControl_SizeChanged);
      this.Paint += new PaintEventHandler(this.ImageOverlayControl_Paint);
      this.MouseClick += new MouseEventHandler(this.ImageOverlayControl_MouseClick);
      this.MouseMove += new MouseEventHandler(this.ImageOverlayControl_MouseMove);
      this.ResumeLayout(false);

    }

    #endregion
  }
}
