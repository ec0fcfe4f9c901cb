using System.Collections;
using System.Data;
using System.Drawing;
using DevExpress.XtraReports.UI;

namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// The protocol worksheet (preview and PDF) over a QRCReportDS. KitLookup maps KPN1..KPN5
	/// to the part numbers of the kits shown in the kit columns.
	/// </summary>
	public class QRCReport : XtraReport
	{
		public Hashtable KitLookup { get; set; }

		/// <summary>
		/// The kit columns InKit11..InKit15 are headed by the kits KitLookup holds under
		/// KPN1..KPN5.
		/// </summary>
		protected override string GetCaption(DataColumn column)
		{
			string key = column.ColumnName.StartsWith("InKit1") ? "KPN" + column.ColumnName.Substring(6) : null;
			return (key != null && KitLookup != null && KitLookup.ContainsKey(key)) ? (string)KitLookup[key] : base.GetCaption(column);
		}

		/// <summary>
		/// Display colours (ARGB values) are shown as colours (#RRGGBB).
		/// </summary>
		protected override string GetText(DataColumn column, object value)
		{
			return (column.ColumnName == "Color") ? ColorTranslator.ToHtml(Color.FromArgb((int)value)) : base.GetText(column, value);
		}
	}
}
