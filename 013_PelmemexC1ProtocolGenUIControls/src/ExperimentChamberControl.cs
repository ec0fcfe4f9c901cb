/*
 * Draws a fixed row of six chip chambers, lets the pointer highlight them and reports clicks. Each
 * paint first rebuilds hitRects from the current client size and then draws every chamber into its
 * rectangle. The mouse handlers test the rectangles from the last paint, so nothing can be hit
 * before the first paint. A chamber's look comes from its Enabled, Assigned and color state, set
 * through EnableChambersByType, ClearDisplay or the chamber objects. Hovering needs AllowSelection
 * and a Selectable chamber, while clicks need only Selectable.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraEditors;

namespace Pelmemex.C1.ProtocolGen.UI.Controls
{
	public partial class ExperimentChamberControl : XtraUserControl
	{
		/// <summary>
		/// Gates only the hover highlight; clicks on selectable chambers are reported either way.
		/// </summary>
		public bool AllowSelection = false;
		/// <summary>
		/// Chamber under the pointer, or null; it is outlined with DrawHot after all chambers are
		/// drawn.
		/// </summary>
		ExperimentChamberControl.ExperimentChamber hotChamber;

		/// <summary>
		/// A new array each call, but its elements are the live chamber objects, so setting their
		/// properties changes the next paint.
		/// </summary>
		public ExperimentChamberControl.ExperimentChamber[] ExperimentChambers
		{
			get { return experimentChambers.ToArray(); }
		}

		public ExperimentChamberControl.ExperimentChamber GetChamberByID(ExperimentChamberID id)
		{
			return experimentChambers.FirstOrDefault(x => x.ID == id);
		}
		public enum ExperimentChamberType 
		{
			Capture,
			Reagent,
			// Names the chamber assignment view uses: cells are loaded into the capture chamber,
			// bulk fluids go to the reagent chambers.
			DX9 = Capture,
			/// <summary>
			/// DX9 equals Capture and DX10 equals Reagent, so the type checks in Draw and DrawHot
			/// treat each alias exactly like its target.
			/// </summary>
			DX10 = Reagent
		}

		/// <summary>
		/// ID, label text and type are fixed at construction; the enabled, selectable, assigned and
		/// color state is set by the host and read when drawing.
		/// </summary>
		public class ExperimentChamber
		{
			private ExperimentChamberType chamberType = ExperimentChamberType.Reagent;
			private string text = string.Empty;
			private ExperimentChamberID id;
			private bool enabled;
			private bool selectable;
			private bool assigned;
			private Color assignedColor = Color.White;
			/// <summary>
			/// Ring colors, used only for non-reagent chambers; reagent chambers use assignedColor
			/// alone.
			/// </summary>
			private List<Color> assignedColors = new List<Color>();

			public ExperimentChamber(ExperimentChamberID id, string text, ExperimentChamberType type)
			{
				this.text = text;
				this.chamberType = type;
				this.id = id;
			}

			public ExperimentChamberType ChamberType
			{
				get { return chamberType; }
			}

			public ExperimentChamberID ID
			{
				get { return id; }
			}

			public string Text
			{
				get { return text; }
			}

			public bool Enabled
			{
				get { return enabled; }
				set { enabled = value; }
			}

			public bool Selectable
			{
				get { return selectable; }
				set { selectable = value; }
			}

			public bool Assigned
			{
				get { return assigned; }
				set { assigned = value; }
			}

			public Color AssignedColor 
			{
				get { return assignedColor; }
				set { assignedColor = value; }
			}

			public void ClearAssignedColors()
			{
				assignedColors = new List<Color>();
			}
			public void AddAssignedColor(Color clr)
			{
				assignedColors.Add(clr);
			}
			
			/// <summary>
			/// Centers the ID name in a band that starts at y, is twice the font's point size high
			/// and is as wide as the chamber.
			/// </summary>
			public void DrawChamberBottomText(Graphics gc, float y, Font ft, RectangleF hitRect)
			{
				StringFormat sf = new StringFormat();
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;

				gc.DrawString(id.ToString(), ft, Brushes.Black, new RectangleF(hitRect.X, y, hitRect.Width, ft.SizeInPoints*2), sf);
			}
			
			/// <summary>
			/// Centers the label on one line in a band that ends at y, is twice the font's point
			/// size high and reaches 2 past each side of the chamber.
			/// </summary>
			public void DrawChamberTopText(Graphics gc, float y, Font ft, RectangleF hitRect)
			{
				StringFormat sf = new StringFormat();
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;
				sf.FormatFlags = StringFormatFlags.NoWrap;
				
				gc.DrawString(text, ft, Brushes.Black, new RectangleF(hitRect.X-2, y-ft.SizeInPoints * 2, hitRect.Width+4, ft.SizeInPoints * 2), sf);
			}

			/// <summary>
			/// Traces the chamber shape twice, first with a 3-wide IndianRed pen and then with a
			/// 1-wide red pen, which gives a two-tone edge. Half of the wide stroke falls outside
			/// hitRect, and GetInvalidateRect's margin covers it.
			/// </summary>
			public void DrawHot(Graphics gc, RectangleF hitRect)
			{
				using ( Pen hotPen = new Pen(Color.IndianRed, 3) )
				{
					if ( chamberType == ExperimentChamberType.Reagent )
					{
						gc.DrawRectangle(hotPen, hitRect.Left, hitRect.Top, hitRect.Width, hitRect.Height);
					}
					else
					{
						gc.DrawEllipse(hotPen, hitRect);
					}
				}

				using ( Pen hotPen = new Pen(Color.Red, 1) )
				{
					if ( chamberType == ExperimentChamberType.Reagent )
					{
						gc.DrawRectangle(hotPen, hitRect.Left, hitRect.Top, hitRect.Width, hitRect.Height);
					}
					else
					{
						gc.DrawEllipse(hotPen, hitRect);
					}
				}
			}

			/// <summary>
			/// Reagent chambers are drawn as rectangles and all other types as ellipses. The fill
			/// is gray when disabled and white when unassigned; otherwise it is a vertical
			/// white-to-color gradient.
			/// </summary>
			public void Draw(Graphics gc, Pen pen, RectangleF hitRect)
			{
				if ( chamberType == ExperimentChamberType.Reagent )
				{
					// The gradient runs from half a height above the top to a third of a height
					// below the bottom. For Top 10 and Height 20 it spans y 0 to 36, so the
					// chamber shows neither pure white nor the full color.
					Brush assignedBrush = new LinearGradientBrush(new Point(0, (int)Math.Floor(hitRect.Top-hitRect.Height/2)),
						new Point(0, (int)Math.Floor(hitRect.Bottom+hitRect.Height/3)), Color.White, assignedColor);
					Brush fillBrush = assignedBrush;
					if ( !Enabled )
					{
						fillBrush = Brushes.Gray;
					}
					else if ( assigned )
					{
						fillBrush = assignedBrush;
					}
					else
					{
						fillBrush = Brushes.White;
					}

					gc.FillRectangle(fillBrush, hitRect);
					gc.DrawRectangle(pen, hitRect.X, hitRect.Y, hitRect.Width, hitRect.Height);
					assignedBrush.Dispose();
				}
				else
				{
					// The ellipse is drawn once per color, each one smaller, so every color shows
					// as a ring and the last as the center.
					if ( assignedColors.Count > 0 )
					{
						for(int i=0;i<assignedColors.Count;i++)
						{
							int divideBy = assignedColors.Count*2;
							Brush assignedBrush = new LinearGradientBrush(new Point(0, (int)Math.Floor(hitRect.Top-hitRect.Height/2)), 
								new Point(0, (int)Math.Floor(hitRect.Bottom+hitRect.Height/3)), Color.White, assignedColors[i]);
							Brush fillBrush = assignedBrush;
							if ( !Enabled )
							{
								fillBrush = Brushes.Gray;
							}
							else if ( !assigned )
							{
								fillBrush = Brushes.White;
							}

							RectangleF hitRectThis = new RectangleF(hitRect.Location, hitRect.Size);
							// Each step insets every side by width/(2*count)*i; at 40 wide with
							// two colors, ring 1 is inset 10 per side to 20, so the innermost ring
							// is width/count across.
							hitRectThis.Inflate(-hitRectThis.Width/divideBy*i, -hitRectThis.Height/divideBy*i);
							gc.FillEllipse(fillBrush, hitRectThis);
							gc.DrawEllipse(pen, hitRectThis);
							assignedBrush.Dispose();
						}
					}
					else
					{
						Brush assignedBrush = new LinearGradientBrush(new Point(0, (int)Math.Floor(hitRect.Top-hitRect.Height/2)), 
							new Point(0, (int)Math.Floor(hitRect.Bottom+hitRect.Height/3)), Color.White, assignedColor);
						Brush fillBrush = assignedBrush;
						if ( !Enabled )
						{
							fillBrush = Brushes.Gray;
						}
						else if ( !assigned )
						{
							fillBrush = Brushes.White;
						}
						gc.FillEllipse(fillBrush, hitRect);
						gc.DrawEllipse(pen, hitRect);
						assignedBrush.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Filled once in the constructor; this order is the paint order and the order in which
		/// hover and click tests pick a chamber.
		/// </summary>
		protected List<ExperimentChamber> experimentChambers = new List<ExperimentChamber>();

		public bool DrawChamberText = true;
		public bool DrawChamberLabels = true;

		/// <summary>
		/// Chamber and rectangle pairs rebuilt by CalculateLayout at each paint and read through
		/// GetHitRect.
		/// </summary>
		protected List<Tuple<ExperimentChamber, RectangleF>> hitRects = new List<Tuple< ExperimentChamber, RectangleF>>();

		public ExperimentChamberControl()
		{
			this.InitializeComponent();
			experimentChambers.Add(new ExperimentChamber(ExperimentChamberID.Capture1, "4.5 nL", ExperimentChamberType.Capture));
			experimentChambers.Add(new ExperimentChamber(ExperimentChamberID.Reagent1, "9 nL", ExperimentChamberType.Reagent));
			experimentChambers.Add(new ExperimentChamber(ExperimentChamberID.Reagent2, "9 nL", ExperimentChamberType.Reagent));
			experimentChambers.Add(new ExperimentChamber(ExperimentChamberID.Reagent3, "9 nL", ExperimentChamberType.Reagent));
			experimentChambers.Add(new ExperimentChamber(ExperimentChamberID.DeliveryInlet1, "135 nL", ExperimentChamberType.Reagent));
			experimentChambers.Add(new ExperimentChamber(ExperimentChamberID.DeliveryOutlet1, "135 nL", ExperimentChamberType.Reagent));

			// ResizeRedraw is needed because the layout depends on the client size, so every
			// resize repaints and recomputes the rectangles.
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
				ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		public event Action<ExperimentChamberID,Keys> ChamberClicked;
		/// <summary>
		/// Sends the chamber's ID with the modifier keys held at click time; nothing is sent when
		/// no handler is attached.
		/// </summary>
		private void OnChamberClicked(ExperimentChamberControl.ExperimentChamber chamber)
		{
			if ( ChamberClicked != null )
			{
				ChamberClicked(chamber.ID, ModifierKeys);
			}
		}

		/// <summary>
		/// Grows the rectangle by 2 on each side and rounds outward to whole pixels so the wide hot
		/// outline is repainted too; (10, 20, 30.5, 30) becomes (8, 18, 35, 34).
		/// </summary>
		private Rectangle GetInvalidateRect(RectangleF rect)
		{
			return new Rectangle((int)Math.Floor(rect.Left-2), (int)Math.Floor(rect.Top-2),
				(int)Math.Ceiling(rect.Width + 4), (int)Math.Ceiling(rect.Height + 4));
		}


		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
		}

		float fontPoint = 7.0f;
		/// <summary>
		/// Places the chambers left to right on a grid unit u, all centered on the vertical middle.
		/// The capture chamber is 4u square, the reagents 5u square, and the delivery inlet and
		/// outlet 12u by 8u, with u between neighbors. The row is therefore 48u wide, which the
		/// centering uses.
		/// </summary>
		private void CalculateLayout()
		{
			hitRects.Clear();
			float left = 0;

			float chamberY = this.ClientRectangle.Height/2;

			// u is the smaller of width/48.5 and (height-28)/11, and at least 1. For a 485 by 138
			// client both give 10, so the reagents are 50 square, the delivery chambers 120 by 80,
			// and the row starts at 2.5.
			float charGridWidth = this.ClientRectangle.Width/48.5f;
			float charGridHeight = (this.ClientRectangle.Height - 28)/ 11.0f;
			float charGridSize = Math.Min(charGridWidth, charGridHeight);
			charGridSize = Math.Max(charGridSize, 1);
			// Text size follows the grid but is capped at 14 points.
			fontPoint = Math.Min(charGridSize, 14);
			float spaceWidth = charGridSize;

			float smallWith = charGridSize * 5;
			float medWith = charGridSize * 4;
			float largeWith = charGridSize * 12;

			float vLargeHeight = charGridSize * 8;

			left = this.ClientRectangle.Width - (charGridSize * 48);
			left = left / 2; // center

			ExperimentChamber ec = GetChamberByID(ExperimentChamberID.Capture1);
			RectangleF rect = new RectangleF(left, chamberY - medWith/2, medWith, medWith);
			hitRects.Add(new Tuple<ExperimentChamber, RectangleF>(ec, rect));
			left += medWith + spaceWidth;

			ec = GetChamberByID(ExperimentChamberID.Reagent1);
			rect = new RectangleF(left, chamberY - smallWith/2, smallWith, smallWith);
			hitRects.Add(new Tuple<ExperimentChamber, RectangleF>(ec, rect));
			left += smallWith + spaceWidth;

			ec = GetChamberByID(ExperimentChamberID.Reagent2);
			rect = new RectangleF(left, chamberY - smallWith/2, smallWith, smallWith);
			hitRects.Add(new Tuple<ExperimentChamber, RectangleF>(ec, rect));
			left += smallWith + spaceWidth;

			ec = GetChamberByID(ExperimentChamberID.Reagent3);
			rect = new RectangleF(left, chamberY - smallWith/2, smallWith, smallWith);
			hitRects.Add(new Tuple<ExperimentChamber, RectangleF>(ec, rect));
			left += smallWith + spaceWidth;

			ec = GetChamberByID(ExperimentChamberID.DeliveryInlet1);
			rect = new RectangleF(left, chamberY - vLargeHeight/2, largeWith, vLargeHeight);
			hitRects.Add(new Tuple<ExperimentChamber, RectangleF>(ec, rect));
			left += largeWith + spaceWidth;

			ec = GetChamberByID(ExperimentChamberID.DeliveryOutlet1);
			rect = new RectangleF(left, chamberY - vLargeHeight/2, largeWith, vLargeHeight);
			hitRects.Add(new Tuple<ExperimentChamber, RectangleF>(ec, rect));
			left += largeWith + spaceWidth;
		}

		/// <summary>
		/// Antialiasing smooths the shape edges, and the layout is recomputed before drawing so it
		/// matches the current size. Any drawing exception is shown in a message box instead of
		/// being thrown on.
		/// </summary>
		private void ExperimentChamberControl_Paint(object sender, PaintEventArgs e)
		{
			try
			{
				e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
				e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

				CalculateLayout();

				Graphics gc = e.Graphics;
				Font ft = new Font(SystemFonts.DefaultFont.FontFamily, fontPoint);
				Pen pen = new Pen(Color.Black);
				foreach (ExperimentChamber ec in experimentChambers )
				{
					RectangleF hitRect = GetHitRect(ec);
					ec.Draw(gc, pen, hitRect);
					if (DrawChamberText)
					{
						ec.DrawChamberTopText(gc, hitRect.Top, ft, hitRect);
					}
					if (DrawChamberLabels)
					{
						ec.DrawChamberBottomText(gc, hitRect.Bottom, ft, hitRect);
					}
				}

				if (hotChamber != null)
				{
					RectangleF hitRect = GetHitRect(hotChamber);
					hotChamber.DrawHot(gc, hitRect);
				}
				ft.Dispose();
				pen.Dispose();
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message);
			}
		}

		/// <summary>
		/// A chamber with no entry gets RectangleF.Empty, which contains no point and so is never
		/// hit.
		/// </summary>
		protected RectangleF GetHitRect(ExperimentChamber ec)
		{
			RectangleF retVal = RectangleF.Empty;
			Tuple<ExperimentChamber, RectangleF> hitRect = hitRects.FirstOrDefault(x=>x.Item1 == ec);
			if ( hitRect != null )
			{
				retVal = hitRect.Item2;
			}
			return retVal;
		}


		/// <summary>
		/// Picks the first selectable chamber under the pointer. It invalidates the old highlight's
		/// area so it is erased, then the new one's so it is drawn. When AllowSelection is false,
		/// the current hot chamber stays as it is.
		/// </summary>
		private void ExperimentChamberControl_MouseMove(object sender, MouseEventArgs e)
		{
			if ( !AllowSelection)
			{
				return;
			}
			ExperimentChamberControl.ExperimentChamber eC = null;
			foreach ( ExperimentChamberControl.ExperimentChamber ec in experimentChambers )
			{
				RectangleF hitRect = GetHitRect(ec);
				if ( hitRect.Contains(e.Location) && ec.Selectable )
				{
					eC = ec;
					break;
				}
			}
			if ( hotChamber != null )
			{
				this.Invalidate(GetInvalidateRect(GetHitRect(hotChamber)));
			}
			hotChamber = eC;
			if ( hotChamber != null )
			{
				this.Invalidate(GetInvalidateRect(GetHitRect(hotChamber)));
			}
		}

		/// <summary>
		/// Raises ChamberClicked for each selectable chamber under the point; the layout leaves
		/// gaps between rectangles, so at most one chamber fires.
		/// </summary>
		private void ExperimentChamberControl_MouseClick(object sender, MouseEventArgs e)
		{
			foreach (ExperimentChamberControl.ExperimentChamber ec in experimentChambers.Where(x => x.Selectable) )
			{
				RectangleF hitRect = GetHitRect(ec);
				if ( hitRect.Contains(e.Location) )
				{
					OnChamberClicked(ec);
				}
			}
		}

		/// <summary>
		/// Sets both flags on every chamber of the given type, then repaints the whole control.
		/// </summary>
		public void EnableChambersByType(bool enable, bool selectable, ExperimentChamberType type)
		{
			var batch = experimentChambers.Where(x => x.ChamberType == type);
			foreach (ExperimentChamber ec in batch)
			{
				ec.Enabled = enable;
				ec.Selectable = selectable;
			}
			this.Invalidate();
		}

		/// <summary>
		/// Makes every chamber disabled, unselectable and unassigned, with no ring colors and a dim
		/// gray base color. It does not invalidate, so the change shows at the next repaint.
		/// </summary>
		public void ClearDisplay()
		{
			foreach (ExperimentChamber ec in experimentChambers)
			{
				ec.ClearAssignedColors();
				ec.Selectable = false;
				ec.Enabled = false;
				ec.Assigned = false;
				ec.AssignedColor = Color.DimGray;
			}
		}

		private void ExperimentChamberControl_MouseLeave(object sender, EventArgs e)
		{

		}

		private void ExperimentChamberControl_MouseDown(object sender, MouseEventArgs e)
		{
		}

		private void ExperimentChamberControl_MouseHover(object sender, EventArgs e)
		{
		}
	}
}
