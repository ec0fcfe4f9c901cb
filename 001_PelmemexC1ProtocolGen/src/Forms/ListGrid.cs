using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Pelmemex.C1.ProtocolGen.Forms
{
    /// <summary>
    /// Shows a list in a grid in virtual mode, one column a property of its items: cells are read
    /// from and written to the items, a row the user adds becomes a new item and a row the user
    /// deletes is removed. (Mono's grid bound to the list adds a typed new row's item twice and
    /// fails when the row is left.)
    /// </summary>
    internal static class ListGrid
    {
        public static void Show(DataGridView grid, IList list)
        {
            if (!grid.VirtualMode)
            {
                grid.VirtualMode = true;
                grid.CellValueNeeded += (s, e) =>
                {
                    IList items = (IList)grid.Tag;
                    if (e.RowIndex < items.Count) e.Value = Convert.ToString(Property(items, e.ColumnIndex).GetValue(items[e.RowIndex]));
                };
                grid.CellValuePushed += (s, e) =>
                {
                    IList items = (IList)grid.Tag;
                    if (e.RowIndex == items.Count) items.Add(Activator.CreateInstance(ListBindingHelper.GetListItemType(items)));
                    // Cells hold the properties' text: what is typed is converted to the property's
                    // type, and an emptied number that may be absent becomes null.
                    PropertyDescriptor property = Property(items, e.ColumnIndex);
                    object value = e.Value;
                    if (value is string text) value = text.Length == 0 && Nullable.GetUnderlyingType(property.PropertyType) != null ? null : property.Converter.ConvertFromString(text);
                    property.SetValue(items[e.RowIndex], value);
                };
                grid.UserDeletingRow += (s, e) => ((IList)grid.Tag).RemoveAt(e.Row.Index);
            }
            grid.Tag = list;
            grid.Rows.Clear();
            grid.Columns.Clear();
            if (list == null) return;
            foreach (PropertyDescriptor p in ListBindingHelper.GetListItemProperties(list))
            {
                grid.Columns.Add(new DataGridViewTextBoxColumn { Name = p.Name, HeaderText = p.DisplayName, ReadOnly = p.IsReadOnly });
            }
            grid.RowCount = list.Count + (grid.AllowUserToAddRows ? 1 : 0);
        }

        private static PropertyDescriptor Property(IList items, int column)
        {
            return ListBindingHelper.GetListItemProperties(items)[column];
        }
    }
}
