/*
 * Adapts a ProtocolControl to the document-editor interface for a docked document window. Create
 * builds the control once, reuses it on later calls, and places it in the host. Load then binds a
 * ProtocolDocumentData and sizes the control, and each editor action copies the control's modified
 * state into the document's NeedsSaving. Update sizes the control from the main window's tabbed
 * host, using the full height on first load and subtracting the document window's height
 * afterwards.
 */
using System;
using System.Windows.Controls;
using Gen2UI;
using Gen2Data;
using ProtocolEditor;
using System.Windows;
using Gen2Core;
using Unity;

namespace Gen2Controller
{
    public class ProtocolDocumentEditor : IProtocolDocumentEditor
    {
        private ProtocolControl editor;
        private  ProtocolDocumentData data;
        private ActiproSoftware.Windows.Controls.Docking.DocumentWindow Host;
        /// <summary>
        /// Set true only while Load runs Update, selecting the full-height sizing branch.
        /// </summary>
        private bool isFirstLoad = false;
        private bool isFixedSliceWidth = false;

        public bool IsDocumentWindowHosted
        {
            get { return true; }
        }
        public void Create(ContentControl host)
        {
            if (editor == null)
            {
                editor = new ProtocolControl();
                // Ramp rates come from the RuntimeContext resolved from the shared container.
                editor.AvailableRampRates = Gen2Container.Current.Resolve<RuntimeContext>().RampRatesConfiguration.Rates;
                editor.ActionDone += new EventHandler(editor_ActionDone);
            }
            host.Content = editor;
            // The host must be a docking DocumentWindow; any other ContentControl makes this cast
            // throw InvalidCastException.
            Host = (ActiproSoftware.Windows.Controls.Docking.DocumentWindow)host;
        }

        void editor_ActionDone(object sender, EventArgs e)
        {
            data.NeedsSaving = editor.helper.IsModified;
        }

        public void Load(DocumentData dataDoc)
        {
            data = dataDoc as  ProtocolDocumentData;
            // Create must run before Load, because this dereferences the editor it builds.
            editor.CurrentProtocol = data.ThermalProtocol;
            editor.IsThumbnail = false;
            editor.IsEditMode = false;
            editor.IsFixSliceWidth = true;
            // The control starts with a fixed slice width of 200; a later Update outside Load
            // replaces the fixed-width flag with IsFixedSliceWidth, which starts false.
            editor.FixedSliceWidth = 200;
            isFirstLoad = true;
            Update();
            isFirstLoad = false;
        }

        public bool IsFixedSliceWidth 
        { 
            get
            {
                return isFixedSliceWidth;
            }
            set
            {
                if (isFixedSliceWidth != value)
                {
                    isFixedSliceWidth = value;
                    // Resizes and refreshes the control only when the value changes.
                    Update();
                }
            }
        }

        public void Update()
        {
            IDEMainWindow win = Gen2Container.Current.Resolve<IDEMainWindow>();
            if (isFirstLoad == true)
            {
                editor.Height = win.tabbedDocumentEditorHost.ActualHeight;
                editor.Width = win.tabbedDocumentEditorHost.ActualWidth;
                editor.Refresh();

            }
            else
            {
                editor.IsFixSliceWidth = IsFixedSliceWidth;
                // Example: with the tabbed host 800 high and the document window 100 high, the
                // control is 800 - 100 - 5 = 695 high.
                editor.Height = win.tabbedDocumentEditorHost.ActualHeight - Host.ActualHeight - 5;
                editor.Width = win.tabbedDocumentEditorHost.ActualWidth;
                editor.Refresh();
            }
            
        }
        public void Apply()
        {
        }
        public void Save()
        {
            // Only copies the edited protocol back to the document; writing it out happens in
            // ProtocolDocumentData.Save.
            data.ThermalProtocol = editor.CurrentProtocol;
        }

        public bool CanChangeFont
        {
            get
            {
                return false;
            }
        }

        public void IncreaseFontSize()
        {
        }

        public void DecreaseFontSize()
        {
        }

        public void SetInsertMode(bool state)
        {
            // Passes straight through to the control; GetInsertMode reads the same flag back.
            editor.IsEditMode = state;
        }

        public bool GetInsertMode()
        {
            return editor.IsEditMode;
        }

        public bool CanRedo()
        {
           return   editor.helper.CanRedo;
        }
        public bool CanUndo()
        {
            return editor.helper.CanUndo;
        }
        public void Redo()
        {
            editor.Redo();
        }
        public void Undo()
        {
            editor.Undo();
        }

        public ProtocolControl GetCurrentProtocolControl()
        {
            return editor;
        }
    }
}
