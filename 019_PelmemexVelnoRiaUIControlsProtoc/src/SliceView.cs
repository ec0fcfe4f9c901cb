using System;
using System.Drawing;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    /// <summary>
    /// The view of one slice: a ramp from the previous slice's temperature, then a hold line at
    /// the slice temperature for its width, with the temperature above and the duration below.
    /// </summary>
    public class SliceView
    {
        /// <summary>The ramp takes 1 px per 2 degrees of change, at most this many pixels.</summary>
        public static float MaxRampWidth = 20;
        private const float TextBand = 16;

        private readonly SegmentView parent;
        private readonly ProtocolSliceTemplate slice;
        private RectangleF drawRect;
        private RectangleF renderedRect;
        private RectangleF firstTempLine;
        private double previousTemperature;
        private float rampWidth;

        public bool Highlight;
        public bool UseStaticSliceWidth;
        public int StaticSliceWidth;

        public SliceView(SegmentView parent, ProtocolSliceTemplate slice)
        {
            this.parent = parent;
            this.slice = slice;
        }

        public ProtocolSliceTemplate Slice { get { return slice; } }
        public SegmentView ParentSegmentView { get { return parent; } }
        public int Duration { get { return slice.Duration; } }
        public double Temperature { get { return slice.Temperature; } }

        /// <summary>Size from the last layout; X is always 0.</summary>
        public RectangleF DrawRectangle { get { return drawRect; } }

        /// <summary>Where the slice was last painted, in content coordinates.</summary>
        public RectangleF RenderedRect { get { return renderedRect; } }

        /// <summary>A band 8 px high around the hold line, as last painted.</summary>
        public RectangleF FirstTempLine { get { return firstTempLine; } }

        /// <summary>
        /// The width is the ramp from the previous slice plus the hold part: StaticSliceWidth,
        /// or the control's minimum slice size times its zoom factor.
        /// </summary>
        public void CalculateDrawRectangle(float top, float height, SliceView previous)
        {
            previousTemperature = previous != null ? previous.Temperature : Temperature;
            rampWidth = (float)Math.Min(MaxRampWidth, Math.Abs(Temperature - previousTemperature) / 2);
            ProtocolControl owner = parent.Owner;
            float holdWidth = UseStaticSliceWidth ? StaticSliceWidth : owner.SliceSizeMin * owner.ZoomFactor;
            drawRect = new RectangleF(0, top, rampWidth + holdWidth, height);
        }

        private float TemperatureToY(double temperature)
        {
            ProtocolControl owner = parent.Owner;
            float top = drawRect.Top + TextBand;
            float bottom = drawRect.Bottom - TextBand;
            float range = owner.TempMax - owner.TempMin;
            float fraction = range > 0 ? (float)(temperature - owner.TempMin) / range : 0;
            fraction = Math.Max(0, Math.Min(1, fraction));
            return bottom - fraction * (bottom - top);
        }

        public void Draw(Graphics g, float x)
        {
            ProtocolControl owner = parent.Owner;
            renderedRect = new RectangleF(x, drawRect.Y, drawRect.Width, drawRect.Height);
            if (Highlight)
            {
                using (Brush b = new SolidBrush(Color.FromArgb(60, Color.LightSteelBlue)))
                {
                    g.FillRectangle(b, renderedRect);
                }
            }

            float yPrevious = TemperatureToY(previousTemperature);
            float y = TemperatureToY(Temperature);
            float holdStart = x + rampWidth;
            float holdEnd = x + drawRect.Width;
            using (Pen pen = new Pen(Color.Firebrick, 2))
            {
                g.DrawLine(pen, x, yPrevious, holdStart, y);
                g.DrawLine(pen, holdStart, y, holdEnd, y);
            }
            firstTempLine = new RectangleF(holdStart, y - 4, holdEnd - holdStart, 8);

            g.DrawString(Temperature.ToString("0.#") + "°C", SegmentView.ViewFont, Brushes.Black, holdStart + 2, y - TextBand);
            if (owner.AnnotateTimes)
            {
                g.DrawString(FormatDuration(Duration), SegmentView.ViewFont, Brushes.DimGray, holdStart + 2, y + 3);
            }
            if (slice.CaptureImage)
            {
                Image camera = owner.images.Images["camera"];
                if (camera != null)
                {
                    g.DrawImage(camera, holdEnd - camera.Width - 2, y - camera.Height - 2);
                }
            }
            g.DrawLine(Pens.Gainsboro, holdEnd, renderedRect.Top, holdEnd, renderedRect.Bottom);
        }

        private static string FormatDuration(int seconds)
        {
            return string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
        }

        public void ClearHighlight()
        {
            Highlight = false;
        }

        public string GetHighlightTooltip()
        {
            return string.Format("{0}\n{1:0.#} °C\n{2}", slice.Name, Temperature, FormatDuration(Duration));
        }

        /// <summary>
        /// Returns the cursor for a point over this slice: a double click edits when the segment
        /// allows editing.
        /// </summary>
        public Cursor MouseMove(Point pt)
        {
            return parent.AllowEdit ? Cursors.Hand : Cursors.Default;
        }

        /// <summary>
        /// The click reaches the host through ProtocolControl.SliceClicked; the view keeps no
        /// state of its own across clicks.
        /// </summary>
        public virtual void MouseClick(Point pt)
        {
        }

        public override string ToString()
        {
            return slice.Name;
        }
    }
}
