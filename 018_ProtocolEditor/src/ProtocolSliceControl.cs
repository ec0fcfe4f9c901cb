/*
 * Renders one slice of a protocol segment as a bar whose horizontal line height shows the slice
 * temperature on a 0 to 120 scale, optionally preceded by a narrow ramp line rising or falling
 * from the previous slice's temperature. LoadSlice must run first: it copies name, duration and
 * temperature into the bound dependency properties, sets the width from the parent control, and
 * stores the parent segment, parent control and previous slice that Refresh and the edit methods
 * read later. Refresh re-lays out the child elements on every render size change. Each edit finds
 * this slice's model by its index in the parent segment's Slices and that segment's index in the
 * parent control's Segments, then hands the matching CurrentProtocol objects to the parent
 * control. Those view lists must therefore stay aligned index for index with the protocol's
 * segments and slices.
 */
namespace ProtocolEditor
{
    using Gen2Core;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public partial class ProtocolSliceControl : UserControl
    {
        /// <summary>
        /// Holds the IsActive flag with change notification so bindings can follow it; SetToActive
        /// writes it.
        /// </summary>
        private ProtocolSliceControlHelper helper = new ProtocolSliceControlHelper();
        private bool highlight;
        private bool isFirstSlice = true;
        private bool isLoading;
        private bool isThumnail;
        /// <summary>
        /// Together with minTemp this defines the temperature range mapped onto the canvas height:
        /// maxTemp lands at the top (y = 0) and minTemp at the bottom.
        /// </summary>
        private double maxTemp = 120.0;
        private double minTemp;
        private ProtocolSliceInfo slice;
        private ProtocolSegControl parentSeg;
        private ProtocolControl parentControl;
        /// <summary>
        /// Previous slice in the protocol, used only as the starting height of the ramp line;
        /// Refresh reads it whenever the ramp border is visible.
        /// </summary>
        private ProtocolSliceInfo PreSliceInfo;
        public static readonly DependencyProperty SlicenameProperty = DependencyProperty.Register("Slicename", typeof(string), typeof(ProtocolSliceControl), new UIPropertyMetadata(null));
        /// <summary>
        /// Bounds applied by the SliceWidth setter to non-thumbnail slices (10 to 300).
        /// </summary>
        private double sliceMaxWidth = 300.0;
        private double sliceMinWidth = 10.0;
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(int), typeof(ProtocolSliceControl), new UIPropertyMetadata(0));
        public static readonly DependencyProperty TemperatureProperty = DependencyProperty.Register("Temperature", typeof(double), typeof(ProtocolSliceControl), new UIPropertyMetadata(0.0));
        /// <summary>
        /// Default width until LoadSlice replaces it with the parent control's computed slice
        /// width.
        /// </summary>
        private double sliceWidth = 200.0;
        private double temperatureLineY1;
        private double temperatureLineY2;
        private double temperatureLineX1;
        private double temperatureLineX2;
        private DelegateCommand deleteSliceCommand;
        private DelegateCommand insertSliceLeftCommand;
        private DelegateCommand insertSliceRightCommand;

        public ProtocolSliceControlHelper Helper
        {
            get
            {
                return this.helper;
            }
        }

        public bool IsFirstSlice
        {
            get { return isFirstSlice; }
            set { isFirstSlice = value; }
        }

        public bool Highlight
        {
            get { return highlight; }
            set { highlight = value; }
        }

        public ProtocolSliceInfo Slice
        {
            get { return slice; }
            set { slice = value; }
        }

        public ProtocolSegControl ParentSegment
        {
            get { return parentSeg; }
        }

        public ProtocolControl ParentControl
        {
            get { return parentControl; }
        }

        public bool IsThumnail
        {
            get { return isThumnail; }
            set { isThumnail = value; }
        }

        public string Slicename
        {
            get { return (string)GetValue(SlicenameProperty); }
            set { SetValue(SlicenameProperty, value); }
        }

