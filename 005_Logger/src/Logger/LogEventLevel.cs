namespace Logger
{
    // Severity levels of log statements.  It may NOT include
    // noise-to-info-ratio level categories.
    public enum LogEventLevel
    {
        /// <summary>
        /// Each level is a distinct single bit, so levels can be OR-combined into a mask; 0x2 is
        /// unused.
        /// </summary>
        Critical = 0x1 ,// Severe - chance of equipment failure
        Error    = 0x4 ,
        Normal   = 0x8 ,// Normal - users want to know, but not nec error
        Warning  = 0x10,
        Information = 0x20,
        Verbose  = 0x40,// Verbose - good for a trace of milestones on good path
        VeryVerbose = 0x80,// Very Verbose - good for a full path trace on good path
    };
}
