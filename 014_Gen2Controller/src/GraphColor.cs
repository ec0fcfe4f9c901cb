using System;
using System.IO;
using System.Windows.Media;
using Gen2UI;

namespace Gen2Controller
{
    /// <summary>
    /// Sets the display colour of a recorded graph item. The colour is a WPF type: where WPF is
    /// absent (Mono runs the runtime without it) the item keeps its default colour and its data
    /// are recorded and read as usual.
    /// </summary>
    public static class GraphColor
    {
        public static T LightGreen<T>(T item) where T : GraphItem
        {
            Try(() => SetLightGreen(item));
            return item;
        }

        public static T FromRgb<T>(T item, byte r, byte g, byte b) where T : GraphItem
        {
            Try(() => SetRgb(item, r, g, b));
            return item;
        }

        private static void SetLightGreen(GraphItem item)
        {
            item.Color = Colors.LightGreen;
        }

        private static void SetRgb(GraphItem item, byte r, byte g, byte b)
        {
            item.Color = Color.FromRgb(r, g, b);
        }

        private static void Try(Action set)
        {
            try
            {
                set();
            }
            catch (FileNotFoundException)
            {
            }
            catch (TypeLoadException)
            {
            }
        }
    }
}
