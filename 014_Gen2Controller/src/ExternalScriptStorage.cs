/*
 * Reads Python script files and project lists from a removable drive's script folders, or from a
 * given folder, into Script and ProjectInfo objects, and copies or deletes script files there. The
 * read methods check for a drive unless a folder is given, return null when the drive or folder is
 * missing, and return a list otherwise. Files ending in .pyd are read as plain text and are hidden
 * by the folder scans, while .py and .pyc files are decoded through Cipher.ReadEncodedFile. Copies
 * go from FolderManager's main paths to the external ones and overwrite existing targets, and file
 * system exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;


namespace Gen2Controller
{
    public class ExternalScriptStorage
    {
        // Generic functions
        public static List<Script> GetScripts(string folder = null)
        {
            // Null here means no drive, as opposed to an empty list for a folder without scripts.
            // A folder given (the instrument's own) is read without looking for a drive.
            if (folder == null && !FolderManager.SearchForThumbdrive()) return null;

            // Without a folder argument the drive's script folder is used, and a missing folder
            // also yields null rather than an empty list.
            string foldername = folder ?? FolderManager.ExternalScript;
            if (!System.IO.Directory.Exists(foldername))
                return null;

            List<Script> sl = new List<Script>();
            bool isBinary = false;
            // Get the file names (including ".pyc" files)
            string[] spaths = System.IO.Directory.GetFiles(foldername, "*.py*", System.IO.SearchOption.TopDirectoryOnly);

            // The "*.py*" pattern can match other extensions that start with .py, and the else
            // branch skips anything that is not .pyd, .pyc or .py, so "a.pyx" is dropped.
            foreach (string p in spaths)
            {
                // isBinary is set afresh for each file, so a .pyd file does not carry over to the
                // next file.
                if (p.EndsWith(".pyd", StringComparison.InvariantCultureIgnoreCase))
                {
                    isBinary = true;
                }
                else if (p.EndsWith(".pyc", StringComparison.InvariantCultureIgnoreCase) ||
                         p.EndsWith(".py", StringComparison.InvariantCultureIgnoreCase))
                {
                    isBinary = false;
                }
                else
                {
                    continue;
                }

                // StorageReference keeps the full trimmed path and ShortStorageReference the file
                // name without extension, so "D:\x\run.py" gives "run".
                Script s = new Script()
                {
                    StorageReference = p.Trim(),
                    ShortStorageReference = System.IO.Path.GetFileNameWithoutExtension(p).Trim(),
                    Content = isBinary ? System.IO.File.ReadAllText(p) : Cipher.ReadEncodedFile(p, Cipher.Scheme.VelnoriaScheme),
                    ModifiedDateTime = System.IO.File.GetLastWriteTime(p)
                };
                // Name starts as the short file name; ScriptInformation.Name falls back to
                // ShortStorageReference only when Name is empty.
                s.Name = s.ShortStorageReference;
                // Binary scripts stay in the list but are hidden.
                if (isBinary) s.hide();
                sl.Add(s);
            }

            return sl;
        }

        /// <summary>
        /// Loads only the named files from the drive's script folder. missingFile reports whether
        /// any entry was absent or had an unsupported extension, and the other entries are still
        /// loaded.
        /// </summary>
        public static List<Script> GetScriptsFromList(List<string> ScriptFileList, out bool missingFile)
        {
            // Assigned first because an out parameter must be set before the early null returns.
            missingFile = false;
            if (!FolderManager.SearchForThumbdrive()) return null;

            string foldername = FolderManager.ExternalScript;
            if (!System.IO.Directory.Exists(foldername))
                return null;

            string scriptPath = null;
            List<Script> sl = new List<Script>();

            bool isBinary = false;
            foreach (string s in ScriptFileList)
            {
                // Each entry is taken relative to the script folder, but an absolute entry
                // replaces the folder in Path.Combine.
                scriptPath = System.IO.Path.Combine(foldername, s);
                if (!System.IO.File.Exists(scriptPath))
                {
                    missingFile = true;
                    continue;
                }

                if (scriptPath.EndsWith(".pyd", StringComparison.InvariantCultureIgnoreCase))
                {
                    isBinary = true;
                }
                else if (scriptPath.EndsWith(".py", StringComparison.InvariantCultureIgnoreCase) ||
                         scriptPath.EndsWith(".pyc", StringComparison.InvariantCultureIgnoreCase))
                {
                    isBinary = false;
                }
                else
                {
                    missingFile = true;
                    continue;
                }

                // An entry that names an already loaded file, compared on the trimmed path
                // ignoring case, is loaded only once, so "Run.py" and "run.py" give one Script.
                if (sl.FirstOrDefault(l => String.Compare(scriptPath.Trim(), l.StorageReference, true) == 0) == null)
                {
                    Script ss = new Script()
                    {
                        StorageReference = scriptPath.Trim(),
                        ShortStorageReference = System.IO.Path.GetFileNameWithoutExtension(scriptPath).Trim(),
                        Content = isBinary ? System.IO.File.ReadAllText(scriptPath) : Cipher.ReadEncodedFile(scriptPath, Cipher.Scheme.VelnoriaScheme),
                        ModifiedDateTime = System.IO.File.GetLastWriteTime(scriptPath)
                    };
                    ss.Name = ss.ShortStorageReference;
                    sl.Add(ss);
                }
            }

            return sl;
        }

        /// <summary>
        /// Works like GetScripts but reads the library folder and searches subfolders too, so
        /// nested scripts are included and keep only their file name as the short reference.
        /// </summary>
        public static List<Script> GetCommonScripts(string folder = null)
        {
            if (folder == null && !FolderManager.SearchForThumbdrive()) return null;

            string foldername = folder ?? FolderManager.ExternalLibScript;
            if (!System.IO.Directory.Exists(foldername))
                return null;

            List<Script> sl = new List<Script>();
            bool isBinary = false;
            string[] spaths = System.IO.Directory.GetFiles(foldername, "*.py*", System.IO.SearchOption.AllDirectories);

            foreach (string p in spaths)
            {
                if (p.EndsWith(".pyd", StringComparison.InvariantCultureIgnoreCase))
                {
                    isBinary = true;
                }
                else if (p.EndsWith(".pyc", StringComparison.InvariantCultureIgnoreCase) ||
                         p.EndsWith(".py", StringComparison.InvariantCultureIgnoreCase))
                {
                    isBinary = false;
                }
                else
                {
                    continue;
                }
                Script s = new Script()
                {
                    StorageReference = p.Trim(),
                    ShortStorageReference = System.IO.Path.GetFileNameWithoutExtension(p).Trim(),
                    Content = isBinary ? System.IO.File.ReadAllText(p) : Cipher.ReadEncodedFile(p, Cipher.Scheme.VelnoriaScheme),
                    ModifiedDateTime = System.IO.File.GetLastWriteTime(p)
                };
                s.Name = s.ShortStorageReference;
                if (isBinary) s.hide();
                sl.Add(s);
            }

            return sl;
        }

        //Copy single file from Main folder to External folder
        public static void CopyFile(string relativesourcepath)
        {
            //Check the existance of thumbdrive
            if (!FolderManager.SearchForThumbdrive()) throw new Exception("No valid device");

            // The relative path is joined to both the main thermal protocol folder and its
            // external counterpart, so any subfolders in it are recreated on the drive.
            try
            {
                string sourcePath = null;
                string destPath = null;
                sourcePath = System.IO.Path.Combine(FolderManager.ScriptThermalProtocol, relativesourcepath);
                destPath = System.IO.Path.Combine(FolderManager.ExternalScriptThermalProtocol, relativesourcepath);
                string destDir = System.IO.Path.GetDirectoryName(destPath);
                //if destination driectory doesn't exist, create it
                if (!System.IO.Directory.Exists(destDir))
                {
                    System.IO.Directory.CreateDirectory(destDir);
                }

                //if destination file already exists and it is read-only, make it normal
                if (System.IO.File.Exists(destPath))
                {
                    System.IO.File.SetAttributes(destPath, System.IO.FileAttributes.Normal);
                }

                // The third argument lets the copy overwrite an existing destination file.
                System.IO.File.Copy(sourcePath, destPath, true);
            }
            catch (Exception)
            {
                throw;
            }
        }

        //Copy single file from Main folder to External folder
        public static void CopyScript(ScriptInformation si)
        {
            //assume source ends with xxx.py or xxx.pyc or xxx.pyd as storagefillname

            //Check the existance of thumbdrive
            if (!FolderManager.SearchForThumbdrive()) throw new Exception("No valid device");

            try
            {
                string destDir = null;
                // Library scripts go to the external library folder and other scripts to the
                // external script folder.
                if (si.IsLibrary)
                    destDir = FolderManager.ExternalLibScript;
                else
                    destDir = FolderManager.ExternalScript;

                //if destination driectory doesn't exist, create it
                if (!System.IO.Directory.Exists(destDir))
                {
                    System.IO.Directory.CreateDirectory(destDir);
                }

                // Only the source file name is kept, so any source subfolders are dropped at the
                // destination.
                string sourcefilename = System.IO.Path.GetFileName(si.Script.StorageReference);
                string destPath = System.IO.Path.Combine(destDir, sourcefilename);

                System.IO.File.Copy(si.Script.StorageReference, destPath, true);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes the script's file by its full path and does nothing if the file does not exist.
        /// Clearing the attributes first lets a read-only file be removed.
        /// </summary>
        public static void DeleteScript(Script script)
        {
            try
            {
                //if destination file already exists and it is read-only, make it normal
                if (System.IO.File.Exists(script.StorageReference))
                {
                    System.IO.File.SetAttributes(script.StorageReference, System.IO.FileAttributes.Normal);
                    System.IO.File.Delete(script.StorageReference);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads each top-level .prj file in the drive's script folder as plain text and collects
        /// every trimmed, non-empty line that ends in .py, .pyd or .pyc as a script file name.
        /// </summary>
        public static List<ProjectInfo> GetProjects()
        {
            if (!FolderManager.SearchForThumbdrive()) return null;

            string foldername = FolderManager.ExternalScript;
            if (!System.IO.Directory.Exists(foldername))
                return null;

            List<ProjectInfo> pil = new List<ProjectInfo>();
            string[] spaths = System.IO.Directory.GetFiles(foldername, "*.prj", System.IO.SearchOption.TopDirectoryOnly);
            bool isBinary = true;
            foreach (string p in spaths)
            {
                ProjectInfo pi = new ProjectInfo()
                {
                    FileName = p.Trim(),
                    Name = System.IO.Path.GetFileNameWithoutExtension(p).Trim(),
                    Content = isBinary ? System.IO.File.ReadAllText(p) : Cipher.ReadEncodedFile(p, Cipher.Scheme.VelnoriaScheme),
                };

                //Parse Content
                System.IO.StringReader srScript = new System.IO.StringReader(pi.Content); //Create a reader
                try
                {
                    string line = null;
                    while ((line = srScript.ReadLine()) != null)
                    // Read line by line
                    {
                        line = line.Trim();
                        if (!string.IsNullOrEmpty(line))
                        {
                            // This test is case-sensitive, unlike the extension checks elsewhere,
                            // so a line "RUN.PY" is not added.
                            if (line.EndsWith(".py") ||
                                line.EndsWith(".pyd") ||
                                line.EndsWith(".pyc"))
                            {
                                pi.ScriptFiles.Add(line);
                            }
                        }
                    }
                }
                finally
                {
                    // The reader is disposed even if parsing throws.
                    if (srScript != null)
                        srScript.Dispose();
                }
                pil.Add(pi);
            }
            return pil;
        }
    }
}
