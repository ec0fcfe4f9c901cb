using System.Collections.Generic;

namespace Gen2Controller
{
	/// <summary>
	/// Script storage
	/// </summary>
	public interface IScriptStorage
	{
        /// <summary>
        /// Lets callers see whether the stored scripts changed.
        /// </summary>
        bool HasChanged { get; }
        /// <summary>
        /// Regular and common scripts are listed separately and saved through separate methods.
        /// </summary>
        List<Script> GetScripts();
        List<Script> GetCommonScripts();

        /// <summary>
        /// Save the script to the specified storage (which is the current directory for this storage)
        /// </summary>
        /// <param name="script">The script to save</param>
        /// <param name="newShortReference">The storage's short reference (like a script category for this storage)</param>
        /// <param name="OrgFileName">The reference file name</param>
        /// <param name="isDecoded">Whether or not the script is decoded</param>
        void SaveScriptTo(Script script, string newShortReference, string OrgFileName, bool isDecoded);

        /// <summary>
        /// Save the common script to the specified storage (which is the current directory for this storage)
        /// </summary>
        /// <param name="script"> The script to save </param>
        /// <param name="newShortReference"> The storage's short reference (like a script category for this storage) </param>
        /// <param name="OrgFileName"> The reference file name </param>
        /// <param name="isDecoded"> whether or not the script is decoded </param>
        void SaveCommonScriptTo(Script script, string newShortReference, string OrgFileName, bool isDecoded);

        /// <summary>
        /// Delete takes a Script, while CopyScript takes a ScriptInformation.
        /// </summary>
        void DeleteScript(Script script);
        void CopyScript(ScriptInformation script);
        /// <summary>
        /// Nullable result, so callers must handle null as well as true and false.
        /// </summary>
        bool? CanSaveScript(string storageReference);

        /// <summary>
        /// If storage is unlocked, it can save a common script
        /// </summary>
        /// <param name="storageReference">storage name</param>
        bool? CanSaveCommonScript(string storageReference);
        /// <summary>
        /// Copy a new file into the storage (the same as CopyScript, but different from SaveScript)
        /// </summary>
        /// <param name="file">Source file</param>
        void CopyFile(string file);
    }
}
