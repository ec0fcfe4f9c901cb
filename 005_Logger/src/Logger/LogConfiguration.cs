/*
 * XmlSerializer shapes for the log configuration file. LoadConfiguration reads them and
 * SaveConfiguration fills them; each public field maps to an XML element.
 */
using System.Collections.Generic;

namespace Logger
{
    public class LogContextConfiguration
    {
        public string Name;
        /// <summary>
        /// "*" stands for any thread; every other entry is a thread name.
        /// </summary>
        public List<string> ThreadActivations = new List<string>();
    }

    public class LogConfiguration
    {
        /// <summary>
        /// Holds a LogEventLevel member name, which LoadConfiguration parses case-sensitively.
        /// </summary>
        public string Level;
        public bool GenerateSourceInfo;
        public List<LogContextConfiguration> Contexts = new List<LogContextConfiguration>();
        public List<LogWriterConfiguration> Writers = new List<LogWriterConfiguration>();
    }

    public class LogWriterConfiguration
    {
        public string WriterType;
        public LogWriterConfigurationTrigger ConfigurationTrigger;
        public ConfigurationDictionary Configurations;
        public List<LogActivationConfiguration> ActivationSections = new List<LogActivationConfiguration>();
        public List<string> ThreadActivations = new List<string>();
    }

    public class LogActivationConfiguration
    {
        public string Name;
    }
}
