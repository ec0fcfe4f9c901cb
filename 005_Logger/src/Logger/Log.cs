/*
 * Routes log events from the static Append, AppendError and AppendHeader calls through one
 * process-wide instance created in the static constructor. Write filters each event by level,
 * attaches the contexts that match the calling thread and hands the event to every open, active
 * writer. Writers and contexts come from an XML configuration, read and written with
 * XmlSerializer, or are added directly. A stack of named activation sections decides which writers
 * are live: entering or leaving a section re-checks each writer against the newest section and
 * opens, reopens or switches it off. Before a writer opens, its configuration values pass through
 * optional handlers and %% tag substitution. The Append, Write, Flush and header methods catch and
 * discard exceptions, so logging failures do not reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;

namespace Logger
{
    /// <summary>
    /// Delegate to handle Logging Configuration processing
    /// </summary>
    /// <param name="writer">The writer which is being configured</param>
    /// <param name="args">Arguments to identify the configuration line to process</param>
    public delegate void ProcessConfigurationHandler(LogWriter writer, ProcessConfigurationArgs args);

    /// <summary>
    /// Delegate to handle standard tag processing for logging
    /// </summary>
    /// <param name="writer">The writer being configured</param>
    /// <param name="args">Arguments to identify the tag and format</param>
    public delegate void ProcessConfigurationTagHandler(LogWriter writer, ProcessConfigurationTagArgs args);

    /// <summary>
    /// Entry point for Logging.
    /// </summary>
    public class Log
    {
        /// <summary>
        /// Defines a header separator. This is used in headers to identify a new section of information
        /// </summary>
        public class HeaderSeparatorClass
        {        
        }

        /// <summary>
        /// Matches %%name%% or %%name:format%% tags and ignores spaces just inside the delimiters.
        /// Group 1 holds the text between the delimiters, which may not contain angle brackets.
        /// Each instance builds it once, in its constructor.
        /// </summary>
        private System.Text.RegularExpressions.Regex tagRegex;
        /// <summary>
        /// Opening and closing tag markers. Both are spliced into the tag pattern, so changing them
        /// changes which configuration text counts as a tag.
        /// </summary>
        private static string[] tagDelimiters = { "%%", "%%" };
        /// <summary>
        /// Shared zero-length content array that overloads without content pass to Write, so no
        /// array is allocated per call.
        /// </summary>
        private static object[] emptyArgs = new object[0];
        /// <summary>
        /// Assigned in the static constructor. Every static Append, AppendError and AppendHeader
        /// call, and ActiveContext, goes through this instance.
        /// </summary>
        private static Log activeLog;
        /// <summary>
        /// Collects the name of every Error-level event across the process, each one preceded by a
        /// newline. It starts as null and is appended to even when the level filter drops the
        /// event.
        /// </summary>
        private static string errors;

        /// <summary>
        /// Contains any error messages for this log
        /// </summary>
        public static string Errors
        {
            get { return errors; }
        }
        /// <summary>
        /// The current log which is active
        /// </summary>
        public static Log ActiveLog
        {
            get { return activeLog; }
        }

        /// <summary>
        /// List of writers within this log
        /// </summary>
        public List<LogWriter> Writers
        {
            get { return writers; }
        }

        /// <summary>
        /// Retrieves the writers of the ActiveLog
        /// </summary>
        public static List<LogWriter> ActiveWriters
        {
            get { return ActiveLog.Writers; }
        }

        /// <summary>
        /// Header separator used to indicate that a line of content only contains that particular line
        /// </summary>
        public static HeaderSeparatorClass HeaderSeparator = new HeaderSeparatorClass();

        /// <summary>
        /// When true, each static Append and AppendError overload captures its caller's file,
        /// method, line and column from a StackFrame and passes them as the event's source.
        /// </summary>
        private bool generateSourceInfo;
        /// <summary>
        /// Time of the most recent event that passed the level filter in Write.
        /// </summary>
        private DateTime lastEventTime = DateTime.Now;

        /// <summary>
        /// Write, WriteHeader and the activation-section methods lock this list while they iterate
        /// it.
        /// </summary>
        private List<LogWriter> writers = new List<LogWriter>();
        /// <summary>
        /// Stack of activation section names in the order they were entered. CheckWriterActivation
        /// tests writers only against the last entry. Names are unique because
        /// EnterActivationSection ignores a name that is already present.
        /// </summary>
        private List<string> activations = new List<string>();
        /// <summary>
        /// Every context whose thread list matches is attached to each event. Order matters for
        /// ActiveContext, which returns only the first match.
        /// </summary>
        private List<LogContext> contexts = new List<LogContext>();

        /// <summary>
        /// Write drops events whose level compares greater than this value.
        /// </summary>
        private LogEventLevel level = LogEventLevel.Information;

        private bool asynchronous;

        /// <summary>
        /// DoProcessConfiguration invokes this before tag substitution. It is null while nobody is
        /// subscribed.
        /// </summary>
        private ProcessConfigurationHandler processConfiguration;

        /// <summary>
        /// Event to handle processing of Configurations.
        /// </summary>
        public event ProcessConfigurationHandler ProcessConfiguration
        {
            // Lock-free subscribe: read the current delegate, build the combined one, and publish
            // it only if no other thread has changed the field in the meantime. Otherwise the loop
            // retries, so concurrent subscriptions are not lost.
            add
            {
                do
                {
                    ProcessConfigurationHandler handler = processConfiguration;
                    ProcessConfigurationHandler handler2 = (ProcessConfigurationHandler)System.Delegate.Combine(handler, value);
                    if (System.Threading.Interlocked.CompareExchange<ProcessConfigurationHandler>(ref processConfiguration, handler2, handler) == handler)
                    {
                        return;
                    }
                }
                while (true);
            }
            // Uses the same compare-and-swap retry as add, but with Delegate.Remove. Removing a
            // handler that was never added leaves the delegate unchanged, and the swap still
            // succeeds.
            remove
            {
                do
                {
                    ProcessConfigurationHandler handler = processConfiguration;
                    ProcessConfigurationHandler handler2 = (ProcessConfigurationHandler)System.Delegate.Remove(handler, value);
                    if (System.Threading.Interlocked.CompareExchange<ProcessConfigurationHandler>(ref processConfiguration, handler2, handler) == handler)
                    {
                        return;
                    }
                }
                while (true);
            }
        }

        /// <summary>
        /// Invoked once for each tag that DoProcessConfiguration finds. A handler can supply
        /// TagValue to take precedence over the built-in tags.
        /// </summary>
        private ProcessConfigurationTagHandler processConfigurationTag;

        /// <summary>
        /// Event to process Configuration tag.
        /// </summary>
        public event ProcessConfigurationTagHandler ProcessConfigurationTag
        {
            // Uses the same compare-and-swap retry loop as the ProcessConfiguration accessors.
            add
            {
                do
                {
                    ProcessConfigurationTagHandler handler = processConfigurationTag;
                    ProcessConfigurationTagHandler handler2 = (ProcessConfigurationTagHandler)System.Delegate.Combine(handler, value);
                    if (System.Threading.Interlocked.CompareExchange<ProcessConfigurationTagHandler>(ref processConfigurationTag, handler2, handler) == handler)
                    {
                        return;
                    }
                }
                while (true);
            }
            remove
            {
                do
                {
                    ProcessConfigurationTagHandler handler = processConfigurationTag;
                    ProcessConfigurationTagHandler handler2 = (ProcessConfigurationTagHandler)System.Delegate.Remove(handler, value);
                    if (System.Threading.Interlocked.CompareExchange<ProcessConfigurationTagHandler>(ref processConfigurationTag, handler2, handler) == handler)
                    {
                        return;
                    }
                }
                while (true);
            }
        }
        
        /// <summary>
        /// Creates the shared instance before any static member is used, so the static Append
        /// methods always have an instance to write to.
        /// </summary>
        static Log()
        {
            activeLog = new Log();
            
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Log()
        {
            // With the %% markers the pattern is a lazy capture between optional spaces. For
            // example, "%% date : yyyy %%" yields group 1 "date : yyyy". DoProcessConfiguration
            // later splits and trims the tag and format.
            tagRegex = new System.Text.RegularExpressions.Regex(
                string.Format("{0}\\s*([^<>]+?)\\s*{1}", tagDelimiters[0], tagDelimiters[1]),
                System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace
                );
        }

        /// <summary>
        /// Starts logging.  Once activated, it will need to be stopped.
        /// </summary>
        public void Start()
        {
            // Enters the "None" section on the shared instance, not necessarily on this one, which
            // opens writers that list that section. A second Start has no effect because the name
            // is already on the stack.
            ActiveLog.EnterActivationSection(KnownLogActivations.None);
        }

        /// <summary>
        /// Stops logging and closes the logs
        /// </summary>
        public void Stop()
        {
            // Leaves the "None" section on the shared instance. It then closes this instance's
            // open writers directly, whatever other sections are still entered.
            ActiveLog.ExitActivationSection(KnownLogActivations.None);

            foreach (LogWriter writer in writers)
            {
                // With IsGlobalActive cleared, later Write and WriteHeader calls skip this writer.
                writer.IsGlobalActive = false;
                if (writer.IsOpen)
                {
                    writer.Flush();
                    writer.Close();
                }
            }
        }
        /// <summary>
        /// Loads and configures the Log from a file
        /// </summary>
        /// <param name="path">Location of the configuration file</param>
        public void LoadConfiguration(string path)
        {
            // FileMode.Open throws if the file does not exist, and that exception goes to the
            // caller.
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                // Parse or configuration failures close the stream and are rethrown to the caller.
                try
                {
                    LoadConfiguration(stream);
                }
                catch (Exception e)
                {
                    stream.Close();
                    throw e;
                }
                
                stream.Close();
            }
        }

        /// <summary>
        /// Loads and configures the Log from a string
        /// </summary>
        /// <param name="content">A string containing the content</param>
        public void LoadConfigurationFromString(string content)
        {
            // Writes the text with the StreamWriter's default encoding, then rewinds to the start
            // so the XML reader sees the whole document.
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(content);
            writer.Flush();
            stream.Position = 0;
            LoadConfiguration(stream);
        }

        /// <summary>
        /// Loads and configures the Log from a stream
        /// </summary>
        /// <param name="input">Stream containing the content</param>
        public void LoadConfiguration(Stream input)
        {
            // Applies the configuration additively: contexts and writers are appended to the
            // existing lists, not replacing them. Writers are only created here and are not
            // opened; they open when a section they list becomes the newest entered one.
            XmlSerializer serializer = new XmlSerializer(typeof(LogConfiguration));

            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are rejected and no external resources are resolved while the document is read.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            LogConfiguration config = (LogConfiguration)serializer.Deserialize(XmlReader.Create(input, settings));

            // Enum.Parse is case-sensitive and throws on a name that is not a LogEventLevel
            // member. That aborts loading before anything is applied.
            Level = (LogEventLevel)Enum.Parse(typeof(LogEventLevel), config.Level);
            GenerateSourceInfo = config.GenerateSourceInfo;

            foreach (LogContextConfiguration contextConfig in config.Contexts)
            {
                LogContext context = new LogContext(contextConfig.Name);
                foreach (string ID in contextConfig.ThreadActivations)
                {
                    // "*" becomes LogThreadID.Any, the wildcard that Write and ActiveContext
                    // accept for every thread. Any other entry becomes a thread ID with number -1
                    // and the entry as its name.
                    if (ID == "*")
                    {
                        context.ThreadIDs.Add(LogThreadID.Any);
                    }
                    else
                    {
                        context.ThreadIDs.Add(new LogThreadID(-1, ID));
                    }
                }
                AddContext(context);
            }

            foreach (LogWriterConfiguration writerConfig in config.Writers)
            {
                // Type.GetType needs an assembly-qualified name for types outside the calling
                // assembly and mscorlib. SaveConfiguration writes that form, so a saved file loads
                // back.
                System.Type type = System.Type.GetType(writerConfig.WriterType);
                if (type != null)
                {
                    // A writer type needs a public parameterless constructor; otherwise loading
                    // stops with an ArgumentException. Writers already added by this call stay in
                    // the list.
                    ConstructorInfo constructor = type.GetConstructor(Type.EmptyTypes);
                    if (constructor != null)
                    {
                        LogWriter writer = (LogWriter)constructor.Invoke(null);
                        Writers.Add(writer);
                        writer.ConfigurationTrigger = writerConfig.ConfigurationTrigger;

                        // Copies each raw value, with its tags still unexpanded, into the writer's
                        // own Configurations. DoProcessConfiguration expands them when the writer
                        // is activated.
                        foreach (KeyValuePair<string, string> pair in writerConfig.Configurations)
                        {                            
                            writer.Configurations.Add(pair.Key, pair.Value);
                        }

                        foreach (LogActivationConfiguration activation in writerConfig.ActivationSections)
                        {
                            // Only section names are kept. The writer becomes live when one of
                            // these names is the newest entered section.
                            writer.ActivationSections.Add(activation.Name);
                        }

                        foreach (string ID in writerConfig.ThreadActivations)
                        {                            
                            if (ID == "*")
                            {
                                // "*" is turned into the ID of LogThreadID.Any; every other entry
                                // is passed through as a name.
                                writer.AddThreadActivation(LogThreadID.Any.ID);
                            }
                            else
                            {
                                writer.AddThreadActivation(ID);
                            }
                        }
                        
                       
                    }
                    else
                    {
                        throw new ArgumentException(string.Format("Writer of type {0} does not have a constructor with no arguments", type.Name));
                    }
                }
                else
                {
                    // Raised when the type name cannot be resolved. Writers already added by this
                    // call are kept.
                    throw new ArgumentException("Unknown writer type " + writerConfig.WriterType);
                }
            }

        }

        /// <summary>
        /// Saves the Log configuration to a file
        /// </summary>
        /// <param name="path">Location of the saved content</param>
        public void SaveConfiguration(string path)
        {
            // Rebuilds a LogConfiguration from the live state (level name, source-info flag,
            // contexts and writers) and hands it to the file-writing overload.
            LogConfiguration config = new LogConfiguration();
            config.Level = level.ToString();
            config.GenerateSourceInfo = generateSourceInfo;
            foreach (LogContext context in contexts)
            {
                LogContextConfiguration contextConfig = new LogContextConfiguration();
                contextConfig.Name = context.Name;
                foreach (LogThreadID ID in context.ThreadIDs)
                {
                    // A thread ID whose number is 0 is written as "*". Any other ID is written by
                    // name only, so numeric thread IDs are not saved.
                    if (ID.ID == 0)
                    {
                        contextConfig.ThreadActivations.Add("*");
                    }
                    else
                    {
                        contextConfig.ThreadActivations.Add(ID.Name);
                    }
                }
                config.Contexts.Add(contextConfig);
            }
            foreach (LogWriter writer in writers)
            {

                LogWriterConfiguration writerConfig = new LogWriterConfiguration();
                // Saves the assembly-qualified name so LoadConfiguration can resolve the type from
                // any loaded assembly.
                writerConfig.WriterType = writer.GetType().AssemblyQualifiedName;
                // Saves the writer's raw configurations with tags unexpanded, not the processed
                // copy that the writer opened with.
                writerConfig.Configurations = writer.Configurations;
                writerConfig.ConfigurationTrigger = writer.ConfigurationTrigger;
                foreach (string activation in writer.ActivationSections)
                {
                    LogActivationConfiguration activationConfig = new LogActivationConfiguration();
                    activationConfig.Name = activation;
                    writerConfig.ActivationSections.Add(activationConfig);
                }

                foreach (LogThreadID ID in writer.ThreadActivations)
                {
                    if (ID.ID == 0)
                    {
                        writerConfig.ThreadActivations.Add("*");
                    }
                    else
                    {
                        writerConfig.ThreadActivations.Add(ID.Name);
                    }
                }
                config.Writers.Add(writerConfig);
                
            }
           
            SaveConfiguration(config, path);
        }

        /// <summary>
        /// Saves the Log configuration to a file
        /// </summary>
        /// <param name="config">Configuration to save</param>
        /// <param name="path">Location of the save file</param>
        public void SaveConfiguration(LogConfiguration config, string path)
        {
            // Any serialization or I/O failure is discarded without notice to the caller. An
            // existing file at the path is overwritten.
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(LogConfiguration));

                using (StreamWriter writer = new StreamWriter(path))
                {
                    serializer.Serialize(writer, config);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds a context to use when logging
        /// </summary>
        /// <param name="context">The logging content</param>
        public void AddContext(LogContext context)
        {
            try
            {
                // Locks the same list that Write locks, so a context is not added while an event
                // is collecting contexts. Contains uses the context's own equality, so a duplicate
                // is ignored.
                lock (contexts)
                {
                    if (!contexts.Contains(context))
                    {
                        contexts.Add(context);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Removes a context to use when logging
        /// </summary>
        /// <param name="context">The logging content</param>
        public void RemoveContext(LogContext context)
        {
            try
            {
                lock (contexts)
                {
                    // Removing a context that is not in the list does nothing.
                    if (contexts.Contains(context))
                    {
                        contexts.Remove(context);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Determines the current active context of the logging system
        /// </summary>
        public static LogContext ActiveContext
        {
            get
            {
                try
                {
                    // Builds an ID from the current thread's managed ID and name. Returns the
                    // first context, in list order, that lists that ID or the Any wildcard.
                    // Returns null if no context matches or an exception occurs.
                    System.Threading.Thread thread = System.Threading.Thread.CurrentThread;
                    LogThreadID ID = new LogThreadID(thread.ManagedThreadId, thread.Name);
                    foreach (LogContext context in activeLog.contexts)
                    {
                        if (context.ThreadIDs.Contains(ID) || context.ThreadIDs.Contains(LogThreadID.Any))
                        {
                            return context;
                        }
                    }
                }
                catch (Exception) { }
                return null;
            }
        }

        /// <summary>
        /// Retrieves a context by name
        /// </summary>
        /// <param name="name">Name of the content to retrieve</param>
        /// <returns>Matching log context</returns>
        public LogContext GetContext(string name)
        {
            // Compares names case-sensitively and returns the first match, or null when none
            // matches.
            return contexts.Find((LogContext lc) => { return (lc.Name == name); });
        }

        /// <summary>
        /// Appends a simple log statement
        /// </summary>
        /// <param name="eventName">Name of the event</param>
        public static void Append(string eventName)
        {
            try
            {
                // Frame 1 is the method that called Append, so the source names the code that
                // logged, not this method. Special-name methods such as property accessors are
                // reported as "Unnamed".
                if (activeLog.generateSourceInfo)
                {
                    StackFrame frame = new StackFrame(1, true);
                    MethodBase mb = frame.GetMethod();
                    string method;
                    if (mb != null && !mb.IsSpecialName)
                    {
                        method = mb.Name;
                    }
                    else
                    {
                        method = "Unnamed";
                    }
                    string info = string.Format("{0}:{1}:line {2}: column {3}", frame.GetFileName(), method, frame.GetFileLineNumber(), frame.GetFileColumnNumber());
                    activeLog.Write(info, LogEventLevel.Normal, null, eventName, emptyArgs);
                }
                else
                {
                    // Without source info the event goes out with a null source and no code.
                    activeLog.Write(null, LogEventLevel.Normal, null, eventName, emptyArgs);         
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Appends a log statement with the specified event level, code, name and content
        /// </summary>
        /// <param name="level">Event level to log</param>
        /// <param name="code">Error code</param>
        /// <param name="eventName">Name of the event</param>
        public static void Append(LogEventLevel level, Enum code, string eventName)
        {
            // code.ToString() gives the enum member's name. A null code throws inside the try, and
            // the event is dropped.
            try
            {
                if (activeLog.GenerateSourceInfo)
                {
                    StackFrame frame = new StackFrame(1, true);
                    MethodBase mb = frame.GetMethod();
                    string method;
                    if (mb != null && !mb.IsSpecialName)
                    {
                        method = mb.Name;
                    }
                    else
                    {
                        method = "Unnamed";
                    }
                    string info = string.Format("{0}:{1}:line {2}: column {3}", frame.GetFileName(), method, frame.GetFileLineNumber(), frame.GetFileColumnNumber());
                    // Level comes from the caller, so Write's level filter may still drop this
                    // event.
                    activeLog.Write(info, level, code.ToString(), eventName, emptyArgs);

                }
                else
                {
                    activeLog.Write(null, level, code.ToString(), eventName, emptyArgs);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Appends an Error statement with the specified event level, code, name and content
        /// </summary>
        /// <param name="code">Error code</param>
        /// <param name="eventName">Name of the event</param>
        public static void AppendError(Enum code, string eventName)
        {
            // Writes an Error-level event, which Write always adds to Errors, then flushes all
            // open writers so the error reaches the output at once.
            try
            {
                if (activeLog.GenerateSourceInfo)
                {
                    StackFrame frame = new StackFrame(1, true);
                    MethodBase mb = frame.GetMethod();
                    string method;
                    if (mb != null && !mb.IsSpecialName)
                    {
                        method = mb.Name;
                    }
                    else
                    {
                        method = "Unnamed";
                    }
                    string info = string.Format("{0}:{1}:line {2}: column {3}", frame.GetFileName(), method, frame.GetFileLineNumber(), frame.GetFileColumnNumber());
                    activeLog.Write(info, LogEventLevel.Error, code.ToString(), eventName, emptyArgs);

                }
                else
                {
                    activeLog.Write(null, LogEventLevel.Error, code.ToString(), eventName, emptyArgs);
                }
                // Flush runs even when the level filter dropped the event.
                activeLog.Flush();

            }
            catch (Exception) { }
        }

        /// <summary>
        /// Appends an Error statement with the specified event level, code, name and content
        /// </summary>
        /// <param name="code">Error code</param>
        /// <param name="eventName">Name of the event</param>
        /// <param name="content">Content to publish with the statement</param>
        public static void AppendError(Enum code, string eventName, params object[] content)
        {
            // The params array is forwarded as is, and its items become the event's Content.
            try
            {
                if (activeLog.GenerateSourceInfo)
                {
                    StackFrame frame = new StackFrame(1, true);
                    MethodBase mb = frame.GetMethod();
                    string method;
                    if (mb != null && !mb.IsSpecialName)
                    {
                        method = mb.Name;
                    }
                    else
                    {
                        method = "Unnamed";
                    }
                    string info = string.Format("{0}:{1}:line {2}: column {3}", frame.GetFileName(), method, frame.GetFileLineNumber(), frame.GetFileColumnNumber());
                    // Same source capture as the other overloads, at Error level, with the code's
                    // member name.
                    activeLog.Write(info, LogEventLevel.Error, code.ToString(), eventName, content);

                }
                else
                {
                    activeLog.Write(null, LogEventLevel.Error, code.ToString(), eventName, content);
                }
                activeLog.Flush();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Appends an Error statement with the specified event level, code, name and content
        /// </summary>
        /// <param name="eventName">Name of the event</param>
        public static void AppendError(string eventName)
        {
            // Same as AppendError(Enum, string) but with no code; the event's Code stays null.
            try
            {
                if (activeLog.GenerateSourceInfo)
                {
                    StackFrame frame = new StackFrame(1, true);
                    MethodBase mb = frame.GetMethod();
                    string method;
                    if (mb != null && !mb.IsSpecialName)
                    {
                        method = mb.Name;
                    }
                    else
                    {
                        method = "Unnamed";
                    }
                    string info = string.Format("{0}:{1}:line {2}: column {3}", frame.GetFileName(), method, frame.GetFileLineNumber(), frame.GetFileColumnNumber());
                    activeLog.Write(info, LogEventLevel.Error, null, eventName, emptyArgs);

                }
                else
                {
                    activeLog.Write(null, LogEventLevel.Error, null, eventName, emptyArgs);
                }
                // Flushes every open writer after the error, just as the other AppendError
                // overloads do.
                activeLog.Flush();

            }
            catch (Exception) { }
        }

        /// <summary>
        /// Appends an Error statement with the specified event level, code, name and content
        /// </summary>
        /// <param name="eventName">Name of the event</param>
        /// <param name="content">Content to publish with the statement</param>
        public static void AppendError(string eventName, params object[] content)
        {
            // Error-level event with content and no code, followed by a flush of all open writers.
            try
            {
                if (activeLog.GenerateSourceInfo)
                {
                    StackFrame frame = new StackFrame(1, true);
                    MethodBase mb = frame.GetMethod();
                    string method;
                    if (mb != null && !mb.IsSpecialName)
                    {
                        method = mb.Name;
                    }
                    else
                    {
                        method = "Unnamed";
                    }
                    string info = string.Format("{0}:{1}:line {2}: column {3}", frame.GetFileName(), method, frame.GetFileLineNumber(), frame.GetFileColumnNumber());
                    activeLog.Write(info, LogEventLevel.Error, null, eventName, content);

                }
                else
                {
                    activeLog.Write(null, LogEventLevel.Error, null, eventName, content);
                }
                activeLog.Flush();
            }
            catch (Exception) { }
        }

        
        /// <summary>
        /// Appends a log statement with the specified event level, name and content
        /// </summary>
        /// <param name="level">Event level to log</param>
        /// <param name="eventName">Name of the event</param>
        public static void Append(LogEventLevel level, string eventName)
        {
            // Logs at the caller's level with no code and no content. Nothing is flushed.
            try
            {
                if (activeLog.generateSourceInfo)
                {
                    StackFrame frame = new StackFrame(1, true);
                    MethodBase mb = frame.GetMethod();
                    string method;
                    if (mb != null && !mb.IsSpecialName)
                    {
                        method = mb.Name;
                    }
                    else
                    {
                        method = "Unnamed";
                    }
                    string info = string.Format("{0}:{1}:line {2}: column {3}", frame.GetFileName(), method, frame.GetFileLineNumber(), frame.GetFileColumnNumber());
                    activeLog.Write(info, level, null, eventName, emptyArgs);
                }
                else
                {
                    activeLog.Write(null, level, null, eventName, emptyArgs);
                }
            }
            catch (Exception) { }
        }
        
        /// <summary>
        /// Appends a log statement with the specified event level, name and content
        /// </summary>
        /// <param name="level">Event level to log</param>
        /// <param name="eventName">Name of the event</param>
        /// <param name="content">Additional content</param>
        public static void Append(LogEventLevel level, string eventName, params object[] content)
        {
            // Logs at the caller's level with content and no code. Nothing is flushed.
            try
            {
                if (activeLog.generateSourceInfo)
                {
                    StackFrame frame = new StackFrame(1, true);
                    MethodBase mb = frame.GetMethod();
                    string method;
                    if (mb != null && !mb.IsSpecialName)
                    {
                        method = mb.Name;
                    }
                    else
                    {
                        method = "Unnamed";
                    }
                    string info = string.Format("{0}:{1}:line {2}: column {3}", frame.GetFileName(), method, frame.GetFileLineNumber(), frame.GetFileColumnNumber());
                    activeLog.Write(info, level, null, eventName, content);
                }
                else
                {
                    activeLog.Write(null, level, null, eventName, content);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Appends a simple log statement
        /// </summary>
        /// <param name="eventName">Name of the event</param>
        /// <param name="content">Additional content</param>
        public static void Append(string eventName, params object[] content)
        {
            // Logs at Normal level with content and no code.
            try
            {
                if (activeLog.generateSourceInfo)
                {
                    StackFrame frame = new StackFrame(1, true);
                    MethodBase mb = frame.GetMethod();
                    string method;
                    if (mb != null && !mb.IsSpecialName)
                    {
                        method = mb.Name;
                    }
                    else
                    {
                        method = "Unnamed";
                    }
                    string info = string.Format("{0}:{1}:line {2}: column {3}", frame.GetFileName(), method, frame.GetFileLineNumber(), frame.GetFileColumnNumber());
                    activeLog.Write(info, LogEventLevel.Normal, null, eventName, content);
                }
                else
                {
                    activeLog.Write(null, LogEventLevel.Normal, null, eventName, content);
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Writes a log statment
        /// </summary>
        /// <param name="source">Additional source information for the log</param>
        /// <param name="level">Event level for the log statement</param>
        /// <param name="code">Error Code</param>
        /// <param name="eventName">Name of the event</param>
        /// <param name="content">Additional content</param>
        public void Write(string source, LogEventLevel level, string code, string eventName, params object[] content)
        {
            // Builds one LogEvent stamped with the time and the current thread, attaches matching
            // contexts and the content, and passes it to each live writer. Every failure is
            // swallowed.
            try
            {
                // This runs before the level filter, so Errors records errors even when Level
                // excludes them. For example, starting from null, an error named "disk full" makes
                // Errors "\ndisk full".
                if (level == LogEventLevel.Error)
                {
                    errors = string.Format("{0}\n{1}", errors, eventName);
                }

                // Compares the underlying enum values; events whose value is greater than Level
                // are dropped.
                if (level <= Level)
                {
                    LogEvent e = new LogEvent();
                    e.Time = DateTime.Now;
                    // The level is stored by its name, not its number.
                    e.Level = level.ToString();
                    e.Name = eventName;
                    e.Code = code;
                    e.Source = source;
                    System.Threading.Thread thread = System.Threading.Thread.CurrentThread;
                    e.ThreadID = thread.ManagedThreadId;
                    e.ThreadName = thread.Name;
                    LogThreadID ID = new LogThreadID(thread.ManagedThreadId, thread.Name);

                    // Attaches every context that lists this thread or the Any wildcard, unlike
                    // ActiveContext, which returns only the first.
                    lock (contexts)
                    {
                        foreach (LogContext context in contexts)
                        {
                            if (context.ThreadIDs.Contains(ID) || context.ThreadIDs.Contains(LogThreadID.Any))
                            {
                                e.Contexts.Add(context);
                            }
                        }
                    }

                    // Copies the content items into the event. A null array throws
                    // ArgumentNullException, and the catch drops the event.
                    e.Content.AddRange(content);

                    lastEventTime = e.Time;
                    lock (writers)
                    {
                        foreach (LogWriter writer in writers)
                        {
                            // A writer receives the event only if it is open, active itself and
                            // enabled by the current activation section. The activation methods
                            // and Stop manage IsGlobalActive.
                            if (writer.IsOpen && writer.IsActive && writer.IsGlobalActive)
                            {
                                writer.Write(e);
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Flushes every open writer. The first exception ends the loop and is discarded, so
        /// writers after it are not flushed.
        /// </summary>
        public void Flush()
        {
            try
            {
                foreach (LogWriter writer in writers)
                {
                    if (writer.IsOpen)
                    {
                        writer.Flush();
                    }
                }
            }
            catch (Exception) { }
        }



        /// <summary>
        /// Writes the following content as a header.
        /// </summary>
        /// <param name="name">Name of the header</param>
        /// <param name="content">Content of the header</param>
        public static void AppendHeader(string name, string content)
        {
            // Has no try of its own; WriteHeader catches its exceptions.
            activeLog.WriteHeader(name, content);
        }

        /// <summary>
        /// Writes the following content as a header.
        /// </summary>
        /// <param name="name">Name of the header</param>
        /// <param name="content">Column:value pares to use as content </param>
        public static void AppendHeader(string name, Dictionary<string, object> content)
        {
            try
            {
                // A separator entry becomes a bare title line; every other entry becomes an
                // indented "Key : Value" line. For example, {"User Information": HeaderSeparator,
                // "Culture": "English"} gives "User Information" and then "   Culture : English".
                // A null value throws, and no header is written.
                StringBuilder builder = new StringBuilder();
                foreach (KeyValuePair<string, object> header in content)
                {
                    if (header.Value is HeaderSeparatorClass)
                    {
                        builder.AppendLine(header.Key);
                    }
                    else
                    {
                        builder.Append("   ");
                        builder.Append(header.Key);
                        builder.Append(" : ");
                        builder.AppendLine(header.Value.ToString());
                    }
                }
                activeLog.WriteHeader(name, builder.ToString());
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Sends the header to the same writers Write would use, but with no level filter and no
        /// context tagging.
        /// </summary>
        public void WriteHeader(string name, string content)
        {
            try
            {
                LogHeader ev = new LogHeader();
                ev.Name = name;
                ev.Header = content;
                lock (writers)
                {
                    foreach (LogWriter writer in writers)
                    {
                        if (writer.IsOpen && writer.IsActive && writer.IsGlobalActive)
                        {
                            writer.Write(ev);
                        }
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Builds a common log header containing:
        /// -Computer information
        /// -User information
        /// -Programming version information
        /// -Assemblies loaded into the application
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> BuildCommonHeader()
        {
            // ComputerInfo comes from the Microsoft.VisualBasic assembly. Its memory totals are
            // byte counts, stored here as strings.
            Microsoft.VisualBasic.Devices.ComputerInfo CI = new Microsoft.VisualBasic.Devices.ComputerInfo();
            Dictionary<string, object> content = new Dictionary<string, object>();

            // The HeaderSeparator value marks a section title, which AppendHeader prints as a line
            // of its own.
            content.Add("System Information", HeaderSeparator);
            content.Add("System Name", System.Environment.MachineName);
            content.Add("Operating System", CI.OSFullName);
            content.Add("Total Physical Memory", CI.TotalPhysicalMemory.ToString());
            content.Add("Total Virtual Memory", CI.TotalVirtualMemory.ToString());
            content.Add("Available Physical Memory", CI.AvailablePhysicalMemory.ToString());
            content.Add("Available Virtual Memory", CI.AvailableVirtualMemory.ToString());

            content.Add("User Information", HeaderSeparator);
            content.Add("User Name", System.Environment.UserName);
            content.Add("Culture", System.Globalization.CultureInfo.CurrentCulture.EnglishName);
            content.Add("UI Culture", System.Globalization.CultureInfo.CurrentUICulture.EnglishName);
            content.Add("Time", DateTime.Now.ToString());

            content.Add("Versions", HeaderSeparator);
            
            // These values come from the Windows Forms Application class for the running
            // application.
            content.Add("Product Name", Application.ProductName);
            content.Add("Product Version", Application.ProductVersion);
            content.Add("CLR runtime version", System.Environment.Version.ToString());

            content.Add("Assembly Loaded Information", HeaderSeparator);

            // Dictionary.Add throws if two loaded assemblies share a FullName. Dynamic assemblies
            // have no CodeBase and are listed with an empty one.
            foreach (System.Reflection.Assembly info in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                content.Add(info.FullName, info.IsDynamic ? string.Empty : info.CodeBase);
            }
            // Pass the result to AppendHeader(name, dictionary) to format and write it.
            return content;
        }

        /// <summary>
        /// Formats a content object
        /// </summary>
        /// <param name="contentName">Name of the content</param>
        /// <param name="contentValue">Value of the content</param>
        /// <returns>A format object</returns>
        public static ContentElement FormatContent(string contentName, object contentValue)
        {
            ContentElement element = new ContentElement();
            element.Name = contentName;
            element.Value = contentValue;
            return element;
        }

        /// <summary>
        /// Loggin event level - Information is the default
        /// </summary>
        public LogEventLevel Level
        {
            get { return level; }
            // The new level applies from the next Write call. LoadConfiguration sets it from the
            // file's Level element.
            set { level = value; }
        }

        /// <summary>
        /// Determines whether the log file should contain volotile debugging information
        /// </summary>        
        public bool GenerateSourceInfo
        {
            get { return generateSourceInfo; }
            // Each static Append and AppendError call reads this flag before deciding whether to
            // capture a stack frame.
            set { generateSourceInfo = value; }
        }

        /// <summary>
        /// Gets the asynchronous nature of the log
        /// </summary>
        public bool Asynchronous
        {
            get { return asynchronous; }
            set { asynchronous = value; }
        }
        #region Activations

        /// <summary>
        /// Exits a Log Activation
        /// </summary>
        /// <param name="activationSection">The known activation to use</param>
        public void ExitActivationSection(KnownLogActivations activationSection)
        {
            // Uses the enum member's name as the section name, so KnownLogActivations.None and the
            // string "None" refer to the same section.
            ExitActivationSection(activationSection.ToString());
        }

        /// <summary>
        /// Exits a Log Activation
        /// </summary>
        /// <param name="activationSectionName">Name of the activation section</param>
        public void ExitActivationSection(string activationSectionName)
        {
            // Removes a section by name from any position, not only the top, then re-checks every
            // writer against whichever section is now newest. Writers that no longer match are
            // closed; writers that now match are configured and opened, or reopened if their
            // processed values changed.
            ConfigurationDictionary config;

            lock (activations)
            {
                // Leaving a section that was never entered has no effect.
                if (!activations.Contains(activationSectionName))
                {
                    return;
                }
                
                activations.Remove(activationSectionName);
            }

            lock (writers)
            {
                foreach (LogWriter writer in writers)
                {
                    // For example, with the stack [None, Setup], leaving Setup makes None the
                    // newest section. A writer that lists only None is switched back on, and a
                    // writer that lists only Setup is closed.
                    if (writer.IsGlobalActive)
                    {
                        if (!CheckWriterActivation(writer))
                        {
                            // This path closes the writer without first calling Flush, unlike the
                            // reopen path below.
                            writer.IsGlobalActive = false;
                            writer.Close();
                        }
                    }                    
                    else
                    {
                        if (CheckWriterActivation(writer))
                        {
                            // if we are switching out of configuration, we will want to write to the output mechanism depending on the configuration
                            config = DoProcessConfiguration(writer, writer.Configurations);

                            // A closed writer takes the new values and opens. An open writer is
                            // flushed, closed and reopened only when RequiresUpdate reports a
                            // difference, so tags such as the date are recomputed each time.
                            if (!writer.IsOpen)
                            {
                                writer.ProcessedConfigurations = config;
                                writer.Open();
                            }
                            else if (writer.RequiresUpdate(writer.ProcessedConfigurations, config))
                            {
                                writer.Flush();
                                writer.Close();
                                writer.ProcessedConfigurations = config;
                                writer.Open();
                            }
                            writer.IsGlobalActive = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the newest entered section counts, and with no section entered no writer qualifies.
        /// For example, the stack [None, Setup] checks only "Setup".
        /// </summary>
        private bool CheckWriterActivation(LogWriter writer)
        {
            if (activations.Count == 0)
            {
                return false;
            }
            string activation = activations[activations.Count - 1];
            return writer.ActivationSections.Contains(activation);
        }

        /// <summary>
        /// Enters a Log Activation
        /// </summary>
        /// <param name="activationSection">The known activation to use</param>
        public void EnterActivationSection(KnownLogActivations activationSection)
        {
            // Maps the enum to its member name, just as the exit overload does.
            EnterActivationSection(activationSection.ToString());
        }

        /// <summary>
        /// Enters a Log Activation
        /// </summary>
        /// <param name="activationSectionName">Name of the activation section</param>
        public void EnterActivationSection(string activationSectionName)
        {
            // Pushes a new section, ignoring a name already on the stack, and makes it the
            // deciding section for every writer. Matching writers are configured and opened or
            // reopened; all other writers are switched off but left open.
            ConfigurationDictionary config;
            
            lock (activations)
            {
                if (activations.Contains(activationSectionName))
                {
                    return;
                }

                // Appended at the end, so it becomes the newest section even while earlier
                // sections remain entered.
                activations.Add(activationSectionName);
            }                       

            lock (writers)
            {
                
                foreach (LogWriter writer in writers)
                {
                    // Unlike ExitActivationSection, this also reprocesses configuration for
                    // writers that are already globally active.
                    if (CheckWriterActivation(writer))
                    {
                        config = DoProcessConfiguration(writer, writer.Configurations);
                        
                        if (!writer.IsOpen)
                        {
                            writer.ProcessedConfigurations = config;
                            writer.Open();
                        }
                        else if (writer.RequiresUpdate(writer.ProcessedConfigurations, config))
                        {
                            writer.Flush();
                            writer.Close();
                            writer.ProcessedConfigurations = config;
                            writer.Open();
                        }
                        writer.IsGlobalActive = true;
                    }
                    else
                    {
                        writer.IsGlobalActive = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new dictionary of expanded values and leaves the writer's own dictionary
        /// unchanged. First the ProcessConfiguration handlers may supply a whole replacement
        /// dictionary, then the tags in each value are replaced.
        /// </summary>
        private ConfigurationDictionary DoProcessConfiguration(LogWriter writer, ConfigurationDictionary config)
        {
            ConfigurationDictionary configuration = config;
            
            if (processConfiguration != null)
            {
                ProcessConfigurationArgs args = new ProcessConfigurationArgs();
                args.Configuration = configuration;
                args.ProcessedConfiguration = null;
                // When several handlers are subscribed, each runs on the same args, and whatever
                // ProcessedConfiguration is present after the last one is used.
                processConfiguration(writer, args);

                // Null means no handler processed the dictionary, so the original values are kept.
                if (args.ProcessedConfiguration != null)
                {
                    configuration = args.ProcessedConfiguration;
                }
            }

            ConfigurationDictionary processedconfiguration = new ConfigurationDictionary();
            foreach (KeyValuePair<string, string> pair in configuration)
            {
                string value = pair.Value;
                // Matches are found in the original value, while replacements build up in value.
                // For example, "app_%%date:yyyyMMdd%%.log" has one match with tag "date" and
                // format "yyyyMMdd", and the whole "%%date:yyyyMMdd%%" text is replaced by today's
                // date in that form.
                System.Text.RegularExpressions.Match match = tagRegex.Match(pair.Value);
                while (match.Success)
                {
                    string tagName = match.Groups[1].Value;
                    string tag = null;
                    string tagValue = null;
                    string format = null;
                    if (tagName.Contains(":"))
                    {
                        // Only the first colon separates tag from format; the format keeps any
                        // later colons. So "time:HH:mm" gives the format "HH:mm".
                        string[] split = tagName.Split(new char[] { ':' }, 2);
                        tag = split[0];
                        format = split[1].Trim();
                    }
                    else
                    {
                        tag = tagName;
                    }
                    // Tags are case-insensitive: "%%Date%%" and "%%date%%" both become "date"
                    // before any handler or built-in lookup sees them.
                    tag = tag.Trim().ToLowerInvariant();

                    bool calculated = false;

                    // Handlers see the configuration key, the lowercased tag and the format, which
                    // is null when there was no colon. Leaving TagValue null falls through to the
                    // built-in tags.
                    if (processConfigurationTag != null)
                    {
                        ProcessConfigurationTagArgs tagArgs = new ProcessConfigurationTagArgs();
                        tagArgs.Key = pair.Key;
                        tagArgs.Tag = tag;
                        tagArgs.Format = format;
                        tagArgs.TagValue = null;
                        processConfigurationTag(writer, tagArgs);
                        
                        if (tagArgs.TagValue != null)
                        {
                            calculated = true;
                            tagValue = tagArgs.TagValue;
                        }
                    }

                    if (!calculated)
                    {
                        // If the event is not handled, use default Tag processing
                        tagValue = DoProcessConfigurationTag(tag, format);
                    }

                    // Unknown tags and bad formats yield null, and the tag text is then removed;
                    // for example, "a%%nope%%b" becomes "ab".
                    if (tagValue != null)
                    {
                        // Replace changes every occurrence of the matched text. A tag repeated in
                        // one value is therefore replaced everywhere at its first match, and later
                        // matches find nothing left to change.
                        value = value.Replace(match.Groups[0].Value, tagValue);
                    }
                    else
                    {
                        value = value.Replace(match.Groups[0].Value, "");
                    }                    
                    
                    
                    match = match.NextMatch();
                }
                // Keys keep their names; only values are expanded.
                processedconfiguration.Add(pair.Key, value);
            }

            return processedconfiguration;
        }

        /// <summary>
        /// Resolves the built-in tags. A null format gives the default ToString form:
        /// "%%processid%%" gives the plain decimal ID, while "%%processid:D6%%" pads it to six
        /// digits. "date" uses midnight of today, so any time parts in its format print as zeros.
        /// </summary>
        private string DoProcessConfigurationTag(string tag, string format)
        {
            try
            {
                switch (tag)
                {
                    case "processid":
                        return Process.GetCurrentProcess().Id.ToString(format);
                    case "date":
                        DateTime day = DateTime.Today;
                        return day.ToString(format);
                    case "time":
                    case "datetime":
                        return DateTime.Now.ToString(format);
                    // These tags ignore any format.
                    case "computername":
                        return System.Environment.MachineName;
                    case "username":
                        return System.Environment.UserName;
                    case "productname":
                        return Application.ProductName;
                    case "productversion":
                        return Application.ProductVersion;

                }
            }
            catch (FormatException) { }
            // Reached for an unknown tag, or when the format string throws FormatException. The
            // caller then removes the tag text.
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Defines a content element so properties can be written as content instead of the ToString equiv
    /// </summary>
    public class ContentElement
    {
        /// <summary>
        /// Name of the content
        /// </summary>
        public string Name;
        /// <summary>
        /// Value of the content
        /// </summary>
        public object Value;
    }
}
