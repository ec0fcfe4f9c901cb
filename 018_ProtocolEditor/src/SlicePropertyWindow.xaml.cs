/*
 * Modal dialog for a slice's name, duration and temperature: EditSliceProperty seeds the static
 * fields and text boxes, blocks in ShowDialog, and returns true only after an accepted OK, after
 * which the caller reads SliceName, Duration and Temperature.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ProtocolEditor
{
	/// <summary>
	/// Interaction logic for SlicePropertyWindow.xaml
	/// </summary>
	public partial class SlicePropertyWindow : Window
	{
		public SlicePropertyWindow()
		{
			this.InitializeComponent();
		}

		public bool EditSliceProperty(string name, int duration, double temperature)
		{
			SliceName = name;
			Duration = duration;
			Temperature = temperature;

			NameText.Text = SliceName;
			DurationText.Text = duration.ToString();
			TemperatureText.Text = temperature.ToString();
			this.ShowDialog();
			return (ok);
		}

		public static string SliceName = "";
		public static int Duration = 0;
		public static double Temperature = 10;
		private bool ok = false;

		private void OkBtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				string newSlice = NameText.Text.Trim();
				if (string.IsNullOrEmpty(newSlice)) { MessageBox.Show("Slice name should not be empty"); return; }

				int newDur = Convert.ToInt16(DurationText.Text.Trim());
				// Duration must be 1 to 1000 inclusive; a failing value shows a message and
				// returns without closing.
				if ((newDur < 1) || (newDur > 1000)) { MessageBox.Show("Invalid duration"); return; }

				double newTemp = Convert.ToDouble(TemperatureText.Text.Trim());
				// Temperature must lie between 0 and 99 inclusive, so 99.5 is rejected.
				if ((newTemp < 0) || (newTemp > 99)) { MessageBox.Show("Invalid temperature"); return; }

				// Statics are assigned only after all three checks pass, so a rejected field never
				// leaves a partial update.
				SliceName = newSlice;
				Duration = newDur;
				Temperature = newTemp;
			}
			catch (Exception ex) { MessageBox.Show("Invalid numerical input:" + ex.Message); return; }
			ok = true;
			this.Close();
		}

		private void CancelBtn_Click(object sender, RoutedEventArgs e)
		{
			ok = false;
			this.Close();
		}
	}
}
