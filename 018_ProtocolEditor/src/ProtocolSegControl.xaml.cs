/*
 * Shows one segment's name and repeat count and builds one ProtocolSliceControl per slice, in
 * order; LoadSegment must run first, since it supplies the segment and the parent ProtocolControl
 * that every edit goes through. Focus on the name or repeats asks the parent to edit them, the
 * Change methods push accepted values back through UpdateSegmentInfo, and the delete and insert
 * commands call the parent's DeleteSegment and InsertSegment. The model segment is found by this
 * control's position in the parent's Segments list, so that list and CurrentProtocol.Segments must
 * stay in the same order. SetToActive marks the running segment and its repeat through a separate
 * bindable helper.
 */
namespace ProtocolEditor
{
    using Gen2Core;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// One segment of the protocol view: its name and repeats over the row of its slices.
    /// </summary>
    public partial class ProtocolSegControl : UserControl
    {
        /// <summary>
        /// Running state kept apart from the dependency properties; SetToActive writes it.
        /// </summary>
        private ProtocolSegControlHelper helper = new ProtocolSegControlHelper();
        /// <summary>
        /// Must be set before LoadSegment: it blanks the shown name and is copied to each slice
        /// control.
        /// </summary>
        private bool isThumnail;
        private ProtocolSegmentInfo segment;
        /// <summary>
        /// Set by LoadSegment; until then CanEdit is false.
        /// </summary>
        private ProtocolControl parentControl;
        private List<ProtocolSliceControl> slices = new List<ProtocolSliceControl>();
        public static readonly DependencyProperty SegmentnameProperty = DependencyProperty.Register("Segmentname", typeof(string), typeof(ProtocolSegControl), new UIPropertyMetadata(null));
        public static readonly DependencyProperty RepeatsProperty = DependencyProperty.Register("Repeats", typeof(int), typeof(ProtocolSegControl), new UIPropertyMetadata(0));
        private DelegateCommand deleteSegmentCommand;
        private DelegateCommand insertSegmentLeftCommand;
        private DelegateCommand insertSegmentRightCommand;

        public ProtocolSegControlHelper Helper
        {
            get { return helper; }
        }

        public bool IsThumnail
        {
            get { return isThumnail; }
            set { isThumnail = value; }
        }

        public ProtocolSegmentInfo Segment
        {
            get { return segment; }
        }

        public List<ProtocolSliceControl> Slices
        {
            get { return slices; }
        }

        public string Segmentname
        {
            get { return (string)GetValue(SegmentnameProperty); }
            set { SetValue(SegmentnameProperty, value); }
        }

        public int Repeats
        {
            get { return (int)GetValue(RepeatsProperty); }
            set { SetValue(RepeatsProperty, value); }
        }

        public DelegateCommand DeleteSegmentCommand
        {
            get
            {
                // Built on first access and reused; the second lambda reads CanEdit each time it
                // runs, so the command follows the parent's edit mode.
                if (deleteSegmentCommand == null)
                    deleteSegmentCommand = new DelegateCommand(DeleteSegment, () => CanEdit);
                return deleteSegmentCommand;
            }
        }

        public DelegateCommand InsertSegmentLeftCommand
        {
            get
            {
                if (insertSegmentLeftCommand == null)
                    insertSegmentLeftCommand = new DelegateCommand(() => InsertSegment(false), () => CanEdit);
                return insertSegmentLeftCommand;
            }
        }

        public DelegateCommand InsertSegmentRightCommand
        {
            get
            {
                if (insertSegmentRightCommand == null)
                    insertSegmentRightCommand = new DelegateCommand(() => InsertSegment(true), () => CanEdit);
                return insertSegmentRightCommand;
            }
        }

        public bool CanEdit
        {
            get { return parentControl != null && parentControl.IsEditMode; }
        }

        public ProtocolSegControl()
        {
            this.InitializeComponent();
            // Bindings in this control's XAML resolve against its own properties, such as
            // Segmentname, Repeats, Helper and the commands.
            this.DataContext = this;
        }

