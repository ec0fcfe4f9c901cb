/*
 * Declares fifteen event values numbered from zero in declaration order, so inserting or
 * reordering a member shifts every later numeric value.
 */
namespace Gen2Controller
{
	public enum ProtocolManagerEvents
	{
		ReadingProtocols
		,ReadProtocolsDone
		,ReadProtocolsDoneZero
		,DeletingProtocol
		,DeleteProtocolDone
		,CopyAllProtocolsNext
		,CopyAllProtocolsNextDone
		,CopyAllProtocolsDone
		,RequireConfirmation
		,UpdateAllProtocols
        ,SaveingProtocol
        ,SaveingProtocolDone
        ,ModifyingProtocol
        ,ModifyingProtocolDone
		,ProtocolIOError
	}
}
