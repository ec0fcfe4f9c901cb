/*
 * Lets a device expose a settable System.Windows.Rect bounding box.
 */
using System.Windows;

namespace Gen2Instrument
{
    public interface IDeviceVisualizing
    {
        Rect BoundingBox { get; set; }
    }
}
