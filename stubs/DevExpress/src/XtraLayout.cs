// Stand-in for DevExpress.XtraLayout: a LayoutControl that places its items as a simple table.
// Items of a group are taken in rows by their (designer) Location.Y and side by side by
// Location.X; a group in Table mode uses its column and row definitions. Item captions and
// group captions are painted by the LayoutControl; each item's control is placed beside its caption.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout.Utils;

namespace DevExpress.XtraLayout.Utils
{
    public enum LayoutMode { Regular = 0, Flow = 1, Table = 2 }

    public enum LayoutVisibility { Always = 0, Never = 1, OnlyInCustomization = 2, OnlyInRuntime = 3 }

    /// <summary>Padding of a layout item (left, right, top, bottom).</summary>
    public struct Padding
    {
        public Padding(int left, int right, int top, int bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
        public Padding(int all) : this(all, all, all, all) { }
        public int Left { get; set; }
        public int Right { get; set; }
        public int Top { get; set; }
        public int Bottom { get; set; }
    }
}

namespace DevExpress.XtraLayout
{
    public enum SizeConstraintsType { Default = 0, SupportHorzAlignment = 1, Custom = 2 }

    public class OptionsCustomizationForm
    {
        public Rectangle DesignTimeCustomizationFormPositionAndSize { get; set; }
    }

    public class ColumnDefinition
    {
        public ColumnDefinition() { }
        public ColumnDefinition(double width, SizeType sizeType) { Width = width; SizeType = sizeType; }
        public SizeType SizeType { get; set; } = SizeType.Percent;
        public double Width { get; set; } = 100;
    }

    public class RowDefinition
    {
        public RowDefinition() { }
        public RowDefinition(double height, SizeType sizeType) { Height = height; SizeType = sizeType; }
        public SizeType SizeType { get; set; } = SizeType.Percent;
        public double Height { get; set; } = 100;
    }

    public class OptionsTableLayoutGroup
    {
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
    }

    public class OptionsTableLayoutItem
    {
        public int ColumnIndex { get; set; }
        public int RowIndex { get; set; }
        public int ColumnSpan { get; set; } = 1;
        public int RowSpan { get; set; } = 1;
    }

    /// <summary>The items of a group.</summary>
    public class LayoutGroupItemCollection : List<BaseLayoutItem>
    {
        private readonly LayoutControlGroup group;
        internal LayoutGroupItemCollection(LayoutControlGroup group) { this.group = group; }

        public new void Add(BaseLayoutItem item) { base.Add(item); item.Parent = group; group.Changed(); }

        public new void AddRange(IEnumerable<BaseLayoutItem> items)
        {
            foreach (BaseLayoutItem i in items) { base.Add(i); i.Parent = group; }
            group.Changed();
        }
    }

    /// <summary>Base of layout items and groups.</summary>
    public abstract class BaseLayoutItem : Component, ISupportInitialize
    {
        private string text = string.Empty;
        private bool textVisible = true, enabled = true;
        private LayoutVisibility visibility;
        internal bool HasLocation;
        private Point location;
        private Size size;

        public LayoutControlGroup Parent { get; internal set; }
        internal virtual LayoutControl Owner => Parent?.Owner;

        internal void Changed()
        {
            LayoutControl owner = Owner;
            if (owner != null) { owner.PerformLayout(); owner.Invalidate(); }
        }

        public string Name { get; set; }
        public string CustomizationFormText { get; set; }
        /// <summary>
        /// This setting is stored but never read: nothing in this stub reacts to the pointer. In
        /// DevExpress it makes the item highlight while the mouse hovers over it.
        /// </summary>
        public bool AllowHotTrack { get; set; } = true;
        public OptionsTableLayoutItem OptionsTableLayoutItem { get; } = new OptionsTableLayoutItem();

