/*
 * Holds a protocol's descriptive data and its ordered segments; the three collections have no
 * setters, so callers change the same list instances that the object keeps for its lifetime.
 */
namespace ProtocolEditor
{
    using System.Collections.Generic;

    /// <summary>
    /// What is known of a thermal protocol: its file, name, tags and segments.
    /// </summary>
    public class ProtocolInfo
    {
        /// <summary>
        /// Created with the object, so Tags, SubTags and Segments are never null and start empty.
        /// </summary>
        private List<string> tags = new List<string>();
        private List<string> subTags = new List<string>();
        private List<ProtocolSegmentInfo> segments = new List<ProtocolSegmentInfo>();

        public string Filename { get; set; }

        public string Name { get; set; }

        public bool TechSupportOnly { get; set; }

        public string Description { get; set; }

        public List<string> Tags
        {
            get { return tags; }
        }

        public List<string> SubTags
        {
            get { return subTags; }
        }

        public List<ProtocolSegmentInfo> Segments
        {
            get { return segments; }
        }

        public ProtocolRampRate RampRate { get; set; }
    }
}
