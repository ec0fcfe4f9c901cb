using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Gen2Instrument;
using Gen2UI;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for CarrierBarcodeEditor.xaml
    /// </summary>
    public partial class CarrierBarcodeEditor : UserControl
    {
        /// <summary>
        /// Barcode
        /// </summary>
        public static readonly DependencyProperty BarcodeProperty =
            DependencyProperty.Register("Barcode", typeof(string), typeof(CarrierBarcodeEditor), new UIPropertyMetadata(""));

        /// <summary>
        /// Backing store for the Barcode property
        /// </summary>
        public string Barcode
        {
            get { return (string)GetValue(BarcodeProperty); }
            set { SetValue(BarcodeProperty, value); }
        }

        /// <summary>
        /// LastError
        /// </summary>
        public static readonly DependencyProperty LastErrorProperty =
            DependencyProperty.Register("LastError", typeof(string), typeof(CarrierBarcodeEditor), new UIPropertyMetadata(null));

        /// <summary>
        /// Backing store for the LastError property
        /// </summary>
        public string LastError
        {
            get { return (string)GetValue(LastErrorProperty); }
            set { SetValue(LastErrorProperty, value); }
        }

        /// <summary>
        /// Binding for the text bo
        /// </summary>
        System.Windows.Data.BindingExpression textBinding;

        /// <summary>
        /// The ui context
        /// </summary>
        private UIContext context;

        /// <summary>
        /// CTor
        /// </summary>
        public CarrierBarcodeEditor(UIContext context)
        {
            InitializeComponent();

            this.context = context;
            EditTextBox.DataContext = this;
            ErrorText.DataContext = this;            

            // The binding uses UpdateSourceTrigger=Explicit, so Barcode changes only when OK
            // pushes this expression. Validating without that push would check the previous value.
            textBinding = EditTextBox.GetBindingExpression(TextBox.TextProperty);
        }

        /// <summary>
        /// Button click for a number button
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Once the text reaches 15 characters, further digit presses are ignored. The check
            // runs before appending, so 14 characters still accept one more.
            if (EditTextBox.Text.Length > 14)
                return;

            // The digit comes from the button caption, so every button wired to this handler must
            // show a single digit. 48 is the character code of '0', so 7 + 48 gives '7'.
            int number = Int32.Parse((string)((Button)sender).Content);

            // With focus, the digit is sent as text input so it lands at the caret and replaces
            // any selection. Without focus, it is appended to the end.
            if (EditTextBox.IsFocused)
            {
                // Send down the text
                EditTextBox.RaiseEvent(new TextCompositionEventArgs(InputManager.Current.PrimaryKeyboardDevice, new TextComposition(InputManager.Current, EditTextBox, Char.ToString((Char)(number + 48))))
                {
                    RoutedEvent = TextCompositionManager.TextInputEvent
                });
            }
            else
            {
                // Directly add text
                EditTextBox.Text += Char.ToString((Char)(number + 48));
            }

            LastError = null;
        }

        /// <summary>
        /// Called when the user selects the OK
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Send text changed event to edit control
            textBinding.UpdateSource();
                       
            // Validate
            String error = context.Runtime.ValidateBarcode(Barcode);

            // Show error message if any
            if (error != null)
            {
                // A failed check keeps the editor open with the message. Any keypad, Clear or
                // carrier press clears the message again.
                LastError = error;
                return;
            }
            else
            {
                // Hide barcode editor
                context.ShowBarcodeEditor = false;

                // Load barcode
                context.Runtime.Load(Barcode);
            }
        }

        /// <summary>
        /// Cancel barcode editing
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Hide barcode editor
            context.ShowBarcodeEditor = false;

            // Retract arm
            context.Runtime.Retract();
        }

        /// <summary>
        /// Clear the contents of the barcode
        /// </summary>
        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            // With focus, a Backspace key-down is raised so deletion happens at the caret.
            // Otherwise the last character is dropped, and an empty box is left as it is.
            if (EditTextBox.IsFocused)
            {
                // Send a back key
                EditTextBox.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(EditTextBox), 0, Key.Back)
                {
                    RoutedEvent = Keyboard.KeyDownEvent
                });
            }
            else if (EditTextBox.Text.Length > 0)
            {
                EditTextBox.Text = EditTextBox.Text.Remove(EditTextBox.Text.Length - 1);                
            }
            
            LastError = null;
        }

        /// <summary>
        /// Click event for a carrier
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            ChipCarrier carrier = ((Button)sender).DataContext as ChipCarrier;
            // The carrier's prefix replaces the whole text rather than being appended.
            EditTextBox.Text = carrier.BarcodePrefix;
            LastError = null;
        }
    }
}
