/*
 * A panel that lays out load block instances as a vertical timeline. Each ContentPresenter whose
 * Content is a LoadBlockInstance is placed at a height proportional to its StartTime, and is as
 * tall as its parent block's ComputedDuration, on a scale that runs from zero to the latest start
 * time plus one hour. MeasureOverride computes that scale into maxSpan, and ArrangeOverride reuses
 * it, so arrangement relies on a measure pass having run first. All other children are placed at
 * the top-left at their desired size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Gen2StemCell;

namespace Gen2UI
{
    public class TimeOverviewPanel : Panel
    {
        /// <summary>
        /// Changing the attached value triggers a new measure and arrange of the element and of its
        /// parent panel.
        /// </summary>
        public static readonly DependencyProperty LoadBlockInstanceProperty = DependencyProperty.RegisterAttached(
          "LoadBlockInstance",
          typeof(LoadBlockInstance),
          typeof(TimeOverviewPanel),
          new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure |
                                              FrameworkPropertyMetadataOptions.AffectsArrange |
                                              FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                              FrameworkPropertyMetadataOptions.AffectsParentArrange));

        private TimeSpan maxSpan;
        public static void SetLoadBlockInstance(UIElement element, LoadBlockInstance instance)
        {
            element.SetValue(LoadBlockInstanceProperty, instance);
        }

        public static LoadBlockInstance GetLoadBlockInstance(UIElement element)
        {
            return element.GetValue(LoadBlockInstanceProperty) as LoadBlockInstance;
        }


        protected override Size MeasureOverride(Size availableSize)
        {
            // Reset on every pass so that removed or moved blocks no longer stretch the scale.
            maxSpan = new TimeSpan();

            foreach (UIElement child in InternalChildren)
            {
                if (child is ContentPresenter)
                {
                    var lbi = (child as ContentPresenter).Content as LoadBlockInstance;
                    if (lbi != null)
                    {
                        if (lbi.StartTime > maxSpan)
                            maxSpan = lbi.StartTime;
                    }
                }
            }
            // The added hour keeps the latest block from starting at the bottom edge. It also
            // means maxSpan is at least one hour, so the divisions below never divide by zero,
            // even with no blocks.
            maxSpan = maxSpan.Add(new TimeSpan(1, 0, 0));

            foreach (UIElement child in InternalChildren)
            {
                if (child is ContentPresenter)
                {
                    var lbi = (child as ContentPresenter).Content as LoadBlockInstance;
                    if (lbi != null)
                    {
                        // Height is scaled by duration over span. For example, with 600 available
                        // and a 3-hour span (180 minutes), a 30-minute block is measured at 600 *
                        // 30 / 180 = 100.
                        child.Measure(new Size(availableSize.Width, availableSize.Height * lbi.ParentBlock.ComputedDuration.TotalMinutes / maxSpan.TotalMinutes));
                    }
                    else
                    {
                        child.Measure(availableSize);
                    }
                }
                else
                {
                    child.Measure(availableSize);
                }
            }

            // The panel always claims the whole available size.
            return availableSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                if (child is ContentPresenter)
                {
                    var lbi = (child as ContentPresenter).Content as LoadBlockInstance;
                    if (lbi != null)
                    {
                        // The top is scaled the same way. On the same 600 by 180-minute scale, a
                        // block starting at 2 hours is placed at 600 * 120 / 180 = 400.
                        child.Arrange(new Rect(0d, finalSize.Height * lbi.StartTime.TotalMinutes / maxSpan.TotalMinutes, finalSize.Width, finalSize.Height * lbi.ParentBlock.ComputedDuration.TotalMinutes / maxSpan.TotalMinutes));
                    }
                    else
                    {
                        child.Arrange(new Rect(0d, 0d, child.DesiredSize.Width, child.DesiredSize.Height));
                    }
                }
                else
                {
                    child.Arrange(new Rect(0d, 0d, child.DesiredSize.Width, child.DesiredSize.Height));
                }
            }
            return finalSize;
        }
    }
}
