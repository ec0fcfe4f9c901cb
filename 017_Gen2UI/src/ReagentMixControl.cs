/*
 * Draws a horizontal bar whose colored bands show the fraction of each reagent in a ReagentMix,
 * and fills any remaining width with the Medium's color. A change to CornerRadius, Medium or Mix
 * clears the cached gradient brush and invalidates the visual, and so does a "Mix" property change
 * raised by the current mix object. OnRender rebuilds the brush only when it has been cleared,
 * then draws a rounded rectangle with it. The mix subscription goes through
 * PropertyChangedEventManager, and it is moved from the old mix to the new one each time Mix is
 * replaced.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Gen2StemCell;
using System.ComponentModel;

namespace Gen2UI
{
    public class ReagentMixControl : Control, IWeakEventListener
    {
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(Double), typeof(ReagentMixControl),
                new UIPropertyMetadata((Double)0.0, new PropertyChangedCallback(OnMixPropertyChanged)));
        public static readonly DependencyProperty MediumProperty =
            DependencyProperty.Register("Medium", typeof(Reagent), typeof(ReagentMixControl),
                new UIPropertyMetadata(null, new PropertyChangedCallback(OnMixPropertyChanged)));
        public static readonly DependencyProperty MixProperty =
            DependencyProperty.Register("Mix", typeof(ReagentMix), typeof(ReagentMixControl),
                new UIPropertyMetadata(null, new PropertyChangedCallback(OnMixPropertyChanged)));

        public Double CornerRadius
        {
            get { return (Double)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// Cached gradient built from the current mix and medium; null means OnRender must rebuild
        /// it before drawing.
        /// </summary>
        LinearGradientBrush paintBrush;

        /// <summary>
        /// Shared change callback for all three properties; only a Mix change also moves the weak
        /// property-change subscription.
        /// </summary>
        private static void OnMixPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (!(obj is ReagentMixControl))
                return;
            if (args.Property == CornerRadiusProperty || args.Property == MediumProperty)
                (obj as ReagentMixControl).UpdateAll();
            else if (args.Property == MixProperty)
                (obj as ReagentMixControl).UpdateAll((ReagentMix)args.OldValue, (ReagentMix)args.NewValue);
        }

        public Gen2StemCell.Reagent Medium
        {
            get { return (Reagent)GetValue(MediumProperty); }
            set { SetValue(MediumProperty, value); }
        }

        public Gen2StemCell.ReagentMix Mix
        {
            get { return (ReagentMix)GetValue(MixProperty); }
            set { SetValue(MixProperty, value); }
        }

        void UpdateAll()
        {
            paintBrush = null;
            InvalidateVisual();
        }

        void UpdateAll(ReagentMix oldValue, ReagentMix newValue)
        {
            paintBrush = null;
            // Removing the listener from the old mix keeps its later "Mix" changes from repainting
            // this control.
            if (oldValue != null)
                PropertyChangedEventManager.RemoveListener(oldValue, this, "Mix");
            if (newValue != null)
                PropertyChangedEventManager.AddListener(newValue, this, "Mix");
            InvalidateVisual();
        }

        #region Overrides

        protected override void OnRender(DrawingContext drawingContext)
        {
            Double width = ActualWidth;
            if (width <= 0.0 || ActualHeight <= 0.0)
                return;
            ReagentMix reagentMix = Mix;
            // Mix fractions are read as parts of the full width, so fractions summing to 1.0 fill
            // the control.
            double ufrac = 0.0; // unit fraction
            // Calculate the total fraction of the mix
            if (reagentMix != null)
                foreach (KeyValuePair<Reagent, Double> pair in reagentMix.Mix)
                    ufrac += pair.Value;
            // The capacity is only a hint: each reagent adds two stops, and the medium adds two
            // more.
            GradientStopCollection stops = new GradientStopCollection(reagentMix != null
                ? reagentMix.Mix.Count + 2 : 2);
            {
                if (paintBrush == null)
                {
                    double ox = 0.0;
                    if (reagentMix != null)
                        foreach (KeyValuePair<Reagent, Double> pair in reagentMix.Mix)
                        {
                            // Reagent colors are packed as 0xRRGGBB integers and unpacked one byte
                            // per channel.
                            Color color = Color.FromRgb((byte)(pair.Key.Color >> 16),
                                (byte)((pair.Key.Color >> 8) & 0xFF), (byte)(pair.Key.Color & 0xFF));
                            // Each band starts 1/ActualWidth after the previous one ends, so the
                            // color change spans about one unit of width instead of blending
                            // across a whole band.
                            stops.Add(new GradientStop(color, ox + 1/ActualWidth));
                            ox += pair.Value;
                            stops.Add(new GradientStop(color, ox));
                        }
                    // The medium fills the rest only when the reagents leave a visible gap; after
                    // that ufrac is 1, so the bar spans the whole control.
                    if (ufrac < 0.9999 && Medium != null)
                    {
                        Color color = Color.FromRgb((byte)(Medium.Color >> 16),
                            (byte)((Medium.Color >> 8) & 0xFF), (byte)(Medium.Color & 0xFF));
                        stops.Add(new GradientStop(color, ox + 1 / ActualWidth));
                        ox += 1.0 - ufrac;
                        stops.Add(new GradientStop(color, ox));
                        ufrac = 1.0;
                    }
                    // The end point stretches the gradient so that offsets stay fractions of
                    // ActualWidth even when the drawn rectangle is shorter. With fractions 0.3 and
                    // 0.2 and no medium, ufrac is 0.5, the rectangle is half the width and the end
                    // point is 2.0, so the band border at offset 0.3 falls at 0.3 of ActualWidth.
                    paintBrush = new LinearGradientBrush(stops, new Point(0, 0.5),
                        new Point(ufrac > 0.0 && ufrac < 1.0 ? 1.0 / ufrac : 1.0, 0.5));
                    paintBrush.SpreadMethod = GradientSpreadMethod.Pad;
                }
                // When the cached brush is reused, ufrac was not set to 1 above, so the medium
                // case is applied again here to keep the bar at full width.
                if (ufrac < 0.9999 && Medium != null)
                    ufrac = 1.0;
                drawingContext.DrawRoundedRectangle(paintBrush, null,
                    new Rect(0, 0, ActualWidth * ufrac / 1.0, ActualHeight),
                    CornerRadius, CornerRadius);
            }
        }
        #endregion

        #region PropertyChange Handling

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Only property-change notifications from the subscribed mix are handled; returning
            // false for any other manager reports the event as not processed.
            if (managerType == typeof(PropertyChangedEventManager))
            {
                paintBrush = null;
                InvalidateVisual();
                return true;
            }
            return false;
        }
        #endregion
    }
}