        public string Text { get => text; set { text = value ?? string.Empty; Changed(); } }
        public bool TextVisible { get => textVisible; set { textVisible = value; Changed(); } }
        public Size TextSize { get; set; }
        public bool Enabled { get => enabled; set { enabled = value; Changed(); } }
        public LayoutVisibility Visibility { get => visibility; set { visibility = value; Changed(); } }

        public Point Location { get => location; set { location = value; HasLocation = true; } }
        public Size Size { get => size; set { size = value; } }
        public Size MinSize { get; set; }
        public Size MaxSize { get; set; }
        public SizeConstraintsType SizeConstraintsType { get; set; }
        public Utils.Padding Padding { get; set; } = new Utils.Padding(2);

        internal bool IsVisible => visibility == LayoutVisibility.Always || visibility == LayoutVisibility.OnlyInRuntime;
        internal bool EffectiveEnabled => enabled && (Parent == null || Parent.EffectiveEnabled);

        /// <summary>Height the item wants (from the designer's size, else from its content).</summary>
        internal abstract int DesiredHeight(Graphics g);

        /// <summary>Whether the item takes a share of spare height.</summary>
        internal abstract bool Stretches { get; }

        /// <summary>
        /// Only the Custom setting is applied here, and only to heights, so MinSize and MaxSize
        /// widths are never enforced and SupportHorzAlignment behaves like Default. In DevExpress,
        /// Custom limits both width and height, and SupportHorzAlignment lets the control keep its
        /// own width and be aligned inside the item.
        /// </summary>
        internal int ClampHeight(int h)
        {
            if (SizeConstraintsType == SizeConstraintsType.Custom)
            {
                if (MinSize.Height > 0) h = Math.Max(h, MinSize.Height);
                if (MaxSize.Height > 0) h = Math.Min(h, MaxSize.Height);
            }
            return h;
        }

        internal abstract void Arrange(Rectangle bounds, Graphics g);
        internal abstract void Hide();

        public void BeginInit() { }
        public void EndInit() { Changed(); }
    }

    /// <summary>A caption and one control.</summary>
    public class LayoutControlItem : BaseLayoutItem
    {
        private Control control;
        private bool controlEnabled = true;

        public LayoutControlItem() { }
        public LayoutControlItem(LayoutControl layoutControl, Control control) { Control = control; }

        public Control Control { get => control; set { control = value; Changed(); } }
        public int TextToControlDistance { get; set; } = 5;
        public bool FillControlToClientArea { get; set; } = true;

        internal Rectangle CaptionBounds { get; set; }

        private bool HasCaption => TextVisible && !string.IsNullOrEmpty(Text);

        private int OwnCaptionWidth(Graphics g) =>
            TextSize.Width > 0 ? TextSize.Width : (int)Math.Ceiling(g.MeasureString(Text, Owner?.Font ?? Control.DefaultFont).Width);

        /// <summary>Caption width plus gap; captions of a group line up at the widest one.</summary>
        internal int CaptionWidth(Graphics g)
        {
            if (!HasCaption) return 0;
            int w = OwnCaptionWidth(g);
            if (Parent != null && Parent.LayoutMode != LayoutMode.Table)
                foreach (BaseLayoutItem i in Parent.Items)
                    if (i is LayoutControlItem other && other.IsVisible && other.HasCaption) w = Math.Max(w, other.OwnCaptionWidth(g));
            return w + TextToControlDistance;
        }

        internal override int DesiredHeight(Graphics g)
        {
            int h = Size.Height > 0 ? Size.Height : (control != null ? control.Height : 20) + Padding.Top + Padding.Bottom;
            return ClampHeight(h);
        }

        internal override bool Stretches =>
            !(SizeConstraintsType == SizeConstraintsType.Custom && MaxSize.Height > 0) && Size.Height > 40;

