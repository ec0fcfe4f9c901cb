using System.Windows;
using System.Windows.Controls;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for MultipleChoiceQuestionBox.xaml
    /// </summary>
    public partial class MultipleChoiceQuestionBox : Window
    {

        private int? returnValue;

        private bool canCancel = false;

        public MultipleChoiceQuestionBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows a dialog to ask the user for choices. Unless canCancel is true, do use return value,
        /// unless you really trust the xp-fu of the user.
        /// </summary>
        public int? Show(Window owner, string[] choices, string description = null, bool canCancel = false)
        {
            // The same instance can be shown again, since the buttons Hide rather than Close; the
            // items are rebuilt on each call.
            this.ChoiceListBox.Items.Clear();
            foreach (string item in choices)
            {
                this.ChoiceListBox.Items.Add(item);
            }

            if (description != null)
            {
                this.Description.Text = description;
            }
            else
            {
                this.Description.Text = "Make a choice";
            }

            this.canCancel = canCancel;
            CancelButton.Visibility=(canCancel?Visibility.Visible:Visibility.Collapsed);

            this.Owner = owner;
            ShowDialog();


            // Closing from the title bar leaves returnValue as the previous answer, or null on the
            // first call.
            return returnValue;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // OK with nothing selected waits for a choice.
            if (ChoiceListBox.SelectedIndex < 0)
                return;

            returnValue = ChoiceListBox.SelectedIndex;
            Hide();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            returnValue = null;
            Hide();
        }

    }
}
