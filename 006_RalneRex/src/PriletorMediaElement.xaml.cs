using System;
using System.Windows.Controls;

namespace RalneRex
{
    /// <summary>
    /// Interaction logic for PriletorMediaElement.xaml
    /// </summary>
    public partial class PriletorMediaElement : UserControl
    {
        /// <summary>
        /// The media source is resolved relative to the application base directory, so the control
        /// plays nothing unless that file exists.
        /// </summary>
        public PriletorMediaElement()
        {
            InitializeComponent();
            this.mediaElement.Source = new System.Uri(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "img", "start.wmv"), System.UriKind.Absolute);
        }
    }
}
