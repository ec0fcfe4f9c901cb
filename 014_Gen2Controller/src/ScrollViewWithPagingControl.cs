/*
 * Shows a paging scroll viewer with both scroll bars hidden, so the paging controller inside its
 * template is how the user moves through the content. When a template is applied, the controller
 * is found in it by name, attached to this viewer, and the scroll bars are hidden. Once the
 * control has loaded, the controller is asked to update.
 */
using Gen2UI;
using System.Windows;

namespace Gen2Controller
{
    // PagingScrollViewerController is nested within this control.

    public class ScrollViewWithPagingControl : PagingScrollViewer
    {
        private PagingScrollViewerController scrollController = null;

        static ScrollViewWithPagingControl()
        {
            // override the default style metadata with the style which is defined for this control
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ScrollViewWithPagingControl),
                                                                       new FrameworkPropertyMetadata(typeof(ScrollViewWithPagingControl)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The controller is a named element of the control template, so it can only be found
            // once the template is applied.
            this.scrollController = this.Template.FindName("ScrollPagingController", this) as PagingScrollViewerController;
            this.scrollController.AttachPagingScrollViewer(this);

            base.HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden;
            base.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden;

            this.Loaded += new RoutedEventHandler(ScrollViewWithPagingControl_Loaded);
        }

        void ScrollViewWithPagingControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Uses the controller that OnApplyTemplate found and attached.
            this.scrollController.UpdateController();
        }
    }
}
