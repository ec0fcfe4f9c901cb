/*
 * Wraps a loaded data container as an open document under a file name. It starts clean, and its
 * Save only clears the unsaved flag without writing anything to disk.
 */
using System.IO;

namespace Gen2Controller
{
    public class DataAcquisitionDocumentData : DocumentData
    {
        protected string fileName;
        protected DataAcquisitionDataContainer dataContainer;

        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                if (fileName != value)
                {
                    fileName = value;
                    // A null property name notifies every property, so DisplayName and Title
                    // refresh as well.
                    RaisePropertyChanged(null);
                }
            }
        }

        public DataAcquisitionDataContainer DataContainer
        {
            get { return dataContainer; }
        }

        public DataAcquisitionDocumentData(string fileName, DataAcquisitionDataContainer data)
        {
            this.FileName = fileName;
            dataContainer = data;
            // Set on the field, raising no notification, so the document opens unmarked.
            needsSaving = false;
        }

        public override string DisplayName
        {
            get { return "Data Acq - " + (string.IsNullOrWhiteSpace(FileName) ? "[No name]" : Path.GetFileNameWithoutExtension(FileName)); }
        }

        public override void Save(RuntimeContext context)
        {
            isPreviouslySaved = true;
            NeedsSaving = false;
        }
    }
}
