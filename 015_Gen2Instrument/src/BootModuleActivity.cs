/*
 * Holds the display title and progress of one boot activity and raises a change notification,
 * through the inherited RaisePropertyChanged, only when a set actually changes the stored value.
 */
using System;
using Gen2Core;

namespace Gen2Instrument
{
    public class BootModuleActivity : ObservableObject
    {
        public string Title
        {
            get
            {
                // The stored title keeps its casing; only the getter upper-cases it, so the
                // setter's comparison is case-sensitive against the raw value.
                return title == null ? null : title.ToUpper( );
            }
            set
            {
                if ( title != value )
                {
                    title = value;
                    RaisePropertyChanged("Title");
                }
            }
        }
        private string title;

        public double Progress
        {
            get
            {
                return progress;
            }
            set
            {
                if ( progress != value )
                {
                    progress = value;
                    RaisePropertyChanged("Progress");
                }
            }
        }
        private double progress;
    }
}
