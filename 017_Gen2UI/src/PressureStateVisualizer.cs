/*
 * Renders a PressureState as text: a single centered pressure, rounded to one decimal, or else the
 * pressure over the left half and the reciprocal of Period over the right half.
 */
namespace Gen2UI
{
	using System;
	using System.Windows;
	using System.Windows.Controls.Primitives;
	using System.Windows.Controls;
	using System.Windows.Media;
	using Gen2Instrument;

	public class PressureStateVisualizer : Control
	{
		public static readonly DependencyProperty PressureStateProperty
			= DependencyProperty.Register("PressureState", typeof(PressureState), typeof(PressureStateVisualizer),
				new FrameworkPropertyMetadata(new PressureState(), FrameworkPropertyMetadataOptions.AffectsRender));

		public PressureState PressureState
		{
			get { return (PressureState)GetValue(PressureStateProperty); }
			set { SetValue(PressureStateProperty, value); }
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			var width = this.ActualWidth;
			var height = this.ActualHeight;

			if (width <= 0 || height <= 0)
			{
				return;
			}

			drawingContext.DrawRectangle(this.Background, null, new Rect(0, 0, width, this.ActualHeight));

			var state = this.PressureState;

			var txt1 = new FormattedText(Math.Round(state.Pressure, 1).ToString(),
				System.Globalization.CultureInfo.CurrentCulture,
				this.FlowDirection,
				new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch),
				this.FontSize, this.Foreground);

			// One centered value when pressure is at most 0.001, when Start is 0 and Period equals
			// End, or when Period is at most 0.005; otherwise two values.
			if (state.Pressure <= 0.001 || (state.Start == 0 && state.Period == state.End) || state.Period <= 0.005)
			{
				drawingContext.DrawText(txt1, new Point((width - txt1.Width) / 2, (height - txt1.Height) / 2));
			}
			else
			{
				// Each text is centered in the upper three quarters of its half; with width 200
				// the second text's half runs from x 100 to 200.
				drawingContext.DrawText(txt1, new Point((width * 0.5 - txt1.Width) / 2, (height * 0.75 - txt1.Height) / 2));

				// E.g. Period 0.5 gives 2; this branch holds only when Period is above 0.005, so
				// the divisor is never zero.
				var dutyCycle = (1.0 / state.Period);

				var txt2 = new FormattedText(dutyCycle.ToString(),
					System.Globalization.CultureInfo.CurrentCulture,
					this.FlowDirection,
					new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch),
					this.FontSize, this.Foreground);

				drawingContext.DrawText(txt2, new Point((width * 0.5 - txt2.Width) / 2 + width * 0.5, (height * 0.75 - txt2.Height) / 2));
			}
		}
	}
}
