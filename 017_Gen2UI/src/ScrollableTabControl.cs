using System.Windows.Controls;

namespace Gen2UI
{
    /// <summary>
    /// The tab control of the touch screens' category lists.
    /// </summary>
    public class ScrollableTabControl : TabControl
    {
    }
}
