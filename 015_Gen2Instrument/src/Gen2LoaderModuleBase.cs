/*
 * A loader module base class that turns most operations into a fixed wrapper around a virtual Try
 * hook, which a derived class overrides with the real or simulated work. The wrapper moves State
 * through its in-progress and finished values and raises EventTriggered on success. If the hook
 * throws, the wrapper stores LastError with a numeric code, logs it, raises EventTriggered with an
 * error kind and moves State to an error value. In Retract, Load, LoadDown and Eject, a
 * LoaderException gives LoadError and Unknown, while any other exception gives MajorError. State,
 * IsLoaded and CarrierLoadState raise StateChanged only when their value actually changes.
 */
using System;
using FirmwareInterface;
using Gen2Core;

namespace Gen2Instrument
{
    /// <summary>
    /// Derived classes write the protected fields directly. Writing a field instead of its property
    /// skips StateChanged, so the notification comes later, from the wrapper's next State
    /// assignment.
    /// </summary>
    public class Gen2LoaderModuleBase : IGen2LoaderModule
    {
        /// <summary>
        /// These four flags are plain stored options. They are kept in protected fields so derived
        /// classes can read them without going through the properties.
        /// </summary>
        protected bool skipInterfacePlate;
        public bool SkipInterfacePlate
        {
            get { return skipInterfacePlate; }
            set { skipInterfacePlate = value; }
        }

        protected bool uiAlwaysKeepDoorOpen;
        public bool UiAlwaysKeepDoorOpen
        {
            get { return uiAlwaysKeepDoorOpen; }
            set { uiAlwaysKeepDoorOpen = value; }
        }

        protected bool supportIPTypeDetection;
        public bool SupportIPTypeDetection
        {
            get { return supportIPTypeDetection; }
            set { supportIPTypeDetection = value; }
        }

        protected bool skipPressure;
        public bool SkipPressure
        {
            get { return skipPressure; }
            set { skipPressure = value; }
        }

        /// <summary>
        /// The initializer and the constructor both start the module in Off.
        /// </summary>
        protected LoaderModuleStates state = LoaderModuleStates.Off;
        public LoaderModuleStates State
        {
            get { return state; }
            set
            {
                // The equality check keeps StateChanged from firing on repeated assignments. For
                // example, setting MajorError twice in a row notifies subscribers only once.
                if (state != value)
                {
                    state = value;
                    OnStateChanged();
                }
            }
        }

        /// <summary>
        /// Each failing wrapper overwrites this. Nothing in this class clears it on success, so it
        /// keeps the most recent failure until another one replaces it.
        /// </summary>
        protected ErrorDescription lastError;
        public ErrorDescription LastError
        {
            get { return lastError; }
            set { lastError = value; }
        }

        /// <summary>
        /// Load and LoadDown put this value into their Usage log lines. A derived class must set it
        /// during TryLoad or TryLoadDown for the log to name the carrier.
        /// </summary>
        protected string lastBarcode;
        public string LastBarcode
        {
            get { return lastBarcode; }
            set { lastBarcode = value; }
        }

        protected string defaultBarcode;
        public string DefaultBarcode
        {
            get { return defaultBarcode; }
            set { defaultBarcode = value; }
        }

        protected InterfacePlateFlags defaultInterfacePlate;
        public InterfacePlateFlags DefaultInterfacePlate
        {
            get { return defaultInterfacePlate; }
            set { defaultInterfacePlate = value; }
        }

        protected bool isLoaded;
        public bool IsLoaded
        {
            get { return isLoaded; }
            set
            {
                if (isLoaded != value)
                {
                    isLoaded = value;
                    OnStateChanged();
                }
            }
        }

        /// <summary>
        /// Read-only to callers. Only derived classes change it, through the protected field.
        /// </summary>
        protected bool isFullyEjected;
        public bool IsFullyEjected
        {
            get { return isFullyEjected; }
        }