        /// <summary>
        /// The caption always goes to the left of the control in this stub. DevExpress can also
        /// place an item's caption above, below or to the right of its control.
        /// </summary>
        internal override void Arrange(Rectangle r, Graphics g)
        {
            var inner = new Rectangle(r.X + Padding.Left, r.Y + Padding.Top,
                Math.Max(0, r.Width - Padding.Left - Padding.Right), Math.Max(0, r.Height - Padding.Top - Padding.Bottom));
            int cw = CaptionWidth(g);
            CaptionBounds = cw > 0 ? new Rectangle(inner.X, inner.Y, cw - TextToControlDistance, Math.Min(inner.Height, 20)) : Rectangle.Empty;
            if (control == null) return;
            var cb = new Rectangle(inner.X + cw, inner.Y, Math.Max(0, inner.Width - cw), inner.Height);
            if (!FillControlToClientArea) cb.Height = Math.Min(cb.Height, control.Height);
            control.Bounds = cb;
            control.Visible = true;
            // The item's state reaches the control when it changes: a control the program
            // disabled (a read-only parameter) stays disabled in an enabled group.
            if (EffectiveEnabled != controlEnabled) control.Enabled = controlEnabled = EffectiveEnabled;
        }

        internal override void Hide()
        {
            CaptionBounds = Rectangle.Empty;
            if (control != null) control.Visible = false;
        }
    }

    /// <summary>Blank space.</summary>
    public class EmptySpaceItem : BaseLayoutItem
    {
        public EmptySpaceItem() { TextVisible = false; }
        internal override int DesiredHeight(Graphics g) => ClampHeight(Size.Height);
        internal override bool Stretches => Size.Height > 40;
        internal override void Arrange(Rectangle bounds, Graphics g) { }
        internal override void Hide() { }
    }

    /// <summary>A group of items, with an optional caption and border.</summary>
    public class LayoutControlGroup : BaseLayoutItem
    {
        private Image captionImage;
        private const int CaptionHeight = 20, Border = 4;
        internal LayoutControl RootOf;

        public LayoutControlGroup()
        {
            Items = new LayoutGroupItemCollection(this);
            AppearanceItemCaption = new AppearanceObject(Changed);
            AppearanceGroup = new AppearanceObject(Changed);
        }

        internal override LayoutControl Owner => RootOf ?? base.Owner;

        public LayoutGroupItemCollection Items { get; }
        public AppearanceObject AppearanceItemCaption { get; }
        public AppearanceObject AppearanceGroup { get; }
        public bool GroupBordersVisible { get; set; } = true;
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; } = DefaultBoolean.Default;
        /// <summary>
        /// Flow is arranged here exactly like Regular, in rows by Location. In DevExpress a Flow
        /// group places its items one after another and wraps them onto new lines when the width
        /// runs out.
        /// </summary>
        public LayoutMode LayoutMode { get; set; }
        public OptionsTableLayoutGroup OptionsTableLayoutGroup { get; } = new OptionsTableLayoutGroup();
        public Image CaptionImage { get => captionImage; set { captionImage = value; Changed(); } }

        internal Rectangle CaptionBounds { get; set; }
        internal Rectangle BorderBounds { get; set; }

        /// <summary>Adds an item for <paramref name="control"/> with the caption <paramref name="text"/> below the others.</summary>
        public LayoutControlItem AddItem(string text, Control control)
        {
            var item = new LayoutControlItem { Text = text, Control = control, Name = text };
            int bottom = 0;
            foreach (BaseLayoutItem i in Items) bottom = Math.Max(bottom, i.Location.Y + i.Size.Height);
            item.Location = new Point(0, bottom);
            Items.Add(item);
            Owner?.AttachControl(control);
            Changed();
            return item;
        }

        public void RemoveAt(int index)
        {
            BaseLayoutItem item = Items[index];
            Items.RemoveAt(index);
            item.Hide();
            item.Parent = null;
            Changed();
        }

        private bool ShowsCaption => GroupBordersVisible && TextVisible;