        /// <summary>
        /// Builds one slice control per slice. A slice ramps from the slice before it, which for
        /// the first slice of a segment is the last slice of the previous segment; only the very
        /// first slice of the protocol has none.
        /// </summary>
        public void LoadSegment(ProtocolSegmentInfo seg, bool isTheFirst, ProtocolSegmentInfo preSeg, ProtocolControl parentPcl)
        {
            segment = seg;
            parentControl = parentPcl;
            // A thumbnail shows no name, but it still shows the repeat count.
            Segmentname = isThumnail ? "" : seg.Name;
            Repeats = seg.Repeats;

            // Both lists are cleared, so LoadSegment can be called again to rebuild the row.
            slices.Clear();
            SliceItemPanel.Children.Clear();
            ProtocolSliceInfo pre = null;
            // Example: if the previous segment has slices A and B, this segment's first slice
            // ramps from B; if it is null or has no slices, pre stays null.
            if (preSeg != null && preSeg.Slices.Count > 0)
                pre = preSeg.Slices[preSeg.Slices.Count - 1];
            for (int i = 0; i < seg.Slices.Count; i++)
            {
                ProtocolSliceControl sc = new ProtocolSliceControl();
                sc.IsThumnail = isThumnail;
                // Only slice 0 of the segment marked isTheFirst is flagged as the protocol's first
                // slice.
                sc.LoadSlice(seg.Slices[i], isTheFirst && i == 0, pre, this, parentPcl);
                slices.Add(sc);
                SliceItemPanel.Children.Add(sc);
                // Advances pre, so slice i+1 ramps from slice i.
                pre = seg.Slices[i];
            }
        }

        public void SetToActive(bool mode, int pcrCycle)
        {
            // Cycle is written first, so when IsActive raises its change, Cycle already holds the
            // new repeat.
            helper.Cycle = pcrCycle;
            helper.IsActive = mode;
        }

        private int Index
        {
            // The position in the parent's control list doubles as the index into
            // CurrentProtocol.Segments, so the third control edits the third segment; it is -1 if
            // this control is not in the list.
            get { return parentControl.Segments.IndexOf(this); }
        }

        public void DeleteSegment()
        {
            // CanEdit is checked here too because these methods are public and can be called
            // without the command.
            if (CanEdit)
                parentControl.DeleteSegment(parentControl.CurrentProtocol.Segments[Index]);
        }

        public void InsertSegment(bool after)
        {
            if (CanEdit)
                parentControl.InsertSegment(parentControl.CurrentProtocol.Segments[Index], after);
        }

        private void SegmentName_GotFocus(object sender, RoutedEventArgs e)
        {
            // Mode 0 edits the name; the repeats handler below passes 1.
            parentControl.EditSegment(this, 0);
        }

        private void SegmentRepeats_GotFocus(object sender, RoutedEventArgs e)
        {
            parentControl.EditSegment(this, 1);
        }

        public void ChangeName(string newName)
        {
            // Case-sensitive comparison: changing only case (for example "pcr" to "PCR") counts as
            // a change; an equal name sends no update.
            if (string.Compare(newName, Segmentname, false) != 0)
            {
                Segmentname = newName;
                parentControl.UpdateSegmentInfo(parentControl.CurrentProtocol.Segments[Index], newName);
            }
        }

        public void ChangeRepeats(int newRepeats)
        {
            if (newRepeats != Repeats)
            {
                Repeats = newRepeats;
                parentControl.UpdateSegmentInfo(parentControl.CurrentProtocol.Segments[Index], newRepeats);
            }
        }

        public void ChangeAll(string newName, int newRepeats)
        {
            // One call carries both values if either differs; for example, repeats 3 to 5 with the
            // same name still sends the name.
            if (newRepeats != Repeats || string.Compare(newName, Segmentname, false) != 0)
            {
                Segmentname = newName;
                Repeats = newRepeats;
                parentControl.UpdateSegmentInfo(parentControl.CurrentProtocol.Segments[Index], newName, newRepeats);
            }
        }

        /// <summary>
        /// IsActive marks the running segment, Cycle its current repeat.
        /// </summary>
        public class ProtocolSegControlHelper : ObservableObject
        {
            private bool isActive;
            private int cycle;

            public bool IsActive
            {
                get { return isActive; }
                set
                {
                    // Raises the change on every set, even when the value is unchanged.
                    isActive = value;
                    RaisePropertyChanged("IsActive");
                }
            }

            public int Cycle
            {
                get { return cycle; }
                set
                {
                    cycle = value;
                    RaisePropertyChanged("Cycle");
                }
            }
        }
    }
}
