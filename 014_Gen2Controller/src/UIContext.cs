/*
 * Drives the controller's touchscreen UI. It listens to instrument, loader, pneumatic, script,
 * protocol and log-export events, and after most of them it reruns Update, which works out the one
 * visible page, the dialogs and the busy text from the current module states. Most UI changes go
 * through StartAction, which chains them into one ordered run of tasks, and each task carries its
 * work onto the dispatcher thread with a blocking Invoke. The NavigateTo methods only set
 * currentToolsState and ask for an Update; while that state is Off, the page comes from instrument
 * and script state instead. ShowPage keeps at most one page visible and matches the toolbar to it,
 * while ShowDialog and HideDialog track the open dialogs, which Shutdown closes after it detaches
 * the handlers.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using Gen2Instrument;
using Gen2Core;
using System.Collections.Generic;
using Gen2Data;
using System.Windows.Controls;
using System.Windows;
using System.Threading.Tasks;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Media.Animation;
using Microsoft.WindowsAPICodePack.ApplicationServices;
using ProtocolEditor;

namespace Gen2Controller
{
    /// <summary>
    /// The constructor stores this object as the runtime's EjectChoiceInterface, so the runtime
    /// holds a reference back to this UI through that interface.
    /// </summary>
    public class UIContext : IEjectChoice
    {
        /// <summary>
        /// Off means Update picks the page from instrument, loader and script state. Every other
        /// value maps to exactly one tools page in Update's final switch, so a new value also needs
        /// a case there, or Update shows nothing new for it.
        /// </summary>
        enum ToolsPageStates 
        { 
            Off, 
            Tools, 
            Diagnostics,
            ManageUsers,
            AddEditUser,
            Preferences,
            SelectScriptOperation,
            ProjectScriptSelection,
            ManageScripts,
            ManageProjects,
            SelectProtocolOperation,
            ManageProtocols,
            EditProtocol
        }

        /// <summary>
        /// The page ShowPage last made visible, or null after a pass that hides every page. Update
        /// and the loader and pneumatic handlers compare it by reference against the page fields.
        /// </summary>
        private UIPage currentPage;
        /// <summary>
        /// The setter assigns the field directly, so a page set here is not shown, the old one is
        /// not hidden, and the toolbar is not matched; ShowPage does all three.
        /// </summary>
        public UIPage CurrentPage
        {
            get { return currentPage; }
            set { currentPage = value; }
        }
        private RootControl root;
        public RootControl Root
        {
            get { return root; }
        }

        private Dispatcher dispatcher;
        private MainWindow mainWindow;

        private RuntimeContext runtime;

        /// <summary>
        /// While true, Update's unloaded-carrier branch leaves the current page alone. The loader
        /// handler uses it to decide whether the carrier barcode editor dialog stays open across
        /// events.
        /// </summary>
        private bool showBarcodeEditor = false;

        /// <summary>
        /// Once true, every Update pass shows the eject/load error dialog, and non-failure loader
        /// events stop closing that dialog. Neither Update nor the loader handler sets it back to
        /// false.
        /// </summary>
        private bool showBarcodeNotSupportError = false;

        public MainWindow MainWindow
        {
            get { return mainWindow; }
        }
        public RuntimeContext Runtime
        {
            get { return runtime; }
        }
        /// <summary>
        /// Passed in separately from runtime.Instrument. Update reads states from both references,
        /// and Instrument_EventTriggered reacts only when the event sender is this exact object.
        /// </summary>
        private Gen2Instrument.IGen2Instrument instrument;
        /// <summary>
        /// Read by Update and by the script and protocol manager handlers, which act on some events
        /// only while the tools area is in a given state. Only ShowTools, HideTools and the
        /// NavigateTo methods write it.
        /// </summary>
        private ToolsPageStates currentToolsState = ToolsPageStates.Off;
        UITimeContext currentTime = new UITimeContext();
        public UITimeContext CurrentTime
        {
            get { return currentTime; }
        }

        public bool ShowBarcodeEditor
        {
            get
            {
                return showBarcodeEditor;
            }
            set
            {
                lock ((object)showBarcodeEditor)
                {
                    showBarcodeEditor = value;
                }
            }
        }
        public bool ShowBarcodeNotSupportError
        {
            get
            {
                return showBarcodeNotSupportError;
            }
            set
            {
                lock ((object)showBarcodeNotSupportError)
                {
                    showBarcodeNotSupportError = value;
                }
            }
        }

        /// <summary>
        /// Every page and dialog below is created once in the constructor and reused for the life
        /// of this object. ShowPage, ShowDialog and the handlers compare these references, so
        /// replacing an instance would break those checks.
        /// </summary>
        BootPage bootPage;
        EjectLoadPage ejectLoadPage;
        ScriptSelectionPage scriptSelectionPage;
        ScriptConfirmationPage scriptConfirmationPage;
        ScriptRunningPage scriptRunningPage;
        SelfTestResultPage selfTestResultPage;
        MajorErrorPage majorErrorPage;

        ToolsPage toolsPage;
        UserManagementPage userManagementPage;
        AddEditUserPage addEditUserPage;
        DiagnosticsPage diagnosticsPage;
        PreferencesPage preferencesPage;
        ScriptManagmentPage scriptManagementPage;
        ScriptOperationPage scriptOperationPage;
        ProtocolManagmentPage protocolManagmentPage;
        /// <summary>
        /// Public, unlike the other pages. UpdateProtocolEditPage also calls its UpdateProtocol on
        /// the dispatcher thread to refresh the segment and slice being edited.
        /// </summary>
        public ProtocolEditorControlPage protocolEditorPage;
        ProtocolOperationPage protocolOperationPage;
        ProjectManagmentPage projectManagementPage;
        ProjectScriptSelctionPage projectScriptSelectionPage;

        AbortScriptConfirmationDialog abortDialog;
        ConfirmationScriptDialog confirmScriptDialog;
        CarrierBarcodeEditorDialog barcodeEditorDialog;
        SwitchUserDialog switchUserDialog;
        EjectLoadErrorDialog ejectLoadErrorDialog;
        EjectChoiceDialog ejectChoiceDialog;
        UserDeletionDialog userDeletionDialog;
        EditNumberDialog editNumberDialog;
        CalloutEditNumberDialog calloutEditNumberDialog;
        EditPasswordDialog editPasswordDialog;
        EditTextDialog editTextDialog;
        MessageDialog messageDialog;
        EditDateTimeDialog editDateTimeDialog;
        VacuumManualDialog vacuumManualDialog;
        ScriptOperationDialog scriptOperationDialog;
        SynchronizeScriptStepDialog synScriptStepDialog;
        SelfTestRunningDialog selfTestRunningDialog;
        SynchronizeProtocolStepDialog synProtocolStepDialog;
        ProtocolOperationDialog protocolOperationDialog;

        /// <summary>
        /// Bound to the Tools and Login/Logout toolbar items in the constructor. The Tools command
        /// toggles the tools area through ShowTools, and the other opens the switch-user dialog.
        /// </summary>
        DelegateCommand toolsCommand;
        DelegateCommand switchUserCommand;

        /// <summary>
        /// Order matters: the handlers are attached first, then every page and dialog is built and
        /// given this context and the runtime through Create, then the toolbar commands are wired,
        /// and last the root control receives both contexts.
        /// </summary>
        public UIContext(RuntimeContext rc, MainWindow mainWindow, IGen2Instrument instrument)
        {
            runtime = rc;
            this.mainWindow = mainWindow;
            this.root = this.mainWindow.Root;
            this.instrument = instrument;
            // From here on the runtime can reach this object as its IEjectChoice implementation.
            runtime.EjectChoiceInterface = this;
            // Every queued UI action is sent to the thread of this dispatcher, which is the root
            // control's thread.
            dispatcher = root.Dispatcher;

            // Property changes on the runtime, such as CurrentUser, update the login button text
            // and then start an Update pass.
            this.runtime.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(runtime_PropertyChanged);

            this.runtime.Instrument.EventTriggered += new EventHandler<ModuleEventArgs>(Instrument_EventTriggered);
            this.runtime.Instrument.StateChanged += new EventHandler(Instrument_StateChanged);
            this.runtime.Instrument.LoaderModule.EventTriggered += new EventHandler<LoaderModuleEventArgs>(LoaderModule_EventTriggered);
            this.runtime.Instrument.LoaderModule.StateChanged += new EventHandler(LoaderModule_StateChanged);
            this.runtime.Instrument.PneumaticModule.EventTriggered += new EventHandler<PneumaticModuleEventArgs>(PneumaticModule_EventTriggered);
            this.runtime.ScriptModule.StateChanged += new EventHandler(ScriptModule_StateChanged);
            this.runtime.ScriptModule.EventTriggered += new EventHandler<ScriptModuleEventArgs>(ScriptModule_EventTriggered);
            this.runtime.StateChanged += new EventHandler(runtime_StateChanged);
            this.runtime.ScriptManager.EventTriggered += new EventHandler<ScriptManagerEventArgs>(ScriptManager_EventTriggered);
            this.runtime.LogExportManager.EventTriggered += new EventHandler<ExportManagerEventArgs>(LogExportManager_EventTriggered);

            //Сообщения от протокола
            this.runtime.PclManager.EventTriggered += new EventHandler<ProtocolManagerEventArgs>(ProtocolManager_EventTriggered);
            this.runtime.PclManager.Refreshed += new EventHandler(PclManager_Refreshed);

            // This handler is attached to PowerManager but is not among the handlers that Shutdown
            // removes.
            PowerManager.IsMonitorOnChanged += new EventHandler(PowerManager_IsMonitorOnChanged);

            bootPage = new BootPage();
            ejectLoadPage = new EjectLoadPage();
            scriptSelectionPage = new ScriptSelectionPage();
            scriptConfirmationPage = new ScriptConfirmationPage();
            scriptRunningPage = new ScriptRunningPage();
            selfTestResultPage = new SelfTestResultPage();
            majorErrorPage = new MajorErrorPage();
            toolsPage = new ToolsPage();
            userManagementPage = new UserManagementPage();
            addEditUserPage = new AddEditUserPage();
            diagnosticsPage = new DiagnosticsPage();
            preferencesPage = new PreferencesPage();
            scriptManagementPage = new ScriptManagmentPage();
            scriptOperationPage = new ScriptOperationPage();
            protocolOperationPage = new ProtocolOperationPage();
            protocolManagmentPage = new ProtocolManagmentPage();
            protocolEditorPage = new ProtocolEditorControlPage();
            projectManagementPage = new ProjectManagmentPage();
            projectScriptSelectionPage = new ProjectScriptSelctionPage();

            abortDialog = new AbortScriptConfirmationDialog();
            confirmScriptDialog = new ConfirmationScriptDialog();
            barcodeEditorDialog = new CarrierBarcodeEditorDialog();
            switchUserDialog = new SwitchUserDialog();
            ejectLoadErrorDialog = new EjectLoadErrorDialog();
            ejectChoiceDialog = new EjectChoiceDialog();
            userDeletionDialog = new UserDeletionDialog();
            editNumberDialog = new EditNumberDialog();
            calloutEditNumberDialog = new CalloutEditNumberDialog();
            editPasswordDialog = new EditPasswordDialog();
            editTextDialog = new EditTextDialog();
            messageDialog = new MessageDialog();
            editDateTimeDialog = new EditDateTimeDialog();
            vacuumManualDialog = new VacuumManualDialog();
            scriptOperationDialog = new ScriptOperationDialog();
            synScriptStepDialog = new SynchronizeScriptStepDialog();
            selfTestRunningDialog = new SelfTestRunningDialog();
            synProtocolStepDialog = new SynchronizeProtocolStepDialog();
            protocolOperationDialog = new ProtocolOperationDialog();

            // Create runs only after every page and dialog exists, so a page's Create can already
            // refer to any other instance through this context.
            bootPage.Create(this, runtime);
            ejectLoadPage.Create(this, runtime);
            scriptSelectionPage.Create(this, runtime);
            scriptConfirmationPage.Create(this, runtime);
            scriptRunningPage.Create(this, runtime);
            toolsPage.Create(this, runtime);
            userManagementPage.Create(this, runtime);
            addEditUserPage.Create(this, runtime);
            diagnosticsPage.Create(this, runtime);
            preferencesPage.Create(this, runtime);
            scriptManagementPage.Create(this, runtime);
            scriptOperationPage.Create(this, runtime);
            protocolOperationPage.Create(this, runtime);
            protocolManagmentPage.Create(this, runtime);
            protocolEditorPage.Create(this, runtime);
            projectManagementPage.Create(this, runtime);
            projectScriptSelectionPage.Create(this, runtime);

            abortDialog.Create(this, runtime);
            confirmScriptDialog.Create(this, runtime);
            barcodeEditorDialog.Create(this, runtime);
            selfTestResultPage.Create(this, runtime);
            majorErrorPage.Create(this, runtime);
            switchUserDialog.Create(this, runtime);
            ejectLoadErrorDialog.Create(this, runtime);
            ejectChoiceDialog.Create(this, runtime);
            userDeletionDialog.Create(this, runtime);
            editNumberDialog.Create(this, runtime);
            calloutEditNumberDialog.Create(this, runtime);
            editPasswordDialog.Create(this, runtime);
            editTextDialog.Create(this, runtime);
            messageDialog.Create(this, runtime);
            editDateTimeDialog.Create(this, runtime);
            vacuumManualDialog.Create(this, runtime);
            scriptOperationDialog.Create(this, runtime);
            synScriptStepDialog.Create(this, runtime);
            selfTestRunningDialog.Create(this, runtime);
            synProtocolStepDialog.Create(this, runtime);
            protocolOperationDialog.Create(this, runtime);

            // The lambdas take no arguments, so pressing a toolbar item runs ShowTools or
            // SwitchUser without any data from the item.
            toolsCommand = new DelegateCommand(() => ShowTools());
            switchUserCommand = new DelegateCommand(() => SwitchUser());
            toolsToolbarItem.ToolCommand = toolsCommand;
            loginLogoutToolbarItem.ToolCommand = switchUserCommand;

            // adjust the main window ratio if the screen is actually 4:3 and let window stretch to fit nicely
            if (rc.HwSettings.ScreenRatioMode == 1)
            {
                // Only the height is set, and only when ScreenRatioMode is 1; any other mode
                // leaves the window at its own defined size.
                mainWindow.Height = 768;
            }

            // Called after the toolbar items have their commands, so the root control is handed a
            // context whose items are already usable.
            this.mainWindow.Root.UpdateContext(rc, this);
        }

        /// <summary>
        /// This handler only has an effect when the software setting is on. It then enables the
        /// root when the monitor reports on and disables it when off. Root.SetEnableMode is called
        /// on whatever thread raises the event, not through the dispatcher.
        /// </summary>
        void PowerManager_IsMonitorOnChanged(object sender, EventArgs e)
        {
            if (runtime.SwSettings.TurnOffLCDBackLightWhenIdle == true)   //启用自动熄灭功能
            {
                if (PowerManager.IsMonitorOn == true)
                {
                    Root.SetEnableMode(true);
                }
                else
                {
                    Root.SetEnableMode(false);
                }
            }
        }

        /// <summary>
        /// Refreshes only the protocol management page's thumbnails. It starts no Update pass, so
        /// pages and dialogs stay as they are.
        /// </summary>
        void PclManager_Refreshed(object sender, EventArgs e)
        {
            protocolManagmentPage.RefreshProtocolThumbnails();
        }
        /// <summary>
        /// The export manager's event data is ignored. Update reads LogExportManager.State itself
        /// and picks the busy text or the message from it while the diagnostics page is showing.
        /// </summary>
        void LogExportManager_EventTriggered(object sender, ExportManagerEventArgs e)
        {
            Update(sender, null);
        }
        void ScriptModule_EventTriggered(object sender, ScriptModuleEventArgs e)
        {
            Update(sender, null);
        }
        /// <summary>
        /// Routes script manager results according to where the user is in the tools area, then
        /// always starts an Update pass. The first block can change currentToolsState, for example
        /// a finished read moves it to ManageScripts, and the second block then checks the new
        /// state; the event types it matches are not read results, so a read event is never handled
        /// twice.
        /// </summary>
        void ScriptManager_EventTriggered(object sender, ScriptManagerEventArgs e)
        {
            if (currentToolsState == ToolsPageStates.SelectScriptOperation)
            {
                switch (e.Type)
                {
                    case ScriptManagerEvents.ReadScriptsDoneZero:
                        ShowMessage("No valid script found");
                        break;
                    case ScriptManagerEvents.ReadExternalScriptsDoneZero:
                        ShowMessage("No valid script found on USB drive");
                        break;
                    case ScriptManagerEvents.ReadProjectsDoneZero:
                        ShowMessage("No valid script or application found");
                        break;
                    case ScriptManagerEvents.ReadScriptsDone:
                        NavigateToScriptManagement();
                        break;
                    case ScriptManagerEvents.ReadProjectsDone:
                        // Three cases: with no projects the plain script list opens. A user with
                        // full control, or a runtime reporting orphan scripts, gets the combined
                        // project-and-script selection. Anyone else gets the project management
                        // page.
                        if (runtime.AllScriptProjects == null || runtime.AllScriptProjects.Count == 0)
                            NavigateToScriptManagement();
                        else if (runtime.CurrentUser.HasFullControl || runtime.HasOrphanScript)
                        {
                            NavigateToProjectScriptSelection();
                        }
                        else
                        {
                            NavigateToProjectManagement();
                        }
                        break;
                }
            }

            // While scripts or projects are being managed, the copy-all steps drive the
            // synchronize dialog: Copying, then Confirming or Updateing, and CopyAllScriptsDone
            // closes it and reports the result.
            if (currentToolsState == ToolsPageStates.ManageScripts || currentToolsState == ToolsPageStates.ManageProjects)
            {
                switch (e.Type)
                {
                    case ScriptManagerEvents.CopyAllScriptsNext:
                        UpdateSynScriptStepDialog(SynchronizeState.Copying);
                        break;
                    case ScriptManagerEvents.RequireConfirmation:
                        UpdateSynScriptStepDialog(SynchronizeState.Confirming);
                        break;
                    case ScriptManagerEvents.UpdateAllScripts:
                        UpdateSynScriptStepDialog(SynchronizeState.Updateing);
                        break;
                    case ScriptManagerEvents.CopyAllScriptsDone:
                        HideSynScriptStepDialog(true);
                        break;
                    case ScriptManagerEvents.DeleteScriptDone:
                        // The deletion message only appears when the manager's operation mode is
                        // Delete. The name comes from the manager's current script at the moment
                        // the event arrives.
                        if (runtime.ScriptManager.OperationMode == ScriptOperationMode.Delete)
                        {
                            ShowMessage(string.Format("Script '{0}' has been deleted", runtime.ScriptManager.CurrentScriptInfo.Script.ShortStorageReference));
                        }
                        break;
                }
            }
            // This runs for every event, including ones neither switch handles, so busy text such
            // as "Reading Scripts..." follows the manager's state.
            Update(sender, null);
        }

        /// <summary>
        /// Works the same way as the script manager handler, keyed on the protocol tools states.
        /// NavigateToProtocolManagement changes currentToolsState before the later blocks check it,
        /// but none of those blocks matches a read event, so each event is acted on at most once.
        /// </summary>
        void ProtocolManager_EventTriggered(object sender, ProtocolManagerEventArgs e)
        {
            if (currentToolsState == ToolsPageStates.SelectProtocolOperation)
            {
                switch (e.Type)
                {
                    case ProtocolManagerEvents.ReadProtocolsDoneZero:
                        ShowMessage("No valid Protocols found");
                        break;
                    case ProtocolManagerEvents.ReadProtocolsDone:
                        NavigateToProtocolManagement();
                        break;
                }
            }

            if (currentToolsState == ToolsPageStates.ManageProtocols)
            {
                switch (e.Type)
                {
                    case ProtocolManagerEvents.CopyAllProtocolsNext:
                        UpdateSynProtocolStepDialog(SynchronizeState.Copying);
                        break;
                    case ProtocolManagerEvents.RequireConfirmation:
                        UpdateSynProtocolStepDialog(SynchronizeState.Confirming);
                        break;
                    case ProtocolManagerEvents.UpdateAllProtocols:
                        UpdateSynProtocolStepDialog(SynchronizeState.Updateing);
                        break;
                    case ProtocolManagerEvents.CopyAllProtocolsDone:
                        HideSynProtocolStepDialog(true);
                        break;
                    case ProtocolManagerEvents.DeleteProtocolDone:
                        if (runtime.PclManager.OperationMode == ProtocolOperationMode.Delete)
                        {
                            ShowMessage(string.Format("Protocol '{0}' has been deleted", runtime.PclManager.CurrentProtocol.Name));
                        }
                        break;
                }
            }
            // In the editor, a save only leaves for the management page when the manager's mode is
            // Save, so other operations that raise SaveingProtocolDone keep the editor open.
            if (currentToolsState == ToolsPageStates.EditProtocol)
            {
                switch (e.Type)
                {
                    case ProtocolManagerEvents.SaveingProtocolDone:
                        if (runtime.PclManager.OperationMode == ProtocolOperationMode.Save)
                            NavigateToProtocolManagement();
                        break;
                    case ProtocolManagerEvents.ModifyingProtocol:
                        // Deleting a segment or slice refreshes the editor with the protocol's
                        // current segment and slice, which lets the page show the selection that
                        // remains after the delete.
                        if (runtime.PclManager.OperationMode == ProtocolOperationMode.DeleteSegment || runtime.PclManager.OperationMode == ProtocolOperationMode.DeleteSlice)
                        {
                            UpdateProtocolEditPage(runtime.PclManager.CurrentProtocol.CurrentSegment, runtime.PclManager.CurrentProtocol.CurrentSlice);
                        }
                        break;
                }
            }
            // Always runs, so the editor and management pages get their busy text, such as "Saving
            // Protocol..." or "Modifying Protocol...", from the manager state.
            Update(sender, null);
        }
       
        /// <summary>
        /// This toggle is not a back button. From Off it opens the tools home, and from any other
        /// state, even a deep page like EditProtocol, it returns straight to the main flow.
        /// </summary>
        public void ShowTools()
        {
            if (currentToolsState != ToolsPageStates.Off)
                currentToolsState = ToolsPageStates.Off;
            else
                currentToolsState = ToolsPageStates.Tools;
            Update(this, null);
        }
        public void HideTools()
        {
            currentToolsState = ToolsPageStates.Off;
            Update(this, null);
        }


        /// <summary>
        /// The user is passed to the page before Update runs, so when ShowPage shows or updates
        /// addEditUserPage the page already holds that user.
        /// </summary>
        public void NavigateToAddEditUser(User u)
        {
            currentToolsState = ToolsPageStates.AddEditUser;
            addEditUserPage.EditUser(u);
            Update(this, null);
        }

        /// <summary>
        /// Each NavigateTo method only sets the tools state and queues an Update. The page actually
        /// changes when that queued pass runs on the dispatcher thread, not before this method
        /// returns.
        /// </summary>
        public void NavigateToUserManagement()
        {
            currentToolsState = ToolsPageStates.ManageUsers;
            Update(this, null);
        }

        public void NavigateToDiagnostics()
        {
            currentToolsState = ToolsPageStates.Diagnostics;
            Update(this, null);
        }

        public void NavigateToTools()
        {
            currentToolsState = ToolsPageStates.Tools;
            Update(this, null);
        }

        public void NavigateToPreferences()
        {
            currentToolsState = ToolsPageStates.Preferences;
            Update(this, null);
        }
        public void NavigateToScriptManagement()
        {
            currentToolsState = ToolsPageStates.ManageScripts;
            Update(this, null);
        }

        public void NavigateToProjectManagement()
        {
            currentToolsState = ToolsPageStates.ManageProjects;
            Update(this, null);
        }
        public void NavigateToProtocolManagement()
        {
            currentToolsState = ToolsPageStates.ManageProtocols;
            Update(this, null);
        }

        public void NavigateToProtocolEditor()
        {
            currentToolsState = ToolsPageStates.EditProtocol;
            Update(this, null);
        }

        public void NavigateToSelectScriptOperation()
        {
            currentToolsState = ToolsPageStates.SelectScriptOperation;
            Update(this, null);
        }

        public void NavigateToProjectScriptSelection()
        {
            currentToolsState = ToolsPageStates.ProjectScriptSelection;
            Update(this, null);
        }
        public void NavigateToSelectProtocolOperation()
        {
            currentToolsState = ToolsPageStates.SelectProtocolOperation;
            Update(this, null);
        }

        /// <summary>
        /// Shows the number editor through the action queue. The title, the optional start value,
        /// the bounds minv and maxv, and the callback are handed to the dialog before it is shown,
        /// all on the dispatcher thread.
        /// </summary>
        public void EditNumber(string title, bool floating, double? v, Action<double> okAction,double minv,double maxv)
        {
            // StartAction puts this after every UI action queued earlier, and Invoke blocks that
            // queued task until the dialog work on the UI thread has finished.
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        editNumberDialog.EditNumber(title, floating, v, okAction,minv,maxv);
                        ShowDialog(editNumberDialog);
                    }));
            });
        }

        public void CalloutEditNumber(string title, bool floating, double? v, FrameworkElement element, Action<double> okAction)
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        calloutEditNumberDialog.EditNumber(title, floating, v, element, okAction);
                        ShowDialog(calloutEditNumberDialog);
                    }));
            });
        }

        public void EditPassword(string title, Action<string> okAction)
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        editPasswordDialog.EditPassword(title, okAction);
                        ShowDialog(editPasswordDialog);
                    }));
            });
        }

        /// <summary>
        /// Hides go through the same queue as shows, so a hide called right after a show always
        /// runs after it.
        /// </summary>
        public void HideEditNumberDialog()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        HideDialog(editNumberDialog);
                    }));
            });
        }

        public void HideCalloutEditNumberDialog()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        HideDialog(calloutEditNumberDialog);
                    }));
            });
        }

        public void HideEditPasswordDialog()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        HideDialog(editPasswordDialog);
                    }));
            });
        }

        public void EditText(string title, string text, Action<string> okAction)
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        editTextDialog.EditText(title, text, okAction);
                        ShowDialog(editTextDialog);
                    }));
            });
        }

        public void HideEditTextDialog()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        HideDialog(editTextDialog);
                    }));
            });
        }

        /// <summary>
        /// The date-time dialog gets no arguments here, so whatever it shows comes from the dialog
        /// itself.
        /// </summary>
        public void EditDateTime()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                {
                    ShowDialog(editDateTimeDialog);
                }));
            });
        }

        public void HideEditDateTimeDialog()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                {
                    HideDialog(editDateTimeDialog);
                }));
            });
        }

        /// <summary>
        /// Opens the switch-user dialog. Update also closes this dialog on any pass where
        /// isMainInterface stays true, so it stays open only on pages that set that flag to false.
        /// </summary>
        public void SwitchUser()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        ShowDialog(switchUserDialog);
                    }));
            });
        }

        public void HideUser()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        HideDialog(switchUserDialog);
                    }));
            });
        }

        /// <summary>
        /// The dialog is closed before CurrentUser changes. The change raises PropertyChanged,
        /// which sets the toolbar text back to "Login" and starts another Update pass.
        /// </summary>
        public void LogoutUser()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        HideDialog(switchUserDialog);
                        runtime.CurrentUser = User.NullUser;
                    }));
            });
        }

        /// <summary>
        /// Sets the chosen user after closing the dialog. The PropertyChanged handler then shows
        /// "Logout" on the toolbar for any user other than User.NullUser.
        /// </summary>
        public void LoginUser(User user)
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        HideDialog(switchUserDialog);
                        runtime.CurrentUser = user;
                    }));
            });
        }

        public void HideEjectLoadErrorDialog()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        HideDialog(ejectLoadErrorDialog);
                    }));
            });
        }

        public void HideEjectChoiceDialog()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        HideDialog(ejectChoiceDialog);
                    }));
            });
        }

        public void HideUserDeletionDialog()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        HideDialog(userDeletionDialog);
                    }));
            });
        }

        public void ShowUserDeletionDialog(User user)
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        userDeletionDialog.AskUser(user);
                        ShowDialog(userDeletionDialog);
                    }));
            });
        }

        /// <summary>
        /// After closing, a Refresh-mode operation reports the number copied, for example "Total 12
        /// scripts have been copied" when TotalScripts is 12.
        /// </summary>
        public void HideScriptOperationDialog()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        HideDialog(scriptOperationDialog);
                        if (Runtime.ScriptManager.OperationMode == ScriptOperationMode.Refresh)
                            ShowMessage(string.Format("Total {0} scripts have been copied", runtime.ScriptManager.TotalScripts));

                    }));
            });
        }

        public void ShowScriptOperationDialog(ScriptInformation script)
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                {
                    scriptOperationDialog.AskScript(script);
                    ShowDialog(scriptOperationDialog);
                }));
            });
        }

        /// <summary>
        /// The dialog is put back to the non state before it closes, so it does not show a stale
        /// step the next time it opens. The outcome message only appears when isdone is true;
        /// Update passes false on an IO error.
        /// </summary>
        public void HideSynScriptStepDialog(bool isdone)
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                {
                    synScriptStepDialog.Update(SynchronizeState.non);
                    HideDialog(synScriptStepDialog);
                    if (isdone)
                    {
                        // When the copy brought in new chip types, the operation dialog opens with
                        // a null script instead of the count message.
                        if (Runtime.ScriptManager.NewChipTypes != null && Runtime.ScriptManager.NewChipTypes.Count > 0)
                            ShowScriptOperationDialog(null);
                        else
                            ShowMessage(string.Format("Total {0} scripts have been copied", runtime.ScriptManager.TotalScripts));
                    }
                }));
            });
        }

        public void ShowSynScriptStepDialog()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                {
                    ShowDialog(synScriptStepDialog);
                }));
            });
        }

        public void ShowScriptIoError()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                {
                    ShowError(Runtime.ScriptManager.LastError);
                }));
            });
        }

        /// <summary>
        /// Sets the step and then shows the dialog. If it is already open, ShowDialog does nothing,
        /// but the step has still been updated, so each copy event moves the open dialog forward.
        /// </summary>
        public void UpdateSynScriptStepDialog(SynchronizeState state)
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                {
                    synScriptStepDialog.Update(state);
                    ShowDialog(synScriptStepDialog);
                }));
            });
        }

        //Protocol 相关函式--------------
        public void HideProtocolOperationDialog()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                {
                    HideDialog(protocolOperationDialog);
                }));
            });
        }

        /// <summary>
        /// A null arg picks the one-argument AskProtocol overload; otherwise the confirmation
        /// arguments are passed along with the protocol.
        /// </summary>
        public void ShowProtocolOperationDialog( Protocol pcl, ProtocolOperateConfirmEventArgs arg=null)
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                {
                    if (arg == null)
                    {
                        protocolOperationDialog.AskProtocol(pcl);
                    }
                    else
                    {
                        protocolOperationDialog.AskProtocol(pcl,arg);
                    }
                        

                    ShowDialog(protocolOperationDialog);
                }));
            });
        }

        /// <summary>
        /// Same as the script version, but without the new chip type check: a finished copy always
        /// reports TotalProtocols.
        /// </summary>
        public void HideSynProtocolStepDialog( bool isdone)
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                {
                    synProtocolStepDialog.Update(SynchronizeState.non);
                    HideDialog(synProtocolStepDialog);
                    if (isdone)
                    {
                        ShowMessage(string.Format("Total {0} protocols have been copied",  runtime.PclManager.TotalProtocols));
                    }
                }));
            });
        }

        public void ShowSynProtocolStepDialog()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                {
                    ShowDialog(synProtocolStepDialog);
                }));
            });
        }

        public void ShowProtocolIoError()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                {
                    ShowError(Runtime.PclManager.LastError);
                }));
            });
        }

        public void UpdateSynProtocolStepDialog(SynchronizeState state)
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                {
                    synProtocolStepDialog.Update(state);
                    ShowDialog(synProtocolStepDialog);
                }));
            });
        }

        /// <summary>
        /// Only refreshes the editor page's content; it does not switch pages or change
        /// currentToolsState.
        /// </summary>
        public void UpdateProtocolEditPage(ProtocolSegmentInfo seg, ProtocolSliceInfo slice)
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                {
                    protocolEditorPage.UpdateProtocol(this, seg, slice);
                }));
            });
        }

        /// <summary>
        /// Opens the eject choice dialog through the action queue. Update closes it again on any
        /// pass where the instrument is starting up, calibrating or failed.
        /// </summary>
        public void AskEjectChoice()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        ShowDialog(ejectChoiceDialog);
                    }));
            });
        }

        public void HideVacuumManualDialog()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        HideDialog(vacuumManualDialog);
                    }));
            });
        }

        public void ShowSelfTestRunningDialog()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                {
                    ShowDialog(selfTestRunningDialog);
                }));
            });
        }
        public void HideSelfTestRunningDialog()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                {
                    HideDialog(selfTestRunningDialog);
                }));
            });
        }

        /// <summary>
        /// Unlike most methods here, this does not use StartAction. It blocks the caller until the
        /// UI thread has copied the root control's dialog status into runtime.HasDialog, so the
        /// value is current when it returns.
        /// </summary>
        public void StillShowingDialog()
        {
            dispatcher.Invoke(new Action(() =>
                {
                    runtime.HasDialog = root.StillShowingDialog();
                }));
        }

        /// <summary>
        /// The toolbar items the current page needs. ShowPage rebuilds this collection in place, so
        /// bindings to the collection stay valid.
        /// </summary>
        private ObservableCollectionEx<ToolbarItem> activeToolbarItems = new ObservableCollectionEx<ToolbarItem>();
        public ObservableCollectionEx<ToolbarItem> ActiveToolbarItems
        {
            get { return activeToolbarItems; }
        }

        /// <summary>
        /// Its command is set in the constructor. The title stays "Tools".
        /// </summary>
        ToolbarItem toolsToolbarItem = new ToolbarItem { Title = "Tools" };
        public ToolbarItem ToolsToolbarItem { get { return toolsToolbarItem; } }

        /// <summary>
        /// Its title switches between "Login" and "Logout" in runtime_PropertyChanged according to
        /// whether CurrentUser is User.NullUser.
        /// </summary>
        ToolbarItem loginLogoutToolbarItem = new ToolbarItem { Title = "Login" };
        public ToolbarItem LoginLogoutToolbarItem { get { return loginLogoutToolbarItem; } }


        void runtime_StateChanged(object sender, EventArgs e)
        {
            Update(sender, null);
        }

        void ScriptModule_StateChanged(object sender, EventArgs e)
        {
            Update(sender, null);
        }

        /// <summary>
        /// Shows the boot page directly, without an Update pass. Later state events then decide
        /// which pages follow.
        /// </summary>
        public void Startup()
        {
            this.ShowPage(bootPage);



        }

        /// <summary>
        /// Each -= builds a new delegate for the same method and target, and that equals the one
        /// attached in the constructor, so the handler is removed.
        /// </summary>
        public void Shutdown()
        {
            this.runtime.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(runtime_PropertyChanged);
            this.runtime.Instrument.EventTriggered -= new EventHandler<ModuleEventArgs>(Instrument_EventTriggered);
            this.runtime.Instrument.StateChanged -= new EventHandler(Instrument_StateChanged);
            this.runtime.Instrument.LoaderModule.EventTriggered -= new EventHandler<LoaderModuleEventArgs>(LoaderModule_EventTriggered);
            this.runtime.Instrument.LoaderModule.StateChanged -= new EventHandler(LoaderModule_StateChanged);
            this.runtime.Instrument.PneumaticModule.EventTriggered -= new EventHandler<PneumaticModuleEventArgs>(PneumaticModule_EventTriggered);
            this.runtime.ScriptModule.StateChanged -= new EventHandler(ScriptModule_StateChanged);
            this.runtime.ScriptModule.EventTriggered -= new EventHandler<ScriptModuleEventArgs>(ScriptModule_EventTriggered);
            this.runtime.StateChanged -= new EventHandler(runtime_StateChanged);
            this.runtime.ScriptManager.EventTriggered -= new EventHandler<ScriptManagerEventArgs>(ScriptManager_EventTriggered);
            this.runtime.LogExportManager.EventTriggered -= new EventHandler<ExportManagerEventArgs>(LogExportManager_EventTriggered);
            this.runtime.PclManager.EventTriggered -= new EventHandler<ProtocolManagerEventArgs>(ProtocolManager_EventTriggered);
            this.runtime.PclManager.Refreshed -= new EventHandler(PclManager_Refreshed);

            // ToArray copies the list first because HideDialog removes entries from dialogShowing
            // while this loop runs. These hides are called directly, not through the action queue.
            foreach (var dialog in dialogShowing.ToArray())
                HideDialog(dialog);
        }

        /// <summary>
        /// Recomputes the whole UI from the current states. It runs on the dispatcher thread in
        /// queue order, and the first matching branch picks the page. Then a second chain picks the
        /// busy text for that page, and a closing block sets the dialogs. The sender and
        /// propertyName arguments are not read.
        /// </summary>
        private void Update(object sender, string propertyName)
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                {
                    // These flags collect what the page branch decided. The dialog block at the
                    // end uses them, so each pass sets the abort and delay dialogs from scratch.
                    bool showAbortDialog = false;
                    bool showDelayDialog = false;
                    // Pages that set this to false (selection, eject/load, self-test result and
                    // all tools pages) keep the switch-user dialog open. Any pass that leaves it
                    // true closes that dialog.
                    bool isMainInterface = true;
                    bool showEject = false;

                    // During startup or self-calibration, only the major error page may show.
                    // Without a major error, ShowPage(null) hides any page and clears the toolbar.
                    if (instrument.State == Gen2InstrumentStates.Startup || instrument.State == Gen2InstrumentStates.SelfCalibrating)
                    {
                        showEject = true;

                        if (runtime.HasMajorError)
                            ShowPage(majorErrorPage);
                        else
                            ShowPage(null);

                    }
                    else if (instrument.State == Gen2InstrumentStates.Failed ||
                            instrument.LoaderModule.State == LoaderModuleStates.FailedMoving ||
                            instrument.PneumaticModule.State == PneumaticModuleStates.Failed ||
                            instrument.ThermalModule.State == ThermocyclerModuleStates.FailedUnknown)
                    {
                        showEject = true;
                        // The flag is set here and Update never clears it. A later Startup or
                        // SelfCalibrating pass therefore still lands on majorErrorPage, even after
                        // the failing module state has gone.
                        runtime.HasMajorError = true;
                        ShowPage(majorErrorPage);
                    }
                    else if (instrument.State == Gen2InstrumentStates.Connecting || runtime.State == RuntimeContextStates.Booting || runtime.State == RuntimeContextStates.BootingRunningSelfTest)
                    {
                        // The check skips the ShowPage call when the boot page is already current,
                        // so that call does not also run the page's Update. FadeIn runs on every
                        // pass through this branch.
                        if (currentPage != bootPage)
                            ShowPage(bootPage);
                        bootPage.FadeIn();
                    }
                    else if (runtime.State == RuntimeContextStates.SelfTestCompletedWithErrors)
                    {
                        // The running dialog is closed through the action queue, so it closes
                        // after this pass, which puts the result page up straight away.
                        if (runtime.ShowSelfTestingRunning == false)
                        {
                            HideSelfTestRunningDialog();
                        }

                        ShowPage(selfTestResultPage);
                        isMainInterface = false;
                    }
                    else if (runtime.State == RuntimeContextStates.RunningSelfTest)
                    {
                        // Only the dialog is shown; the page stays as it was. The closing check on
                        // ShowSelfTestingRunning can queue a hide in the same pass if the runtime
                        // has already cleared that flag.
                        ShowSelfTestRunningDialog();
                    }
                    else if (currentToolsState == ToolsPageStates.Off)
                    {
                        // A loaded carrier with the loader idle or opening to eject it: the page is
                        // chosen among selection, confirmation and running. While the loader is
                        // still opening, the page is left unchanged.
                        if (instrument.LoaderModule.IsLoaded && (instrument.LoaderModule.State == LoaderModuleStates.IdleOpen || instrument.LoaderModule.State == LoaderModuleStates.Opening))
                        {
                            // Idle and Simulating both count as "not started". Any other script
                            // state means a run is in progress and the running page takes over.
                            if (runtime.ScriptModule.State == ScriptModuleStates.Idle || runtime.ScriptModule.State == ScriptModuleStates.Simulating)
                            {
                                // While the loader is opening, nothing is decided, so the page
                                // chosen before the carrier was ejected stays up until the loader
                                // is idle.
                                if (instrument.LoaderModule.State != LoaderModuleStates.Opening)
                                {
                                    if (runtime.SelectedScript == null)
                                    {
                                        ShowPage(scriptSelectionPage);
                                        isMainInterface = false;
                                    }
                                    else
                                    {
                                        // While the script is being simulated, only the busy text
                                        // changes. The busy block below leaves "VALIDATING..." in
                                        // place, because it skips its status changes while
                                        // IsSimulating is true.
                                        if (runtime.ScriptModule.IsSimulating)
                                        {
                                            root.ShowBusyStatus("VALIDATING...");
                                        }
                                        else
                                        {
                                            // The confirmation page only appears once the selected
                                            // script has been simulated. A script that was never
                                            // simulated and is not simulating leaves the page
                                            // unchanged.
                                            if (runtime.SelectedScript.Script.HasBeenSimulated)
                                            {
                                                root.HideBusyStatus();
                                                ShowPage(scriptConfirmationPage);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A running, pausing or aborting script keeps the running page up.
                                // The runtime flags then decide whether the abort and
                                // reschedule-delay dialogs show in this pass.
                                ShowPage(scriptRunningPage);

                                if (runtime.AskAbortScriptConfirmation)
                                    showAbortDialog = true;
                                if (runtime.DisplayRescheduleDelay)
                                    showDelayDialog = true;
                            }
                        }
                        else
                        {
                            // While the barcode editor is active, this branch changes nothing, so
                            // loading or ejecting does not replace the page behind the editor
                            // dialog.
                            if (showBarcodeEditor == false)
                            {
                                if (runtime.ScriptModule.State == ScriptModuleStates.Idle)
                                {
                                    ShowPage(ejectLoadPage);
                                    isMainInterface = false;
                                }
                                else
                                {
                                    ShowPage(scriptRunningPage);

                                    if (runtime.AskAbortScriptConfirmation)
                                        showAbortDialog = true;
                                    if (runtime.DisplayRescheduleDelay)
                                        showDelayDialog = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Tools pages never take the main-flow dialogs, so the abort and delay
                        // dialogs close on these passes. Off needs no case because the branch
                        // above handles it.
                        isMainInterface = false;
                        switch (currentToolsState)
                        {
                            case ToolsPageStates.ManageUsers:
                                ShowPage(userManagementPage);
                                break;
                            case ToolsPageStates.AddEditUser:
                                ShowPage(addEditUserPage);
                                break;
                            case ToolsPageStates.Diagnostics:
                                ShowPage(diagnosticsPage);
                                break;
                            case ToolsPageStates.Preferences:
                                ShowPage(preferencesPage);
                                break;
                            case ToolsPageStates.Tools:
                                ShowPage(toolsPage);
                                break;
                            case ToolsPageStates.SelectScriptOperation:
                                ShowPage(scriptOperationPage);
                                break;
                            case ToolsPageStates.ProjectScriptSelection:
                                ShowPage(projectScriptSelectionPage);
                                break;
                            case ToolsPageStates.SelectProtocolOperation:
                                ShowPage(protocolOperationPage);
                                break;
                            case ToolsPageStates.ManageScripts:
                                ShowPage(scriptManagementPage);
                                break;
                            case ToolsPageStates.ManageProtocols:
                                ShowPage(protocolManagmentPage);
                                break;
                            case ToolsPageStates.EditProtocol:
                                ShowPage(protocolEditorPage);
                                break;
                            case ToolsPageStates.ManageProjects:
                                ShowPage(projectManagementPage);
                                break;
                        }
                    }

                    // Busy text for the carrier pages is only worked out when the instrument is
                    // Ready. Otherwise these pages fall through to the final else, which hides the
                    // busy status.
                    if (runtime.Instrument.State == Gen2InstrumentStates.Ready &&
                        (currentPage == ejectLoadPage ||
                         currentPage == scriptRunningPage ||
                         currentPage == scriptSelectionPage))
                    {
                        // With no script actively running, loader motion decides the text. For
                        // example, a Closing loader that is retracting shows "CLOSING...", and one
                        // that is not shows "LOADING...".
                        if (runtime.ScriptModule.State != ScriptModuleStates.Running &&
                            runtime.ScriptModule.State != ScriptModuleStates.Resuming &&
                            runtime.ScriptModule.State != ScriptModuleStates.Pausing &&
                            runtime.ScriptModule.State != ScriptModuleStates.Aborting)
                        {
                            if (runtime.Instrument.LoaderModule.State == LoaderModuleStates.Opening)
                            {
                                root.ShowBusyStatus("OPENING...");
                            }
                            else if (runtime.Instrument.LoaderModule.State == LoaderModuleStates.Closing)
                            {
                                if (runtime.Instrument.LoaderModule.IsRetracting)
                                    root.ShowBusyStatus("CLOSING...");
                                else
                                    root.ShowBusyStatus("LOADING...");
                            }
                            else if (runtime.Instrument.LoaderModule.State == LoaderModuleStates.ManualMoving)
                            {
                                // Manual loader movement opens the vacuum dialog instead of busy
                                // text. The dialog is not closed anywhere in Update, so closing it
                                // depends on HideVacuumManualDialog.
                                ShowDialog(vacuumManualDialog);
                            }
                            else
                            {
                                // Skipped while simulating, so the "VALIDATING..." text set by the
                                // page branch stays until simulation ends.
                                if (!runtime.ScriptModule.IsSimulating)
                                {
                                    if (runtime.ScriptManager.State == ScriptManagerState.Reading)
                                    {
                                        root.ShowBusyStatus("Refreshing Scripts...");
                                    }
                                    else
                                    {
                                        root.HideBusyStatus();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // During a run, loader motion text is not shown; only a script refresh
                            // can take over the busy status.
                            if (!runtime.ScriptModule.IsSimulating)
                            {
                                if (runtime.ScriptManager.State == ScriptManagerState.Reading)
                                {
                                    root.ShowBusyStatus("Refreshing Scripts...");
                                }
                                else
                                    root.HideBusyStatus();
                            }
                        }
                    }
                    else if (currentPage == scriptConfirmationPage)
                    {
                        // The confirmation page shows its own busy indicator while simulation
                        // runs, instead of the root's status text.
                        scriptConfirmationPage.ShowBusy(runtime.ScriptModule.IsSimulating);
                    }
                    else if (currentPage == scriptOperationPage ||
                            currentPage == scriptManagementPage ||
                            currentPage == projectScriptSelectionPage)
                    {
                        // On the script tools pages, the busy text follows the script manager.
                        // Reading shows text only for a plain Read operation, so reads started by
                        // other modes show no text here.
                        switch (runtime.ScriptManager.State)
                        {
                            case ScriptManagerState.Reading:
                                if (runtime.ScriptManager.OperationMode == ScriptOperationMode.Read)
                                    root.ShowBusyStatus("Reading Scripts...");
                                break;
                            case ScriptManagerState.Deleting:
                                root.ShowBusyStatus("Deleting Script...");
                                break;
                            case ScriptManagerState.Adding:
                                root.ShowBusyStatus("Copying Script...");
                                break;
                            case ScriptManagerState.CopyingAll:
                                // Copy-all opens the synchronize dialog; the manager events then
                                // move it through its steps.
                                ShowSynScriptStepDialog();
                                break;
                            case ScriptManagerState.IOError:
                                {
                                    HideSynScriptStepDialog(false);
                                    root.HideBusyStatus();
                                    ShowScriptIoError();
                                    // Setting the state back to Ready makes the error show once.
                                    // Without it, every later pass would find IOError again and
                                    // queue another error and another dialog hide.
                                    runtime.ScriptManager.State = ScriptManagerState.Ready;
                                }
                                break;
                            default:
                                root.HideBusyStatus();
                                break;
                        }
                    }
                    else if (currentPage == protocolOperationPage || currentPage == protocolManagmentPage || currentPage == protocolEditorPage)
                    {
                        switch (runtime.PclManager.State)
                        {
                            // Copy-all deliberately changes nothing, which leaves the synchronize
                            // dialog driven only by the protocol manager events.
                            case ProtocolManagerState.CopyingAll:
                                break;
                            case ProtocolManagerState.Reading:
                                if (runtime.PclManager.OperationMode == ProtocolOperationMode.Read)
                                    root.ShowBusyStatus("Loading Protocol...");
                                break;
                            case ProtocolManagerState.Deleting:
                                root.ShowBusyStatus("Deleting Protocol...");
                                break;
                            case ProtocolManagerState.Saving:
                                root.ShowBusyStatus("Saving Protocol...");
                                break;
                            case ProtocolManagerState.Modifying:
                                root.ShowBusyStatus("Modifying Protocol...");
                                break;
                            case ProtocolManagerState.IOError:
                                {
                                    root.HideBusyStatus();
                                    // Unlike the script branch, a protocol IO error only clears
                                    // the busy text and sets the state back to Ready; no error is
                                    // shown from here.
                                    runtime.PclManager.State = ProtocolManagerState.Ready;
                                }
                                break;
                            default:
                                root.HideBusyStatus();
                                break;
                        }

                    }
                    else if (currentPage == diagnosticsPage)
                    {
                        // Each finished or failed export shows one message and then sets the state
                        // back to None. This stops later passes from showing the same message
                        // again and returns the status to the default branch.
                        switch (runtime.LogExportManager.State)
                        {
                            case ExportState.ExportingLog:
                                root.ShowBusyStatus("Exporting log...");
                                break;
                            case ExportState.GeneratingKey:
                                root.ShowBusyStatus("Generating System Key...");
                                break;
                            case ExportState.ExportLogError:
                                root.HideBusyStatus();
                                ShowError("Unable to export log to a removable storage device. Please make sure a USB drive or equivalent is properly inserted, writeable and not full.");
                                runtime.LogExportManager.State = ExportState.None;
                                break;
                            case ExportState.GenerateKeyError:
                                root.HideBusyStatus();
                                ShowError("Unable to create key file to a removable storage device. Please make sure a USB drive or equivalent is properly inserted, writeable and not full.");
                                runtime.LogExportManager.State = ExportState.None;
                                break;
                            case ExportState.CompletedExportingLog:
                                root.HideBusyStatus();
                                ShowMessage("The log was succesfully exported to a removable storage device.");
                                runtime.LogExportManager.State = ExportState.None;
                                break;
                            case ExportState.CompletedGeneratingKey:
                                root.HideBusyStatus();
                                string message;
                                // New and Update get their own success text. Any other key state
                                // is reported as a key that already exists in the file.
                                switch (runtime.LogExportManager.UpdateKey)
                                {
                                    case SystemKeyFileState.New:
                                        message = "The system key file was succesfully generated at a removable storage device.";
                                        break;
                                    case SystemKeyFileState.Update:
                                        message = "The system key file was succesfully updated at a removable storage device.";
                                        break;
                                    default:
                                        message = "The system key already exists in curent system key file";
                                        break;
                                }

                                ShowMessage(message);
                                runtime.LogExportManager.State = ExportState.None;
                                break;
                            default:
                                root.HideBusyStatus();
                                break;
                        }
                    }
                    else
                    {
                        root.HideBusyStatus();
                    }


                    // Because each dialog is hidden whenever its flag was not set in this pass,
                    // the abort and delay dialogs follow the runtime flags, and they close as soon
                    // as the running page branch is not taken.
                    if (showAbortDialog)
                        ShowDialog(abortDialog);
                    else
                        HideDialog(abortDialog);
                    if (showDelayDialog)
                        ShowDialog(confirmScriptDialog);
                    else
                        HideDialog(confirmScriptDialog);

                    if (isMainInterface == true)
                    {
                        HideDialog(switchUserDialog);
                    }

                    // Only shows and never hides. While the flag stays true, every pass brings the
                    // error dialog back if it was closed.
                    if (showBarcodeNotSupportError)
                        ShowDialog(ejectLoadErrorDialog);
                    
                    // After startup, calibration or failure, the carrier dialogs are queued to
                    // close. The busy text is cleared right away, before those queued hides run.
                    if (showEject)
                    {
                        HideEjectLoadErrorDialog();
                        HideEjectChoiceDialog();
                        HideUserDeletionDialog();
                        root.HideBusyStatus();
                    }

                    // Runs at the end of every pass, so the self-test dialog closes once the
                    // runtime stops flagging it as running, whatever page was chosen.
                    if (runtime.ShowSelfTestingRunning == false)
                    {
                        HideSelfTestRunningDialog();
                    }
                }));
            });
        }

        /// <summary>
        /// Every property change triggers an Update pass with its name. Only CurrentUser does more,
        /// by switching the toolbar's login text first.
        /// </summary>
        void runtime_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentUser")
            {
                // Compared by reference with User.NullUser, which LogoutUser sets, so any real
                // user turns the item into "Logout".
                if (runtime.CurrentUser != User.NullUser)
                    loginLogoutToolbarItem.Title = "Logout";
                else
                    loginLogoutToolbarItem.Title = "Login";
            }
            Update(sender, e.PropertyName);
        }

        void Instrument_StateChanged(object sender, EventArgs e)
        {

            Update(sender, null);
        }

        /// <summary>
        /// The whole handler runs through the action queue on the dispatcher thread. Failure events
        /// decide which carrier dialog appears: the barcode editor, the eject/load error dialog, or
        /// nothing. Other events make the dialogs match the two barcode flags.
        /// </summary>
        void LoaderModule_EventTriggered(object sender, LoaderModuleEventArgs e)
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        // Only failures to unlock, lock or move the loader count as errors here;
                        // every other loader event goes to the else branch.
                        if (e.Type == LoaderModuleEvents.FailedUnlocking ||
                            e.Type == LoaderModuleEvents.FailedLocking ||
                            e.Type == LoaderModuleEvents.FailedMoving)
                        {
                            // A failure without an active barcode edit first closes any editor
                            // dialog left open.
                            if (!showBarcodeEditor)
                            {
                                HideDialog(barcodeEditorDialog);
                            }
                            if (currentPage == ejectLoadPage ||
                              currentPage == scriptSelectionPage ||
                              currentPage == scriptRunningPage)
                            {
                                // A missing barcode starts the editor instead of showing an error.
                                // Setting the flag also keeps Update's unloaded-carrier branch
                                // from replacing the page.
                                if (e.Error.Exception is MissingBarcodeLoadException)
                                {
                                    showBarcodeEditor = true;
                                    ShowDialog(barcodeEditorDialog);
                                }
                                else
                                {
                                    // An unsupported barcode sets the flag through the property.
                                    // From then on every Update pass brings back the error dialog,
                                    // and later non-failure events no longer close it.
                                    if (e.Error.Exception is NotSupportedBarcodeLoadException)
                                    {
                                        ShowBarcodeNotSupportError=true;
                                    }
                                    else
                                    {
                                        // For any other failure, an active barcode edit ends: the
                                        // flag is cleared and the editor closes before the error
                                        // appears.
                                        if (showBarcodeEditor)
                                        {
                                            showBarcodeEditor = false;
                                            HideDialog(barcodeEditorDialog);
                                        }
                                    }
                                    // Reached for both the unsupported barcode case and other
                                    // failures; the missing barcode case shows no error dialog.
                                    ejectLoadErrorDialog.ShowError(e.Error);
                                    ShowDialog(ejectLoadErrorDialog);

                                }

                            }
                            else
                            {
                                // Off the carrier pages, the error goes to
                                // ShowError(ErrorDescription), which returns without showing
                                // anything.
                                ShowError(e.Error);
                            }

                        }
                        else
                        {
                            // On non-failure events, the editor dialog follows the flag, so a
                            // missing-barcode edit stays open until something clears
                            // showBarcodeEditor.
                            if (showBarcodeEditor)
                            {
                                ShowDialog(barcodeEditorDialog);
                            }
                            else
                            {
                                HideDialog(barcodeEditorDialog);
                            }

                            // The error dialog closes on the next normal loader event, unless the
                            // unsupported barcode flag is set.
                            if (!showBarcodeNotSupportError)
                            {
                                HideEjectLoadErrorDialog();
                            }
                        }
                    }));
            });
        }

        void LoaderModule_StateChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Only a low vacuum failure shown while a carrier page is current produces a message. It
        /// uses the string overload of ShowError, so the description appears in the shared message
        /// dialog.
        /// </summary>
        void PneumaticModule_EventTriggered(object sender, PneumaticModuleEventArgs e)
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        if (e.Type == PneumaticModuleEvents.FailedLowVacuum)
                        {
                            if (currentPage == ejectLoadPage ||
                                                currentPage == scriptSelectionPage ||
                                                currentPage == scriptRunningPage)
                            {
                                ShowError(e.Description);
                            }
                        }
                    }));
            });
        }

        /// <summary>
        /// Reacts only to events the instrument raises itself, and only to UserInputStart. No
        /// Update pass follows.
        /// </summary>
        void Instrument_EventTriggered(object sender, ModuleEventArgs e)
        {
            if (sender == instrument)
            {
                InstrumentEventArgs ie = e as InstrumentEventArgs;

                if (ie.Type == Gen2InstrumentEvents.UserInputStart)
                {

                    StartAction(() =>
                    {
                        dispatcher.Invoke(new Action(() =>
                            {
                                // Each step moves the pointer by one pixel and straight back, so
                                // after five rounds the pointer is where it started.
                                for (int i = 0; i < 5; i++)
                                {
                                    VirtualMouse.Move(1, 1);
                                    VirtualMouse.Move(-1, -1);
                                }
                            }));
                    });
                }
            }
        }

        /// <summary>
        /// Returns at once, so any ErrorDescription passed here, such as loader failures that
        /// happen while no carrier page is showing, produces no dialog.
        /// </summary>
        public void ShowError(Gen2Instrument.ErrorDescription error)
        {
            // china:忽略弹出错误但界面中继续显示并激活
            return;
        }

        /// <summary>
        /// Errors and messages share one messageDialog. The text is passed to it before ShowDialog,
        /// which does nothing if the dialog is already open.
        /// </summary>
        public void ShowError(string message)
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        messageDialog.ShowError(null, message);
                        ShowDialog(messageDialog);
                    }));
            });
        }

        public void ShowMessage(string message)
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        messageDialog.ShowMessage(null, message);
                        ShowDialog(messageDialog);
                    }));
            });
        }

        public void HideMessage()
        {
            StartAction(() =>
            {
                dispatcher.Invoke(new Action(() =>
                    {
                        HideDialog(messageDialog);
                    }));
            });
        }

        public void ShowMessage(object data)
        {

        }

        public void ShowConfirmationMessage(string message, object data = null)
        {

        }

        List<UIDialog> dialogShowing = new List<UIDialog>();
        /// <summary>
        /// Shows a dialog only if it is not already showing and records it in dialogShowing for
        /// Shutdown. The lock covers both the list and the Show call, and Contains stops a dialog
        /// from being added twice.
        /// </summary>
        public void ShowDialog(UIDialog dialog)
        {
            lock (dialogShowing)
            {
                // Because of this check, repeated show requests from successive Update passes call
                // Show only once.
                if (!dialog.IsShowing)
                {
                    if (!dialogShowing.Contains(dialog))
                        dialogShowing.Add(dialog);

                    dialog.Show(this, runtime);


                }
            }
        }

        /// <summary>
        /// The mirror of ShowDialog. A dialog that is not showing is left alone and stays in the
        /// list if it is there, so only dialogs that actually close are removed.
        /// </summary>
        public void HideDialog(UIDialog dialog)
        {
            lock (dialogShowing)
            {
                if (dialog.IsShowing)
                {

                    dialog.Hide(this, runtime);

                    if (dialogShowing.Contains(dialog))
                        dialogShowing.Remove(dialog);
                }
            }
        }

        /// <summary>
        /// Guards the page switch and the toolbar matching. Update is the usual caller, but
        /// ShowPage is public.
        /// </summary>
        object showPageToken = new object();
        /// <summary>
        /// Hides the old page, shows the new one and matches activeToolbarItems to its
        /// RequiredToolbarItems. Passing the current page again only calls its Update, and null
        /// hides the current page and empties the toolbar.
        /// </summary>
        public void ShowPage(UIPage page)
        {
            lock (showPageToken)
            {
                // The null check matters: with no current page, ShowPage(null) must still go on so
                // it can clear the toolbar.
                if (page != null && currentPage == page)
                {
                    currentPage.Update(this, runtime);
                    return;
                }

                if (currentPage != null)
                    currentPage.Hide(this, runtime);

                currentPage = page;

                if (currentPage != null)
                {
                    currentPage.Show(this, runtime);

                    // Missing items are added before extra ones are removed, so an item both pages
                    // need is never taken out. For example, going from active {Tools, Login} to a
                    // page that needs {Login} removes only Tools.
                    foreach (ToolbarItem item in currentPage.RequiredToolbarItems)
                    {
                        if (!activeToolbarItems.Contains(item))
                            activeToolbarItems.Add(item);
                    }

                    // ToArray copies the collection first because items are removed inside the
                    // loop.
                    foreach (ToolbarItem item in activeToolbarItems.ToArray())
                    {
                        if (!currentPage.RequiredToolbarItems.Contains(item))
                            activeToolbarItems.Remove(item);
                    }
                }
                else
                {
                    // With no page, no toolbar item is shown.
                    activeToolbarItems.Clear();
                }
            }
        }

        /// <summary>
        /// Re-renders the current page without switching pages. It runs on the caller's thread,
        /// without the queue or the dispatcher.
        /// </summary>
        public void UpdatePage()
        {
            if (currentPage != null)
                currentPage.Update(this, runtime);
        }



        /// <summary>
        /// lockToken protects lastActionTask, the tail of the chain StartAction builds. Every
        /// queued action continues from it, so actions run one at a time in the order they were
        /// queued.
        /// </summary>
        object lockToken = new object();
        Task lastActionTask = null;
        ScriptUIDescriptor activeScriptUIDescriptor;
        /// <summary>
        /// Runs the action right away when called on the dispatcher thread, and otherwise posts it
        /// with BeginInvoke and returns before it runs. It uses neither the queue nor the blocking
        /// Invoke.
        /// </summary>
        public void DispatchAction(Action d)
        {
            if (dispatcher.Thread != System.Threading.Thread.CurrentThread)
                dispatcher.BeginInvoke(d);
            else
                d();
        }

        /// <summary>
        /// Appends the action to one task chain, so UI work from any thread runs strictly in call
        /// order. A nested call, for example a Hide queued from inside Update, runs after the
        /// current action finishes, not inside it.
        /// </summary>
        public void StartAction(Action d)
        {
            lock (lockToken)
            {
                if (lastActionTask != null)
                {
                    // ContinueWith runs the next action however the previous task ended, so an
                    // action that throws does not stop later ones.
                    lastActionTask = lastActionTask.ContinueWith(new Action<Task>((antecent) =>
                    {
                        d();
                    }));
                }
                else
                {
                    // Only the very first action starts a new task; every later one continues from
                    // the chain's tail.
                    lastActionTask = Task.Factory.StartNew(d);
                }
            }
        }

        public object GetScriptUIContainer()
        {
            return null;
        }

        #region 事件实现

        public ScriptUIDescriptor GetCommonScriptUI(string type)
        {
            return null;
        }

        public void EndUI(ScriptUIDescriptor ui)
        {

        }

        public void CancelUI()
        {

        }

        #endregion

    }
}