        private System.Windows.Forms.Padding Insets
        {
            get
            {
                if (GroupBordersVisible) return new System.Windows.Forms.Padding(Border, (TextVisible ? CaptionHeight : 0) + Border, Border, Border);
                if (EnableIndentsWithoutBorders == DefaultBoolean.True) return new System.Windows.Forms.Padding(6);
                return System.Windows.Forms.Padding.Empty;
            }
        }

        private List<List<BaseLayoutItem>> Rows()
        {
            // Items are ordered by their position; those at the same Y make one row.
            var visible = Items.Where(i => i.IsVisible).ToList();
            var ordered = visible.Select((item, n) => new { item, n })
                .OrderBy(x => x.item.Location.Y).ThenBy(x => x.item.Location.X).ThenBy(x => x.n).Select(x => x.item);
            var rows = new List<List<BaseLayoutItem>>();
            foreach (BaseLayoutItem i in ordered)
            {
                if (rows.Count > 0 && rows[rows.Count - 1][0].Location.Y == i.Location.Y && i.HasLocation && i.Location.X > rows[rows.Count - 1].Last().Location.X)
                    rows[rows.Count - 1].Add(i);
                else
                    rows.Add(new List<BaseLayoutItem> { i });
            }
            return rows;
        }

        internal override int DesiredHeight(Graphics g)
        {
            System.Windows.Forms.Padding ins = Insets;
            int h;
            if (LayoutMode == LayoutMode.Table)
                h = TableRowHeights(g, int.MaxValue / 4, true).Sum();
            else
                h = Rows().Sum(row => row.Max(i => i.DesiredHeight(g)));
            return ClampHeight(h + ins.Vertical);
        }

        internal override bool Stretches => Items.Any(i => i.IsVisible && i.Stretches) || (LayoutMode == LayoutMode.Table &&
            OptionsTableLayoutGroup.RowDefinitions.Any(r => r.SizeType == SizeType.Percent));

        internal override void Hide()
        {
            CaptionBounds = BorderBounds = Rectangle.Empty;
            foreach (BaseLayoutItem i in Items) i.Hide();
        }

        internal override void Arrange(Rectangle r, Graphics g)
        {
            BorderBounds = GroupBordersVisible ? r : Rectangle.Empty;
            CaptionBounds = ShowsCaption ? new Rectangle(r.X, r.Y, r.Width, CaptionHeight) : Rectangle.Empty;
            System.Windows.Forms.Padding ins = Insets;
            var inner = new Rectangle(r.X + ins.Left, r.Y + ins.Top, Math.Max(0, r.Width - ins.Horizontal), Math.Max(0, r.Height - ins.Vertical));
            foreach (BaseLayoutItem i in Items) if (!i.IsVisible) i.Hide();
            if (LayoutMode == LayoutMode.Table) ArrangeTable(inner, g);
            else ArrangeRows(inner, g);
        }

        private void ArrangeRows(Rectangle inner, Graphics g)
        {
            List<List<BaseLayoutItem>> rows = Rows();
            int[] heights = rows.Select(row => row.Max(i => i.DesiredHeight(g))).ToArray();
            bool[] stretch = rows.Select(row => row.Any(i => i.Stretches)).ToArray();
            int spare = inner.Height - heights.Sum();
            int stretchers = stretch.Count(s => s);
            if (spare > 0 && stretchers > 0)
            {
                int each = spare / stretchers, rest = spare - each * stretchers;
                for (int n = 0; n < rows.Count; n++)
                    if (stretch[n]) { heights[n] += each + rest; rest = 0; }
            }
            int y = inner.Y;
            for (int n = 0; n < rows.Count; n++)
            {
                List<BaseLayoutItem> row = rows[n];
                int totalWidth = row.Sum(i => Math.Max(1, i.Size.Width));
                int x = inner.X;
                for (int k = 0; k < row.Count; k++)
                {
                    int w = k == row.Count - 1 ? inner.Right - x : (int)((long)inner.Width * Math.Max(1, row[k].Size.Width) / totalWidth);
                    row[k].Arrange(new Rectangle(x, y, Math.Max(0, w), heights[n]), g);
                    x += w;
                }
                y += heights[n];
            }
        }

