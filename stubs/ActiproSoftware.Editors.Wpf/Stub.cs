// Stand-in for the Actipro WPF editors assembly (ActiproSoftware.Editors.Wpf): compile-only,
// the members the Gen2 controller's IDE uses. DoubleEditBox is a plain TextBox holding a number.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ActiproSoftware.Windows;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/editors", "ActiproSoftware.Windows.Controls.Editors")]

namespace ActiproSoftware.Windows.Controls.Editors
{
    public class DoubleEditBox : TextBox
    {
        private double? value;
        public string Format { get; set; }
        public double? Value
        {
            get { return value; }
            set
            {
                double? old = this.value;
                this.value = value;
                Text = value.HasValue ? value.Value.ToString(Format, CultureInfo.CurrentCulture) : string.Empty;
                if (ValueChanged != null && old != value)
                    ValueChanged(this, new PropertyChangedRoutedEventArgs<double?>(old, value));
            }
        }
        public event EventHandler<PropertyChangedRoutedEventArgs<double?>> ValueChanged;

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            double d;
            if (double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out d)) Value = d;
            else Value = null;
        }
    }
}
