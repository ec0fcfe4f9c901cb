namespace ProtocolEditor
{
    using System;

    /// <summary>
    /// A thermal protocol as it is listed, edited and run.
    /// </summary>
    public class Protocol : ProtocolInfo
    {
        public Protocol()
        {
        }

        /// <summary>
        /// A protocol made by name has no file yet.
        /// </summary>
        public Protocol(string name)
        {
            Name = name;
            IsNewlyCreated = true;
        }

        public bool IsNewlyCreated { get; set; }

        public bool IsExternal { get; set; }

        public DateTime CreatedDateTime { get; set; }

        public DateTime ModifiedDateTime { get; set; }

        /// <summary>
        /// null when the protocol holds no temperature at its end.
        /// </summary>
        public decimal? HoldingTemperature { get; set; }

        /// <summary>
        /// The segment and slice an operation (such as a delete) is about.
        /// </summary>
        public ProtocolSegmentInfo CurrentSegment { get; set; }

        public ProtocolSliceInfo CurrentSlice { get; set; }

        /// <summary>
        /// The view shown for this protocol in lists (set by the UI).
        /// </summary>
        public object Thumbnail { get; set; }

        /// <summary>
        /// A copy with its own segments and slices; ramp rates are shared.
        /// </summary>
        public Protocol Clone()
        {
            Protocol p = new Protocol();
            p.Filename = Filename;
            p.Name = Name;
            p.TechSupportOnly = TechSupportOnly;
            p.Description = Description;
            p.Tags.AddRange(Tags);
            p.SubTags.AddRange(SubTags);
            p.RampRate = RampRate;
            p.IsNewlyCreated = IsNewlyCreated;
            p.IsExternal = IsExternal;
            p.CreatedDateTime = CreatedDateTime;
            p.ModifiedDateTime = ModifiedDateTime;
            p.HoldingTemperature = HoldingTemperature;
            foreach (ProtocolSegmentInfo seg in Segments)
            {
                ProtocolSegmentInfo s = new ProtocolSegmentInfo();
                s.Name = seg.Name;
                s.Repeats = seg.Repeats;
                foreach (ProtocolSliceInfo slice in seg.Slices)
                {
                    s.Slices.Add(new ProtocolSliceInfo()
                    {
                        Name = slice.Name,
                        Duration = slice.Duration,
                        Temperature = slice.Temperature,
                        RampRate = slice.RampRate
                    });
                }
                p.Segments.Add(s);
            }
            return p;
        }
    }
}