        public int Duration
        {
            get { return (int)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public double Temperature
        {
            get { return (double)GetValue(TemperatureProperty); }
            set { SetValue(TemperatureProperty, value); }
        }

        public double TemperatureLineY1
        {
            get { return temperatureLineY1; }
            set { temperatureLineY1 = value; }
        }

        public double TemperatureLineY2
        {
            get { return temperatureLineY2; }
            set { temperatureLineY2 = value; }
        }

        public double TemperatureLineX1
        {
            get { return temperatureLineX1; }
            set { temperatureLineX1 = value; }
        }

        public double TemperatureLineX2
        {
            get { return temperatureLineX2; }
            set { temperatureLineX2 = value; }
        }

        /// <summary>
        /// The setter clamps the value to 10..300 unless the slice is a thumbnail, so isThumnail
        /// must be set before assigning. For example 5 becomes 10 and 350 becomes 300, while a
        /// thumbnail keeps 5.
        /// </summary>
        public double SliceWidth
        {
            get { return sliceWidth; }
            set 
            { 
                sliceWidth = value;
                if (!isThumnail)
                {
                    if (sliceWidth < sliceMinWidth) sliceWidth = sliceMinWidth;
                    if (sliceWidth > sliceMaxWidth) sliceWidth = sliceMaxWidth;
                }
            }
        }

        /// <summary>
        /// Created once on first access. CanExecute reads ParentControl.IsEditMode, so it needs
        /// LoadSlice to have set the parent control.
        /// </summary>
        public DelegateCommand DeleteSliceCommand
        {
            get
            {
                if (deleteSliceCommand == null)
                    deleteSliceCommand = new DelegateCommand(DeleteSlice, () => CanDelete);

                return deleteSliceCommand;
            }
        }
        public DelegateCommand InsertSliceLeftCommand
        {
            get
            {
                if (insertSliceLeftCommand == null)
                    insertSliceLeftCommand = new DelegateCommand(InsertSliceLeft, () => CanInsert);

                return insertSliceLeftCommand;
            }
        }

        public DelegateCommand InsertSliceRightCommand
        {
            get
            {
                if (insertSliceRightCommand == null)
                    insertSliceRightCommand = new DelegateCommand(InsertSliceRight, () => CanInsert);

                return insertSliceRightCommand;
            }
        }

        /// <summary>
        /// The control is its own DataContext, so its XAML binds directly to Slicename, Duration,
        /// Temperature and Helper.
        /// </summary>
        public ProtocolSliceControl()
        {
            this.InitializeComponent();
            this.DataContext = this;
        }

        public void SetToActive(bool mode)
        {
            helper.IsActive = mode;
        }

        /// <summary>
        /// Converts view positions into model indexes. If this is the third slice control in the
        /// second segment control, sindex is 2 and index is 1, so
        /// CurrentProtocol.Segments[1].Slices[2] is deleted. Nothing happens before LoadSlice or
        /// outside edit mode.
        /// </summary>
        public void DeleteSlice()
        {
            if (this.parentControl != null)
            {
                if (this.parentControl.IsEditMode)
                {
                    int sindex = this.parentSeg.Slices.IndexOf(this);
                    int index = this.parentControl.Segments.IndexOf(parentSeg);
                    this.parentControl.DeleteSlice(this.parentControl.CurrentProtocol.Segments[index], this.parentControl.CurrentProtocol.Segments[index].Slices[sindex]);
                }
            }
        }

        public bool CanDelete
        {
            get
            {
                return ParentControl.IsEditMode;
            }
        }

        /// <summary>
        /// Same index lookup as DeleteSlice. It passes false as InsertSlice's last argument, where
        /// InsertSliceRight passes true.
        /// </summary>
        public void InsertSliceLeft()
        {
            if (this.parentControl != null)
            {
                if (this.parentControl.IsEditMode)
                {
                    int sindex = this.parentSeg.Slices.IndexOf(this);
                    int index = this.parentControl.Segments.IndexOf(parentSeg);
                    this.parentControl.InsertSlice(this.parentControl.CurrentProtocol.Segments[index], this.parentControl.CurrentProtocol.Segments[index].Slices[sindex], false);
                }
            }
        }

        /// <summary>
        /// Same as InsertSliceLeft with true as the last argument. It reads parentControl directly,
        /// so LoadSlice must have run.
        /// </summary>
        public void InsertSliceRight()
        {
            if (this.parentControl.IsEditMode)
            {
                int sindex = this.parentSeg.Slices.IndexOf(this);
                int index = this.parentControl.Segments.IndexOf(parentSeg);
                this.parentControl.InsertSlice(this.parentControl.CurrentProtocol.Segments[index], this.parentControl.CurrentProtocol.Segments[index].Slices[sindex], true);
            }
        }

        public bool CanInsert
        {
            get
            {
                return ParentControl.IsEditMode;
            }
        }

        /// <summary>
        /// Sizes every child from sliceWidth and the parent segment's item panel height, so
        /// parentSeg and slice must already be set by LoadSlice.
        /// </summary>
        public void Refresh()
        {
            //width
            this.Width = this.sliceWidth;
            this.Height = parentSeg.SliceItemPanel.ActualHeight;

            // The stroke thickness is subtracted so the outline is drawn inside the control's
            // bounds.
            SliceRect.Height = this.Height - SliceRect.StrokeThickness;
            SliceRect.Width = this.Width - SliceRect.StrokeThickness;

            if (RampLineBorder.Visibility == Visibility.Visible)
            {
                // The ramp takes about one eleventh of the slice width, held between
                // RampBorder.MinHeight and RampBorder.MaxWidth. A 110-wide slice gives 10 before
                // those bounds apply.
                RampLineBorder.Width = Math.Max(Math.Min(this.Width / 11, RampBorder.MaxWidth), RampBorder.MinHeight);
                RampLineBorder.Height = this.Height;
            }

            // The temperature canvas gets the width left after the ramp. When the ramp is hidden,
            // LoadSlice set its width to 0, so the canvas spans the whole slice.
            SliceTemperatureLineCanvas.Width = this.Width - RampLineBorder.Width;
            // Fixes the canvas's current laid-out height as its explicit height; the line math
            // below uses it.
            SliceTemperatureLineCanvas.Height = SliceTemperatureLineCanvas.ActualHeight;

            SliceTemperatureRect.Width = SliceTemperatureLineCanvas.Width - SliceTemperatureRect.StrokeThickness;
            SliceTemperatureRect.Height = SliceTemperatureLineCanvas.Height - SliceTemperatureRect.StrokeThickness;

            SliceTemperatureLine.X1 = 0;
            SliceTemperatureLine.X2 = SliceTemperatureLineCanvas.Width;
            // Linear mapping from temperature to y. With canvas height 120 and range 0..120, a
            // 90-degree slice gives 120 * (120 - 90) / 120 = 30. A temperature outside the range
            // lands outside the canvas.
            SliceTemperatureLine.Y1 = SliceTemperatureLineCanvas.Height * (maxTemp - slice.Temperature) / (maxTemp - minTemp);
            SliceTemperatureLine.Y2 = SliceTemperatureLine.Y1;

            if (RampLineBorder.Visibility == Visibility.Visible)
            {
                // The ramp runs from the previous slice's height at its left edge to this slice's
                // line height at the right edge of the ramp border, including its right border
                // thickness, so it meets the start of the flat line.
                SliceRampLine.X1 = 0;
                SliceRampLine.X2 = RampLineBorder.Width + RampLineBorder.BorderThickness.Right;
                SliceRampLine.Y1 = SliceTemperatureLineCanvas.Height * (maxTemp - PreSliceInfo.Temperature) / (maxTemp - minTemp);
                SliceRampLine.Y2 = SliceTemperatureLine.Y1;
            }

            // Centers the label horizontally over the canvas and places its bottom 3 units above
            // the line. The label width is the larger of its measured width and MinWidth; for
            // example, a 180-wide canvas and a 40-wide label give left 70 and right 110.
            double left = SliceTemperatureLineCanvas.Width / 2- Math.Max(SliceTemperatureLabel.ActualWidth,SliceTemperatureLabel.MinWidth) / 2;
            double bottom = SliceTemperatureLine.Y1 - 3;
            double top = bottom - SliceTemperatureLabel.ActualHeight;
            double right = SliceTemperatureLineCanvas.Width / 2 + Math.Max(SliceTemperatureLabel.ActualWidth, SliceTemperatureLabel.MinWidth) / 2;
            SliceTemperatureLabel.Margin = new Thickness(left, top, right, bottom);
        }

        /// <summary>
        /// Thumbnail mode blanks the name, zeroes the duration and uses font size 8; otherwise name
        /// and duration are copied and the font is 11. The ramp is hidden for the first slice or
        /// when no previous slice is given. It returns true in every case.
        /// </summary>
        public bool LoadSlice(ProtocolSliceInfo slice, bool isTheFirst, 
            ProtocolSliceInfo preSliceInfo, ProtocolSegControl segctrl, ProtocolControl parentPcl)
        {
            this.Slice = slice;

            isLoading = true;
            // Assigned through the property, so the width passes through the 10..300 clamp for
            // non-thumbnail slices.
            this.SliceWidth = parentPcl.CalSliceWidth;
            if (isThumnail)
            {
                Slicename ="";
                Duration = 0;
                Temperature = slice.Temperature;
                this.SliceTemperatureLabel.FontSize = 8;
            }
            else
            {
                Slicename = slice.Name;
                Duration = slice.Duration;
                Temperature = slice.Temperature;
                this.SliceTemperatureLabel.FontSize = 11;
            }

            IsFirstSlice = isTheFirst;
            if (IsFirstSlice || preSliceInfo == null)
            {
                RampLineBorder.Visibility = Visibility.Hidden;
                // A zero width makes Refresh give the temperature canvas the slice's full width.
                RampLineBorder.Width = 0;
            }
            else
            {
                RampLineBorder.Visibility = Visibility.Visible;
            }
            parentSeg = segctrl;
            parentControl = parentPcl;
            PreSliceInfo = preSliceInfo;
            isLoading = false;
            return true;
        }

        /// <summary>
        /// Runs after the base handler so layout reflects the new size; Refresh depends on state
        /// set by LoadSlice.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            Refresh();
        }

        /// <summary>
        /// The numeric argument tells EditSlice which field is being edited: 0 for the name (with
        /// no element passed), 1 for temperature and 2 for duration.
        /// </summary>
        private void SliceName_GotFocus(object sender, RoutedEventArgs e)
        {
            parentControl.EditSlice(this, 0, null);
        }

        /// <summary>
        /// Uses a case-sensitive comparison, so only a real change updates the bound name and is
        /// pushed through the string overload of UpdateSliceInfo.
        /// </summary>
        public void ChangeName(string newName)
        {
            if (string.Compare(newName, Slicename,false)!=0)
            {
                Slicename = newName;
                int sindex = this.parentSeg.Slices.IndexOf(this);
                int index = this.parentControl.Segments.IndexOf(parentSeg);
                parentControl.UpdateSliceInfo(
                    parentControl.CurrentProtocol.Segments[index],
                    parentControl.CurrentProtocol.Segments[index].Slices[sindex],
                    newName);
            }
        }

        private void SliceTemperatureLabel_GotFocus(object sender, RoutedEventArgs e)
        {
            parentControl.EditSlice(this, 1, SliceTemperatureLabel);
        }

        /// <summary>
        /// Exact double comparison; any different value is stored locally and sent through the
        /// double overload of UpdateSliceInfo.
        /// </summary>
        public void ChangeTemperature(double newTemp)
        {
            if (newTemp != Temperature)
            {
                Temperature = newTemp;
                int sindex = this.parentSeg.Slices.IndexOf(this);
                int index = this.parentControl.Segments.IndexOf(parentSeg);
                parentControl.UpdateSliceInfo(
                    parentControl.CurrentProtocol.Segments[index],
                    parentControl.CurrentProtocol.Segments[index].Slices[sindex],
                    newTemp);
            }
        }

        private void SliceDuration_GotFocus(object sender, RoutedEventArgs e)
        {
            parentControl.EditSlice(this, 2, SliceDuration);
        }

        /// <summary>
        /// Only a changed duration is stored and sent through the int overload of UpdateSliceInfo.
        /// </summary>
        public void ChangeDuration(int newDuration)
        {
            if (newDuration != Duration)
            {
                Duration = newDuration;
                int sindex = this.parentSeg.Slices.IndexOf(this);
                int index = this.parentControl.Segments.IndexOf(parentSeg);
                parentControl.UpdateSliceInfo(
                    parentControl.CurrentProtocol.Segments[index],
                    parentControl.CurrentProtocol.Segments[index].Slices[sindex],
                    newDuration);
            }
        }

        /// <summary>
        /// A difference in any of the three values triggers the update. Duration is set locally and
        /// all three values go to the combined UpdateSliceInfo overload.
        /// </summary>
        public void ChangeAll(string newName,int newDuration,double newTemp)
        {
            if (newDuration != Duration ||
                newTemp != Temperature ||
                string.Compare(newName,Slicename,false)!=0)
            {
                Duration = newDuration;
                int sindex = this.parentSeg.Slices.IndexOf(this);
                int index = this.parentControl.Segments.IndexOf(parentSeg);
                parentControl.UpdateSliceInfo(
                    parentControl.CurrentProtocol.Segments[index],
                    parentControl.CurrentProtocol.Segments[index].Slices[sindex],
                    newName, newDuration,
                    newTemp);
            }
        }

        /// <summary>
        /// Raises IsActive change notification on every set, including one that assigns the same
        /// value.
        /// </summary>
        public class ProtocolSliceControlHelper : ObservableObject
        {
            private bool isActive ;
            public bool IsActive
            {
                get { return isActive; }
                set 
                { 
                    isActive = value;
                    RaisePropertyChanged("IsActive");
                }
            }
        }
    }
}
