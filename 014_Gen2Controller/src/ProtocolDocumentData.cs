/*
 * Wraps a thermal Protocol as an editable document, tracking its file name and saved state for the
 * document framework. OpenProtocol and CreateNewProtocol build instances, and CreateNewProtocol
 * marks them as never saved. Save and Duplicate pass the protocol to the runtime's PclManager and
 * clear the needs-saving flag.
 */
using System;
using Gen2Core;
using System.Windows;
using Gen2UI;
using Gen2Data;
using ProtocolEditor;

namespace Gen2Controller
{
    public class ProtocolDocumentData:DocumentData
    {
        #region member data

        protected string fileName;
        private Protocol  thermalProtocol;

        #endregion

        #region public properties

        public string FileName
        {
            get { return fileName; }
            set 
            {
                // Raises the change notification only when the name actually changes.
                if (fileName != value)
                {
                    fileName = value;
                    RaisePropertyChanged();
                }
            }
        }

        public Protocol ThermalProtocol
        {
            get { return thermalProtocol; }
            set { thermalProtocol = value;}
        }

        #endregion

        #region constructor

        public ProtocolDocumentData(string fileName, Protocol data)
        {
            FileName = fileName;
            thermalProtocol = data;
            // Cleared after FileName is assigned, so a freshly opened document starts as not
            // needing a save.
            needsSaving = false;
        }

        public static ProtocolDocumentData OpenProtocol(Protocol pcl, bool isPreviousSaved = true) 
        {
            ProtocolDocumentData data = new ProtocolDocumentData(pcl.Filename, pcl);
            data.isPreviouslySaved = isPreviousSaved;
            return data;
        }
        
        #endregion


        public override string DisplayName
        {
            get
            {
                // A blank FileName gives "Thermal Protocol - [No name]"; otherwise the protocol's
                // Name is shown, not the file name.
                return "Thermal Protocol - " + (String.IsNullOrWhiteSpace(FileName) ? "[No name]" : thermalProtocol.Name);
                
            }
        }

        public override void Save(RuntimeContext context)
        {
             // Marks the document saved and clean, then writes the protocol through PclManager.
             isPreviouslySaved = true;
             NeedsSaving = false;
             context.PclManager.SaveProtocol(ThermalProtocol);
        }

        public Protocol Duplicate(RuntimeContext context, string newName)
        {
            // Marks this document as saved and clean, and returns the copy made by PclManager
            // under newName.
            isPreviouslySaved = true;
            NeedsSaving = false;
            return context.PclManager.DuplicateProtocol(ThermalProtocol, newName);
        }

        public static ProtocolDocumentData CreateNewProtocol(RuntimeContext runtime)
        {
            Protocol pcl = runtime.CreateNewProtocol();
            // False marks the new document as never saved.
            return OpenProtocol(pcl, false);

        }
    }
}
