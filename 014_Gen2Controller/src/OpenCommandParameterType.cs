/*
 * Declares six named kinds of open-command parameter, numbered from zero in declaration order.
 */
namespace Gen2Controller
{
	public enum OpenCommandParameterType
	{
		Script, ScriptLibrary, Text, StandaloneScript, DataAcquisition, ThermalProtocol
	}
}
