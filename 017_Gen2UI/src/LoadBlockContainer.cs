/*
 * Places one load block's control on the schedule canvas. UpdateBounds sets the pixels-per-second
 * ratio and the full rectangle: left from the block's column, top from the start time and height
 * from the block's duration. UpdateTimeBarHeight later recomputes only the height with the stored
 * ratio.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Gen2StemCell;

namespace Gen2UI
{
    /// <summary>
    /// Holds the control of one load block instance on the schedule canvas and computes where it
    /// goes: down by start time, across by block, as high as the block's duration.
    /// </summary>
    public class LoadBlockContainer : ContentControl
    {
        private const double ColumnWidth = 160.0;
        private const double MinHeight = 12.0;

        private readonly Schedule schedule;
        private readonly LoadBlockInstance instance;
        private readonly LoadBlockControl control;
        /// <summary>
        /// Zero until UpdateBounds runs, so BarHeight gives MinHeight before then.
        /// </summary>
        private double ratio;
        private Rect bounds;

        public LoadBlockContainer(StemCellSchedulerControl scheduler, Schedule schedule, LoadBlockInstance instance, bool readOnly)
        {
            this.schedule = schedule;
            this.instance = instance;
            control = new LoadBlockControl(scheduler, instance);
            IsEnabled = !readOnly;
            Content = control;
        }

        public Rect Bounds
        {
            get { return bounds; }
        }

        public LoadBlockControl BlockControl
        {
            get { return control; }
        }

        /// <summary>
        /// ratio is in pixels per second of schedule time.
        /// </summary>
        public void UpdateBounds(double secondsToPixelRatio)
        {
            ratio = secondsToPixelRatio;
            // IndexOf returns -1 for a block not in schedule.Blocks; Math.Max puts it in column 0.
            int column = Math.Max(0, schedule.Blocks.IndexOf(instance.ParentBlock));
            // Example: column 2, start 300 s, ratio 0.5 gives left 320 and top 150.
            bounds = new Rect(column * ColumnWidth, instance.StartTime.TotalSeconds * ratio, ColumnWidth, BarHeight);
            Canvas.SetLeft(this, bounds.Left);
            Canvas.SetTop(this, bounds.Top);
            Width = bounds.Width;
            Height = bounds.Height;
        }

        public void UpdateTimeBarHeight()
        {
            // The new height is applied later on the control's dispatcher thread, not during this
            // call.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                bounds.Height = BarHeight;
                Height = bounds.Height;
            }));
        }

        public void UpdateBlockMedium()
        {
            control.UpdateBlockProperties();
        }

        public void UpdateBlockProperties()
        {
            control.UpdateBlockProperties();
        }

        private double BarHeight
        {
            // Example: a 10 s duration at ratio 0.5 gives 5 px, which is raised to 12.
            get { return Math.Max(MinHeight, instance.ParentBlock.ComputedDuration.TotalSeconds * ratio); }
        }
    }
}
