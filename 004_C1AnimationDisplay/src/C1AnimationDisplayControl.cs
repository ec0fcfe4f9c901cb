/*
 * A WPF control that shows a textured 3D scene in View3D and moves the camera along a looping
 * path. When running, a 20 ms System.Timers.Timer passes each tick's signal time to UpdateView,
 * which queues the camera move on the UI thread through the Dispatcher. Elapsed seconds are
 * counted from startT and kept in lastt, so pausing through BackgroundAnimationDisabled and
 * resuming continues the path where it stopped. Other methods fade the whole control with
 * storyboards, blur and dim the 3D view, and render the control to a BMP file.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using HelixToolkit;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.IO;
using System.Timers;

namespace C1AnimationDisplay
{
	/// <summary>
	/// Interaction logic for C1AnimationDisplayControl.xaml
	/// </summary>
	public partial class C1AnimationDisplayControl : UserControl
	{
		private BlurEffect blurEffect;
		private BlurEffect blurEffect3D;
		private Storyboard fadeIn;
		private Storyboard fadeOut;
		/// <summary>
		/// Setting true stops the timer. Setting false creates the timer on first use, timing from
		/// now, or restarts it. No timer exists until this is first set to false.
		/// </summary>
		public bool BackgroundAnimationDisabled
		{
			get { return this.isBackgroundAnimationDisabled; }
			set
			{
				isBackgroundAnimationDisabled = value;
				if (value)
				{
					if (t != null) t.Stop ();
				} else {
					if (t == null)
					{
						// Elapsed is raised on a thread-pool thread, about 50 times a second, and
						// AutoReset keeps it repeating.
						t = new System.Timers.Timer(20.0);
						t.AutoReset = true;
						t.Elapsed += new ElapsedEventHandler(OnTimer);
						startT = DateTime.Now;
					}
					else
					{
						// The stopped timer drew nothing while paused, so a resume continues
						// from the last elapsed time instead of jumping ahead by the pause.
						startT = DateTime.Now.AddSeconds (-this.lastt);
					}
					t.Start ();
				}
			}
		}
		private bool isBackgroundAnimationDisabled = false;
		private System.Timers.Timer t;
		/// <summary>
		/// Scales real seconds into path time; at 0.1, ten real seconds advance the path by one
		/// unit.
		/// </summary>
		private double speeder;
		
		/// <summary>
		/// Angular speeds in radians per path unit: 2π/30 makes one turn every 30 units, which is
		/// 300 real seconds at speeder 0.1.
		/// </summary>
		private double freq1;
		private double freq2;

		/// <summary>
		/// Radii of the two circles that are added together to form the camera's x-y path.
		/// </summary>
		double diameter1;
		double diameter2;

		/// <summary>
		/// Frequencies of the three sine waves that set the camera height.
		/// </summary>
		private double zfreq1;
		private double zfreq2;
		private double zfreq3;

		private DateTime startT;
		/// <summary>
		/// Real seconds elapsed at the last update, before speeder scaling.
		/// </summary>
		private double lastt;
		
		double distanceMultiplier = 100.0;

		public C1AnimationDisplayControl()
		{
			InitializeComponent();

			try 
			{
				this.fadeIn = new Storyboard();

				// Fades Opacity to 1 over 3 seconds, and HoldEnd keeps that value after it ends.
				// The storyboard has no target of its own; Begin(this) supplies the control.
				DoubleAnimation animation1 = new DoubleAnimation(1.0, new Duration(new TimeSpan(0,0,0,3)), FillBehavior.HoldEnd);
				Storyboard.SetTargetProperty(animation1, new PropertyPath("Opacity"));
				this.fadeIn.Children.Add(animation1);

				this.fadeOut = new Storyboard();

				// Fades Opacity to 0 over 1 second and holds it there.
				DoubleAnimation animation2 = new DoubleAnimation(0.0, new Duration(new TimeSpan(0,0,0,1)), FillBehavior.HoldEnd);
				Storyboard.SetTargetProperty(animation2, new PropertyPath("Opacity"));
				this.fadeOut.Children.Add(animation2);
				
				blurEffect = new BlurEffect()
				{
					Radius = 16,
					RenderingBias = RenderingBias.Performance,
				};

				// Applied to View3D by ShowBlur.
				this.blurEffect3D = new BlurEffect 
				{
					Radius = 8,
					RenderingBias = RenderingBias.Performance,
					KernelType = KernelType.Gaussian
				};

				this.Init ();
			} catch {
			}
		}

		/// <summary>
		/// SaveImage sizes its bitmap from Width and Height, so these need numeric values first,
		/// for example from this method.
		/// </summary>
		public void FitToParent(double width, double height)
		{
			this.View3D.Height = height;
			this.View3D.Width = width;
			this.Height = height;
			this.Width = width;
		}
		
		/// <summary>
		/// Lays the control out at the origin without its transform, renders it, restores the
		/// transform and margin, and then writes a BMP.
		/// </summary>
		public void SaveImage(String filename)
		{
			Transform transform = this.LayoutTransform;
			// reset current transform (in case it is scaled or rotated)
			this.LayoutTransform = null;
			
			// Get the size needed for the desired image
			Size size = new Size(this.Width, this.Height);
			
			Thickness margin = this.Margin;
			
			// Keeps the horizontal and vertical margin differences but moves the control to the
			// origin; for example, margin (10,20,30,40) becomes (0,0,20,20).
			this.Margin = new Thickness (0,0, margin.Right - margin.Left, margin.Bottom - margin.Top);
			this.Measure(size);
			this.Arrange(new Rect(size));
			
			// Create bitmap to render visual
			RenderTargetBitmap bmp = new RenderTargetBitmap((int)this.Width, (int)this.Height, 96, 96, PixelFormats.Pbgra32);
			bmp.Render(this);
			
			// restore previous transform;
			this.LayoutTransform = transform;
			
			this.Margin = margin;
			
			// Encode bitmap to BMP into file

			using (FileStream target = new FileStream (filename, FileMode.Create))
			{
				BmpBitmapEncoder encoder = new BmpBitmapEncoder ();
				TextBlock myTextBlock = new TextBlock ();
				myTextBlock.Text = "Codec Author is: " + encoder.CodecInfo.Author.ToString ();
				encoder.Frames.Add (BitmapFrame.Create (bmp));
				encoder.Save (target);
			}
		}

		/// <summary>
		/// Sets the path constants, places the camera at the start of the path, and adds the
		/// textured models. The images are loaded from an Animations folder next to the executable.
		/// </summary>
		public void Init()
		{
			try 
			{
				this.Opacity = 1.0;
			
				this.freq1 = 2 * Math.PI / 30.0;
				this.freq2 = 2 * Math.PI / 120.0;
				
				this.zfreq1 = 2 * Math.PI / 40.0;
				this.zfreq2 = 2 * Math.PI / 60.0;
				this.zfreq3 = 2 * Math.PI / 150.0;
					
				diameter1 = 2.0;
				diameter2 = 3.0;
				distanceMultiplier = 1.0;
				speeder = 0.1;
				lastt = 0.0;
				
				// Phase is 0, so x = 0, y = 2 + 3 = 5 and z = max(0.4, 1.5) = 1.5. The camera
				// starts at (0, 5, 1.5).
				double phase = 2 * Math.PI * 0.0 / 60.0;
				double x = Math.Sin(phase) * diameter1 + Math.Sin(phase / 30 * 120) * diameter2;
				double y = Math.Cos(phase) * diameter1 + Math.Cos(phase / 30 * 120) * diameter2;
				
				x = x * distanceMultiplier;
				y = y * distanceMultiplier;
				
				double z = Math.Max(0.4, Math.Sin(phase / 40 * 30) * 0.5 + Math.Sin(phase / 50 * 60) * 0.7 + Math.Sin(phase / 55 * 150) + 1.5);

				this.View3D.Camera.Position = new System.Windows.Media.Media3D.Point3D(x, y, z);
				
				// Aims at the fixed point (0.4, 0.8, 0); from the start position, this is the
				// normalized form of (0.4, -4.2, -1.5).
				System.Windows.Media.Media3D.Vector3D nv = new System.Windows.Media.Media3D.Vector3D (0.4 - x, 0.8 - y, 0 - z);
				nv.Normalize ();
				this.View3D.Camera.LookDirection = nv;

				String imagePath = Path.Combine (AppDomain.CurrentDomain.BaseDirectory, "Animations");
								
				QuadVisual3D quad;
				
				SphereVisual3D sphere1 = new SphereVisual3D ();
				sphere1.Radius = 6.0;
				
				// The same material on both faces makes the sphere visible from inside as well as
				// outside.
				sphere1.BackMaterial = sphere1.Material = MaterialHelper.CreateImageMaterial (Path.Combine (imagePath, "texture-stemcell-01.png"), 1);
				View3D.Add (sphere1);

				quad = new QuadVisual3D ();
				quad.Point1 = new System.Windows.Media.Media3D.Point3D (0,0,0);
				quad.Point2 = new System.Windows.Media.Media3D.Point3D (6.0,0,0);
				quad.Point3 = new System.Windows.Media.Media3D.Point3D (6.0,7.6,0);
				quad.Point4 = new System.Windows.Media.Media3D.Point3D (0,7.6,0);
				// Moving the quad by half its size, 6 by 7.6, centres it on the origin at z = -1.
				quad.Transform = new TranslateTransform3D (-3.0, -3.8, -1);
				quad.BackMaterial = quad.Material = MaterialHelper.CreateImageMaterial (Path.Combine (imagePath, "texture-carrier-01-big.png"), 1);
				View3D.Add (quad);
				
				quad = new QuadVisual3D ();
				quad.Point1 = new System.Windows.Media.Media3D.Point3D (0,0,-0.5);
				quad.Point2 = new System.Windows.Media.Media3D.Point3D (3.0,0,-0.5);
				quad.Point3 = new System.Windows.Media.Media3D.Point3D (3.0,3.0,-0.5);
				quad.Point4 = new System.Windows.Media.Media3D.Point3D (0,3.0,-0.5);
				// Centres this 3-by-3 quad on the origin; the final depth is -0.5 - 0.1 = -0.6.
				quad.Transform = new TranslateTransform3D (-1.5, -1.5, -0.1);
				quad.BackMaterial = quad.Material = MaterialHelper.CreateImageMaterial (Path.Combine (imagePath, "texture-highlander-01.png"), 1);
				View3D.Add (quad);
				
				quad = new QuadVisual3D ();
				quad.Point1 = new System.Windows.Media.Media3D.Point3D (0,0,0.5);
				quad.Point2 = new System.Windows.Media.Media3D.Point3D (3.0,0,0.5);
				quad.Point3 = new System.Windows.Media.Media3D.Point3D (3.0,3.0,0.5);
				quad.Point4 = new System.Windows.Media.Media3D.Point3D (0,3.0,0.5);
				// The final depth is 0.5 - 0.4 = 0.1, which places this quad in front of the other
				// one.
				quad.Transform = new TranslateTransform3D (-1.5, -1.5, -0.4);
				quad.BackMaterial = quad.Material = MaterialHelper.CreateImageMaterial (Path.Combine (imagePath, "texture-highlander-02.png"), 1);
				View3D.Add (quad);
				
				
			} catch {
			}
			this.UpdateView(System.DateTime.Now);
		}

		private void C1AnimationDisplayControl_Loaded(object sender, RoutedEventArgs e)
		{
			bool inDesignMode = System.ComponentModel.DesignerProperties.GetIsInDesignMode(new DependencyObject());
		}

		void UpdateView(DateTime argT)
		{
			// When paused, moving startT so that argT minus startT equals lastt holds the camera
			// at its last pose.
			if (this.isBackgroundAnimationDisabled) { startT = argT.AddSeconds (-this.lastt); return; }
		
			// The timer thread cannot touch View3D, so the update runs on the control's
			// Dispatcher.
			this.Dispatcher.BeginInvoke(new Action (() =>
			{
				try 
				{
					double t = (argT - this.startT).TotalSeconds;
					// Storing lastt before the speeder scaling keeps it in real seconds, which is
					// the unit the resume logic uses.
					this.lastt = t;
					t = t * speeder;
					
						this.distanceMultiplier = 1.0;
						
						// A radius-2 circle every 30 units plus a radius-3 circle every 120 units.
						// The distance from the z axis varies between 1 and 5.
						double x = Math.Sin(t * freq1) * diameter1 + Math.Sin(t * freq2) * diameter2;
						double y = Math.Cos(t * freq1) * diameter1 + Math.Cos(t * freq2) * diameter2;
						
						x = x * distanceMultiplier;
						y = y * distanceMultiplier;
						
						// Three waves around 1.5 can reach 3.7; the lower limit stops the camera
						// going below 0.4.
						double z = Math.Max(0.4, Math.Sin(t * zfreq1) * 0.5 + Math.Sin(t * zfreq2) * 0.7 + Math.Sin(t * zfreq3) + 1.5);

						this.View3D.Camera.Position = new System.Windows.Media.Media3D.Point3D(x, y, z);
						
						System.Windows.Media.Media3D.Vector3D nv = new System.Windows.Media.Media3D.Vector3D (0.4 - x, 0.8 - y, 0 - z);
						nv.Normalize ();
						this.View3D.Camera.LookDirection = nv;
				} catch {
				};
			}), new object[] {});
		}

		private void OnTimer(Object obj, ElapsedEventArgs args)
		{
			// SignalTime is when the tick fired, so a delay in dispatching does not shift the
			// path.
			UpdateView(args.SignalTime);
		}
		
		public void ShowBlur (bool useTransition = true)
		{
			// Dims and blurs only the 3D view; HideBlur sets opacity back to 1 and removes the
			// effect.
			this.View3D.Opacity = 0.6;
			this.View3D.Effect = this.blurEffect3D;
		}
		
		public void HideBlur (bool useTransition = true)
		{
			this.View3D.Opacity = 1.0;
			this.View3D.Effect = null;
		}
		
		public void FadeIn()
		{
			// Starting from 0 makes the three-second fade run from fully transparent.
			this.Opacity = 0.0;
			this.VerticalAlignment = VerticalAlignment.Center;
			fadeIn.Begin(this);
		}
		
		public void FadeOut()
		{
			// Starting from 1 makes the one-second fade run from fully opaque.
			this.Opacity = 1.0;
			this.VerticalAlignment = VerticalAlignment.Center;
			fadeOut.Begin(this);
		}
	}
}
