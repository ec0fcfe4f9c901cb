/*
 * Hosts the application's root layout: a 3D scene drawn behind the UI as a slowly moving
 * background, with layers above it for full-screen controls, a blocking dialog, a busy indicator
 * and named visual states for the side bar and user name. When the control loads, it builds the
 * scene and starts a 20 ms timer; each tick moves the camera along a looping path, and the camera
 * update runs on the UI dispatcher. Dialog methods set a shared flag that freezes that motion, and
 * clearing the flag lets it resume from the same point. UpdateContext should be called before
 * toolbar items or the 4:3 layout are needed.
 */
namespace Gen2Controller
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Shapes;

    using Gen2UI;
    using HelixToolkit;
    using Unity;
    using System.Threading.Tasks;

    /// <summary>
    /// Interaction logic for RootControl.xaml
    /// </summary>
    public partial class RootControl : UserControl
    {
        /// <summary>
        /// Scales the camera's horizontal offset; the load handler and every frame set it to 1.0,
        /// so the 100.0 start value never reaches the camera.
        /// </summary>
        private double distanceMultiplier = 100.0;
        /// <summary>
        /// Applied to LayoutRoot by ShowDialog and removed by HideDialog.
        /// </summary>
        private BlurEffect blurEffect;
        private BlurEffect blurEffect3D;

        /// <summary>
        /// Both storyboards run a one-second Opacity animation from the current value to 1 (fadeIn)
        /// or 0 (fadeOut) and hold the end value. They have no target name, so Begin(element)
        /// animates the element passed in.
        /// </summary>
        private Storyboard fadeIn;
        private Storyboard fadeOut;
        private Task fadeOutTask;

        private RuntimeContext context;
        private UIContext uiContext;

        /// <summary>
        /// Written by the dialog methods on the UI thread and read by UpdateView on the timer
        /// thread; while true, the camera stops moving.
        /// </summary>
        private bool isBackgroundAnimationDisabled = false;

        public RootControl()
        {
            this.InitializeComponent();

            this.fadeIn = new Storyboard();
            var doubleAnimation = new DoubleAnimation(1, new Duration(new TimeSpan(0, 0, 0, 1, 0)), FillBehavior.HoldEnd);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("Opacity"));
            this.fadeIn.Children.Add(doubleAnimation);

            this.fadeOut = new Storyboard();
            var doubleAnimation1 = new DoubleAnimation(0, new Duration(new TimeSpan(0, 0, 0, 1, 0)), FillBehavior.HoldEnd);
            Storyboard.SetTargetProperty(doubleAnimation1, new PropertyPath("Opacity"));
            this.fadeOut.Children.Add(doubleAnimation1);

            this.blurEffect = new BlurEffect { Radius = 16, RenderingBias = RenderingBias.Performance };
            this.blurEffect3D = new BlurEffect { Radius = 8, RenderingBias = RenderingBias.Performance, KernelType = KernelType.Gaussian };
        }

        /// <summary>
        /// Keeps both contexts for later use and binds the toolbar to the UI context's live item
        /// collection, so toolbar changes appear without another call.
        /// </summary>
        public void UpdateContext(RuntimeContext context, UIContext uiContext)
        {
            this.context = context;
            this.uiContext = uiContext;
            this.ToolbarItemsControl.ItemsSource = uiContext.ActiveToolbarItems;

            // Only mode 1 changes the layout; any other value keeps the sizes set in XAML.
            if (context.HwSettings.ScreenRatioMode == 1) // 4:3 screen ratio
            {
                CreateViewForScreen43();
            }
        }

        private void CreateViewForScreen43()
        {
            // Fixes every full-height layer to 768 pixels so that all overlays still cover the
            // whole shorter screen.
            this.Height = View3D.Height = DialogOverlay.Height = DefaultBusyStatusOverlay.Height = LayoutRoot.Height = 768;
            ToolbarItemsControl.Margin = new Thickness(0, 100, 0, 0);
        }

        #region FullOverlay 

        /// <summary>
        /// Adds the control to LayoutRoot centred vertically. The Contains check makes repeated
        /// calls harmless, because a panel can't take the same child twice.
        /// </summary>
        public void Show(UserControl control, bool blurBackground = true)
        {
            control.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);

            if (!LayoutRoot.Children.Contains(control))
            {
                LayoutRoot.Children.Add(control);
            }

            if (blurBackground)
            {
                ShowBlur(false);
            }
        }

        /// <summary>
        /// Disabling LayoutRoot also disables every control added to it through Show or FadeIn.
        /// </summary>
        public void SetEnableMode(bool IsEnabled)
        {
            LayoutRoot.IsEnabled = IsEnabled;
        }

        public void FadeIn(UserControl control)
        {
            // Opacity is set to 0 before the control is added, so it never shows fully opaque
            // before the fade starts.
            control.SetValue(UIElement.OpacityProperty, 0.0);
            control.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);

            if (!LayoutRoot.Children.Contains(control))
            {
                LayoutRoot.Children.Add(control);
            }

            this.fadeIn.Begin(control);
        }

        /// <summary>
        /// Removes the control without a fade; controls not in LayoutRoot are ignored.
        /// </summary>
        public void Hide(UserControl control)
        {
            if (LayoutRoot.Children.Contains(control))
            {
                LayoutRoot.Children.Remove(control);
            }
        }

        #endregion

        #region Blocking Dialog

        /// <summary>
        /// Shows the dialog at once and blurs the main layout with the 16-pixel blur. With
        /// blurBackground set, it also dims the 3D view and freezes its camera.
        /// </summary>
        public void ShowDialog(UserControl control, bool blurBackground = true)
        {
            if (!this.DialogContainer.Children.Contains(control))
            {
                this.DialogContainer.Children.Add(control);
            }

            this.DialogOverlay.Visibility = Visibility.Visible;
            this.DialogOverlay.Opacity = 1;
            this.LayoutRoot.Effect = this.blurEffect;

            if (blurBackground)
            {
                ShowBlur(false);
                this.isBackgroundAnimationDisabled = true;
            }
        }

        /// <summary>
        /// Like ShowDialog, but the overlay fades from 0 to 1 over one second and LayoutRoot is not
        /// blurred.
        /// </summary>
        public void FadeInDialog(UserControl control, bool blurBackground = true)
        {
            if (!this.DialogContainer.Children.Contains(control))
            {
                this.DialogContainer.Children.Add(control);
            }

            this.DialogOverlay.Opacity = 0;
            this.DialogOverlay.Visibility = Visibility.Visible;

            // This animation holds opacity 1 after it ends, so later plain Opacity assignments on
            // DialogOverlay have no effect until fadeOut or another storyboard starts on it.
            fadeIn.Begin(this.DialogOverlay);

            if (blurBackground)
            {
                ShowBlur();
                this.isBackgroundAnimationDisabled = true;
            }
        }

        /// <summary>
        /// Fades the overlay out and restarts the background motion, but leaves the control in
        /// DialogContainer; call HideDialog afterwards to remove it.
        /// </summary>
        public void FadeOutDialog(UserControl control)
        {
            if (!this.DialogContainer.Children.Contains(control))
            {
                this.DialogContainer.Children.Add(control);
            }

            this.DialogOverlay.Opacity = 1;
            this.DialogOverlay.Visibility = Visibility.Visible;

            fadeOut.Begin(this.DialogOverlay);

            this.isBackgroundAnimationDisabled = false;
        }

        /// <summary>
        /// Visibility is what actually hides the overlay, since a held fade animation can override
        /// the Opacity value set here.
        /// </summary>
        public void HideDialog(UserControl control)
        {
            if (this.DialogContainer.Children.Contains(control))
            {
                this.DialogContainer.Children.Remove(control);
            }

            this.DialogOverlay.Visibility = Visibility.Hidden;
            this.DialogOverlay.Opacity = 0;
            this.LayoutRoot.Effect = null;
            // Clearing the flag lets UpdateView resume the camera from where it stopped.
            this.isBackgroundAnimationDisabled = false;
        }

        /// <summary>
        /// Only counts children of DialogContainer, so a dialog that has faded out but was never
        /// removed with HideDialog still counts as showing.
        /// </summary>
        public bool StillShowingDialog()
        {
            if (DialogContainer.Children.Count > 0)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region Background

        /// <summary>
        /// Dims the 3D view to 60% opacity; the useTransition argument is ignored.
        /// </summary>
        public void ShowBlur(bool useTransition = true)
        {
            this.View3D.Opacity = 0.6;
        }

        /// <summary>
        /// Restores full opacity and also removes any effect set directly on the 3D view.
        /// </summary>
        public void HideBlur(bool useTransition = true)
        {
            this.View3D.Opacity = 1.0;
            this.View3D.Effect = null;
        }

        #endregion

        #region Side Bar

        /// <summary>
        /// The states must be defined in LayoutRoot's visual state groups; a missing state name is
        /// silently ignored.
        /// </summary>
        public void ShowSideBar(bool useTransition = true)
        {
            VisualStateManager.GoToElementState(LayoutRoot, "VisibleSideBar", useTransition);
        }

        public void HideSideBar(bool useTransition = true)
        {
            VisualStateManager.GoToElementState(LayoutRoot, "HiddenSideBar", useTransition);
        }

        #endregion

        #region User Name

        public void ShowUserName(bool useTransition = true)
        {
            VisualStateManager.GoToElementState(LayoutRoot, "VisibleUserName", useTransition);
        }

        public void HideUserName(bool useTransition = true)
        {
            VisualStateManager.GoToElementState(LayoutRoot, "HiddenUserName", useTransition);
        }

        #endregion

        #region Busy Status Overlay

        /// <summary>
        /// Reusing the overlay for a new message only swaps the text; opacity and visibility are
        /// set again each time in case a hide came between calls.
        /// </summary>
        public void ShowBusyStatus(string newStatus)
        {
            if (!this.BusySprocket.IsIndeterminate)
                this.BusySprocket.IsIndeterminate = true;

            // Only update the status text if something incoming is different.
            // Prevents the continual firing of PropertyChanged() method.
            if (this.BusyStatusTextBlock.Text != newStatus)
            {
                this.BusyStatusTextBlock.Text = newStatus;
            }

            this.DefaultBusyStatusOverlay.Opacity = 1.0;
            this.DefaultBusyStatusOverlay.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Also stops the sprocket animation and clears the text, so the next ShowBusyStatus starts
        /// from an empty message.
        /// </summary>
        public void HideBusyStatus()
        {
            this.DefaultBusyStatusOverlay.Visibility = Visibility.Hidden;
            this.DefaultBusyStatusOverlay.Opacity = 0.0;
            this.BusySprocket.IsIndeterminate = false;
            this.BusyStatusTextBlock.Text = "";
        }

        #endregion

        #region Interaction

        /// <summary>
        /// State for the background animation; frequencies are in radians per unit of scaled time.
        /// </summary>
        private System.Timers.Timer t;
        private double speeder;
        private double freq1, freq2;
        private double diameter1, diameter2;
        private double zfreq1, zfreq2, zfreq3;

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Building the scene needs texture files and a running timer, which the designer
            // doesn't have.
            bool isDesignTime = DesignerProperties.GetIsInDesignMode(new DependencyObject());
            if (isDesignTime)
            {
                // Skip the code below as it is non-design aware and would crash the designer.
                return;
            }

            // System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread, so
            // UpdateView must marshal any UI work to the dispatcher.
            t = new System.Timers.Timer();
            t.Interval = 20; //in ms
            t.AutoReset = true;
            t.Elapsed += new System.Timers.ElapsedEventHandler(OnTimer);
            // Each frequency is 2π divided by a period. With speeder 0.1, a period of 30 becomes
            // 300 real seconds; the others become 1200, 400, 600 and 1500 seconds.
            freq1 = 2 * Math.PI / 30;
            freq2 = 2 * Math.PI / 120;
            zfreq1 = 2 * Math.PI / 40;
            zfreq2 = 2 * Math.PI / 60;
            zfreq3 = 2 * Math.PI / 150;
            diameter1 = 2.0;
            diameter2 = 3.0;
            distanceMultiplier = 1.0;
            speeder = 0.1;
            lastt = 0;

            // The same formulas as UpdateView evaluated at t = 0, so the first frame matches the
            // frame that follows: x = 0, y = 2 + 3 = 5, z = 1.5.
            double mainRadiusProjection = Math.Sin(0) * diameter1 + Math.Sin(0) * diameter2;
            double rotatedMainRadiusProjection = Math.Cos(0) * diameter1 + Math.Cos(0) * diameter2;

            mainRadiusProjection = mainRadiusProjection * distanceMultiplier;
            rotatedMainRadiusProjection = rotatedMainRadiusProjection * distanceMultiplier;

            // The three sines add up to between -2.2 and 2.2, so z ranges from -0.7 to 3.7 before
            // the clamp keeps it at 0.4 or above.
            double zPos = Math.Max(0.4, Math.Sin(0) * 0.5 + Math.Sin(0) * 0.7 + Math.Sin(0) + 1.5);
            this.View3D.Camera.Position = new Point3D(mainRadiusProjection, rotatedMainRadiusProjection, zPos);

            // The camera always aims at (0.4, 0.8, 0); from the start position the direction is
            // (0.4, -4.2, -1.5) before normalizing.
            System.Windows.Media.Media3D.Vector3D lookDir = new System.Windows.Media.Media3D.Vector3D(0.4 - mainRadiusProjection, 0.8 - rotatedMainRadiusProjection, -zPos);
            lookDir.Normalize();
            this.View3D.Camera.LookDirection = lookDir;


            // Both faces are textured, so the sphere renders whether the camera sees it from
            // inside or from outside.
            SphereVisual3D sphere = new SphereVisual3D();
            sphere.Radius = 6;
            string basePath = @"C:\Data\Resources\Graphics";
            // Textures come from a fixed absolute folder, so these files must exist at that path
            // on the machine.
            sphere.BackMaterial = sphere.Material = MaterialHelper.CreateImageMaterial(System.IO.Path.Combine(basePath, "texture-stemcell-01.png"), 1);
            this.View3D.Add(sphere);

            QuadVisual3D quad;
            quad = new QuadVisual3D();
            quad.Point1 = new Point3D(0, 0, 0);
            quad.Point2 = new Point3D(6, 0, 0);
            quad.Point3 = new Point3D(6, 7.6, 0);
            quad.Point4 = new Point3D(0, 7.6, 0);
            // The quad spans 6 by 7.6, so this shift centres it on the origin at z = -1, below the
            // two smaller layers.
            quad.Transform = new TranslateTransform3D(-3.0, -3.8, -1);
            quad.BackMaterial = quad.Material = MaterialHelper.CreateImageMaterial(System.IO.Path.Combine(basePath, "texture-carrier-01-big.png"), 1.0);
            this.View3D.Add(quad);

            quad = new QuadVisual3D();
            quad.Point1 = new Point3D(0, 0, -0.5);
            quad.Point2 = new Point3D(3, 0, -0.5);
            quad.Point3 = new Point3D(3, 3, -0.5);
            quad.Point4 = new Point3D(0, 3, -0.5);
            // Centres the 3 by 3 quad on the origin; its final depth is -0.5 - 0.1 = -0.6.
            quad.Transform = new TranslateTransform3D(-1.5, -1.5, -0.1);
            quad.BackMaterial = quad.Material = MaterialHelper.CreateImageMaterial(System.IO.Path.Combine(basePath,"texture-highlander-01.png"), 1.0);
            this.View3D.Add(quad);

            quad = new QuadVisual3D();
            quad.Point1 = new Point3D(0, 0, 0.5);
            quad.Point2 = new Point3D(3, 0, 0.5);
            quad.Point3 = new Point3D(3, 3, 0.5);
            quad.Point4 = new Point3D(0, 3, 0.5);
            // Final depth is 0.5 - 0.4 = 0.1, so this layer sits highest of the three.
            quad.Transform = new TranslateTransform3D(-1.5, -1.5, -0.4);
            quad.BackMaterial = quad.Material = MaterialHelper.CreateImageMaterial(System.IO.Path.Combine(basePath, "texture-highlander-02.png"), 1.0);
            this.View3D.Add(quad);

            // startT is set just before the timer starts, so elapsed time on the first tick is
            // about 20 ms.
            this.startT = DateTime.Now;
            t.Start();
        }

        private DateTime startT;
        private double lastt;
        /// <summary>
        /// Runs on the timer thread. It computes the camera pose from the time since startT, so a
        /// late or dropped tick changes nothing later.
        /// </summary>
        private void UpdateView(DateTime argT)
        {
            if (isBackgroundAnimationDisabled)
            {
                // Moves startT forward so the elapsed time stays at lastt. For example, if motion
                // stopped at lastt = 12 s, the first frame after resuming computes about 12.02 s,
                // so the camera continues without a jump.
                this.startT = argT.AddSeconds(-lastt);
                return;
            }

            // The camera belongs to the UI thread, so the update is queued there and runs later.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // This local t is the elapsed seconds and hides the timer field of the same name.
                // lastt keeps the unscaled value for the pause logic above.
                double t = (argT - startT).TotalSeconds;
                lastt = t;
                t = t * speeder;

                distanceMultiplier = 1.0;

                // The sum of two circular motions with radii 2 and 3: the camera's distance from
                // the vertical axis stays between 1 and 5 units.
                double mainRadiusProjection = Math.Sin(t * freq1) * diameter1 + Math.Sin(t * freq2) * diameter2;
                double rotatedMainRadiusProjection = Math.Cos(t * freq1) * diameter1 + Math.Cos(t * freq2) * diameter2;

                mainRadiusProjection = mainRadiusProjection * distanceMultiplier;
                rotatedMainRadiusProjection = rotatedMainRadiusProjection * distanceMultiplier;



                double zPos = Math.Max(0.4, Math.Sin(t * zfreq1) * 0.5 + Math.Sin(t * zfreq2) * 0.7 + Math.Sin(t * zfreq3) + 1.5);

                this.View3D.Camera.Position = new Point3D(mainRadiusProjection, rotatedMainRadiusProjection, zPos);

                // Recomputed every frame so the camera keeps facing the same fixed point as it
                // moves.
                System.Windows.Media.Media3D.Vector3D lookDir = new System.Windows.Media.Media3D.Vector3D(0.4 - mainRadiusProjection, 0.8 - rotatedMainRadiusProjection, -zPos);
                lookDir.Normalize();
                this.View3D.Camera.LookDirection = lookDir;
            }), null);

        }


        /// <summary>
        /// SignalTime is the time the timer fired, not the time the handler runs, so each pose
        /// matches its tick even if the handler runs late.
        /// </summary>
        void OnTimer(Object obj, System.Timers.ElapsedEventArgs args)
        {
            UpdateView(args.SignalTime);
        }

        #endregion
    }
}
