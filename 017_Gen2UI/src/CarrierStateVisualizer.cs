/*
 * Draws the pressure of each input over the carrier layout of a paired CarrierVisualizer: the
 * States value in the upper half of each input box and the RealStates value in the lower half.
 * Setting CarrierVisualizer links the two controls both ways, so the layout control can ask this
 * one to redraw after it rebuilds the input boxes that this control reads through
 * inputInfoMapping. Both state properties share one change callback, which moves the
 * PropertyChanged subscription, empties the real-state cache and redraws.
 */
namespace Gen2UI
{
	using System;
	using System.Windows;
	using System.Windows.Controls.Primitives;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Threading;
	using System.Collections.Generic;
	using Gen2Instrument;

	public class CarrierStateVisualizer : Control
	{
		/// <summary>
		/// CarrierVisulizer to which this CarrierStateVisualizer is paired to display state for.
		/// </summary>
		CarrierVisualizer currentCarrierVisualizer;
		/// <summary>
		/// Typeface for the pressure text, built from the font properties on the first render and
		/// reused by every later render.
		/// </summary>
		Typeface tf;

		public static readonly DependencyProperty RealBackgroundProperty
			= DependencyProperty.Register("RealBackground", typeof(Brush), typeof(CarrierStateVisualizer),
				new FrameworkPropertyMetadata((Brush)null, FrameworkPropertyMetadataOptions.AffectsRender));

		public Brush RealBackground
		{
			get { return (Brush)GetValue(RealBackgroundProperty); }
			set { SetValue(RealBackgroundProperty, value); }
		}

		public static readonly DependencyProperty CarrierVisualizerProperty
			= DependencyProperty.Register("CarrierVisualizer", typeof(CarrierVisualizer), typeof(CarrierStateVisualizer),
				new FrameworkPropertyMetadata((CarrierVisualizer)null, FrameworkPropertyMetadataOptions.AffectsRender,
					new PropertyChangedCallback(OnVisualizerChanged)));

		public CarrierVisualizer CarrierVisualizer
		{
			get { return (CarrierVisualizer)this.GetValue(CarrierVisualizerProperty); }
			set { this.SetValue(CarrierVisualizerProperty, value); }
		}

		/// <summary>
		/// The old visualizer's back-reference is cleared only if it still points to this control,
		/// so a visualizer already paired with another CarrierStateVisualizer keeps that link. The
		/// new visualizer then points back here, and the private field is set to the new value, or
		/// null when the property is cleared.
		/// </summary>
		public static void OnVisualizerChanged(DependencyObject src, DependencyPropertyChangedEventArgs args)
		{
			if (src is CarrierStateVisualizer)
			{
				CarrierStateVisualizer stateVisualizer = src as CarrierStateVisualizer;

				if (args.OldValue != null && (args.OldValue as CarrierVisualizer).stateVisualizer == stateVisualizer)
				{
					(args.OldValue as CarrierVisualizer).stateVisualizer = null;
				}

				if (args.NewValue != null)
				{
					(args.NewValue as CarrierVisualizer).stateVisualizer = stateVisualizer;
				}

				stateVisualizer.currentCarrierVisualizer = args.NewValue as CarrierVisualizer;
			}
		}

		public static readonly DependencyProperty CarrierProperty
			= DependencyProperty.Register("Carrier", typeof(Carrier), typeof(CarrierStateVisualizer),
				new FrameworkPropertyMetadata((Carrier)null, FrameworkPropertyMetadataOptions.AffectsRender));

		public Carrier Carrier
		{
			get { return (Carrier)GetValue(CarrierProperty); }
			set { SetValue(CarrierProperty, value); }
		}

		public static readonly DependencyProperty StatesProperty
			= DependencyProperty.Register("States", typeof(DeviceVisualizerStates), typeof(CarrierStateVisualizer),
				new FrameworkPropertyMetadata((DeviceVisualizerStates)null, FrameworkPropertyMetadataOptions.AffectsRender,
					new PropertyChangedCallback(OnPropertyChanged)));

		public DeviceVisualizerStates States
		{
			get { return (DeviceVisualizerStates)GetValue(StatesProperty); }
			set { SetValue(StatesProperty, value); }
		}

