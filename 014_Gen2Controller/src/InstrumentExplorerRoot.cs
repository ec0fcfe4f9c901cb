using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace Gen2Controller
{
    /// <summary>
    /// Root of the IDE's instrument explorer tree: the instrument, with its interface plates, chip
    /// carriers, scripts and script libraries as child nodes.
    /// </summary>
    public class InstrumentExplorerRoot : TreeViewItem, IInstrumentExplorerParentItem
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string DisplayName { get { return "Instrument"; } }

        public InstrumentExplorerRoot()
        {
            Header = DisplayName;
            IsExpanded = true;
        }

        public void UpdateFromRuntimeContext(RuntimeContext context)
        {
            Items.Clear();
            Items.Add(Node("Interface Plates", context.InterfacePlateManager.InterfacePlates.Select(p => new TreeViewItem { Header = p.DisplayName })));
            Items.Add(Node("Chip Carriers", context.ChipCarrierManager.ChipCarriers.Select(c => new TreeViewItem { Header = c.DisplayName })));
            // A script's Tag is its ScriptInformation, which the ribbon's explorer Open and Delete
            // pass as the command parameter.
            Items.Add(Node("Scripts", context.ScriptManager.Scripts.Select(s => new TreeViewItem { Header = s.DisplayName, Tag = s })));
            Items.Add(Node("Script Libraries", context.ScriptManager.CommonScripts.Select(s => new TreeViewItem { Header = s.DisplayName, Tag = s })));
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(null));
        }

        private static TreeViewItem Node(string header, System.Collections.Generic.IEnumerable<TreeViewItem> children)
        {
            TreeViewItem node = new TreeViewItem { Header = header };
            foreach (TreeViewItem child in children)
                node.Items.Add(child);
            return node;
        }
    }
}
