namespace ProtocolEditor
{
    using System.Collections.Generic;

    /// <summary>
    /// A segment: its slices, run Repeats times.
    /// </summary>
    public class ProtocolSegmentInfo
    {
        private List<ProtocolSliceInfo> slices = new List<ProtocolSliceInfo>();

        public string Name { get; set; }

        public int Repeats { get; set; }

        public List<ProtocolSliceInfo> Slices
        {
            get { return slices; }
        }
    }
}
