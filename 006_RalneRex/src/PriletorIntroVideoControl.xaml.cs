/*
 * Plays a video through a MediaPlayer painted onto the control's own Background, and fades the
 * control's opacity in or out with two storyboards. PlayVideo stores an absolute path and opens
 * it. When the media opens, a VideoDrawing wrapped in a DrawingBrush becomes the background and
 * playback starts. If opening fails, it retries a few times, then falls back to a dark solid
 * background.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows;
using System.Threading;

namespace RalneRex
{
    /// <summary>
    /// Interaction logic for PriletorIntroVideoControl.xaml
    /// </summary>
    public partial class PriletorIntroVideoControl : UserControl
    {
        private int attemptCount;
        private string mediaPath;
        private MediaPlayer player;
        private VideoDrawing drawing;
        private DrawingBrush brush;
        private Storyboard fadeIn, fadeOut;
        public PriletorIntroVideoControl()
        {
            InitializeComponent();

            player = new MediaPlayer();
            player.MediaFailed += new EventHandler<ExceptionEventArgs>(player_MediaFailed);
            player.MediaOpened += new EventHandler(player_MediaOpened);
            player.MediaEnded += new EventHandler(player_MediaEnded);

            try
            {
                fadeIn = new Storyboard();

                // Only a To value is set, so the fade starts from the current Opacity and holds at
                // 1.0 when it finishes.
                DoubleAnimation animation = new DoubleAnimation(1.0, new Duration(new TimeSpan(0, 0, 0, 3, 0)), FillBehavior.HoldEnd);
                Storyboard.SetTargetProperty(animation, new PropertyPath("Opacity"));
                this.fadeIn.Children.Add(animation);

                fadeOut = new Storyboard();
                // This runs from 1 to 0 over 20 seconds.
                DoubleAnimation available = new DoubleAnimation(1.0, 0.0, new Duration(new TimeSpan(0, 0, 0, 20, 0)), FillBehavior.HoldEnd);
                Storyboard.SetTargetProperty(available, new PropertyPath("Opacity"));
                this.fadeOut.Children.Add(available);
            }
            catch
            {
            }
        }

        public void PlayVideo(string path)
        {
            this.mediaPath = path;
            this.BeginPlayback();
        }

        public void FadeIn()
        {
            // Opacity is reset to 0 first because the fade-in animation has no From value and
            // would otherwise start at the current opacity.
            this.Opacity = 0;
            this.VerticalAlignment = VerticalAlignment.Center;
            // Neither storyboard names a target, so Begin(this) animates this control's Opacity.
            this.fadeIn.Begin(this);
        }

        public void FadeOut()
        {
            this.VerticalAlignment = VerticalAlignment.Center;
            // This animation has an explicit From of 1, so Opacity jumps to fully opaque before
            // fading out.
            this.fadeOut.Begin(this);
        }

        void player_MediaEnded(object sender, EventArgs e)
        {
        }

        private void BeginPlayback()
        {
            // Closing first releases any earlier media, so each retry reopens from scratch.
            this.player.Close();
            this.player.Open(new Uri(this.mediaPath, UriKind.Absolute));
        }

        void player_MediaOpened(object sender, EventArgs e)
        {
            this.drawing = new VideoDrawing();
            // The 300x200 rect only fixes the aspect ratio; the UniformToFill brush scales the
            // video to cover the control and crops the overflow.
            this.drawing.Rect = new Rect(0, 0, 300, 200);
            this.drawing.Player = this.player;
            this.player.Play();
            this.brush = new DrawingBrush(this.drawing);
            this.brush.Stretch = Stretch.UniformToFill;
            this.Background = this.brush;
        }

        void player_MediaFailed(object sender, ExceptionEventArgs e)
        {
            // Post-increment means counts 0 through 4 retry and the sixth failure shows the
            // fallback; the counter is shared across all PlayVideo calls.
            if (attemptCount++ < 5)
            {
                Thread.Sleep(100);
                this.BeginPlayback();
            }
            else
            {
                this.Background = new SolidColorBrush(Color.FromRgb(15, 15, 15));
            }
        }

        public bool IsBuffering()
        {
            return this.player.IsBuffering;
        }
    }
}
