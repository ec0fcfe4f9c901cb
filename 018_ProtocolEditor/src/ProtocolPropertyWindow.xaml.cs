/*
 * Shows a modal dialog for editing a protocol's name and choosing its ramp rate from a given list.
 * EditProtocolProperty fills the controls, blocks on ShowDialog, and reports whether OK was
 * accepted. The edited values come back through the static PclName and RampRateName fields.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ProtocolEditor
{
    /// <summary>
    /// Interaction logic for ProtocolPropertyWindow.xaml
    /// </summary>
    public partial class ProtocolPropertyWindow : Window
    {
        /// <summary>
        /// The caller reads these after a true return; the OK button overwrites them only when
        /// validation passes.
        /// </summary>
        static public string PclName = "";
        static public string RampRateName = "";

        bool ok;
        public ProtocolPropertyWindow()
        {
            InitializeComponent();
        }

        public bool EditProtocolProperty(string name, string rampratename, List<ProtocolRampRate> rates)
        {

            PclName = name;
            NameText.Text = name;

            RampRateName = rampratename;
            RampRateCombo.Items.Clear();
            foreach (ProtocolRampRate rt in rates)  
            {
                RampRateCombo.Items.Add(rt.Name);
                // The match ignores case, so "fast" selects "Fast"; if nothing matches, no item is
                // selected.
                if (string.Compare(rampratename, rt.Name, true) == 0)
                    RampRateCombo.SelectedItem = rt.Name;
            }
            // This blocks until either button or the window frame closes the dialog.
            ShowDialog();

            return ok;
        }


        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string pclname = NameText.Text.Trim();
                if (string.IsNullOrEmpty(pclname))
                {
                    MessageBox.Show("Protocol name should not be empty");
                    return;
                }
                // This is null when no ramp rate is selected.
                string ramprate = (string)RampRateCombo.SelectedItem;

                PclName = pclname;
                RampRateName = ramprate;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Invalid numerical input:" + ex.Message);
                return;
            }
            // This is reached only after a non-empty trimmed name, so "   " keeps the dialog open.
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
