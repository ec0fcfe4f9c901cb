using System;

namespace Logger
{
    /// <summary>
    /// Arguments to help process the configuration
    /// </summary>
    public class ProcessConfigurationArgs : EventArgs
    {
        private ConfigurationDictionary configuration;
        private ConfigurationDictionary processedConfiguration;

        /// <summary>
        /// Configuration to process
        /// </summary>
        public ConfigurationDictionary Configuration
        {
            get { return configuration; }
            // This is the writer's raw settings dictionary. Handlers should produce a new
            // dictionary rather than edit it in place.
            set { configuration = value; }
        }

        /// <summary>
        /// Processed configuration.  Leave this null if you did not process the dictionary
        /// </summary>
        public ConfigurationDictionary ProcessedConfiguration
        {
            // Null means unprocessed, and the raw Configuration is used for tag expansion.
            get { return processedConfiguration; }
            set { processedConfiguration = value; }
        }
    }

}
