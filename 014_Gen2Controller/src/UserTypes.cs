/*
 * Assigns explicit values 0, 5, 10 and 20, so numeric comparisons order Default below Normal,
 * Administrator and Full.
 */
namespace Gen2Controller
{
	public enum UserTypes
	{
		Default  = 0
		, Normal = 5
		, Administrator = 10
		, Full = 20
	}
}
