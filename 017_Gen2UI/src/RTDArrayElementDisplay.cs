/*
 * Holds one element's index and temperature reading as dependency properties, so a theme template
 * can bind to them while the array display sets both from code.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace Gen2UI
{
    public class RTDArrayElementDisplay : Control
    {
        static RTDArrayElementDisplay()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(RTDArrayElementDisplay),
                new FrameworkPropertyMetadata(typeof(RTDArrayElementDisplay)));
        }


        public double Temperature
        {
            get { return (double)GetValue(TemperatureProperty); }
            set { SetValue(TemperatureProperty, value); }

        }

        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }

        }

        /// <summary>
        /// Stays 0 until the array display assigns the element's index.
        /// </summary>
        public static readonly DependencyProperty IndexProperty =
          DependencyProperty.Register(
            "Index",
            typeof(int),
            typeof(RTDArrayElementDisplay),
            new UIPropertyMetadata(0));

        /// <summary>
        /// Setting this through the CLR property notifies template bindings, which is how each
        /// update reaches the screen.
        /// </summary>
        public static readonly DependencyProperty TemperatureProperty =
          DependencyProperty.Register(
            "Temperature",
            typeof(double),
            typeof(RTDArrayElementDisplay),
            new UIPropertyMetadata(0.0));
    }
}
