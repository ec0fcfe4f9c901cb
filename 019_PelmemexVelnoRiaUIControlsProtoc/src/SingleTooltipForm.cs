using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelmemex.Util
{
    /// <summary>
    /// One borderless tip window shared by the controls added to it. When the mouse rests on such
    /// a control for TipDelayMS, UpdateTooltip asks the owner for the text at that point; the tip
    /// shows at the cursor plus Offset, and only when the text is not empty.
    /// </summary>
    public class SingleTooltipForm : Form
    {
        public class TooltipUpdateEventArgs : EventArgs
        {
            /// <summary>The mouse position in the client coordinates of the control.</summary>
            public Point mouseLocation;
        }

        public delegate void TooltipUpdateEventHandler(object sender, TooltipUpdateEventArgs e);

        public event TooltipUpdateEventHandler UpdateTooltip;

        private readonly Timer timer = new Timer();
        private Control activeControl;
        private Point activeLocation;

        public string TipText { get; set; }
        public Font TooltipFont { get; set; }
        public Point Offset { get; set; }
        public int TipDelayMS
        {
            get { return timer.Interval; }
            set { timer.Interval = value; }
        }

        public SingleTooltipForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            TopMost = true;
            BackColor = SystemColors.Info;
            ForeColor = SystemColors.InfoText;
            TipText = string.Empty;
            TooltipFont = SystemFonts.DefaultFont;
            TipDelayMS = 500;
            timer.Tick += timer_Tick;
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        public void AddControl(Control control)
        {
            control.MouseMove += control_MouseMove;
            control.MouseLeave += control_MouseLeave;
        }

        public void ClearTooltip()
        {
            TipText = string.Empty;
        }

        private void control_MouseMove(object sender, MouseEventArgs e)
        {
            // A move restarts the delay, so the tip only appears once the mouse has come to rest.
            if (activeControl == sender && activeLocation == e.Location)
            {
                return;
            }
            activeControl = (Control)sender;
            activeLocation = e.Location;
            Hide();
            timer.Stop();
            timer.Start();
        }

        private void control_MouseLeave(object sender, EventArgs e)
        {
            timer.Stop();
            activeControl = null;
            Hide();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            timer.Stop();
            if (activeControl == null)
            {
                return;
            }
            if (UpdateTooltip != null)
            {
                TooltipUpdateEventArgs args = new TooltipUpdateEventArgs();
                args.mouseLocation = activeLocation;
                UpdateTooltip(this, args);
            }
            if (string.IsNullOrEmpty(TipText))
            {
                Hide();
                return;
            }
            Size text = TextRenderer.MeasureText(TipText, TooltipFont);
            Size = new Size(text.Width + 8, text.Height + 6);
            Point screen = activeControl.PointToScreen(activeLocation);
            Location = new Point(screen.X + Offset.X, screen.Y + Offset.Y);
            Show();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawRectangle(SystemPens.WindowFrame, 0, 0, Width - 1, Height - 1);
            TextRenderer.DrawText(e.Graphics, TipText, TooltipFont, new Point(4, 3), ForeColor);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
