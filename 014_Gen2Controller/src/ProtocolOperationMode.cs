/*
 * Declares eight distinct operation modes; Idle is an alias sharing None's zero value.
 */
namespace Gen2Controller
{
	public enum ProtocolOperationMode
	{
		None
		,Delete
		,DeleteSegment
		,DeleteSlice
		,Read
		,CopyAll
		,Save
		,Refresh
		,Idle = None
	}
}
