// Stand-in for the Videology camera capture SDK (namespace VideologyCapture). Only the members the
// project calls. No camera is connected: Open throws, and nothing else can be reached.
using System;

namespace VideologyCapture
{
    public enum CameraModel
    {
        Unknown,
        CM1
    }

    public enum ShutterSpeeds
    {
        _4
    }

    public class Camera
    {
        /// <summary>
        /// There is no camera to open.
        /// </summary>
        public void Open(bool showDialog)
        {
            throw new InvalidOperationException("No camera connected");
        }

        public void Close()
        {
        }

        public void GetCameraModel(ref CameraModel model)
        {
            throw new InvalidOperationException("No camera connected");
        }

        public void SetEdgeEnhancement(int level)
        {
            throw new InvalidOperationException("No camera connected");
        }

        public void SetMirror(bool mirror)
        {
            throw new InvalidOperationException("No camera connected");
        }

        public void SetAGC(int gain)
        {
            throw new InvalidOperationException("No camera connected");
        }

        public void SetShutterSpeed(ShutterSpeeds speed)
        {
            throw new InvalidOperationException("No camera connected");
        }

        public void ClearImage()
        {
            throw new InvalidOperationException("No camera connected");
        }

        public object Grab()
        {
            throw new InvalidOperationException("No camera connected");
        }

        public void GetImageSize(ref int width, ref int height)
        {
            throw new InvalidOperationException("No camera connected");
        }
    }
}
