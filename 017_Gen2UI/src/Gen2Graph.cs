using System.Collections.Generic;
using System.Windows.Media;
using Direct2D;

namespace Gen2UI
{
    /// <summary>
    /// The data-acquisition plot: its graph items drawn over time on the Direct2D surface.
    /// </summary>
    public class Gen2Graph : Direct2DControl
    {
        private List<GraphItem> graphItems = new List<GraphItem>();
        private GraphScrollingMode scrollingMode = GraphScrollingMode.Auto;
        private double timeZoom = 1.0;

        public List<GraphItem> GraphItems
        {
            get { return graphItems; }
        }

        public GraphScrollingMode ScrollingMode
        {
            get { return scrollingMode; }
            set
            {
                scrollingMode = value;
                TriggerUpdate();
            }
        }

        public string VerticalAxisFontFamily { get; set; }

        public Color Background { get; set; }

        /// <summary>
        /// Time zoom factor: 2 shows half the time span across the same width.
        /// </summary>
        public double TimeZoom
        {
            get { return timeZoom; }
        }

        public void ZoomTime(double factor)
        {
            timeZoom *= factor;
            TriggerUpdate();
        }
    }
}
