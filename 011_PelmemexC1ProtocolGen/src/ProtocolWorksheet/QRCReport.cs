using System.Collections;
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
	}
}
