/*
 * Draws a thumbnail of a Protocol. Refresh rebuilds one ProtocolSegmentThumbnail per segment of
 * CurrentProtocol and puts it into segItems. It sizes them from the control's own Width and
 * Height, less MainGrid's margins. It also derives a per-slice width that it exposes through
 * IProtocolThumbnail.CalSliceWidth, and it hands itself and the previous segment to each segment's
 * LoadSegment. CurrentProtocol must be set before Refresh runs, and before ShowTitle is set
 * through its property, because that setter calls Refresh.
 */
namespace ProtocolEditor
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Shapes;


    /// <summary>
    /// Interaction logic for ProtocolThumbnailViewer.xaml
    /// </summary>
    public partial class ProtocolThumbnailViewer : UserControl,IProtocolThumbnail
    {
        #region properties
        public Protocol CurrentProtocol { get; set; }
        private List<ProtocolSegmentThumbnail> segments = new List<ProtocolSegmentThumbnail>();
        public List<ProtocolSegmentThumbnail> Segments { get { return segments; } set { segments = value; } }

        public static readonly DependencyProperty ProtocolTitleNameProperty = DependencyProperty.Register("ProtocolTitleName", typeof(string), typeof(ProtocolThumbnailViewer), new UIPropertyMetadata(null));
        public string ProtocolTitleName
        {
            get { return (string)GetValue(ProtocolTitleNameProperty); }
            set { SetValue(ProtocolTitleNameProperty, value); }
        }

        /// <summary>
        /// ShowTitle defaults to true.
        /// </summary>
        public static readonly DependencyProperty ShowTitleProperty = DependencyProperty.Register("ShowTitle", typeof(bool), typeof(ProtocolThumbnailViewer), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None));
        public bool ShowTitle 
        {

            get { return (bool)GetValue(ShowTitleProperty); }
            set 
            {
                SetValue(ShowTitleProperty, value);
                // Only assignments through this CLR property trigger Refresh; WPF bindings and
                // styles call SetValue directly and bypass it.
                Refresh();
            }
        }

        public double CalSliceWidth { get; set; }

        #endregion


        private Rectangle PclViewRect = new Rectangle();
        private double totalWidth;
        private double totalHeight;

        private ProtocolSegmentInfo preSeg;
        


        
        
        /// <summary>
        /// init compoent
        /// </summary>
        public ProtocolThumbnailViewer()
        {
            InitializeComponent();
            // The control is its own DataContext so its XAML can bind to ProtocolTitleName and
            // ShowTitle.
            this.DataContext = this;
        }

       

        

        public void Refresh()
        {
            // Segments and segItems.Children are cleared together so the list and the visual
            // children stay in step.
            this.Segments.Clear();
            this.segItems.Children.Clear();
            this.ProtocolTitleName = this.CurrentProtocol.Name;
            int silceSum = 0;
            for (int i = 0; i < this.CurrentProtocol.Segments.Count; i++)
            {
                ProtocolSegmentInfo seg = this.CurrentProtocol.Segments[i];
                silceSum += seg.Slices.Count;
            }
            // For example, Width 400 with margins of 10 on each side gives totalWidth 380, and 19
            // slices give CalSliceWidth 20.
            this.totalWidth = this.Width - this.MainGrid.Margin.Left - this.MainGrid.Margin.Right;
            this.CalSliceWidth = this.totalWidth / silceSum;
            // A further 40 units are subtracted beyond the margins, so Height 200 with margins of
            // 10 gives 140.
            this.totalHeight = this.Height - this.MainGrid.Margin.Top - this.MainGrid.Margin.Bottom - 40;

            for (int j = 0; j < this.CurrentProtocol.Segments.Count; j++)
            {

                ProtocolSegmentInfo seg = this.CurrentProtocol.Segments[j];

                ProtocolSegmentThumbnail ps = new ProtocolSegmentThumbnail();
                ps.Height = this.totalHeight;

                // The j == 0 flag marks the first segment, and preSeg supplies the segment loaded
                // just before this one.
                ps.LoadSegment(seg, j == 0, preSeg, this);

                this.Segments.Add(ps);

                this.segItems.Children.Add(ps);

                // preSeg is a field, so it still holds the last segment after Refresh returns.
                preSeg = seg;
            }

            this.DrawViewBorder();
            
        }

        public void DrawViewBorder()
        {
            
            // segCanvas takes the same area that the segments were sized for.
            this.segCanvas.Width = this.totalWidth;
            this.segCanvas.Height = this.totalHeight;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
        }

        
    }

    /// <summary>
    /// Exposes the slice width to code that receives the viewer through this interface.
    /// </summary>
    public interface IProtocolThumbnail
    {
        double CalSliceWidth { get; set; }
    }
}
