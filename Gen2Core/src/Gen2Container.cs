using System;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Unity;

namespace Gen2Core
{
    /// <summary>
    /// The process-wide service locator (a Unity container) and the log every part writes to.
    /// The log is also registered in the container, so Resolve&lt;LogWriter&gt;() returns it.
    /// </summary>
    public static class Gen2Container
    {
        static readonly IUnityContainer current;
        static readonly LogWriter currentLog;

        static Gen2Container()
        {
            currentLog = new LogWriter(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Gen2.log"));
            current = new UnityContainer();
            current.RegisterInstance<LogWriter>(currentLog);
        }

        public static IUnityContainer Current
        {
            get { return current; }
        }

        public static LogWriter CurrentLog
        {
            get { return currentLog; }
        }
    }
}
