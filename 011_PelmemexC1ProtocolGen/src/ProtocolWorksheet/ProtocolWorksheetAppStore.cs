namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// The protocol worksheet as published with a Script Hub package.
	/// </summary>
	public class ProtocolWorksheetAppStore : QRCReport
	{
	}
}
