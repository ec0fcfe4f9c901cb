/*
 * Declares two values, with Fit as zero and therefore the default.
 */
namespace Gen2Controller
{
	public enum ProtocolViewCommandParameterType
	{
		Fit, Fixed
	}
}
