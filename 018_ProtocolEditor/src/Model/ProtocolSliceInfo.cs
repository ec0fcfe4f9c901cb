namespace ProtocolEditor
{
    /// <summary>
    /// One slice of a segment: hold Temperature for Duration.
    /// </summary>
    public class ProtocolSliceInfo
    {
        public string Name { get; set; }

        public int Duration { get; set; }

        public double Temperature { get; set; }

        public ProtocolRampRate RampRate { get; set; }
    }
}