        private static int[] Distribute(IList<SizeType> types, IList<double> values, int[] natural, int total)
        {
            int[] result = new int[types.Count];
            int used = 0;
            double percent = 0;
            for (int n = 0; n < types.Count; n++)
            {
                if (types[n] == SizeType.Absolute) result[n] = (int)values[n];
                else if (types[n] == SizeType.AutoSize) result[n] = Math.Max(natural[n], 0);
                else percent += values[n];
                if (types[n] != SizeType.Percent) used += result[n];
            }
            int spare = Math.Max(0, total - used);
            for (int n = 0; n < types.Count; n++)
                if (types[n] == SizeType.Percent)
                    result[n] = percent > 0 ? (int)(spare * values[n] / percent) : 0;
            return result;
        }

        private int[] TableRowHeights(Graphics g, int total, bool natural)
        {
            List<RowDefinition> defs = OptionsTableLayoutGroup.RowDefinitions;
            int count = Math.Max(defs.Count, Items.Where(i => i.IsVisible).Select(i => i.OptionsTableLayoutItem.RowIndex + 1).DefaultIfEmpty(0).Max());
            var types = new SizeType[count];
            var values = new double[count];
            var nat = new int[count];
            for (int n = 0; n < count; n++)
            {
                types[n] = n < defs.Count ? defs[n].SizeType : SizeType.AutoSize;
                values[n] = n < defs.Count ? defs[n].Height : 0;
            }
            foreach (BaseLayoutItem i in Items.Where(i => i.IsVisible && i.OptionsTableLayoutItem.RowSpan <= 1))
            {
                int row = i.OptionsTableLayoutItem.RowIndex;
                if (row < count) nat[row] = Math.Max(nat[row], i.DesiredHeight(g));
            }
            if (natural)
            {
                // Without a height to share, percent rows take what their items want.
                for (int n = 0; n < count; n++)
                    if (types[n] == SizeType.Percent) { types[n] = SizeType.AutoSize; }
            }
            return Distribute(types, values, nat, total);
        }

        private void ArrangeTable(Rectangle inner, Graphics g)
        {
            List<ColumnDefinition> cols = OptionsTableLayoutGroup.ColumnDefinitions;
            int colCount = Math.Max(cols.Count, Items.Where(i => i.IsVisible).Select(i => i.OptionsTableLayoutItem.ColumnIndex + 1).DefaultIfEmpty(0).Max());
            var ctypes = new SizeType[colCount];
            var cvalues = new double[colCount];
            var cnat = new int[colCount];
            for (int n = 0; n < colCount; n++)
            {
                ctypes[n] = n < cols.Count ? cols[n].SizeType : SizeType.Percent;
                cvalues[n] = n < cols.Count ? cols[n].Width : 100;
            }
            foreach (BaseLayoutItem i in Items.Where(i => i.IsVisible && i.OptionsTableLayoutItem.ColumnSpan <= 1))
            {
                int c = i.OptionsTableLayoutItem.ColumnIndex;
                if (c < colCount) cnat[c] = Math.Max(cnat[c], i.Size.Width);
            }
            int[] widths = Distribute(ctypes, cvalues, cnat, inner.Width);
            int[] heights = TableRowHeights(g, inner.Height, false);
            int[] xs = new int[colCount + 1], ys = new int[heights.Length + 1];
            xs[0] = inner.X; ys[0] = inner.Y;
            for (int n = 0; n < colCount; n++) xs[n + 1] = xs[n] + widths[n];
            for (int n = 0; n < heights.Length; n++) ys[n + 1] = ys[n] + heights[n];
            foreach (BaseLayoutItem i in Items.Where(i => i.IsVisible))
            {
                OptionsTableLayoutItem o = i.OptionsTableLayoutItem;
                int c0 = Math.Min(o.ColumnIndex, colCount), c1 = Math.Min(o.ColumnIndex + Math.Max(1, o.ColumnSpan), colCount);
                int r0 = Math.Min(o.RowIndex, heights.Length), r1 = Math.Min(o.RowIndex + Math.Max(1, o.RowSpan), heights.Length);
                i.Arrange(new Rectangle(xs[c0], ys[r0], xs[c1] - xs[c0], ys[r1] - ys[r0]), g);
            }
        }

