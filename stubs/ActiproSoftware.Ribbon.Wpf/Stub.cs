// Stand-in for the Actipro WPF ribbon assembly (ActiproSoftware.Ribbon.Wpf): compile-only, the
// members the Gen2 controller's IDE uses, written from its calls. Plain WPF underneath: the window
// is a Window, the ribbon a tab strip, its buttons raise their command or their Click event.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using ActiproSoftware.Windows.DocumentManagement;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/ribbon", "ActiproSoftware.Windows.Controls.Ribbon")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/ribbon", "ActiproSoftware.Windows.Controls.Ribbon.Controls")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/ribbon", "ActiproSoftware.Windows.Controls.Ribbon.Input")]

namespace ActiproSoftware.Windows.Controls.Ribbon
{
    /// <summary>A window that hosts a ribbon; DocumentName is shown in its title.</summary>
    public class RibbonWindow : Window
    {
        private string documentName;
        public string DocumentName
        {
            get { return documentName; }
            set { documentName = value; Title = value; }
        }
    }

    /// <summary>The ribbon: an application menu and a set of tabs.</summary>
    [ContentProperty("Tabs")]
    public class Ribbon : TabControl
    {
        private ApplicationMenu applicationMenu;
        public ApplicationMenu ApplicationMenu
        {
            get { return applicationMenu; }
            // Shown as a plain first tab, so its items can be reached.
            set { applicationMenu = value; Items.Insert(0, new TabItem { Header = "File", Content = value }); }
        }
        public ItemCollection Tabs { get { return Items; } }
    }
}

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
    /// <summary>The application menu: its items and some additional content.</summary>
    [ContentProperty("Items")]
    public class ApplicationMenu : ItemsControl
    {
        public object AdditionalContent { get; set; }
    }

    /// <summary>A ribbon tab holding groups.</summary>
    [ContentProperty("Items")]
    public class Tab : TabItem
    {
        private readonly StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
        public Tab() { Content = panel; }
        public string Label { get { return Header as string; } set { Header = value; } }
        public UIElementCollection Items { get { return panel.Children; } }
    }

    /// <summary>A labelled group of ribbon items.</summary>
    [ContentProperty("Items")]
    public class Group : HeaderedItemsControl
    {
        public string Label { get { return Header as string; } set { Header = value; } }
    }

    /// <summary>A panel that lays out its children in a row.</summary>
    public class RowPanel : StackPanel
    {
        public RowPanel() { Orientation = Orientation.Horizontal; }
    }

    /// <summary>A ribbon button: executes its Command, or raises Click when it has none.</summary>
    public class Button : System.Windows.Controls.Button
    {
        public string Label { get { return Content as string; } set { Content = value; } }
        public new event EventHandler<Input.ExecuteRoutedEventArgs> Click;
        protected override void OnClick()
        {
            if (Click != null)
                Click(this, new Input.ExecuteRoutedEventArgs());
            base.OnClick();
        }
    }

    /// <summary>A ribbon radio button.</summary>
    public class RadioButton : System.Windows.Controls.RadioButton
    {
        public string Label { get { return Content as string; } set { Content = value; } }
    }

    /// <summary>The list of recent documents; choosing one executes Command.</summary>
    public class RecentDocumentControl : Control
    {
        public ICommand Command { get; set; }
        public RecentDocumentManager RecentDocumentManager { get; set; }
    }
}

namespace ActiproSoftware.Windows.Controls.Ribbon.Input
{
    /// <summary>A routed UI command with an optional label.</summary>
    public class RibbonCommand : RoutedUICommand
    {
        public RibbonCommand(string name, Type ownerType) : base(name, name, ownerType) { }
        public RibbonCommand(string name, Type ownerType, string label) : base(label, name, ownerType) { }
        public string Label { get { return Text; } }
    }

    /// <summary>Event data of a ribbon button click.</summary>
    public class ExecuteRoutedEventArgs : RoutedEventArgs
    {
    }

    /// <summary>A command parameter that carries a checked state.</summary>
    public interface ICheckableCommandParameter
    {
        bool Handled { get; set; }
        bool? IsChecked { get; set; }
    }

    public class CheckableCommandParameter : ICheckableCommandParameter
    {
        public bool Handled { get; set; }
        public bool? IsChecked { get; set; }
    }
}
