/*
 * Base class for open documents, holding saved, unsaved-changes and close-pending flags plus a
 * title that marks unsaved documents. Subclasses set the protected fields directly, which raises
 * no change notification; only the NeedsSaving setter notifies. It also offers factory methods for
 * new script and script library documents.
 */
using Gen2Core;

namespace Gen2Controller
{
    public class DocumentData : ObservableObject
    {
        protected bool isPreviouslySaved;
        protected bool needsSaving;
        protected bool isClosePending;

        public virtual bool IsPreviouslySaved { get { return isPreviouslySaved; } }

        public virtual bool NeedsSaving
        {
            get
            {
                return needsSaving;
            }
            set
            {
                if (needsSaving != value)
                {
                    needsSaving = value;
                    // Null notifies all properties, so Title, which reads needsSaving, refreshes
                    // too.
                    RaisePropertyChanged(null);
                }
            }
        }

        public virtual bool IsClosePending
        { get { return isClosePending; } }

        /// <summary>
        /// Only sets the flag; no notification is raised.
        /// </summary>
        public void ScheduleClose() { isClosePending = true; }

        public static ScriptDocumentData CreateNewScript()
        {
            return new ScriptDocumentData(null, false);
        }

        public static ScriptLibraryDocumentData CreateNewScriptLibrary()
        {
            return new ScriptLibraryDocumentData();
        }

        #region Display / Title

        public virtual string DisplayName { get { return "[No name]"; } }

        public virtual string Title
        {
            get
            {
                if (needsSaving)
                {
                    // For example, an unsaved "Text - a.txt" shows as "*Text - a.txt".
                    return string.Format("*{0}", DisplayName);
                }
                else
                {
                    return DisplayName;
                }
            }
        }

        #endregion

        public virtual void Save(RuntimeContext context) { }

        public virtual bool CanPrint { get { return false; } }
    }
}
