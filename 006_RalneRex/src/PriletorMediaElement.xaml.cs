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
        /// The media source is an absolute local path, so the control plays nothing unless that
        /// file exists.
        /// </summary>
        public PriletorMediaElement()
        {
            InitializeComponent();
            this.mediaElement.Source = new System.Uri(@"D:\Release 1 C1 Protocol Generator\master\img\start.wmv", System.UriKind.Absolute);
        }
    }
}
