using System.Collections;
using DevExpress.XtraReports.UI;

namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// The protocol worksheet as published with a Script Hub package.
	/// </summary>
	public class ProtocolWorksheetAppStore : XtraReport
	{
		public Hashtable KitLookup { get; set; }
	}
}