        /// <summary>
        /// Set by Retract and cleared by Load and LoadDown before they enter Loading. This is how a
        /// retract can be told apart from a real load while both report the same Loading state.
        /// </summary>
        private bool isRetractingOnly;
        public bool IsRetracting
        {
            // True only during a Retract: after Retract sets Loading and before it moves on to
            // Loaded, Unknown or MajorError. Once State leaves Loading this is false, whatever the
            // flag holds.
            get { return state == LoaderModuleStates.Loading && isRetractingOnly; }
        }

        protected CarrierLoadStates carrierLoadState;
        public CarrierLoadStates CarrierLoadState
        {
            get { return carrierLoadState; }
            set
            {
                if (carrierLoadState != value)
                {
                    carrierLoadState = value;
                    OnStateChanged();
                }
            }
        }

        protected double vacuumThreshold;
        public double VacuumThreshold
        {
            get { return vacuumThreshold; }
        }

        protected double locationAltitude;
        public double LocationAltitude
        {
            get { return locationAltitude; }
        }

        public event EventHandler<LoaderModuleEventArgs> EventTriggered;
        /// <summary>
        /// Invokes the handlers synchronously on the calling thread. The wrappers therefore finish
        /// event handling before they assign the new State.
        /// </summary>
        protected void OnEventTriggered(LoaderModuleEventArgs args)
        {
            if (EventTriggered != null)
                EventTriggered(this, args);
        }

        public event EventHandler<LoaderModuleEventArgs> VacuumError;
        /// <summary>
        /// The event args are built only when someone is subscribed. The pressure travels as text
        /// in Description, not as a number.
        /// </summary>
        protected void OnVacuumError(double pressure)
        {
            if (VacuumError != null)
            {
                LoaderModuleEventArgs args = new LoaderModuleEventArgs();
                // "F2" rounds to two decimals using the current culture's separator. For example,
                // 3.14159 becomes "3.14" and 0.5 becomes "0.50".
                args.Description = pressure.ToString("F2");
                VacuumError(this, args);
            }
        }

        public event EventHandler StateChanged;
        protected void OnStateChanged()
        {
            if (StateChanged != null)
                StateChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Exposed read-only. Derived classes set it through the protected field.
        /// </summary>
        protected bool hasInterfacePlateInside = false;
        public bool HasInterfacePlateInside
        {
            get { return hasInterfacePlateInside; }
        }

        /// <summary>
        /// Starts as C1 until a caller or derived class stores another plate type.
        /// </summary>
        protected InterfacePlateFlags storedInterfacePlateType = InterfacePlateFlags.C1;
        public InterfacePlateFlags StoredInterfacePlateType
        {
            get { return storedInterfacePlateType; }
            set { storedInterfacePlateType = value; }
        }

        /// <summary>
        /// The constructor assigns the fields rather than the properties, so constructing a module
        /// raises no StateChanged.
        /// </summary>
        public Gen2LoaderModuleBase()
        {
            state = LoaderModuleStates.Off;
            carrierLoadState = CarrierLoadStates.Off;
            isLoaded = false;
        }

        //
        // Default implementation : should always be over-ridden
        //
        #region common implementations

        public virtual bool NotAbleToReadBarcode()
        {
            // The base answer is false. Derived classes that can detect an unreadable barcode
            // override this.
            return false;
        }

        public virtual bool NotSupportedBarcode()
        {
            return false;
        }
        #endregion

        //
        // Boot
        //
        #region boot implementation
        public virtual void Boot(BootModuleActivity activity)
        {
            try
            {
                // Progress and title are reset before the hook runs, so a boot UI starts from zero
                // even if TryBoot never updates them.
                activity.Progress = 0;
                activity.Title = "Initializing Loader...";
                TryBoot(activity);

                // BootDone is raised before State becomes LoadedDown. Handlers of the event still
                // see the state from before the boot.
                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Type = LoaderModuleEvents.BootDone
                });

                State = LoaderModuleStates.LoadedDown;
            }
            catch (Exception error)
            {
                // store last error
                lastError = new ErrorDescription() { Exception = error, Code = 30 };
                // The same store-log-notify-state sequence repeats in every wrapper. LastError is
                // assigned first, so EventTriggered handlers and StateChanged handlers can already
                // read it.
                LogWriterExtension.Write(Gen2Container.CurrentLog, lastError.Exception, lastError.Code);

                // raise event
                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Description = "Boot major error",
                    Type = LoaderModuleEvents.MajorError,
                    Error = lastError
                });

