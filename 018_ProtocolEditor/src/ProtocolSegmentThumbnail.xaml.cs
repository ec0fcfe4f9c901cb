namespace ProtocolEditor
{
    using System.Collections.Generic;
    using System.Windows.Controls;

    /// <summary>
    /// One segment of a protocol thumbnail: a row of slice thumbnails as high as this control.
    /// </summary>
    public partial class ProtocolSegmentThumbnail : UserControl
    {
        private ProtocolSegmentInfo segment;
        private IProtocolThumbnail parentControl;
        private List<ProtocolSliceThumbnail> slices = new List<ProtocolSliceThumbnail>();

        public ProtocolSegmentInfo Segment
        {
            get { return segment; }
        }

        public IProtocolThumbnail ParentControl
        {
            get { return parentControl; }
        }

        public List<ProtocolSliceThumbnail> Slices
        {
            get { return slices; }
        }

        public ProtocolSegmentThumbnail()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Height must be set first: each slice thumbnail takes it before it lays itself out.
        /// </summary>
        public void LoadSegment(ProtocolSegmentInfo seg, bool isTheFirst, ProtocolSegmentInfo preSeg, IProtocolThumbnail parentPcl)
        {
            segment = seg;
            parentControl = parentPcl;

            slices.Clear();
            SliceItemPanel.Children.Clear();
            ProtocolSliceInfo pre = null;
            if (preSeg != null && preSeg.Slices.Count > 0)
                pre = preSeg.Slices[preSeg.Slices.Count - 1];
            for (int i = 0; i < seg.Slices.Count; i++)
            {
                ProtocolSliceThumbnail st = new ProtocolSliceThumbnail();
                st.Height = this.Height;
                st.LoadSlice(seg.Slices[i], isTheFirst && i == 0, pre, this, parentPcl);
                slices.Add(st);
                SliceItemPanel.Children.Add(st);
                pre = seg.Slices[i];
            }
        }
    }
}
