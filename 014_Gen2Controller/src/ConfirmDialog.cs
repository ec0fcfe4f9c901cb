/*
 * Builds and shows a modal, untitled message box for scripts. SetLocation parses an optional
 * screen position and stores it. ShowMessage then picks the button set, lays out the message above
 * a row of buttons, places the form and blocks until the box closes. SetLocation must run before
 * ShowMessage for the position to apply, because ShowMessage only reads the stored point.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Gen2Controller
{
    /// <summary>
    /// The message box a script shows with show_message(message, loc, btns). btns names the buttons
    /// as MessageBoxButtons does ("OK", "OKCancel", "YesNo", "YesNoCancel", "RetryCancel",
    /// "AbortRetryIgnore"; anything else gives OK). loc places the box: "x,y" in screen pixels, else
    /// it is centred on the screen. The box stays on top.
    /// </summary>
    public class ConfirmDialog : Form
    {
        /// <summary>
        /// Null means centre on screen; only SetLocation sets it.
        /// </summary>
        private Point? location;

        public void SetLocation(string loc)
        {
            // Cleared first, so an empty or malformed loc after a good one falls back to centring
            // instead of reusing the old point.
            location = null;
            if (string.IsNullOrWhiteSpace(loc))
                return;
            string[] parts = loc.Split(',');
            int x, y;
            // Needs exactly two integer parts, and spaces around them are allowed: " 100, 250"
            // gives (100, 250), while "100,250,5" or "100,abc" leave it null. Negative values
            // parse too.
            if (parts.Length == 2 && int.TryParse(parts[0].Trim(), out x) && int.TryParse(parts[1].Trim(), out y))
                location = new Point(x, y);
        }

        public DialogResult ShowMessage(string message, string btns)
        {
            MessageBoxButtons buttons;
            // Case is ignored, so "yesno" works. A numeric string also parses, and a number with
            // no case in ButtonsOf ends at its OK default.
            if (!Enum.TryParse(btns, true, out buttons))
                buttons = MessageBoxButtons.OK;

            Text = string.Empty;
            TopMost = true;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(12);

            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            // A maximum width of 600 with height 0 wraps long messages at 600 pixels and puts no
            // limit on height.
            panel.Controls.Add(new Label { Text = message, AutoSize = true, MaximumSize = new Size(600, 0) });
            FlowLayoutPanel buttonPanel = new FlowLayoutPanel { FlowDirection = FlowDirection.LeftToRight, AutoSize = true };
            foreach (DialogResult result in ButtonsOf(buttons))
            {
                // Each button closes the modal form with its DialogResult, which ShowDialog then
                // returns. Its caption is the enum name, such as "Retry".
                Button b = new Button { Text = result.ToString(), DialogResult = result, AutoSize = true };
                buttonPanel.Controls.Add(b);
            }
            panel.Controls.Add(buttonPanel);
            Controls.Add(panel);

            if (location.HasValue)
            {
                StartPosition = FormStartPosition.Manual;
                Location = location.Value;
            }
            else
            {
                StartPosition = FormStartPosition.CenterScreen;
            }
            return ShowDialog();
        }

        private static DialogResult[] ButtonsOf(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.YesNo: return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.YesNoCancel: return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.RetryCancel: return new[] { DialogResult.Retry, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore: return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                default: return new[] { DialogResult.OK };
            }
        }
    }
}