        internal void Paint(Graphics g, Font font, Color fore)
        {
            if (!IsVisible) return;
            if (!BorderBounds.IsEmpty)
                using (var p = new Pen(SystemColors.ControlDark))
                    g.DrawRectangle(p, BorderBounds.X, BorderBounds.Y, BorderBounds.Width - 1, BorderBounds.Height - 1);
            if (!CaptionBounds.IsEmpty)
            {
                Color back = AppearanceGroup.BackColor.IsEmpty ? SystemColors.ControlLight : AppearanceGroup.BackColor;
                using (var b = new SolidBrush(back)) g.FillRectangle(b, CaptionBounds);
                int x = CaptionBounds.X + 4;
                if (captionImage != null)
                {
                    g.DrawImage(captionImage, new Rectangle(x, CaptionBounds.Y + (CaptionBounds.Height - 16) / 2, 16, 16));
                    x += 20;
                }
                TextRenderer.DrawText(g, Text, font, new Rectangle(x, CaptionBounds.Y, CaptionBounds.Right - x, CaptionBounds.Height),
                    EffectiveEnabled ? fore : SystemColors.GrayText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            }
            foreach (BaseLayoutItem i in Items)
            {
                if (!i.IsVisible) continue;
                if (i is LayoutControlGroup sub) sub.Paint(g, font, fore);
                else if (i is LayoutControlItem item && !item.CaptionBounds.IsEmpty)
                {
                    if (!AppearanceItemCaption.BackColor.IsEmpty)
                        using (var b = new SolidBrush(AppearanceItemCaption.BackColor)) g.FillRectangle(b, item.CaptionBounds);
                    TextRenderer.DrawText(g, item.Text, font, item.CaptionBounds, item.EffectiveEnabled ? fore : SystemColors.GrayText,
                        TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
                }
            }
        }
    }

    /// <summary>Container that places the items of its Root group (see the file header).</summary>
    public class LayoutControl : Panel, IStyleController, ISupportInitialize
    {
        private LayoutControlGroup root;

        public LayoutControl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            AutoScroll = true;
            Root = new LayoutControlGroup { Name = "Root", GroupBordersVisible = false, TextVisible = false };
        }

        /// <summary>
        /// This look-and-feel object is held but never read: this stub paints borders and captions
        /// with system colors. DevExpress draws the layout with the skin or style chosen through
        /// LookAndFeel.
        /// </summary>
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        /// <summary>
        /// These options are only stored, because this stub has no customization form. In
        /// DevExpress that form lets the user rearrange the layout at runtime.
        /// </summary>
        public OptionsCustomizationForm OptionsCustomizationForm { get; } = new OptionsCustomizationForm();

        public LayoutControlGroup Root
        {
            get => root;
            set
            {
                if (root != null) root.RootOf = null;
                root = value;
                if (root != null) root.RootOf = this;
                PerformLayout();
                Invalidate();
            }
        }

        internal void AttachControl(Control c)
        {
            if (c != null && c.Parent != this) Controls.Add(c);
        }

        public void BeginInit() { }
        public void EndInit() { PerformLayout(); }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (root == null) return;
            using (var bmp = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                int want = root.DesiredHeight(g);
                Size client = ClientSize;
                AutoScrollMinSize = want > client.Height ? new Size(0, want) : Size.Empty;
                Point o = AutoScrollPosition;
                root.Arrange(new Rectangle(o.X, o.Y, ClientSize.Width, Math.Max(client.Height, want)), g);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            root?.Paint(e.Graphics, Font, ForeColor);
        }
    }
}
