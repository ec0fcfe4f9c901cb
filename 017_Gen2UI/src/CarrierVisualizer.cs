/*
 * Lays out a carrier scaled to fit the control and draws it: a rounded border with an A1 corner
 * mark, each input as a rectangle, the wells of inputs with several child devices as ellipses, and
 * name labels. Size and carrier changes only set needsRebuild; the next OnRender calls
 * BuildGeometries, which rebuilds the frozen geometries and box lists, then asks the paired
 * CarrierStateVisualizer to redraw against the new input boxes.
 */
namespace Gen2UI
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Collections.Generic;
	using Gen2Instrument;
	using System.Windows.Controls.Primitives;

	/// <summary>
	/// Draws a carrier scaled to fit, with inputs as rectangles and the wells of multi-well inputs
	/// as ellipses. The geometry is cached and only rebuilt during render after a size or carrier change.
	/// </summary>
	public class CarrierVisualizer : Control
	{
		/// <summary>
		/// Set and cleared by CarrierStateVisualizer when this control is assigned to its
		/// CarrierVisualizer property; null when unpaired.
		/// </summary>
		internal CarrierStateVisualizer stateVisualizer;

		Pen carrierPen;
		Pen inputPen;

		StreamGeometry outlineGeometry;
		StreamGeometry inputGeometry;
		/// <summary>
		/// Stays true until BuildGeometries completes; carrier and render-size changes set it
		/// again.
		/// </summary>
		bool needsRebuild = true;

		Typeface nameTypeface;
		FormattedText a1Text;

		/// <summary>
		/// The lists keep drawing order for OnRender, and the dictionaries give lookup by device;
		/// Add throws if the carrier lists the same input or well twice.
		/// </summary>
		List<WellInfo> wellInfos = new List<WellInfo>();
		internal Dictionary<CarrierInput, InputInfo> inputInfoMapping = new Dictionary<CarrierInput, InputInfo>();
		internal Dictionary<CarrierWell, WellInfo> wellInfoMapping = new Dictionary<CarrierWell, WellInfo>();
		List<InputInfo> inputInfos = new List<InputInfo>();

		internal class WellInfo
		{
			public Rect Box;
			public string Name;
			public CarrierWell Well;
			public FormattedText Text;
		}

		internal class InputInfo
		{
			public Rect Box;
			public string Name;
			public CarrierInput Input;
			public FormattedText Text;
		}

		public static readonly DependencyProperty CarrierProperty
			= DependencyProperty.Register("Carrier", typeof(Carrier), typeof(CarrierVisualizer),
				new FrameworkPropertyMetadata((Carrier)null, FrameworkPropertyMetadataOptions.AffectsRender, OnCarrierChanged));

		public Carrier Carrier
		{
			get { return (Carrier)GetValue(CarrierProperty); }
			set { SetValue(CarrierProperty, value); }
		}

		private static void OnCarrierChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((CarrierVisualizer)d).needsRebuild = true;
		}

		public static readonly DependencyProperty InputBrushProperty
			= DependencyProperty.Register("InputBrush", typeof(Brush), typeof(CarrierVisualizer),
				new FrameworkPropertyMetadata((Brush)null, FrameworkPropertyMetadataOptions.AffectsRender));

		public Brush InputBrush
		{
			get { return (Brush)GetValue(InputBrushProperty); }
			set { SetValue(InputBrushProperty, value); }
		}

		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			return base.ArrangeOverride(arrangeBounds);
		}

		/// <summary>
		/// A finite constraint is taken whole; otherwise five units per bounding-box unit are
		/// requested, e.g. a 60 by 40 box asks for 300 by 200, or a fixed 300 by 200 without a
		/// carrier.
		/// </summary>
		protected override Size MeasureOverride(Size constraint)
		{
			if (!double.IsPositiveInfinity(constraint.Width) && !double.IsPositiveInfinity(constraint.Height))
			{
				return constraint;
			}
			if (Carrier != null)
			{
				var bb = Carrier.BoundingBox;
				return new Size(bb.Width * 5, Carrier.BoundingBox.Height * 5);
			}
			else
			{
				return new Size(300, 200);
			}
		}

		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			needsRebuild = true;
		}

		/// <summary>
		/// On a non-positive size or no carrier this returns without clearing the old boxes and
		/// leaves needsRebuild set.
		/// </summary>
		void BuildGeometries(double w, double h)
		{
			if (w <= 0 || h <= 0 || Carrier == null)
			{
				return;
			}

			wellInfos.Clear();
			wellInfoMapping.Clear();
			inputInfoMapping.Clear();
			inputInfos.Clear();

			double scale = 0;
			double startX = 0;
			double startY = 0;

			IDeviceVisualizing visInput = Carrier;

			if (visInput.BoundingBox.Width > 0 && visInput.BoundingBox.Height > 0)
			{
				// Uniform scale so the whole box fits: w 400, h 200 and a 100 by 80 box give
				// min(4, 2.5) = 2.5, and the centering below yields startX 75, startY 0. A
				// zero-sized box gives scale 0, collapsing everything to the center.
				scale = Math.Min(w / visInput.BoundingBox.Width, h / visInput.BoundingBox.Height);
			}
			else
			{
				scale = 0;
			}

			startX = w / 2.0 - visInput.BoundingBox.Width * scale / 2.0;
			startY = h / 2.0 - visInput.BoundingBox.Height * scale / 2.0;

			nameTypeface = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);

			outlineGeometry = new StreamGeometry();

			using (StreamGeometryContext smc = outlineGeometry.Open())
			{
				foreach (var input in Carrier.Inputs)
				{
					IDeviceVisualizing v = input;

					Rect r = v.BoundingBox;

					r = new Rect(r.Left * scale + startX, r.Top * scale + startY, r.Width * scale, r.Height * scale);

					smc.BeginFigure(r.TopLeft, false, true);
					smc.LineTo(r.TopRight, true, true);
					smc.LineTo(r.BottomRight, true, true);
					smc.LineTo(r.BottomLeft, true, true);

					var info = new InputInfo() { Box = r, Input = input, Name = input.Name };

					this.inputInfoMapping.Add(input, info);
					this.inputInfos.Add(info);

					// Only inputs with at most one child get their own label; inputs with several
					// are labelled by their wells.
					if (input.ChildDevices.Count <= 1)
					{
						info.Text = new FormattedText(input.Name, System.Globalization.CultureInfo.CurrentCulture, this.FlowDirection, nameTypeface, this.FontSize, this.Foreground);
					}
				}
			}
			outlineGeometry.Freeze();

			inputGeometry = new StreamGeometry();

			using (StreamGeometryContext smc = inputGeometry.Open())
			{
				foreach (var input in Carrier.Inputs)
				{
					// Accumulators get no wells drawn, even with several child devices.
					if (input is CarrierAccumulator)
					{
						continue;
					}
					if (input.ChildDevices.Count > 1)
					{
						visInput = input;

						InputInfo info = this.inputInfoMapping[input];

						var inputWidth = info.Box.Width;
						var inputHeight = info.Box.Height;

						if (visInput.BoundingBox.Width > 0 && visInput.BoundingBox.Height > 0)
						{
							// Second fit, of the input's own bounding box into its scaled
							// rectangle, so well coordinates land centered inside that rectangle.
							scale = Math.Min(inputWidth / visInput.BoundingBox.Width, inputHeight / visInput.BoundingBox.Height);
						}
						else
						{
							scale = 0;
						}

						startX = inputWidth / 2 - visInput.BoundingBox.Width * scale / 2;
						startX += info.Box.Left;

						startY = inputHeight / 2 - visInput.BoundingBox.Height * scale / 2;
						startY += info.Box.Top;

						foreach (IDeviceVisualizing childDevice in input.ChildDevices)
						{
							if (childDevice is CarrierWell)
							{
								var well = childDevice as CarrierWell;

								Rect r = childDevice.BoundingBox;

								r = new Rect(r.Left * scale + startX, r.Top * scale + startY, r.Width * scale, r.Height * scale);
								// Shrinks the well by 3 on every side, so a 20 by 20 box becomes
								// 14 by 14 and neighbouring wells don't touch.
								r.Inflate(-3, -3);

								// An ellipse as two half arcs, clockwise from top center to bottom
								// center and back, unfilled and closed.
								smc.BeginFigure(new Point((r.Left + r.Right) / 2.0, r.Top), false, true);
								smc.ArcTo(new Point((r.Left + r.Right) / 2.0, r.Bottom), new Size(r.Width / 2, r.Height / 2), 90, false, SweepDirection.Clockwise, true, true);
								smc.ArcTo(new Point((r.Left + r.Right) / 2.0, r.Top), new Size(r.Width / 2, r.Height / 2), 90, false, SweepDirection.Clockwise, true, true);

								var wellInfo = new WellInfo() { Box = r, Name = well.Name, Well = well };
								this.wellInfos.Add(wellInfo);
								this.wellInfoMapping.Add(well, wellInfo);

								wellInfo.Text = new FormattedText(well.Name, System.Globalization.CultureInfo.CurrentCulture, this.FlowDirection, nameTypeface, this.FontSize, this.Foreground);

							}
						}
					}
				}
			}

			inputGeometry.Freeze();

			// The paired control reads inputInfoMapping, just rebuilt, so it must redraw too.
			if (stateVisualizer != null)
			{
				stateVisualizer.InvalidateVisual();
			}

			this.a1Text = new FormattedText("A1", System.Globalization.CultureInfo.CurrentCulture, this.FlowDirection, new Typeface(FontFamily, FontStyle, FontWeights.Bold, FontStretch), FontSize * 1.5, this.Foreground);

			this.needsRebuild = false;
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			double w = ActualWidth;
			double h = ActualHeight;

			if (w <= 0 || h <= 0 || Carrier == null)
			{
				return;
			}

			// carrierPen takes its thickness from BorderThickness.Top only at creation, while both
			// pen brushes are refreshed on each render.
			if (carrierPen == null)
			{
				carrierPen = new Pen(this.BorderBrush, this.BorderThickness.Top);
			}

			carrierPen.Brush = this.BorderBrush;

			if (inputPen == null)
			{
				inputPen = new Pen(this.InputBrush, 2);
			}
			inputPen.Brush = InputBrush;

			if (needsRebuild)
			{
				BuildGeometries(w, h);
			}

			drawingContext.DrawRoundedRectangle(this.Background, carrierPen, new Rect(0, 0, w, h), 16, 16);

			drawingContext.DrawLine(carrierPen, new Point(50, 0), new Point(0, 50));

			drawingContext.DrawText(a1Text, new Point(4, 0));

			if (outlineGeometry != null)
			{
				// One pen serves both geometries: thickness 2 for input outlines, then 1 for
				// wells.
				inputPen.Thickness = 2;
				drawingContext.DrawGeometry(null, inputPen, outlineGeometry);
			}

			inputPen.Thickness = 1;
			if (inputGeometry != null)
			{
				drawingContext.DrawGeometry(null, inputPen, inputGeometry);
			}

			foreach (var info in this.wellInfos)
			{
				if (info.Text != null)
				{
					drawingContext.DrawText(info.Text, new Point(info.Box.Left + info.Box.Width / 2 - (info.Text.Width / 2), info.Box.Top + info.Box.Height / 2 - (info.Text.Height / 2)));
				}
			}

			foreach (var info in this.inputInfos)
			{
				if (info.Text != null)
				{
					// Input labels sit inside the top-right corner of their box with a 2 unit
					// margin, while well labels above are centered in the well.
					drawingContext.DrawText(info.Text, new Point(info.Box.Left + info.Box.Width - 2 - (info.Text.Width), info.Box.Top + 2));
				}
			}
		}
	}
}
