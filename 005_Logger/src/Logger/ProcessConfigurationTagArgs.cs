using System;

namespace Logger
{
    /// <summary>
    /// Arguments to help process a tag in the configuration
    /// </summary>
    public class ProcessConfigurationTagArgs : EventArgs
    {
        private string key;
        private string tag;
        private string format;
        private string tagValue;

        /// <summary>
        /// Key associated with the format tag
        /// </summary>
        public string Key
        {
            get { return key; }
            set { key = value; }
        }

        /// <summary>
        /// Format tag detected
        /// </summary>
        public string Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        /// <summary>
        /// Optional format argument associated with the tag
        /// </summary>
        public string Format
        {
            get { return format; }
            set { format = value; }
        }

        /// <summary>
        /// Tag value - Null means the tag was not processed
        /// </summary>
        public string TagValue
        {
            // Setting any non-null value, including an empty string, suppresses the built-in tag
            // handling.
            get { return tagValue; }
            set { tagValue = value; }
        }

        /// <summary>
        /// Determines if the tags match
        /// </summary>
        /// <param name="tagName"></param>
        public bool Match(string tagName)
        {
            // This is a case-insensitive comparison using the current culture. Tag is already
            // lowercase invariant when it is passed to handlers.
            return (string.Compare(tagName, tag, true) == 0);
        }
    }
}
