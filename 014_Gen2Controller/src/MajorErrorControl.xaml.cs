using System.Windows.Controls;

namespace Gen2Controller
{
    /// <summary>The major error screen. DataContext is the RuntimeContext.</summary>
    public partial class MajorErrorControl : UserControl
    {
        public MajorErrorControl()
        {
            InitializeComponent();
        }
    }
}
