using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Gen2Controller
{
    /// <summary>
    /// Boot screen: the program and version, and the instrument's boot activities with their
    /// progress. DataContext is the RuntimeContext.
    /// </summary>
    public partial class StartupControl : UserControl
    {
        public StartupControl()
        {
            InitializeComponent();
        }

        /// <summary>Shows the content, fading it in over a second when animate is set.</summary>
        public void ShowAll(bool animate)
        {
            Fade(1.0, animate);
        }

        /// <summary>Hides the content, fading it out over a second when animate is set.</summary>
        public void HideAll(bool animate)
        {
            Fade(0.0, animate);
        }

        private void Fade(double to, bool animate)
        {
            if (animate)
            {
                LayoutRoot.BeginAnimation(OpacityProperty, new DoubleAnimation(to, new Duration(TimeSpan.FromSeconds(1))));
            }
            else
            {
                LayoutRoot.BeginAnimation(OpacityProperty, null);
                LayoutRoot.Opacity = to;
            }
        }
    }
}
