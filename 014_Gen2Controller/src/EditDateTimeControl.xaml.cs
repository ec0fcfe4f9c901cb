/*
 * Shows a date and time picker with 12-hour fields and applies the chosen value as the machine's
 * local clock through the Win32 SetLocalTime call. The constructor fills a nested observable
 * helper from DateTime.Now and makes it the DataContext, so bindings read its properties. Each
 * up/down button handler changes one helper property. The property setters limit the year to
 * 2010–2100 and keep the day valid for the stored month and year. OK converts the 12-hour hour and
 * AM/PM text back to a 24-hour SYSTEMTIME, sets the clock and hides the dialog through the
 * UIContext resolved from Gen2Container; Cancel only hides it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Gen2Core;
using Gen2UI;
using Gen2Data;
using Unity;
using System.Runtime.InteropServices;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for EditDateTimeControl.xaml
    /// </summary>
    public partial class EditDateTimeControl : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Managed mirror of the Win32 SYSTEMTIME record, with eight 16-bit fields. It is passed by
        /// reference to kernel32 with default sequential layout, so the field order must match the
        /// native layout.
        /// </summary>
        private struct SYSTEMTIME
        {
            internal short wYear;
            internal short wMonth;
            internal short wDayOfWeek;
            internal short wDay;
            internal short wHour;
            internal short wMinute;
            internal short wSecond;
            internal short wMilliseconds;

        }
        [DllImport("kernel32", SetLastError = true)]
        static extern bool GetSystemTime(out SYSTEMTIME systemTime);
        [DllImport("kernel32", SetLastError = true)]
        static extern bool SetSystemTime(ref SYSTEMTIME systemTime);
        /// <summary>
        /// Sets the clock in local time, so the helper's values, which come from DateTime.Now, need
        /// no UTC conversion. With SetLastError, the failure detail is available from
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        static extern bool SetLocalTime(ref SYSTEMTIME systemTime);

        /// <summary>
        /// Zero-based, unlike DateTime.Month, so every conversion adds or subtracts one:
        /// DateTime.Month 3 maps to March (2), and March maps back to wMonth 3.
        /// </summary>
        public enum MonthNames
        {
            January = 0,
            February,
            March,
            April,
            May,
            June,
            July,
            August,
            September,
            October,
            November,
            December
        }


        /// <summary>
        /// Holds the edited fields and raises change notifications for binding. CurrentYear and
        /// CurrentMonth re-assign CurrentDay after they change, so the day is re-clamped whenever
        /// the month length can change.
        /// </summary>
        public class EditDateTimeHelper : ObservableObject
        {
            private int currentHour;
            public int CurrentHour
            {
                get
                {
                    return currentHour;
                }
                set
                {
                    currentHour = value;
                    this.RaisePropertyChanged("CurrentHour");
                }
            }

            private int currentMinute;
            public int CurrentMinute
            {
                get 
                {
                    return currentMinute;
                }
                set 
                {
                    currentMinute = value;
                    this.RaisePropertyChanged("CurrentMinute");
                }
            }

            private string currentAMPM;
            public string CurrentAMPM
            {
                get 
                {
                    return currentAMPM;
                }
                set 
                {
                    currentAMPM = value;
                    this.RaisePropertyChanged("CurrentAMPM");
                }
            }

            private int currentDay;
            public int CurrentDay
            {
                get 
                {
                    return currentDay;
                }
                set 
                {
                    // Clamping loses the old day: day 31 with February 2024 stored becomes 29 and
                    // stays 29 if the month later moves to March. ClampDay reads currentYear,
                    // which starts at 0, so a year must be set before any day or
                    // DateTime.DaysInMonth throws.
                    currentDay = ClampDay(value);
                    this.RaisePropertyChanged("CurrentDay");
                }
            }

            private int currentYear;
            public int CurrentYear
            {
                get 
                {
                    return currentYear;
                }
                set 
                {
                    // An out-of-range year snaps to the nearest limit, so 2099 plus two becomes
                    // 2100. The day is then re-clamped because a year change can shorten February
                    // from 29 to 28.
                    currentYear = Math.Max(2010, Math.Min(2100, value));
                    this.RaisePropertyChanged("CurrentYear");
                    CurrentDay = currentDay;
                }
            }

            private MonthNames currentMonth;
            public MonthNames CurrentMonth
            {
                get
                {
                    return currentMonth;
                }
                set
                {
                    currentMonth = value;
                    this.RaisePropertyChanged("CurrentMonth");
                    CurrentDay = currentDay;
                }
            }

            public void IncreaseMonth()
            {
                // Stops at December instead of wrapping to January; DecreaseMonth likewise stops
                // at January. The setter then re-clamps the day.
                this.CurrentMonth = (MonthNames) Math.Max(0, Math.Min(11, (int)this.currentMonth + 1));
            }

            public void DecreaseMonth()
            {
                this.CurrentMonth = (MonthNames)Math.Max(0, Math.Min(11, (int)this.currentMonth - 1));
            }

            public int ClampDay(int newDay)
            {
                // Returns newDay limited to 1 through the length of the stored month: with April
                // 2023, 31 gives 30 and 0 gives 1.
                return Math.Max(1,Math.Min(newDay, DateTime.DaysInMonth(this.currentYear, (1 + (int)this.currentMonth))));
            }
        }

        EditDateTimeHelper helper = new EditDateTimeHelper();

        public EditDateTimeControl()
        {
            InitializeComponent();
            EditDateTime();
            // EditDateTime runs before DataContext is set, so the first binding pass already sees
            // the current time.
            this.DataContext = helper;
        }

        public void EditDateTime()

        {
            DateTime theTime = DateTime.Now;
            // Converts 24-hour to 12-hour form: 0 shows as 12 (with AM), 12 stays 12 (with PM),
            // and 15 becomes 3.
            helper.CurrentHour = theTime.Hour == 12 || theTime.Hour == 0 ? 12 : theTime.Hour % 12;
            helper.CurrentMinute = theTime.Minute;
            helper.CurrentAMPM = theTime.Hour >= 12 ? "PM" : "AM"; // 0 is 12-1 am, 12pm - 12am
            // The year must be set before the day, because currentYear starts at 0 and ClampDay
            // needs a valid year.
            helper.CurrentYear = theTime.Year; ;
            helper.CurrentDay = theTime.Day;
            helper.CurrentMonth = (MonthNames)(theTime.Month - 1);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // The UIContext is resolved from the container on each click rather than held in a
            // field.
            UIContext ui = Gen2Container.Current.Resolve<UIContext>();
            ui.HideEditDateTimeDialog();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            UIContext ui = Gen2Container.Current.Resolve<UIContext>();
            SYSTEMTIME sysTime = new SYSTEMTIME();

            // Maps a 12-hour value plus AM/PM back to 0–23: 12 AM gives 0, 12 PM gives 12, 3 PM
            // gives 15 and 11 AM gives 11. The modulo leaves these unchanged because the PM branch
            // tops out at 23.
            sysTime.wHour = (short)(helper.CurrentHour == 12 ? helper.CurrentHour + (helper.CurrentAMPM == "AM" ? -12 : 0) : (helper.CurrentHour + (helper.CurrentAMPM == "PM" ? 12 : 0)) % 24);
            sysTime.wMinute = (short) (helper.CurrentMinute);
            // Seconds and milliseconds are zeroed, so the clock lands exactly on the chosen
            // minute. wDayOfWeek stays 0, which SetLocalTime ignores.
            sysTime.wSecond = sysTime.wMilliseconds = 0;
            sysTime.wYear = (short)(helper.CurrentYear);
            sysTime.wDay = (short)(helper.CurrentDay);
            sysTime.wMonth = (short)((int)(helper.CurrentMonth)+1);
            
            // The return value is not read, so the dialog closes whether or not the call
            // succeeded. The half-second sleep that follows blocks the UI thread before the dialog
            // hides.
            SetLocalTime(ref sysTime);
            System.Threading.Thread.Sleep(500);
            ui.HideEditDateTimeDialog();
        }
        

        private void HourUpButton_Click(object sender, RoutedEventArgs e)
        {
            // The hour stops at 1 and 12 without wrapping, so 12 up stays 12 and AM/PM does not
            // flip. Minutes likewise stop at 0 and 59.
            helper.CurrentHour = Math.Max(1,Math.Min(12,helper.CurrentHour + 1));
        }

        private void MinuteUpButton_Click(object sender, RoutedEventArgs e)
        {
            helper.CurrentMinute = Math.Max(0,Math.Min(59, helper.CurrentMinute + 1));
        }

        private void AMPMUpButton_Click(object sender, RoutedEventArgs e)
        {
            // Both AM/PM arrows toggle, so the up and down buttons act the same.
            if (helper.CurrentAMPM == "AM")
            {
                helper.CurrentAMPM = "PM";
            }
            else
            {
                helper.CurrentAMPM = "AM";
            }
        }

        private void HourDownButton_Click(object sender, RoutedEventArgs e)
        {
            helper.CurrentHour = Math.Max(1, Math.Min(12, helper.CurrentHour - 1));
        }

        private void MinuteDownButton_Click(object sender, RoutedEventArgs e)
        {
            helper.CurrentMinute = Math.Max(0,Math.Min(59, helper.CurrentMinute - 1));
        }

        private void AMPMDownButton_Click(object sender, RoutedEventArgs e)
        {
            if (helper.CurrentAMPM == "AM")
            {
                helper.CurrentAMPM = "PM";
            }
            else
            {
                helper.CurrentAMPM = "AM";
            }
        }

        private void DayUpButton_Click(object sender, RoutedEventArgs e)
        {
            // The setter clamps, so day 31 up stays 31 and day 1 down stays 1.
            helper.CurrentDay += 1;
        }

        private void MonthUpButton_Click(object sender, RoutedEventArgs e)
        {
            helper.IncreaseMonth();
        }

        private void YearUpButton_Click(object sender, RoutedEventArgs e)
        {
            // Year changes go through the setter, which caps the year at 2010–2100 and re-clamps
            // the day: 29 Feb 2024 plus one year becomes 28 Feb 2025.
            helper.CurrentYear += 1;
        }

        private void DayDownButton_Click(object sender, RoutedEventArgs e)
        {
            helper.CurrentDay -= 1;
        }

        private void MonthDownButton_Click(object sender, RoutedEventArgs e)
        {
            helper.DecreaseMonth();
        }

        private void YearDownButton_Click(object sender, RoutedEventArgs e)
        {
            helper.CurrentYear -= 1;
        }
    }
}
