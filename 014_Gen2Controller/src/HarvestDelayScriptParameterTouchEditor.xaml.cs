/*
 * Lets the user pick a harvest delay on a slider and shows the resulting time window and end time.
 * When ScriptParameter is assigned, UpdateHelper sets the earliest end (script start or now, plus
 * run time) and the latest end (plus maximum delay) in an EditDelayHelper. That helper is the
 * slider area's data context. Each slider move turns the slider's fraction into whole minutes of
 * delay and stores both values back on the parameter. If the earliest end has passed,
 * ChangeMinTime moves the window start to now, and the available delay shrinks by the same amount.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Threading;



namespace Gen2Controller
{
	/// <summary>
	/// Interaction logic for HarvestDelayScriptParameterTouchEditor.xaml
	/// </summary>
	public partial class HarvestDelayScriptParameterTouchEditor : UserControl
	{
		public HarvestDelayScriptParameter ScriptParameter
		{
			get { return (HarvestDelayScriptParameter)GetValue(ScriptParameterProperty); }
			set { SetValue(ScriptParameterProperty, value); }
		}

		public static readonly DependencyProperty ScriptParameterProperty =
			DependencyProperty.Register("ScriptParameter",
			typeof(HarvestDelayScriptParameter), typeof(HarvestDelayScriptParameterTouchEditor),
			new UIPropertyMetadata(null, OnParameterChanged));

		/// <summary>
		/// Keeps minTime as given and tracks the effective window start in left_min_time.
		/// ChangeMinTime moves that start to now once minTime has passed. DeltaMinTime is the gap
		/// between the two and stays zero until then.
		/// </summary>
		public class EditDelayHelper : Gen2Core.ObservableObject
		{
			double currentValue;
			public double CurrentValue
			{
				get { return currentValue; }
				set
				{
					currentValue = value;
					base.RaisePropertyChanged("CurrentValue");
					base.RaisePropertyChanged("CurrentEndTime");
					base.RaisePropertyChanged("CurrentEndDate");
				}
			}

			DateTime left_min_time;
			DateTime minTime;
			DateTime maxTime;

			/// <summary>
			/// Resets the delay to zero and the effective start to minTime. Raising a change with a
			/// null name tells bindings that every property may have changed.
			/// </summary>
			public void SetTimes(DateTime minTime, DateTime maxTime)
			{
				this.minTime = minTime;
				this.maxTime = maxTime;
				this.currentValue = 0;
				this.left_min_time = minTime;
				RaisePropertyChanged(null);
			}

			// true when the minTime is set to the future( now is earlier than minTime)
			public bool nowIsEarlierThanMinTime = true;	

			public bool NowIsEarlierThanMinTime
			{
				get { return nowIsEarlierThanMinTime; }
				set { nowIsEarlierThanMinTime = value; RaisePropertyChanged("NowIsEarlierThanMinTime"); }
			}

			/*
			 * Calculate the delta time when the help time is changed to now from a future time
			 */
			public TimeSpan DeltaMinTime
			{
				get
				{
					return left_min_time.Subtract(minTime);
				}
			}

			/// <summary>
			/// Samples the clock only when called, so the window start follows the current time
			/// only if this is called again, for example through AdjustMinTime.
			/// </summary>
			public void ChangeMinTime()
			{
				if (DateTime.Now.CompareTo(minTime) < 0)
				{
					NowIsEarlierThanMinTime = true;				// if now is earlier than minTime, do keep anything constant this way
					return;
				}
				NowIsEarlierThanMinTime = false;			// if minTime <= now, change left_min_time to now, leaving minTime as a hole
				left_min_time = DateTime.Now;	
				RaisePropertyChanged("MinTime");
				RaisePropertyChanged("MinDate");			//time changed, so the date changed, do not forget
			}

			public string MinDate
			{
				get 
				{
					DateTime tempTime = minTime;
					if (!NowIsEarlierThanMinTime)
						tempTime = left_min_time;
					string s = "Today";
					// Compares calendar days only. One day ahead gives "Tomorrow" and more gives
					// the short date. The same day, or any earlier day, gives "Today".
					TimeSpan t = tempTime.Date - DateTime.Now.Date;
					if (t.TotalDays == 1)
						s = "Tomorrow";
					else if (t.TotalDays > 1)
						s = tempTime.ToShortDateString();
					return s;
				}
			}

			public string MinTime
			{
				get
				{
					if (NowIsEarlierThanMinTime)
						return minTime.ToShortTimeString();
					else 
						return left_min_time.ToShortTimeString();
				}
			}

			public string MaxDate
			{
				get
				{
					string s = "Today";
					TimeSpan t = maxTime.Date - DateTime.Now.Date;
					if (t.TotalDays == 1)
						s = "Tomorrow";
					else if (t.TotalDays > 1)
						s = maxTime.ToShortDateString();
					return s;
				}
			}
			public string MaxTime
			{
				get
				{
					return maxTime.ToShortTimeString();
				}
			}
			/// <summary>
			/// The end time is the effective start plus the delay. For example, a start of 14:00
			/// with 45 minutes gives 14:45.
			/// </summary>
			public string CurrentEndTime
			{
				get
				{
					if (NowIsEarlierThanMinTime)
					{
						DateTime dt = minTime.AddMinutes(currentValue);
						return dt.ToShortTimeString();
					}
					else 
						return left_min_time.AddMinutes(currentValue).ToShortTimeString();
				}
			}

			public string CurrentEndDate
			{
				get
				{
					DateTime tempTime = minTime;
					if (!NowIsEarlierThanMinTime) 
						tempTime = left_min_time;
					string s = "Today";
					TimeSpan t = tempTime.AddMinutes(currentValue).Date - DateTime.Now.Date;
					if (t.TotalDays == 1)
						s = "Tomorrow";
					else if (t.TotalDays > 1)
					{
						s = tempTime.AddMinutes(currentValue).ToShortDateString();
					}
					return s;
				}
			}
		}

		EditDelayHelper helper = new EditDelayHelper();

		private static void OnParameterChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			(obj as HarvestDelayScriptParameterTouchEditor).UpdateHelper();
		}

		private void UpdateHelper()
		{
			if (this.ScriptParameter == null)
				return;
			DateTime startDate = DateTime.Now;
			// 如果脚本有开始时间
			if (this.ScriptParameter.ScriptStartTime.CompareTo(DateTime.MinValue) > 0)
				startDate = this.ScriptParameter.ScriptStartTime;
			// Example: with no start time, now 10:00, a run time of 60 and a max delay of 120, the
			// window runs from 11:00 to 13:00.
			helper.SetTimes(startDate.AddMinutes(this.ScriptParameter.ScriptTimeInMinutes), startDate.AddMinutes(this.ScriptParameter.ScriptTimeInMinutes + this.ScriptParameter.MaxDelayTimeInMinutes));
			// SetTimes zeroed the value, so the stored one is restored. ChangeMinTime runs
			// first, so if the slider value changes here, ValueChanged recomputes it with the
			// current DeltaMinTime.
			helper.ChangeMinTime();
			helper.CurrentValue = this.ScriptParameter.CurrentValue;
			this.TimeSlider.Value = this.ScriptParameter.LastSliderValue;
		}

		/// <summary>
		/// Requires ScriptParameter to be set. The value is truncated to whole minutes, so 45.7
		/// becomes 45. The slider is set last, so if its value changes, ValueChanged recomputes the
		/// minutes from the slider position.
		/// </summary>
		public void RestoreInit(double initSliderValue, double initValue)
		{
			this.ScriptParameter.LastSliderValue = initSliderValue;
			this.ScriptParameter.CurrentValue = (int)initValue;
			helper.CurrentValue = this.ScriptParameter.CurrentValue;
			this.TimeSlider.Value = this.ScriptParameter.LastSliderValue;
		}

		public void AdjustMinTime()
		{
			helper.ChangeMinTime();
		}

		public EditDelayHelper Helper
		{
			get { return helper; }
		}

		/// <summary>
		/// helper exists before the constructor body runs. ValueChanged skips its work while
		/// ScriptParameter is null, so slider events during InitializeComponent change nothing.
		/// </summary>
		public HarvestDelayScriptParameterTouchEditor()
		{
			InitializeComponent();
			this.SliderContainer.DataContext = helper;
		}

		private void TimeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (helper != null && this.ScriptParameter != null)
			{
				// The available delay shrinks by however far the start was moved to now. Example:
				// a max delay of 120, a start moved 30 minutes, and the slider at half its maximum
				// give round(90 × 0.5) = 45 minutes. The end therefore stays at or before maxTime.
				double delayInMinutes = this.ScriptParameter.MaxDelayTimeInMinutes - helper.DeltaMinTime.TotalMinutes;
				helper.CurrentValue = Math.Round(delayInMinutes * this.TimeSlider.Value / this.TimeSlider.Maximum);
				this.ScriptParameter.LastSliderValue = this.TimeSlider.Value;
				this.ScriptParameter.CurrentValue = (int)helper.CurrentValue;
			}
		}
	}
}
