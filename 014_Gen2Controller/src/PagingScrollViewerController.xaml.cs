/*
 * Drives a row of page-indicator dots and left/right buttons from a PagingScrollViewer. After
 * AttachPagingScrollViewer hooks the viewer's page and scroll events, every event funnels into
 * UpdateButtonsAndDots. That method rebuilds the dot array when the page count changes, and
 * restyles dots and buttons only when the page count or current index differs from the cached
 * values. Dot clicks and button clicks send page indices, clamped to the valid range, back through
 * MoveToPage.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Gen2Core;
using Gen2UI;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for PagingScrollViewerController.xaml
    /// </summary>
    public partial class PagingScrollViewerController : UserControl
    {
        private PagingScrollViewer scroller;
        /// <summary>
        /// Cached page index and page count from the last applied refresh; -1 means nothing has
        /// been applied, so the next comparison always differs and forces a full restyle.
        /// </summary>
        private int lastCurrentPageIndex = -1;
        private int lastPageCount = -1;
        private PageDotInfo[] dots;

        public PagingScrollViewerController()
        {
            InitializeComponent();
        }

        public void AttachPagingScrollViewer(PagingScrollViewer v)
        {
            // Does not refresh the display itself; the dots and buttons update on the next page or
            // scroll event, or when UpdateController is called.
            scroller = v;
            scroller.CurrentPageIndexChanged += new EventHandler(scroller_CurrentPageIndexChanged);
            scroller.ScrollChanged += new ScrollChangedEventHandler(scroller_ScrollChanged);
        }

        void scroller_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateButtonsAndDots();
        }

        void scroller_CurrentPageIndexChanged(object sender, EventArgs e)
        {
            UpdateButtonsAndDots();
        }

        public void UpdateController()
        {
            // Clearing the cache makes the change check in UpdateButtonsAndDots fail, so
            // visibility, selection and button states are reapplied even if the page count and
            // index are unchanged.
            lastCurrentPageIndex = -1;
            lastPageCount = -1;
            UpdateButtonsAndDots();
        }

        private void UpdateButtonsAndDots()
        {
            if (scroller == null)
            {
                // With no viewer attached, the control shows no dots, disables both buttons and
                // resets the cache so that a later attach restyles everything.
                dots = new PageDotInfo[0];
                DotsControl.ItemsSource = dots;
                LeftButton.IsEnabled = false;
                RightButton.IsEnabled = false;
                lastCurrentPageIndex = -1;
                lastPageCount = -1;
            }
            else
            {
                // The array is rebuilt only when the page count changes, so ItemsSource is
                // reassigned rarely; selection changes reach the existing dots through
                // PageDotInfo's change notification.
                if (dots == null || dots.Length != scroller.PageCount)
                {
                    dots = new PageDotInfo[scroller.PageCount];
                    for (int i = 0; i < dots.Length; i++)
                    {
                        dots[i] = new PageDotInfo() { PageIndex = i };
                    }
                    DotsControl.ItemsSource = dots;
                }

                if (lastPageCount != scroller.PageCount || lastCurrentPageIndex != scroller.CurrentPageIndex)
                {
                    // Hidden rather than Collapsed, so a single-page or empty viewer keeps the
                    // layout space of the navigation strip.
                    DotsControl.Visibility = (scroller.PageCount > 1) ? Visibility.Visible : Visibility.Hidden;
                    LeftButton.Visibility = (scroller.PageCount > 1) ? Visibility.Visible : Visibility.Hidden;
                    RightButton.Visibility = (scroller.PageCount > 1) ? Visibility.Visible : Visibility.Hidden;
                    for (int i = 0; i < dots.Length; i++)
                    {
                        if (i == scroller.CurrentPageIndex)
                        {
                            dots[i].SelectionVisibility = Visibility.Visible;
                        }
                        else
                        {
                            dots[i].SelectionVisibility = Visibility.Hidden;
                        }
                    }
                    // Example: with PageCount 3 and CurrentPageIndex 2, Left is enabled (2 > 0)
                    // and Right is disabled (2 < 2 is false).
                    LeftButton.IsEnabled = (scroller.CurrentPageIndex > 0 && scroller.PageCount > 1);
                    RightButton.IsEnabled = (scroller.CurrentPageIndex < scroller.PageCount - 1 && scroller.PageCount > 1);
                    lastPageCount = scroller.PageCount;
                    lastCurrentPageIndex = scroller.CurrentPageIndex;
                }
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (scroller != null)
            {
                // The clicked element's DataContext is the dot's PageDotInfo; its index is clamped
                // to 0..PageCount-1, so an index of 5 with 3 pages moves to page 2.
                scroller.MoveToPage(Math.Min(scroller.PageCount - 1, Math.Max(0, (((FrameworkElement)sender).DataContext as PageDotInfo).PageIndex)));
            }
        }

        private void LeftButton_Click(object sender, RoutedEventArgs e)
        {
            if (scroller != null)
            {
                // Clamped at 0, so a click on the first page calls MoveToPage(0).
                scroller.MoveToPage(Math.Max(0, scroller.CurrentPageIndex - 1));
            }
        }

        private void RightButton_Click(object sender, RoutedEventArgs e)
        {
            if (scroller != null)
            {
                scroller.MoveToPage(Math.Min(scroller.PageCount - 1, scroller.CurrentPageIndex + 1));
            }
        }
    }

    /// <summary>
    /// Bound item for one dot; raising the change event only on a real change lets the dot's
    /// selection marker update in place.
    /// </summary>
    public class PageDotInfo : ObservableObject
    {
        public int PageIndex { get; set; }
        private Visibility selectionVisibility;
        public Visibility SelectionVisibility
        {
            get { return selectionVisibility; }
            set { if(selectionVisibility != value) { selectionVisibility = value; RaisePropertyChanged("SelectionVisibility"); } }
        }


    }
}
