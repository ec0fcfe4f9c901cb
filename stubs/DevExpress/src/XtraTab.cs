// Stand-in for DevExpress.XtraTab: XtraTabControl and XtraTabPage on the plain TabControl/TabPage.
using System;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraTab
{
    public enum TabHeaderLocation { Top = 0, Bottom = 1, Left = 2, Right = 3 }

    public enum TabOrientation { Default = 0, Horizontal = 1, Vertical = 2 }

    public class TabPageChangedEventArgs : EventArgs
    {
        public TabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page) { PrevPage = prevPage; Page = page; }
        public XtraTabPage PrevPage { get; }
        public XtraTabPage Page { get; }
    }

    public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);

    /// <summary>Appearance of the page headers (kept; the plain tabs draw in the system font).</summary>
    public class PageAppearance
    {
        public AppearanceObject Header { get; } = new AppearanceObject();
        public AppearanceObject PageClient { get; } = new AppearanceObject();
    }

    public class XtraTabPage : TabPage
    {
        public XtraTabPage() { UseVisualStyleBackColor = true; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    /// <summary>
    /// Built on the WinForms TabControl, so the system draws the tabs, unlike DevExpress, whose
    /// XtraTabControl paints its own headers from the Appearance settings.
    /// </summary>
    public class XtraTabControl : TabControl, System.ComponentModel.ISupportInitialize
    {
        private XtraTabPage current;
        private TabHeaderLocation headerLocation;

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public PageAppearance AppearancePage { get; } = new PageAppearance();
        /// <summary>
        /// Only stored in this stub; unlike DevExpress, the header orientation is never applied to
        /// the tabs.
        /// </summary>
        public TabOrientation HeaderOrientation { get; set; }

        public DefaultBoolean MultiLine
        {
            get => base.Multiline ? DefaultBoolean.True : DefaultBoolean.False;
            set => base.Multiline = value == DefaultBoolean.True;
        }

        public TabHeaderLocation HeaderLocation
        {
            get => headerLocation;
            set
            {
                headerLocation = value;
                Alignment = value == TabHeaderLocation.Bottom ? TabAlignment.Bottom : value == TabHeaderLocation.Left ? TabAlignment.Left
                    : value == TabHeaderLocation.Right ? TabAlignment.Right : TabAlignment.Top;
            }
        }

        public XtraTabPage SelectedTabPage
        {
            get => SelectedTab as XtraTabPage;
            set { SelectedTab = value; RaiseIfChanged(); }
        }

        public event TabPageChangedEventHandler SelectedPageChanged;

        private void RaiseIfChanged()
        {
            XtraTabPage page = SelectedTab as XtraTabPage;
            if (page == current) return;
            XtraTabPage prev = current;
            current = page;
            SelectedPageChanged?.Invoke(this, new TabPageChangedEventArgs(prev, page));
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            RaiseIfChanged();
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            RaiseIfChanged();
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            // When the selected page was the last one, Mono's index still points past the end here;
            // it moves the index after this call and raises SelectedIndexChanged itself.
            if (e.Control == current && SelectedIndex < TabCount) RaiseIfChanged();
        }

        /// <summary>
        /// Empty in this stub; the DevExpress control defers its layout between BeginInit and
        /// EndInit.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }
    }
}
