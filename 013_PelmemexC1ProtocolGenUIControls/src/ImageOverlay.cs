/*
 * Describes one marker drawn over an image: its position, size, colours and hot/selected state.
 * Draw works out where the marker falls on the device and stores that as a hit rectangle, then
 * paints an ellipse, a rectangle or a reference point. Being Hot makes the drawn shape larger and
 * the hit area larger still. Each drawing call creates its own pen and brush and disposes of them
 * when it finishes.
 */
using System;
using System.Drawing;

namespace Pelmemex.C1.ProtocolGen.UI.Controls
{
   public class ImageOverlay
   {
      public enum ImageOverlayType
      {
         Ellipse = 0,
         Rectangle = 1,
         ReferencePoint = 2,
         Text = 3,
      }

      /// <summary>
      /// Holds the device-space bounds from the most recent Draw call. It stays empty until Draw
      /// has run.
      /// </summary>
      private Rectangle hitRect = new Rectangle();


      public ImageOverlayType OverlayType { get; set; }
      public string Type { get; set; }
      public Size Size { get; set; }
      public Point Origin { get; set; }
      public Point LabelPoint { get; set; }
      public object Tag { get; set; }
      public string Name { get; set; }
      public string Label { get; set; }
      public string Tooltip { get; set; }
      public bool AllowSelect { get; set; }
      public bool Visible { get; set; }

      public Color FillColor { get; set; }
      public Color HotColor { get; set; }
      public Color SelectedColor { get; set; }
      public Color OutlineColor { get; set; }
      public float OutlinePenWidth { get; set; }

      public bool OverlayVisible { get; set; }
      public bool LabelVisible { get; set; }
      public bool Hot { get; set; }
      public bool Selected { get; set; } 

      public Rectangle HitRect
      {
         get { return hitRect; }
      }

      public ImageOverlay()
      {
         OutlinePenWidth = 1.0f;
         FillColor = Color.Blue;
         HotColor = Color.FromArgb( 128, Color.Magenta );
         OutlineColor = Color.Black;
         OverlayVisible = true;
      }

      public void Draw( Graphics gc )
      {
         // Bounds in the Graphics' own coordinates; when Hot, these are already inflated.
         Rectangle rc = GetImageRect(Size);
         PointF[] pts = new PointF[2];

         pts[0] = new PointF( (float)rc.X, (float)rc.Y );
         pts[1] = new PointF( (float)( rc.X + rc.Width ), (float)( rc.Y + rc.Height ) );

         // Maps the two corners through the current world transform, so the hit area is in device
         // pixels.
         gc.Transform.TransformPoints( pts );

         // Ceiling(x - 0.5) rounds to the nearest integer, with halves going down: 3.5 gives 3 and
         // 3.6 gives 4. The extent gets an extra +0.5 before Ceiling, so an exact span of 10
         // becomes 11.
         hitRect = new Rectangle( (int)Math.Ceiling( (float)pts[0].X - 0.5 ), (int)Math.Ceiling( pts[0].Y - 0.5 ),
                                  (int)Math.Ceiling( pts[1].X - pts[0].X + 0.5 ), (int)Math.Ceiling( pts[1].Y - pts[0].Y + 0.5 ) );

         if( Hot )
         {
            // This grows each side by a tenth, on top of the fifth already added by GetImageRect.
            // A Hot rectangle 100 pixels wide becomes 120.
            hitRect.Inflate( hitRect.Width / 10, hitRect.Height / 10 );
         }

         if( OverlayVisible )
         {
            // The Text type has no case here, so Draw only updates hitRect for it.
            switch( OverlayType )
            {
               case ImageOverlayType.Ellipse: DrawEllipse( gc );
                  break;
               case ImageOverlayType.Rectangle: DrawRectangle( gc );
                  break;
               case ImageOverlayType.ReferencePoint: DrawReferencePoint( gc );
                  break;
            }
         }
      }

      private Pen GetOutlinePen()
      {
         Pen pen = new Pen( OutlineColor, OutlinePenWidth );

         return pen;
      }

      private Color GetFillColor()
      {
         Color clr = FillColor;

         if( Selected )
         {
            clr = this.SelectedColor;
         }

         return clr;
      }

      private Brush GetFillBrush( Rectangle rc )
      {
         // Shades from white at the top-left corner to the fill colour at the bottom-right.
         Brush br = new System.Drawing.Drawing2D.LinearGradientBrush( new Point(rc.Left,rc.Top), new Point(rc.Right,rc.Bottom), Color.White, GetFillColor() );

         return br;
      }

      private Rectangle GetImageRect( Size sz )
      {
         Rectangle rc = new Rectangle( Origin, sz );

         if( Hot )
         {
            // Inflate grows every side, so a 50×30 size becomes 70×42. Integer division means
            // sides under 5 do not grow at all.
            rc.Inflate( rc.Width / 5, rc.Height / 5 );
         }

         return rc;
      }

      public void DrawReferencePoint( Graphics gc )
      {
         // A fixed 1×1 square is used, ignoring Size. Because 1/5 is 0, it stays 1×1 even when
         // Hot.
         Rectangle rc = GetImageRect( new Size(1,1) );

         using( Pen pen = GetOutlinePen() )
         using( Brush br = GetFillBrush( rc ) )
         {
            gc.FillRectangle( br, rc );
            gc.DrawRectangle( pen, rc );
         }
      }

      public void DrawEllipse( Graphics gc )
      {
         Rectangle rc = GetImageRect( Size );

         using( Pen pen = GetOutlinePen() )
         using( Brush br = GetFillBrush( rc ) )
         {
            gc.FillEllipse( br, rc );
            gc.DrawEllipse( pen, rc );
         }
      }

      public void DrawRectangle( Graphics gc )
      {
         Rectangle rc = GetImageRect( Size );

         using( Pen pen = GetOutlinePen() )
         using( Brush br = new SolidBrush( GetFillColor() ) )
         {
            gc.FillRectangle( br, rc );
            gc.DrawRectangle( pen, rc );
         }
      }  

   }
}
