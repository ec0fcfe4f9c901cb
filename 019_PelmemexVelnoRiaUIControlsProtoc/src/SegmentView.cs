using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    /// <summary>
    /// The view of one protocol segment in a ProtocolControl: a header with the segment name and
    /// repeat count above the views of its slices, laid out left to right.
    /// </summary>
    public class SegmentView
    {
        public static float HeaderHeight = 18;
        internal static readonly Font ViewFont = new Font("Tahoma", 8.0F, FontStyle.Regular);

        private readonly ProtocolControl owner;
        private ProtocolSegmentTemplate segment;
        private RectangleF drawRect;
        private RectangleF renderedRect;

        /// <summary>Slice views, one per slice of the segment, in slice order.</summary>
        public ArrayList arSlices = new ArrayList();

        public bool AllowEdit;
        public bool Highlight;
        public bool UseStaticSliceWidth;
        public int StaticSliceWidth;

        public SegmentView(ProtocolControl owner)
        {
            this.owner = owner;
        }

        public ProtocolControl Owner { get { return owner; } }
        public ProtocolSegmentTemplate Segment { get { return segment; } }

        /// <summary>Size from the last layout; X is always 0.</summary>
        public RectangleF DrawRectangle { get { return drawRect; } }

        /// <summary>Where the segment was last painted, in content coordinates.</summary>
        public RectangleF RenderedRect { get { return renderedRect; } }

        /// <summary>
        /// A segment without slices has nothing to draw and is left out (returns false).
        /// </summary>
        public bool LoadSegment(ProtocolSegmentTemplate segmentTemplate)
        {
            segment = segmentTemplate;
            arSlices.Clear();
            foreach (ProtocolSliceTemplate slice in segmentTemplate.Slices)
            {
                arSlices.Add(new SliceView(this, slice));
            }
            return arSlices.Count > 0;
        }

        /// <summary>
        /// Lays the slices out below the header in the area that starts at top and is height
        /// tall. startSlice is the slice laid out just before this segment and, on return, the
        /// last slice of this one.
        /// </summary>
        public void CalculateDrawRectangle(float top, float height, ref SliceView startSlice)
        {
            float width = 0;
            foreach (SliceView slice in arSlices)
            {
                slice.UseStaticSliceWidth = UseStaticSliceWidth;
                slice.StaticSliceWidth = StaticSliceWidth;
                slice.CalculateDrawRectangle(top + HeaderHeight, height - HeaderHeight, startSlice);
                width += slice.DrawRectangle.Width;
                startSlice = slice;
            }
            drawRect = new RectangleF(0, top, width, height);
        }

        public void Draw(Graphics g, float x, ref SliceView startSlice)
        {
            renderedRect = new RectangleF(x, drawRect.Y, drawRect.Width, drawRect.Height);
            RectangleF header = new RectangleF(x, drawRect.Y, drawRect.Width, HeaderHeight);

            using (Brush b = new SolidBrush(Highlight ? Color.LightSteelBlue : Color.Gainsboro))
            {
                g.FillRectangle(b, header);
            }

            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            format.Trimming = StringTrimming.EllipsisCharacter;
            format.FormatFlags = StringFormatFlags.NoWrap;
            string title = segment.Repeat > 1 ? segment.Name + " x" + segment.Repeat : segment.Name;
            g.DrawString(title, ViewFont, Brushes.Black, header, format);

            float sliceX = x;
            foreach (SliceView slice in arSlices)
            {
                slice.Draw(g, sliceX);
                sliceX += slice.DrawRectangle.Width;
                startSlice = slice;
            }

            g.DrawRectangle(Pens.Gray, renderedRect.X, renderedRect.Y, renderedRect.Width, renderedRect.Height);
        }

        public void ClearHighlight()
        {
            Highlight = false;
        }

        public string GetHighlightTooltip()
        {
            return string.Format("{0}\nRepeat: {1}", segment.Name, segment.Repeat);
        }

        /// <summary>
        /// Returns the cursor for a point over this segment: a double click edits when AllowEdit.
        /// </summary>
        public Cursor MouseMove(Point pt)
        {
            return AllowEdit ? Cursors.Hand : Cursors.Default;
        }

        /// <summary>
        /// The view keeps no state of its own across clicks (the control rebuilds its views after
        /// each click); the click reaches the host through ProtocolControl.SegmentClicked.
        /// </summary>
        public virtual void MouseClick(Point pt)
        {
        }

        public override string ToString()
        {
            return segment == null ? string.Empty : segment.Name;
        }
    }
}