		/// <summary>
		/// Shared callback of States and RealStates, so either change empties realStateMappings and
		/// the next render looks up every real state afresh.
		/// </summary>
		public static void OnPropertyChanged(DependencyObject src, DependencyPropertyChangedEventArgs args)
		{
			if (src is CarrierStateVisualizer)
			{
				CarrierStateVisualizer visualizer = src as CarrierStateVisualizer;
				visualizer.OnStatesChanged(args.OldValue, args.NewValue);

				visualizer.realStateMappings.Clear();

				visualizer.InvalidateVisual();
			}
		}

		/// <summary>
		/// Moves the PropertyChanged subscription from the old states object to the new one, so a
		/// replaced object no longer triggers redraws.
		/// </summary>
		void OnStatesChanged(object oldValue, object newValue)
		{
			if (oldValue != null)
			{
				(oldValue as DeviceVisualizerStates).PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(newValue_Updated);
			}

			if (newValue != null)
			{
				(newValue as DeviceVisualizerStates).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(newValue_Updated);
			}
		}

		/// <summary>
		/// PropertyChanged may come from another thread, and InvalidateVisual must run on the
		/// dispatcher's thread, so the call is sent there and waited for.
		/// </summary>
		void newValue_Updated(object sender, EventArgs e)
		{
			if (this.Dispatcher.Thread != Thread.CurrentThread)
			{
				this.Dispatcher.Invoke((Action)(() => { this.InvalidateVisual(); }));
			}
			else
			{
				this.InvalidateVisual();
			}
		}

		/// <summary>
		/// Real state per input, filled during OnRender and emptied only when States or RealStates
		/// is replaced; PropertyChanged from the states object does not empty it.
		/// </summary>
		Dictionary<CarrierInput, PneumaticDeviceState> realStateMappings = new Dictionary<CarrierInput, PneumaticDeviceState>();

		public static readonly DependencyProperty RealStatesProperty
			= DependencyProperty.Register("RealStates", typeof(DeviceVisualizerStates), typeof(CarrierStateVisualizer),
				new FrameworkPropertyMetadata((DeviceVisualizerStates)null, FrameworkPropertyMetadataOptions.AffectsRender,
					new PropertyChangedCallback(OnPropertyChanged)));

		public DeviceVisualizerStates RealStates
		{
			get { return (DeviceVisualizerStates)GetValue(RealStatesProperty); }
			set { SetValue(RealStatesProperty, value); }
		}

		/// <summary>
		/// Each input of the paired visualizer's layout shows the pressure of its state in the upper
		/// half of its box and the measured (real) pressure over RealBackground in the lower half.
		/// </summary>
		protected override void OnRender(DrawingContext drawingContext)
		{
			if (currentCarrierVisualizer == null)
			{
				return;
			}

			if (tf == null)
			{
				tf = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
			}

			// Uses the boxes the paired visualizer last built; before its first build the
			// dictionary is empty and nothing is drawn.
			foreach (var info in currentCarrierVisualizer.inputInfoMapping.Values)
			{
				PneumaticDeviceState state;
				// Top half of the input box: a box at Top 10 with Height 40 gives Top 10, Height
				// 20, and Offset below moves it to Top 30.
				Rect upper = new Rect(info.Box.Left, info.Box.Top, info.Box.Width, info.Box.Height / 2);

				if (States != null && States.States.TryGetValue(info.Input, out state))
				{
					DrawState(drawingContext, state, upper, Background);
				}

				// The real state of an input is looked up once per states object.
				if (RealStates != null && (realStateMappings.TryGetValue(info.Input, out state) || RealStates.States.TryGetValue(info.Input, out state)))
				{
					realStateMappings[info.Input] = state;
					upper.Offset(0, upper.Height);
					DrawState(drawingContext, state, upper, RealBackground);
				}
			}
		}

		void DrawState(DrawingContext drawingContext, PneumaticDeviceState state, Rect box, Brush background)
		{
			// Only this state type carries a pressure; any other state draws nothing, not even the
			// background.
			var pressureState = state as SingleInputMultipleOutputPneumaticDeviceState;
			if (pressureState == null)
			{
				return;
			}

			drawingContext.DrawRectangle(background, null, box);
			// Pressure rounded to one decimal, e.g. 3.14 becomes 3.1, in the current culture, then
			// centered in the box.
			var text = new FormattedText(Math.Round(pressureState.PressureState.Pressure, 1).ToString(), System.Globalization.CultureInfo.CurrentCulture, this.FlowDirection, tf, this.FontSize, this.Foreground);
			drawingContext.DrawText(text, new Point(box.Left + (box.Width - text.Width) / 2, box.Top + (box.Height - text.Height) / 2));
		}
	}
}
