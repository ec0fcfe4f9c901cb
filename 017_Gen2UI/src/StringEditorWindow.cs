/*
 * A modal on-screen keyboard dialog that edits one string, reused through the static Edit method.
 * Four rows of KeyInfo keys are filled in the constructor, and key presses reach KeyInfoPress
 * through KeyCommand. Each insertion either raises a synthetic text-input event on the focused
 * text box and pushes the result through its captured binding, or appends to the end of the text
 * when the box is not focused. One shift state is mirrored onto every key and both shift toggles,
 * and it is cleared after each typed key. OK and Cancel only hide the window, so the same instance
 * can be shown again.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using Gen2Core;
using System.ComponentModel;

namespace Gen2UI
{
    public partial class StringEditorWindow : Window, IDataErrorInfo
    {
        /// <summary>
        /// One shared instance, created on the first Edit call and reused by every later call.
        /// </summary>
        private static StringEditorWindow editor;
        /// <summary>
        /// Edit sets this to the incoming value before the dialog is shown.
        /// </summary>
        public static readonly DependencyProperty TextValueProperty = DependencyProperty.Register("TextValue", typeof(string), typeof(StringEditorWindow), new UIPropertyMetadata(""));

        /// <summary>
        /// Keys are listed in the order they are added in the constructor: 13, 13, 11 and 10 keys
        /// for the four rows.
        /// </summary>
        private ObservableCollection<KeyInfo> firstRowKeys = new ObservableCollection<KeyInfo>();
        public ObservableCollection<KeyInfo> FirstRowKeys { get { return firstRowKeys; } }

        private ObservableCollection<KeyInfo> secondRowKeys = new ObservableCollection<KeyInfo>();
        public ObservableCollection<KeyInfo> SecondRowKeys { get { return secondRowKeys; } }

        private ObservableCollection<KeyInfo> thirdRowKeys = new ObservableCollection<KeyInfo>();
        public ObservableCollection<KeyInfo> ThirdRowKeys { get { return thirdRowKeys; } }

        private ObservableCollection<KeyInfo> fourthRowKeys = new ObservableCollection<KeyInfo>();
        public ObservableCollection<KeyInfo> FourthRowKeys { get { return fourthRowKeys; } }

        public StringEditorWindow()
        {
            // Merged before InitializeComponent so that resources the markup looks up while
            // loading can already be found.
            Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            
            InitializeComponent();

            // In each key, KeyString is the unshifted character and AltKeyString is the character
            // typed while shift is on.
            firstRowKeys.Add(new KeyInfo() { KeyString = "`", AltKeyString = "~" });
            firstRowKeys.Add(new KeyInfo() { KeyString = "1", AltKeyString = "!" });
            firstRowKeys.Add(new KeyInfo() { KeyString = "2", AltKeyString = "@" });
            firstRowKeys.Add(new KeyInfo() { KeyString = "3", AltKeyString = "#" });
            firstRowKeys.Add(new KeyInfo() { KeyString = "4", AltKeyString = "$" });
            firstRowKeys.Add(new KeyInfo() { KeyString = "5", AltKeyString = "%" });
            firstRowKeys.Add(new KeyInfo() { KeyString = "6", AltKeyString = "^" });
            firstRowKeys.Add(new KeyInfo() { KeyString = "7", AltKeyString = "&" });
            firstRowKeys.Add(new KeyInfo() { KeyString = "8", AltKeyString = "*" });
            firstRowKeys.Add(new KeyInfo() { KeyString = "9", AltKeyString = "(" });
            firstRowKeys.Add(new KeyInfo() { KeyString = "0", AltKeyString = ")" });
            firstRowKeys.Add(new KeyInfo() { KeyString = "-", AltKeyString = "_" });
            firstRowKeys.Add(new KeyInfo() { KeyString = "=", AltKeyString = "+" });

            secondRowKeys.Add(new KeyInfo() { KeyString = "q", AltKeyString = "Q" });
            secondRowKeys.Add(new KeyInfo() { KeyString = "w", AltKeyString = "W" });
            secondRowKeys.Add(new KeyInfo() { KeyString = "e", AltKeyString = "E" });
            secondRowKeys.Add(new KeyInfo() { KeyString = "r", AltKeyString = "R" });
            secondRowKeys.Add(new KeyInfo() { KeyString = "t", AltKeyString = "T" });
            secondRowKeys.Add(new KeyInfo() { KeyString = "y", AltKeyString = "Y" });
            secondRowKeys.Add(new KeyInfo() { KeyString = "u", AltKeyString = "U" });
            secondRowKeys.Add(new KeyInfo() { KeyString = "i", AltKeyString = "I" });
            secondRowKeys.Add(new KeyInfo() { KeyString = "o", AltKeyString = "O" });
            secondRowKeys.Add(new KeyInfo() { KeyString = "p", AltKeyString = "P" });
            secondRowKeys.Add(new KeyInfo() { KeyString = "[", AltKeyString = "{" });
            secondRowKeys.Add(new KeyInfo() { KeyString = "]", AltKeyString = "}" });
            secondRowKeys.Add(new KeyInfo() { KeyString = "\\", AltKeyString = "|" });

            thirdRowKeys.Add(new KeyInfo() { KeyString = "a", AltKeyString = "A" });
            thirdRowKeys.Add(new KeyInfo() { KeyString = "s", AltKeyString = "S" });
            thirdRowKeys.Add(new KeyInfo() { KeyString = "d", AltKeyString = "D" });
            thirdRowKeys.Add(new KeyInfo() { KeyString = "f", AltKeyString = "F" });
            thirdRowKeys.Add(new KeyInfo() { KeyString = "g", AltKeyString = "G" });
            thirdRowKeys.Add(new KeyInfo() { KeyString = "h", AltKeyString = "H" });
            thirdRowKeys.Add(new KeyInfo() { KeyString = "j", AltKeyString = "J" });
            thirdRowKeys.Add(new KeyInfo() { KeyString = "k", AltKeyString = "K" });
            thirdRowKeys.Add(new KeyInfo() { KeyString = "l", AltKeyString = "L" });
            thirdRowKeys.Add(new KeyInfo() { KeyString = ";", AltKeyString = ":" });
            thirdRowKeys.Add(new KeyInfo() { KeyString = "'", AltKeyString = "\"" });

            fourthRowKeys.Add(new KeyInfo() { KeyString = "z", AltKeyString = "Z" });
            fourthRowKeys.Add(new KeyInfo() { KeyString = "x", AltKeyString = "X" });
            fourthRowKeys.Add(new KeyInfo() { KeyString = "c", AltKeyString = "C" });
            fourthRowKeys.Add(new KeyInfo() { KeyString = "v", AltKeyString = "V" });
            fourthRowKeys.Add(new KeyInfo() { KeyString = "b", AltKeyString = "B" });
            fourthRowKeys.Add(new KeyInfo() { KeyString = "n", AltKeyString = "N" });
            fourthRowKeys.Add(new KeyInfo() { KeyString = "m", AltKeyString = "M" });
            fourthRowKeys.Add(new KeyInfo() { KeyString = ",", AltKeyString = "<" });
            fourthRowKeys.Add(new KeyInfo() { KeyString = ".", AltKeyString = ">" });
            fourthRowKeys.Add(new KeyInfo() { KeyString = "/", AltKeyString = "?" });

            // Read after InitializeComponent because the binding on the text box exists only once
            // the markup has loaded.
            textBinding = EditTextBox.GetBindingExpression(TextBox.TextProperty);
        }

        public string TextValue
        {
            get { return (string)GetValue(TextValueProperty); }
            set { SetValue(TextValueProperty, value); }
        }

        /// <summary>
        /// Returns once the dialog is hidden. newValue starts equal to the input, so the input
        /// comes back unchanged unless OK replaces it.
        /// </summary>
        public static string Edit(string title, string value)
        {
            if (editor == null)
            {
                editor = new StringEditorWindow();
            }
            // DataContext is the window itself, so bindings resolve against TextValue, the key
            // rows and KeyCommand.
            editor.DataContext = editor;
            editor.Title = title;
            editor.newValue = editor.oldValue = value;
            editor.TextValue = value;
            editor.ShowDialog();

            return editor.newValue;
        }

        /// <summary>
        /// Focusing and selecting all means the first key press replaces the whole text, because a
        /// focused insertion replaces the selection.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            EditTextBox.Focus();
            EditTextBox.SelectAll();
        }

        private string oldValue, newValue;

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Surrounding whitespace is dropped. For example, "  ab " is returned as "ab".
            newValue = EditTextBox.Text.Trim();
            Hide();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
           
            newValue = oldValue;
            Hide();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
             // Empties the text without changing the shift state.
             EditTextBox.Text = "";
        }

        /// <summary>
        /// The binding on EditTextBox.Text. UpdateSource pushes edits to its source right away
        /// instead of waiting for the binding's own update trigger.
        /// </summary>
        System.Windows.Data.BindingExpression textBinding;
        private void SpaceButton_Click(object sender, RoutedEventArgs e)
        {
            // Text is inserted only while the current text is at most 256 characters long.
            if (EditTextBox.Text.Length <= 256)
            {
                if (EditTextBox.IsFocused)
                {
                    // A synthetic TextInput event lets the text box handle the space itself, so it
                    // goes at the caret and replaces any selection.
                    EditTextBox.RaiseEvent(new TextCompositionEventArgs(InputManager.Current.PrimaryKeyboardDevice, new TextComposition(InputManager.Current, EditTextBox, " ")) { RoutedEvent = TextCompositionManager.TextInputEvent });
                    textBinding.UpdateSource();
                }
                else
                    EditTextBox.Text += " ";
            }

            // Shift lasts for one insertion only. The same reset follows paste, backspace and
            // every key press.
            SetIsShifted(false);
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            // Copies the selection if there is one, otherwise the whole text.
            Clipboard.SetText(EditTextBox.SelectionLength > 0 ? EditTextBox.SelectedText : EditTextBox.Text);
        }

        private void PasteButton_Click(object sender, RoutedEventArgs e)
        {
            // The selected characters are counted as free because a focused paste replaces them.
            if (EditTextBox.Text.Length - EditTextBox.SelectionLength <= 256 && Clipboard.ContainsText())
            {
                var text = Clipboard.GetText();
                if (text != null)
                {
                    // Truncates the clipboard text to the room left. For example, with 250
                    // characters of text and 10 selected, at most 256 - 250 + 10 = 16 characters
                    // are pasted.
                    text = text.Substring(0, Math.Min(text.Length, 256 - EditTextBox.Text.Length + EditTextBox.SelectionLength));
                    if (EditTextBox.IsFocused)
                    {
                        EditTextBox.RaiseEvent(new TextCompositionEventArgs(InputManager.Current.PrimaryKeyboardDevice, new TextComposition(InputManager.Current, EditTextBox, text)) { RoutedEvent = TextCompositionManager.TextInputEvent });
                        textBinding.UpdateSource();
                    }
                    else
                        EditTextBox.Text += text;
                }
            }

            SetIsShifted(false);
        }

        private void ShiftButton_Click(object sender, RoutedEventArgs e)
        {
            // Both shift toggles share SetIsShifted, so either one switches the state for the
            // whole keyboard.
            SetIsShifted((bool)ShiftButton.IsChecked);
        }

        private void AltShiftButton_Click(object sender, RoutedEventArgs e)
        {
            SetIsShifted((bool)AltShiftButton.IsChecked);
        }

        /// <summary>
        /// Keys are updated only when the state actually changes. Each update raises the keys'
        /// caption notifications. Both toggles are set every time, so they stay in step even when
        /// the state is unchanged.
        /// </summary>
        private void SetIsShifted(bool state)
        {
            if (isShifted != state)
            {
                isShifted = state;

                foreach (var k in firstRowKeys)
                    k.IsShifted = isShifted;
                foreach (var k in secondRowKeys)
                    k.IsShifted = isShifted;
                foreach (var k in thirdRowKeys)
                    k.IsShifted = isShifted;
                foreach (var k in fourthRowKeys)
                    k.IsShifted = isShifted;
            }
            ShiftButton.IsChecked = AltShiftButton.IsChecked = state;
        }
        
        private void BackspaceButton_Click(object sender, RoutedEventArgs e)
        {
            if (EditTextBox.IsFocused)
            {
                // A synthetic Back key press lets the text box delete the character before the
                // caret, or the selection. When the box is not focused, the last character is
                // removed instead, and empty text is left alone.
                EditTextBox.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(EditTextBox), 0, Key.Back) { RoutedEvent = Keyboard.KeyDownEvent });
                textBinding.UpdateSource();
            }
            else if (EditTextBox.Text.Length > 0)
            {
                EditTextBox.Text = EditTextBox.Text.Remove(EditTextBox.Text.Length - 1);
            }

            SetIsShifted(false);
        }

        /// <summary>
        /// Created on first access. It passes the pressed key's KeyInfo to KeyInfoPress.
        /// </summary>
        private DelegateCommand<KeyInfo> keyCommand;
        public DelegateCommand<KeyInfo> KeyCommand
        {
            get
            {
                if (keyCommand == null)
                {
                    keyCommand = new DelegateCommand<KeyInfo>(KeyInfoPress);
                }
                return keyCommand;
            }
        }

        /// <summary>
        /// Types AltKeyString while shifted and KeyString otherwise. For example, the "1" key types
        /// "!" when shifted. The same 256-character check as the space key applies.
        /// </summary>
        private void KeyInfoPress(KeyInfo keyInfo)
        {
            if (EditTextBox.Text.Length <= 256)
            {
                if (EditTextBox.IsFocused)
                {
                    EditTextBox.RaiseEvent(new TextCompositionEventArgs(InputManager.Current.PrimaryKeyboardDevice, new TextComposition(InputManager.Current, EditTextBox, isShifted ? keyInfo.AltKeyString : keyInfo.KeyString)) { RoutedEvent = TextCompositionManager.TextInputEvent });
                    textBinding.UpdateSource();
                }
                else
                    EditTextBox.Text += isShifted ? keyInfo.AltKeyString : keyInfo.KeyString;
            }

            SetIsShifted(false);
        }

        /// <summary>
        /// Reports no object-level error.
        /// </summary>
        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        /// <summary>
        /// The keyboard-wide shift state that SetIsShifted copies onto every key.
        /// </summary>
        bool isShifted;

        /// <summary>
        /// Returns no error for any property name, including TextValue.
        /// </summary>
        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "TextValue":
                        return null;
                    default:
                        return null;
                }
            }
        }
    }
}
