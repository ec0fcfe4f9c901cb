/*
 * A modal list picker built entirely in code, with three static helpers that fill it from the
 * RuntimeContext and cast the choice back. Each helper takes a snapshot of one manager collection
 * with ToList, shows it by "DisplayName" under its own title and calls Select. The helpers convert
 * the result with `as`, so a cancelled dialog, an empty choice or an item of another type all come
 * back as null.
 */
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Gen2Instrument;

namespace Gen2Controller
{
    /// <summary>
    /// A small modal window listing items by a display path, with OK and Cancel. Returns the chosen
    /// item, or null when cancelled or nothing is chosen.
    /// </summary>
    public class ItemSelectionWindow : Window
    {
        private readonly ListBox list = new ListBox { MinHeight = 200, Margin = new Thickness(4) };

        public ItemSelectionWindow(string title, IEnumerable items, string displayMemberPath)
        {
            Title = title;
            Width = 360;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ResizeMode = ResizeMode.NoResize;
            list.DisplayMemberPath = displayMemberPath;
            list.ItemsSource = items;
            // Double-clicking closes the window with true only when an item is selected. Setting
            // DialogResult is what closes a modal window.
            list.MouseDoubleClick += (s, e) => { if (list.SelectedItem != null) DialogResult = true; };

            Button ok = new Button { Content = "OK", IsDefault = true, MinWidth = 80, Margin = new Thickness(4) };
            // Pressing OK with nothing selected sets DialogResult to false. That closes the window
            // just as Cancel does, and Select then returns null.
            ok.Click += (s, e) => { DialogResult = list.SelectedItem != null; };
            Button cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 80, Margin = new Thickness(4) };

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            DockPanel root = new DockPanel();
            // The buttons are docked to the bottom and added before the list. The list is added
            // last, so it fills the remaining space.
            DockPanel.SetDock(buttons, Dock.Bottom);
            root.Children.Add(buttons);
            root.Children.Add(list);
            Content = root;
            // The main window becomes the Owner only when it is visible, so CenterOwner has a
            // window to center on. Otherwise no owner is set.
            if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
                Owner = Application.Current.MainWindow;
        }

        public object Select()
        {
            // ShowDialog returns a bool?. Only true gives the selected item, and every other
            // result gives null.
            return ShowDialog() == true ? list.SelectedItem : null;
        }
    }

    /// <summary>Choice of the interface plate to install by hand (IDE).</summary>
    public static class ManualInstallInterfacePlateWindow
    {
        public static InterfacePlate SelectItem(RuntimeContext context)
        {
            return new ItemSelectionWindow("Install Interface Plate", context.InterfacePlateManager.InterfacePlates.ToList(), "DisplayName").Select() as InterfacePlate;
        }
    }

    /// <summary>Choice of the chip carrier to install by hand (IDE).</summary>
    public static class ManualChipCarrierInstallWindow
    {
        public static ChipCarrier SelectItem(RuntimeContext context)
        {
            return new ItemSelectionWindow("Install Carrier Chip", context.ChipCarrierManager.ChipCarriers.ToList(), "DisplayName").Select() as ChipCarrier;
        }
    }

    /// <summary>Choice of a script (or, with libraries, a script library) to open (IDE).</summary>
    public static class OpenWindowScript
    {
        public static ScriptInformation OpenScript(RuntimeContext context, bool libraries)
        {
            // ToList copies the collection as it is when the window opens, so later changes to the
            // manager do not reach the open list.
            IEnumerable items = libraries ? context.ScriptManager.CommonScripts.ToList() : context.ScriptManager.Scripts.ToList();
            return new ItemSelectionWindow(libraries ? "Open Script Library" : "Open Script", items, "DisplayName").Select() as ScriptInformation;
        }
    }
}
