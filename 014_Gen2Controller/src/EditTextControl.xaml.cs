/*
 * Provides an on-screen keyboard dialog for editing a short text value. Three rows of
 * EditTextKeyInfo keys are bound to item panels, and the mode buttons set the IsAlt and IsUpper
 * flags across every key. Each key shows either its letter or its alternate symbol, in lower or
 * upper case. EditText must be called to open an edit: it resets both modes, sets the title and
 * starting text, and stores the callback. OK pushes the box's text into Text, hides the dialog and
 * hands that text to the callback.
 */
using Gen2Core;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Gen2Controller
{
	/// <summary>
	/// Holds one key's two strings and which of them to show. Changing IsUpper or IsAlt raises a
	/// change for DisplayedContent, so the bound key label refreshes.
	/// </summary>
	public class EditTextKeyInfo : ObservableObject
	{
		private string content;
		public string Content
		{
			get { return content; }
			set { content = value; }
		}

		private string altContent;
		public string AltContent
		{
			get { return altContent; }
			set { altContent = value; }
		}

		private bool isUpper;
		public bool IsUpper
		{
			get { return isUpper; }
			set { isUpper = value; RaisePropertyChanged("DisplayedContent"); }
		}

		private bool isAlt;
		public bool IsAlt
		{
			get { return isAlt; }
			set { isAlt = value; RaisePropertyChanged("DisplayedContent");}
		}

		/// <summary>
		/// The alternate string takes priority, and then case is applied. For the key ("q","1"),
		/// upper mode gives "Q" and alternate mode gives "1". Both modes together still give "1",
		/// because digits have no upper case.
		/// </summary>
		public string DisplayedContent
		{
			get 
			{
				if (isAlt)
					return isUpper ? altContent.ToUpperInvariant() : altContent;
				return isUpper ? content.ToUpperInvariant() : content;
			}
		}

		public EditTextKeyInfo(string content, string alt)
		{
			this.content = content;
			this.altContent = alt;
		}
	}

	/// <summary>
	/// Interaction logic for EditTextControl.xaml
	/// </summary>
	public partial class EditTextControl : UserControl
	{
		UIContext ui;

		/// <summary>
		/// The rows are filled before InitializeComponent and then assigned as ItemsSource. Each
		/// key's item container therefore gets its EditTextKeyInfo as DataContext, which
		/// Button_Click relies on.
		/// </summary>
		public EditTextControl(UIContext ui)
		{
			this.ui = ui;
			firstRow.Add(new EditTextKeyInfo("q", "1"));
			firstRow.Add(new EditTextKeyInfo("w", "2"));
			firstRow.Add(new EditTextKeyInfo("e", "3"));
			firstRow.Add(new EditTextKeyInfo("r", "4"));
			firstRow.Add(new EditTextKeyInfo("t", "5"));
			firstRow.Add(new EditTextKeyInfo("y", "6"));
			firstRow.Add(new EditTextKeyInfo("u", "7"));
			firstRow.Add(new EditTextKeyInfo("i", "8"));
			firstRow.Add(new EditTextKeyInfo("o", "9"));
			firstRow.Add(new EditTextKeyInfo("p", "0"));
			firstRow.Add(new EditTextKeyInfo("[", "{"));
			firstRow.Add(new EditTextKeyInfo("]", "}"));

			secondRow.Add(new EditTextKeyInfo("a", "<"));
			secondRow.Add(new EditTextKeyInfo("s", ">"));
			secondRow.Add(new EditTextKeyInfo("d", ":"));
			secondRow.Add(new EditTextKeyInfo("f", ";"));
			secondRow.Add(new EditTextKeyInfo("g", "("));
			secondRow.Add(new EditTextKeyInfo("h", ")"));
			secondRow.Add(new EditTextKeyInfo("j", "$"));
			secondRow.Add(new EditTextKeyInfo("k", "&"));
			secondRow.Add(new EditTextKeyInfo("l", "@"));
			secondRow.Add(new EditTextKeyInfo("\\", "|"));

			thirdRow.Add(new EditTextKeyInfo("z", "="));
			thirdRow.Add(new EditTextKeyInfo("x", "/"));
			thirdRow.Add(new EditTextKeyInfo("c", "-"));
			thirdRow.Add(new EditTextKeyInfo("v", "+"));
			thirdRow.Add(new EditTextKeyInfo("b", "*"));
			thirdRow.Add(new EditTextKeyInfo("n", "%"));
			thirdRow.Add(new EditTextKeyInfo("m", "#"));
			thirdRow.Add(new EditTextKeyInfo(".", "!"));
			thirdRow.Add(new EditTextKeyInfo(",", "?"));

			InitializeComponent();
			this.EditTextBox.DataContext = this;

			FirstRowPanel.ItemsSource = firstRow;
			SecondRowPanel.ItemsSource = secondRow;
			ThirdRowPanel.ItemsSource = thirdRow;

			// This is read after InitializeComponent, once the XAML has created the binding on the
			// box's Text. OKButton_Click uses it to push typed text to the source.
			textBinding = EditTextBox.GetBindingExpression(TextBox.TextProperty);
		}

		System.Windows.Data.BindingExpression textBinding;

		public string Text
		{
			get { return (string)GetValue(BarcodeProperty); }
			set { SetValue(BarcodeProperty, value); }
		}
		public static readonly DependencyProperty BarcodeProperty =
			DependencyProperty.Register("Text",
			typeof(string), typeof(EditTextControl),
			new UIPropertyMetadata(""));

		public string LastError
		{
			get { return (string)GetValue(LastErrorProperty); }
			set { SetValue(LastErrorProperty, value); }
		}
		public static readonly DependencyProperty LastErrorProperty =
			DependencyProperty.Register("LastError",
			typeof(string), typeof(EditTextControl),
			new UIPropertyMetadata(null));

		ObservableCollection<EditTextKeyInfo> firstRow = new ObservableCollection<EditTextKeyInfo>();
		ObservableCollection<EditTextKeyInfo> secondRow = new ObservableCollection<EditTextKeyInfo>();
		ObservableCollection<EditTextKeyInfo> thirdRow = new ObservableCollection<EditTextKeyInfo>();

		System.Action<string> okAction;

		public void EditText(string title, string text, System.Action<string> okAction)
		{
			GoLower();
			SetAlt(false);
			this.TitleTextBlock.Text = title;
			this.Text = text;
			this.okAction = okAction;
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			ui.HideEditTextDialog();
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			// Writes the box's current text back to its binding source before Text is read.
			textBinding.UpdateSource();
			ui.HideEditTextDialog();
			string text = this.Text;
			// The text is captured first, and the callback is started as a separate task so the
			// click handler returns without waiting for it.
			if (okAction != null)
				System.Threading.Tasks.Task.Factory.StartNew(() => { okAction(text); });
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// Upper case lasts for one key only: after any key is entered, GoLower returns every
			// key to lower case. Alternate mode stays on until it is toggled.
			AppendText(((sender as Control).DataContext as EditTextKeyInfo).DisplayedContent);
			GoLower();
		}

		private void SpaceButton_Click(object sender, RoutedEventArgs e)
		{
			GoLower();
			AppendText(" ");
		}

		private void AppendText(string s)
		{
			// Keys stop adding text once the box holds more than 32 characters. At exactly 32, one
			// more character is still added, so the on-screen keys can reach 33.
			if (this.EditTextBox.Text.Length > 32)
				return;

			// When the box has focus, the text goes in as a text input event. It then lands at the
			// caret and replaces any selection, as typed text would.
			if ( this.EditTextBox.IsFocused )
			{
				EditTextBox.RaiseEvent(
					new TextCompositionEventArgs(
						InputManager.Current.PrimaryKeyboardDevice,
						new TextComposition(InputManager.Current, EditTextBox, s))
					{
						RoutedEvent = TextCompositionManager.TextInputEvent
					} );
			}
			else
			{
				this.EditTextBox.Text += s;
			}

			this.LastError = null;
		}

		private void ClearButton_Click(object sender, RoutedEventArgs e)
		{
			this.EditTextBox.Text = "";
		}

		private void BackspaceButton_Click(object sender, RoutedEventArgs e)
		{
			GoLower();

			// Uses the same split as AppendText. A focused box gets a simulated Back key press at
			// the caret. Otherwise the last character is removed, and an empty box is left
			// unchanged.
			if ( this.EditTextBox.IsFocused )
			{
				EditTextBox.RaiseEvent(
					new KeyEventArgs(
						Keyboard.PrimaryDevice,
						PresentationSource.FromVisual(EditTextBox), 0, Key.Back)
					{
						RoutedEvent = Keyboard.KeyDownEvent
					} );
			}
			else if (EditTextBox.Text.Length > 0)
				EditTextBox.Text = EditTextBox.Text.Remove(EditTextBox.Text.Length - 1);

			this.LastError = null;
		}

		private void NumberModeButton_Click(object sender, RoutedEventArgs e)
		{
			foreach (var x in firstRow)
				x.IsAlt = !x.IsAlt;
			foreach (var x in secondRow)
				x.IsAlt = !x.IsAlt;
			foreach (var x in thirdRow)
				x.IsAlt = !x.IsAlt;
		}


		private void SetAlt(bool b)
		{
			foreach (var x in firstRow)
				x.IsAlt = b;
			foreach (var x in secondRow)
				x.IsAlt = b;
			foreach (var x in thirdRow)
				x.IsAlt = b;
		}

		private void GoLower()
		{
			foreach (var x in firstRow)
				x.IsUpper = false;
			foreach (var x in secondRow)
				x.IsUpper = false;
			foreach (var x in thirdRow)
				x.IsUpper = false;
		}

		private void UpperModeButton_Click(object sender, RoutedEventArgs e)
		{
			foreach (var x in firstRow)
				x.IsUpper = true;
			foreach (var x in secondRow)
				x.IsUpper = true;
			foreach (var x in thirdRow)
				x.IsUpper = true;
		}

	}
}
