/*
 * A file sync step for a script, carrying its ScriptInformation and a related-file kind.
 */
namespace Gen2Controller
{
    public class ScriptSyncStep : ItemFileSyncStep
    {
        public ScriptInformation Source;
        private ScriptRelateFileType isRelatedFile;
        public ScriptRelateFileType IsRelatedFile { get { return isRelatedFile; } set { isRelatedFile = value; } }
    }
}
