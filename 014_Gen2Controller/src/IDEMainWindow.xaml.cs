/*
 * Main IDE window: it wires ribbon commands to handlers that edit scripts, text files, thermal
 * protocols and acquisition files, drive an instrument, and record sensor data. Every open
 * document is tracked in three dictionaries linking its data, its docked window and its editor,
 * and the CurrentDocumentData setter is where those links are created. Instrument and script
 * commands act on a target pair, switched between the actual and variable-speed objects of the
 * shared RuntimeContext. Scripts are validated on the simulated module before running, and
 * acquisition runs from start to stop through board and instrument events that feed the
 * DataAcquisitionManager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.DocumentManagement;
using FirmwareInterface;
using Gen2Core;
using Gen2Data;
using Gen2Instrument;
using Unity;
using Microsoft.Scripting.Hosting;
using Microsoft.Win32;
using ProtocolEditor;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for IDEMainWindow.xaml
    /// </summary>
    public partial class IDEMainWindow : RibbonWindow
    {
        /// <summary>
        /// Shared runtime services resolved from the application container. Every instrument,
        /// board, script module and manager this window uses is reached through this one object, so
        /// it must be set before any handler runs, which the constructor does right after building
        /// the controls.
        /// </summary>
        private RuntimeContext context;
        /// <summary>
        /// Backing field of CurrentDocumentData. Handlers read it directly, but only the property
        /// setter opens windows and editors and fills the three mappings, so assigning this field
        /// alone, as dockSite_WindowActivated does for an already open window, never creates an
        /// editor.
        /// </summary>
        private DocumentData currentDocumentData;

        /// <summary>
        /// True after the simulated target is selected. The two target-selection handlers set it
        /// together with targetInstrument and targetScriptModule so the three always describe the
        /// same target.
        /// </summary>
        private bool isTargetSimulated;
        /// <summary>
        /// Script module that the run, pause, break, resume, abort and console commands act on. It
        /// is either the context's ScriptModule or its VariableSpeedScriptModule, and the matching
        /// StateChanged handler only refreshes commands while its module is this one.
        /// </summary>
        private ScriptModule targetScriptModule;
        /// <summary>
        /// Instrument that the connect, shuttle, plate, carrier, view and logging commands act on.
        /// It is paired with targetScriptModule by the target-selection handlers, and views that
        /// are already open are re-pointed at it on every switch.
        /// </summary>
        private IGen2Instrument targetInstrument;
        /// <summary>
        /// Protocol module driven by the thermal protocol commands. In this class it is assigned
        /// only in the constructor, to the context's PclModule, and each run, stop, pause or resume
        /// handler rebinds its current protocol and control before acting.
        /// </summary>
        private ProtocolModule targetProtocolModule;

        /// <summary>
        /// Console history shown in the history list. New entries are appended at the end, and once
        /// the count passes 100 the oldest entry at index 0 is dropped, so the list holds at most
        /// the last 100 commands.
        /// </summary>
        private ObservableCollection<ConsoleCommandEntry> consoleCommandEntries = new ObservableCollection<ConsoleCommandEntry>();
        /// <summary>
        /// Position in consoleCommandEntries recalled by the Up and Down keys. The value -1 means
        /// no history entry is being browsed and the input box holds fresh text; running a command
        /// resets it to -1.
        /// </summary>
        private int currentConsoleEntryIndex = -1;

        /// <summary>
        /// Stream that writes into the console output text box. Its IsEnabled flag is cleared while
        /// a script is being validated so validation output stays off the console, and the validate
        /// and run handlers set it back afterwards.
        /// </summary>
        private ConsoleOutputStream outputStream = null;
        /// <summary>
        /// Auto-flushing UTF-8 writer over outputStream. It is shared as the script engine output,
        /// as both script modules' result writer, and for the console's own messages, so all of
        /// them appear in the same text box.
        /// </summary>
        private TextWriter outputWriter = null;
        private TextReader inputReader = null;

        private bool isActualTargetAvailable = true;

        /// <summary>
        /// Data-to-window map. Together with the two maps below it must always hold the same set of
        /// documents; the CurrentDocumentData setter adds all three entries together and
        /// CloseDocumentData removes all three together.
        /// </summary>
        private Dictionary<DocumentData, DocumentWindow> documentDataToWindowMapping = new Dictionary<DocumentData, DocumentWindow>();
        /// <summary>
        /// Reverse window-to-data map, used when the dock site reports only a window, as on
        /// activation, on the close command and while a window is closing.
        /// </summary>
        private Dictionary<DocumentWindow, DocumentData> documentWindowToDataMapping = new Dictionary<DocumentWindow, DocumentData>();
        /// <summary>
        /// Editor for each open document. Command handlers look up the active document's editor
        /// here and cast it to the editor interface they need, relying on the setter having paired
        /// each document type with its matching editor type.
        /// </summary>
        private Dictionary<DocumentData, IDocumentEditor> documentDataToEditorMapping = new Dictionary<DocumentData, IDocumentEditor>();
        private DocumentDataToTitleConverter dataToTitleConverter = new DocumentDataToTitleConverter();

        /// <summary>
        /// Wall-clock time when acquisition started. Instrument and pneumatic events are stamped
        /// with the time elapsed since it; for example an event arriving 90.5 seconds after start
        /// is appended at 00:01:30.5, while both boards are reset to a zero time reference at the
        /// same start.
        /// </summary>
        private DateTime startAcquisitionTime;
        /// <summary>
        /// Instrument whose events are subscribed for the running acquisition. Besides holding the
        /// subscription for later removal, a non-null value acts as a gate: the board handlers
        /// append pressure and temperature points only while it is set.
        /// </summary>
        private IGen2Instrument acquisitionInstrument = null;
        /// <summary>
        /// Document showing the live recording container. DataAppended refreshes its editor, a
        /// repeat show command closes its old window first, and closing its window detaches the
        /// DataAppended handler.
        /// </summary>
        private DataAcquisitionDocumentData recordingAcquisitionDocumentData = null;

        /// <summary>
        /// Root node of the instrument explorer tree; the constructor fills it from the runtime
        /// context and adds it as the tree's item.
        /// </summary>
        private InstrumentExplorerRoot instrumentExplorerRoot = new InstrumentExplorerRoot();

        /// <summary>
        /// The temperature array view model, panel and docked window are created once on first show
        /// and then reused; if the window was closed it is added back to the dock site rather than
        /// rebuilt.
        /// </summary>
        private TemperatureArrayViewModel temperatureArrayPanelModel = null;
        private TemperatureArrayPanel temperatureArrayPanel = null;
        private DocumentWindow temperatureArrayPanelWindow = null;

        /// <summary>
        /// Instrument panel objects, following the same create-once pattern. The model is
        /// re-pointed at the current target on each show and on each target switch, so the panel
        /// never keeps showing a previous target.
        /// </summary>
        private InstrumentViewModel panelModel = null;
        private InstrumentPanel instrumentPanel = null;
        private DocumentWindow instrumentPanelWindow = null;

        /// <summary>
        /// Carrier view objects, shared by the show carrier view and show pressure array commands.
        /// Whether this window is open decides whether the pressure read timer keeps running when
        /// acquisition stops.
        /// </summary>
        private CarrierViewModel carrierModel = null;
        private CarrierViewPanel carrierViewPanel = null;
        private DocumentWindow carrierViewWindow = null;

        /// <summary>
        /// Pneumatic view objects, created on first show and re-pointed at the target instrument on
        /// later shows and on target switches.
        /// </summary>
        private PneumaticViewModel pneumaticModel = null;
        private PneumaticViewPanel pneumaticViewPanel = null;
        private DocumentWindow pneumaticViewWindow = null;

        /// <summary>
        /// Last whitespace visibility chosen by the toggle command. Every newly opened script or
        /// library editor starts with this setting, so the choice carries over to documents opened
        /// later.
        /// </summary>
        private bool isSpaceVisible = true;

        /// <summary>
        /// Default ctor
        /// </summary>
        public IDEMainWindow()
        {
            // Builds the XAML-defined controls first; every named element used below, such as
            // dockSite, MainRibbon and consoleOutputTextBox, is only available after this call.
            InitializeComponent();

            this.context = App.Container.Resolve<RuntimeContext>();
            this.instrumentExplorerRoot.UpdateFromRuntimeContext(App.Container.Resolve<RuntimeContext>());
            // The explorer root becomes the tree's item, so scripts and protocols known to the
            // runtime context show up in the explorer at startup.
            this.InstrumentExplorerTree.Items.Add(this.instrumentExplorerRoot);

            // Return runs the typed console command, while Up and Down browse the command history;
            // see consoleCommandEntryTextBox_KeyUp.
            this.consoleCommandEntryTextBox.KeyUp += new KeyEventHandler(consoleCommandEntryTextBox_KeyUp);
            this.consoleCommandHistoryList.ItemsSource = this.consoleCommandEntries;
            // The F1 format shows the simulation speed with one decimal place, for example 2.5.
            this.SimulationSpeedTextBox.Format = "F1";
            this.SimulationSpeedTextBox.ValueChanged += this.SimulationSpeedTextBox_ValueChanged;

            this.MainRibbon.Tag = this;
            this.Closing += this.IDEMainWindow_Closing;
            // Each binding maps a routed command to its Execute handler and, where given, a
            // CanExecute handler; a binding without one leaves its command enabled. Several
            // CanExecute handlers are shared, so for example reset instrument and both logging
            // commands are enabled exactly when disconnect instrument is.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Exit, new ExecutedRoutedEventHandler(this.applicationExitCommand_Execute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Open, new ExecutedRoutedEventHandler(this.fileOpenCommand_Execute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, new ExecutedRoutedEventHandler(this.fileSaveCommand_Execute), new CanExecuteRoutedEventHandler(this.fileRequired_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.SaveAs, new ExecutedRoutedEventHandler(this.fileSaveAsCommand_Execute), new CanExecuteRoutedEventHandler(this.fileRequired_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Print, new ExecutedRoutedEventHandler(this.filePrintCommand_Execute), new CanExecuteRoutedEventHandler(this.filePrint_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, new ExecutedRoutedEventHandler(this.fileCloseCommand_Execute), new CanExecuteRoutedEventHandler(this.fileRequired_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.New, new ExecutedRoutedEventHandler(this.fileNewScript_Execute), new CanExecuteRoutedEventHandler(this.fileNew_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.NewText, new ExecutedRoutedEventHandler(this.fileNewText_Execute), new CanExecuteRoutedEventHandler(this.fileNew_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.NewScript, new ExecutedRoutedEventHandler(this.fileNewScript_Execute), new CanExecuteRoutedEventHandler(this.fileNew_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.NewScriptLibrary, new ExecutedRoutedEventHandler(this.fileNewScriptLibrary_Execute), new CanExecuteRoutedEventHandler(this.fileNew_CanExecute)));
            // NewProtocol has no CanExecute handler, so unlike the other New commands it does not
            // depend on context.IsAllowedDomain.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.NewProtocol, new ExecutedRoutedEventHandler(this.fileNewProtocol_Execute)));
            this.CommandBindings.Add(new CommandBinding(EditorCommands.IncreaseFont, new ExecutedRoutedEventHandler(this.increaseFont_Execute), new CanExecuteRoutedEventHandler(this.changeFont_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(EditorCommands.DecreaseFont, new ExecutedRoutedEventHandler(this.decreaseFont_Execute), new CanExecuteRoutedEventHandler(this.changeFont_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(EditorCommands.ToggleSpaceVisibility, new ExecutedRoutedEventHandler(this.toggleSpaceVisibility_Execute), new CanExecuteRoutedEventHandler(this.toggleSpaceVisibility_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.ValidateScript, new ExecutedRoutedEventHandler(this.validateScript_Execute), new CanExecuteRoutedEventHandler(this.scriptOperation_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.RunScript, new ExecutedRoutedEventHandler(this.runScript_Execute), new CanExecuteRoutedEventHandler(this.scriptOperation_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.SelectActualTarget, new ExecutedRoutedEventHandler(this.selectActualTarget_Execute), new CanExecuteRoutedEventHandler(this.switchTarget_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.SelectSimulatedTarget, new ExecutedRoutedEventHandler(this.selectSimulatedTarget_Execute), new CanExecuteRoutedEventHandler(this.switchTarget_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.SetPreserveScope, new ExecutedRoutedEventHandler(this.setPreserveScope_Execute), new CanExecuteRoutedEventHandler(this.setPreserveScope_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.ResetScope, new ExecutedRoutedEventHandler(this.resetScope_Execute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.RequestPause, new ExecutedRoutedEventHandler(this.requestPause_Execute), new CanExecuteRoutedEventHandler(this.requestPause_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.CancelPause, new ExecutedRoutedEventHandler(this.cancelRequestPause_Execute), new CanExecuteRoutedEventHandler(this.cancelRequestPause_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.BreakScript, new ExecutedRoutedEventHandler(this.breakScript_Execute), new CanExecuteRoutedEventHandler(this.breakScript_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.ResumeScript, new ExecutedRoutedEventHandler(this.resumeScript_Execute), new CanExecuteRoutedEventHandler(this.resumeScript_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.AbortScript, new ExecutedRoutedEventHandler(this.abortScript_Execute), new CanExecuteRoutedEventHandler(this.abortScript_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.ConnectInstrument, new ExecutedRoutedEventHandler(this.connectInstrument_Execute), new CanExecuteRoutedEventHandler(this.connectInstrument_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.DisconnectInstrument, new ExecutedRoutedEventHandler(this.disconnectInstrument_Execute), new CanExecuteRoutedEventHandler(this.disconnectInstrument_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.ResetInstrument, new ExecutedRoutedEventHandler(this.resetInstrument_Execute), new CanExecuteRoutedEventHandler(this.disconnectInstrument_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.ShowInstrument, new ExecutedRoutedEventHandler(this.showInstrument_Execute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.ShowCarrierView, new ExecutedRoutedEventHandler(this.showCarrierView_Execute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.ShowPneumaticView, new ExecutedRoutedEventHandler(this.showPneumaticView_Execute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.StartInstrumentLogging, new ExecutedRoutedEventHandler(this.startInstrumentLogging_Execute), new CanExecuteRoutedEventHandler(this.disconnectInstrument_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.StopInstrumentLogging, new ExecutedRoutedEventHandler(this.stopInstrumentLogging_Execute), new CanExecuteRoutedEventHandler(this.disconnectInstrument_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.OpenInstrumentExplorerItem, new ExecutedRoutedEventHandler(this.openExplorerItem_Execute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.DeleteInstrumentExplorerItem, new ExecutedRoutedEventHandler(this.deleteExplorerItem_Execute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.InstallInterfacePlate, new ExecutedRoutedEventHandler(this.installInterfacePlate_Execute), new CanExecuteRoutedEventHandler(this.installInterfacePlate_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.RemoveInterfacePlate, new ExecutedRoutedEventHandler(this.removeInterfacePlate_Execute), new CanExecuteRoutedEventHandler(this.removeInterfacePlate_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.InstallCarrierChip, new ExecutedRoutedEventHandler(this.installCarrierChip_Execute), new CanExecuteRoutedEventHandler(this.installCarrierChip_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.RemoveCarrierChip, new ExecutedRoutedEventHandler(this.removeCarrierChip_Execute), new CanExecuteRoutedEventHandler(this.removeCarrierChip_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.ConnectPressureArray, new ExecutedRoutedEventHandler(this.connectPressureArray_Execute), new CanExecuteRoutedEventHandler(this.connectPressureArray_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.DisconnectPressureArray, new ExecutedRoutedEventHandler(this.disconnectPressureArray_Execute), new CanExecuteRoutedEventHandler(this.disconnectPressureArray_CanExecute)));
            // Show pressure array reuses the disconnect CanExecute, so it is enabled only while
            // the pressure board is open; its handler therefore starts the read timer without
            // checking the board itself.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.ShowPressureArray, new ExecutedRoutedEventHandler(this.showPressureArray_Execute), new CanExecuteRoutedEventHandler(this.disconnectPressureArray_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.ConnectTemperatureArray, new ExecutedRoutedEventHandler(this.connectTemperatureArray_Execute), new CanExecuteRoutedEventHandler(this.connectTemperatureArray_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.DisconnectTemperatureArray, new ExecutedRoutedEventHandler(this.disconnectTemperatureArray_Execute), new CanExecuteRoutedEventHandler(this.disconnectTemperatureArray_CanExecute)));
            // Show temperature array likewise is enabled only while the temperature board is open.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.ShowTemperatureArray, new ExecutedRoutedEventHandler(this.showTemperatureArray_Execute), new CanExecuteRoutedEventHandler(this.disconnectTemperatureArray_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.EjectShuttle, new ExecutedRoutedEventHandler(this.ejectShuttle_Execute), new CanExecuteRoutedEventHandler(this.ejectShuttle_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.LoadShuttle, new ExecutedRoutedEventHandler(this.loadShuttle_Execute), new CanExecuteRoutedEventHandler(this.loadShuttle_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.CloseShuttle, new ExecutedRoutedEventHandler(this.closeShuttle_Execute), new CanExecuteRoutedEventHandler(this.closeShuttle_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.StartDataAcquisition, new ExecutedRoutedEventHandler(this.startDataAcquisition_Execute), new CanExecuteRoutedEventHandler(this.startDataAcquisition_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.StopDataAcquisition, new ExecutedRoutedEventHandler(this.stopDataAcquisition_Execute), new CanExecuteRoutedEventHandler(this.stopDataAcquisition_CanExecute)));
            // Show data acquisition reuses the stop CanExecute, so it is enabled only while
            // recording, which its handler checks again.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.ShowDataAcquisition, new ExecutedRoutedEventHandler(this.showDataAcquisition_Execute), new CanExecuteRoutedEventHandler(this.stopDataAcquisition_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.OpenDataAcquisitionFile, new ExecutedRoutedEventHandler(this.openDataAcquisitionFile_Execute), new CanExecuteRoutedEventHandler(this.openDataAcquisitionFile_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.ExportDataAcquisitionFile, new ExecutedRoutedEventHandler(this.exportDataAcquisitionFile_Execute), new CanExecuteRoutedEventHandler(this.exportDataAcquisitionFile_CanExecute)));
            // The .xls export shares the text export's CanExecute: it needs a data acquisition
            // document as the active document and no recording in progress.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.ExportSensarrayDataAcquisitionFile, new ExecutedRoutedEventHandler(this.exportSensarrayDataAcquisitionFile_Execute), new CanExecuteRoutedEventHandler(this.exportDataAcquisitionFile_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.ProtocolEditorInsertMode, new ExecutedRoutedEventHandler(this.protocolEditorInsertMode_Execute), new CanExecuteRoutedEventHandler(this.protocolEditorInsertMode_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.ProtocolEditorRedo, new ExecutedRoutedEventHandler(this.protocolEditorRedo_Execute), new CanExecuteRoutedEventHandler(this.protocolEditorRedo_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.ProtocolEditorUndo, new ExecutedRoutedEventHandler(this.protocolEditorUndo_Execute), new CanExecuteRoutedEventHandler(this.protocolEditorUndo_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.ProtocolEditorView, new ExecutedRoutedEventHandler(this.protocolEditorView_Execute), new CanExecuteRoutedEventHandler(this.protocolEditorView_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.RunThermalProtocol, new ExecutedRoutedEventHandler(this.runThermalProtocol_Execute), new CanExecuteRoutedEventHandler(this.runThermalProtocol_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.StopThermalProtocol, new ExecutedRoutedEventHandler(this.stopThermalProtocol_Execute), new CanExecuteRoutedEventHandler(this.stopThermalProtocol_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.PauseThermalProtocol, new ExecutedRoutedEventHandler(this.pauseThermalProtocol_Execute), new CanExecuteRoutedEventHandler(this.pauseThermalProtocol_CanExecute)));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.ResumeThermalProtocol, new ExecutedRoutedEventHandler(this.resumeThermalProtocol_Execute), new CanExecuteRoutedEventHandler(this.resumeThermalProtocol_CanExecute)));

            // Window activation on the dock site is how the current document follows the user's
            // tab selection.
            this.dockSite.WindowActivated += new EventHandler<DockingWindowEventArgs>(this.dockSite_WindowActivated);
            this.tabbedDocumentEditorHost.SizeChanged += this.tabbedDocumentEditorHost_SizeChanged;
            // An undo limit of zero keeps the output box from keeping undo history for every line
            // written to it.
            this.consoleOutputTextBox.UndoLimit = 0;
            // The stream writes into the text box; the writer layered on it encodes UTF-8 and
            // flushes after each write so output appears at once instead of waiting in a buffer.
            this.outputStream = new ConsoleOutputStream(this.consoleOutputTextBox);
            this.outputWriter = new StreamWriter(this.outputStream, System.Text.Encoding.UTF8) { AutoFlush = true };
            // Routes the script engine's standard output to the console stream, so output from
            // running scripts lands in the same text box as results and console messages.
            this.context.ScriptEngine.Runtime.IO.SetOutput(this.outputStream, this.outputWriter);
            this.context.ScriptModule.ResultOutputWriter = this.outputWriter;
            this.context.VariableSpeedScriptModule.ResultOutputWriter = this.outputWriter;
            // These subscriptions are to long-lived context objects and are removed again in
            // Shutdown.
            this.context.ScriptModule.StateChanged += this.ScriptModule_StateChanged;
            this.context.VariableSpeedScriptModule.StateChanged += this.VariableSpeedScriptModule_StateChanged;
            this.context.PclModule.StateChanged += this.PclModule_StateChanged;
            this.context.PclModule.EventTriggered += this.PclModule_EventTriggered;

            // Both variable-speed objects start at speed 1.0, the same value
            // NormalSpeedButton_Click sets; the speed box and the speed buttons always change the
            // two together.
            this.context.VariableSpeedInstrument.TimeSpeed = 1.0d;
            this.context.VariableSpeedScriptModule.TimeSpeed = 1.0d;
            // Status panels bind to the objects whose state they show; TargetStatusPanel is
            // rebound on each target switch.
            this.TargetStatusPanel.DataContext = this.context.ScriptModule;
            this.AcquisitionStatusPanel.DataContext = this.context.DataAcquisitionManager;
            this.ProtocolStatusPanel.DataContext = this.context.PclModule;
            this.context.DataAcquisitionManager.PropertyChanged += this.DataAcquisitionManager_PropertyChanged;
            // The actual instrument and script module are the initial target; the selection
            // handlers later change instrument, script module, flag and status panel together.
            this.targetScriptModule = this.context.ScriptModule;
            this.targetInstrument = this.context.Instrument;
            this.isTargetSimulated = false;
            this.targetProtocolModule = this.context.PclModule;

            // With no installed protocols the protocol tab is hidden and the open and new protocol
            // buttons are collapsed; Hidden keeps the tab's layout space while Collapsed removes
            // the buttons from the layout.
            if (context.PclManager.Protocols.Count == 0)
            {
                ThermalProtocolTab.Visibility = Visibility.Hidden;
                OpenThermalProtocolBtn.Visibility = Visibility.Collapsed;
                NewThermalProtocolBtn.Visibility = Visibility.Collapsed;
            }

            // Forces WPF to re-query every CanExecute handler, so ribbon buttons reflect the
            // initial state of boards, instrument and documents.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Shuts down this window
        /// </summary>
        public void Shutdown()
        {
            // Detaches every handler the constructor attached to the dock site and to context
            // objects. The context outlives this window, so without these removals its events
            // would keep referencing the window and keep calling its handlers.
            this.dockSite.WindowActivated -= new EventHandler<DockingWindowEventArgs>(this.dockSite_WindowActivated);
            this.tabbedDocumentEditorHost.SizeChanged -= this.tabbedDocumentEditorHost_SizeChanged;
            this.context.ScriptModule.StateChanged -= this.ScriptModule_StateChanged;
            this.context.VariableSpeedScriptModule.StateChanged -= this.VariableSpeedScriptModule_StateChanged;
            this.context.PclModule.StateChanged -= this.PclModule_StateChanged;
            this.context.PclModule.EventTriggered -= this.PclModule_EventTriggered;
            this.context.DataAcquisitionManager.PropertyChanged -= this.DataAcquisitionManager_PropertyChanged;
        }

        /// <summary>
        /// Mirrors protocol progress onto the editor control that the run, stop, pause and resume
        /// handlers stored in CurrentProtocolCtrl, so highlighting appears in the editor of the
        /// document that started the protocol.
        /// </summary>
        private void PclModule_EventTriggered(object sender, ProtocolModuleEventArgs e)
        {
            switch (e.Type)
            {
                case ProtocolModuleEvents.Started:
                    // On start the editor zooms to fit, so the whole protocol is visible while its
                    // slices are highlighted.
                    this.targetProtocolModule.CurrentProtocolCtrl.SwitchZoomMode(ProtocolEditor.ProtocolControl.ZoomMode.Fit);
                    break;

                case ProtocolModuleEvents.UpdateActiveSlice:
                    {
                        // This case relies on CurrentInstruction being a
                        // SetTemperatureInstruction. Its location in the original protocol and its
                        // PCR cycle select what is highlighted; for example segment 2, slice 0 and
                        // cycle 5 mark the first slice of the third segment in the fifth cycle.
                        int segment = ((SetTemperatureInstruction)this.targetProtocolModule.CurrentInstruction).Location.OriginalProtocolSegmentIndex;
                        int slice = ((SetTemperatureInstruction)this.targetProtocolModule.CurrentInstruction).Location.OriginalProtocolSliceIndex;
                        int pcrcycle = ((SetTemperatureInstruction)this.targetProtocolModule.CurrentInstruction).PCRCycle;
                        this.targetProtocolModule.CurrentProtocolCtrl.SetActive(segment, slice, pcrcycle);
                    }
                    break;

                case ProtocolModuleEvents.Aborted:
                // Any terminal outcome, whether aborted, finished or failed, clears the highlight
                // so no stale slice stays marked.
                case ProtocolModuleEvents.Finished:
                case ProtocolModuleEvents.Error:
                    this.targetProtocolModule.CurrentProtocolCtrl.ResetActive();
                    break;

                // These events need no change in the editor display.
                case ProtocolModuleEvents.Paused:
                case ProtocolModuleEvents.Resumed:
                case ProtocolModuleEvents.Parsed:
                case ProtocolModuleEvents.RunNextInstruction:
                    break;
            }
        }

        /// <summary>
        /// State changes can be raised off the UI thread, and CommandManager must be used on the
        /// dispatcher thread, so such calls are marshalled with a synchronous Invoke and the method
        /// returns early. Only the protocol module that is the current target refreshes commands.
        /// </summary>
        private void PclModule_StateChanged(object sender, EventArgs e)
        {
            if (this.targetProtocolModule == this.context.PclModule)
            {
                if (Thread.CurrentThread != this.Dispatcher.Thread)
                {
                    this.Dispatcher.Invoke((System.Action) (() => CommandManager.InvalidateRequerySuggested()));
                    return;
                }

                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Redraws the active protocol editor when the document host is resized; other document
        /// types ignore size changes here.
        /// </summary>
        private void tabbedDocumentEditorHost_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.CurrentDocumentData is ProtocolDocumentData)
            {
                // The setter always pairs a ProtocolDocumentData with an IProtocolDocumentEditor,
                // which this cast relies on.
                IProtocolDocumentEditor editor = (IProtocolDocumentEditor)this.documentDataToEditorMapping[(ProtocolDocumentData)this.CurrentDocumentData];
                editor.Update();
            }

        }

        private void DataAcquisitionManager_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only State changes affect command enablement here: start, stop, open and export all
            // depend on whether the manager is recording.
            if (e.PropertyName == "State")
            {
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private void IDEMainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            MessageBoxResult result;

            // When no other main window exists, closing this one ends the application after OK;
            // any other answer cancels the close and keeps the window.
            if (!((App)App.Current).HasMainWindow)
            {
                result = System.Windows.MessageBox.Show("Are you sure you want to quit?", "Exiting Pelmemex Gen2 IDE", MessageBoxButton.OKCancel);
                if (result != MessageBoxResult.OK)
                {
                    e.Cancel = true;
                    return;
                }

                ((App)App.Current).TriggerExit();
            }
            else
            {
                // When another main window exists there are three answers: Yes exits the whole
                // application, No closes only this window by letting the close proceed without
                // exiting, and Cancel keeps the window open.
                result = System.Windows.MessageBox.Show("Do you want to close all the windows?", "Exiting Pelmemex Gen2 IDE", MessageBoxButton.YesNoCancel);
                if (result == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }

                if (result == MessageBoxResult.Yes)
                {
                    ((App)App.Current).TriggerExit();
                }
            }
        }

        /// <summary>
        /// Same pattern as PclModule_StateChanged: refresh commands only while the variable-speed
        /// module is the target, marshalling to the dispatcher thread when needed.
        /// </summary>
        private void VariableSpeedScriptModule_StateChanged(object sender, EventArgs e)
        {
            if (this.targetScriptModule == this.context.VariableSpeedScriptModule)
            {
                if (Thread.CurrentThread != this.Dispatcher.Thread)
                {
                    this.Dispatcher.Invoke((System.Action)(() => CommandManager.InvalidateRequerySuggested()));
                    return;
                }

                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Same pattern for the actual script module, which is the target unless the simulated
        /// target is selected.
        /// </summary>
        private void ScriptModule_StateChanged(object sender, EventArgs e)
        {
            if (this.targetScriptModule == this.context.ScriptModule)
            {
                if (Thread.CurrentThread != this.Dispatcher.Thread)
                {
                    this.Dispatcher.Invoke((System.Action)(() => CommandManager.InvalidateRequerySuggested()));
                    return;
                }

                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Opening an acquisition file is blocked while recording, which
        /// openDataAcquisitionFile_Execute also checks because fileOpenCommand_Execute calls it
        /// directly.
        /// </summary>
        private void openDataAcquisitionFile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.context.DataAcquisitionManager.State != DataAcquisitionStates.Recording;
        }

        /// <summary>
        /// A new recording can start only when none is running.
        /// </summary>
        private void startDataAcquisition_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.context.DataAcquisitionManager.State != DataAcquisitionStates.Recording;
        }

        private void stopDataAcquisition_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Stop is enabled only during a recording.
            e.CanExecute = this.context.DataAcquisitionManager.State == DataAcquisitionStates.Recording;
        }

        #region Protocol - Command Handlers
        /// <summary>
        /// Toggles insert mode on the active protocol editor; with any other kind of active
        /// document nothing happens.
        /// </summary>
        private void protocolEditorInsertMode_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.CurrentDocumentData is ProtocolDocumentData)
            {
                IProtocolDocumentEditor editor = (IProtocolDocumentEditor)this.documentDataToEditorMapping[(ProtocolDocumentData)this.CurrentDocumentData];
                if (editor.GetInsertMode())
                {
                    editor.SetInsertMode(false);
                }
                else
                {
                    editor.SetInsertMode(true);
                }
            }
        }

        /// <summary>
        /// Enabled only when the active document has a mapped editor that is a protocol editor;
        /// Handled stops the query routing further.
        /// </summary>
        private void protocolEditorInsertMode_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.currentDocumentData != null && this.documentDataToEditorMapping.ContainsKey(this.currentDocumentData))
            {
                IDocumentEditor editor = this.documentDataToEditorMapping[this.currentDocumentData];
                e.CanExecute = editor is IProtocolDocumentEditor;
            }
            else
            {
                e.CanExecute = false;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Redo is delegated to the active protocol editor's own history.
        /// </summary>
        private void protocolEditorRedo_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.CurrentDocumentData is ProtocolDocumentData)
            {
                IProtocolDocumentEditor editor = (IProtocolDocumentEditor)this.documentDataToEditorMapping[(ProtocolDocumentData)this.CurrentDocumentData];
                editor.Redo();
            }
         }

        /// <summary>
        /// Enablement follows the protocol editor's own redo history, and is false for any other
        /// editor or when no document is active.
        /// </summary>
        private void protocolEditorRedo_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.currentDocumentData != null && this.documentDataToEditorMapping.ContainsKey(this.currentDocumentData))
            {
                IDocumentEditor editor = this.documentDataToEditorMapping[this.currentDocumentData];
                if (editor is IProtocolDocumentEditor)
                {
                    IProtocolDocumentEditor pc = (IProtocolDocumentEditor)editor;
                    e.CanExecute = pc.CanRedo();
                }
                else
                {
                    e.CanExecute = false;
                }
            }
            else
            {
                e.CanExecute = false;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Undo is delegated to the active protocol editor's own history.
        /// </summary>
        private void protocolEditorUndo_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.CurrentDocumentData is ProtocolDocumentData)
            {
                IProtocolDocumentEditor editor = (IProtocolDocumentEditor)this.documentDataToEditorMapping[(ProtocolDocumentData)this.CurrentDocumentData];
                editor.Undo();
            }
        }

        /// <summary>
        /// Enablement follows the protocol editor's own undo history.
        /// </summary>
        private void protocolEditorUndo_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.currentDocumentData != null && this.documentDataToEditorMapping.ContainsKey(this.currentDocumentData))
            {
                IDocumentEditor editor = this.documentDataToEditorMapping[this.currentDocumentData];
                if (editor is IProtocolDocumentEditor)
                {
                    IProtocolDocumentEditor pc = (IProtocolDocumentEditor)editor;
                    e.CanExecute = pc.CanUndo();
                }                
                else
                {
                    e.CanExecute = false;
                }
            }
            else
            {
                e.CanExecute = false;
            }

            e.Handled = true;
        }


        /// <summary>
        /// The parameter chooses the layout: Fit, or no parameter of the right type, gives variable
        /// slice widths; any other value gives fixed slice widths. The ribbon radio buttons are
        /// then synced to the editor.
        /// </summary>
        private void protocolEditorView_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.CurrentDocumentData is ProtocolDocumentData)
            {
                IProtocolDocumentEditor editor = (IProtocolDocumentEditor)this.documentDataToEditorMapping[(ProtocolDocumentData)this.CurrentDocumentData];

                ProtocolViewCommandParameterType parameter = ProtocolViewCommandParameterType.Fit;
                if (e.Parameter != null && e.Parameter is ProtocolViewCommandParameterType)
                {
                    parameter = (ProtocolViewCommandParameterType)e.Parameter;
                }

                if (parameter == ProtocolViewCommandParameterType.Fit)
                {
                    editor.IsFixedSliceWidth = false;
                }
                else
                {
                    editor.IsFixedSliceWidth = true;
                }

                this.UpdateCurrentProtocolEditorViewMode();                
            }
        }

        /// <summary>
        /// Enabled only when the active document's editor is a protocol editor.
        /// </summary>
        private void protocolEditorView_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.currentDocumentData != null && this.documentDataToEditorMapping.ContainsKey(this.currentDocumentData))
            {
                IDocumentEditor editor = this.documentDataToEditorMapping[this.currentDocumentData];
                e.CanExecute = editor is IProtocolDocumentEditor;
            }
            else
            {
                e.CanExecute = false;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Binds the protocol module to the active document's protocol and to its editor control
        /// before running, so progress events highlight slices in that editor.
        /// </summary>
        private void runThermalProtocol_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.CurrentDocumentData is ProtocolDocumentData)
            {
                IProtocolDocumentEditor editor = (IProtocolDocumentEditor)this.documentDataToEditorMapping[(ProtocolDocumentData)this.CurrentDocumentData];
                this.targetProtocolModule.CurrentProtocol = ((ProtocolDocumentData)this.CurrentDocumentData).ThermalProtocol;
                this.targetProtocolModule.CurrentProtocolCtrl = editor.GetCurrentProtocolControl();
                this.targetProtocolModule.RunProtocol();
            }
        }

        /// <summary>
        /// Running is allowed whenever a protocol editor is active; the module state is not checked
        /// here.
        /// </summary>
        private void runThermalProtocol_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.currentDocumentData != null && this.documentDataToEditorMapping.ContainsKey(this.currentDocumentData))
            {
                IDocumentEditor editor = this.documentDataToEditorMapping[this.currentDocumentData];
                if (editor is IProtocolDocumentEditor)
                {
                    e.CanExecute = true;
                }
                else
                {
                    e.CanExecute = false;
                }
            }
            else
            {
                e.CanExecute = false;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Rebinds the module to the active document before requesting abort, in the same way as
        /// the run handler.
        /// </summary>
        private void stopThermalProtocol_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.CurrentDocumentData is ProtocolDocumentData)
            {
                IProtocolDocumentEditor editor = (IProtocolDocumentEditor)this.documentDataToEditorMapping[(ProtocolDocumentData)this.CurrentDocumentData];
                this.targetProtocolModule.CurrentProtocol = ((ProtocolDocumentData)this.CurrentDocumentData).ThermalProtocol;
                this.targetProtocolModule.CurrentProtocolCtrl = editor.GetCurrentProtocolControl();
                this.targetProtocolModule.RequestAbort();
            }
        }

        /// <summary>
        /// Enabled while the protocol runs or is paused, independent of which document is active.
        /// </summary>
        private void stopThermalProtocol_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.targetProtocolModule.State == ProtocolModuleStates.Running || this.targetProtocolModule.State == ProtocolModuleStates.Paused;
            e.Handled = true;
        }

        /// <summary>
        /// Rebinds the module to the active document, then asks the running protocol to pause.
        /// </summary>
        private void pauseThermalProtocol_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.CurrentDocumentData is ProtocolDocumentData)
            {
                IProtocolDocumentEditor editor = (IProtocolDocumentEditor)this.documentDataToEditorMapping[(ProtocolDocumentData)this.CurrentDocumentData];
                this.targetProtocolModule.CurrentProtocol = ((ProtocolDocumentData)this.CurrentDocumentData).ThermalProtocol;
                this.targetProtocolModule.CurrentProtocolCtrl = editor.GetCurrentProtocolControl();
                this.targetProtocolModule.RequestPause();
            }
        }

        private void pauseThermalProtocol_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Pausing is allowed only while running.
            e.CanExecute = this.targetProtocolModule.State == ProtocolModuleStates.Running;
            e.Handled = true;
        }

        /// <summary>
        /// Resuming cancels the pause request after rebinding the module to the active document.
        /// </summary>
        private void resumeThermalProtocol_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.CurrentDocumentData is ProtocolDocumentData)
            {
                IProtocolDocumentEditor editor = (IProtocolDocumentEditor)this.documentDataToEditorMapping[(ProtocolDocumentData)this.CurrentDocumentData];
                this.targetProtocolModule.CurrentProtocol = ((ProtocolDocumentData)this.CurrentDocumentData).ThermalProtocol;
                this.targetProtocolModule.CurrentProtocolCtrl = editor.GetCurrentProtocolControl();
                this.targetProtocolModule.CancelRequestPause();
            }
        }

        private void resumeThermalProtocol_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Resume is enabled only while paused.
            e.CanExecute = this.targetProtocolModule.State == ProtocolModuleStates.Paused;
            e.Handled = true;
        }

        
        /// <summary>
        /// Starts a recording: asks for options, checks that each requested board is open,
        /// subscribes to instrument and board events, starts the recorder, writes snapshots at time
        /// zero, and starts the pressure read timer if pressures are recorded. Cancelling the
        /// options dialog leaves everything unchanged.
        /// </summary>
        private void startDataAcquisition_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.context.DataAcquisitionManager.State != DataAcquisitionStates.Recording)
            {
                StartDataAcquisitionOptions opt = StartDataAcquisitionWindow.AskOptions();
                if (opt.OK)
                {
                    try
                    {
                        // The board checks run before any subscription, so these early returns
                        // need no cleanup.
                        if (opt.RecordPressures && !this.context.PressureBoard.IsOpen)
                        {
                            System.Windows.MessageBox.Show("Unable to record pressures: pressure array is not connected");
                            return;
                        }


                        if (opt.RecordTemperatures && !this.context.TemperatureBoard.IsOpen)
                        {
                            System.Windows.MessageBox.Show("Unable to record temperatures: temperature array is not connected");
                            return;
                        }

                        // The target instrument is captured as acquisitionInstrument so the event
                        // handlers and stop use the same object; switching target is disabled
                        // while recording by switchTarget_CanExecute. With no target instrument no
                        // instrument events are recorded.
                        if (this.targetInstrument != null)
                        {
                            this.targetInstrument.StatusChanged += this.targetInstrument_StatusChanged;
                            this.targetInstrument.PneumaticModule.CurrentStatesChanged += this.PneumaticModule_CurrentStatesChanged;
                            this.acquisitionInstrument = this.targetInstrument;
                        }
                        else
                        {
                            this.acquisitionInstrument = null;
                        }

                        // Both boards are reset to a zero time reference, so their point
                        // timestamps share the start of recording with startAcquisitionTime.
                        this.context.PressureBoard.ResetTimeReference(TimeSpan.FromSeconds(0));
                        this.context.TemperatureBoard.ResetTimeReference(TimeSpan.FromSeconds(0));
                        this.context.PressureBoard.PressurePointReceived += new EventHandler<PressurePoint>(this.PressureBoard_PressurePointReceived);
                        this.context.TemperatureBoard.TemperaturePointReceived += new EventHandler<TemperaturePoint>(this.TemperatureBoard_TemperaturePointReceived);
                        this.startAcquisitionTime = DateTime.Now;

                        // The names of the installed carrier's inputs are passed to Start when
                        // carrier states are recorded; with the option off, or no chip carrier or
                        // carrier installed, an empty list is passed.
                        List<string> carrierInputNames = new List<string>();
                        if (opt.RecordCarrierStates && this.acquisitionInstrument.PneumaticModule.ChipCarrier != null && this.acquisitionInstrument.PneumaticModule.ChipCarrier.Carrier != null)
                        {
                            foreach (CarrierInput input in this.acquisitionInstrument.PneumaticModule.ChipCarrier.Carrier.Inputs)
                            {
                                carrierInputNames.Add(input.Name);
                            }
                        }

                        // Start opens opt.DestinationFile with the chosen streams; once it
                        // succeeds the manager reports Recording, which the handlers below test.
                        this.context.DataAcquisitionManager.Start(opt.DestinationFile, this.context, opt.RecordPressures, opt.RecordInstrument, opt.RecordTemperatures, carrierInputNames);
                        // Snapshots at time zero give the recording initial pneumatic and
                        // instrument states before any change event arrives.
                        if (opt.RecordCarrierStates)
                        {
                            this.context.DataAcquisitionManager.AppendPneumaticStates(TimeSpan.FromSeconds(0), this.targetInstrument.PneumaticModule.CurrentStates);
                        }

                        if (opt.RecordInstrument)
                        {
                            this.context.DataAcquisitionManager.AppendInstrumentStatus(TimeSpan.FromSeconds(0), this.acquisitionInstrument.LoaderModule.Status, this.acquisitionInstrument.ThermalModule.Status, this.acquisitionInstrument.PneumaticModule.Status);
                        }

                        if (opt.RecordPressures)
                        {
                            // Pressure points arrive from the board's read timer, so it is started
                            // only when pressures are recorded.
                            this.context.PressureBoard.StartReadTimer();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Subscriptions are undone only if the manager never reached Recording. If
                        // the failure came after Start succeeded, the subscriptions stay so the
                        // recording goes on and the stop command later releases them.
                        if (this.context.DataAcquisitionManager.State != DataAcquisitionStates.Recording)
                        {
                            if (this.acquisitionInstrument != null)
                            {
                                this.acquisitionInstrument.StatusChanged -= this.targetInstrument_StatusChanged;
                                this.acquisitionInstrument.PneumaticModule.CurrentStatesChanged -= this.PneumaticModule_CurrentStatesChanged;
                                this.acquisitionInstrument = null;
                            }

                            this.context.PressureBoard.PressurePointReceived -= this.PressureBoard_PressurePointReceived;
                            this.context.TemperatureBoard.TemperaturePointReceived -= this.TemperatureBoard_TemperaturePointReceived;
                        }

                        IDEExceptionMessageBox.ShowException("Unable to start data acquisition", ex);
                    }

                    // Commands are re-queried after success and after failure, so start and stop
                    // reflect the manager's actual state.
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        /// <summary>
        /// Temperature points are appended only while recording and while an acquisition instrument
        /// is set; with no target instrument, board points are dropped.
        /// </summary>
        private void TemperatureBoard_TemperaturePointReceived(object sender, TemperaturePoint e)
        {
            if (this.context.DataAcquisitionManager.State == DataAcquisitionStates.Recording && this.acquisitionInstrument != null)
            {
                this.context.DataAcquisitionManager.AppendTemperaturePoint(e);
            }
        }


        /// <summary>
        /// Pressure points follow the same gate as temperature points.
        /// </summary>
        private void PressureBoard_PressurePointReceived(object sender, PressurePoint e)
        {
            if (this.context.DataAcquisitionManager.State == DataAcquisitionStates.Recording && this.acquisitionInstrument != null)
            {
                this.context.DataAcquisitionManager.AppendPressurePoint(e);
            }
        }

        /// <summary>
        /// Pneumatic state changes are stamped with wall-clock time elapsed since the start of
        /// recording.
        /// </summary>
        private void PneumaticModule_CurrentStatesChanged(object sender, EventArgs e)
        {
            if (this.context.DataAcquisitionManager.State == DataAcquisitionStates.Recording && this.acquisitionInstrument != null)
            {
                this.context.DataAcquisitionManager.AppendPneumaticStates(DateTime.Now - this.startAcquisitionTime, this.acquisitionInstrument.PneumaticModule.CurrentStates);
            }
        }

        /// <summary>
        /// Each instrument status change appends the loader, thermal and pneumatic status together,
        /// stamped with elapsed time since start.
        /// </summary>
        private void targetInstrument_StatusChanged(object sender, EventArgs e)
        {
            if (this.context.DataAcquisitionManager.State == DataAcquisitionStates.Recording && this.acquisitionInstrument != null)
            {
                this.context.DataAcquisitionManager.AppendInstrumentStatus(DateTime.Now - this.startAcquisitionTime, this.acquisitionInstrument.LoaderModule.Status, this.acquisitionInstrument.ThermalModule.Status, this.acquisitionInstrument.PneumaticModule.Status);
            }
        }

        /// <summary>
        /// Stops a recording: unsubscribes from the instrument, stops the pressure timer unless the
        /// carrier view still needs it, detaches both board handlers, then stops the recorder.
        /// Errors are reported and commands are re-queried either way.
        /// </summary>
        private void stopDataAcquisition_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (this.acquisitionInstrument != null)
                {
                    this.acquisitionInstrument.StatusChanged -= this.targetInstrument_StatusChanged;
                    this.acquisitionInstrument.PneumaticModule.CurrentStatesChanged -= this.PneumaticModule_CurrentStatesChanged;
                    this.acquisitionInstrument = null;
                }
                // The carrier view reads the same pressure timer, so the timer keeps running while
                // that window is still docked.
                if (this.carrierViewWindow == null || !this.dockSite.DocumentWindows.Contains(this.carrierViewWindow))
                {
                    this.context.PressureBoard.StopReadTimer();
                }

                this.context.PressureBoard.PressurePointReceived -= this.PressureBoard_PressurePointReceived; 
                this.context.TemperatureBoard.TemperaturePointReceived -= this.TemperatureBoard_TemperaturePointReceived;
                this.context.DataAcquisitionManager.Stop();
            }
            catch (Exception ex)
            {
                IDEExceptionMessageBox.ShowException("Unable to stop data acquisition", ex);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Refreshes the live recording's editor each time data is appended, as long as that
        /// document still has an editor.
        /// </summary>
        private void DataAcquisitionManager_DataAppended(object sender, EventArgs e)
        {
            if (this.recordingAcquisitionDocumentData != null && this.documentDataToEditorMapping.ContainsKey(this.recordingAcquisitionDocumentData))
            {
                this.documentDataToEditorMapping[this.recordingAcquisitionDocumentData].Update();
            }
        }

        /// <summary>
        /// Opens a live view of the running recording. A previous live window is closed first, so
        /// only one live view is shown at a time.
        /// </summary>
        private void showDataAcquisition_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.context.DataAcquisitionManager.State == DataAcquisitionStates.Recording)
            {
                if (this.recordingAcquisitionDocumentData != null && this.documentDataToWindowMapping.ContainsKey(this.recordingAcquisitionDocumentData))
                {
                    this.documentDataToWindowMapping[this.recordingAcquisitionDocumentData].Close();
                    this.recordingAcquisitionDocumentData = null;
                }

                this.context.DataAcquisitionManager.DataAppended += new EventHandler(this.DataAcquisitionManager_DataAppended);
                // The document wraps the manager's live recording container rather than a copy
                // read from the file, so its editor sees data as it is appended.
                this.recordingAcquisitionDocumentData = new DataAcquisitionDocumentData(this.context.DataAcquisitionManager.DestinationFile, this.context.DataAcquisitionManager.RecordingDataContainer);
                this.CurrentDocumentData = this.recordingAcquisitionDocumentData;
            }
        }

        /// <summary>
        /// Opens a saved acquisition file in a new document. The recording check is repeated here
        /// because fileOpenCommand_Execute calls this method directly, bypassing CanExecute.
        /// </summary>
        private void openDataAcquisitionFile_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.context.DataAcquisitionManager.State == DataAcquisitionStates.Recording)
            {
                return;
            }

            try
            {
                OpenFileDialog dlg = new OpenFileDialog()
                {
                    Title = "Open Data Acquisition File",
                    CheckFileExists = true,
                    DefaultExt = ".acqdb"
                };

                if (dlg.ShowDialog() == true)
                {
                    // The manager reads the chosen file into a container, which is wrapped in a
                    // document and made current so a window and editor are created for it.
                    DataAcquisitionDataContainer container = this.context.DataAcquisitionManager.OpenFile(dlg.FileName);
                    DataAcquisitionDocumentData data = new DataAcquisitionDocumentData(dlg.FileName, container);
                    this.CurrentDocumentData = data;
                }
            }
            catch (Exception ex)
            {
                IDEExceptionMessageBox.ShowException("Unable to open data acquisition file", ex);
            }

            // Re-queried after success and failure alike.
            CommandManager.InvalidateRequerySuggested();
        }

        private void exportDataAcquisitionFile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Export needs an acquisition document to be active and no recording in progress.
            e.CanExecute = this.CurrentDocumentData is DataAcquisitionDocumentData && this.context.DataAcquisitionManager.State != DataAcquisitionStates.Recording;
        }

        /// <summary>
        /// Exports the active acquisition document to CSV at a chosen sampling interval. Answering
        /// Yes uses 500 ms, which is 5,000,000 ticks of 100 ns, giving 2 Hz; No uses 50 ms, 500,000
        /// ticks, giving the 20 Hz named in the dialog title.
        /// </summary>
        private void exportDataAcquisitionFile_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog()
            {
                DefaultExt = ".txt",
                CheckPathExists = true,
                AddExtension = true,
                Title = "Select Export Data Acquisition File Destination at 20Hz",
                OverwritePrompt = true,
                Filter = "(*.txt) Text Files|*.txt|(*.*) All Files|*.*"
            };

            if (dlg.ShowDialog() == true)
            {
                try
                {
                    if (System.Windows.MessageBox.Show("Export at 2Hz?", "Export Frequency", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        ((this.CurrentDocumentData as DataAcquisitionDocumentData).DataContainer).ExportToCSV(dlg.FileName, TimeSpan.FromMilliseconds(500).Ticks);
                    }
                    else
                    {
                       ((this.CurrentDocumentData as DataAcquisitionDocumentData).DataContainer).ExportToCSV(dlg.FileName, TimeSpan.FromMilliseconds(50).Ticks);
                    }
                }
                catch (Exception ex)
                {
                    IDEExceptionMessageBox.ShowException("Unable to export data acquisition file", ex);
                }
            }
        }

        /// <summary>
        /// Exports the active acquisition document to an .xls file in a different compatible
        /// layout; the file dialog comes first and export errors are reported without closing
        /// anything.
        /// </summary>
        private void exportSensarrayDataAcquisitionFile_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog()
            {
                DefaultExt = ".xls",
                CheckPathExists = true,
                AddExtension = true,
                Title = "Select Export Sensarray Compatible Data Acquisition File Destination",
                OverwritePrompt = true,
                Filter = "(*.xls) Sensarray Files|*.xls|(*.*) All Files|*.*"
            };

            if (dlg.ShowDialog() == true)
            {
                try
                {
                    (this.CurrentDocumentData as DataAcquisitionDocumentData).DataContainer.ExportToSensarrayCompatible(dlg.FileName);
                }
                catch (Exception ex)
                {
                    IDEExceptionMessageBox.ShowException("Unable to export sensarray compatible data acquisition file", ex);
                }
            }
        }
        #endregion

        #region Commands - Instrument
        /// <summary>
        /// Connect is enabled only when a target exists and its device is closed.
        /// </summary>
        private void connectInstrument_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.targetInstrument != null && !this.targetInstrument.Device.IsOpen;
        }

        /// <summary>
        /// Disconnect and the commands sharing this handler are enabled only while the target
        /// device is open.
        /// </summary>
        private void disconnectInstrument_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.targetInstrument != null && this.targetInstrument.Device.IsOpen;
        }

        /// <summary>
        /// Opens a script, library or protocol chosen in the explorer tree. If it is already open,
        /// its window is activated instead of opening a second copy; scripts are matched by storage
        /// reference and protocols by file name.
        /// </summary>
        private void openExplorerItem_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is ScriptInformation)
            {
                ScriptInformation info = e.Parameter as ScriptInformation;

                foreach (var docPair in this.documentDataToWindowMapping)
                {
                    if (docPair.Key is ScriptDocumentData)
                    {
                        ScriptInformation currInfo = (docPair.Key as ScriptDocumentData).ScriptInformation;
                        if (currInfo != null && currInfo.Script != null && currInfo.Script.StorageReference == info.Script.StorageReference)
                        {
                            docPair.Value.Activate();
                            return;
                        }
                    }
                }

                // Libraries and scripts open as different document types, and that type later
                // decides whether run and validate treat the content as a library.
                if (info.IsLibrary)
                {
                    try
                    {
                        this.CurrentDocumentData = ScriptLibraryDocumentData.OpenScriptLibrary(this.context, info);
                    }
                    catch (Exception ex)
                    {
                        IDEExceptionMessageBox.ShowException("Unable to open installed script library file", ex);
                    }
                }
                else
                {
                    try
                    {
                        this.CurrentDocumentData = ScriptDocumentData.OpenScript(this.context, info);
                    }
                    catch (Exception ex)
                    {
                        IDEExceptionMessageBox.ShowException("Unable to open installed script file", ex);
                    }
                }

                // Handled is set whether or not opening succeeded, so the command does not route
                // further.
                e.Handled = true;
            }
            else if (e.Parameter is Protocol)
            {
                Protocol info = e.Parameter as Protocol;

                foreach (var docPair in this.documentDataToWindowMapping)
                {
                    if (docPair.Key is ProtocolDocumentData)
                    {
                        Protocol currInfo = (docPair.Key as ProtocolDocumentData).ThermalProtocol;
                        if (currInfo != null && currInfo.Filename == info.Filename)
                        {
                            docPair.Value.Activate();
                            return;
                        }
                    }
                }

                // Protocols open through OpenProtocol; failures are reported and no document is
                // created.
                try
                {
                    this.CurrentDocumentData = ProtocolDocumentData.OpenProtocol(info, true);
                }
                catch (Exception ex)
                {
                    IDEExceptionMessageBox.ShowException("Unable to open installed thermal protocol file", ex);
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Deletes a script or protocol after confirmation: removes it from storage, closes any
        /// open copy without an unsaved-changes prompt, and refreshes the manager so the explorer
        /// updates. If several open documents match, the last one found is closed.
        /// </summary>
        private void deleteExplorerItem_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is ScriptInformation)
            {
                ScriptInformation info = e.Parameter as ScriptInformation;
                if (System.Windows.MessageBox.Show("Are you sure you want to delete this script?", "Delete Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    this.context.ScriptManager.Storage.DeleteScript(info.Script);

                    DocumentData tmp = null;
                    foreach (var docPair in this.documentDataToWindowMapping)
                    {
                        if (docPair.Key is ScriptDocumentData)
                        {
                            ScriptInformation currInfo = (docPair.Key as ScriptDocumentData).ScriptInformation;
                            if (currInfo != null && currInfo.Script != null && currInfo.Script.StorageReference == info.Script.StorageReference)
                            {
                                tmp = docPair.Key;
                            }
                        }
                    }

                    if (tmp != null)
                    {
                        // CloseDocumentData closes without asking to save, which fits here since
                        // the stored item is already gone.
                        this.CloseDocumentData(tmp);
                    }

                    this.context.ScriptManager.Refresh();
                }
            }
            else if (e.Parameter is Protocol)
            {
                Protocol info = e.Parameter as Protocol;
                if (System.Windows.MessageBox.Show("Are you sure you want to delete this protocol?", "Delete Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    this.context.PclManager.DeleteProtocol(info);

                    DocumentData tmp = null;
                    foreach (var docPair in this.documentDataToWindowMapping)
                    {
                        if (docPair.Key is ProtocolDocumentData)
                        {
                            Protocol currInfo = (docPair.Key as ProtocolDocumentData).ThermalProtocol;
                            if (currInfo != null && currInfo.Filename == info.Filename)
                            {
                                tmp = docPair.Key;
                            }
                        }
                    }

                    if (tmp != null)
                    {
                        this.CloseDocumentData(tmp);
                    }

                    this.context.PclManager.Refresh();
                }
            }

            // Handled is set even when the parameter is of neither type or the user answered No.
            e.Handled = true;
        }

        /// <summary>
        /// Opens the target's device; errors are reported and commands re-queried so connect and
        /// disconnect swap state.
        /// </summary>
        private void connectInstrument_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.targetInstrument.Device.Open();
            }
            catch (Exception ex)
            {
                IDEExceptionMessageBox.ShowException("Unable to connect to instrument", ex);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Closes the target's device, reporting any error.
        /// </summary>
        private void disconnectInstrument_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.targetInstrument.Device.Close();
            }
            catch (Exception ex)
            {
                IDEExceptionMessageBox.ShowException("Unable to disconnect to instrument", ex);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Restarts the target's device, reporting any error.
        /// </summary>
        private void resetInstrument_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.targetInstrument.Device.Restart();
            }
            catch (Exception ex)
            {
                IDEExceptionMessageBox.ShowException("Unable to restart instrument", ex);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// After ejecting, the carrier and then the interface plate are cleared on the pneumatic
        /// module, since the shuttle no longer holds them.
        /// </summary>
        private void ejectShuttle_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.targetInstrument.Eject(true);
                this.targetInstrument.PneumaticModule.InstallChipCarrier(null);
                this.targetInstrument.PneumaticModule.InstallInterfacePlate(null);
            }
            catch (Exception ex)
            {
                IDEExceptionMessageBox.ShowException("Unable to eject shuttle", ex);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Loads the shuttle, with or without an options dialog, then installs the interface plate
        /// from the stored type and picks a chip carrier whose barcode prefix matches the scanned
        /// barcode. Any failure is reported and commands are re-queried.
        /// </summary>
        private void loadShuttle_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Defaults for the quick path; on the dialog path the out parameters of
                // AskLoadOptions overwrite all of them.
                bool doBeep = false;
                bool doDoorOpenCheck = false;
                bool manualInstallInterfacePlate = this.context.SkipInterfacePlate;
                bool skipBarcodeAndOrientation = false;
                string barcode = null;
                bool showDialog = true;
                InterfacePlateFlags ipFlag = InterfacePlateFlags.NO_INTERFACE_PLATE_INSTALLED;

                // With all four skip flags set the dialog is skipped and the default barcode is
                // used, with beep and door check enabled.
                if (this.context.SkipInterfacePlate && this.context.SkipThermalVacuum && this.context.SkipDoor  && this.context.SkipBarcodeAndOrientation )
                {
                    doBeep = true;
                    doDoorOpenCheck = true;
                    manualInstallInterfacePlate = true;
                    skipBarcodeAndOrientation = true;
                    barcode = this.context.SwSettings.DefaultBarcode;
                    showDialog = false;
                }

                // Short-circuit: on the quick path AskLoadOptions is never called, so the preset
                // values above are the ones used; on the dialog path a false result skips loading.
                if (!showDialog || IDELoadShuttleOptionWindow.AskLoadOptions(this.context, out doBeep, out doDoorOpenCheck, out manualInstallInterfacePlate, out skipBarcodeAndOrientation, out barcode, out ipFlag))
                {
                    // The barcode is stored trimmed; a null barcode stays null.
                    targetInstrument.LoaderModule.LastBarcode = barcode != null ? barcode.Trim() : null;

                    // Replace last barcode with default if not validated
                    if (barcode == null || barcode.Trim().Length != 10)
                    {
                        // Example: a barcode "  AB12 " trims to length 4, not 10, so with
                        // SkipBarcodeAndOrientation set on the resolved context the default
                        // barcode is stored instead.
                        if (Gen2Container.Current.Resolve<RuntimeContext>().SkipBarcodeAndOrientation == true)
                        {
                            targetInstrument.LoaderModule.LastBarcode = this.context.SwSettings.DefaultBarcode;
                        }
                    }
                    
                    // Set the mechanical interface
                    if (manualInstallInterfacePlate)
                    {
                        // On the quick path ipFlag is still NO_INTERFACE_PLATE_INSTALLED, because
                        // it is only set by the dialog.
                        targetInstrument.LoaderModule.StoredInterfacePlateType = ipFlag;
                    }

                    // Load takes the four flags chosen above; its outcome is read from the loader
                    // state, not from a return value.
                    targetInstrument.Load(doBeep, doDoorOpenCheck, manualInstallInterfacePlate, skipBarcodeAndOrientation);
                    
                    // READY means the load succeeded; any other state reports the loader's last
                    // error, if there is one.
                    if (targetInstrument.LoaderModule.State == LoaderModuleStates.READY)
                    {
                        // Now after loading first install the interface plate from flag
                        targetInstrument.PneumaticModule.InstallInterfacePlate(targetInstrument.LoaderModule.StoredInterfacePlateType, context.InterfacePlateManager.InterfacePlates);

                        if (targetInstrument.LoaderModule.LastBarcode != null)
                        {
                            // The carrier list is refreshed against the installed plate first. The
                            // first carrier whose BarcodePrefix starts the barcode wins, for
                            // example prefix "AB" matches "AB12345678", and a fresh instance of
                            // that carrier type is installed through its public parameterless
                            // constructor rather than the list item itself.
                            this.context.ChipCarrierManager.RefreshIpSupportedChipCarriers();
                            foreach (ChipCarrier carrier in this.context.ChipCarrierManager.IpSupportedChipCarriers)
                            {
                                if (targetInstrument.LoaderModule.LastBarcode.StartsWith(carrier.BarcodePrefix))
                                {
                                    this.targetInstrument.PneumaticModule.InstallChipCarrier((ChipCarrier)carrier.GetType().GetConstructor(Type.EmptyTypes).Invoke(null));
                                    break;
                                }
                            }

                            // A message box stating that the carrier is not supported by the current interface plate
                            if (this.targetInstrument.PneumaticModule.ChipCarrier == null)
                            {
                                // With no matching carrier an error naming the barcode and the
                                // plate type is shown; no exception is attached.
                                IDEExceptionMessageBox.ShowException(string.Format("Not supported carrier {0} for installed {1} interface plate ", targetInstrument.LoaderModule.LastBarcode, this.targetInstrument.LoaderModule.StoredInterfacePlateType.ToString()), null);
                            }


                        }
                    }
                    else
                    {
                        // Load did not reach READY; the loader's last error is shown if one was
                        // recorded.
                        IDEExceptionMessageBox.ShowException("Unable to load shuttle", targetInstrument.LoaderModule.LastError != null ? targetInstrument.LoaderModule.LastError.Exception : null);
                    }
                }

            }
            catch (Exception ex)
            {
                IDEExceptionMessageBox.ShowException("Unable to load shuttle", ex);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        private void closeShuttle_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Retract closes the shuttle; success is judged by the loader reaching READY.
                this.targetInstrument.Retract();
                if (this.targetInstrument.LoaderModule.State != LoaderModuleStates.READY)
                {
                    IDEExceptionMessageBox.ShowException("Unable to close shuttle", targetInstrument.LoaderModule.LastError != null ? targetInstrument.LoaderModule.LastError.Exception : null);
                }
            }
            catch (Exception ex)
            {
                IDEExceptionMessageBox.ShowException("Unable to close shuttle", ex);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Shows the instrument panel, creating model, panel and window on first use. Later calls
        /// re-point the model at the current target and re-dock the window if it was closed, then
        /// refresh the status shown.
        /// </summary>
        private void showInstrument_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.panelModel == null)
            {
                this.panelModel = new InstrumentViewModel(this.targetInstrument, this.Dispatcher);
            }
            else
            {
                this.panelModel.SetInstrument(this.targetInstrument);
            }

            if (this.instrumentPanelWindow == null)
            {
                // CanRaft lets the panel float as a separate window.
                this.instrumentPanelWindow = new DocumentWindow(this.dockSite) { CanRaft = true, Title = "Instrument Panel" };
                this.instrumentPanel = new InstrumentPanel(this.panelModel);
                this.instrumentPanelWindow.Content = this.instrumentPanel;
                this.instrumentPanelWindow.Activate();
            }
            else
            {
                // A closed document window is kept as an object but no longer belongs to the dock
                // site, so it is added back before activation.
                if (!this.dockSite.DocumentWindows.Contains(this.instrumentPanelWindow))
                {
                    this.dockSite.DocumentWindows.Add(this.instrumentPanelWindow);
                }

                this.instrumentPanelWindow.Activate();
            }

            this.panelModel.UpdateStatus();
        }

        /// <summary>
        /// Shows the carrier view, creating it once and reusing it later like the instrument panel.
        /// </summary>
        private void showCarrierView_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.carrierModel == null)
            {
                this.carrierModel = new CarrierViewModel(this.targetInstrument);
            }
            else
            {
                this.carrierModel.SetInstrument(this.targetInstrument);
            }

            if (this.carrierViewWindow == null)
            {
                this.carrierViewWindow = new DocumentWindow(this.dockSite) { CanRaft = true, Title = "Carrier View" };
                this.carrierViewPanel = new CarrierViewPanel(this.carrierModel);
                this.carrierViewWindow.Content = this.carrierViewPanel;
                this.carrierViewWindow.Activate();
            }
            else
            {
                if (!this.dockSite.DocumentWindows.Contains(this.carrierViewWindow))
                {
                    this.dockSite.DocumentWindows.Add(this.carrierViewWindow);
                }

                this.carrierViewWindow.Activate();
            }

            // The carrier view displays live pressures, so the read timer starts whenever the
            // pressure board is already open.
            if (this.context.PressureBoard.IsOpen)
            {
                this.context.PressureBoard.StartReadTimer();
            }

            e.Handled = true;
        }

        /// <summary>
        /// Shows the pneumatic view using the same create-once and re-dock pattern.
        /// </summary>
        private void showPneumaticView_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.pneumaticModel == null)
            {
                this.pneumaticModel = new PneumaticViewModel(this.targetInstrument);
            }
            else
            {
                this.pneumaticModel.SetInstrument(this.targetInstrument);
            }

            if (this.pneumaticViewWindow == null)
            {
                this.pneumaticViewWindow = new DocumentWindow(this.dockSite) { CanRaft = true, Title = "Pneumatic View" };
                this.pneumaticViewPanel = new PneumaticViewPanel(this.pneumaticModel);
                this.pneumaticViewWindow.Content = this.pneumaticViewPanel;
                this.pneumaticViewWindow.Activate();
            }
            else
            {
                if (!this.dockSite.DocumentWindows.Contains(this.pneumaticViewWindow))
                {
                    this.dockSite.DocumentWindows.Add(this.pneumaticViewWindow);
                }

                this.pneumaticViewWindow.Activate();
            }

            e.Handled = true;
        }

        /// <summary>
        /// Installs the interface plate chosen in the dialog as a fresh instance of its type;
        /// nothing happens if the dialog returns null.
        /// </summary>
        private void installInterfacePlate_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            InterfacePlate sel = ManualInstallInterfacePlateWindow.SelectItem(this.context);
            if (sel != null)
            {
                try
                {
                    this.targetInstrument.PneumaticModule.InstallInterfacePlate((InterfacePlate)sel.GetType().GetConstructor(Type.EmptyTypes).Invoke(null));
                    // When the target's type differs from the actual instrument's type, for
                    // example with the simulated target selected, the actual instrument also gets
                    // its own new instance of the plate.
                    if (this.targetInstrument.GetType() != this.context.Instrument.GetType())
                    {
                        this.context.Instrument.PneumaticModule.InstallInterfacePlate((InterfacePlate)sel.GetType().GetConstructor(Type.EmptyTypes).Invoke(null));
                    }
                }
                catch (Exception ex)
                {
                    IDEExceptionMessageBox.ShowException("Unable to install the interface plate", ex);
                }

                CommandManager.InvalidateRequerySuggested();
            }
        }

        private void removeInterfacePlate_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Passing null removes the installed plate.
                this.targetInstrument.PneumaticModule.InstallInterfacePlate(null);
            }
            catch (Exception ex)
            {
                IDEExceptionMessageBox.ShowException("Unable to remove the interface plate", ex);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Installs the chosen chip carrier as a fresh instance of its type, created through its
        /// public parameterless constructor.
        /// </summary>
        private void installCarrierChip_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            ChipCarrier sel = ManualChipCarrierInstallWindow.SelectItem(this.context);
            if (sel != null)
            {
                try
                {
                    this.targetInstrument.PneumaticModule.InstallChipCarrier((ChipCarrier)sel.GetType().GetConstructor(Type.EmptyTypes).Invoke(null));
                }
                catch (Exception ex)
                {
                    IDEExceptionMessageBox.ShowException("Unable to install the carrier chip", ex);
                }

                CommandManager.InvalidateRequerySuggested();
            }
        }

        private void removeCarrierChip_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Passing null removes the installed carrier.
                this.targetInstrument.PneumaticModule.InstallChipCarrier(null);
            }
            catch (Exception ex)
            {
                IDEExceptionMessageBox.ShowException("Unable to remove the carrier chip", ex);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Opens the pressure board and, if the carrier view is open, starts its read timer so that
        /// view receives live pressures.
        /// </summary>
        private void connectPressureArray_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.context.PressureBoard.Open();

                if (this.carrierViewWindow != null && this.carrierViewWindow.IsOpen)
                {
                    this.context.PressureBoard.StartReadTimer();
                }
            }
            catch (Exception ex)
            {
                IDEExceptionMessageBox.ShowException("Unable to connect to pressure array", ex);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Stops the read timer before closing the board, so the timer does not keep reading after
        /// the board is closed.
        /// </summary>
        private void disconnectPressureArray_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.context.PressureBoard.StopReadTimer();
                this.context.PressureBoard.Close();
            }
            catch (Exception ex)
            {
                IDEExceptionMessageBox.ShowException("Unable to disconnect to pressure array", ex);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Shows the carrier view for pressures using the same shared window as
        /// showCarrierView_Execute, then always starts the read timer, since this command is
        /// enabled only while the board is open.
        /// </summary>
        private void showPressureArray_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (this.carrierModel == null)
                {
                    this.carrierModel = new CarrierViewModel(this.targetInstrument);
                }
                else
                {
                    this.carrierModel.SetInstrument(this.targetInstrument);
                }

                if (this.carrierViewWindow == null)
                {
                    this.carrierViewWindow = new DocumentWindow(this.dockSite) { CanRaft = true, Title = "Carrier View" };
                    this.carrierViewPanel = new CarrierViewPanel(this.carrierModel);
                    this.carrierViewWindow.Content = this.carrierViewPanel;
                    this.carrierViewWindow.Activate();
                }
                else
                {
                    if (!this.dockSite.DocumentWindows.Contains(this.carrierViewWindow))
                    {
                        this.dockSite.DocumentWindows.Add(this.carrierViewWindow);
                    }

                    this.carrierViewWindow.Activate();
                }

                this.context.PressureBoard.StartReadTimer();
                e.Handled = true;
            }
            catch (Exception ex)
            {
                IDEExceptionMessageBox.ShowException("Unable to show the pressure array", ex);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        private void connectPressureArray_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Connect is enabled only when a pressure board exists and is closed.
            e.CanExecute = this.context.PressureBoard != null && !this.context.PressureBoard.IsOpen;
        }

        private void disconnectPressureArray_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disconnect and show are enabled only while the pressure board is open.
            e.CanExecute = this.context.PressureBoard != null && this.context.PressureBoard.IsOpen;
        }

        /// <summary>
        /// Opens the temperature board, then tries to load its calibration into the acquisition
        /// manager's TempConfig. A calibration failure is reported but not fatal, and
        /// SetDataStreamOff(false) runs in both cases; only a failure to open skips everything
        /// after Open.
        /// </summary>
        private void connectTemperatureArray_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.context.TemperatureBoard.Open();
                try
                {
                    this.context.TemperatureBoard.LoadConfiguration();
                    this.context.DataAcquisitionManager.TempConfig = this.context.TemperatureBoard.Configuration;
                }
                catch (Exception ex)
                {
                    IDEExceptionMessageBox.ShowException("Unable to load calibration from temperature array - Raw values will be displayed", ex);
                }

                this.context.TemperatureBoard.SetDataStreamOff(false);
            }
            catch (Exception ex)
            {
                IDEExceptionMessageBox.ShowException("Unable to connect to temperature array", ex);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        private void disconnectTemperatureArray_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Closes the temperature board and reports any error.
                this.context.TemperatureBoard.Close();
            }
            catch (Exception ex)
            {
                IDEExceptionMessageBox.ShowException("Unable to disconnect to temperature array", ex);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Shows the temperature array panel, creating it once. SetPanel links the model to the new
        /// panel, and on later calls SetBoard re-points the model at the context's board.
        /// </summary>
        private void showTemperatureArray_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (this.temperatureArrayPanelModel == null)
                {
                    this.temperatureArrayPanelModel = new TemperatureArrayViewModel(this.context.TemperatureBoard);
                }
                else
                {
                    this.temperatureArrayPanelModel.SetBoard(this.context.TemperatureBoard);
                }

                if (this.temperatureArrayPanelWindow == null)
                {
                    this.temperatureArrayPanelWindow = new DocumentWindow(this.dockSite) { CanRaft = true, Title = "Temperature Array View" };
                    this.temperatureArrayPanel = new TemperatureArrayPanel();
                    this.temperatureArrayPanelModel.SetPanel(this.temperatureArrayPanel);
                    this.temperatureArrayPanelWindow.Content = this.temperatureArrayPanel;
                    this.temperatureArrayPanelWindow.Activate();
                }
                else
                {
                    if (!this.dockSite.DocumentWindows.Contains(this.temperatureArrayPanelWindow))
                    {
                        this.dockSite.DocumentWindows.Add(this.temperatureArrayPanelWindow);
                    }

                    this.temperatureArrayPanelWindow.Activate();
                }
            }
            catch (Exception ex)
            {
                IDEExceptionMessageBox.ShowException("Unable to show the temperature array panel", ex);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        private void connectTemperatureArray_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Connect is enabled only when a temperature board exists and is closed.
            e.CanExecute = this.context.TemperatureBoard != null && !this.context.TemperatureBoard.IsOpen;
        }

        private void disconnectTemperatureArray_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disconnect and show are enabled only while the temperature board is open.
            e.CanExecute = this.context.TemperatureBoard != null && this.context.TemperatureBoard.IsOpen;
        }

        private void ejectShuttle_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Shuttle commands need an open target device and are blocked while the target script
            // runs.
            e.CanExecute = this.targetInstrument != null && this.targetInstrument.Device.IsOpen && this.targetScriptModule.State != ScriptModuleStates.Running;
        }

        private void loadShuttle_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.targetInstrument != null && this.targetInstrument.Device.IsOpen && this.targetScriptModule.State != ScriptModuleStates.Running;
        }

        private void closeShuttle_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.targetInstrument != null && this.targetInstrument.Device.IsOpen && this.targetScriptModule.State != ScriptModuleStates.Running;
        }

        /// <summary>
        /// Switches the device's status and temperature display modes with fixed numeric arguments,
        /// then refreshes the instrument panel if it exists.
        /// </summary>
        private void startInstrumentLogging_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.targetInstrument.Device.SetStatusDisplayMode(1, 4);
                this.targetInstrument.Device.SetTempDisplayMode(2, 0);
                if (this.panelModel != null)
                {
                    this.panelModel.UpdateStatus();
                }
            }
            catch (Exception ex)
            {
                IDEExceptionMessageBox.ShowException("Unable to start instrument logging", ex);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Switches both display modes back with different numeric arguments; unlike start, the
        /// instrument panel is not refreshed here.
        /// </summary>
        private void stopInstrumentLogging_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                this.targetInstrument.Device.SetStatusDisplayMode(0, 4);
                this.targetInstrument.Device.SetTempDisplayMode(0, 0);
            }
            catch (Exception ex)
            {
                IDEExceptionMessageBox.ShowException("Unable to stop instrument logging", ex);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        private void installInterfacePlate_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Installing a plate needs both script modules idle, an open target device that allows
            // manual installation, a pneumatic block, and no plate already installed.
            e.CanExecute = this.IsScriptModulesIdle() && this.targetInstrument != null && this.targetInstrument.Device.IsOpen && this.targetInstrument.CanManuallyInstallInterfacePlate && this.targetInstrument.PneumaticModule.InterfacePlate == null && this.targetInstrument.PneumaticModule.PneumaticBlock != null;
            e.Handled = true;
        }

        private void removeInterfacePlate_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Removing a plate needs the same conditions but with a plate present.
            e.CanExecute = this.IsScriptModulesIdle() && this.targetInstrument != null && this.targetInstrument.Device.IsOpen && this.targetInstrument.CanManuallyInstallInterfacePlate && this.targetInstrument.PneumaticModule.InterfacePlate != null && this.targetInstrument.PneumaticModule.PneumaticBlock != null;
            e.Handled = true;
        }

        private void installCarrierChip_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // A carrier needs an installed plate and no carrier yet, on top of the common
            // conditions.
            e.CanExecute = this.IsScriptModulesIdle() && this.targetInstrument != null && this.targetInstrument.Device.IsOpen && this.targetInstrument.CanManuallyInstallInterfacePlate && this.targetInstrument.PneumaticModule.InterfacePlate != null && this.targetInstrument.PneumaticModule.ChipCarrier == null && this.targetInstrument.PneumaticModule.PneumaticBlock != null;
            e.Handled = true;
        }

        private void removeCarrierChip_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Removing a carrier needs a carrier present; the plate is not checked.
            e.CanExecute = this.IsScriptModulesIdle() && this.targetInstrument != null && this.targetInstrument.Device.IsOpen && this.targetInstrument.CanManuallyInstallInterfacePlate && this.targetInstrument.PneumaticModule.ChipCarrier != null && this.targetInstrument.PneumaticModule.PneumaticBlock != null;
            e.Handled = true;
        }

        /// <summary>
        /// Makes the actual instrument and script module the target, rebinds the status panel and
        /// re-points any views already created. Views not yet created pick up the target on first
        /// show.
        /// </summary>
        private void selectActualTarget_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            this.isTargetSimulated = false;
            this.targetInstrument = this.context.Instrument;
            this.targetScriptModule = this.context.ScriptModule;
            this.TargetStatusPanel.DataContext = this.context.ScriptModule;
            if (this.panelModel != null)
            {
                this.panelModel.SetInstrument(this.targetInstrument);
            }

            if (this.pneumaticModel != null)
            {
                this.pneumaticModel.SetInstrument(this.targetInstrument);
            }

            if (this.carrierModel != null)
            {
                this.carrierModel.SetInstrument(this.targetInstrument);
            }

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Makes the variable-speed instrument and script module the target, mirroring
        /// selectActualTarget_Execute.
        /// </summary>
        private void selectSimulatedTarget_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            this.isTargetSimulated = true;
            this.targetInstrument = this.context.VariableSpeedInstrument;
            this.targetScriptModule = this.context.VariableSpeedScriptModule;
            this.TargetStatusPanel.DataContext = this.context.VariableSpeedScriptModule;
            if (this.panelModel != null)
            {
                this.panelModel.SetInstrument(this.targetInstrument);
            }

            if (this.pneumaticModel != null)
            {
                this.pneumaticModel.SetInstrument(this.targetInstrument);
            }

            if (this.carrierModel != null)
            {
                this.carrierModel.SetInstrument(this.targetInstrument);
            }


            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Reports the toggle's check state from the actual ScriptModule when the parameter
        /// supports it; the command itself is always enabled.
        /// </summary>
        private void setPreserveScope_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            ICheckableCommandParameter check = e.Parameter as ICheckableCommandParameter;
            if (check != null)
            {
                check.Handled = true;
                check.IsChecked = this.context.ScriptModule.PreserveScope;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// The new value is the inverse of the actual module's flag and is written to all three
        /// modules, so they always agree.
        /// </summary>
        private void setPreserveScope_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            bool preserve = !this.context.ScriptModule.PreserveScope;
            this.context.VariableSpeedScriptModule.PreserveScope = preserve;
            this.context.ScriptModule.PreserveScope = preserve;
            this.context.SimulatedScriptModule.PreserveScope = preserve;
        }

        /// <summary>
        /// Resets scope on all three modules so none keeps variables from an earlier run.
        /// </summary>
        private void resetScope_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            this.context.VariableSpeedScriptModule.ResetScope();
            this.context.ScriptModule.ResetScope();
            this.context.SimulatedScriptModule.ResetScope();
        }

        private void switchTarget_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Switching target is blocked while either script module is busy or a recording runs,
            // which keeps acquisitionInstrument equal to the target during a recording.
            e.CanExecute = this.IsScriptModulesIdle() && this.context.DataAcquisitionManager.State != DataAcquisitionStates.Recording;
            e.Handled = true;
        }

        /// <summary>
        /// Asks the target script to pause; commands are re-queried so pause and resume swap.
        /// </summary>
        private void requestPause_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            this.targetScriptModule.RequestPause();
            CommandManager.InvalidateRequerySuggested();
        }

        private void cancelRequestPause_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            this.targetScriptModule.CancelRequestPause();
            CommandManager.InvalidateRequerySuggested();
        }

        private void requestPause_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Pause can be requested only while running.
            e.CanExecute = this.targetScriptModule.State == ScriptModuleStates.Running;
            e.Handled = true;
        }

        private void cancelRequestPause_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Cancelling a pause request is allowed while running or paused.
            e.CanExecute = this.targetScriptModule.State == ScriptModuleStates.Running || this.targetScriptModule.State == ScriptModuleStates.Paused;
            e.Handled = true;
        }

        private void breakScript_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // Breaks execution of the target script.
            this.targetScriptModule.BreakExecution();
            CommandManager.InvalidateRequerySuggested();
        }

        private void resumeScript_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // Resuming does both steps: leaving the break and cancelling any pending pause
            // request.
            this.targetScriptModule.ResumeBreakExecution();
            this.targetScriptModule.CancelRequestPause();
            CommandManager.InvalidateRequerySuggested();
        }

        private void breakScript_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Break is enabled only while running and not already broken.
            e.CanExecute = this.targetScriptModule.State == ScriptModuleStates.Running && !this.targetScriptModule.IsExecutionBroken;
            e.Handled = true;
        }

        private void resumeScript_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Resume is enabled only while running or paused and currently broken.
            e.CanExecute = (this.targetScriptModule.State == ScriptModuleStates.Running || this.targetScriptModule.State == ScriptModuleStates.Paused) && this.targetScriptModule.IsExecutionBroken;
            e.Handled = true;
        }

        /// <summary>
        /// Validates the active script or library without running it: applies editor text, resets
        /// the simulated instrument and module, mirrors plate and carrier, then validates with
        /// console output muted and reports the result or the error.
        /// </summary>
        private void validateScript_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.IsCurrentDocumentScript() && this.IsScriptModulesIdle())
            {
                ScriptDocumentData doc = (ScriptDocumentData)this.CurrentDocumentData;
                IDocumentEditor editor = this.documentDataToEditorMapping[this.currentDocumentData];
                // Apply pushes the editor text into the document so doc.Content is current.
                editor.Apply();

                this.context.SimulatedInstrument.Idle();
                this.context.SimulatedScriptModule.Reset();

                try
                {
                    // Mirrors the target's plate onto the simulated instrument: no plate removes
                    // it, a different type installs a fresh instance of the target's type, and the
                    // same type is left alone, so for example plate A on both stays untouched.
                    if (this.targetInstrument.PneumaticModule.InterfacePlate == null)
                    {
                        this.context.SimulatedInstrument.PneumaticModule.InstallInterfacePlate(null);
                    }
                    else if (this.context.SimulatedInstrument.PneumaticModule.InterfacePlate == null || this.context.SimulatedInstrument.PneumaticModule.InterfacePlate.GetType() != this.targetInstrument.PneumaticModule.InterfacePlate.GetType())
                    {
                        this.context.SimulatedInstrument.PneumaticModule.InstallInterfacePlate((InterfacePlate)this.targetInstrument.PneumaticModule.InterfacePlate.GetType().GetConstructor(Type.EmptyTypes).Invoke(null));
                    }

                    // The chip carrier is mirrored by the same rule.
                    if (this.targetInstrument.PneumaticModule.ChipCarrier == null)
                    {
                        this.context.SimulatedInstrument.PneumaticModule.InstallChipCarrier(null);
                    }
                    else if (this.context.SimulatedInstrument.PneumaticModule.ChipCarrier == null || this.context.SimulatedInstrument.PneumaticModule.ChipCarrier.GetType() != this.targetInstrument.PneumaticModule.ChipCarrier.GetType())
                    {
                        this.context.SimulatedInstrument.PneumaticModule.InstallChipCarrier((ChipCarrier)this.targetInstrument.PneumaticModule.ChipCarrier.GetType().GetConstructor(Type.EmptyTypes).Invoke(null));
                    }
                }
                catch (Exception ex)
                {
                    IDEExceptionMessageBox.ShowException("Unable to install current target instrument interface plate and chip carrier on the validation instrument", ex);
                    // A mirroring failure stops before validation, so the console is never muted
                    // in that case.
                    return;
                }

                try
                {
                    // Console output is muted during validation and re-enabled in finally.
                    this.outputStream.IsEnabled = false;
                    if (doc is ScriptLibraryDocumentData)
                    {
                        // A library is validated alone, without the common scripts.
                        this.context.SimulatedScriptModule.Script = this.context.SimulatedScriptModule.ValidateLibraryFull(doc.Content);
                        this.context.SimulatedScriptModule.Reset();
                        System.Windows.MessageBox.Show(string.Format("The script library was successfully validated for syntax and structure errors"));
                    }
                    else
                    {
                        // A script is validated together with the storage's common scripts;
                        // validation also yields an estimated elapsed time.
                        this.context.SimulatedScriptModule.Script = this.context.SimulatedScriptModule.ValidateFull(doc.Content, this.context.ScriptManager.Storage.GetCommonScripts());
                        TimeSpan elapsedTime = this.context.SimulatedScriptModule.LastScriptElapsedTime;
                        this.context.SimulatedScriptModule.Reset();
                        // Days are folded into hours: an estimate of 1 day, 2 hours and 30 minutes
                        // is shown as 26 hours and 30 minutes.
                        System.Windows.MessageBox.Show(string.Format("The script was successfully validated for syntax and structure errors\nEstimated run time is {0} hours and {1} minutes", elapsedTime.Hours + elapsedTime.Days * 24, elapsedTime.Minutes));
                    }
                }
                catch (ScriptMissingMainFunctionException ex)
                {
                    IDEExceptionMessageBox.ShowException("The main function is missing", ex);
                }
                catch (ScriptInvalidCallException ex)
                {
                    IDEExceptionMessageBox.ShowException("There cannot be any calls to functions outside functions - yeap, that is one obscure message", ex);
                }
                catch (ScriptMissingRequiredFileException ex)
                {
                    // The finally block still runs after this return.
                    IDEExceptionMessageBox.ShowException("Script required file is missing", ex);
                    return;
                }
                catch (Exception ex)
                {
                    IDEExceptionMessageBox.ShowException("The script could not be fully validated for syntax errors - see console output for any addtional information", ex);
                }
                finally
                {
                    // Whatever the outcome, the simulated module loses its document, is reset, and
                    // console output comes back on.
                    this.context.SimulatedScriptModule.ScriptDocumentData = null;
                    this.context.SimulatedScriptModule.Reset();
                    this.outputStream.IsEnabled = true;
                }
            }
        }

        private void abortScript_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // Requests abort of the target script.
            this.targetScriptModule.RequestAbort();
        }

        private void abortScript_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Abort needs a script as the active document and a running target script.
            e.CanExecute = this.IsCurrentDocumentScript() && this.targetScriptModule.State == ScriptModuleStates.Running;
            e.Handled = true;
        }

        /// <summary>
        /// Runs the active script or library: validates it on the simulated module as
        /// validateScript_Execute does, then hands the validated script to the target module and
        /// runs it there. Any validation error is reported and nothing runs.
        /// </summary>
        private void runScript_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.IsCurrentDocumentScript() && this.IsScriptModulesIdle())
            {
                ScriptDocumentData doc = (ScriptDocumentData)this.CurrentDocumentData;
                IDocumentEditor editor = this.documentDataToEditorMapping[this.currentDocumentData];
                editor.Apply();

                this.context.SimulatedInstrument.Idle();
                this.context.SimulatedScriptModule.Reset();

                try
                {
                    if (this.targetInstrument.PneumaticModule.InterfacePlate == null)
                    {
                        this.context.SimulatedInstrument.PneumaticModule.InstallInterfacePlate(null);
                    }
                    else if (this.context.SimulatedInstrument.PneumaticModule.InterfacePlate == null || this.context.SimulatedInstrument.PneumaticModule.InterfacePlate.GetType() != this.targetInstrument.PneumaticModule.InterfacePlate.GetType())
                    {
                        this.context.SimulatedInstrument.PneumaticModule.InstallInterfacePlate((InterfacePlate)this.targetInstrument.PneumaticModule.InterfacePlate.GetType().GetConstructor(Type.EmptyTypes).Invoke(null));
                    }

                    if (this.targetInstrument.PneumaticModule.ChipCarrier == null)
                    {
                        this.context.SimulatedInstrument.PneumaticModule.InstallChipCarrier(null);
                    }
                    else if (this.context.SimulatedInstrument.PneumaticModule.ChipCarrier == null || this.context.SimulatedInstrument.PneumaticModule.ChipCarrier.GetType() != this.targetInstrument.PneumaticModule.ChipCarrier.GetType())
                    {
                        this.context.SimulatedInstrument.PneumaticModule.InstallChipCarrier((ChipCarrier)this.targetInstrument.PneumaticModule.ChipCarrier.GetType().GetConstructor(Type.EmptyTypes).Invoke(null));
                    }
                }
                catch (Exception ex)
                {
                    IDEExceptionMessageBox.ShowException("Unable to install current target instrument interface plate and chip carrier on the validation instrument", ex);
                    return;
                }

                try
                {
                    // Console output is muted only while validating.
                    this.outputStream.IsEnabled = false;
                    if (!(doc is ScriptLibraryDocumentData))
                    {
                        this.context.SimulatedScriptModule.Script = this.context.SimulatedScriptModule.ValidateFull(doc.Content, this.context.ScriptManager.Storage.GetCommonScripts());
                        TimeSpan elapsedTime = this.context.SimulatedScriptModule.LastScriptElapsedTime;
                    }
                    else
                    {
                        this.context.SimulatedScriptModule.Script = this.context.SimulatedScriptModule.ValidateLibraryFull(doc.Content);
                    }
                }
                catch (ScriptMissingMainFunctionException ex)
                {
                    IDEExceptionMessageBox.ShowException("The main function is missing", ex);
                    return;
                }
                catch (ScriptInvalidCallException ex)
                {
                    IDEExceptionMessageBox.ShowException("There cannot be any calls to functions outside functions - yeap, that is one obscure message, but it is true", ex);
                    return;
                }
                catch (ScriptMissingRequiredFileException ex)
                {
                    IDEExceptionMessageBox.ShowException("Script required file is missing", ex);
                    return;
                }
                catch (Exception ex)
                {
                    IDEExceptionMessageBox.ShowException("The script could not be fully validated for syntax errors - see console output for any additional information", ex);
                    return;
                }
                finally
                {
                    // A failed validation returns above; the console is not left muted.
                    this.outputStream.IsEnabled = true;
                }
                
                // The target module is reset before receiving the new script.
                this.targetScriptModule.Reset();
                this.outputStream.IsEnabled = true;

                // The target module takes the document and the script produced by validation on
                // the simulated module.
                this.targetScriptModule.ScriptDocumentData = doc;
                this.targetScriptModule.Script = this.context.SimulatedScriptModule.Script;
                // Common scripts are passed only for non-library documents; for a library the list
                // stays null.
                List<ScriptSource> commonScripts = null;
                if (!(doc is ScriptLibraryDocumentData))
                {
                    commonScripts = this.context.SimulatedScriptModule.CommonScriptSources;
                }

                // The simulated module is cleared once its script has been handed over.
                this.context.SimulatedScriptModule.ScriptDocumentData = null;
                this.context.SimulatedScriptModule.Reset();
                this.outputStream.IsEnabled = true;
                // Libraries run through RunLibrary; scripts run with the common scripts gathered
                // during validation.
                if ((this.CurrentDocumentData is ScriptLibraryDocumentData))
                {
                    this.targetScriptModule.RunLibrary();
                }
                else
                {
                    this.targetScriptModule.Run(false, commonScripts);
                }

                // If the target module is already in the Error state when Run returns, its last
                // error is reported.
                if (this.targetScriptModule.State == ScriptModuleStates.Error)
                {
                    IDEExceptionMessageBox.ShowException("The script could not be executed - see console output for any additional information", this.targetScriptModule.LastError.Exception);
                }
            }
        }

        private void scriptOperation_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Validate and run need a script as the active document and both script modules idle.
            e.CanExecute = false;
            if (this.IsCurrentDocumentScript())
            {
                e.CanExecute = this.IsScriptModulesIdle();
            }

            e.Handled = true;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Checks whether the current document data is a script
        /// </summary>
        /// <returns>Whether the current document data is a script</returns>
        public bool IsCurrentDocumentScript()
        {
            // A document counts as a script only if it is open with an editor; libraries pass too,
            // since ScriptLibraryDocumentData is a ScriptDocumentData.
            return this.currentDocumentData != null && this.documentDataToEditorMapping.ContainsKey(currentDocumentData) && this.currentDocumentData is ScriptDocumentData;
        }

        /// <summary>
        /// Checks whether the current document data is a protocol
        /// </summary>
        /// <returns>Whether the current document data is a protocol</returns>
        public bool IsCurrentDocumentProtocol()
        {
            // A document counts as a protocol only if it is open with an editor.
            return this.currentDocumentData != null && this.documentDataToEditorMapping.ContainsKey(currentDocumentData) && this.currentDocumentData is ProtocolDocumentData;
        }

        /// <summary>
        /// Checks whether the script module is idle
        /// </summary>
        /// <returns>Whether the script modules are idle</returns>
        public bool IsScriptModulesIdle()
        {
            // Idle, Finished, Aborted and Error all count as idle; both the actual and the
            // variable-speed module must be in one of them. The simulated module is not checked.
            return (this.context.ScriptModule.State == ScriptModuleStates.Idle || this.context.ScriptModule.State == ScriptModuleStates.Finished
                || this.context.ScriptModule.State == ScriptModuleStates.Aborted || this.context.ScriptModule.State == ScriptModuleStates.Error)
                && (this.context.VariableSpeedScriptModule.State == ScriptModuleStates.Idle || this.context.VariableSpeedScriptModule.State == ScriptModuleStates.Finished
                || this.context.VariableSpeedScriptModule.State == ScriptModuleStates.Aborted || this.context.VariableSpeedScriptModule.State == ScriptModuleStates.Error);
        }

        private void consoleCommandEntryTextBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Trailing newlines are trimmed from the entry before it is stored or run.
                ConsoleCommandEntry entry = new ConsoleCommandEntry() { DateTime = DateTime.Now, Content = this.consoleCommandEntryTextBox.Text.TrimEnd(new char[] { '\n', '\r' }) };
                this.consoleCommandEntries.Add(entry);
                // Adding the 101st entry drops the oldest, keeping the history at 100.
                if (this.consoleCommandEntries.Count > 100)
                {
                    this.consoleCommandEntries.RemoveAt(0);
                }

                this.consoleCommandHistoryList.ScrollIntoView(entry);
                this.consoleCommandEntryTextBox.Clear();
                // Browsing restarts from the newest entry after each run.
                this.currentConsoleEntryIndex = -1;
                this.RunConsoleCommandEntry(entry);
            }
            else if (e.Key == Key.Up)
            {
                // Up with 3 entries steps the index -1, 2, 1, 0, then stays at 0; with no entries
                // it stays -1 and the box is untouched.
                if (this.currentConsoleEntryIndex < 0)
                {
                    this.currentConsoleEntryIndex = this.consoleCommandEntries.Count - 1;
                }
                else
                {
                    this.currentConsoleEntryIndex = Math.Max(0, Math.Min(this.consoleCommandEntries.Count - 1, this.currentConsoleEntryIndex - 1));
                }

                if (this.currentConsoleEntryIndex >= 0)
                {
                    this.consoleCommandEntryTextBox.Text = this.consoleCommandEntries[this.currentConsoleEntryIndex].Content.TrimEnd(new char[] { '\n', '\r' });
                    this.consoleCommandEntryTextBox.CaretIndex = this.consoleCommandEntryTextBox.Text.Length;
                }
            }
            else if (e.Key == Key.Down)
            {
                // Down moves towards newer entries; moving past the newest, index Count - 1,
                // clears the box and returns to -1. With nothing being browsed, Down does nothing.
                if (this.currentConsoleEntryIndex >= 0)
                {
                    if (this.currentConsoleEntryIndex == this.consoleCommandEntries.Count - 1)
                    {
                        this.currentConsoleEntryIndex = -1;
                        this.consoleCommandEntryTextBox.Clear();
                        return;
                    }
                    else
                    {
                        this.currentConsoleEntryIndex = Math.Max(0, Math.Min(this.consoleCommandEntries.Count - 1, this.currentConsoleEntryIndex + 1));
                        this.consoleCommandEntryTextBox.Text = this.consoleCommandEntries[this.currentConsoleEntryIndex].Content.TrimEnd(new char[] { '\n', '\r' });
                        this.consoleCommandEntryTextBox.CaretIndex = this.consoleCommandEntryTextBox.Text.Length;
                    }
                }
            }
        }

        /// <summary>
        /// Double-clicking a history entry copies it into the input box with the caret at the end,
        /// without running it.
        /// </summary>
        private void consoleCommandHistoryListBoxItem_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (this.consoleCommandHistoryList.SelectedItem != null)
            { 
                ConsoleCommandEntry selectedEntry = (ConsoleCommandEntry)this.consoleCommandHistoryList.SelectedItem;
                this.consoleCommandEntryTextBox.Text = selectedEntry.Content.TrimEnd(new char[] { '\n', '\r' });
                this.consoleCommandEntryTextBox.Focus();
                this.consoleCommandEntryTextBox.CaretIndex = this.consoleCommandEntryTextBox.Text.Length;
            }
        }

        private void RunConsoleCommandEntry(ConsoleCommandEntry entry)
        {
            // Output is re-enabled so the command's results appear on the console.
            this.outputStream.IsEnabled = true;
            // A console line runs only when the target module allows it; otherwise a message is
            // written to the console instead.
            if (this.targetScriptModule.CanRunLine())
            {
                this.targetScriptModule.RunLine(entry.Content);
            }
            else
            {
                this.outputWriter.WriteLine("Cannot run console command as another script is already running");
            }
        }

        /// <summary>
        /// Activating a document window makes its document current and syncs the title and protocol
        /// view buttons. Activating any other window clears the current document. The field is set
        /// directly because the window already exists.
        /// </summary>
        private void dockSite_WindowActivated(object sender, DockingWindowEventArgs e)
        {
            if (e.Window is DocumentWindow && this.documentWindowToDataMapping.ContainsKey(e.Window as DocumentWindow))
            {
                this.currentDocumentData = this.documentWindowToDataMapping[e.Window as DocumentWindow];
                this.UpdateDocumentName();
                this.UpdateCurrentProtocolEditorViewMode();
                CommandManager.InvalidateRequerySuggested();
            }
            else
            {
                this.currentDocumentData = null;
                this.UpdateDocumentName();
                CommandManager.InvalidateRequerySuggested();
            }
        }

        #region FontSize Change handling
        /// <summary>
        /// Font changes go to the active document's editor; with no document or no editor the
        /// command stays unhandled.
        /// </summary>
        private void increaseFont_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.currentDocumentData != null && this.documentDataToEditorMapping.ContainsKey(this.currentDocumentData))
            {
                IDocumentEditor editor = this.documentDataToEditorMapping[this.currentDocumentData];
                editor.IncreaseFontSize();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Applies the checked state of the toggle to the active script editor and records it so
        /// later script editors start the same way; CanExecute restricts this to script editors.
        /// </summary>
        private void toggleSpaceVisibility_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.currentDocumentData != null && this.documentDataToEditorMapping.ContainsKey(this.currentDocumentData))
            {
                IDocumentEditor editor = this.documentDataToEditorMapping[this.currentDocumentData];
                CheckableCommandParameter para = e.Parameter as CheckableCommandParameter;
                ((IScriptDocumentEditor)editor).SetSpaceVisibility(para.IsChecked.Value);
                this.isSpaceVisible = para.IsChecked.Value;
                e.Handled = true;
            }
        }

        private void decreaseFont_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.currentDocumentData != null && this.documentDataToEditorMapping.ContainsKey(this.currentDocumentData))
            {
                IDocumentEditor editor = this.documentDataToEditorMapping[this.currentDocumentData];
                editor.DecreaseFontSize();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enabled only when the active document's editor allows font changes.
        /// </summary>
        private void changeFont_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.currentDocumentData != null && this.documentDataToEditorMapping.ContainsKey(this.currentDocumentData))
            {
                IDocumentEditor editor = this.documentDataToEditorMapping[this.currentDocumentData];
                e.CanExecute = editor.CanChangeFont;
            }
            else
            {
                e.CanExecute = false;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Whitespace visibility applies only to script editors.
        /// </summary>
        private void toggleSpaceVisibility_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.currentDocumentData != null && this.documentDataToEditorMapping.ContainsKey(this.currentDocumentData))
            {
                IDocumentEditor editor = this.documentDataToEditorMapping[this.currentDocumentData];
                e.CanExecute = editor is IScriptDocumentEditor;
            }
            else
            {
                e.CanExecute = false;
            }

            e.Handled = true;
        }
        #endregion

        #region File Menu Command Handling
        private void applicationExitCommand_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            ((App)App.Current).TriggerExit();
        }

        /// <summary>
        /// Closes the active document window, asking about unsaved changes. Yes schedules the close
        /// and runs Save, and the save handler closes the document once it no longer needs saving;
        /// No closes without saving; Cancel keeps it.
        /// </summary>
        private void fileCloseCommand_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.dockSite.ActiveWindow != null && this.dockSite.ActiveWindow is DocumentWindow)
            {
                e.Handled = true;
                DocumentWindow window = this.dockSite.ActiveWindow as DocumentWindow;
                if (window != null && this.documentWindowToDataMapping.ContainsKey(window))
                {
                    DocumentData docData = this.documentWindowToDataMapping[window];
                    if (docData.NeedsSaving)
                    {
                        string message;
                        if (docData.IsPreviouslySaved)
                        {
                            message = string.Format("'{0}' needs to be saved. Do you want to save changes of '{0}'?", docData.DisplayName);
                        }
                        else
                        {
                            message = string.Format("'{0}' has not been saved yet. Do you want to save '{0}'?", docData.DisplayName);
                        }

                        MessageBoxResult result = System.Windows.MessageBox.Show(message, docData.DisplayName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
                        if (result == MessageBoxResult.No)
                        {
                            this.CloseDocumentData(docData);
                            return;
                        }
                        else if (result == MessageBoxResult.Cancel)
                        {
                            return;
                        }
                        else if (result == MessageBoxResult.Yes)
                        {
                            docData.ScheduleClose();
                            ApplicationCommands.Save.Execute(docData, window);
                            return;
                        }
                    }
                    else
                    {
                        this.CloseDocumentData(docData);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the document from all three maps before closing its window, so any closing
        /// handler looking the window up finds no entry and neither prompts nor closes again. Then
        /// the previous document is activated and the title refreshed.
        /// </summary>
        private void CloseDocumentData(DocumentData data)
        {
            if (this.documentDataToWindowMapping.ContainsKey(data))
            {
                DocumentWindow window = this.documentDataToWindowMapping[data];
                this.documentDataToWindowMapping.Remove(data);
                this.documentDataToEditorMapping.Remove(data);
                this.documentWindowToDataMapping.Remove(window);
                window.Close();
                this.dockSite.ActivatePreviousDocument();
                this.UpdateDocumentName();
            }
        }

        /// <summary>
        /// Saves the active document. The editor saves first; a previously saved document then
        /// saves to its known place, and an unsaved one asks for a destination depending on its
        /// type.
        /// </summary>
        private void fileSaveCommand_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.currentDocumentData != null)
            {
                this.documentDataToEditorMapping[this.currentDocumentData].Save();
            }

            if (this.CurrentDocumentData.IsPreviouslySaved)
            {
                this.CurrentDocumentData.Save(this.context);
            }
            else
            {
                ScriptDocumentData doc = this.currentDocumentData as ScriptDocumentData;
                ScriptLibraryDocumentData docLibrary = this.currentDocumentData as ScriptLibraryDocumentData;

                if (doc != null && doc.IsStandalone && docLibrary == null)
                {
                    // Standalone scripts are saved to a chosen file without an extension being
                    // added.
                    SaveFileDialog saveDlg = new SaveFileDialog() { OverwritePrompt = true, ValidateNames = true, AddExtension = false, Filter = "Standalone Script Files (*.py,*.pyd,*.pyc)|*.py;*.pyd;*.pyc" };
                    if (saveDlg.ShowDialog() == true)
                    {
                        doc.FileName = saveDlg.FileName;
                        doc.Save(this.context);
                    }
                }
                else if (doc != null && !doc.IsStandalone && docLibrary == null)
                {
                    // SaveScript returns the chosen path or null on cancel; a path ending in
                    // Ramp.py gives the short storage reference Ramp.
                    string saveDest = SaveWindowScript.SaveScript(this.context, false);
                    if (saveDest != null)
                    {
                        doc.ScriptInformation = new ScriptInformation() { Script = new Script() };
                        doc.ScriptInformation.Script.ShortStorageReference = Path.GetFileNameWithoutExtension(saveDest);
                        doc.FileName = saveDest;
                        doc.Save(this.context);
                        this.context.ScriptManager.Refresh();
                    }
                }
                else if (docLibrary != null && !docLibrary.IsStandalone)
                {
                    string saveDest = SaveWindowScript.SaveScript(this.context, true);
                    if (saveDest != null)
                    {
                        doc.ScriptInformation = new ScriptInformation() { IsLibrary = true, IsValid = true, Script = new Script() };
                        doc.ScriptInformation.Script.ShortStorageReference = Path.GetFileNameWithoutExtension(saveDest);
                        doc.FileName = saveDest;
                        doc.Save(this.context);
                        this.context.ScriptManager.Refresh();
                    }
                }
                else if (this.currentDocumentData as ProtocolDocumentData != null)
                {
                    ProtocolDocumentData data = (ProtocolDocumentData)this.currentDocumentData;
                    data.Save(this.context);
                    this.context.PclManager.Refresh();
                }
                else if (this.currentDocumentData as TextDocumentData != null)
                {
                    TextDocumentData textDocData = (TextDocumentData)this.currentDocumentData;
                    {
                        // Text documents are saved to a chosen .txt file.
                        SaveFileDialog saveDlg = new SaveFileDialog() { OverwritePrompt = true, ValidateNames = true, AddExtension = true, DefaultExt = ".txt", Filter = "Standalone Text Files (*.txt)|*.txt" };
                        if (saveDlg.ShowDialog() == true)
                        {
                            textDocData.Path = saveDlg.FileName;
                            textDocData.Save(this.context);
                        }
                    }
                }
            }

            // If a close was scheduled and the save succeeded, the document closes now; if the
            // user cancelled a dialog, it still needs saving and stays open.
            if (this.currentDocumentData != null && this.currentDocumentData.IsClosePending && !this.currentDocumentData.NeedsSaving)
            {
                this.CloseDocumentData(this.currentDocumentData);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Save As first applies editor text, then asks for a new destination by document type and
        /// saves there.
        /// </summary>
        private void fileSaveAsCommand_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.currentDocumentData != null)
            {
                this.documentDataToEditorMapping[this.currentDocumentData].Apply();
            }

            ScriptDocumentData doc = this.currentDocumentData as ScriptDocumentData;
            ScriptLibraryDocumentData docLibrary = this.currentDocumentData as ScriptLibraryDocumentData;
            if (doc != null && doc.IsStandalone)
            {
                SaveFileDialog saveDlg = new SaveFileDialog() { OverwritePrompt = true, ValidateNames = true, AddExtension = false, Filter = "Standalone Script Files (*.py,*.pyd,*.pyc)|*.py;*.pyd;*.pyc" };
                // The dialog is prefilled with the current file name without its extension.
                saveDlg.FileName = Path.GetFileNameWithoutExtension(doc.FileName);
                if (saveDlg.ShowDialog() == true)
                {
                    doc.FileName = saveDlg.FileName;
                    doc.Save(this.context);
                }
            }
            else if (doc != null && !doc.IsStandalone && docLibrary == null)
            {
                string saveDest = SaveWindowScript.SaveScript(this.context, false);
                if (saveDest != null)
                {
                    // Existing script information is kept; only its short reference and file name
                    // change.
                    if (doc.ScriptInformation == null)
                    {
                        doc.ScriptInformation = new ScriptInformation()
                        {
                            Script = new Script()
                        };
                    }

                    doc.ScriptInformation.Script.ShortStorageReference = Path.GetFileNameWithoutExtension(saveDest);
                    doc.FileName = saveDest;
                    doc.Save(this.context);
                    this.context.ScriptManager.Refresh();
                }
            }
            else if (docLibrary != null && !docLibrary.IsStandalone)
            {
                string saveDest = SaveWindowScript.SaveScript(this.context, true);
                if (saveDest != null)
                {
                    // A library without script information gets one marked as a valid library.
                    if (doc.ScriptInformation == null)
                    {
                        doc.ScriptInformation = new ScriptInformation()
                        {
                            IsLibrary = true,
                            IsValid = true,
                            Script = new Script()
                        };
                    }

                    doc.ScriptInformation.Script.ShortStorageReference = Path.GetFileNameWithoutExtension(saveDest);
                    doc.FileName = saveDest;
                    doc.Save(this.context);
                    this.context.ScriptManager.Refresh();
                }
            }
            else if (this.currentDocumentData as TextDocumentData != null)
            {
                TextDocumentData textDocData = (TextDocumentData)this.currentDocumentData;
                {
                    SaveFileDialog saveDlg = new SaveFileDialog() { OverwritePrompt = true, ValidateNames = true, AddExtension = true, DefaultExt = ".txt", Filter = "Standalone Text Files (*.txt)|*.txt" };
                    saveDlg.FileName = textDocData.Path;
                    if (saveDlg.ShowDialog() == true)
                    {
                        textDocData.Path = saveDlg.FileName;
                        textDocData.Save(this.context);
                    }
                }
            }
            else if (this.currentDocumentData as ProtocolDocumentData != null)
            {
                // Protocols are duplicated under the new name, the original document is closed,
                // and the duplicate is opened in its place.
                ProtocolDocumentData originalData = (ProtocolDocumentData)this.currentDocumentData;
                {
                    SaveFileDialog saveDlg = new SaveFileDialog() { OverwritePrompt = true, ValidateNames = true, AddExtension = false, Filter = string.Format("Thermal Protocol Files ({0})|{1}", "*" + FolderManager.ProtocolFileExtenson, "*" + FolderManager.ProtocolFileExtenson), };
                    saveDlg.FileName = Path.GetFileName(originalData.FileName);
                    if (saveDlg.ShowDialog() == true)
                    {
                        // A chosen file Copy2 with the protocol extension gives the protocol name
                        // Copy2.
                        string saveDest = Path.GetFileNameWithoutExtension(saveDlg.FileName);
                        // A blank name is ignored, so nothing is duplicated.
                        if (!String.IsNullOrWhiteSpace(saveDest))
                        {
                            Protocol protocol = originalData.Duplicate(this.context, saveDest);
                            this.CloseDocumentData(this.currentDocumentData);
                            this.CurrentDocumentData = ProtocolDocumentData.OpenProtocol(protocol, true);
                            this.context.PclManager.Refresh();
                        }
                    }
                }
            }

            // Same scheduled-close rule as in fileSaveCommand_Execute.
            if (this.currentDocumentData != null && this.currentDocumentData.IsClosePending && !this.currentDocumentData.NeedsSaving)
            {
                this.CloseDocumentData(this.currentDocumentData);
            }

            e.Handled = true;
        }

        private void filePrintCommand_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // Print only marks the command handled.
            e.Handled = true;
        }

        private void fileNewScript_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // New scripts start from the template embedded in this assembly.
            ScriptDocumentData data = DocumentData.CreateNewScript();
            using (Stream s = Assembly.GetAssembly(typeof(IDEMainWindow)).GetManifestResourceStream("Gen2Controller.DefaultScriptTemplate.txt"))
            {
                using (StreamReader reader = new StreamReader(s))
                {
                    data.Content = reader.ReadToEnd();
                }
            }

            this.CurrentDocumentData = data;
            e.Handled = true;
        }

        private void fileNewScriptLibrary_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // A new library document opens empty.
            this.CurrentDocumentData = DocumentData.CreateNewScriptLibrary();
            e.Handled = true;
        }

        private void fileNewProtocol_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // A new protocol is created through the context, then opened.
            ProtocolDocumentData data = ProtocolDocumentData.CreateNewProtocol(this.context);
            this.CurrentDocumentData = data;
            e.Handled = true;
        }

        private void fileNewText_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // A new text document opens empty.
            this.CurrentDocumentData = new TextDocumentData();
            e.Handled = true;
        }

        private void fileOpenCommand_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // A recent-document reference only shows a message here.
            if (e.Parameter is IDocumentReference)
            {
                System.Windows.MessageBox.Show("Open document '" + ((IDocumentReference)e.Parameter).Name + "' here.", "Open Recent Document", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                return;
            }

            // Without a parameter of the right type the open command behaves as Text.
            OpenCommandParameterType parameter = OpenCommandParameterType.Text;
            if (e.Parameter != null && e.Parameter is OpenCommandParameterType)
            {
                parameter = (OpenCommandParameterType)e.Parameter;
            }

            if (parameter == OpenCommandParameterType.Script)
            {
                ScriptInformation scriptInfo = OpenWindowScript.OpenScript(App.Container.Resolve<RuntimeContext>(), false);
                if (scriptInfo != null)
                {
                    try
                    {
                        this.CurrentDocumentData = ScriptDocumentData.OpenScript(this.context, scriptInfo);
                    }
                    catch (Exception ex)
                    {
                        IDEExceptionMessageBox.ShowException("Unable to open installed script file", ex);
                    }
                }
            }
            else if (parameter == OpenCommandParameterType.ScriptLibrary)
            {
                ScriptInformation scriptInfo = OpenWindowScript.OpenScript(App.Container.Resolve<RuntimeContext>(), true);
                if (scriptInfo != null)
                {
                    try
                    {
                        this.CurrentDocumentData = ScriptLibraryDocumentData.OpenScriptLibrary(this.context, scriptInfo);
                    }
                    catch (Exception ex)
                    {
                        IDEExceptionMessageBox.ShowException("Unable to open installed script library file", ex);
                    }
                }
            }
            else if (parameter == OpenCommandParameterType.DataAcquisition)
            {
                // The handler does not read its event arguments, so passing null is enough.
                this.openDataAcquisitionFile_Execute(this, null);
            }
            else if (parameter == OpenCommandParameterType.ThermalProtocol)
            {
                OpenFileDialog dlg = new OpenFileDialog { DefaultExt = FolderManager.ProtocolFileExtenson, CheckFileExists = true, Filter = string.Format("Thermal Protocol Files ({0})|{1}", "*" + FolderManager.ProtocolFileExtenson, "*" + FolderManager.ProtocolFileExtenson) };
                if (dlg.ShowDialog() == true)
                {
                    // The protocol is loaded through the protocol manager, then opened.
                    Protocol protocol = context.PclManager.LoadProtocol(dlg.FileName, true);
                    this.CurrentDocumentData = ProtocolDocumentData.OpenProtocol(protocol, true);
                }
            }
            else
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.DefaultExt = ".py";
                dlg.CheckFileExists = true;

                // The dialog filter follows the parameter; with no parameter both script and text
                // files are offered.
                if (e.Parameter != null && e.Parameter is OpenCommandParameterType)
                {
                    parameter = (OpenCommandParameterType)e.Parameter;
                    if (parameter == OpenCommandParameterType.StandaloneScript)
                    {
                        dlg.Filter = "Standalone Script Files (*.py,*.pyd,*.pyc)|*.py;*.pyd;*.pyc";
                    }
                    else if (parameter == OpenCommandParameterType.Text)
                    {
                        dlg.Filter = "Standalone Text Files (*.txt)|*.txt";
                    }
                }
                else
                {
                    dlg.Filter = "Standalone Script Files (*.py,*.pyd,*.pyc)|*.py;*.pyd;*.pyc|Standalone Text Files (*.txt)|*.txt";
                }

                if (dlg.ShowDialog() == true)
                {
                    // GetExtension returns the extension with its leading dot, lowercased here, so
                    // Run.PY gives .py. Files with any other extension are ignored.
                    string ext = Path.GetExtension(dlg.FileName);
                    ext = ext.ToLowerInvariant();
                    if (ext == "py" || ext == ".py" || ext == "pyd" || ext == ".pyd" || ext == ".pyc" || ext == "pyc")
                    {
                        try
                        {
                            this.CurrentDocumentData = ScriptDocumentData.OpenStandaloneScript(this.context, dlg.FileName);
                        }
                        catch (Exception ex)
                        {
                            IDEExceptionMessageBox.ShowException("Unable to open standalone script file", ex);
                        }
                    }
                    else if (ext == "txt" || ext == ".txt")
                    {
                        try
                        {
                            this.CurrentDocumentData = TextDocumentData.OpenText(dlg.FileName);
                        }
                        catch
                        {
                            System.Windows.MessageBox.Show("Unable to open standalone text file");
                        }
                    }
                }
            }
        }
        #endregion

        #region CanExecute helpers
        private void fileRequired_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save, Save As and Close need an active document and an allowed domain.
            e.CanExecute = this.CurrentDocumentData != null && this.context.IsAllowedDomain;
            e.Handled = true;
        }

        private void filePrint_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Printing is enabled only for text and script documents.
            e.CanExecute = this.CurrentDocumentData != null && (this.CurrentDocumentData is TextDocumentData || this.CurrentDocumentData is ScriptDocumentData);
            e.Handled = true;
        }

        private void fileNew_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // New commands need an allowed domain.
            e.CanExecute = this.context.IsAllowedDomain;
            e.Handled = true;
        }

        #endregion
        #endregion

        /// <summary>
        /// Updates the document name
        /// </summary>
        private void UpdateDocumentName()
        {
            // Shows the active document's display name, or clears it when no document is active,
            // then re-queries commands.
            if (this.currentDocumentData != null)
            {
                this.DocumentName = this.currentDocumentData.DisplayName;
            }
            else
            {
                this.DocumentName = null;
            }

            CommandManager.InvalidateRequerySuggested();
        }

        private void UpdateCurrentProtocolEditorViewMode()
        {
            // Syncs the Fit and Fixed radio buttons with the active protocol editor's slice-width
            // mode.
            if (this.currentDocumentData != null && this.currentDocumentData is ProtocolDocumentData)
            {
                IProtocolDocumentEditor editor = (IProtocolDocumentEditor)this.documentDataToEditorMapping[(ProtocolDocumentData)this.CurrentDocumentData];
                this.ProtocolViewFitRadioBtn.IsChecked = !editor.IsFixedSliceWidth;
                this.ProtocolViewFixedRadioBtn.IsChecked = editor.IsFixedSliceWidth;
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Gets or sets the current document data
        /// </summary>
        public DocumentData CurrentDocumentData
        {
            get
            {
                return this.currentDocumentData;
            }

            set
            {
                // Assigning the same value changes nothing but still refreshes the name. An
                // already open document is focused; a new one gets a window and an editor chosen
                // by its type.
                if (this.currentDocumentData != value)
                {
                    this.currentDocumentData = value;
                    if (this.documentDataToWindowMapping.ContainsKey(this.currentDocumentData))
                    {
                        this.documentDataToWindowMapping[this.currentDocumentData].Focus();
                        this.UpdateCurrentProtocolEditorViewMode();
                    }
                    else if (this.currentDocumentData != null)
                    {
                        if (this.currentDocumentData is ScriptDocumentData ||
                            this.currentDocumentData is ScriptLibraryDocumentData)
                        {
                            DocumentWindow window = new DocumentWindow(this.dockSite);
                            IScriptDocumentEditor editor = Gen2Container.Current.Resolve<IScriptDocumentEditor>();
                            // All three maps are filled before the editor is created and loaded.
                            this.documentDataToWindowMapping.Add(this.currentDocumentData, window);
                            this.documentDataToEditorMapping.Add(this.currentDocumentData, editor);
                            this.documentWindowToDataMapping.Add(window, this.currentDocumentData);
                            editor.Create(window);
                            editor.Load(this.currentDocumentData);
                            // New script editors start with the remembered whitespace setting, and
                            // become read-only when the domain is not allowed.
                            editor.SetSpaceVisibility(this.isSpaceVisible);
                            if (!this.context.IsAllowedDomain)
                            {
                                editor.SetReadOnlyMode();
                            }

                            // The tab title is bound one way to the document's Title, so title
                            // changes on the document show on the tab.
                            window.SetBinding(DocumentWindow.TitleProperty, new System.Windows.Data.Binding("Title") { Source = this.currentDocumentData, Mode = System.Windows.Data.BindingMode.OneWay });
                            window.Activate();
                        }
                        else if (this.currentDocumentData is TextDocumentData)
                        {
                            DocumentWindow window = new DocumentWindow(this.dockSite);
                            ITextDocumentEditor editor = Gen2Container.Current.Resolve<ITextDocumentEditor>();
                            this.documentDataToWindowMapping.Add(this.currentDocumentData, window);
                            this.documentDataToEditorMapping.Add(this.currentDocumentData, editor);
                            this.documentWindowToDataMapping.Add(window, this.currentDocumentData);
                            editor.Create(window);
                            editor.Load(this.currentDocumentData);
                            window.SetBinding(DocumentWindow.TitleProperty, new System.Windows.Data.Binding("Title") { Source = this.currentDocumentData, Mode = System.Windows.Data.BindingMode.OneWay });
                            window.Activate();
                        }
                        else if (this.currentDocumentData is DataAcquisitionDocumentData)
                        {
                            DocumentWindow window = new DocumentWindow(this.dockSite);
                            IDataAcquisitionDocumentEditor editor = Gen2Container.Current.Resolve<IDataAcquisitionDocumentEditor>();
                            this.documentDataToWindowMapping.Add(this.currentDocumentData, window);
                            this.documentDataToEditorMapping.Add(this.currentDocumentData, editor);
                            this.documentWindowToDataMapping.Add(window, this.currentDocumentData);
                            editor.Create(window);
                            editor.Load(this.currentDocumentData);
                            window.SetBinding(DocumentWindow.TitleProperty, new System.Windows.Data.Binding("Title") { Source = this.currentDocumentData, Mode = System.Windows.Data.BindingMode.OneWay });
                            window.Activate();
                        }
                        else if (this.currentDocumentData is ProtocolDocumentData)
                        {
                            DocumentWindow window = new DocumentWindow(this.dockSite);
                            IProtocolDocumentEditor editor = Gen2Container.Current.Resolve<IProtocolDocumentEditor>();
                            this.documentDataToWindowMapping.Add(this.currentDocumentData, window);
                            this.documentDataToEditorMapping.Add(this.currentDocumentData, editor);
                            this.documentWindowToDataMapping.Add(window, this.currentDocumentData);
                            editor.Create(window);
                            editor.Load(this.currentDocumentData);
                            window.SetBinding(DocumentWindow.TitleProperty, new System.Windows.Data.Binding("Title") { Source = this.currentDocumentData, Mode = System.Windows.Data.BindingMode.OneWay });
                            window.Activate();
                            // Update runs after the window is activated, then the view buttons are
                            // synced with the editor.
                            editor.Update();
                            this.UpdateCurrentProtocolEditorViewMode();
                        }
                    }
                }

                this.UpdateDocumentName();
            }
        }

        /// <summary>
        /// Apply template
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Refreshes the document name once the template is applied.
            base.OnApplyTemplate();
            this.UpdateDocumentName();
        }

        /// <summary>
        /// Render size changed
        /// </summary>
        /// <param name="sizeInfo"></param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Every open protocol editor is redrawn when the window size changes.
            foreach (KeyValuePair<DocumentData, IDocumentEditor> pair in this.documentDataToEditorMapping)
            {
                if (pair.Value is ProtocolDocumentEditor)
                {
                    ((ProtocolDocumentEditor)pair.Value).Update();
                }
            }
        }
            
        /// <summary>
        /// Handles a document window closing. For unsaved documents: No closes without saving,
        /// Cancel cancels, and Yes cancels this close and saves with the close scheduled. Saved
        /// documents simply close; if it is the live recording view, its DataAppended handler is
        /// detached first.
        /// </summary>
        private void dockSite_WindowClosing(object sender, DockingWindowEventArgs e)
        {
            DocumentWindow window = e.Window as DocumentWindow;
            if (window != null && this.documentWindowToDataMapping.ContainsKey(window))
            {
                DocumentData docData = this.documentWindowToDataMapping[window];
                if (docData.NeedsSaving)
                {
                    string message;
                    if (docData.IsPreviouslySaved)
                    {
                        message = string.Format("'{0}' needs to be saved. Do you want to save changes of '{0}'?", docData.DisplayName);
                    }
                    else
                    {
                        message = string.Format("'{0}' has not been saved yet. Do you want to save '{0}'?", docData.DisplayName);
                    }
                    
                    MessageBoxResult result = System.Windows.MessageBox.Show(message, docData.DisplayName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
                    if (result == MessageBoxResult.No)
                    {
                        e.Cancel = false;
                        e.Handled = true;
                        this.CloseDocumentData(docData);
                    }
                    else if (result == MessageBoxResult.Cancel)
                    {
                        e.Cancel = true;
                        e.Handled = true;
                    }
                    else if (result == MessageBoxResult.Yes)
                    {
                        e.Cancel = true;
                        e.Handled = true;
                        docData.ScheduleClose();
                        ApplicationCommands.Save.Execute(docData, window);
                    }
                }
                else
                {
                    // Closing the live recording view stops its updates.
                    if (this.recordingAcquisitionDocumentData != null && this.recordingAcquisitionDocumentData == docData)
                    {
                        this.recordingAcquisitionDocumentData = null;
                        this.context.DataAcquisitionManager.DataAppended -= new EventHandler(this.DataAcquisitionManager_DataAppended);
                    }

                    this.CloseDocumentData(docData);
                }
            }

            // The pressure read timer is shared by the carrier view and pressure recording.
            // Closing the carrier view stops it only while no recording is running.
            if (window != null && window.Content == this.carrierViewPanel && this.context.DataAcquisitionManager.State != DataAcquisitionStates.Recording)
            {
                this.context.PressureBoard.StopReadTimer();
            }
        }

        /// <summary>
        /// Resets the simulation to speed 1.0 on the box and on both variable-speed objects.
        /// </summary>
        private void NormalSpeedButton_Click(object sender, ExecuteRoutedEventArgs e)
        {
            this.SimulationSpeedTextBox.Value = 1.0d;
            this.context.VariableSpeedScriptModule.TimeSpeed = 1.0d;
            this.context.VariableSpeedInstrument.TimeSpeed = 1.0d;
        }

        /// <summary>
        /// Speed 0 is the immediate setting, applied to the box and to both variable-speed objects.
        /// </summary>
        private void ImmediateSpeedButton_Click(object sender, ExecuteRoutedEventArgs e)
        {
            this.SimulationSpeedTextBox.Value = 0.0d;
            this.context.VariableSpeedScriptModule.TimeSpeed = 0.0d;
            this.context.VariableSpeedInstrument.TimeSpeed = 0.0d;
        }

        private void SimulationSpeedTextBox_ValueChanged(object sender, ActiproSoftware.Windows.PropertyChangedRoutedEventArgs<double?> e)
        {
            double? speed = e.NewValue;
            // A cleared box, which gives a null value, leaves the speed unchanged.
            if (speed.HasValue)
            {
                this.context.VariableSpeedScriptModule.TimeSpeed = e.NewValue.Value;
                this.context.VariableSpeedInstrument.TimeSpeed = e.NewValue.Value;
            }
        }
    }
}
