/*
 * Modal dialog for a segment's name and repeat count: EditSegmentProperty seeds the static SegName
 * and Repeats and the text boxes, blocks in ShowDialog, then returns true only after an accepted
 * OK. Valid OK input overwrites the statics, which the caller reads afterwards; Cancel or closing
 * the window keeps the passed-in values.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ProtocolEditor
{
	/// <summary>
	/// Interaction logic for SegmentPropertyWindow.xaml
	/// </summary>
	public partial class SegmentPropertyWindow : Window
	{
		public SegmentPropertyWindow()
		{
			this.InitializeComponent();
		}

		public bool EditSegmentProperty(string name, int repeats)
		{
			SegName = name;
			Repeats = repeats;

			NameText.Text = SegName;
			RepeatText.Text = repeats.ToString();
			this.ShowDialog();
			return (ok);
		}

		public static string SegName = "";
		public static int Repeats = 1;
		private bool ok = false;

		private void OkBtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				string newSeg = NameText.Text.Trim();
				if (string.IsNullOrEmpty(newSeg)) { MessageBox.Show("Segment name should not be empty"); return; }

				// Convert.ToInt16 throws on non-numeric text or values above 32767, such as
				// "40000"; the catch reports it and the dialog stays open.
				int newRepeat = Convert.ToInt16(RepeatText.Text.Trim());
				if (newRepeat < 1) {MessageBox.Show("Invalid repeat number"); return; }

				SegName = newSeg;
				Repeats = newRepeat;
			}
			catch (Exception ex) {MessageBox.Show("Invalid numerical input:" + ex.Message); return; }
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
