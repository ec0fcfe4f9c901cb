/*
 * A named logging context that holds a stack of nested section names and a list of thread entries,
 * plus the LogThreadID value type, which matches threads by ID or by name. Begin pushes a section
 * and End pops one or more, both under a lock on the stack; StreamLogWriter prints the stack from
 * the oldest section to the newest. The Add and Remove overloads turn the current thread, a
 * Thread, a managed ID or a name into a LogThreadID, and they add an entry only when no equal
 * entry is already present.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Logger
{
  public class LogContext
  {
    private string name;
    List<LogThreadID> threadIDs = new List<LogThreadID>();
    /// <summary>
    /// The last section pushed is on top, and Stack.ToArray returns it first.
    /// </summary>
    Stack<LogContextSection> contexts = new Stack<LogContextSection>();

    public string Name { get { return name; } }
    internal List<LogThreadID> ThreadIDs
    {
      get { return threadIDs; }
    }
    public Stack<LogContextSection> ContextSections
    {
      get { return contexts; }
    }

    public LogContext(string name)
    {
      this.name = name;
    }

    public void Begin(string section)
    {
      lock (contexts)
      {
        LogContextSection newContext = new LogContextSection(section);
        contexts.Push(newContext);
      }
    }

    public void End()
    {
      lock (contexts)
      {
        if (contexts.Count > 0)
          contexts.Pop();
      }
    }

    /// <summary>
    /// Popping stops once the stack is empty, so End(5) on a stack of two sections just empties it.
    /// </summary>
    public void End(int levels)
    {
      lock (contexts)
      {
        for (int i = 0; i < levels; i++)
          if (contexts.Count > 0)
            contexts.Pop();
      }
    }

    public void Add()
    {
      Add(Thread.CurrentThread);
    }

    public void Remove()
    {
      Remove(Thread.CurrentThread);
    }

    public void Add(Thread thread)
    {
      Add(thread.ManagedThreadId);
    }

    public void Remove(Thread thread)
    {
      Remove(thread.ManagedThreadId);
    }

    public void Add(int threadID)
    {
      LogThreadID lti = new LogThreadID(threadID, null);
      if (!threadIDs.Contains(lti))
        threadIDs.Add(lti);
    }

    public void Remove(int threadID)
    {
      LogThreadID lti = new LogThreadID(threadID, null);
      if (threadIDs.Contains(lti))
        threadIDs.Remove(lti);
    }

    public void Add(string name)
    {
      // "*" maps to LogThreadID.Any; any other name gets ID -1, which Equals leaves out of ID
      // matching, so the entry matches by name only.
      LogThreadID lti = (name == "*") ? LogThreadID.Any : new LogThreadID(-1, name);
      if (!threadIDs.Contains(lti))
        threadIDs.Add(lti);
    }

    public void Remove(string name)
    {
      LogThreadID lti = (name == "*") ? LogThreadID.Any : new LogThreadID(-1, name);
      if (threadIDs.Contains(lti))
        threadIDs.Remove(lti);
    }
  }

  public class LogContextSection
  {
    private string name;
    public string Name { get { return name; } }

    public LogContextSection(string name)
    {
      this.name = name;
    }
  }

  /// <summary>
  /// Two values are equal if their IDs match (other than the -1 of a name-only entry) or their
  /// names match (other than null).
  /// </summary>
  internal struct LogThreadID : IEquatable<LogThreadID>
  {
    public int ID;
    public string Name;

    public static LogThreadID Any = new LogThreadID(0, "*");

    public override bool Equals(object obj)
    {
      return obj != null && obj is LogThreadID && Equals((LogThreadID)obj);
    }

    public override int GetHashCode()
    {
      if (Name != null)
        return this.Name.GetHashCode();
      else
        return ID.GetHashCode();
    }

    #region IEquatable<LogThreadID> Members

    public bool Equals(LogThreadID other)
    {
      // Any (ID 0) equals any entry whose ID is 0.
      return (other.ID == this.ID && this.ID != -1) || (other.Name != null && other.Name == this.Name);
    }

    #endregion

    public LogThreadID(int id, string name)
    {
      this.ID = id;
      this.Name = name;
    }
  }
}
