// Stand-in for WPFSpark: the ToggleSwitch that the protocol editor uses, as a plain toggle button.
using System.Windows.Controls.Primitives;

namespace WPFSpark
{
    public class ToggleSwitch : ToggleButton
    {
    }
}
