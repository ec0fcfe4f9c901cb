/*
 * Builds the ordered list of ScriptSyncStep entries that a copy or install run walks through.
 * DisplayScriptMode sets the direction: External copies from the USB folders into the device
 * folders, and Normal copies device scripts out to USB. Each step names the item to copy and looks
 * it up in the destination folder, recording whether it will overwrite an existing file and that
 * file's last write time. CreateAllScriptSynStpes covers every valid script in the first
 * AllScripts entry plus the required files they list. CreateScriptSynStpes covers the chosen
 * scripts together with the library scripts and required files they depend on, and uses IsInSteps
 * to skip duplicates.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using Gen2UI;
using Gen2Core;

namespace Gen2Controller
{
    public class ScriptSynStepManager
    {
        /// <summary>
        /// Puts all script steps first, in list order, then one step for each required file
        /// gathered across all scripts. Library dependencies are not added here; they come only
        /// from the scripts in the list.
        /// </summary>
        public static List<ScriptSyncStep> CreateAllScriptSynStpes(UIContext ui)
        {
            // Takes a copy of the first entry's script list so the loop walks a snapshot.
            List<ScriptInformation> scripts = new List<ScriptInformation>(ui.Runtime.AllScripts[0].Scripts);

            string desPath = null;
            string desProtocolPath = null, srcProtocolPath = null;

            // The source protocol folder is where required files are read from. The destination
            // folders are where existing copies are looked up to decide about overwriting. A mode
            // other than External or Normal leaves all three paths null.
            switch (ui.Runtime.DisplayScriptMode)
            {
                case ListItemMode.External:
                    desPath = FolderManager.InternalScript;
                    desProtocolPath = FolderManager.ScriptThermalProtocol;
                    srcProtocolPath = FolderManager.ExternalScriptThermalProtocol;
                    break;
                case ListItemMode.Normal:
                     desPath = FolderManager.ExternalScript;
                    desProtocolPath = FolderManager.ExternalScriptThermalProtocol;
                    srcProtocolPath = FolderManager.ScriptThermalProtocol;
                    break;
            }

            // scriptFiles stays null when the destination folder does not exist, and it is passed
            // to FindScript as it is.
            string[] scriptFiles = null;
            if (Directory.Exists(desPath))
            {
                scriptFiles = Directory.GetFiles(desPath, "*.py*", SearchOption.AllDirectories);
            }

            List<ScriptSyncStep> steps = new List<ScriptSyncStep>();

            ScriptSyncStep step = null;

            // These lists grow across every script. GetListOfRequiredFiles skips entries that are
            // already present, so a file required by two scripts yields only one step.
            List<string> srcAllFiles = new List<string>();
            List<string> desAllFiles = new List<string>();

            foreach (ScriptInformation si in scripts)
            {
                // An invalid script gets no step and adds no required files.
                if (si.IsValid == true)
                {
                    if (Directory.Exists(srcProtocolPath))
                        GetListOfRequiredFiles(si, srcProtocolPath, srcAllFiles);

                    if (Directory.Exists(desProtocolPath))
                        GetListOfRequiredFiles(si, desProtocolPath, desAllFiles);

                    string scriptPath = ui.Runtime.ScriptManager.FindScript(scriptFiles, si);

                    step = new ScriptSyncStep();
                    step.Source = si;
                    step.DesName = si.Script.ShortStorageReference;
                    step.DesDescription = si.Script.Description;
                    // A match in the destination means the copy will replace it, and the match's
                    // last write time is shown. With no match, the date is an empty string.
                    if (scriptPath != null)
                    {
                        step.LastModifyDate = File.GetLastWriteTime(scriptPath).ToString();
                        step.WillOverwrite = true;
                    }
                    else
                    {
                        step.WillOverwrite = false;
                        step.LastModifyDate = "";
                    }
                    steps.Add(step);
                }
            }

            // Required-file steps carry SourceFileName in place of Source and are tagged
            // RequiredFile. They are built only when both protocol paths are set and at least one
            // required file was found.
            if (desProtocolPath != null && srcProtocolPath != null && srcAllFiles.Count > 0)
            {
                foreach (string dfn in srcAllFiles)
                {
                    string fileName = Path.GetFileName(dfn);

                    step = new ScriptSyncStep();
                    step.SourceFileName = dfn;
                    step.DesName = fileName;
                    step.DesDescription = "Script Required File";
                    step.IsRelatedFile = ScriptRelateFileType.RequiredFile;

                    string filePath = ui.Runtime.ScriptManager.FindFile(desAllFiles, desProtocolPath, dfn, srcProtocolPath);

                    if (filePath != null)
                    {
                        step.LastModifyDate = File.GetLastWriteTime(filePath).ToString();
                        step.WillOverwrite = true;
                    }
                    else
                    {
                        step.WillOverwrite = false;
                        step.LastModifyDate = "";
                    }
                    steps.Add(step);
                }
            }


            return steps;

        }

        /// <summary>
        /// Duplicate check for script steps. It compares the full StorageReference without regard
        /// to case, and skips steps with no Source, such as required-file steps.
        /// </summary>
        static bool IsInSteps(List<ScriptSyncStep> steps, ScriptInformation si)
        {
            bool hasFile = false;
            foreach (ScriptSyncStep ss in steps)
            {
                if (ss.Source != null && string.Compare(ss.Source.Script.StorageReference, si.Script.StorageReference, true) == 0)
                {
                    hasFile = true;
                    break;
                }
            }
            return hasFile;
        }

        /// <summary>
        /// Duplicate check for required-file steps by SourceFileName, without regard to case.
        /// Script steps have no file name and never match.
        /// </summary>
        static bool IsInSteps(List<ScriptSyncStep> steps, string filename)
        {
            bool hasFile = false;
            foreach (ScriptSyncStep ss in steps)
            {
                if (!string.IsNullOrEmpty(ss.SourceFileName) && string.Compare(ss.SourceFileName, filename, true) == 0)
                {
                    hasFile = true;
                    break;
                }
            }
            return hasFile;
        }

        /// <summary>
        /// For each script not already listed, adds its own step, then its library steps, then its
        /// required-file steps, so dependencies follow the script that needs them. A library script
        /// chosen directly gets only its own step. Scripts are not filtered by IsValid here.
        /// </summary>
        public static List<ScriptSyncStep> CreateScriptSynStpes(UIContext ui, List<ScriptInformation> scripts)
        {
            List<ScriptSyncStep> steps = new List<ScriptSyncStep>();

            foreach (ScriptInformation si in scripts)
            {
                if (!IsInSteps(steps, si))
                {
                    string desPath = null;
                    string lib_desPath = null;
                    string desProtocolPath = null, srcProtocolPath = null;


                    // A library script's destination is the library folder. An ordinary script
                    // also gets a library destination and, when the source protocol folder exists,
                    // both protocol paths. In External mode the library destination is set only if
                    // the USB library folder exists; in Normal mode it is always set.
                    switch (ui.Runtime.DisplayScriptMode)
                    {
                        case ListItemMode.External:
                            if (si.IsLibrary == true)
                                desPath = FolderManager.LibScript;
                            else
                            {
                                desPath = FolderManager.InternalScript;
                                
                                //We must overwrite all library files as well as scripts
                                if (Directory.Exists(FolderManager.ExternalLibScript))
                                {
                                    lib_desPath = FolderManager.LibScript;
                                }

                                if (Directory.Exists(FolderManager.ExternalScriptThermalProtocol))
                                {
                                    desProtocolPath = FolderManager.ScriptThermalProtocol;
                                    srcProtocolPath = FolderManager.ExternalScriptThermalProtocol;
                                }
                            }
                            break;
                        case ListItemMode.Normal:
                            if (si.IsLibrary == true)
                                desPath = FolderManager.ExternalLibScript;
                            else
                            {
                                desPath = FolderManager.ExternalScript;
                                //We must overwrite all library files as well as scripts
                                lib_desPath = FolderManager.ExternalLibScript;
                                if (Directory.Exists(FolderManager.ScriptThermalProtocol))
                                {
                                    desProtocolPath = FolderManager.ExternalScriptThermalProtocol;
                                    srcProtocolPath = FolderManager.ScriptThermalProtocol;
                                }

                            }
                            break;
                    }

                    // The destination listing is made per script, because library scripts and
                    // ordinary scripts go to different folders.
                    string[] scriptFiles = null;
                    if (Directory.Exists(desPath))
                    {
                        scriptFiles = Directory.GetFiles(desPath, "*.py*", SearchOption.AllDirectories);
                    }

                    ScriptSyncStep step = new ScriptSyncStep();
                    step.Source = si;
                    step.DesName = si.Script.ShortStorageReference;
                    step.DesDescription = si.Script.Description;

                    string scriptPath = ui.Runtime.ScriptManager.FindScript(scriptFiles, si);

                    if (scriptPath != null)
                    {
                        step.LastModifyDate = File.GetLastWriteTime(scriptPath).ToString();
                        step.WillOverwrite = true;
                    }
                    else
                    {
                        step.WillOverwrite = false;
                        step.LastModifyDate = "";
                    }
                    steps.Add(step);

                    //Add lib scripts if any
                    if ((si.IsLibrary == false) && (lib_desPath != null) && (ui.Runtime.AllScripts.Count > 0) && (si.Script.CommonScripts.Count > 0))
                    {
                        // Reached only for a non-library script whose CommonScripts list is not
                        // empty. Candidates are the library scripts in the first AllScripts entry
                        // that IsRequiredLibFile matches to this script, and each is added once
                        // across the whole list.
                        string[] libScriptFiles = null;
                        if (Directory.Exists(lib_desPath))
                        {
                            libScriptFiles = Directory.GetFiles(lib_desPath, "*.py*", SearchOption.AllDirectories);
                        }
                        foreach (ScriptInformation libsi in ui.Runtime.AllScripts[0].Scripts)
                        {
                            if (IsRequiredLibFile(libsi, si) == true && !IsInSteps(steps, libsi))
                            {
                                step = new ScriptSyncStep();
                                step.Source = libsi;
                                step.DesName = libsi.Script.ShortStorageReference;
                                step.DesDescription = libsi.Script.Description;
                                step.IsRelatedFile = ScriptRelateFileType.Lib;
                                scriptPath = ui.Runtime.ScriptManager.FindScript(libScriptFiles, libsi);
                                if (scriptPath != null)
                                {
                                    step.LastModifyDate = File.GetLastWriteTime(scriptPath).ToString();
                                    step.WillOverwrite = true;
                                }
                                else
                                {
                                    step.WillOverwrite = false;
                                    step.LastModifyDate = "";
                                }
                                steps.Add(step);
                            }

                        }
                    }

                    //Add required files if any
                    if (si.IsLibrary == false && desProtocolPath != null && srcProtocolPath != null)
                    {
                        // Required files are gathered per script here, unlike the shared lists in
                        // CreateAllScriptSynStpes. IsInSteps stops a file that an earlier script
                        // also required from being added twice.
                        List<string> desAllFiles = new List<string>();
                        List<string> srcAllFiles = new List<string>();

                        if (Directory.Exists(srcProtocolPath))
                            GetListOfRequiredFiles(si, srcProtocolPath, srcAllFiles);

                        if (Directory.Exists(desProtocolPath))
                            GetListOfRequiredFiles(si, desProtocolPath, desAllFiles);

                        foreach (string dfn in srcAllFiles)
                        {
                            if (!IsInSteps(steps, dfn))
                            {
                                string fileName = Path.GetFileName(dfn);

                                step = new ScriptSyncStep();
                                step.SourceFileName = dfn;
                                step.DesName = fileName;
                                step.DesDescription = "Script Required File";
                                step.IsRelatedFile = ScriptRelateFileType.RequiredFile;

                                string filePath = ui.Runtime.ScriptManager.FindFile(desAllFiles, desProtocolPath, dfn, srcProtocolPath);

                                if (filePath != null)
                                {
                                    step.LastModifyDate = File.GetLastWriteTime(filePath).ToString();
                                    step.WillOverwrite = true;
                                }
                                else
                                {
                                    step.WillOverwrite = false;
                                    step.LastModifyDate = "";
                                }
                                steps.Add(step);
                            }
                        }
                    }
                }
            }

            return steps;
        }


        /// <summary>
        /// True only when si is a library and its file name without extension equals one of
        /// source's CommonScriptNames, ignoring case and surrounding spaces. For example, a
        /// StorageReference of lib/Helpers.py gives Helpers, which matches a listed name of "
        /// helpers ".
        /// </summary>
        static bool IsRequiredLibFile(ScriptInformation si, ScriptInformation source)
        {
            bool ret = false;

            if (si.IsLibrary == false)
                return ret;

            if (source.Script.CommonScriptNames == null || source.Script.CommonScriptNames.Count <= 0)
                return ret;

            foreach (string fv in source.Script.CommonScriptNames)
            {
                if (string.Compare(Path.GetFileNameWithoutExtension(si.Script.StorageReference).Trim(), fv.Trim(), true) == 0)
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Adds each non-null RequiredFiles entry that exists on disk. A relative entry is checked
        /// against srcpath, while a rooted entry is checked as it stands. The entry is stored as
        /// written, so relative names stay relative and can be matched across the source and
        /// destination folders. Entries already in the list are skipped.
        /// </summary>
        static void GetListOfRequiredFiles(ScriptInformation si, string srcpath, List<string> allFiles)
        {
            if (allFiles == null)
                return;

            foreach (string sv in si.Script.RequiredFiles)
            {
                if (sv != null)
                {
                    string fp = sv;
                    string fnp = fp;
                    if (!Path.IsPathRooted(fp))
                        fnp = Path.Combine(srcpath, fp);
                    if (File.Exists(fnp))
                    {
                        if (!allFiles.Contains(fp))
                            allFiles.Add(fp);
                    }
                }
            }
        }
    }

}
