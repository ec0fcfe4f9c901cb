// Stand-in for Microsoft.Expression.Drawing (Blend SDK): the Callout that the touch UI's number
// editor uses, as a plain bordered content control (no callout tail is drawn).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Microsoft.Expression.Media
{
    public enum CalloutStyle { Rectangle, RoundedRectangle, Oval, Cloud }
}

namespace Microsoft.Expression.Controls
{
    public class Callout : ContentControl
    {
        public Microsoft.Expression.Media.CalloutStyle CalloutStyle { get; set; }
        public Brush Fill { get { return Background; } set { Background = value; } }
        public Brush Stroke { get { return BorderBrush; } set { BorderBrush = value; } }
        public double StrokeThickness
        {
            get { return BorderThickness.Left; }
            set { BorderThickness = new Thickness(value); }
        }
    }
}
