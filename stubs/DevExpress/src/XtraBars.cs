// Stand-in for DevExpress.XtraBars as Script Builder uses it: bar items shown in right-click
// popup menus. A PopupMenu is shown as a plain ContextMenuStrip built from its links;
// BarManager and BarDockControl hold the designer's settings and draw nothing.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility { Always = 0, Never = 1, OnlyInCustomizing = 2, OnlyInRuntime = 3 }

    public class BarItemLink
    {
        internal BarItemLink(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        public BarItem Item { get; }
        public bool BeginGroup { get; set; }
    }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ListItemClickEventArgs : EventArgs
    {
        public ListItemClickEventArgs(int index) { Index = index; }
        public int Index { get; }
    }

    public delegate void ListItemClickEventHandler(object sender, ListItemClickEventArgs e);

    /// <summary>A menu entry.</summary>
    public abstract class BarItem : Component
    {
        public string Caption { get; set; } = string.Empty;
        public Image Glyph { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public bool Enabled { get; set; } = true;
        public BarItemVisibility Visibility { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();

        public event ItemClickEventHandler ItemClick;

        internal void OnClick(BarItemLink link) => ItemClick?.Invoke(this, new ItemClickEventArgs(this, link));

        internal bool Shown => Visibility == BarItemVisibility.Always || Visibility == BarItemVisibility.OnlyInRuntime;

        /// <summary>The plain menu entry standing for this item.</summary>
        internal virtual ToolStripItem CreateToolStripItem(BarItemLink link)
        {
            var mi = new ToolStripMenuItem(Caption, Glyph) { Enabled = Enabled, Tag = this };
            ApplyAppearance(mi);
            mi.Click += (s, e) => OnClick(link);
            return mi;
        }

        internal void ApplyAppearance(ToolStripItem ti)
        {
            if (Appearance.Options.UseBackColor && !Appearance.BackColor.IsEmpty) ti.BackColor = Appearance.BackColor;
            if (Appearance.Options.UseForeColor && !Appearance.ForeColor.IsEmpty) ti.ForeColor = Appearance.ForeColor;
        }
    }

    public class BarButtonItem : BarItem { }

    /// <summary>A line of text (not clickable).</summary>
    public class BarStaticItem : BarItem
    {
        public StringAlignment TextAlignment { get; set; }

        internal override ToolStripItem CreateToolStripItem(BarItemLink link)
        {
            var label = new ToolStripLabel(Caption, Glyph) { Tag = this, ImageAlign = ContentAlignment.MiddleLeft, TextAlign = ContentAlignment.MiddleLeft };
            label.TextImageRelation = TextImageRelation.ImageBeforeText;
            ApplyAppearance(label);
            return label;
        }
    }

    /// <summary>An entry opening a submenu of its links.</summary>
    public class BarSubItem : BarItem
    {
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();

        internal override ToolStripItem CreateToolStripItem(BarItemLink link)
        {
            var mi = new ToolStripMenuItem(Caption, Glyph) { Enabled = Enabled, Tag = this };
            ApplyAppearance(mi);
            PopupMenu.Fill(mi.DropDownItems, LinksPersistInfo);
            return mi;
        }
    }

    /// <summary>A link of an item into a menu, as the designer lists them.</summary>
    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) : this(item, false) { }
        public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        public BarItem Item { get; }
        public bool BeginGroup { get; }
    }

    public class LinksInfo : List<LinkPersistInfo> { }

    public class BarItems : List<BarItem> { }

    public class BarDockControls : List<BarDockControl> { }

    /// <summary>Zero-size docked strip where bars would dock.</summary>
    public class BarDockControl : Control
    {
        public BarDockControl() { TabStop = false; }
        public BarManager Manager { get; set; }
    }

    /// <summary>Holds the bar items of a form or control.</summary>
    public class BarManager : Component, ISupportInitialize
    {
        public BarManager() { }
        public BarManager(IContainer container) : this() { container?.Add(this); }

        public Control Form { get; set; }
        public BarItems Items { get; } = new BarItems();
        public BarDockControls DockControls { get; } = new BarDockControls();
        public int MaxItemId { get; set; }

        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>Right-click menu shown as a ContextMenuStrip.</summary>
    public class PopupMenu : Component, ISupportInitialize
    {
        private ContextMenuStrip strip;

        public PopupMenu() { }
        public PopupMenu(IContainer container) : this() { container?.Add(this); }
        public PopupMenu(BarManager manager) : this() { Manager = manager; }

        public BarManager Manager { get; set; }
        public string Name { get; set; }
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();

        internal static void Fill(ToolStripItemCollection target, LinksInfo links)
        {
            foreach (LinkPersistInfo info in links)
            {
                if (info.Item == null || !info.Item.Shown) continue;
                if (info.BeginGroup && target.Count > 0) target.Add(new ToolStripSeparator());
                target.Add(info.Item.CreateToolStripItem(new BarItemLink(info.Item, info.BeginGroup)));
            }
        }

        /// <summary>The menu as last built (null before the first ShowPopup).</summary>
        public ContextMenuStrip ContextMenuStrip => strip;

        /// <summary>Shows the menu at a screen point.</summary>
        public void ShowPopup(Point screenPoint)
        {
            strip?.Dispose();
            strip = new ContextMenuStrip();
            Fill(strip.Items, LinksPersistInfo);
            if (strip.Items.Count > 0) strip.Show(screenPoint);
        }

        public void ShowPopup(BarManager manager, Point screenPoint)
        {
            Manager = manager;
            ShowPopup(screenPoint);
        }

        public void BeginInit() { }
        public void EndInit() { }

        protected override void Dispose(bool disposing)
        {
            if (disposing) strip?.Dispose();
            base.Dispose(disposing);
        }
    }
}
