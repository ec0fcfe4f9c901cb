/*
 * Draws a busy indicator of twelve round-capped white spokes and spins it with a rotate transform
 * while IsIndeterminate is true. OnRender draws the spokes once. Spinning them needs no redraw,
 * because the change callback only starts or stops an animation of the transform's angle.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Gen2UI
{
    /// <summary>
    /// A busy indicator: a ring of spokes that turns while IsIndeterminate is true.
    /// </summary>
    public class SprocketControl : FrameworkElement
    {
        public static readonly DependencyProperty IsIndeterminateProperty = DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(SprocketControl),
            new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsIndeterminateChanged)));

        private readonly RotateTransform rotation = new RotateTransform();

        public SprocketControl()
        {
            Width = 48;
            Height = 48;
            // Rotation is about the centre, so the ring turns in place.
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = rotation;
        }

        public bool IsIndeterminate
        {
            get { return (bool)GetValue(IsIndeterminateProperty); }
            set { SetValue(IsIndeterminateProperty, value); }
        }

        private static void OnIsIndeterminateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SprocketControl s = (SprocketControl)d;
            // One full turn per second, repeated without end; passing null removes the animation,
            // and the angle falls back to its base value.
            if ((bool)e.NewValue)
                s.rotation.BeginAnimation(RotateTransform.AngleProperty, new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1))) { RepeatBehavior = RepeatBehavior.Forever });
            else
                s.rotation.BeginAnimation(RotateTransform.AngleProperty, null);
        }

        protected override void OnRender(DrawingContext dc)
        {
            double r = Math.Min(ActualWidth, ActualHeight) / 2;
            if (r <= 0)
                return;
            Point c = new Point(ActualWidth / 2, ActualHeight / 2);
            for (int i = 0; i < 12; i++)
            {
                double a = i * Math.PI / 6;
                // Opacity rises by 18 per spoke, from 40 at the top spoke to 238 at i = 11, which
                // stays within a byte; the line width is a sixth of the radius.
                Pen pen = new Pen(new SolidColorBrush(Color.FromArgb((byte)(40 + i * 18), 255, 255, 255)), r / 6) { StartLineCap = PenLineCap.Round, EndLineCap = PenLineCap.Round };
                // Each spoke runs from half the radius out to nine tenths of it: at the default 48
                // by 48 size r is 24, so a spoke spans 12 to 21.6.
                dc.DrawLine(pen, new Point(c.X + Math.Sin(a) * r / 2, c.Y - Math.Cos(a) * r / 2), new Point(c.X + Math.Sin(a) * r * 0.9, c.Y - Math.Cos(a) * r * 0.9));
            }
        }
    }
}
