// Stand-in for DevExpress.Utils (appearance objects, enums, ImageCollection, ToolTipController,
// hyperlink click event) on plain System.Windows.Forms. Only the members Script Builder uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True = 0, False = 1, Default = 2 }

    public enum HorzAlignment { Default = 0, Near = 1, Center = 2, Far = 3 }

    public enum VertAlignment { Default = 0, Top = 1, Center = 2, Bottom = 3 }

    /// <summary>Which appearance values are in force.</summary>
    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseFont { get; set; }
        public bool UseTextOptions { get; set; }
    }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }
    }

    /// <summary>
    /// Appearance of a control or of a part of it. The owner (if any) is told of changes so
    /// it can copy the colours and font onto the plain WinForms control.
    /// </summary>
    public class AppearanceObject
    {
        private Color backColor = Color.Empty, backColor2 = Color.Empty, foreColor = Color.Empty;
        private Font font;
        private int fontSizeDelta;
        private FontStyle fontStyleDelta;

        public AppearanceObject() { }
        public AppearanceObject(Action changed) { Changed = changed; }

        internal Action Changed;
        private void OnChanged() { Changed?.Invoke(); }

        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();

        public Color BackColor { get => backColor; set { backColor = value; Options.UseBackColor = true; OnChanged(); } }
        public Color BackColor2 { get => backColor2; set { backColor2 = value; OnChanged(); } }
        public Color ForeColor { get => foreColor; set { foreColor = value; Options.UseForeColor = true; OnChanged(); } }
        public Font Font { get => font; set { font = value; Options.UseFont = true; OnChanged(); } }
        public LinearGradientMode GradientMode { get; set; }
        public int FontSizeDelta { get => fontSizeDelta; set { fontSizeDelta = value; OnChanged(); } }
        public FontStyle FontStyleDelta { get => fontStyleDelta; set { fontStyleDelta = value; OnChanged(); } }

        /// <summary>Font derived from <paramref name="baseFont"/> with this appearance's font, size and style deltas.</summary>
        internal Font GetFont(Font baseFont)
        {
            Font f = font ?? baseFont;
            if (f == null) return null;
            if (fontSizeDelta == 0 && fontStyleDelta == FontStyle.Regular) return f;
            return new Font(f.FontFamily, Math.Max(1f, f.Size + fontSizeDelta), f.Style | fontStyleDelta, f.Unit);
        }

        /// <summary>Copies the appearance onto a plain control.</summary>
        internal void ApplyTo(Control c)
        {
            if (!backColor.IsEmpty) c.BackColor = backColor;
            if (!foreColor.IsEmpty) c.ForeColor = foreColor;
            if (font != null || fontSizeDelta != 0 || fontStyleDelta != FontStyle.Regular)
            {
                Font parentFont = c.Parent != null ? c.Parent.Font : Control.DefaultFont;
                c.Font = GetFont(font ?? parentFont);
            }
        }

        internal ContentAlignment GetContentAlignment()
        {
            int h = TextOptions.HAlignment == HorzAlignment.Center ? 1 : TextOptions.HAlignment == HorzAlignment.Far ? 2 : 0;
            int v = TextOptions.VAlignment == VertAlignment.Center ? 1 : TextOptions.VAlignment == VertAlignment.Bottom ? 2 : 0;
            return (ContentAlignment)(1 << (h + 4 * v));
        }
    }

    /// <summary>Serialized images of an ImageCollection as the designer's resources hold them.</summary>
    [Serializable]
    public class ImageCollectionStreamer
    {
        public List<Image> Images { get; } = new List<Image>();
    }

    /// <summary>The images of an ImageCollection with their key names.</summary>
    public class ImageCollectionImages
    {
        private readonly List<Image> images = new List<Image>();
        private readonly List<string> keys = new List<string>();
        private readonly ImageCollection owner;

        internal ImageCollectionImages(ImageCollection owner) { this.owner = owner; }

        public int Count => images.Count;
        public List<string> Keys => keys;

        public Image this[int index] => index >= 0 && index < images.Count ? images[index] : null;

        public Image this[string key]
        {
            get
            {
                int i = keys.IndexOf(key);
                return i >= 0 ? images[i] : null;
            }
        }

        public int IndexOf(Image image) => image == null ? -1 : images.IndexOf(image);

        public void SetKeyName(int index, string name)
        {
            // The designer names the images of its resource stream; with no stream, a blank
            // placeholder of the collection's size stands for each named image.
            while (images.Count <= index) Add(null);
            keys[index] = name;
        }

        public void Add(Image image)
        {
            images.Add(image ?? new Bitmap(Math.Max(1, owner.ImageSize.Width), Math.Max(1, owner.ImageSize.Height)));
            keys.Add(string.Empty);
        }

        public void Clear() { images.Clear(); keys.Clear(); }
    }

    /// <summary>An image list filled from the designer's resources.</summary>
    public class ImageCollection : Component, ISupportInitialize
    {
        public ImageCollection() { Images = new ImageCollectionImages(this); }
        public ImageCollection(IContainer container) : this() { container?.Add(this); }

        public ImageCollectionImages Images { get; }
        public Size ImageSize { get; set; } = new Size(16, 16);

        public ImageCollectionStreamer ImageStream
        {
            get
            {
                var s = new ImageCollectionStreamer();
                for (int i = 0; i < Images.Count; i++) s.Images.Add(Images[i]);
                return s;
            }
            set
            {
                Images.Clear();
                if (value != null) foreach (Image i in value.Images) Images.Add(i);
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>Tool tips; shown through a plain ToolTip.</summary>
    public class ToolTipController : Component
    {
        private readonly ToolTip toolTip = new ToolTip();
        public ToolTipController() { }
        public ToolTipController(IContainer container) : this() { container?.Add(this); }

        public void SetToolTip(Control control, string text) => toolTip.SetToolTip(control, text);

        protected override void Dispose(bool disposing)
        {
            if (disposing) toolTip.Dispose();
            base.Dispose(disposing);
        }
    }

    public class HyperlinkClickEventArgs : EventArgs
    {
        public HyperlinkClickEventArgs(string link, string text) { Link = link; Text = text; }
        public string Link { get; set; }
        public string Text { get; set; }
    }

    public delegate void HyperlinkClickEventHandler(object sender, HyperlinkClickEventArgs e);
}
