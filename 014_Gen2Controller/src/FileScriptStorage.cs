using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Gen2Controller
{
    /// <summary>
    /// The instrument's own script folder. Scripts are the "*.py*" files directly in the folder,
    /// common scripts those under FolderManager.LibScript (with subfolders). ".py" and ".pyc" files
    /// are encoded (Velnoria scheme), ".pyd" files plain text and hidden, as on the USB drive
    /// (ExternalScriptStorage).
    /// </summary>
    public class FileScriptStorage : IScriptStorage
    {
        private readonly string folder;
        private DateTime lastRead = DateTime.MinValue;

        public FileScriptStorage(string folder)
        {
            this.folder = folder;
        }

        /// <summary>True when a script file was written after the last listing.</summary>
        public bool HasChanged
        {
            get
            {
                if (!Directory.Exists(folder))
                    return false;
                return Directory.GetFiles(folder, "*.py*", SearchOption.AllDirectories).Any(p => File.GetLastWriteTime(p) > lastRead);
            }
        }

        public List<Script> GetScripts()
        {
            lastRead = DateTime.Now;
            return WithReferenceIDs(Directory.Exists(folder) ? ExternalScriptStorage.GetScripts(folder) : null);
        }

        public List<Script> GetCommonScripts()
        {
            string lib = FolderManager.LibScript;
            return WithReferenceIDs(Directory.Exists(lib) ? ExternalScriptStorage.GetCommonScripts(lib) : null);
        }

        /// <summary>
        /// The scripts read as from the USB drive (ExternalScriptStorage), each identified by its
        /// file; a missing folder gives none.
        /// </summary>
        private static List<Script> WithReferenceIDs(List<Script> sl)
        {
            sl = sl ?? new List<Script>();
            foreach (Script s in sl)
                s.ReferenceID = s.StorageReference;
            return sl;
        }

        public void SaveScriptTo(Script script, string newShortReference, string OrgFileName, bool isDecoded)
        {
            Save(script, folder, newShortReference, OrgFileName, isDecoded);
        }

        public void SaveCommonScriptTo(Script script, string newShortReference, string OrgFileName, bool isDecoded)
        {
            Save(script, FolderManager.LibScript, newShortReference, OrgFileName, isDecoded);
        }

        /// <summary>
        /// Writes the script as newShortReference plus the extension of OrgFileName (".pyc" when it
        /// has none): plain text when isDecoded (".pyd"), encoded otherwise.
        /// </summary>
        private static void Save(Script script, string destFolder, string newShortReference, string OrgFileName, bool isDecoded)
        {
            Directory.CreateDirectory(destFolder);
            string ext = string.IsNullOrEmpty(OrgFileName) ? ".pyc" : Path.GetExtension(OrgFileName);
            if (string.IsNullOrEmpty(ext))
                ext = ".pyc";
            string dest = Path.Combine(destFolder, newShortReference + ext);
            if (File.Exists(dest))
                File.SetAttributes(dest, FileAttributes.Normal);
            if (isDecoded)
                File.WriteAllText(dest, script.Content);
            else
                Cipher.WriteEncodedFile(script.Content, dest, Cipher.Scheme.VelnoriaScheme);
            script.StorageReference = dest;
            script.ShortStorageReference = newShortReference;
        }

        public void DeleteScript(Script script)
        {
            ExternalScriptStorage.DeleteScript(script);
        }

        /// <summary>Copies a script file (e.g. from the USB drive) into this storage.</summary>
        public void CopyScript(ScriptInformation script)
        {
            string destDir = script.IsLibrary ? FolderManager.LibScript : folder;
            Directory.CreateDirectory(destDir);
            string dest = Path.Combine(destDir, Path.GetFileName(script.Script.StorageReference));
            if (File.Exists(dest))
                File.SetAttributes(dest, FileAttributes.Normal);
            File.Copy(script.Script.StorageReference, dest, true);
        }

        public bool? CanSaveScript(string storageReference)
        {
            if (string.IsNullOrWhiteSpace(storageReference)) return null;
            return CanSave(Path.Combine(folder, storageReference));
        }

        public bool? CanSaveCommonScript(string storageReference)
        {
            if (string.IsNullOrWhiteSpace(storageReference)) return null;
            return CanSave(Path.Combine(FolderManager.LibScript, storageReference));
        }

        /// <summary>Null for an invalid file name, false when the file exists already, else true.</summary>
        private static bool? CanSave(string path)
        {
            string name = Path.GetFileNameWithoutExtension(path);
            if (string.IsNullOrWhiteSpace(name) || Path.GetFileName(path).IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return null;
            return !File.Exists(path);
        }

        /// <summary>Copies a file, relative to the USB script folder, to the same place here.</summary>
        public void CopyFile(string file)
        {
            string source = Path.Combine(FolderManager.ExternalScriptThermalProtocol, file);
            string dest = Path.Combine(FolderManager.ScriptThermalProtocol, file);
            Directory.CreateDirectory(Path.GetDirectoryName(dest));
            if (File.Exists(dest))
                File.SetAttributes(dest, FileAttributes.Normal);
            File.Copy(source, dest, true);
        }
    }
}
