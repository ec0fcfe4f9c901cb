/*
 * Shows the whole protocol in one fixed-width strip with a red frame marking the part visible in
 * the attached editor. Setting CurrentProtocol rebuilds the strip: it counts all slices, gives
 * each an equal share of the width, and creates one segment thumbnail per segment, passing along
 * the previous segment. It then redraws the frame. AttachProtocolControl records how many slices
 * fit in the editor and subscribes to its scrolling, and each scroll moves the frame by the scaled
 * offset. Until a control is attached, slicePerPage is 0 and the frame is drawn with zero width.
 */
namespace ProtocolEditor
{
    using Gen2Core;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;

    public partial class ProtocolThumbnailSlider : UserControl, IProtocolThumbnail
    {
        private List<ProtocolSegmentThumbnail> segments = new List<ProtocolSegmentThumbnail>();
        private Protocol currentProtocol;
        private double calSliceWidth;
        private ProtocolControl pclCtrl;
        private int slicePerPage = 0;
        private ProtocolSegmentInfo preSeg = null;
        private double totalWidth;
        private double totalHeight;
        private int totalSlices;

        Rectangle PclViewRect = new Rectangle();

        public ProtocolThumbnailSlider()
        {
            this.InitializeComponent();
        }

        public Protocol CurrentProtocol
        {
            get { return this.currentProtocol; }
            set
            {
                currentProtocol = value;
                this.Refresh();
            }
        }

        public List<ProtocolSegmentThumbnail> Segments
        {
            get { return this.segments; }
            set { segments = value; }
        }

        public double CalSliceWidth
        {
            get { return calSliceWidth; }
            set { calSliceWidth =value; }
        }

        public void Refresh()
        {
            this.Segments.Clear();
            segItems.Children.Clear();

            totalSlices = 0;
            for (int i = 0; i < this.CurrentProtocol.Segments.Count; i++)
            {
                ProtocolSegmentInfo segment = this.CurrentProtocol.Segments[i];
                totalSlices += segment.Slices.Count;
            }

            totalWidth = this.Width;
            // An equal share per slice: a 600-wide strip with 30 slices gives 20 per slice.
            CalSliceWidth = totalWidth / totalSlices;
            totalHeight = this.Height;
            for (int i = 0; i < this.CurrentProtocol.Segments.Count; i++)
            {
                ProtocolSegmentInfo segment = this.CurrentProtocol.Segments[i];
                ProtocolSegmentThumbnail segCtrl = new ProtocolSegmentThumbnail();
                segCtrl.Height = totalHeight;

                // Only the first segment is flagged as first, and preSeg carries the previous
                // segment's model into the next iteration.
                segCtrl.LoadSegment(segment, i == 0, preSeg, this);
                segments.Add(segCtrl);
                segItems.Children.Add(segCtrl);
                preSeg = segment;
            }
            DrawViewSelectionFrame();
        }

        public void AttachProtocolControl(ProtocolControl ctrl)
        {
            this.pclCtrl = ctrl;
            // Truncated to whole slices; an editor 1000 wide with 200-wide slices gives 5.
            this.slicePerPage = (int) (ctrl.Width / ctrl.CalSliceWidth);
            pclCtrl.ProtocolScrollViewer.ScrollChanged += new ScrollChangedEventHandler(scroller_ScrollChanged);
        }

        void scroller_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Scales the editor's offset from its content width (slice width times slice count) to
            // the strip width. An offset of 400 in 2000 of content on a 600-wide strip gives 120.
            // The frame is then kept from running past the strip's right edge, allowing for its
            // stroke.
            double offset = e.HorizontalOffset / (pclCtrl.CalSliceWidth * totalSlices) * this.Width  ;
            offset = Math.Min(offset,this.Width - PclViewRect.Width + PclViewRect.StrokeThickness);
            MoveSelectionFrame(offset);
        }

        private void DrawViewSelectionFrame()
        {
            // The frame rectangle is reused and added to the canvas only once; later calls just
            // resize it.
            if (!segCanvas.Children.Contains(PclViewRect))
            {
                segCanvas.Width = totalWidth;
                segCanvas.Height = totalHeight;
                segCanvas.Children.Add(PclViewRect);
            }

            // The frame covers one editor page of slices, but never more slices than exist: 20 per
            // slice with 5 per page gives 100.
            PclViewRect.Width = calSliceWidth * Math.Min(this.slicePerPage, this.totalSlices);
            PclViewRect.Height = totalHeight;
            PclViewRect.Stroke = new SolidColorBrush(Colors.Red);
            PclViewRect.StrokeThickness = 3;
        }

        private void MoveSelectionFrame(double xoffset)
        {
            Canvas.SetLeft(PclViewRect, xoffset);
        }
    }
}
