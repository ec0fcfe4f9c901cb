/*
 * Runs an action on a dispatcher's thread: immediately if already on it, otherwise queued
 * asynchronously, so the caller returns before the action runs.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Threading;

namespace Gen2UI
{
    public static class Utils
    {
        public static void BeginInvokeIfNecessary(this Dispatcher dispatcher, Action action)
        {
            if (Thread.CurrentThread == dispatcher.Thread)
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(new Action(() => action()));
            }
        }
    }
}
