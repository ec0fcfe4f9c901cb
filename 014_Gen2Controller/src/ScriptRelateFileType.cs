/*
 * Declares three values; None is zero, the default for unset fields.
 */
namespace Gen2Controller
{
    public enum ScriptRelateFileType
    {
        None,
        Lib,
        RequiredFile
    }
}
