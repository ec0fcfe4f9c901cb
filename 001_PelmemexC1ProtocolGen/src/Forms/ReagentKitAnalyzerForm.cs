/*
 * Runs ReagentKitAnalyzer once, at construction, over the active version. The kit grid shows the
 * analyzer's kit-usage table, and a label lists the kits. The shopping-list table is built here,
 * with one row per reagent the analyzer reports as outside the kits. Nothing updates after
 * construction. With no active version the constructor stops after layout, so both grids stay
 * empty and KitUsage and ShoppingList return null.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Pelmemex.C1.ProtocolGen.Forms
{
    /// <summary>
    /// The reagent list of the active version: which of the reagent kits hold the reagents it uses,
    /// and a shopping list of the reagents no kit holds.
    /// </summary>
    public class ReagentKitAnalyzerForm : XtraForm
    {
        private ControllerProject protocolControl;
        private DataGridView dataGridViewKits;
        private DataGridView dataGridViewShoppingList;
        private Label labelKits;
        private SimpleButton simpleButtonClose;

        public ReagentKitAnalyzerForm(ControllerProject ctrl)
        {
            this.protocolControl = ctrl;
            InitializeComponent();

            if (ctrl.ActiveVersion == null)
            {
                return;
            }

            ReagentKitAnalyzer analyzer = new ReagentKitAnalyzer(ctrl, ctrl.ActiveVersion);
            // Each kit tuple is shown as Item2 followed by Item1 in parentheses, e.g. ("K-100",
            // "Buffer Kit") becomes "Buffer Kit (K-100)".
            this.labelKits.Text = "Kits used: " + string.Join(", ", analyzer.FLDMKits.Select(x => string.Format("{0} ({1})", x.Item2, x.Item1)));
            this.dataGridViewKits.DataSource = analyzer.GetPelmemexKitUsageDataTable();

            // Row values are added by position, so the column order here must match the argument
            // order of Rows.Add below.
            DataTable shoppingList = new DataTable("ShoppingList");
            shoppingList.Columns.Add("Name", typeof(string));
            shoppingList.Columns.Add("PartNumber", typeof(string));
            shoppingList.Columns.Add("StockConcentration", typeof(string));
            shoppingList.Columns.Add("Vendor", typeof(string));
            shoppingList.Columns.Add("VendorKitNumber", typeof(string));
            shoppingList.Columns.Add("VendorKitName", typeof(string));
            foreach (var r in analyzer.GetNonPelmemexReagents())
            {
                shoppingList.Rows.Add(r.Name, r.PartNumber, r.StockConcentration, r.Vendor, r.VendorKitNumber, r.VendorKitName);
            }
            this.dataGridViewShoppingList.DataSource = shoppingList;
        }

        public DataTable KitUsage
        {
            // The as cast yields null when the constructor returned before binding a table.
            get { return this.dataGridViewKits.DataSource as DataTable; }
        }

        public DataTable ShoppingList
        {
            get { return this.dataGridViewShoppingList.DataSource as DataTable; }
        }

        /// <summary>
        /// Shared setup for both grids: docked to fill, read-only, with no row headers and no
        /// adding or deleting of rows.
        /// </summary>
        private static DataGridView CreateGrid()
        {
            DataGridView grid = new DataGridView();
            grid.Dock = DockStyle.Fill;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.RowHeadersVisible = false;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            return grid;
        }

        /// <summary>
        /// Docking follows the reverse of the add order: labelKits, added after its grid, takes the
        /// top strip before the grid fills the rest, and the bottom panel, added after the split
        /// container, is placed before the split fills the remainder.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridViewKits = CreateGrid();
            this.dataGridViewShoppingList = CreateGrid();
            this.labelKits = new Label();
            this.simpleButtonClose = new SimpleButton();
            GroupBox groupKits = new GroupBox();
            GroupBox groupShopping = new GroupBox();
            FlowLayoutPanel bottom = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft };
            SplitContainer split = new SplitContainer();

            this.labelKits.Dock = DockStyle.Top;
            this.labelKits.Height = 22;
            groupKits.Text = "Reagent Kits";
            groupKits.Dock = DockStyle.Fill;
            groupKits.Controls.Add(this.dataGridViewKits);
            groupKits.Controls.Add(this.labelKits);
            groupShopping.Text = "Shopping List (reagents not in a kit)";
            groupShopping.Dock = DockStyle.Fill;
            groupShopping.Controls.Add(this.dataGridViewShoppingList);

            split.Dock = DockStyle.Fill;
            split.Orientation = Orientation.Horizontal;
            split.Panel1.Controls.Add(groupKits);
            split.Panel2.Controls.Add(groupShopping);

            bottom.Dock = DockStyle.Bottom;
            bottom.Height = 40;
            this.simpleButtonClose.Text = "Close";
            this.simpleButtonClose.DialogResult = DialogResult.OK;
            bottom.Controls.Add(this.simpleButtonClose);

            this.Controls.Add(split);
            this.Controls.Add(bottom);
            this.CancelButton = this.simpleButtonClose;
            this.ClientSize = new Size(714, 520);
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Reagent List";
        }
    }
}
