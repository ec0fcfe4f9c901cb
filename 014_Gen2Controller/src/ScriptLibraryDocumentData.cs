/*
 * A script document variant for script libraries. It opens a stored library script with the same
 * access check and clean state as ScriptDocumentData.OpenScript, and shows a 'Library - ' title.
 * It saves stored libraries through SaveCommonScriptTo rather than SaveScriptTo. Its standalone
 * save path matches the base class.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

using Gen2Core;
using Gen2Controller;

namespace Gen2Controller
{
    public class ScriptLibraryDocumentData : ScriptDocumentData
    {
        public override string DisplayName
        {
            // Same naming rule as the base class: for example, 'lib/util.pyd' gives 'Library -
            // util'.
            get { return "Library - " + (String.IsNullOrWhiteSpace(FileName) ? "[No name]" : Path.GetFileNameWithoutExtension(FileName)); }
        }

        /// <summary>
        /// Opens a script library from a script information.
        /// </summary>
        public static ScriptLibraryDocumentData OpenScriptLibrary(RuntimeContext context, ScriptInformation info)
        {
            // Outside an allowed domain, a storage reference whose extension contains 'pyd' is
            // refused before the document is built.
            if (!context.IsAllowedDomain && Path.GetExtension(info.Script.StorageReference).ToLowerInvariant().Trim().Contains("pyd"))
                throw new ScriptAccessDenyException();
            // IsStandalone is false here, so Save takes the storage branch for documents opened
            // this way, unless the public flag is changed later.
            ScriptLibraryDocumentData doc = new ScriptLibraryDocumentData { FileName = info.Script.StorageReference, IsStandalone = false };
            doc.scriptInformation = info;
            doc.Content = info.Script.Content;
            doc.isPreviouslySaved = true;
            doc.needsSaving = false;

            return doc;
        }

        /// <summary>
        /// Saves the script back to its location.
        /// </summary>
        public override void Save(RuntimeContext context)
        {
            if (IsStandalone)
            {
                string ext1 = Path.GetExtension(FileName);
                string ext = ext1.ToLowerInvariant().Trim();
                if ((ext == "pyd") || (ext == ".pyd"))
                {
                    File.WriteAllText(FileName, Content);
                }
                else
                {
                    Cipher.WriteEncodedFile(Content, FileName, Cipher.Scheme.VelnoriaScheme);
                }
                this.isPreviouslySaved = true;
                this.NeedsSaving = false;
                return;
            }
            else
            {
                scriptInformation.Script.Content = Content;
                bool isPyd = this.FileName.EndsWith(".pyd", StringComparison.InvariantCultureIgnoreCase);
                // Stored libraries go through SaveCommonScriptTo. The short reference, the current
                // FileName and the case-insensitive '.pyd' suffix test are passed just as in the
                // base class.
                context.ScriptManager.Storage.SaveCommonScriptTo(scriptInformation.Script, scriptInformation.Script.ShortStorageReference, this.FileName, isPyd);
                this.FileName = scriptInformation.Script.StorageReference;
                this.isPreviouslySaved = true;
                this.NeedsSaving = false;
                return;
            }
        }
    }
}
