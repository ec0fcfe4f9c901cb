/*
 * Declares four script kinds, with Normal at zero as the default.
 */
namespace Gen2Controller
{
	public enum ScriptType
	{
		Normal
		,SelfTest
		,Maintenance
		,SpecialTest
	}
}
