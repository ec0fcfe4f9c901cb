/*
 * Holds one script open for editing, either a standalone file on disk or an entry from the script
 * storage. The open methods check access, fill Content and mark the document as saved and clean.
 * Save writes a standalone script back as plain text or Cipher-encoded, depending on its
 * extension. It writes a stored script back through the storage.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace Gen2Controller
{
    public class ScriptDocumentData : DocumentData
    {
        protected string fileName;
	    /// <summary>
	    /// Set here only by OpenScript. Save needs it for non-standalone documents because it
	    /// writes through scriptInformation.Script.
	    /// </summary>
	    protected ScriptInformation scriptInformation;

        public string FileName 
        { 
            get { return fileName; }
            set
            {
                // Notifies only on a real change. Passing null signals that every property may
                // have changed, which covers DisplayName, since it is derived from FileName.
                if (fileName != value)
                {
                    fileName = value;
                    RaisePropertyChanged(null);
                }
            }
        }
        public ScriptInformation ScriptInformation { get { return scriptInformation; } set { scriptInformation = value; } }

        /// <summary>
        /// Gets or sets a value representing if the script document is a standalone script or from the script storage.
        /// </summary>
        public bool IsStandalone { get; set; }

        /// <summary>
        /// Gets or sets the script text content.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// A new document starts with needsSaving true. The open methods also build through this
        /// constructor, by way of object initializers, and reset the flag to false after loading.
        /// </summary>
        public ScriptDocumentData(string fileName = null, bool isStandalone = false)
        {
            FileName = fileName;
            IsStandalone = isStandalone;
            this.needsSaving = true;
        }

        /// <summary>
        /// Gets the display name of the document.
        /// </summary>
        public override string DisplayName
        {
            // Example: 'scripts/run.pyd' gives 'Script - run'. Null, empty or whitespace gives
            // 'Script - [No name]'.
            get { return "Script - " + (String.IsNullOrWhiteSpace(FileName) ? "[No name]" : Path.GetFileNameWithoutExtension(FileName)); }
        }

        /// <summary>
        /// Opens a standalone script.
        /// </summary>
        public static ScriptDocumentData OpenStandaloneScript(RuntimeContext context, string path)
        {
            // The access check runs before any read. Outside an allowed domain, an extension
            // containing 'pyd' in any case, such as '.PYD' or '.pydx', throws
            // ScriptAccessDenyException.
            if (!context.IsAllowedDomain && Path.GetExtension(path).ToLowerInvariant().Trim().Contains("pyd"))
                throw new ScriptAccessDenyException();
            ScriptDocumentData doc = new ScriptDocumentData { FileName = path, IsStandalone = true };
            string ext1 = Path.GetExtension(path);
            string ext = ext1.ToLowerInvariant().Trim();
            // Path.GetExtension keeps the dot, so a '.pyd' extension, compared lowercased and
            // trimmed, is read as plain text. Every other extension is decoded with Cipher using
            // VelnoriaScheme.
            if ((ext == "pyd")||(ext == ".pyd"))
            {
                doc.Content = File.ReadAllText(path);
            }
            else
            {
                doc.Content = Cipher.ReadEncodedFile(path, Cipher.Scheme.VelnoriaScheme);
            }
            // The loaded content matches its source, so the document is marked as saved and clean.
            doc.isPreviouslySaved = true;
            doc.needsSaving = false;
            return doc;
        }

        /// <summary>
        /// Opens a script from a script information.
        /// </summary>
        public static ScriptDocumentData OpenScript(RuntimeContext context, ScriptInformation info)
        {
            // Same access rule as OpenStandaloneScript, applied to the extension of the storage
            // reference.
            if (!context.IsAllowedDomain && Path.GetExtension(info.Script.StorageReference).ToLowerInvariant().Trim().Contains("pyd"))
                throw new ScriptAccessDenyException();
            ScriptDocumentData doc = new ScriptDocumentData { FileName = info.Script.StorageReference, IsStandalone = false };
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
                // Same extension rule as OpenStandaloneScript, so a file is written back in the
                // form it was read.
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
                return ;
            }
            else
            {
                // Edits are copied into the stored script before it is handed to storage. isPyd
                // comes from a case-insensitive '.pyd' suffix on FileName, so 'a.PYD' gives true.
                scriptInformation.Script.Content = Content;
                bool isPyd = this.FileName.EndsWith(".pyd", StringComparison.InvariantCultureIgnoreCase);
                context.ScriptManager.Storage.SaveScriptTo(scriptInformation.Script, scriptInformation.Script.ShortStorageReference, this.FileName, isPyd);
                // FileName is then taken from the script's StorageReference. Through the FileName
                // setter, this can raise a change notification and alter DisplayName.
                this.FileName = scriptInformation.Script.StorageReference;
                this.isPreviouslySaved = true;
                this.NeedsSaving = false;
                return ;
            }
        }
    }
}