                // update state
                State = LoaderModuleStates.MajorError;
            }
        }

        public virtual void TryBoot(BootModuleActivity activity) { }
        #endregion

        //
        // Idle
        //
        #region idle implementation
        public virtual void Idle()
        {
            try
            {
                // Idle raises no success event and changes no state. Only a failure (code 31) has
                // a visible effect.
                TryIdle();
            }
            catch (Exception error)
            {
                // store last error
                lastError = new ErrorDescription() { Exception = error, Code = 31 };
                LogWriterExtension.Write(Gen2Container.CurrentLog, lastError.Exception, lastError.Code);

                // raise event
                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Description = "Idle major error",
                    Type = LoaderModuleEvents.MajorError,
                    Error = lastError
                });

                // update state
                State = LoaderModuleStates.MajorError;
            }
        }

        public virtual void TryIdle() { }
        #endregion

        //
        // Shutdown
        //
        #region shutdown implementation
        public virtual void Shutdown()
        {
            try
            {
                TryShutdown();

                // Only a successful TryShutdown returns the module to Off. A throwing hook leaves
                // it in MajorError with code 32.
                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Type = LoaderModuleEvents.ShutdownDone
                });

                // update state
                State = LoaderModuleStates.Off;
            }
            catch (Exception error)
            {
                // store last error
                lastError = new ErrorDescription() { Exception = error, Code = 32 };
                LogWriterExtension.Write(Gen2Container.CurrentLog, lastError.Exception, lastError.Code);

                // raise event
                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Description = "Shutdown major error",
                    Type = LoaderModuleEvents.MajorError,
                    Error = lastError
                });

                // update state
                State = LoaderModuleStates.MajorError;
            }
        }

        public virtual void TryShutdown() { }
        #endregion

        //
        // Retract
        //
        #region retract implementation
        public virtual void Retract()
        {
            try
            {
                // The flag must be set before State becomes Loading. Otherwise StateChanged
                // subscribers would see Loading with IsRetracting still false.
                isRetractingOnly = true;
                State = LoaderModuleStates.Loading;
                TryRetract();

                // A successful retract reports LoadDownDone, the same event kind as LoadDown, with
                // only the Description text telling them apart.
                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Description = "Retract done",
                    Type = LoaderModuleEvents.LoadDownDone
                });

                // State becomes Loaded before the flag is cleared. IsRetracting still reads false
                // here because it also requires the Loading state.
                State = LoaderModuleStates.Loaded;
                isRetractingOnly = false;
            }
            catch (LoaderException error)
            {
                // store last error
                isRetractingOnly = false;
                // The LoaderException clause has to come before the general Exception clause. Code
                // 33 with LoadError and Unknown marks a recoverable retract failure, as opposed to
                // code 34 below.
                lastError = new ErrorDescription() { Exception = error, Code = 33 };
                LogWriterExtension.Write(Gen2Container.CurrentLog, lastError.Exception, lastError.Code);

                // raise event
                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Description = "Retract error",
                    Type = LoaderModuleEvents.LoadError,
                    Error = lastError
                });

                // update state
                State = LoaderModuleStates.Unknown;
            }
            catch (Exception error)
            {
                // store last error
                isRetractingOnly = false;
                // Both catch paths clear isRetractingOnly before raising any event. A later
                // Loading state set by Load or LoadDown then never counts as retracting.
                lastError = new ErrorDescription() { Exception = error, Code = 34 };
                LogWriterExtension.Write(Gen2Container.CurrentLog, lastError.Exception, lastError.Code);

                // raise event
                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Description = "Retract major error",
                    Type = LoaderModuleEvents.MajorError,
                    Error = lastError
                });

                // update state
                State = LoaderModuleStates.MajorError;
            }
        }

        public virtual void TryRetract() { }
        #endregion

        public virtual void SetClampPressure(double chipCarrierClampPressure)
        {
            try
            {
                // Success raises no event and leaves State unchanged. Only a throwing hook (code
                // 35) has a visible effect.
                TrySetClampPressure(chipCarrierClampPressure);
            }
            catch (Exception error)
            {
                // store last error
                lastError = new ErrorDescription() { Exception = error, Code = 35 };
                LogWriterExtension.Write(Gen2Container.CurrentLog, lastError.Exception, lastError.Code);

                // raise event
                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Description = "Load major error",
                    Type = LoaderModuleEvents.MajorError,
                    Error = lastError
                });

                // update state
                State = LoaderModuleStates.MajorError;
            }
        }

        public virtual void TrySetClampPressure(double chipCarrierClampPressure)
        { }

        //
        // Read
        //
        #region read implementation
        public virtual void Read(out string barcode, out bool? orientation, out int? interfacePlate)
        {
            // The base reports nothing read: all three outputs are null. A derived class must
            // assign every out parameter when it overrides this.
            barcode = null;
            orientation = null;
            interfacePlate = null;
        }
        #endregion

        //
        // Raise
        //
        #region raise implementation
        public virtual bool Raise()
        {
            try
            {
                // The hook's own true/false result is passed straight through. The catch blocks
                // add false for failures.
                return TryRaise();
            }
            catch (LoaderException error)
            {
                // store last error
                lastError = new ErrorDescription() { Exception = error, Code = 36 };

                // A LoaderException here is stored with code 36 but not logged, and no event is
                // raised and State does not change. The caller learns of it only from the false
                // return and LastError.
                return false;
            }
            catch (Exception error)
            {
                // store last error
                lastError = new ErrorDescription() { Exception = error, Code = 37 };
                // Any other exception (code 37) gets the full major-error handling and still
                // returns false. Callers cannot tell the two cases apart from the return value
                // alone.
                LogWriterExtension.Write(Gen2Container.CurrentLog, lastError.Exception, lastError.Code);

                // raise event
                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Description = "Raise major error",
                    Type = LoaderModuleEvents.MajorError,
                    Error = lastError
                });

                // update state
                State = LoaderModuleStates.MajorError;

                return false;
            }
        }

        /// <summary>
        /// The base hook reports success without doing anything.
        /// </summary>
        public virtual bool TryLower()
        {
            return true;
        }

        public virtual bool Lower()
        {
            try
            {
                // Follows the same pattern as Raise: a LoaderException gives a silent false with
                // code 38, and anything else gives MajorError with code 39.
                return TryLower();
            }
            catch (LoaderException error)
            {
                // store last error
                lastError = new ErrorDescription() { Exception = error, Code = 38 };

                return false;
            }
            catch (Exception error)
            {
                // store last error
                lastError = new ErrorDescription() { Exception = error, Code = 39 };
                LogWriterExtension.Write(Gen2Container.CurrentLog, lastError.Exception, lastError.Code);

                // raise event
                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Description = "Lower major error",
                    Type = LoaderModuleEvents.MajorError,
                    Error = lastError
                });

                // update state
                State = LoaderModuleStates.MajorError;

                return false;
            }
        }

        public virtual bool TryLowerWithInterfacePlate()
        {
            return true;
        }

        public virtual bool LowerWithInterfacePlate()
        {
            try
            {
                // Handled like Lower, with the same codes 38 and 39. In the major-error case only
                // the event Description differs.
                return TryLowerWithInterfacePlate();
            }
            catch (LoaderException error)
            {
                // store last error
                lastError = new ErrorDescription() { Exception = error, Code = 38 };

                return false;
            }
            catch (Exception error)
            {
                // store last error
                lastError = new ErrorDescription() { Exception = error, Code = 39 };
                LogWriterExtension.Write(Gen2Container.CurrentLog, lastError.Exception, lastError.Code);

                // raise event
                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Description = "Lower with interface plate major error",
                    Type = LoaderModuleEvents.MajorError,
                    Error = lastError
                });

                // update state
                State = LoaderModuleStates.MajorError;

                return false;
            }
        }

        /// <summary>
        /// The base hook reports success without doing anything.
        /// </summary>
        public virtual bool TryRaise()
        {
            return true;
        }
        #endregion

        //
        // Load
        //
        #region load implementation
        public virtual void Load(bool skipVacuum = false, bool skipOrientation = false, bool skipInterface = false, bool keepDoorOpen = false)
        {
            try
            {
                // Clearing the flag first keeps IsRetracting false for the whole load, even if an
                // earlier Retract was interrupted.
                isRetractingOnly = false;
                State = LoaderModuleStates.Loading;
                // All four flags are passed explicitly, so TryLoad's own default values never
                // apply when it is called from here.
                TryLoad(skipVacuum, skipOrientation, skipInterface, keepDoorOpen);
                // string.Format turns a null barcode into an empty string. A hook that never sets
                // lastBarcode logs "Carrier  loaded".
                Gen2Container.CurrentLog.Write(string.Format("Carrier {0} loaded", lastBarcode), "Usage");
                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Description = "Load done",
                    Type = LoaderModuleEvents.LoadDone
                });

                // Loaded is reached only after the hook, the Usage log line and the LoadDone event
                // have all completed without throwing.
                State = LoaderModuleStates.Loaded;
            }
            catch (LoaderException error)
            {
                // store last error
                lastError = new ErrorDescription() { Exception = error, Code = 40 };
                LogWriterExtension.Write(Gen2Container.CurrentLog, lastError.Exception, lastError.Code);

                // raise event
                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Description = "Load error",
                    Type = LoaderModuleEvents.LoadError,
                    Error = lastError
                });

                // update state
                State = LoaderModuleStates.Unknown;
            }
            catch (Exception error)
            {
                // store last error
                lastError = new ErrorDescription() { Exception = error, Code = 41 };
                // Non-LoaderException failures, such as a FileNotFoundException thrown by the
                // simulation, end here with code 41 and MajorError.
                LogWriterExtension.Write(Gen2Container.CurrentLog, lastError.Exception, lastError.Code);

                // raise event
                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Description = "Load major error",
                    Type = LoaderModuleEvents.MajorError,
                    Error = lastError
                });

                // update state
                State = LoaderModuleStates.MajorError;
            }
        }

        public virtual void TryLoad(bool skipVacuum = false, bool skipOrientation = false, bool skipInterface = false, bool keepDoorOpen = false) { }
        #endregion

        //
        // LoadDown
        //
        #region loaddown implementation
        public virtual void LoadDown()
        {
            try
            {
                // Mirrors Load, but with no options and a LoadDownDone event. Its failures are
                // stored with the same codes 40 and 41 as Load.
                isRetractingOnly = false;
                State = LoaderModuleStates.Loading;
                TryLoadDown();
                // The Usage entry reads "loaded down" so the log can tell it apart from a full
                // load.
                Gen2Container.CurrentLog.Write(string.Format("Carrier {0} loaded down", lastBarcode), "Usage");
                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Description = "Load down done",
                    Type = LoaderModuleEvents.LoadDownDone
                });

                State = LoaderModuleStates.Loaded;
            }
            catch (LoaderException error)
            {
                // store last error
                lastError = new ErrorDescription() { Exception = error, Code = 40 };
                LogWriterExtension.Write(Gen2Container.CurrentLog, lastError.Exception, lastError.Code);

                // raise event
                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Description = "Load error",
                    Type = LoaderModuleEvents.LoadError,
                    Error = lastError
                });

                // update state
                State = LoaderModuleStates.Unknown;
            }
            catch (Exception error)
            {
                // store last error
                lastError = new ErrorDescription() { Exception = error, Code = 41 };
                LogWriterExtension.Write(Gen2Container.CurrentLog, lastError.Exception, lastError.Code);

                // raise event
                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Description = "Load major error",
                    Type = LoaderModuleEvents.MajorError,
                    Error = lastError
                });

                // update state
                State = LoaderModuleStates.MajorError;
            }
        }

        public virtual void TryLoadDown() { }
        #endregion

        //
        // Eject
        //
        #region eject implementation
        public virtual void TryEject(bool withInterfacePlate = true) { }
        public virtual void Eject(bool withInterfacePlate = true)
        {
            try
            {
                // Ejecting is set before the hook runs, so observers can see the eject in
                // progress. Success ends in Ejected, after EjectDone.
                State = LoaderModuleStates.Ejecting;
                TryEject(withInterfacePlate);

                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Description = "Eject done",
                    Type = LoaderModuleEvents.EjectDone
                });

                State = LoaderModuleStates.Ejected;
            }
            catch (LoaderException error)
            {
                // store last error
                lastError = new ErrorDescription() { Exception = error, Code = 42 };
                // A LoaderException during eject is reported with the LoadError event kind and
                // code 42, and State becomes Unknown.
                LogWriterExtension.Write(Gen2Container.CurrentLog, lastError.Exception, lastError.Code);

                // raise event
                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Description = "Eject error",
                    Type = LoaderModuleEvents.LoadError,
                    Error = lastError
                });

                // update state
                State = LoaderModuleStates.Unknown;
            }
            catch (Exception error)
            {
                // store last error
                lastError = new ErrorDescription() { Exception = error, Code = 43 };
                LogWriterExtension.Write(Gen2Container.CurrentLog, lastError.Exception, lastError.Code);

                // raise event
                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Description = "Eject major error",
                    Type = LoaderModuleEvents.MajorError,
                    Error = lastError
                });

                // update state
                State = LoaderModuleStates.MajorError;
            }
        }
        #endregion

        //
        // Verify()
        //
        #region verify implementation
        public virtual bool? VerifyCarrierPresence()
        {
            try
            {
                // A null result can come from the hook or from a caught failure (code 44). Only
                // LastError and State show which one happened.
                return TryVerifyCarrierPresence();
            }
            catch (Exception error)
            {
                // store last error
                lastError = new ErrorDescription() { Exception = error, Code = 44 };
                LogWriterExtension.Write(Gen2Container.CurrentLog, lastError.Exception, lastError.Code);

                // raise event
                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Description = "Verify carrier presence major error",
                    Type = LoaderModuleEvents.MajorError,
                    Error = lastError
                });

                // update state
                State = LoaderModuleStates.MajorError;

                // Null is returned after the module has already moved to MajorError.
                return null;
            }
        }

        public virtual bool? VerifyCarrierOrientation()
        {
            try
            {
                return TryVerifyCarrierOrientation();
            }
            catch (Exception error)
            {
                // store last error
                lastError = new ErrorDescription() { Exception = error, Code = 45 };
                LogWriterExtension.Write(Gen2Container.CurrentLog, lastError.Exception, lastError.Code);

                // raise event
                OnEventTriggered(new LoaderModuleEventArgs()
                {
                    Description = "Verify carrier orientation major error",
                    Type = LoaderModuleEvents.MajorError,
                    Error = lastError
                });

                // update state
                State = LoaderModuleStates.MajorError;

                return null;
            }
        }

        /// <summary>
        /// The base hooks return null, so an un-overridden module reports neither presence nor
        /// orientation.
        /// </summary>
        public virtual bool? TryVerifyCarrierPresence()
        {
            return null;
        }

        public virtual bool? TryVerifyCarrierOrientation()
        {
            return null;
        }

        #endregion

        /// <summary>
        /// The new status is only stored here. The Status property returns whatever was stored
        /// last.
        /// </summary>
        public virtual void UpdateStatus(LoaderModuleStatus newStatus)
        {
            lastStatus = newStatus;
        }

        /// <summary>
        /// A plain flag that the base class keeps for callers but never reads itself.
        /// </summary>
        private bool isStatusMonitored;
        public bool IsStatusMonitored
        {
            get { return isStatusMonitored; }
            set { isStatusMonitored = value; }
        }

        protected LoaderModuleStatus lastStatus;
        public LoaderModuleStatus Status
        {
            get { return lastStatus; }
        }

        /// <summary>
        /// The base cannot detect a plate type and always reports TypeNotKnown.
        /// </summary>
        public virtual InterfacePlateFlags CheckInterfacePlateType()
        {
            return InterfacePlateFlags.TypeNotKnown;
        }
    }

    /// <summary>
    /// Adds the event kind. Description and Error, which the wrappers fill in, come from
    /// ModuleEventArgs.
    /// </summary>
    public class LoaderModuleEventArgs : ModuleEventArgs
    {
        public LoaderModuleEvents Type { get; set; }
    }
}
