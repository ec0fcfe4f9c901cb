/*
 * Draws a protocol template as a horizontal strip of segment views, each holding slice views, and
 * lets the user hover over them, click them, or double-click them to edit. LoadProtocol stores the
 * template and calls RefreshProtocol, which rebuilds the segment views, picks a zoom factor from
 * the fit mode and runs CalculateDrawRectangle to lay out widths and the scroll size before
 * repainting. Paint draws the segments left to right and can add group header bars above them.
 * Each mouse handler first shifts the pointer by the scroll offset, then hit-tests the rendered
 * rectangles. The segment list arSegments is shared by every handler and is rebuilt on each
 * refresh, and any size change re-runs the whole refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Pelmemex.Util;
using System.Resources;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;


namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    [System.ComponentModel.DesignerCategory("UserControl")]
    public class ProtocolControl : UserControl
    {
        /// <summary>
        /// A named span of segments drawn as one header bar. StartX and EndX collect its horizontal
        /// extent during each paint. The MaxValue/MinValue start values mean "empty", so StartX
        /// &gt; EndX marks a group that no segment matched.
        /// </summary>
        public class SegmentGroup
        {
            public string Name;
            public Color DisplayColor;
            public float StartX = float.MaxValue;
            public float EndX = float.MinValue;

            /// <summary>
            /// Paint calls this on every group before drawing, so extents from an earlier layout
            /// never carry over.
            /// </summary>
            public void Clear()
            {
                StartX = float.MaxValue;
                EndX = float.MinValue;
            }
        }

        /// <summary>
        /// Band kept free at the top for group headers. Layout and paint use it only while
        /// ShowSegmentGroupHeader is true.
        /// </summary>
        public static float SegmentGroupLabelHeight = 22;
        /// <summary>
        /// Set by RefreshProtocol from ZoomLevel. In this file it only scales the horizontal scroll
        /// size.
        /// </summary>
        protected float fZoomFactor = 1.0f;
        protected float fTempMax = 100;
        protected bool bAnnotateTimes = true;

        /// <summary>
        /// Created on the first mouse move, not in the constructor.
        /// </summary>
        private SingleTooltipForm tooltip;

        public float ZoomFactor { get { return fZoomFactor; } }

        /// <summary>
        /// Filled by the caller. Paint matches each entry by Name against a segment's
        /// SegmentGroupName.
        /// </summary>
        public List<SegmentGroup> SegmentGroups = new List<SegmentGroup>();

        private static Pen penBorder = new Pen(Color.Black, 1);

        #region Public Properties
        public bool ShowHitInfo { get { return bShowHitInfo; } set { bShowHitInfo = value; } }
        public float TempMin { get { return fTempMin; } set { fTempMin = value; } }
        public float TempMax { get { return fTempMax; } set { fTempMax = value; } }
        public bool ShowSegmentGroupHeader { get; set; }

        public bool AllowEdit { get { return bAllowEdit; } set { bAllowEdit = value; } }
        public bool AnnotateTimes { get { return bAnnotateTimes; } set { bAnnotateTimes = value; } }

        /// <summary>
        /// Exposes the designer image list loaded in InitializeComponent.
        /// </summary>
        public ImageList images { get { return this.imageList1; } }

        public RectangleF DrawRectangle { get { return drawRect; } set { drawRect = value; } }

        public RectangleF TemperatureRegion { get { return this.rectTemperatureRegion; } }

        public ProtocolModelTemplate ProtocolModel { get { return template; } }
        /// <summary>
        /// Setting the zoom mode triggers a full refresh, which rebuilds all views.
        /// </summary>
        public FitTypeEnum Zoom { get { return ZoomLevel; } set { ZoomLevel = value; RefreshProtocol(); } }

        /// <summary>
        /// Lowest slice width allowed in ZoomToFit and StaticSlice modes. Narrower computed widths
        /// are raised to it.
        /// </summary>
        public int SliceSizeMin
        {
            get
            {
                return this.slicesizeMin;
            }
            set
            {
                this.slicesizeMin = value;

                RefreshProtocol();
            }
        }

        /// <summary>
        /// Slice width used in StaticSlice mode. It is still raised to SliceSizeMin if smaller.
        /// </summary>
        public int StaticSliceSize
        {
            get
            {
                return this.staticslicesize;
            }
            set
            {
                this.staticslicesize = value;

                RefreshProtocol();
            }
        }

        /// <summary>
        /// Width shared among the slices of each segment in StaticSegment mode. Integer division is
        /// used, so 200 over 3 slices gives 66 each.
        /// </summary>
        public int StaticSegmentSize
        {
            get
            {
                return this.staticsegmentsize;
            }
            set
            {
                this.staticsegmentsize = value;

                RefreshProtocol();
            }
        }
        #endregion
        #region Public Members
        /// <summary>
        /// Only builds the designer parts. Nothing is drawn until LoadProtocol supplies a template.
        /// </summary>
        public ProtocolControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called by the tooltip form to fill in the tip text. It clears the old text first, so a
        /// point over empty space leaves no tip. A slice hit takes priority over the segment that
        /// contains it.
        /// </summary>
        void tooltip_UpdateTooltip(object sender, SingleTooltipForm.TooltipUpdateEventArgs e)
        {
            tooltip.ClearTooltip();

            // AutoScrollPosition is negative when scrolled, so subtracting it adds the scroll
            // distance. For example, X = -120 with the pointer at 30 gives content X 150.
            Size size = new Size(this.AutoScrollPosition);

            Point pt = e.mouseLocation;
            pt.X -=size.Width;
            pt.Y -=size.Height;

            SliceView sliceHit = SliceHitTest(pt);
            SegmentView segmentHit = SegmentHitTest(pt);

            if (sliceHit != null)
            {
                tooltip.TipText = sliceHit.GetHighlightTooltip();
            }
            else if (segmentHit != null)
            {
                tooltip.TipText = segmentHit.GetHighlightTooltip();
            }


        }

        /// <summary>
        /// Steps run in a fixed order: rebuild the views, set the zoom factor, lay out, then
        /// repaint. Segments whose LoadSegment returns false are left out, so arSegments can hold
        /// fewer entries than template.Segments. It returns true in every case.
        /// </summary>
        public bool RefreshProtocol()
        {

            // Every old view is dropped, and any highlight state goes with it.
            arSegments.Clear();

            if (this.template != null)
            {
                for (int i = 0; i < this.template.Segments.Count; i++)
                {
                    ProtocolSegmentTemplate template = this.template.Segments[i];

                    SegmentView segView = new SegmentView(this);
                    // The edit flag is copied when a view is made. A later change to AllowEdit
                    // only reaches views built by the next refresh.
                    segView.AllowEdit = bAllowEdit;
                    if (segView.LoadSegment(template))
                    {
                        arSegments.Add(segView);
                    }
                }
            }

            // Only the fixed zoom levels change the factor. ZoomToFit, StaticSlice and
            // StaticSegment keep 1 because they size slices directly in CalculateDrawRectangle.
            switch (ZoomLevel)
            {
            case FitTypeEnum.Zoom100:
                fZoomFactor = 1;
                break;
            case FitTypeEnum.Zoom150:
                fZoomFactor = 1.5F;
                break;
            case FitTypeEnum.Zoom200:
                fZoomFactor = 2.0F;
                break;
            case FitTypeEnum.Zoom300:
                fZoomFactor = 3.0F;
                break;
            case FitTypeEnum.StaticSegment:
                fZoomFactor = 1;
                break;
            case FitTypeEnum.Zoom50:
                fZoomFactor = 0.5F;
                break;
            case FitTypeEnum.ZoomToFit:
                fZoomFactor = 1;
                break;
            case FitTypeEnum.StaticSlice:
                fZoomFactor = 1;
                break;
            }


            CalculateDrawRectangle();

            this.Invalidate();
            this.Update();
            this.Refresh();
            return true;
        }

        /// <summary>
        /// Lays out in two passes. The first pass sizes every slice at a static width of 100 and
        /// sums how far each result exceeds 100. The second pass picks each segment's slice-width
        /// rule and sums the segment widths to size the drawn region and the scroll area.
        /// </summary>
        public void CalculateDrawRectangle()
        {

            int totalSlicesCount = 0;
            float totalWidth = 0;

            float labelHeight = this.ShowSegmentGroupHeader ? SegmentGroupLabelHeight : 0;
            // This is the bottom edge passed to layout. With headers shown and a client height of
            // 248, it is 226.
            float currentY = this.ShowSegmentGroupHeader ? this.ClientRectangle.Height - SegmentGroupLabelHeight : this.ClientRectangle.Height;

            SliceView startSlice = null;

            for (int i = 0; i < arSegments.Count; i++)
            {
                SegmentView segView = (SegmentView)arSegments[i];
                for (int j = 0; j < segView.arSlices.Count; j++)
                {
                    SliceView sliceView = segView.arSlices[j] as SliceView;
                    sliceView.StaticSliceWidth = 100;
                    sliceView.UseStaticSliceWidth = true;
                    // Passing the previous slice, across segment boundaries too, lets each slice
                    // be placed relative to the one before it.
                    sliceView.CalculateDrawRectangle(labelHeight, currentY, startSlice);
                    // A slice laid out 130 wide adds 30 to the total.
                    totalWidth += sliceView.DrawRectangle.Width - 100;
                    startSlice = sliceView;
                }
                totalSlicesCount += segView.arSlices.Count;
            }

            SliceView startSlice2 = null;
            float totalWidth2 = 0;

            for (int i = 0; i < arSegments.Count; i++)
            {
                SegmentView segView = (SegmentView)arSegments[i];

                // ZoomToFit divides what is left of the client width evenly among all slices,
                // keeping a 10 px margin. For example, client 446 and 30 used leave 406; over 8
                // slices that is 50.75, floored to 50. The result is then raised to slicesizeMin,
                // and any overflow scrolls.
                if (Zoom == FitTypeEnum.ZoomToFit)
                {
                    int used = (int)Math.Ceiling(totalWidth);
                    int sliceWidth = 0;

                    int remaining = (this.ClientRectangle.Width - used - 10);
                    float perslice = (float)remaining / (float)totalSlicesCount;
                    sliceWidth = (int)Math.Floor(perslice);

                    segView.UseStaticSliceWidth = true;
                    segView.StaticSliceWidth = sliceWidth;
                    if (segView.StaticSliceWidth < slicesizeMin)
                    {
                        segView.StaticSliceWidth = slicesizeMin;
                    }
                }
                else if (Zoom == FitTypeEnum.StaticSlice)
                {
                    segView.UseStaticSliceWidth = true;
                    segView.StaticSliceWidth = StaticSliceSize;
                    if (segView.StaticSliceWidth < slicesizeMin)
                    {
                        segView.StaticSliceWidth = slicesizeMin;
                    }
                }
                else if (Zoom == FitTypeEnum.StaticSegment)
                {
                    segView.UseStaticSliceWidth = true;
                    // This mode has no SliceSizeMin floor, unlike the two above.
                    segView.StaticSliceWidth = this.StaticSegmentSize / segView.arSlices.Count;
                }
                else
                {
                    // At fixed zoom levels each segment view sizes its slices itself.
                    segView.UseStaticSliceWidth = false;
                }
                // startSlice2 is passed by ref, so the slice chain continues from one segment into
                // the next.
                segView.CalculateDrawRectangle(labelHeight, currentY - 1, ref startSlice2);
                totalWidth2 += segView.DrawRectangle.Width;
            }

            // Both rectangles start below the header band and span the summed segment widths plus
            // 5.
            rectTemperatureRegion = new RectangleF(this.ClientRectangle.Left, labelHeight, totalWidth2 + 5, currentY - 1);

            drawRect = new RectangleF(this.ClientRectangle.Left, labelHeight, totalWidth2 + 5, currentY - 1);

            // Height 1 keeps vertical scrolling off. Width is the drawn width times the zoom
            // factor; 600 at factor 1.5 needs 900. If the client is already wider, scrolling is
            // turned off with a zero size.
            Size autoScrollMinSize = new Size();
            autoScrollMinSize.Height = 1;
            autoScrollMinSize.Width = (int)(this.drawRect.Width * fZoomFactor);

            if (this.ClientRectangle.Width > autoScrollMinSize.Width)
            {
                this.AutoScrollMinSize = new Size(0, 0);
            }
            else
            {
                this.AutoScrollMinSize = autoScrollMinSize;
            }
        }

        #region Events
        /// <summary>
        /// The scroll offset is applied to the graphics first, so all drawing uses content
        /// coordinates, the same ones the hit tests use. Group extents are rebuilt from each
        /// segment's RenderedRect as it is drawn, so header bars follow the widths actually
        /// painted.
        /// </summary>
        private void ProtocolView_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            g.TranslateTransform(this.AutoScrollPosition.X, this.AutoScrollPosition.Y);

            if (this.template == null)
            {
                return;
            }

            foreach (SegmentGroup seg in this.SegmentGroups)
            {
                seg.Clear();
            }

            {
                SliceView startSlice = null;

                {
                    float currentX = 0;
                    for (int i = 0; i < arSegments.Count; i++)
                    {
                        SegmentView segment = (SegmentView)arSegments[i];
                        // currentX advances by the RenderedRect width read after Draw. The shared
                        // startSlice carries the slice chain across segments.
                        segment.Draw(g, currentX, ref startSlice);

                        if (this.ShowSegmentGroupHeader)
                        {
                            // Only the first group with a matching name is used. Segments that
                            // match no group add nothing to any header.
                            SegmentGroup grp = this.SegmentGroups.FirstOrDefault(x => x.Name == segment.Segment.SegmentGroupName);
                            if (grp != null)
                            {
                                // Segments at x 0 (width 120) and x 120 (width 80) in one group
                                // give StartX 0 and EndX 200.
                                grp.StartX = Math.Min(grp.StartX, currentX);
                                grp.EndX = Math.Max(grp.EndX, currentX + segment.RenderedRect.Width);
                            }
                        }

                        currentX += segment.RenderedRect.Width;

                        // A disabled control lays a half-transparent gray fill over each segment.
                        if (!this.Enabled)
                        {
                            using (Brush b = new SolidBrush(Color.FromArgb(128, Color.DimGray)))
                            {
                                g.FillRectangle(b, segment.RenderedRect);
                            }
                        }
                    }

                    if (this.ShowSegmentGroupHeader)
                    {
                        foreach (SegmentGroup seg in this.SegmentGroups)
                        {
                            // Skips groups that no drawn segment belongs to.
                            if (seg.StartX > seg.EndX)
                            {
                                continue;
                            }

                            // The bar fills the band from y 0 to the label height that layout left
                            // free above the segments.
                            var rect = new RectangleF(seg.StartX, 0, seg.EndX - seg.StartX, SegmentGroupLabelHeight);
                            using (Brush b = new SolidBrush(Color.LightSteelBlue))
                            {
                                g.FillRectangle(b, rect);
                                g.DrawRectangle(Pens.SteelBlue, rect.X, rect.Y, rect.Width, rect.Height);

                                using (Brush bt = new SolidBrush(Color.FromArgb(32, 32, 32)))
                                {
                                    using (Font f = new Font("Tahoma", 9.0F, FontStyle.Bold))
                                    {
                                        StringFormat format = new StringFormat();
                                        format.Alignment = StringAlignment.Center;
                                        format.Trimming = StringTrimming.EllipsisCharacter;
                                        format.LineAlignment = StringAlignment.Center;

                                        g.DrawString(seg.Name, f, bt, rect, format);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every mouse move. It creates and registers the tooltip on first use, then
        /// hit-tests the scroll-adjusted point. A slice hit highlights the slice and its parent
        /// segment, takes its cursor and can fill the info label. A segment-only hit highlights the
        /// segment, and a miss clears all highlights. Each outcome repaints.
        /// </summary>
        private void ProtocolView_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (tooltip == null)
            {
                tooltip = new SingleTooltipForm();

                tooltip.TooltipFont = new Font("Tahoma", 8, FontStyle.Regular);
                tooltip.UpdateTooltip += new SingleTooltipForm.TooltipUpdateEventHandler(tooltip_UpdateTooltip);
                tooltip.TipDelayMS = 500;
                tooltip.Offset = new Point(20, 20);
                tooltip.AddControl(this);

            }

            Size size = new Size(this.AutoScrollPosition);
            Point pt = e.Location;
            pt.X -= size.Width;
            pt.Y -= size.Height;

            SliceView sliceHit = SliceHitTest(pt);
            SegmentView segmentHit = SegmentHitTest(pt);
            if (sliceHit != null)
            {
                HighlightSlice(sliceHit);

                this.Cursor = sliceHit.MouseMove(pt);

                if (bShowHitInfo)
                {
                    labelMouseOver.Show();
                    // SegmentHitTest cannot be null here, because a slice is only found inside a
                    // segment whose rectangle holds the point. Temperature is added only while the
                    // pointer is on the slice's first temperature line.
                    if (sliceHit.FirstTempLine.Contains(pt))
                    {
                        labelMouseOver.Text = segmentHit.ToString() + " - " + sliceHit.ToString() + " - " + sliceHit.Duration.ToString() + " - " + sliceHit.Temperature.ToString();
                    }
                    else
                    {
                        labelMouseOver.Text = segmentHit.ToString() + " - " + sliceHit.ToString() + " - " + sliceHit.Duration.ToString();
                    }
                }


                this.Refresh();

            }
            else if (segmentHit != null)
            {
                HighlightSegment(segmentHit);

                this.Cursor = segmentHit.MouseMove(pt);

                this.Refresh();
            }
            else
            {
                ClearHighlight();
                this.Refresh();
            }

            // The info label stays visible only while hit info is on and a slice is under the
            // pointer.
            if (!(bShowHitInfo && sliceHit != null))
            {
                labelMouseOver.Hide();
                labelMouseOver.Text = "";
            }
        }

        /// <summary>
        /// A segment's slices are searched only when the segment's rendered rectangle contains the
        /// point. The first match in list order is returned, or null.
        /// </summary>
        private SliceView SliceHitTest(Point pt)
        {
            for (int i = 0; i < arSegments.Count; i++)
            {
                SegmentView segment = (SegmentView)arSegments[i];

                RectangleF segmentRect = segment.RenderedRect;

                if (segmentRect.Contains(pt))
                {
                    for (int j = 0; j < segment.arSlices.Count; j++)
                    {
                        SliceView slice = (SliceView)segment.arSlices[j];

                        if (slice.RenderedRect.Contains(pt))
                        {
                            return slice;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first segment, in template order, whose rendered rectangle contains the
        /// point, or null.
        /// </summary>
        private SegmentView SegmentHitTest(Point pt)
        {
            for (int i = 0; i < arSegments.Count; i++)
            {
                SegmentView segment = (SegmentView)arSegments[i];

                if (segment.RenderedRect.Contains(pt))
                {
                    return segment;
                }
            }
            return null;
        }
        private void ProtocolControl_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
        }

        #endregion
        #region Event Handling
        /// <summary>
        /// Keeps a reference to the given template and rebuilds from it. Null is accepted: the
        /// refresh leaves no views and paint returns early.
        /// </summary>
        public bool LoadProtocol(ProtocolModelTemplate protocol)
        {
            this.template = protocol;
            return this.RefreshProtocol();
        }

        #endregion
        #endregion
        public class SliceClickedEventArgs : EventArgs
        {
            public SliceView slice;
            public System.Windows.Forms.MouseEventArgs mouseEvents;
        }

        public delegate void SliceClickedEventHandler(object sender, SliceClickedEventArgs e);

        public event SliceClickedEventHandler SliceClicked;

        /// <summary>
        /// The mouse args are passed on unchanged, so their Location is in client coordinates, not
        /// scroll-adjusted content coordinates.
        /// </summary>
        public virtual void OnSliceClicked(SliceView slice, System.Windows.Forms.MouseEventArgs e)
        {
            SliceClickedEventArgs args = new SliceClickedEventArgs();
            args.slice = slice;
            args.mouseEvents = e;
            if (SliceClicked != null)
            {
                SliceClicked(this, args);
            }
        }
        public class SegmentClickedEventArgs : EventArgs
        {
            public SegmentView segment;
            public System.Windows.Forms.MouseEventArgs mouseEvents;
        }

        public delegate void SegmentClickedEventHandler(object sender, SegmentClickedEventArgs e);

        public event SegmentClickedEventHandler SegmentClicked;

        public virtual void OnSegmentClicked(SegmentView segment, System.Windows.Forms.MouseEventArgs e)
        {
            SegmentClickedEventArgs args = new SegmentClickedEventArgs();
            args.segment = segment;
            args.mouseEvents = e;
            if (SegmentClicked != null)
            {
                SegmentClicked(this, args);
            }
        }

        public event System.EventHandler ProtocolModified;
        /// <summary>
        /// EventArgs is passed as null, so handlers must not read it.
        /// </summary>
        public virtual void OnProtocolModified()
        {
            if (ProtocolModified != null)
            {
                ProtocolModified(this, null);
            }
        }

        /// <summary>
        /// Resets the highlight on every segment and every slice inside it.
        /// </summary>
        private void ClearHighlight()
        {
            for (int i = 0; i < arSegments.Count; i++)
            {
                SegmentView segView = (SegmentView)arSegments[i];

                segView.ClearHighlight();

                for (int j = 0; j < segView.arSlices.Count; j++)
                {
                    SliceView sliceView = (SliceView)segView.arSlices[j];
                    sliceView.ClearHighlight();
                }
            }
        }

        /// <summary>
        /// Clears all highlights first, so at most one slice and its parent segment stay
        /// highlighted.
        /// </summary>
        private void HighlightSlice(SliceView sliceHit)
        {
            ClearHighlight();

            if (sliceHit != null)
            {
                sliceHit.ParentSegmentView.Highlight = true;
                sliceHit.Highlight = true;
            }
        }

        private void HighlightSegment(SegmentView segmentHit)
        {
            ClearHighlight();

            if (segmentHit != null)
            {
                segmentHit.Highlight = true;
            }
        }
        #region Member Variables

        /// <summary>
        /// Holds SegmentView objects in template order. Each read casts back from object.
        /// </summary>
        private ArrayList arSegments = new ArrayList();

        private RectangleF drawRect;
        private RectangleF rectTemperatureRegion;

        protected bool bShowHitInfo;

        protected float fTempMin;


        #endregion
        #region Mouse Handler
        /// <summary>
        /// Does nothing unless editing is allowed. A click inside a slice fires both the slice and
        /// the segment handling, slice first. The views are then rebuilt from the template.
        /// </summary>
        private void ProtocolControl_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!this.bAllowEdit)
            {
                return;
            }

            Size size = new Size(this.AutoScrollPosition);

            Point pt = e.Location;
            pt.X -= size.Width;
            pt.Y -= size.Height;

            SliceView sliceHit = SliceHitTest(pt);

            if (sliceHit != null)
            {
                sliceHit.MouseClick(pt);
                OnSliceClicked(sliceHit, e);
            }

            SegmentView segmentHit = SegmentHitTest(pt);

            if (segmentHit != null)
            {
                segmentHit.MouseClick(pt);
                OnSegmentClicked(segmentHit, e);
            }

            RefreshProtocol();
        }
        #endregion
        /// <summary>
        /// Opens the slice editor for a slice hit, otherwise the segment editor for a segment hit.
        /// ProtocolModified is raised and the views are rebuilt only when the dialog returns OK.
        /// </summary>
        private void ProtocolControl_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!this.bAllowEdit)
            {
                return;
            }

            Size size = new Size(this.AutoScrollPosition);

            Point pt = e.Location;
            pt.X -= size.Width;
            pt.Y -= size.Height;

            if (!this.AllowEdit)
            {
                return;
            }

            SliceView sliceHit = SliceHitTest(pt);
            SegmentView segmentHit = SegmentHitTest(pt);

            if (sliceHit != null)
            {
                SlicePropEditorFOrm form = new SlicePropEditorFOrm(sliceHit.ParentSegmentView.Segment, sliceHit.Slice, this.ProtocolModel);
                if (form.ShowDialog() == DialogResult.OK)
                {
                    this.OnProtocolModified();
                    RefreshProtocol();
                }
            }
            else if (segmentHit != null)
            {
                SegmentPropEditorForm form = new SegmentPropEditorForm(segmentHit.Segment, this.ProtocolModel);
                if (form.ShowDialog() == DialogResult.OK)
                {
                    this.OnProtocolModified();
                    RefreshProtocol();
                }
            }
        }

        #region Zoom Members

        private ProtocolModelTemplate template;

        // Zoom levels
        private FitTypeEnum ZoomLevel;
        /// <summary>
        /// FixedSliceSize and FixedSegmentSize share values with StaticSlice and StaticSegment, so
        /// every switch and comparison treats them the same.
        /// </summary>
        public enum FitTypeEnum
        {
            Zoom100 = 0,
            Zoom150 = 1,
            Zoom200 = 2,
            Zoom300 = 3,
            Zoom50 = 4,
            ZoomToFit = 5,
            StaticSlice = 6,
            StaticSegment = 7,
            FixedSliceSize = StaticSlice,
            FixedSegmentSize = StaticSegment,
        }

        /// <summary>
        /// Defaults are 50 for the minimum slice width, 50 for the static slice width and 200 for
        /// the static segment width.
        /// </summary>
        private int slicesizeMin = 50;
        private int staticslicesize = 50;
        private int staticsegmentsize = 200;
        protected bool bAllowEdit;



        #endregion

        /// <summary>
        /// Each size event re-runs the full refresh, so ZoomToFit widths follow the client width.
        /// </summary>
        private void ProtocolControl_Resize(object sender, System.EventArgs e)
        {
            this.RefreshProtocol();
        }

        private void ProtocolControl_SizeChanged(object sender, System.EventArgs e)
        {
            this.RefreshProtocol();
        }

        private void ProtocolControl_ClientSizeChanged(object sender, System.EventArgs e)
        {
            this.RefreshProtocol();
        }

        private void ProtocolControl_MouseHover(object sender, System.EventArgs e)
        {
            Size size = new Size(this.AutoScrollPosition);

            Point pt = this.PointToClient(Control.MousePosition);
            pt.X -= size.Width;
            pt.Y -= size.Height;

        }


        /// <summary>
        /// Drops all highlights when the pointer leaves and repaints without them.
        /// </summary>
        private void ProtocolControl_MouseLeave(object sender, System.EventArgs e)
        {
            ClearHighlight();
            this.Refresh();
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelMouseOver;
        private System.Windows.Forms.ImageList imageList1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the hidden bottom-left info label and the image list loaded from resources. It
        /// turns on double buffering and wires every handler above to its control event.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProtocolControl));
            this.labelMouseOver = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // labelMouseOver
            // 
            this.labelMouseOver.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelMouseOver.AutoSize = true;
            this.labelMouseOver.Location = new System.Drawing.Point(3, 221);
            this.labelMouseOver.Name = "labelMouseOver";
            this.labelMouseOver.Size = new System.Drawing.Size(35, 13);
            this.labelMouseOver.TabIndex = 0;
            this.labelMouseOver.Text = "label1";
            this.labelMouseOver.Visible = false;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "camera");
            this.imageList1.Images.SetKeyName(1, "camerad");
            this.imageList1.Images.SetKeyName(2, "refreshd");
            this.imageList1.Images.SetKeyName(3, "refresh");
            this.imageList1.Images.SetKeyName(4, "gdeleted");
            this.imageList1.Images.SetKeyName(5, "gaddd");
            this.imageList1.Images.SetKeyName(6, "gcheckd");
            this.imageList1.Images.SetKeyName(7, "gdelete");
            this.imageList1.Images.SetKeyName(8, "gadd");
            this.imageList1.Images.SetKeyName(9, "gcheck");
            this.imageList1.Images.SetKeyName(10, "Ledit");
            this.imageList1.Images.SetKeyName(11, "Ladd");
            this.imageList1.Images.SetKeyName(12, "Ldelete");
            this.imageList1.Images.SetKeyName(13, "ramp");
            // 
            // ProtocolControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.labelMouseOver);
            this.Cursor = System.Windows.Forms.Cursors.Hand;
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ProtocolControl";
            this.Size = new System.Drawing.Size(446, 248);
            this.MouseLeave += new System.EventHandler(this.ProtocolControl_MouseLeave);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ProtocolView_Paint);
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ProtocolControl_PreviewKeyDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ProtocolView_MouseMove);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ProtocolControl_MouseDoubleClick);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ProtocolControl_MouseClick);
            this.Resize += new System.EventHandler(this.ProtocolControl_Resize);
            this.MouseHover += new System.EventHandler(this.ProtocolControl_MouseHover);
            this.SizeChanged += new System.EventHandler(this.ProtocolControl_SizeChanged);
            this.ClientSizeChanged += new System.EventHandler(this.ProtocolControl_ClientSizeChanged);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }
}
