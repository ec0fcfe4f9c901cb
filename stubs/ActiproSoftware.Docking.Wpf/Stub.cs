// Stand-in for the Actipro WPF docking assembly (ActiproSoftware.Docking.Wpf): compile-only, the
// members the Gen2 controller's IDE uses, written from its calls. Plain WPF underneath: the dock
// site is a panel whose document windows are tabs of its tabbed host.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/docking", "ActiproSoftware.Windows.Controls.Docking")]

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>Event data for a docking window that is activated or closing.</summary>
    public class DockingWindowEventArgs : EventArgs
    {
        public DockingWindowEventArgs(DockingWindow window) { Window = window; }
        public DockingWindow Window { get; private set; }
        public bool Cancel { get; set; }
        public bool Handled { get; set; }
    }

    /// <summary>Base of document and tool windows.</summary>
    public class DockingWindow : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(DockingWindow));
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        public DockSite DockSite { get; internal set; }
        public bool CanRaft { get; set; }
        public bool IsOpen { get; internal set; }

        public void Activate()
        {
            IsOpen = true;
            if (DockSite != null)
                DockSite.Activate(this);
        }

        public void Close()
        {
            if (DockSite != null)
                DockSite.Close(this);
        }
    }

    public class DocumentWindow : DockingWindow
    {
        public DocumentWindow() { }
        /// <summary>
        /// In this stub the constructor only records the dock site, and the window joins
        /// DocumentWindows and gets a tab only when Activate is called, whereas Actipro's
        /// constructor registers the window with the given dock site at once.
        /// </summary>
        public DocumentWindow(DockSite dockSite) { DockSite = dockSite; }
    }

    public class ToolWindow : DockingWindow
    {
    }

    /// <summary>Root of the docking layout. Keeps the document windows and the active one.</summary>
    [ContentProperty("Child")]
    public class DockSite : Decorator
    {
        private readonly ObservableCollection<DocumentWindow> documentWindows = new ObservableCollection<DocumentWindow>();
        public ObservableCollection<DocumentWindow> DocumentWindows { get { return documentWindows; } }
        public DockingWindow ActiveWindow { get; private set; }
        public event EventHandler<DockingWindowEventArgs> WindowActivated;
        public event EventHandler<DockingWindowEventArgs> WindowClosing;

        internal void Activate(DockingWindow window)
        {
            DocumentWindow doc = window as DocumentWindow;
            if (doc != null && !documentWindows.Contains(doc))
                documentWindows.Add(doc);
            TabbedMdiHost host = FindHost(this);
            if (doc != null && host != null)
                host.Show(doc);
            ActiveWindow = window;
            if (WindowActivated != null)
                WindowActivated(this, new DockingWindowEventArgs(window));
        }

        internal void Close(DockingWindow window)
        {
            DockingWindowEventArgs args = new DockingWindowEventArgs(window);
            if (WindowClosing != null)
                WindowClosing(this, args);
            if (args.Cancel)
                return;
            window.IsOpen = false;
            DocumentWindow doc = window as DocumentWindow;
            if (doc != null)
            {
                documentWindows.Remove(doc);
                TabbedMdiHost host = FindHost(this);
                if (host != null)
                    host.Remove(doc);
            }
            if (ActiveWindow == window)
                ActiveWindow = null;
        }

        /// <summary>The tabbed host inside this dock site, found through the logical tree.</summary>
        private static TabbedMdiHost FindHost(DependencyObject root)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(root))
            {
                TabbedMdiHost host = child as TabbedMdiHost;
                if (host == null && child is DependencyObject)
                    host = FindHost((DependencyObject)child);
                if (host != null)
                    return host;
            }
            return null;
        }

        public void ActivatePreviousDocument()
        {
            DocumentWindow last = documentWindows.LastOrDefault();
            if (last != null)
                last.Activate();
        }
    }

    [ContentProperty("Children")]
    public class SplitContainer : StackPanel
    {
    }

    [ContentProperty("Child")]
    public class Workspace : Decorator
    {
    }

    /// <summary>The area that shows the document windows as tabs (headed by their titles).</summary>
    public class TabbedMdiHost : TabControl
    {
        internal void Show(DocumentWindow doc)
        {
            TabItem tab = Find(doc);
            if (tab == null)
            {
                tab = new TabItem { Content = doc };
                tab.SetBinding(HeaderedContentControl.HeaderProperty, new System.Windows.Data.Binding("Title") { Source = doc });
                Items.Add(tab);
            }
            SelectedItem = tab;
        }

        internal void Remove(DocumentWindow doc)
        {
            TabItem tab = Find(doc);
            if (tab != null)
            {
                tab.Content = null;
                Items.Remove(tab);
            }
        }

        private TabItem Find(DocumentWindow doc)
        {
            return Items.OfType<TabItem>().FirstOrDefault(t => t.Content == doc);
        }
    }

    [ContentProperty("Children")]
    public class ToolWindowContainer : StackPanel
    {
    }
}
