using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D10;
using Microsoft.WindowsAPICodePack.DirectX.DirectWrite;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace Direct2D
{
    /// <summary>
    /// Encapsulates a Direct2D host that can display its content within a WPF container.
    /// </summary>
    public class Direct2DControl : FrameworkElement, IDisposable
    {

        #region Fields
        // The interval that new resize operations are attempted.
        private static readonly TimeSpan ResizeInterval = TimeSpan.FromMilliseconds(25.0);
        /// <summary>
        /// Replaced on every resize, so derived classes should not keep their own reference.
        /// </summary>
        protected Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget renderTarget;

        /// <summary>
        /// Disposed only from Dispose(true).
        /// </summary>
        protected DWriteFactory writeFactory;

        /// <summary>
        /// Gates resizing, redraw and resource rebuilds.
        /// </summary>
        protected bool hasScene;

        private DispatcherTimer resizeTimer;
        private Image image;
        private D3D10Image imageSource;
        private bool isDirty;
        private TimeSpan lastRenderingTime = new TimeSpan(0);
        private readonly D2DFactory factory;
        private Microsoft.WindowsAPICodePack.DirectX.Direct3D10.D3DDevice device;

        private Texture2D texture;
        private bool disposed;

        private static Microsoft.WindowsAPICodePack.DirectX.Direct3D10.D3DDevice1 TryCreateDevice1(DriverType type)
        {
            // Levels are tried from highest to lowest; the first that creates a device wins, and
            // null means none worked.
            FeatureLevel[] levels = { FeatureLevel.Level_10_0, FeatureLevel.Level_9_3, FeatureLevel.Level_9_2, FeatureLevel.Level_9_1 };
            foreach (FeatureLevel level in levels)
            {
                Microsoft.WindowsAPICodePack.DirectX.Direct3D10.D3DDevice1 device;
                try
                {
                    // BgraSupport is required for Direct2D to draw onto the BGRA texture.
                    device = D3DDevice1.CreateDevice1(null, type, null,
                        CreateDeviceOptions.BgraSupport, level);
                }
                catch (ArgumentException)
                {
                    continue;
                }
                catch (OutOfMemoryException)
                {
                    continue;
                }
                catch (DirectXException)
                {
                    continue;
                }

                return device;
            }

            return null;
        }

        private void CreateRenderTarget(Microsoft.WindowsAPICodePack.DirectX.Graphics.Surface surface)
        {
            // 96 DPI maps one Direct2D unit to one texture pixel; Unknown takes the format from
            // the surface.
            RenderTargetProperties properties = new RenderTargetProperties
            {
                DpiX = 96f,
                DpiY = 96f,
                MinLevel = FeatureLevel.Default,
                PixelFormat = new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.PixelFormat(
                    Format.Unknown,
                    AlphaMode.Premultiplied),
                RenderTargetType = RenderTargetType.Default,
                Usage = RenderTargetUsages.None
            };
            // The new target is created before the old one is disposed, so a failed creation
            // leaves the previous target in place.
            var rt = factory.CreateGraphicsSurfaceRenderTarget(surface, properties);
            if (renderTarget != null)
                renderTarget.Dispose();

            renderTarget = rt;
        }

        private void CreateTexture(int width, int height)
        {
            // Shared with BGRA format lets this texture be given to the image source as its back
            // buffer.
            Texture2DDescription description = new Texture2DDescription
            {
                ArraySize = 1,
                BindingOptions = BindingOptions.RenderTarget | BindingOptions.ShaderResource,
                CpuAccessOptions = CpuAccessOptions.None,
                Format = Format.B8G8R8A8_UNorm,
                MipLevels = 1,
                MiscellaneousResourceOptions = MiscellaneousResourceOptions.Shared,
                SampleDescription = new SampleDescription(1, 0),
                Usage = Usage.Default,
                Height = (uint)height,
                Width = (uint)width
            };
            // As with the render target, a throw here keeps the previous texture.
            var tex = device.CreateTexture2D(description);
            if (texture != null)
                texture.Dispose();

            texture = tex;
        }
        #endregion

        #region Constructor
        public Direct2DControl()
        {
            factory = D2DFactory.CreateFactory(D2DFactoryType.Multithreaded);
            writeFactory = DWriteFactory.CreateFactory(DWriteFactoryType.Shared);

            resizeTimer = new DispatcherTimer();
            resizeTimer.Interval = ResizeInterval;
            resizeTimer.Tick += new EventHandler(ResizeTimerTick);

            imageSource = new D3D10Image();
            imageSource.IsFrontBufferAvailableChanged += new DependencyPropertyChangedEventHandler(OnIsFrontBufferAvailableChanged);

            image = new Image();
            image.Stretch = System.Windows.Media.Stretch.None;
            image.Source = imageSource;

            AddVisualChild(image);

            // hasScene must be true before OnSceneChanged or no resources are built. At this point
            // ActualWidth is 0, so a 1x1 texture is created until the first resize.
            hasScene = true;
            OnSceneChanged();

            // The handler runs on every WPF frame and is throttled inside.
            CompositionTarget.Rendering += CompositionTargetRendering;
            // The handler is detached while the control is out of the tree and attached again when it returns.
            Loaded += (s, e) =>
            {
                CompositionTarget.Rendering -= CompositionTargetRendering;
                if (!disposed)
                    CompositionTarget.Rendering += CompositionTargetRendering;
            };
            Unloaded += (s, e) => CompositionTarget.Rendering -= CompositionTargetRendering;

        }
        #endregion

        #region Properties
        protected override int VisualChildrenCount
        {
            // The image is the only visual child.
            get { return 1; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Implements the basic layout of the element by positioning the internal image object.
        /// </summary>
        /// <param name="finalSize">The size of the element.</param>
        /// <returns>Returns the final size of the element.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Layout the image to be sized the same as the canvas.
            Size arrangeSize = base.ArrangeOverride(finalSize);
            // The image fills the arranged area from the origin.
            image.Arrange(new Rect(0, 0, arrangeSize.Width, arrangeSize.Height));
            return arrangeSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            // Only index 0 exists.
            if (index != 0)
                throw new ArgumentOutOfRangeException("index");

            return image;
        }

        /// <summary>
        /// Implements the basic layout of the element by allocating as much space
        /// as available to the image.
        /// </summary>
        /// <param name="availableSize">The available space for this element.</param>
        /// <returns>Returns the desired size of this element.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            image.Measure(availableSize);
            // With Stretch None the desired size follows the image source's pixel size.
            return image.DesiredSize;
        }

        /// <summary>
        /// Called when the element's render size has changed.
        /// </summary>
        /// <param name="sizeInfo">
        /// Information about the render size change.
        /// </param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Resizing is deferred to the timer tick, 25 ms later, instead of recreating the
            // texture on every size change.
            if (hasScene)
                resizeTimer.Start();
        }

        private void CompositionTargetRendering(object sender, EventArgs e)
        {
            RenderingEventArgs args = e as RenderingEventArgs;
            var time = args.RenderingTime;

            // Frames arriving less than 20 ms after the last accepted one are skipped. At 60 Hz
            // (about 16.7 ms per frame), frames at 0, 16.7 and 33.3 ms give skip, skip, accept, so
            // at most every other frame is considered.
            if ((time - lastRenderingTime).TotalMilliseconds < 20)
                return;

            // The timestamp advances even when nothing is drawn, so the 20 ms window counts from
            // the last accepted frame, not the last redraw.
            lastRenderingTime = time;
            if (hasScene && isDirty &&
                renderTarget != null &&
                imageSource != null && imageSource.IsFrontBufferAvailable)
            {
                // Lock and Unlock bracket drawing and the dirty rect so the shared texture is not
                // composed mid-draw.
                imageSource.Lock();

                OnRender();
                // Submits the queued GPU work before the image is marked dirty and composed.
                device.Flush();
                // The whole surface is marked dirty because OnRender may draw anywhere.
                imageSource.AddDirtyRect(
                    new System.Windows.Int32Rect(0, 0,
                    imageSource.PixelWidth, imageSource.PixelHeight));

                imageSource.Unlock();
                // Cleared only after a completed draw; while the front buffer is unavailable the
                // flag stays set and the next usable frame draws.
                isDirty = false;
            }
        }

        private void OnIsFrontBufferAvailableChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            if (hasScene)
            {
                // If the front buffer just became available, let's create the scene.
                if (imageSource.IsFrontBufferAvailable)
                {
                    // CreateResources throws if a device exists, so this relies on FreeResources
                    // having run when the buffer was lost.
                    OnSceneChanged();
                }
                // Othwerise, free resources.
                else
                {
                    // Device objects are released while the buffer is unavailable and rebuilt when
                    // it returns.
                    FreeResources();
                }

            }
        }

        private void OnSceneChanged()
        {
            // The finally block unlocks even if resource creation throws.
            imageSource.Lock();
            try
            {
                if (hasScene)
                {
                    // Now try to create the resources and resize the scene.
                    CreateResources();

                    // ActualWidth and ActualHeight may be zero here, so at least
                    // one pixel is used in each direction.
                    int width = Math.Max(1, (int)ActualWidth);
                    int height = Math.Max(1, (int)ActualHeight);
                    ResizeScene(width, height);

                    // Set the texture as the final buffer.
                    imageSource.SetBackBuffer(texture);

                    isDirty = true;
                }
                else
                {
                    // Set no buffer to clear the scene.
                    imageSource.SetBackBuffer(null);
                }
            }
            finally
            {
                imageSource.Unlock();
            }
        }

        private void ResizeTimerTick(object sender, EventArgs e)
        {
            // Stopped first so one tick handles the pending resize. The else branch keeps polling
            // every 25 ms until a device exists.
            resizeTimer.Stop();

            if (hasScene && device != null)
            {
                // Resize the scene to the correct size.
                int width = Math.Max(1, (int)ActualWidth);
                int height = Math.Max(1, (int)ActualHeight);
                ResizeScene(width, height);

                // Lock the image and set the new back buffer
                imageSource.Lock();
                // ResizeScene replaced the texture, so the new one must be handed to the image
                // source.
                imageSource.SetBackBuffer(texture);
                imageSource.Unlock();

                // Update the scene.
                isDirty = true;
            }
            else
            {
                // Queue another resize attempt.
                resizeTimer.Start();
            }
        }

        private void SceneUpdated(object sender, EventArgs e)
        {
            // The redraw happens on the next accepted frame, not immediately.
            isDirty = true;
        }

        /// <summary>
        /// Throws an ObjectDisposedException when attempting to call a public
        /// method when disposed. 
        /// </summary>
        protected void ThrowIfDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }
        }

        /// <summary>
        /// Used to create resources needed for rendering.
        /// Pair with a call to FreeResources when done.
        /// Exceptions are thrown if this is performed twice.
        /// </summary>
        public void CreateResources()
        {
            ThrowIfDisposed();

            // A non-null device means resources already exist; FreeResources must run before
            // another call.
            if (device != null)
                throw new InvalidOperationException(
                    "A previous call to CreateResources has not been followed by a " +
                    "call to FreeResources.");

            Microsoft.WindowsAPICodePack.DirectX.Direct3D10.D3DDevice1 d3device = TryCreateDevice1(DriverType.Hardware);

            if (d3device == null)
            {
                // Software rendering is the fallback when no hardware device can be created at any
                // level.
                d3device = TryCreateDevice1(DriverType.Software);
                if (d3device == null)
                {
                    throw new DirectXException("Unable to create a DirectX 10 device.");
                }
            }

            // Only the D3DDevice interface is kept; the D3DDevice1 wrapper is released right
            // after.
            device = d3device.QueryInterface<Microsoft.WindowsAPICodePack.DirectX.Direct3D10.D3DDevice>();
            d3device.Dispose();
        }

        /// <summary>
        /// Used to free resources after completing a call to CreateResources.
        /// Since this should be called only after CreateResources, exceptions
        /// are not thrown if it is called multiple times.
        /// </summary>
        private void FreeResources()
        {
            // The subclass hook runs first so its objects built on the render target are released
            // before the target.
            OnFreeResources();

            // Free Direct3D resources.
            if (texture != null)
            {
                // Nulling each field makes repeated calls no-ops.
                texture.Dispose();
                texture = null;
            }

            if (renderTarget != null)
            {
                renderTarget.Dispose();
                renderTarget = null;
            }

            if (device != null)
            {
                device.Dispose();
                device = null;
            }
        }

        protected virtual void OnCreateResources()
        {
        }

        protected virtual void OnFreeResources()
        {
        }

        protected virtual void OnRender()
        {
        }

        /// <summary>
        /// Triggers the scene to be redrawn -- something that has to
        /// be done on certian events.
        /// </summary>
        public void TriggerUpdate()
        {
            // This triggers the scene to be redrawn
            // when we need it to be redrawn.
            isDirty = true;
        }

        /// <summary>
        /// Called to resize the scene.
        /// </summary>
        /// <param name="width">The width, in pixels.</param>
        /// <param name="height">The height, in pixels.</param>
        private void ResizeScene(int width, int height)
        {
            ThrowIfDisposed();

            // Zero passes this check; callers clamp to at least 1.
            if (width < 0)
                throw new ArgumentOutOfRangeException("width", "Value must be positive.");

            if (height < 0)
                throw new ArgumentOutOfRangeException("height", "Value must be positive.");

            if (device == null)
                throw new InvalidOperationException("CreateResources has not been called.");

            // Create a new resizable texture and render target.

            CreateTexture(width, height);

            // The surface wrapper is only needed while the render target is created.
            using (Microsoft.WindowsAPICodePack.DirectX.Graphics.Surface surface = texture.QueryInterface<Microsoft.WindowsAPICodePack.DirectX.Graphics.Surface>())
            {
                CreateRenderTarget(surface);
            }

            // Also, set the Direct3D viewport.
            Viewport viewport = new Viewport
            {
                Height = (uint)height,
                MaxDepth = 1.0f,
                MinDepth = 0.0f,
                TopLeftX = 0,
                TopLeftY = 0,
                Width = (uint)width
            };

            // The viewport matches the new texture size.
            device.RS.Viewports = new Viewport[] { viewport };

            // The scene has to be completely redraw.
            OnFreeResources();
            OnCreateResources();
            isDirty = true;
        }
        #endregion

        #region Destructor
        /// <summary>
        /// A destructor runs if Dispose is not called and the garbage collector
        /// collects an object.
        /// </summary>
        ~Direct2DControl()
        {
            // The factories are not released here, since they
            // may already have been collected.
            Dispose(false);
        }

        /// <summary>
        /// Handles cleanup operations.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Everything was released above, so the finalizer need not run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called in response to Dispose or the destructor.
        /// </summary>
        /// <param name="disposing">
        /// True if called from Dispose, or false if called from the destructor.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Release managed and unmanaged.
            FreeResources();

            if (disposing)
            {
                // Release managed only.
                CompositionTarget.Rendering -= CompositionTargetRendering;
                factory.Dispose();
                writeFactory.Dispose();
            }

            // After this, CreateResources and ResizeScene throw ObjectDisposedException.
            disposed = true;
        }
        #endregion

    }
}
