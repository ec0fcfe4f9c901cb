namespace ProtocolEditor
{
    using System;

    /// <summary>
    /// Asks the host to edit a name; Content is the current text.
    /// </summary>
    public class ProtocolTextEditEventArgs : EventArgs
    {
        public string Content { get; set; }
    }

    /// <summary>
    /// Asks the host to edit a number. Mode 1 is a temperature (or a segment's repeats), 2 a
    /// duration; Element is the control being edited, when there is one.
    /// </summary>
    public class ProtocolNumEditEventArgs : EventArgs
    {
        public double Number { get; set; }

        public int Mode { get; set; }

        public object Element { get; set; }
    }

    /// <summary>
    /// Asks the host to confirm an operation on a segment or slice.
    /// </summary>
    public class ProtocolOperateConfirmEventArgs : EventArgs
    {
        public string Content { get; set; }

        public ProtocolSegmentInfo Segment { get; set; }

        public ProtocolSliceInfo Slice { get; set; }
    }
}
