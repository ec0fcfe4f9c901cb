/*
 * Holds the application's commands for files, scripts, instruments, sensor arrays, shuttles, data
 * acquisition and thermal protocols as lazily created static singletons. Each public property
 * checks its backing field, builds the command on the first read, stores it, and returns that
 * stored object on every later read. Because routed commands are matched by object identity, this
 * single-instance rule is what lets a command source and a command binding that both read the same
 * property find each other. Most commands are RibbonCommands created with the Ribbon type as
 * owner; the file commands also pass a caption string, and three of them attach a keyboard gesture
 * once at creation. Two explorer commands are plain WPF RoutedCommands, and no property depends on
 * another, so they can be read in any order.
 */
namespace Gen2Controller
{
	/// <summary>
	/// Custom RoutedCommands used in the application
	/// </summary>
	public class ApplicationCommands
	{
        /// <summary>
        /// Backing fields for the lazily created commands. Each stays null until its property is
        /// first read and then holds that one instance; no code in the class ever resets one to
        /// null, so the instance lives for the rest of the process.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand exit;
        /// <summary>
        /// The underscore is needed because new is a C# keyword; the New property reads and writes
        /// this field.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand _new;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand newScript;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand newInterfacePlate;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand newScriptLibrary;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand newText;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand newCarrier;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand newChip;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand newCarrierPlate;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand newProtocol;

        /// <summary>
        /// Backing fields for the file commands. Their properties use the three-argument
        /// RibbonCommand constructor, which also takes a caption string such as "Open...", instead
        /// of the two-argument form used by the instrument and script commands.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand open;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand close;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand save;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand saveAs;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand print;

        /// <summary>
        /// Backing fields for the script execution commands. Paired actions such as RequestPause
        /// and CancelPause, or BreakScript and ResumeScript, are separate objects, so a handler
        /// bound to one is never reached by invoking the other.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand runScript;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand simulateScript;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand abortScript;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand requestPause;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand cancelPause;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand validateScript;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand breakScript;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand resumeScript;
        
        /// <summary>
        /// Backing fields for target selection and scope commands. SelectActualTarget and
        /// SelectSimulatedTarget are two distinct commands, so any exclusive choice between the two
        /// targets has to be kept by the code that handles them.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand selectActualTarget;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand selectSimulatedTarget;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand setPreserveScope;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand resetScope;

        /// <summary>
        /// Backing fields for the instrument connection, reset, display and logging commands, each
        /// exposed through a property further down.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand connectInstrument;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand disconnectInstrument;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand resetInstrument;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand showInstrument;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand startInstrumentLogging;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand stopInstrumentLogging;

        /// <summary>
        /// Backing fields for installing and removing interface plates and carrier chips; install
        /// and remove are separate commands, each with its own property.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand installInterfacePlate;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand removeInterfacePlate;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand installCarrierChip;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand removeCarrierChip;

        /// <summary>
        /// Backing fields typed as plain WPF RoutedCommand rather than RibbonCommand; their
        /// properties construct them with no name, owner type or caption.
        /// </summary>
        private static System.Windows.Input.RoutedCommand openInstrumentExplorerItem;
        private static System.Windows.Input.RoutedCommand deleteInstrumentExplorerItem;

        /// <summary>
        /// Backing fields for the two view commands, exposed as ShowCarrierView and
        /// ShowPneumaticView.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand showCarrierView;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand showPneumaticView;

        /// <summary>
        /// Backing fields for the temperature array commands: connect, disconnect and show, each
        /// created on its own first read.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand connectTemperatureArray;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand disconnectTemperatureArray;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand showTemperatureArray;

        /// <summary>
        /// Backing fields for the pressure array commands, laid out the same way as the temperature
        /// array group above.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand connectPressureArray;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand disconnectPressureArray;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand showPressureArray;

