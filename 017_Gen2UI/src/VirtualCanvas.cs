/*
 * Lays out block containers on a canvas from the bounds each container reports, and sizes itself
 * to their outer edge so an enclosing scroll viewer can scroll over all of them. Any change to
 * VirtualChildren rebuilds the canvas's children and positions. IsDone turns false at that point
 * and true again when the next arrange pass runs. The scrolling helpers find the nearest
 * ScrollViewer above the canvas, and they do nothing or return 0 when none exists.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Gen2UI
{
    /// <summary>
    /// The schedule's canvas: it shows its block containers at the bounds each one computes and
    /// scrolls through the scroll viewer around it.
    /// </summary>
    public class VirtualCanvas : Canvas
    {
        private ObservableCollection<LoadBlockContainer> virtualChildren = new ObservableCollection<LoadBlockContainer>();
        private bool isDone = true;

        public VirtualCanvas()
        {
            virtualChildren.CollectionChanged += VirtualChildren_CollectionChanged;
        }

        public ObservableCollection<LoadBlockContainer> VirtualChildren
        {
            get { return virtualChildren; }
        }

        /// <summary>
        /// False while added containers wait for layout.
        /// </summary>
        public bool IsDone
        {
            get { return isDone; }
        }

        public double VerticalOffset
        {
            get
            {
                ScrollViewer viewer = FindScrollViewer();
                return viewer != null ? viewer.VerticalOffset : 0;
            }
        }

        public void AddVirtualChild(LoadBlockContainer container)
        {
            virtualChildren.Add(container);
        }

        public void SetVerticalOffset(double offset)
        {
            ScrollViewer viewer = FindScrollViewer();
            if (viewer != null)
                viewer.ScrollToVerticalOffset(offset);
        }

        public void InvalidateScrollInfo()
        {
            // Measure is invalidated first so the new size is taken up, then the viewer is told to
            // read its extent again.
            InvalidateMeasure();
            ScrollViewer viewer = FindScrollViewer();
            if (viewer != null)
                viewer.InvalidateScrollInfo();
        }

        /// <summary>
        /// Places every container at its current bounds.
        /// </summary>
        public void RebuildVisuals()
        {
            foreach (LoadBlockContainer container in virtualChildren)
            {
                // Bounds are read anew on each call, so calling this after containers recompute
                // their bounds moves them.
                SetLeft(container, container.Bounds.Left);
                SetTop(container, container.Bounds.Top);
                container.Width = container.Bounds.Width;
                container.Height = container.Bounds.Height;
            }
            // The canvas's own size comes from the bounds, so it must be measured again.
            InvalidateMeasure();
        }

        private void VirtualChildren_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The child list is rebuilt whole on every change, so adds, removes and moves all
            // leave Children in the same order as VirtualChildren.
            Children.Clear();
            foreach (LoadBlockContainer container in virtualChildren)
                Children.Add(container);
            isDone = false;
            RebuildVisuals();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);
            double width = 0, height = 0;
            foreach (LoadBlockContainer container in virtualChildren)
            {
                // The size is the furthest right and bottom edge: bounds ending at 300 and 500
                // give a width of 500, and with no containers the size is zero.
                width = System.Math.Max(width, container.Bounds.Right);
                height = System.Math.Max(height, container.Bounds.Bottom);
            }
            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            Size size = base.ArrangeOverride(arrangeSize);
            // Reached once layout has run, so IsDone becomes true after the added containers are
            // placed.
            isDone = true;
            return size;
        }

        private ScrollViewer FindScrollViewer()
        {
            DependencyObject d = this;
            while (d != null && !(d is ScrollViewer))
                d = VisualTreeHelper.GetParent(d);
            return d as ScrollViewer;
        }
    }
}
