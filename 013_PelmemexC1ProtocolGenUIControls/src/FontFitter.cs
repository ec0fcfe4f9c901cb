/*
 * Finds a font size at which a string fits a given space by trying sizes from max down to min in
 * steps of 0.25 points. Each size is checked with TextRenderer.MeasureText. The first size that
 * fits is left in the ref size argument and the method returns true. If no size fits, size is set
 * to min and the result is false. For example, max 12 and min 8 give 17 tries: 12, 11.75, …, 8. If
 * max is below min, no size is measured at all.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Pelmemex.C1.ProtocolGen.UI.Controls
{
   public class FontFitter
   {
      /// <summary>
      /// Each coordinate is cut to an integer, not rounded, so a Width of 99.8 becomes 99 before
      /// the Rectangle overload does the search.
      /// </summary>
      public static bool FitFont( Graphics gc, string family, RectangleF rc, string str, float max, float min, ref float size, bool bVert )
      {
         Rectangle rcte = new Rectangle((int)rc.Left,(int)rc.Top,(int)rc.Width,(int)rc.Height );

         return FitFont( gc, family, rcte, str, max, min, ref size, bVert );
      }

      /// <summary>
      /// When bVert is true, the text is treated as running along the rectangle's height, so the
      /// measured width is compared against rc.Height. Only width is tested, never height.
      /// </summary>
      public static bool FitFont( Graphics gc, string family, Rectangle rc, string str, float max, float min, ref float size, bool bVert )
      {
         Font font = null;
         Size sz = new Size();

         try
         {            
            size = max;
            while (size >= min)
            {
               font = new Font(family, size);     
               sz = TextRenderer.MeasureText(gc, str, font );
               font.Dispose();
               if( bVert )
               {
                  if( sz.Width <= rc.Height )
                  {
                     return true;
                  }
               }
               else
               {
                  if( sz.Width <= rc.Width )
                  {
                     return true;
                  }
               }

               size -= .25f;
            }

         }
         catch
         {
         }

         // Reached when no size fits, and also when creating or measuring a font throws, because
         // the empty catch swallows the exception.
         size = min;
         return false;

      }

      public static bool FitFont( Graphics gc, string family, Size sz, string str, float max, float min, ref float size, bool adjustSize )
      {
         Size fontsz;
         Font font;

         // With adjustSize true, it searches for a size where both the measured width and height
         // fit within sz.
         if( adjustSize )
         {
            size = max;
            while( size >= min )
            {
               using( font = new Font( family, size ) )
               {
                  fontsz = TextRenderer.MeasureText( gc, str, font );

                  if( fontsz.Width <= sz.Width && fontsz.Height <= sz.Height )
                  {
                     return true;
                  }
               }

               size -= .25f;
            }

            size = min;
         }
         else
         {
            // With adjustSize false, it measures only at the caller's current size, and size is
            // never changed, even when the text does not fit.
            font = new Font( family, size );

            try
            {
               fontsz = TextRenderer.MeasureText( gc, str, font );

               if( fontsz.Width <= sz.Width && fontsz.Height <= sz.Height )
               {
                  return true;
               }
            }
            finally
            {
               if( font != null )
               {
                  font.Dispose();
               }
            }
         }

         return false;

      }

      /// <summary>
      /// Only the measured height is compared, so a string of any width fits as long as it is not
      /// too tall.
      /// </summary>
      public static bool FitFont( Graphics gc, string family, Size sz, string str, float max, float min, ref float size )
      { 
         size = max;

         while( size >= min )
         {
            using( Font font = new Font( family, size ) )
            {
               Size fontsz = TextRenderer.MeasureText( gc, str, font );

               if( fontsz.Height <= sz.Height )
               {
                  return true;
               }
            }

            size -= .25f;
         }

         size = min;
         return false;
      }
   }
}
