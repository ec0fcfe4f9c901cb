/*
 * Draws a compact, non-editable slice for the protocol thumbnail strip using the same
 * temperature-line and ramp layout as the editor slice. LoadSlice stores the slice, takes its
 * width unclamped from the parent's CalSliceWidth, decides whether the ramp from the previous
 * slice is shown, records the parents, and then calls Refresh itself. Refresh sizes its children
 * from that width and from the Height already set on the control, with a fixed 16 by 16 label box.
 */
namespace ProtocolEditor
{
    using Gen2Core;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public partial class ProtocolSliceThumbnail : UserControl
    {
        public static readonly DependencyProperty TemperatureProperty = DependencyProperty.Register("Temperature", typeof(double), typeof(ProtocolSliceThumbnail), new UIPropertyMetadata(0.0));
        private double sliceMinWidth = 10.0;
        /// <summary>
        /// Together with minTemp (0) this defines the temperature range mapped top to bottom over
        /// the canvas height.
        /// </summary>
        private double maxTemp = 120.0;
        private IProtocolThumbnail parentControl;
        private ProtocolSegmentThumbnail parentSegment;
        private ProtocolSliceInfo PreSliceInfo;
        private ProtocolSliceInfo slice;
        /// <summary>
        /// Zero until LoadSlice copies the parent's CalSliceWidth; there is no clamping here.
        /// </summary>
        private double sliceWidth ;
        private double minTemp;
        private bool isFirstSlice;

        public IProtocolThumbnail ParentControl
        {
            get
            {
                return this.parentControl;
            }
        }

        public ProtocolSegmentThumbnail ParentSegment
        {
            get
            {
                return this.parentSegment;
            }
        }

        public ProtocolSliceInfo Slice
        {
            get { return slice; }
            set { slice = value; }
        }

        public double Temperature
        {
            get { return (double)GetValue(TemperatureProperty); }
            set { SetValue(TemperatureProperty, value); }
        }

        public double SliceWidth
        {
            get { return sliceWidth; }
        }

        public ProtocolSliceThumbnail()
        {
            this.InitializeComponent();
            this.DataContext = this;
        }

        /// <summary>
        /// Ramp visibility follows the same rule as the editor slice: hidden, with width 0, for the
        /// first slice or when no previous slice is given. Refresh runs at the end, so the slice
        /// and the previous slice must be non-null by then.
        /// </summary>
        public bool LoadSlice(ProtocolSliceInfo slice, bool isTheFirst, ProtocolSliceInfo preSliceInfo, ProtocolSegmentThumbnail parentSeg, IProtocolThumbnail parentPcl)
        {
            this.slice = slice;

            this.sliceWidth = parentPcl.CalSliceWidth;

            this.Temperature = slice.Temperature;
            this.SliceTemperatureLabel.FontSize = 8;
            isFirstSlice = isTheFirst;
            if (isFirstSlice||preSliceInfo==null)
            {
                RampLineBorder.Visibility = Visibility.Hidden;
                RampLineBorder.Width = 0;
            }
            else
            {
                RampLineBorder.Visibility = Visibility.Visible;
            }
            parentSegment = parentSeg;
            parentControl = parentPcl;
            PreSliceInfo = preSliceInfo;
            Refresh();
            return true;
        }
        
        /// <summary>
        /// Unlike the editor slice, the canvas height comes from SliceRect rather than a measured
        /// height, and the label has a fixed size.
        /// </summary>
        public void Refresh()
        {
            //width
            this.Width = this.sliceWidth;
            SliceRect.Height = this.Height - SliceRect.StrokeThickness;
            SliceRect.Width = this.Width - SliceRect.StrokeThickness;

            if (RampLineBorder.Visibility == Visibility.Visible)
            {
                // One eleventh of the slice width, held between RampBorder.MinHeight and
                // RampBorder.MaxWidth.
                RampLineBorder.Width = Math.Max(Math.Min(this.Width / 11, RampBorder.MaxWidth), RampBorder.MinHeight);
                RampLineBorder.Height = this.Height;
            }

            SliceTemperatureLineCanvas.Width = this.Width - RampLineBorder.Width;
            SliceTemperatureLineCanvas.Height = SliceRect.Height;

            SliceTemperatureRect.Width = SliceTemperatureLineCanvas.Width - SliceTemperatureRect.StrokeThickness;
            SliceTemperatureRect.Height = SliceTemperatureLineCanvas.Height - SliceTemperatureRect.StrokeThickness;

            SliceTemperatureLine.X1 = 0;
            SliceTemperatureLine.X2 = SliceTemperatureLineCanvas.Width;
            // Same linear mapping: on a 40-high canvas a 60-degree slice sits at 40 * (120 - 60) /
            // 120 = 20.
            SliceTemperatureLine.Y1 = SliceTemperatureLineCanvas.Height * (maxTemp - slice.Temperature) / (maxTemp - minTemp);
            SliceTemperatureLine.Y2 = SliceTemperatureLine.Y1;
            SliceTemperatureLabel.Width = 16;
            SliceTemperatureLabel.Height = 16;
            if (RampLineBorder.Visibility == Visibility.Visible)
            {
                SliceRampLine.X1 = 0;
                SliceRampLine.X2 = RampLineBorder.Width + RampLineBorder.BorderThickness.Right;
                SliceRampLine.Y1 = SliceTemperatureLineCanvas.Height * (maxTemp - PreSliceInfo.Temperature) / (maxTemp - minTemp);
                SliceRampLine.Y2 = SliceTemperatureLine.Y1;
            }

            double left = SliceTemperatureLineCanvas.Width / 2 - Math.Max(SliceTemperatureLabel.Width, SliceTemperatureLabel.MinWidth) / 2;
            // The label's bottom edge sits directly on the line, with no gap.
            double bottom = SliceTemperatureLine.Y1;
            double top = bottom - SliceTemperatureLabel.Height;
            double right = SliceTemperatureLineCanvas.Width / 2 + Math.Max(SliceTemperatureLabel.Width, SliceTemperatureLabel.MinWidth) / 2;
            SliceTemperatureLabel.Margin = new Thickness(left, top, right, bottom);
        }
    }
}
