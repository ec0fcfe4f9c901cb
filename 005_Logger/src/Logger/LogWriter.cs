/*
 * Base class for log outputs. It holds an open flag, per-thread activations, activation section
 * names, a global-active flag, raw and processed configuration dictionaries, and a trigger. Open
 * and Close only set the flag, and Flush and both Write overloads do nothing; FileLogWriter
 * overrides them and calls the base versions, which keeps IsOpen in step. Activation and section
 * lists change under locks on the lists themselves, and RequiresUpdate compares two configurations
 * key by key.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Logger
{
  public class LogWriter
  {
    bool isOpen = false;
    List<LogThreadID> threadActivations = new List<LogThreadID>();
    LogWriterConfigurationTrigger configurationTrigger;
    bool isGlobalActive;
    ConfigurationDictionary configurations = new ConfigurationDictionary();
    protected List<string> activationSections = new List<string>();
    /// <summary>
    /// Starts null and is filled only through the internal setter; FileLogWriter.Open reads its
    /// settings from here rather than from Configurations.
    /// </summary>
    ConfigurationDictionary processedConfigurations = null;

    public bool IsOpen
    {
      get { return isOpen; }
    }
    public LogWriterConfigurationTrigger ConfigurationTrigger
    {
      get { return configurationTrigger; }
      set { configurationTrigger = value; }
    }
    public bool IsGlobalActive
    {
      get { return isGlobalActive; }
      set { isGlobalActive = value; }
    }
    public bool IsActive
    {
      // True when an entry has the current managed thread ID or the list holds the "*" entry; the
      // probe's name is null, so name entries play no part in the first test.
      get
      {
        bool isActive = false;
        LogThreadID thread = new LogThreadID();
        thread.ID = Thread.CurrentThread.ManagedThreadId;
        lock (threadActivations)
        {
          isActive =
            threadActivations.Contains(thread) ||
            threadActivations.Contains(LogThreadID.Any);
        }
        return isActive;
      }
      // Records the current thread with both its ID and its name, so removal matches any entry
      // with that ID or, for a named thread, with that name.
      set
      {
        lock (threadActivations)
        {
          LogThreadID thread = new LogThreadID();
          thread.Name = Thread.CurrentThread.Name;
          thread.ID = Thread.CurrentThread.ManagedThreadId;
          if (!value && threadActivations.Contains(thread))
            threadActivations.Remove(thread);
          if (value && !threadActivations.Contains(thread))
            threadActivations.Add(thread);
        }
      }
    }

    public void AddThreadActivation(int threadID)
    {
      lock (threadActivations)
      {
        LogThreadID thread = new LogThreadID();
        thread.Name = null;
        thread.ID = threadID;
        if (!threadActivations.Contains(thread))
          threadActivations.Add(thread);
      }
    }

    public void AddThreadActivation(string threadName)
    {
      lock (threadActivations)
      {
        LogThreadID thread = new LogThreadID();
        thread.Name = threadName;
        // "*" gets ID 0 so it equals LogThreadID.Any; other names get -1, which takes no part in
        // ID matching.
        thread.ID = (threadName == "*") ? 0 : -1;
        if (!threadActivations.Contains(thread))
          threadActivations.Add(thread);
      }
    }

    public void RemoveThreadActivation(int threadID)
    {
      lock (threadActivations)
      {
        LogThreadID thread = new LogThreadID();
        thread.Name = null;
        thread.ID = threadID;
        if (threadActivations.Contains(thread))
          threadActivations.Remove(thread);
      }
    }

    public void RemoveThreadActivation(string threadName)
    {
      lock (threadActivations)
      {
        LogThreadID thread = new LogThreadID();
        thread.Name = threadName;
        thread.ID = (threadName == "*") ? 0 : -1;
        if (threadActivations.Contains(thread))
          threadActivations.Remove(thread);
      }
    }

    /// <summary>
    /// Stores the enum member's name, so the enum and string overloads share one list.
    /// </summary>
    public void AddActivationSection(KnownLogActivations section)
    {
      AddActivationSection(section.ToString());
    }
    public void AddActivationSection(string section)
    {
      lock (activationSections)
      {
        if (!activationSections.Contains(section))
          activationSections.Add(section);
      }
    }

    public void RemoveActivationSection(KnownLogActivations section)
    {
      RemoveActivationSection(section.ToString());
    }
    public void RemoveActivationSection(string section)
    {
      lock (activationSections)
      {
        if (activationSections.Contains(section))
          activationSections.Remove(section);
      }
    }

    internal List<LogThreadID> ThreadActivations
    {
      get { return threadActivations; }
    }

    public ConfigurationDictionary Configurations
    {
      get { return configurations; }
    }
    internal ConfigurationDictionary ProcessedConfigurations
    {
      get { return processedConfigurations; }
      set { processedConfigurations = value; }
    }

    internal List<string> ActivationSections
    {
      get { return activationSections; }
    }


    /// <summary>
    /// Returns false for a Once trigger; otherwise true when a key is missing on either side or a
    /// value differs by ordinal comparison. For example, {mode=append} against {mode=overwrite}
    /// gives true, while against {MODE=append} it gives false, because keys ignore case. Both
    /// arguments must be non-null.
    /// </summary>
    public virtual bool RequiresUpdate(ConfigurationDictionary oldConfig, ConfigurationDictionary newConfig)
    {
      if (ConfigurationTrigger == LogWriterConfigurationTrigger.Once)
        return false;

      foreach (string key in oldConfig.Keys)
      {
        if (!newConfig.ContainsKey(key)) return true;
        if (oldConfig[key] != newConfig[key]) return true;
      }
      foreach (string key in newConfig.Keys)
      {
        if (!oldConfig.ContainsKey(key)) return true;
      }

      return false;
    }

    public virtual void Open()
    {
      isOpen = true;
    }

    public virtual void Close()
    {
      isOpen = false;
    }

    public virtual void Flush()
    {
    }

    public virtual void Write(LogEvent ev)
    {
    }

    public virtual void Write(LogHeader header)
    {
    }
  }
}
