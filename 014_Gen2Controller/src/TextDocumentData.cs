/*
 * Text document backed by a file path. A new instance counts as unsaved and never saved. OpenText
 * loads a file's whole text and marks the document clean, and Save writes the text back to Path.
 */
using System.IO;

namespace Gen2Controller
{
    public class TextDocumentData : DocumentData
    {
        protected string path;

        public string Path
        {
            get
            {
                return path;
            }
            set
            {
                if (path != value)
                {
                    path = value;
                    RaisePropertyChanged(null);
                }
            }
        }

        public string Content { get; set; }

        public TextDocumentData()
        {
            needsSaving = true;
            isPreviouslySaved = false;
        }

        public static TextDocumentData OpenText(string path)
        {
            // The Path initializer raises its notification before the content is read.
            TextDocumentData newData = new TextDocumentData() { Path = path };
            // A read failure throws here, before the flags are set, and no document is returned.
            newData.Content = File.ReadAllText(path);
            newData.isPreviouslySaved = true;
            newData.needsSaving = false;
            return newData;
        }

        public override string DisplayName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Path))
                {
                    return "Text - [No name]";
                }
                else
                {
                    return "Text - " + System.IO.Path.GetFileName(Path);
                }
            }
        }

        public override void Save(RuntimeContext context)
        {
            // Overwrites the file at Path, and a null Path throws ArgumentNullException. The flags
            // are then changed on the fields, so no change notification is raised.
            File.WriteAllText(Path, Content);
            needsSaving = false;
            isPreviouslySaved = true;
        }
    }
}