        /// <summary>
        /// Returns the cached command for connecting the temperature array; the first read creates
        /// it, and every later read returns that same object.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand ConnectTemperatureArray
        {
            get
            {
                // The null check is the only thing that decides creation: on the first read the
                // field is null, so a RibbonCommand named "ConnectTemperatureArray" with the
                // Ribbon type as owner is built and stored; on the second and later reads the
                // field is set and the constructor is skipped.
                if (connectTemperatureArray == null)
                    connectTemperatureArray = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("ConnectTemperatureArray", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return connectTemperatureArray;
            }
        }

        /// <summary>
        /// Returns the disconnect counterpart of ConnectTemperatureArray. It is a different
        /// instance with a different name, so bindings for connect and disconnect never collide.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand DisconnectTemperatureArray
        {
            get
            {
                if (disconnectTemperatureArray == null)
                    disconnectTemperatureArray = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("DisconnectTemperatureArray", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return disconnectTemperatureArray;
            }
        }

        /// <summary>
        /// Returns the command for showing the temperature array, created once on first read with
        /// the Ribbon type as owner.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand ShowTemperatureArray
        {
            get
            {
                if (showTemperatureArray == null)
                    showTemperatureArray = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("ShowTemperatureArray", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return showTemperatureArray;
            }
        }

        /// <summary>
        /// Returns the pressure array connect command. It follows the same create-once,
        /// return-cached pattern as the temperature array commands but is backed by its own field,
        /// so the two arrays never share a command.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand ConnectPressureArray
        {
            get
            {
                if (connectPressureArray == null)
                    connectPressureArray = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("ConnectPressureArray", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return connectPressureArray;
            }
        }

        /// <summary>
        /// Returns the pressure array disconnect command, built on the first read and reused
        /// afterward.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand DisconnectPressureArray
        {
            get
            {
                if (disconnectPressureArray == null)
                    disconnectPressureArray = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("DisconnectPressureArray", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return disconnectPressureArray;
            }
        }

        /// <summary>
        /// Returns the command for showing the pressure array. Its field is checked for null on
        /// every read, but the constructor runs only on the first one.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand ShowPressureArray 
        {
            get
            {
                if (showPressureArray == null)
                    showPressureArray = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("ShowPressureArray ",typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return showPressureArray;
            }
        }

        /// <summary>
        /// Returns the instrument connect command. Any two reads, for example one from a ribbon
        /// button and one from a command binding, yield the same object, so the binding's handler
        /// receives that button's invocation.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand ConnectInstrument
        {
            get
            {
                if(connectInstrument == null)
                    connectInstrument = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("ConnectInstrument", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return connectInstrument;
            }
        }

        /// <summary>
        /// Returns the instrument disconnect command, a separate singleton from ConnectInstrument.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand DisconnectInstrument
        {
            get
            {
                if (disconnectInstrument == null)
                    disconnectInstrument = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("DisconnectInstrument", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return disconnectInstrument;
            }
        }

        /// <summary>
        /// Returns the instrument reset command, created lazily like the others and owned by the
        /// Ribbon type.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand ResetInstrument
        {
            get
            {
                if (resetInstrument == null)
                    resetInstrument = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("ResetInstrument", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return resetInstrument;
            }
        }

        /// <summary>
        /// Returns the command for showing the instrument; it is created on first access and cached
        /// in showInstrument.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand ShowInstrument
        {
            get
            {
                if (showInstrument == null)
                    showInstrument = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("ShowInstrument", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return showInstrument;
            }
        }

        /// <summary>
        /// Returns the command for showing the carrier view, constructed on its first read.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand ShowCarrierView
        {
            get
            {
                if(showCarrierView == null)
                    showCarrierView = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("ShowCarrierView", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return showCarrierView;
            }
        }

        /// <summary>
        /// Returns the command for showing the pneumatic view. It is independent of
        /// ShowCarrierView, so the two views are handled by separate bindings.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand ShowPneumaticView
        {
            get
            {
                if (showPneumaticView == null)
                    showPneumaticView = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("ShowPneumaticView", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return showPneumaticView;
            }
        }

        /// <summary>
        /// Returns the command that starts instrument logging. It and StopInstrumentLogging are
        /// distinct objects, so start and stop need separate handlers.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand StartInstrumentLogging
        {
            get
            {
                if (startInstrumentLogging == null)
                    startInstrumentLogging = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("StartInstrumentLogging", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return startInstrumentLogging;
            }
        }

        /// <summary>
        /// Returns the command that stops instrument logging, built once on first read.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand StopInstrumentLogging
        {
            get
            {
                if (stopInstrumentLogging == null)
                    stopInstrumentLogging = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("StopInstrumentLogging", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return stopInstrumentLogging;
            }
        }

        /// <summary>
        /// Returns the command for selecting the actual target; it is cached after its first
        /// construction.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand SelectActualTarget
        {
            get
            {
                if (selectActualTarget == null)
                    selectActualTarget = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("SelectActualTarget", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return selectActualTarget;
            }
        }

        /// <summary>
        /// Returns the command for selecting the simulated target, the counterpart of
        /// SelectActualTarget, with its own backing field.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand SelectSimulatedTarget
        {
            get
            {
                if (selectSimulatedTarget == null)
                    selectSimulatedTarget = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("SelectSimulatedTarget", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return selectSimulatedTarget;
            }
        }

        /// <summary>
        /// Returns the command for installing an interface plate, created on first access.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand InstallInterfacePlate
        {
            get
            {
                if (installInterfacePlate == null)
                    installInterfacePlate = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("InstallInterfacePlate", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return installInterfacePlate;
            }
        }

        /// <summary>
        /// Returns the command for removing an interface plate, the counterpart of
        /// InstallInterfacePlate.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand RemoveInterfacePlate
        {
            get
            {
                if (removeInterfacePlate == null)
                    removeInterfacePlate = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("RemoveInterfacePlate", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return removeInterfacePlate;
            }
        }

        /// <summary>
        /// Returns the command for installing a carrier chip, lazily constructed with the Ribbon
        /// type as owner.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand InstallCarrierChip
        {
            get
            {
                if (installCarrierChip == null)
                    installCarrierChip = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("InstallCarrierChip", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return installCarrierChip;
            }
        }

        /// <summary>
        /// Returns the command for removing a carrier chip; like every property here it never
        /// returns null, because a null field is replaced before the return.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand RemoveCarrierChip
        {
            get
            {
                if (removeCarrierChip == null)
                    removeCarrierChip = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("RemoveCarrierChip", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return removeCarrierChip;
            }
        }

        /// <summary>
        /// Returns the command for setting the preserve scope, created on its first read.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand SetPreserveScope
        {
            get
            {
                if (setPreserveScope == null)
                    setPreserveScope = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("SetPreserveScope", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return setPreserveScope;
            }
        }

        /// <summary>
        /// Returns the command for resetting the scope, a separate instance from SetPreserveScope.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand ResetScope
        {
            get
            {
                if (resetScope == null)
                    resetScope = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("ResetScope", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return resetScope;
            }
        }

        /// <summary>
        /// Returns the command that runs a script. It is created on the first read and reused, so
        /// every binding that reads it sees the same instance.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand RunScript
        {
            get
            {
                if(runScript == null)
                    runScript = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("RunScript", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return runScript;
            }
        }

        /// <summary>
        /// Returns the command that aborts a running script, created once and cached in
        /// abortScript.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand AbortScript
        {
            get
            {
                if(abortScript == null)
                    abortScript = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("AbortScript", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return abortScript;
            }
        }

        /// <summary>
        /// Returns the command that validates a script, built the first time this property is read.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand ValidateScript
        {
            get
            {
                if(validateScript == null)
                    validateScript = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("ValidateScript", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return validateScript;
            }
        }

        /// <summary>
        /// Returns the command that breaks into a running script; ResumeScript is its separate
        /// counterpart.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand BreakScript
        {
            get
            {
                if(breakScript == null)
                    breakScript = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("BreakScript", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return breakScript;
            }
        }

        /// <summary>
        /// Returns the command that resumes a script after BreakScript, created lazily in the same
        /// way.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand ResumeScript
        {
            get
            {
                if(resumeScript == null)
                    resumeScript = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("ResumeScript", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return resumeScript;
            }
        }

        /// <summary>
        /// Returns the command that requests a pause. It is a separate singleton from BreakScript
        /// and from the thermal protocol pause command further down.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand RequestPause
        {
            get
            {
                if (requestPause == null)
                    requestPause = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("RequestPause", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return requestPause;
            }
        }

        /// <summary>
        /// Returns the command that cancels a requested pause, created on the first read.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand CancelPause
        {
            get
            {
                if (cancelPause == null)
                    cancelPause = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("CancelPause", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return cancelPause;
            }
        }

        /// <summary>
        /// Returns a plain RoutedCommand for opening an Instrument Explorer item. It is still
        /// created once and cached, so a command binding and its source match by instance.
        /// </summary>
        public static System.Windows.Input.RoutedCommand OpenInstrumentExplorerItem
        {
            get
            {
                // The parameterless constructor is used here, so unlike the ribbon commands this
                // one gets no name, owner type or caption from this code.
                if (openInstrumentExplorerItem == null)
                    openInstrumentExplorerItem = new System.Windows.Input.RoutedCommand();

                return openInstrumentExplorerItem;
            }
        }

        /// <summary>
        /// Returns the RoutedCommand for deleting an Instrument Explorer item, built the same
        /// argument-free way as OpenInstrumentExplorerItem.
        /// </summary>
        public static System.Windows.Input.RoutedCommand DeleteInstrumentExplorerItem
        {
            get
            {
                if (deleteInstrumentExplorerItem == null)
                    deleteInstrumentExplorerItem = new System.Windows.Input.RoutedCommand();

                return deleteInstrumentExplorerItem;
            }
        }

        /// <summary>
        /// Backing fields for the shuttle commands, each read and filled by the property of the
        /// same name below.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand ejectShuttle;
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand loadShuttle;
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand closeShuttle;

        /// <summary>
        /// Returns the command for ejecting the shuttle. If ejectShuttle is already set when this
        /// is read, that value is returned unchanged, and a new command is built only while the
        /// field is null.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand EjectShuttle
        {
            get
            {
                if (ejectShuttle == null)
                    ejectShuttle = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("EjectShuttle", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return ejectShuttle;
            }
        }

        /// <summary>
        /// Returns the command for loading the shuttle, created on the first read while loadShuttle
        /// is null.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand LoadShuttle
        {
            get
            {
                if (loadShuttle == null)
                    loadShuttle = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("LoadShuttle", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return loadShuttle;
            }
        }

        /// <summary>
        /// Returns the command for closing the shuttle, constructed with the Ribbon type as owner
        /// and then cached.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand CloseShuttle
        {
            get
            {
                if (closeShuttle == null)
                    closeShuttle = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("CloseShuttle", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return closeShuttle;
            }
        }

        /// <summary>
        /// Backing fields for the data acquisition commands: start, stop, show, open file and two
        /// export variants.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand startDataAcquisition;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand stopDataAcquisition;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand showDataAcquisition;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand openDataAcquisitionFile;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand exportDataAcquisitionFile;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand exportSensarrayDataAcquisitionFile;

        /// <summary>
        /// Backing fields for the protocol editor's insert mode, redo, undo and view commands.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand protocolEditorInsertMode;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand protocolEditorRedo;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand protocolEditorUndo;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand protocolEditorView;

        /// <summary>
        /// Backing fields for the thermal protocol run, stop, pause and resume commands.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand runThermalProtocol;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand stopThermalProtocol;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand pauseThermalProtocol;
        private static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand resumeThermalProtocol;

        /// <summary>
        /// Returns the command that starts data acquisition, built once on its first read.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand StartDataAcquisition
        {
            get
            {
                if (startDataAcquisition == null)
                    startDataAcquisition = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("StartDataAcquisition", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return startDataAcquisition;
            }
        }

        /// <summary>
        /// Returns the command that stops data acquisition. It is separate from
        /// StartDataAcquisition, so each needs its own binding.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand StopDataAcquisition
        {
            get
            {
                if (stopDataAcquisition == null)
                    stopDataAcquisition = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("StopDataAcquisition", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return stopDataAcquisition;
            }
        }

        /// <summary>
        /// Returns the command for showing data acquisition, lazily created and cached.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand ShowDataAcquisition
        {
            get
            {
                if (showDataAcquisition == null)
                    showDataAcquisition = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("ShowDataAcquisition", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return showDataAcquisition;
            }
        }

        /// <summary>
        /// Returns the command for opening a data acquisition file, created on first access.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand OpenDataAcquisitionFile
        {
            get
            {
                if (openDataAcquisitionFile == null)
                    openDataAcquisitionFile = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("OpenDataAcquisitionFile", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return openDataAcquisitionFile;
            }
        }

        /// <summary>
        /// Returns the command for exporting a data acquisition file.
        /// ExportSensarrayDataAcquisitionFile is a different command, so the two export paths are
        /// bound and handled independently.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand ExportDataAcquisitionFile
        {
            get
            {
                if (exportDataAcquisitionFile == null)
                    exportDataAcquisitionFile = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("ExportDataAcquisitionFile", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return exportDataAcquisitionFile;
            }
        }

        /// <summary>
        /// Returns the command for the Sensarray export of a data acquisition file, built once and
        /// then reused.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand ExportSensarrayDataAcquisitionFile
        {
            get
            {
                if (exportSensarrayDataAcquisitionFile == null)
                    exportSensarrayDataAcquisitionFile = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("ExportSensarrayDataAcquisitionFile", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return exportSensarrayDataAcquisitionFile;
            }
        }

        /// <summary>
        /// Returns the protocol editor's insert mode command, created on the first read with the
        /// Ribbon type as owner.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand ProtocolEditorInsertMode
        {
            get
            {
                if (protocolEditorInsertMode == null)
                    protocolEditorInsertMode = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("ProtocolEditorInsertMode", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return protocolEditorInsertMode;
            }
        }

        /// <summary>
        /// Returns the protocol editor's redo command. It is a RibbonCommand of its own, not a
        /// shared WPF redo command, so only bindings for this property receive it.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand ProtocolEditorRedo
        {
            get
            {
                if (protocolEditorRedo == null)
                    protocolEditorRedo = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("ProtocolEditorRedo", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return protocolEditorRedo;
            }
        }

        /// <summary>
        /// Returns the protocol editor's undo command, created lazily in the same way as
        /// ProtocolEditorRedo.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand ProtocolEditorUndo
        {
            get
            {
                if (protocolEditorUndo == null)
                    protocolEditorUndo = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("ProtocolEditorUndo", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return protocolEditorUndo;
            }
        }

        /// <summary>
        /// Returns the protocol editor's view command, cached after its first construction.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand ProtocolEditorView
        {
            get
            {
                if (protocolEditorView == null)
                    protocolEditorView = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("ProtocolEditorView", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return protocolEditorView;
            }
        }

        /// <summary>
        /// Returns the command that runs a thermal protocol, created on first read.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand RunThermalProtocol
        {
            get
            {
                if (runThermalProtocol == null)
                    runThermalProtocol = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("RunThermalProtocol", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return runThermalProtocol;
            }
        }

        /// <summary>
        /// Returns the command that stops a thermal protocol; it is a separate instance from
        /// AbortScript, so stopping a protocol and aborting a script are never handled by the same
        /// binding.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand StopThermalProtocol
        {
            get
            {
                if (stopThermalProtocol == null)
                    stopThermalProtocol = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("StopThermalProtocol", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return stopThermalProtocol;
            }
        }

        /// <summary>
        /// Returns the command that pauses a thermal protocol, distinct from RequestPause used for
        /// scripts.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand PauseThermalProtocol
        {
            get
            {
                if (pauseThermalProtocol == null)
                    pauseThermalProtocol = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("PauseThermalProtocol", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return pauseThermalProtocol;
            }
        }

        /// <summary>
        /// Returns the command that resumes a thermal protocol, the counterpart of
        /// PauseThermalProtocol.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand ResumeThermalProtocol
        {
            get
            {
                if (resumeThermalProtocol == null)
                    resumeThermalProtocol = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("ResumeThermalProtocol", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon));

                return resumeThermalProtocol;
            }
        }

        /// <summary>
        /// Returns the Exit command. Like the other file commands it uses the three-argument
        /// constructor, passing "Exit" both as the name and as the extra string.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand Exit
        {
            get
            {
                if (exit == null)
                { 
                    // Creation sits inside braces only so that setup can be extended in the same
                    // block; any extra setup added here runs exactly once, on the read that
                    // creates the command.
                    exit = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("Exit", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon), "Exit");
                }

                return exit;
            }
        }

        /// <summary>
        /// Returns the New command, stored in _new. It has no keyboard gesture; Ctrl+N is attached
        /// to NewScript instead.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand New
        {
            get
            {
                if (_new == null)
                { 
                    _new = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("New", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon), "New");
                }

                return _new;
            }
        }

        /// <summary>
        /// Returns the Close command, created on first read with "Close" as its extra string.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand Close
        {
            get
            {
                if (close == null)
                {
                    close = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("Close", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon), "Close");
                }

                return close;

            }
        }

        /// <summary>
        /// Returns the SaveAs command. Its name is "SaveAs" while its extra string is "Save As...",
        /// so the name and the caption are kept separate.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand SaveAs
        {
            get
            {
                if (saveAs == null)
                {
                    saveAs = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("SaveAs", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon), "Save As...");
                }

                return saveAs;
            }
        }

        /// <summary>
        /// Returns the Save command, the one file command here that carries Ctrl+S.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand Save
        {
            get
            {
                if (save == null)
                {
                    save = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("Save", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon), "Save");
                    // The gesture is added inside the null check so it is attached once; if it
                    // were added on every read, each access would append another Ctrl+S entry to
                    // InputGestures. WPF consults a routed command's InputGestures, so Ctrl+S
                    // invokes Save wherever a binding for it is in the route.
                    save.InputGestures.Add(new System.Windows.Input.KeyGesture(System.Windows.Input.Key.S, System.Windows.Input.ModifierKeys.Control));
                }

                return save;
            }
        }

        /// <summary>
        /// Returns the Print command with the extra string "Print...". No gesture is attached here;
        /// Ctrl+P goes to NewProtocol below.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand Print
        {
            get
            {
                if (print == null)
                {
                    print = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("Print", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon), "Print...");
                }

                return print;
            }
        }

        /// <summary>
        /// Returns the Open command with the extra string "Open...", created once and cached.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand Open
        {
            get
            {
                if (open == null)
                {
                    open = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("Open", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon), "Open...");
                }

                return open;
            }
        }

        /// <summary>
        /// Returns the command for creating a new script, which carries the Ctrl+N gesture.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand NewScript
        {
            get
            {
                if (newScript == null)
                {
                    newScript = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("NewScript", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon), "New Script");
                    // As with Save, this runs only inside the creation block, so Ctrl+N is
                    // registered once no matter how many times the property is read.
                    newScript.InputGestures.Add(new System.Windows.Input.KeyGesture(System.Windows.Input.Key.N, System.Windows.Input.ModifierKeys.Control));
                }

                return newScript;
            }
        }

        /// <summary>
        /// Returns the command for creating a new script library, with the extra string "New Script
        /// Library" and no gesture.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand NewScriptLibrary
        {
            get
            {
                if (newScriptLibrary == null)
                {
                    newScriptLibrary = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("NewScriptLibrary", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon), "New Script Library");
                }

                return newScriptLibrary;
            }
        }

        /// <summary>
        /// Returns the command for creating a standalone text file, with the extra string "New
        /// Standalone Text File". This getter uses the single-statement if form, so it has no room
        /// for extra setup such as a gesture.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand NewText
        {
            get
            {
                if (newText == null)
                    newText = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("New Text", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon), "New Standalone Text File");


                return newText;
            }
        }

        /// <summary>
        /// Returns the command for creating a new protocol, which carries the Ctrl+P gesture.
        /// </summary>
        public static ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand NewProtocol
        {
            get
            {
                if (newProtocol == null)
                {
                    newProtocol = new ActiproSoftware.Windows.Controls.Ribbon.Input.RibbonCommand("NewProtocol", typeof(ActiproSoftware.Windows.Controls.Ribbon.Ribbon), "New Protocol");
                    // Ctrl+P is registered once, during creation, and belongs to NewProtocol
                    // rather than Print, so pressing it in a scope with a NewProtocol binding
                    // starts a new protocol.
                    newProtocol.InputGestures.Add(new System.Windows.Input.KeyGesture(System.Windows.Input.Key.P, System.Windows.Input.ModifierKeys.Control));
                }


                return newProtocol;
            }
        }

    }
}
