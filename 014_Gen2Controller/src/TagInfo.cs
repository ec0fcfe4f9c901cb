/*
 * A tree node that groups protocols by tag. Each TagInfo has a name, its own ProtocolInfo list,
 * and child tags in SubTags.
 */
using System.Collections.Generic;
using ProtocolEditor;

namespace Gen2Controller
{
    public class TagInfo
    {
        private string name;
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public List<ProtocolInfo> Protocols
        {
            get
            {
                return protocols;
            }

            set
            {
                protocols = value;
            }
        }

        /// <summary>
        /// Starts empty and never null, so walking the tree needs no null checks here.
        /// </summary>
        public List<TagInfo> SubTags = new List<TagInfo>();

        private List<ProtocolInfo> protocols = new List<ProtocolInfo>();
    }
}
