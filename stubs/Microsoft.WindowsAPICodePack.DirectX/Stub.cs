// Stand-in for the Windows API Code Pack DirectX assembly (Microsoft.WindowsAPICodePack.DirectX):
// the factories, device, texture, surface and render target that Gen2UI's Direct2DControl uses.
// A plain renderer: creating anything succeeds and nothing is drawn.
using System;

namespace Microsoft.WindowsAPICodePack.DirectX
{
    /// <summary>
    /// Each factory and Create method here returns a new empty wrapper whatever its arguments, so
    /// no device, texture, surface or target exists behind it, no DirectXException is raised, and
    /// Dispose releases nothing.
    /// </summary>
    public class DirectXException : Exception
    {
        public DirectXException(string message) : base(message) { }
    }

    /// <summary>A wrapped DirectX object.</summary>
    public abstract class DirectObject : IDisposable
    {
        public virtual void Dispose() { }
    }
}

namespace Microsoft.WindowsAPICodePack.DirectX.Direct3D
{
    using Microsoft.WindowsAPICodePack.DirectX;

    /// <summary>A DirectX object that answers for its other interfaces.</summary>
    public abstract class DirectUnknown : DirectObject
    {
        public T QueryInterface<T>() where T : DirectUnknown
        {
            // Builds a fresh T through its non-public constructor, where the library asks the same
            // COM object for that interface; the result is tied to nothing.
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }
}

namespace Microsoft.WindowsAPICodePack.DirectX.Graphics
{
    using Microsoft.WindowsAPICodePack.DirectX.Direct3D;

    public enum Format { Unknown = 0, B8G8R8A8_UNorm = 87 }

    public struct SampleDescription
    {
        public SampleDescription(int count, int quality) { Count = count; Quality = quality; }
        public int Count;
        public int Quality;
    }

    public class Surface : DirectUnknown
    {
        internal Surface() { }
    }
}

namespace Microsoft.WindowsAPICodePack.DirectX.Direct3D10
{
    using Microsoft.WindowsAPICodePack.DirectX.Direct3D;
    using Microsoft.WindowsAPICodePack.DirectX.Graphics;

    public enum DriverType { Hardware, Reference, Null, Software, Warp }

    public enum FeatureLevel { Default = 0, Level_9_1 = 0x9100, Level_9_2 = 0x9200, Level_9_3 = 0x9300, Level_10_0 = 0xa000 }

    [Flags]
    public enum CreateDeviceOptions { None = 0, BgraSupport = 0x20 }

    [Flags]
    public enum BindingOptions { None = 0, ShaderResource = 0x8, RenderTarget = 0x20 }

    [Flags]
    public enum CpuAccessOptions { None = 0 }

    [Flags]
    public enum MiscellaneousResourceOptions { None = 0, Shared = 0x2 }

    public enum Usage { Default = 0 }

    public struct Texture2DDescription
    {
        public uint Width;
        public uint Height;
        public uint MipLevels;
        public uint ArraySize;
        public Format Format;
        public SampleDescription SampleDescription;
        public Usage Usage;
        public BindingOptions BindingOptions;
        public CpuAccessOptions CpuAccessOptions;
        public MiscellaneousResourceOptions MiscellaneousResourceOptions;
    }

    public struct Viewport
    {
        public int TopLeftX;
        public int TopLeftY;
        public uint Width;
        public uint Height;
        public float MinDepth;
        public float MaxDepth;
    }

    public class Texture2D : DirectUnknown
    {
        internal Texture2D() { }
    }

    public class RasterizerStage
    {
        public Viewport[] Viewports { get; set; }
    }

    public class D3DDevice : DirectUnknown
    {
        private readonly RasterizerStage rs = new RasterizerStage();

        internal D3DDevice() { }

        public RasterizerStage RS { get { return rs; } }

        public Texture2D CreateTexture2D(Texture2DDescription description)
        {
            return new Texture2D();
        }

        public void Flush() { }
    }

    public class D3DDevice1 : D3DDevice
    {
        internal D3DDevice1() { }

        public static D3DDevice1 CreateDevice1(object adapter, DriverType driverType, string softwareRasterizerLibrary, CreateDeviceOptions options, FeatureLevel hardwareLevel)
        {
            // All arguments are ignored, where the library can fail on a driver type or feature
            // level the machine lacks.
            return new D3DDevice1();
        }
    }
}

namespace Microsoft.WindowsAPICodePack.DirectX.Direct2D1
{
    using Microsoft.WindowsAPICodePack.DirectX;
    using Microsoft.WindowsAPICodePack.DirectX.Direct3D10;
    using Microsoft.WindowsAPICodePack.DirectX.Graphics;

    public enum D2DFactoryType { SingleThreaded, Multithreaded }

    public enum AlphaMode { Unknown, Premultiplied, Straight, Ignore }

    public enum RenderTargetType { Default, Software, Hardware }

    [Flags]
    public enum RenderTargetUsages { None = 0 }

    public struct PixelFormat
    {
        public PixelFormat(Format format, AlphaMode alphaMode) { Format = format; AlphaMode = alphaMode; }
        public Format Format;
        public AlphaMode AlphaMode;
    }

    public struct RenderTargetProperties
    {
        public RenderTargetType RenderTargetType { get; set; }
        public PixelFormat PixelFormat { get; set; }
        public float DpiX { get; set; }
        public float DpiY { get; set; }
        public RenderTargetUsages Usage { get; set; }
        public FeatureLevel MinLevel { get; set; }
    }

    public class RenderTarget : DirectObject
    {
        internal RenderTarget() { }
    }

    public class D2DFactory : DirectObject
    {
        private D2DFactory() { }

        public static D2DFactory CreateFactory(D2DFactoryType factoryType)
        {
            return new D2DFactory();
        }

        public RenderTarget CreateGraphicsSurfaceRenderTarget(Surface surface, RenderTargetProperties properties)
        {
            return new RenderTarget();
        }
    }
}

namespace Microsoft.WindowsAPICodePack.DirectX.DirectWrite
{
    using Microsoft.WindowsAPICodePack.DirectX;

    public enum DWriteFactoryType { Shared, Isolated }

    public class DWriteFactory : DirectObject
    {
        private DWriteFactory() { }

        public static DWriteFactory CreateFactory(DWriteFactoryType factoryType)
        {
            return new DWriteFactory();
        }
    }
}
