/*
 * Data record for one log entry: time, level, code, source, name, thread ID and thread name, plus
 * lists of contexts and content items, which StreamLogWriter joins into one line. Both lists are
 * created with the object and have only getters, so callers fill them in place instead of
 * replacing them.
 */
using System;
using System.Collections.Generic;

namespace Logger
{
  public class LogEvent
  {
    private DateTime time;
    private List<LogContext> contexts = new List<LogContext>();
    private string source;
    private string level;
    private string code;
    private string name;
    private int threadID;
    private string threadName;
    private List<object> content = new List<object>();

    public DateTime Time 
    { 
      get { return time; } 
      set { time = value; } 
    }
    public List<LogContext> Contexts 
    { 
      get { return contexts; } 
    }
    public string Source 
    { 
      get { return source; } 
      set { source = value; } 
    }
    public string Level 
    { 
      get { return level; } 
      set { level = value; } 
    }
    public string Code
    { 
      get { return code; } 
      set { code = value; } 
    }
    public string Name
    {
      get { return name; }
      set { name = value; }
    }
    public int ThreadID 
    { 
      get { return threadID; } 
      set { threadID = value; } 
    }
    public string ThreadName 
    { 
      get { return threadName; } 
      set { threadName = value; } 
    }
    public List<object> Content { get { return content; } }
  }
}
