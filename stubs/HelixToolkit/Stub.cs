// Stand-in for HelixToolkit (WPF 3D helpers): a plain Viewport3D host with a perspective camera,
// sphere and quad visuals that carry their properties but build no geometry, and image
// materials as diffuse image brushes.
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace HelixToolkit
{
    public class HelixViewport3D : ContentControl
    {
        private readonly Viewport3D viewport = new Viewport3D();

        public HelixViewport3D()
        {
            viewport.Camera = new PerspectiveCamera();
            Content = viewport;
        }

        public ProjectionCamera Camera
        {
            get { return (ProjectionCamera)viewport.Camera; }
            set { viewport.Camera = value; }
        }

        public void Add(Visual3D visual)
        {
            viewport.Children.Add(visual);
        }
    }

    public class SphereVisual3D : ModelVisual3D
    {
        public double Radius { get; set; }
        public Material Material { get; set; }
        public Material BackMaterial { get; set; }
    }

    public class QuadVisual3D : ModelVisual3D
    {
        public Point3D Point1 { get; set; }
        public Point3D Point2 { get; set; }
        public Point3D Point3 { get; set; }
        public Point3D Point4 { get; set; }
        public Material Material { get; set; }
        public Material BackMaterial { get; set; }
    }

    public static class MaterialHelper
    {
        public static Material CreateImageMaterial(string path, double opacity)
        {
            return new DiffuseMaterial(new ImageBrush(new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute))) { Opacity = opacity });
        }
    }
}
