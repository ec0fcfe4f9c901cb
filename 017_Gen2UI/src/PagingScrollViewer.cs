/*
 * Tracks which page a scroll viewer shows and scrolls by whole viewports. The paging direction,
 * viewport and extent are all read from the axis that IsHorizontal picks. OnScrollChanged turns
 * each new offset into a page index and raises CurrentPageIndexChanged only when that index
 * changes.
 */
using System;
using System.Windows.Controls;

namespace Gen2UI
{
    /// <summary>
    /// A scroll viewer that moves a page (one viewport) at a time. It pages horizontally when its
    /// content is wider than the viewport, otherwise vertically.
    /// </summary>
    public class PagingScrollViewer : ScrollViewer
    {
        private int currentPageIndex;

        public event EventHandler CurrentPageIndexChanged;

        private bool IsHorizontal
        {
            get { return ScrollableWidth > 0; }
        }

        private double Viewport
        {
            get { return IsHorizontal ? ViewportWidth : ViewportHeight; }
        }

        private double Extent
        {
            get { return IsHorizontal ? ExtentWidth : ExtentHeight; }
        }

        public int PageCount
        {
            get
            {
                if (Viewport <= 0)
                    return 1;
                // The 0.001 margin stops rounding noise from adding a page: an extent of 800 over
                // a viewport of 400 gives 2 pages, while 1000 over 400 gives 3.
                return Math.Max(1, (int)Math.Ceiling(Extent / Viewport - 0.001));
            }
        }

        public int CurrentPageIndex
        {
            get { return currentPageIndex; }
        }

        /// <summary>
        /// The offset in the paging direction.
        /// </summary>
        public int ScrollOffset
        {
            get { return (int)(IsHorizontal ? HorizontalOffset : VerticalOffset); }
            set
            {
                if (IsHorizontal)
                    ScrollToHorizontalOffset(value);
                else
                    ScrollToVerticalOffset(value);
            }
        }

        public void MoveToPage(int pageIndex)
        {
            // Page 2 with a 400-wide viewport scrolls to offset 800.
            ScrollOffset = (int)(pageIndex * Viewport);
        }

        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            base.OnScrollChanged(e);
            // Rounds to the nearest page, so an offset of 390 with a viewport of 400 counts as
            // page 1.
            int index = Viewport > 0 ? (int)Math.Round(ScrollOffset / Viewport) : 0;
            if (index != currentPageIndex)
            {
                currentPageIndex = index;
                if (CurrentPageIndexChanged != null)
                    CurrentPageIndexChanged(this, EventArgs.Empty);
            }
        }
    }
}
