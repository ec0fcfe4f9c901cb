/*
 * Declares eight state values numbered from zero, so Ready is the default.
 */
namespace Gen2Controller
{
	public enum ProtocolManagerState
	{
		Ready
		,Reading
        ,Saving
		,Modifying
		,Deleting
		,CopyingAll
		,Updating
        ,IOError
	}
}
