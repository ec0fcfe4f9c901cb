/*
 * Supplies three small UI helper objects: a bindable toolbar entry that holds a title and a
 * command, a clock context whose time properties are re-announced every five seconds so bound
 * views read the current time again, and a simulation helper that runs questions and messages on
 * the main window's dispatcher. The helper's dispatcher calls are synchronous, so the result a
 * lambda stores is already set when the method returns it. Each property is computed from
 * DateTime.Now on every read, so the clock holds no time state of its own.
 */
using System;
using System.Windows;
using System.Globalization;
using System.Windows.Threading;
using System.Threading;




using Microsoft.Practices.EnterpriseLibrary.Logging;
using Unity;

using Gen2Core;
using Gen2Instrument;
using Gen2UI;

using ProtocolEditor;


namespace Gen2Controller
{
    // Toolbar item
    public class ToolbarItem : ObservableObject
    {    
        #region Private Members
        
        private string title;

        private DelegateCommand toolCommand;

        #endregion
        #region Public Properties
        public string Title
        {
            get { return title; }
            set
            {
                // Notification is raised only when the title actually changes, so assigning the
                // same string again causes no binding refresh.
                if (title != value)
                {
                    title = value;
                    RaisePropertyChanged("Title");
                }
            }    
        }
        
        public DelegateCommand ToolCommand
        {
            get { return toolCommand; }
            
            set
            {
                // Same guard as Title: the comparison is by reference, so assigning the same
                // DelegateCommand instance again raises nothing.
                if (toolCommand != value)
                {
                    toolCommand = value;
                    RaisePropertyChanged("ToolCommand");
                }
            }
        }   
        
        #endregion
    }    


    // UI Context
    // Context container to elements that are not part of the common Runtime
    public class UITimeContext : ObservableObject                               
    {                
        #region Construction
        public UITimeContext()
        {

            // The first callback comes 5000 ms after construction and then every 5000 ms on a
            // thread-pool thread. Holding the timer in timeTimer keeps it reachable, because an
            // unreferenced System.Threading.Timer can be garbage-collected and stop firing.
            timeTimer = new Timer(UpdateTime, null, 5000, 5000);
        }
        #endregion

        #region Public Methods
        public void UpdateTime(object state)
        {
            // A null property name is the INotifyPropertyChanged convention for "all properties",
            // so every time getter below is re-read by its bindings on each tick.
            RaisePropertyChanged(null);
        }
        #endregion

        #region Private Members   
        private Timer timeTimer;
        #endregion

        #region Public Properties
        public double HourRotation
        {
            get
            {
                // Dial angle at 30 degrees per hour. TotalHours runs from 0 to 24, so 14:30 gives
                // 14.5 * 30 = 435 degrees, which points the same way as 75 degrees.
                return DateTime.Now.TimeOfDay.TotalHours * 30;
            }
        }

        public double MinuteRotation
        {
            get
            {
                // Dial angle at 6 degrees per minute, counted from midnight. At 14:30 that is 870
                // * 6 = 5220 degrees, which is the same as 180, with the hand on the half hour.
                return DateTime.Now.TimeOfDay.TotalMinutes * 6;
            }
        }

        public string ShortTime
        {
            get
            {
                return DateTime.Now.ToShortTimeString();
            }
        }

        public string ShortDateTime
        {
            get
            {
                DateTime dt = DateTime.Now;
                // InvariantCulture governs only the format string; the date and time parts still
                // come from the current culture's short patterns, separated by two spaces.
                return String.Format(CultureInfo.InvariantCulture, "{0}  {1}", dt.ToShortDateString(), dt.ToShortTimeString());
            }
        }
                

        #endregion

    } 


    public class UISimulationHelper : ISimulationHelper
    {
        #region Construction
        public UISimulationHelper(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
            // mainWindow must be non-null here, because its Root is read to capture the dispatcher
            // that every later call uses.
            this.dispatcher = mainWindow.Root.Dispatcher;
        }
        #endregion

        #region Private Members
        MainWindow mainWindow;
        Dispatcher dispatcher;
        MultipleChoiceQuestionBox mcBox;
        #endregion
        
        #region ISimulationHelper
        public bool? AskBooleanQuestion(string question, bool canCancel = false)
        {
            bool? returnValue = null;
            // Invoke blocks the caller until the message box closes, so returnValue is set before
            // it is returned. A Yes/No box cannot yield OK, and Cancel or closing the box maps to
            // null.
            dispatcher.Invoke(new Action(() =>
                {
                    MessageBoxResult result = MessageBox.Show(mainWindow, question, "Simulation question", canCancel ? MessageBoxButton.YesNoCancel : MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes) returnValue = true;
                    else if (result == MessageBoxResult.No) returnValue = false;
                    else returnValue = null;
                }));
            return returnValue;
        }

        public void ShowMessage(string message, bool synchronized = true)
        {
            // With synchronized set to false nothing is shown at all; no asynchronous path exists.
            if (synchronized)
                dispatcher.Invoke(new Action(() => MessageBox.Show(mainWindow, message, "Simulation message")));
        }                        

        public int? AskMultipleChoiceQuestion(string[] choices, bool canCancel = false)
        {
            int? returnValue = null;
            if (mainWindow == null) return null;
            dispatcher.Invoke(new Action(() =>
            {
                // When the main window is not visible no question is asked and null is returned.
                // mcBox is created on first use and then reused for later questions.
                if (mainWindow.Visibility != Visibility.Visible) return;
                if (mcBox == null) mcBox = new MultipleChoiceQuestionBox();
                returnValue = mcBox.Show(mainWindow, choices, canCancel: canCancel);
            }));
            return returnValue;
        }

        public string AskQuestion(string question)
        {
            // Always answers null, so callers never get free text back from this helper.
            return null;
        }
        #endregion
    }
}
