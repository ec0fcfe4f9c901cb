/*
 * Holds the controller's shared runtime state for one Gen2 instrument and exposes it to the UI.
 * That state covers settings, script and protocol managers, an IronPython engine, real and
 * simulated instruments and boards, and commands gated by Can* properties over loader and script
 * states. User actions run as thread-pool work through the lastTask field, most of them after
 * waiting for the item before; event handlers chain their work with QueueTask instead. Events from
 * the instrument, modules and managers flow back here to refresh lists, raise notifications, set
 * LED colours, step protocols and schedule self-tests. The constructor wires all of this and
 * Shutdown unhooks it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows;
using FirmwareInterface;
using Gen2Core;
using Gen2Instrument;
using IronPython.Hosting;
using IronPython.Runtime;
using Unity;
using Microsoft.Scripting.Hosting;
using Microsoft.WindowsAPICodePack.ApplicationServices;

namespace Gen2Controller
{
	public class RuntimeContext : ObservableObject
	{
		/// <summary>
		/// Most recent work item started by an action method. WaitLastTask blocks on it and
		/// QueueTask chains after it. It is null only until the first action or queued item starts.
		/// </summary>
		Task lastTask;

		private IEjectChoice ejectChoiceInterface;

		private IGen2Instrument instrument;
		private Gen2TimelessInstrument simulatedInstrument;
		/// <summary>
		/// Built on the first read of VariableSpeedInstrument over a SimulatedGen2Device and the
		/// variable-speed modules, then reused.
		/// </summary>
		Gen2VariableSpeedInstrument variableSpeedInstrument=null;

		private VariableSpeedScriptModule variableSpeedScriptModule;
		private TimelessScriptModule simulatedScriptModule;
		private ScriptModule scriptModule;
		private IPressureBoard pressureBoard;
		private TemperatureBoard temperatureBoard;
		private SimulatedPressureBoard simulatedPressureBoard;
		private SimulatedTemperatureBoard simulatedTemperatureBoard;
		private DataAcquisitionManager dataAcquisitionManager;
		private ScriptManager scriptManager;
		private InterfacePlateManager interfacePlateManager;
		private ChipCarrierManager chipCarrierManager;
		private UserManager userManager;
		private ExportManager logExportManager;
		private ProtocolManager pclManager;
		private ProtocolModule pclModule;	
		/// <summary>
		/// Dash-separated MAC text set by the constructor, or null when no adapter is up. It is
		/// handed to ScriptManager whenever a script list is fetched.
		/// </summary>
		private string instrumentMac;
    /// <summary>
    /// These two locks are static, so every RuntimeContext in the process shares them, unlike the
    /// instance locks that guard the script lists.
    /// </summary>
    private static object accessAllProtocolsLock = new object();
    private static object accessAllProjectsLock = new object();

		/// <summary>
		/// One IronPython engine serves the real script module, the timeless one, the
		/// variable-speed one and the ScriptManager. The scope is created only after the .NET
		/// assemblies are loaded into its runtime.
		/// </summary>
		ScriptEngine scriptEngine;
		ScriptScope scriptScope;

		ScriptInformation selectedScript;
		/// <summary>
		/// Backing flag for the abort confirmation prompt. scriptModule_StateChanged clears this
		/// field directly, with no change notice, once a script reaches a terminal state.
		/// </summary>
		bool askAbortScriptConfirmation = false;
		private bool displayRescheduleDelay = false;
    /// <summary>
    /// Colour state restored when the display wakes. Each non-sleep colour setter records itself
    /// here after a successful device call; the sleep colour does not, so waking returns to the
    /// colour shown before sleep.
    /// </summary>
    private LEDStatus lastLEDNonSleepStatus = LEDStatus.Normal;

    /// <summary>
    /// Set once in the constructor from AccessControl and exposed read-only through
    /// IsAllowedDomain.
    /// </summary>
    private bool isAllowedDomain = false;

    /// <summary>
    /// Public field written from outside. AskTouchUIForDialog reads it right after calling
    /// UIContext.StillShowingDialog.
    /// </summary>
    public bool HasDialog;

    /// <summary>
    /// Replaced wholesale by LoadRampRatesConfiguration. A null value, or one with a null or empty
    /// Rates list, makes FindBestRampRate return defaultRate.
    /// </summary>
    private RampRatesConfiguration rampRatesConfiguration = new RampRatesConfiguration();

    /// <summary>
    /// Fallback for FindBestRampRate. CreateNewProtocol builds its own instance with the same three
    /// values rather than reusing this one.
    /// </summary>
    private ProtocolEditor.ProtocolRampRate defaultRate = new ProtocolEditor.ProtocolRampRate() {Name = "Normal 2C/s", StoredRampRate = 10, ActualRampRate = 1.7};

    /// <summary>
    /// Returns the configured rate whose StoredRampRate is nearest to storedValue. With stored
    /// rates 5, 10 and 20 and storedValue 12, the distances are 7, 2 and 8, so the 10 entry wins.
    /// Only a strictly smaller distance replaces the pick. On a tie, such as 11 against 10 and 12,
    /// the earlier entry in the list is kept.
    /// </summary>
    public ProtocolEditor.ProtocolRampRate FindBestRampRate(int storedValue)
    {
      // Null settings, a null list and an empty list all fall back to the built-in rate. This path
      // therefore never returns null.
      if (rampRatesConfiguration == null || rampRatesConfiguration.Rates == null || rampRatesConfiguration.Rates.Count == 0)
        return defaultRate;

      // Starting at int.MaxValue means the first entry is taken unless its own distance is
      // int.MaxValue.
      int minDiff = int.MaxValue;
      ProtocolEditor.ProtocolRampRate returnRate = null;
      foreach (ProtocolEditor.ProtocolRampRate rate in rampRatesConfiguration.Rates)
      {
        if (Math.Abs(rate.StoredRampRate - storedValue) < minDiff)
        {
          returnRate = rate;
          minDiff = Math.Abs(rate.StoredRampRate - storedValue);
        }
      }

      return returnRate;
    }

		/// <summary>
		/// Managed mirror of the Win32 LASTINPUTINFO record. cbSize must hold the structure size
		/// before GetLastInputInfo is called.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		struct LASTINPUTINFO
		{
			[MarshalAs(UnmanagedType.U4)]
			public Int32 cbSize;
			[MarshalAs(UnmanagedType.U4)]
			public UInt32 dwTime;

			public static readonly Int32 SizeOf = Marshal.SizeOf(typeof(LASTINPUTINFO));
		}

		/// <summary>
		/// Win32 call that fills dwTime with the tick count of the last keyboard or mouse input in
		/// the session. GetLastInputTime turns that count into idle seconds.
		/// </summary>
		[DllImport("user32.dll")]
		static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

		public IEjectChoice EjectChoiceInterface
		{
			get { return ejectChoiceInterface; }
			set { ejectChoiceInterface = value; }
		}

		public IGen2Instrument Instrument
		{
			get
			{
				return instrument;
			}
		}

    public Gen2TimelessInstrument SimulatedInstrument
		{
			get
			{
				return simulatedInstrument;
			}
		}

    public Gen2VariableSpeedInstrument VariableSpeedInstrument
    {
      get
      {
        // Created on first read, then reused. It is separate from simulatedInstrument, which the
        // constructor builds over the timeless modules.
        if (variableSpeedInstrument == null)
        {
          variableSpeedInstrument = new Gen2VariableSpeedInstrument(new SimulatedGen2Device(), new Gen2VariableSpeedPneumaticModule(), new Gen2VariableSpeedThermocyclerModule(), new Gen2VariableSpeedLoaderModule());
        }

        return variableSpeedInstrument;
      }
    }

		public VariableSpeedScriptModule VariableSpeedScriptModule
		{
			get
			{
        // Built on first read and wired to VariableSpeedInstrument, the simulated boards and
        // pclManager as they are at that moment. Later changes to SimulatedPressureBoard,
        // SimulatedTemperatureBoard or PclManager do not reach it. The setter stores a module
        // without doing this wiring.
        if (variableSpeedScriptModule == null)
        {
          variableSpeedScriptModule = new VariableSpeedScriptModule(this, scriptEngine);
          variableSpeedScriptModule.TargetInstrument = this.VariableSpeedInstrument;
          variableSpeedScriptModule.TargetPressureBoard = simulatedPressureBoard;
          variableSpeedScriptModule.TargetTemperatureBoard = simulatedTemperatureBoard;
          variableSpeedScriptModule.ProtocolManager = pclManager;
        }	

				return variableSpeedScriptModule; 
			}
      set
      {
        this.variableSpeedScriptModule = value;
      }
		}

		public TimelessScriptModule SimulatedScriptModule
		{
			get
			{
				return simulatedScriptModule;
			}
      set
      {
        simulatedScriptModule = value;
      }
		}

		public ScriptModule ScriptModule
		{
			get
			{
				return scriptModule;
			}
      set
      {
        scriptModule = value;
      }
		}

		public IPressureBoard PressureBoard
		{
			get
			{
				return pressureBoard;
			}
      set
      {
        pressureBoard = value;
      }
		}

		public TemperatureBoard TemperatureBoard
		{
			get
			{
        return temperatureBoard;
			}
			set
			{
        temperatureBoard = value;
			}
		}

		public SimulatedPressureBoard SimulatedPressureBoard
		{
			get
			{
				return simulatedPressureBoard;
			}
			set
			{
				simulatedPressureBoard = value;
			}
		}

		public SimulatedTemperatureBoard SimulatedTemperatureBoard
		{
			get
			{
				return simulatedTemperatureBoard;
			}
			set
			{
				simulatedTemperatureBoard = value;
			}
		}

    public DataAcquisitionManager DataAcquisitionManager
    {
      get
      {
        // Created on first read; nothing else in this class builds or replaces it.
        if (dataAcquisitionManager == null)
        {
          dataAcquisitionManager = new DataAcquisitionManager();
        }
        return dataAcquisitionManager;
      }
    }

		public ScriptManager ScriptManager
		{
			get
			{
				return scriptManager;
			}
		}

		public InterfacePlateManager InterfacePlateManager
		{
			get
			{
				return interfacePlateManager;
			}
		}

		public ChipCarrierManager ChipCarrierManager
		{
			get
			{
				return chipCarrierManager;
			}
		}

		public UserManager UserManager
		{
			get
			{
				return userManager;
			}
		}

    public ExportManager LogExportManager
		{
      get
			{
        return logExportManager;
			}
		}

    public ProtocolManager PclManager
    {
      get
      {
        return pclManager;
      }

      set
      {
        pclManager = value;
      }
    }

    public RampRatesConfiguration RampRatesConfiguration
    {
      get
      {
        return rampRatesConfiguration;
      }

      set
      {
        rampRatesConfiguration = value;
      }
    }

		public ProtocolModule PclModule
		{
			get
			{
        return pclModule;
			}

			set
			{
        pclModule = value;
			}
		}

		public string InstrumentMac
		{
			get
			{
        return instrumentMac;
			}

			set
			{
        instrumentMac = value;
			}
		}

		public double VacuumPressure
		{
			get
			{
				// Read live from the loader status on every get. Device_MessageReceived raises its
				// change notice on each device message, so bindings refresh at the rate messages
				// arrive.
				return instrument.LoaderModule.Status.VacuumPressure;
			}
		}

		public double TTFVacuumThreshold
		{
			get
			{
				// Fixed value, notified together with VacuumPressure on each device message.
				return 6D;
			}
		}

		public ScriptEngine ScriptEngine
		{
			get
			{
				return scriptEngine;
			}
		}

		public ScriptInformation SelectedScript
		{
			get
			{
				return selectedScript;
			}
			set
			{
				// Only a different value takes effect. A newly selected script has
				// HasBeenSimulated cleared so it counts as not simulated, and both run commands
				// re-query CanExecute. Setting null skips the reset but still notifies.
				if (selectedScript != value)
				{
					selectedScript = value;	
					if (value != null)
					{
						selectedScript.Script.HasBeenSimulated = false;
					}
					RaisePropertyChanged("SelectedScript");
					RunScriptCommand.RaiseCanExecuteChanged();
					RunScriptFromUICommand.RaiseCanExecuteChanged();
				}
			}
		}

		public bool AskAbortScriptConfirmation
		{
			get
			{
				return askAbortScriptConfirmation;
			}
			set
			{
				// Notifies on every set, even with an unchanged value, and refreshes
				// CancelAbortScriptCommand, whose CanExecute reads this flag.
				askAbortScriptConfirmation = value;
				RaisePropertyChanged("AskAbortScriptConfirmation");
				CancelAbortScriptCommand.RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// Guards displayRescheduleDelay. The setter raises its change notice while holding the
		/// lock, so handlers of that notice run under it.
		/// </summary>
		private System.Object accessDisplayRescheduleDelay = new System.Object();

		public bool DisplayRescheduleDelay
		{
			get
			{
				lock (accessDisplayRescheduleDelay)
				{
					return displayRescheduleDelay;
				}
			}
			set
			{
				lock (accessDisplayRescheduleDelay)
				{
					displayRescheduleDelay = value;
					RaisePropertyChanged("DisplayRescheduleDelay");
				}						
			}
		}

		public bool IsAllowedDomain
		{
			get
			{
				return isAllowedDomain;
			}
		}

		public bool CanRunScript
		{
			get
			{
				// All three must hold: an instrument exists, the loader state is Loaded, and the
				// loader's own IsLoaded flag is also true.
				return instrument != null && instrument.LoaderModule.State == LoaderModuleStates.Loaded && instrument.LoaderModule.IsLoaded;
			}
		}

		/// <summary>
		/// Eject is blocked while a script is running or changing state, and when the carrier is
		/// already fully ejected. It is allowed after a load or eject error, and after boot
		/// (LoadedDown, where the instrument library leaves the loader).
		/// </summary>
		public bool CanEject
		{
			get
			{
				return instrument != null && ScriptModule.State != ScriptModuleStates.Running && ScriptModule.State != ScriptModuleStates.Pausing && ScriptModule.State != ScriptModuleStates.Resuming && ScriptModule.State != ScriptModuleStates.Aborting && instrument.LoaderModule.IsFullyEjected == false && (instrument.LoaderModule.State == LoaderModuleStates.Loaded || instrument.LoaderModule.State == LoaderModuleStates.LoadedDown || instrument.LoaderModule.State == LoaderModuleStates.ErrorOnLoading || instrument.LoaderModule.State == LoaderModuleStates.ErrorOnEjecting);
			}
		}

		public bool CanLoad
		{
			get
			{
        // Loading is offered from Ejected, and also after an eject error.
        return instrument != null && (instrument.LoaderModule.State == LoaderModuleStates.Ejected || instrument.LoaderModule.State == LoaderModuleStates.ErrorOnEjecting);
			}
		}

    public bool CanCheckVacuum
    {
      get
      {
        // Gates the vacuum on/off, load-after-check and cancel commands. It is true while the
        // loader sits in CheckingVacuum, where Load can leave it, or after an eject error.
        return instrument != null && (instrument.LoaderModule.State == LoaderModuleStates.CheckingVacuum || instrument.LoaderModule.State == LoaderModuleStates.ErrorOnEjecting);
      }
    }

		public bool CanEjectOrIsEjecting
		{
			get
			{
        // Same rule as CanEject, with Ejecting added to the accepted loader states.
        return instrument != null && ScriptModule.State != ScriptModuleStates.Running && ScriptModule.State != ScriptModuleStates.Pausing && ScriptModule.State != ScriptModuleStates.Resuming && ScriptModule.State != ScriptModuleStates.Aborting && instrument.LoaderModule.IsFullyEjected == false && (instrument.LoaderModule.State == LoaderModuleStates.Ejecting || instrument.LoaderModule.State == LoaderModuleStates.Loaded || instrument.LoaderModule.State == LoaderModuleStates.LoadedDown || instrument.LoaderModule.State == LoaderModuleStates.ErrorOnLoading || instrument.LoaderModule.State == LoaderModuleStates.ErrorOnEjecting);
			}
		}

		public bool CanLoadOrIsLoading
		{
			get
			{
				// CanLoad's states, plus Loading.
				return instrument != null && (instrument.LoaderModule.State == LoaderModuleStates.Loading || instrument.LoaderModule.State == LoaderModuleStates.Ejected || instrument.LoaderModule.State == LoaderModuleStates.ErrorOnEjecting);
			}
		}

		public bool CanAbortScript
		{
			get
			{
				// Needs a selected script. Both a Running and a Paused script can be aborted.
				return instrument != null && selectedScript != null && (ScriptModule.State == ScriptModuleStates.Running || ScriptModule.State == ScriptModuleStates.Paused);
			}
		}

		public bool CanPauseScript
		{
			get
			{
        // Pausing is limited to Full users and to a Running script. CurrentUser must be non-null
        // here; the constructor starts it as User.NullUser.
        return instrument != null && selectedScript != null && ScriptModule.State == ScriptModuleStates.Running && CurrentUser.Type == UserTypes.Full;
			}
		}

		public bool CanResumeScript
		{
			get
			{
        // Does not look at the loader. CanResumeScriptAndIsLoaded adds the CanRunScript load
        // check.
        return instrument != null && selectedScript != null && ScriptModule.State == ScriptModuleStates.Paused;
			}
		}

		public bool CanEjectAndIsScriptPausedOrTerminated
		{
			get
			{
        // Eject is accepted here when a selected script is paused, or when the script module has
        // reached a terminal state, even with no script selected.
        return instrument != null && CanEjectOrIsEjecting && ((selectedScript != null && ScriptModule.State == ScriptModuleStates.Paused) || CanResetTerminatedScript);
			}
		}

		public bool CanResumeScriptAndIsLoaded
		{
			get
			{
        return CanResumeScript && CanRunScript;
			}
		}

		public bool CanResetTerminatedScript
		{
			get
			{
        // Aborted, Finished and Error are the terminal states. Unlike most Can* properties, this
        // one does not test instrument for null.
        return ScriptModule.State == ScriptModuleStates.Aborted || ScriptModule.State == ScriptModuleStates.Finished || ScriptModule.State == ScriptModuleStates.Error;
			}
		}

		/// <summary>
		/// These four gates always return true, so the commands built on them are always enabled.
		/// </summary>
		public bool CanIgnoreSelfTestError
		{
			get
			{
        return true;
			}
		}

		public bool CanReadScripts
		{
			get
			{
        return true;
			}
		}

		public bool CanOperateScript
		{
			get
			{
        return true;
			}
		}

		public bool CanCopyAllScripts
		{
			get
			{
        return true;
			}
		}

    public bool CanShowSelfTest
    {
      get
      {
        // Requires a user with full control and a board that is not rev A. Instrument must already
        // be set.
        return CurrentUser.HasFullControl && !Instrument.IsRevABoard();
      }
    }

    public bool CanShowThermalProtocol
    {
      get
      {
        // Requires the user-management right and at least one loaded protocol. The CurrentUser
        // setter raises this property's change notice.
        return CurrentUser.CanManageUsers && PclManager.Protocols.Count > 0;
      }
    }

		protected bool showRescheduleDelayBtn = true;
		private Object accessShowRescheduleDelayBtnLock = new System.Object();

		public bool ShowRescheduleDelayBtn
		{
			get
			{
				lock (accessShowRescheduleDelayBtnLock)
				{
					return showRescheduleDelayBtn;
				}
			}
			set
			{
				lock (accessShowRescheduleDelayBtnLock)
				{
					showRescheduleDelayBtn = value;
					// Raises CanRescheduleDelay, which reads this flag, rather than its own name.
					RaisePropertyChanged("CanRescheduleDelay");
					// Hide CancelRescheduleDelay Button if CanRescheduleDelay is false. System is WaitingSegment.
					if (!showRescheduleDelayBtn && DisplayRescheduleDelay && IsRescheduleCancelHide) 
					{
            // CancelRescheduleScriptDelay waits for lastTask while this lock is still held, then
            // starts its own task.
            CancelRescheduleScriptDelay();
					}
				}
			}
		}

		public bool CanRescheduleDelay
		{
			get
			{
				// Needs a selected script with at least one parameter; the script's Parameters
				// collection must be non-null.
				return selectedScript != null && selectedScript.Script.Parameters.Count > 0 && ShowRescheduleDelayBtn;
			}
		}

		private Object accessIsRescheduleCancelHideLock = new System.Object();
		/// <summary>
		/// Starts as true, so hiding the reschedule button cancels a shown delay unless this flag
		/// is cleared first.
		/// </summary>
		private bool isRescheduleCancelHide = true;

		public bool IsRescheduleCancelHide
		{
			get
			{
				lock (accessIsRescheduleCancelHideLock)
				{
					return isRescheduleCancelHide;
				}
			}
			set
			{
				lock (accessIsRescheduleCancelHideLock)
				{
					isRescheduleCancelHide = value;
				}
			}
		}

		/// <summary>
		/// Each command property builds its DelegateCommand on first read and keeps it. The lambda
		/// re-reads its Can* property whenever CanExecute is asked, so a state change only reaches
		/// the UI after RaiseCanExecuteChanged is called.
		/// </summary>
		DelegateCommand ignoreSelfTestErrorCommand;
		public DelegateCommand IgnoreSelfTestErrorCommand
		{
			get
			{
				if (ignoreSelfTestErrorCommand == null)
				{
					ignoreSelfTestErrorCommand = new DelegateCommand(SkipSelfTestError,
					() =>
					{
            return CanIgnoreSelfTestError;
					});
				}
				return ignoreSelfTestErrorCommand;
			}
		}


		DelegateCommand ejectCommand;
		public DelegateCommand EjectCommand
		{
			get
			{
				if (ejectCommand == null)
				{
					ejectCommand = new DelegateCommand(Eject,
					() =>
					{
            return CanEject;
					});
				}
				return ejectCommand;
			}
		}

		DelegateCommand ejectWithInterfacePlateCommand;
		public DelegateCommand EjectWithInterfacePlateCommand
		{
			get
			{
				if (ejectWithInterfacePlateCommand == null)
				{
          // All three eject commands share CanEject. They differ only in the flag their action
          // passes to instrument.Eject.
          ejectWithInterfacePlateCommand = new DelegateCommand(EjectWithInterfacePlate,
					() =>
					{
            return CanEject;
					});
				}
				return ejectWithInterfacePlateCommand;
			}
		}

		DelegateCommand ejectWithoutInterfacePlateCommand;
		public DelegateCommand EjectWithoutInterfacePlateCommand
		{
			get
			{
				if (ejectWithoutInterfacePlateCommand == null)
				{
					ejectWithoutInterfacePlateCommand = new DelegateCommand(EjectWithoutInterfacePlate,
					() =>
					{
            return CanEject;
					});
				}
				return ejectWithoutInterfacePlateCommand;
			}
		}

    DelegateCommand loadCommand;
		public DelegateCommand LoadCommand
		{
			get
			{
				if (loadCommand == null)
				{
          loadCommand = new DelegateCommand(Load,
					() =>
					{
            return CanLoad;
					});
				}
				return loadCommand;
			}
		}

		DelegateCommand loadAfterVacuumCheckingCommand;
		public DelegateCommand LoadAfterVacuumCheckingCommand
		{
			get
			{
				if (loadAfterVacuumCheckingCommand == null)
				{
					// The four vacuum commands all use CanCheckVacuum, and instrument_StateChanged
					// refreshes all four.
					loadAfterVacuumCheckingCommand = new DelegateCommand(LoadAfterVacuumChecking,
						() =>
						{
							return CanCheckVacuum;
						});
				}
				return loadAfterVacuumCheckingCommand;
			}
		}

		DelegateCommand cancelVacuumCheckingCommand;
		public DelegateCommand CancelVacuumCheckingCommand
		{
			get
			{
				if (cancelVacuumCheckingCommand == null)
				{
					cancelVacuumCheckingCommand = new DelegateCommand(CancelVacuumChecking,
						() =>
						{
							return CanCheckVacuum;
						});
				}
				return cancelVacuumCheckingCommand;
			}
		}

		DelegateCommand onVacuumCommand;
		public DelegateCommand OnVacuumCommand
		{
			get
			{
				if (onVacuumCommand == null)
				{
					onVacuumCommand = new DelegateCommand(OnVacuum,
						() =>
						{
							return CanCheckVacuum;
						});
				}
				return onVacuumCommand;
			}
		}

		DelegateCommand offVacuumCommand;
		public DelegateCommand OffVacuumCommand
		{
			get
			{
				if (offVacuumCommand == null)
				{
					offVacuumCommand = new DelegateCommand(OffVacuum,
						() =>
						{
							return CanCheckVacuum;
						});
				}
				return offVacuumCommand;
			}
		}

		DelegateCommand retractCommand;
		public DelegateCommand RetractCommand
		{
			get
			{
				if (retractCommand == null)
				{
					// Retract uses the load rule, so it is enabled in the same loader states as
					// loading.
					retractCommand = new DelegateCommand(Retract,
					() =>
					{
            return CanLoad;
					});
				}
				return retractCommand;
			}
		}

		DelegateCommand retractIdleCommand;
		public DelegateCommand RetractIdleCommand
		{
			get
			{
				if (retractIdleCommand == null)
				{
					retractIdleCommand = new DelegateCommand(Retract,
					() =>
					{
            // Same action as RetractCommand, but the script module must also be Idle or in a
            // terminal state.
            return CanLoad && (ScriptModule.State == ScriptModuleStates.Idle || ScriptModule.State == ScriptModuleStates.Finished || ScriptModule.State == ScriptModuleStates.Aborted || ScriptModule.State == ScriptModuleStates.Error);
					});
				}
				return retractIdleCommand;
			}
		}

    DelegateCommand<ScriptInformation> selectScriptCommand;
		public DelegateCommand<ScriptInformation> SelectScriptCommand
		{
			get
			{
				if (selectScriptCommand == null)
				{
					// Built without a CanExecute, so it is always enabled. The parameter goes
					// through the SelectedScript setter and its change check.
					selectScriptCommand = new DelegateCommand<ScriptInformation>(scriptInfo=>
					{
            SelectedScript = scriptInfo;
					});
				}
				return selectScriptCommand;
			}
		}

		DelegateCommand unselectScriptCommand;
		public DelegateCommand UnselectScriptCommand
		{
			get
			{
				if (unselectScriptCommand == null)
				{
					unselectScriptCommand = new DelegateCommand(UnSelectScript);
				}
				return unselectScriptCommand;
			}
		}

		DelegateCommand runScriptCommand;
		public DelegateCommand RunScriptCommand
		{
			get
			{
				if (runScriptCommand == null)
				{
					runScriptCommand = new DelegateCommand(RunScript,
					() =>
					{
            // The selected script must also report IsValid. The SelectedScript setter and both
            // state handlers refresh this command.
            return CanRunScript && selectedScript != null && selectedScript.IsValid;
					});
				}
				return runScriptCommand;
			}
		}

		DelegateCommand runScriptFromUICommand;
		public DelegateCommand RunScriptFromUICommand
		{
			get
			{
				if (runScriptFromUICommand == null)
				{
					runScriptFromUICommand = new DelegateCommand(RunScriptFromUI,
					() =>
					{
            // Same gate as RunScriptCommand. Its action differs only by marking the run as
            // UI-started, which makes the modules idle when the script ends.
            return CanRunScript && selectedScript != null && selectedScript.IsValid;
					});
				}
				return runScriptFromUICommand;
			}
		}

    DelegateCommand abortLoadedOrEjectedScriptCommand;
		public DelegateCommand AbortLoadedOrEjectedScriptCommand
		{
			get
			{
        if (abortLoadedOrEjectedScriptCommand == null)
				{
          abortLoadedOrEjectedScriptCommand = new DelegateCommand(AbortScript,
					() =>
					{
            // Narrows CanAbortScript to a loader that is Ejected, Loaded or ErrorOnLoading. It
            // runs the same AbortScript as AbortScriptCommand.
            return CanAbortScript && (instrument.LoaderModule.State == LoaderModuleStates.Ejected || instrument.LoaderModule.State == LoaderModuleStates.Loaded || instrument.LoaderModule.State == LoaderModuleStates.ErrorOnLoading);
					});
				}
        return abortLoadedOrEjectedScriptCommand;
			}
		}

    DelegateCommand askAbortLoadedOrEjectedScriptCommand;
    public DelegateCommand AskAbortLoadedOrEjectedScriptCommand
		{
			get
			{
        if (askAbortLoadedOrEjectedScriptCommand == null)
				{
          askAbortLoadedOrEjectedScriptCommand = new DelegateCommand(AskAbortScript,
					() =>
					{
            // Same gate as the command above, but its action only raises the confirmation flag;
            // the abort itself is a separate command.
            return CanAbortScript && (instrument.LoaderModule.State == LoaderModuleStates.Ejected || instrument.LoaderModule.State == LoaderModuleStates.Loaded || instrument.LoaderModule.State == LoaderModuleStates.ErrorOnLoading);
					});
				}
        return askAbortLoadedOrEjectedScriptCommand;
			}
		}

    DelegateCommand cancelAbortScriptCommand;
		public DelegateCommand CancelAbortScriptCommand
		{
			get
			{
        if (cancelAbortScriptCommand == null)
				{
          cancelAbortScriptCommand = new DelegateCommand(CancelAbortScript,
					() =>
					{
            // Available only while a confirmation is pending and before the script module has
            // entered Aborting.
            return askAbortScriptConfirmation && ScriptModule.State != ScriptModuleStates.Aborting;
					});
				}
        return cancelAbortScriptCommand;
			}
		}

    DelegateCommand abortScriptCommand;
		public DelegateCommand AbortScriptCommand
		{
			get
			{
        if (abortScriptCommand == null)
				{
          abortScriptCommand = new DelegateCommand(AbortScript,
					() =>
					{
            return CanAbortScript;
					});
				}
        return abortScriptCommand;
			}
		}

		DelegateCommand pauseScriptCommand;
		public DelegateCommand PauseScriptCommand
		{
			get
			{
				if (pauseScriptCommand == null)
				{
					pauseScriptCommand = new DelegateCommand(PauseScript,
					() =>
					{
            return CanPauseScript;
					});
				}
				return pauseScriptCommand;
			}
		}

    DelegateCommand resumeScriptCommand;
		public DelegateCommand ResumeScriptCommand
		{
			get
			{
        if (resumeScriptCommand == null)
				{
          resumeScriptCommand = new DelegateCommand(ResumeScript,
					() =>
					{
            return CanResumeScript;
					});
				}
        return resumeScriptCommand;
			}
		}

    DelegateCommand resumeLoadedScriptCommand;
		public DelegateCommand ResumeLoadedScriptCommand
		{
			get
			{
        if (resumeLoadedScriptCommand == null)
				{
          resumeLoadedScriptCommand = new DelegateCommand(ResumeScript,
					() =>
					{
            // Also requires the carrier to be loaded, through CanRunScript.
            return CanResumeScriptAndIsLoaded;
					});
				}
        return resumeLoadedScriptCommand;
			}
		}

    DelegateCommand resetTerminatedScriptComand;
		public DelegateCommand ResetTerminatedScriptComand
		{
			get
			{
				if (resetTerminatedScriptComand == null)
				{
					resetTerminatedScriptComand = new DelegateCommand(ResetScript,
					() =>
					{
            return CanResetTerminatedScript;
					});
				}
				return resetTerminatedScriptComand;
			}
		}

		DelegateCommand readScriptsCommand;
		public DelegateCommand ReadScriptsCommand
		{
			get
			{
				if (readScriptsCommand == null)
				{
					// ReadScripts, ReadScriptsNProjects and LoadProtocols all share the
					// always-true CanReadScripts gate.
					readScriptsCommand = new DelegateCommand(ReadScripts,
					() =>
					{
            return CanReadScripts;
					});
				}
				return readScriptsCommand;
			}
		}

    DelegateCommand operateScriptCommand;
		public DelegateCommand OperateScriptCommand
		{
			get
			{
				if (operateScriptCommand == null)
				{
					operateScriptCommand = new DelegateCommand(OperateScript,
					() =>
					{
            return CanOperateScript;
					});
				}
				return operateScriptCommand;
			}
		}

		DelegateCommand readScriptsNProjectsCommand;
		public DelegateCommand ReadScriptsNProjectsCommand
		{
			get
			{
				if (readScriptsNProjectsCommand == null)
				{
					readScriptsNProjectsCommand = new DelegateCommand(ReadScriptsNProjects,
					() =>
					{
						return CanReadScripts;
					});
				}
				return readScriptsNProjectsCommand;
			}
		}

		DelegateCommand startCopyAllScriptsCommand;
		public DelegateCommand StartCopyAllScriptsCommand
		{
			get
			{
				if (startCopyAllScriptsCommand == null)
				{
					startCopyAllScriptsCommand = new DelegateCommand(CopyAllScripts,
					() =>
					{
            return CanCopyAllScripts;
					});
				}
				return startCopyAllScriptsCommand;
			}
		}

    DelegateCommand loadProtocolsCommand;
    public DelegateCommand LoadProtocolsCommand
    {
      get
      {
        if (loadProtocolsCommand == null)
        {
          loadProtocolsCommand = new DelegateCommand(LoadProtocols,
          () =>
          {
            return CanReadScripts;
          });
        }
        return loadProtocolsCommand;
      }
    }

    DelegateCommand operateProtocolCommand;
		public DelegateCommand OperateProtocolCommand
		{
			get
			{
				if (operateProtocolCommand == null)
				{
          operateProtocolCommand = new DelegateCommand(OperateProtocol,
					() =>
					{
            return CanOperateScript;
					});
				}
				return operateProtocolCommand;
      }
		}

		DelegateCommand rescheduleDelayCommand;
		public DelegateCommand RescheduleDelayCommand
		{
			get
			{
				if (rescheduleDelayCommand == null)
				{
					// Always enabled. Its action only sets DisplayRescheduleDelay; the reschedule
					// itself happens in RescheduleScriptDelay.
					rescheduleDelayCommand = new DelegateCommand(showRescheduleDelay,
					() =>
					{
						return true;
					});
				}
				return rescheduleDelayCommand;
			}
		}


		/// <summary>
		/// The constructor sets this to DateTime.MinValue, which marks that no self-test has
		/// finished yet. SelfTest and scriptModule_EventTriggered treat that value as the boot
		/// self-test case.
		/// </summary>
		DateTime lastSelfTestDateTime;
		public DateTime LastSelfTestDateTime
		{
			get
			{
				return lastSelfTestDateTime;
			}
			set
			{
				lastSelfTestDateTime = value;
			}
		}

		/// <summary>
		/// Set when SelfTest starts a periodic test and cleared when any self-test ends. The boot
		/// self-test does not set it.
		/// </summary>
		public bool ShowSelfTestingRunning = false;

		public event EventHandler StateChanged;

		/// <summary>
		/// Raised by the State setter and by the CurrentUser setter.
		/// </summary>
		protected void OnStateChanged()
		{
			if (StateChanged != null)
			{
				StateChanged(this, EventArgs.Empty);
			}
		}

    public RuntimeContextStates State
    {
      get
      {
        return state;
      }
      set
      {
        // Raises StateChanged only on a real change. instrument_StateChanged writes the field
        // directly when the instrument boots, so that path raises no event.
        if (state != value)
        {
          state = value;
          OnStateChanged();
        }
      }
    }

		RuntimeContextStates state;

    /// <summary>
    /// Thread-pool timer whose callback runs SelfTest. It is created stopped and started with the
    /// configured period once the boot self-test ends.
    /// </summary>
    public Timer MonitorTimer
    {
      get
      {
        return monitorTimer;
      }
    }
    Timer monitorTimer;

    public string LastErrorSummary
		{
			get
			{
        // Builds a short code from each last error, tagged I, L, P, T and S for the instrument,
        // loader, pneumatics, thermal module and script, with -ErrorCode added for a
        // Gen2Exception. An instrument error with Code 3 and ErrorCode 12 plus a loader error with
        // Code 5 give "I3-12 L5 ". Every part except S ends in a space, and no errors give an
        // empty string. instrument must be set.
        StringBuilder summary = new StringBuilder();

				if (instrument.LastError != null)
				{
					summary.AppendFormat("I{0}", instrument.LastError.Code);
					if (instrument.LastError.Exception is Gen2Exception)
					{
						summary.AppendFormat("-{0}", (instrument.LastError.Exception as Gen2Exception).ErrorCode);
					}
					summary.Append(" ");
				}

				if (instrument.LoaderModule.LastError != null)
				{
					summary.AppendFormat("L{0}", instrument.LoaderModule.LastError.Code);
					if (instrument.LoaderModule.LastError.Exception is Gen2Exception)
					{
						summary.AppendFormat("-{0}", (instrument.LoaderModule.LastError.Exception as Gen2Exception).ErrorCode);
					}
					summary.Append(" ");
				}

				if (instrument.PneumaticModule.LastError != null)
				{
					summary.AppendFormat("P{0}", instrument.PneumaticModule.LastError.Code);
					if (instrument.PneumaticModule.LastError.Exception is Gen2Exception)
					{
						summary.AppendFormat("-{0}", (instrument.PneumaticModule.LastError.Exception as Gen2Exception).ErrorCode);
					}
					summary.Append(" ");
				}

				if (instrument.ThermalModule.LastError != null)
				{
					summary.AppendFormat("T{0}", instrument.ThermalModule.LastError.Code);
					if (instrument.ThermalModule.LastError.Exception is Gen2Exception)
					{
						summary.AppendFormat("-{0}", (instrument.ThermalModule.LastError.Exception as Gen2Exception).ErrorCode);
					}
					summary.Append(" ");
				}
				if (ScriptModule.LastError != null)
				{
					summary.AppendFormat("S{0}", ScriptModule.LastError.Code);
					if (ScriptModule.LastError.Exception is Gen2Exception)
					{
						summary.AppendFormat("-{0}", (ScriptModule.LastError.Exception as Gen2Exception).ErrorCode);
					}
				}

				return summary.ToString();
			}
		}

		public User CurrentUser
		{
			get
			{
				return currentUser;
			}
			set
			{
				// The value must not be null, since its Type is read below.
				if (currentUser != value)
				{
					currentUser = value;

          // Any user type other than Full turns the door-open option off. That setter calls
          // SetUIKeepDoorOpen, which blocks until the previous task and its own task finish.
          if (currentUser.Type != UserTypes.Full)
          {
            UiAlwaysKeepDoorOpen = false;
          }

          OnStateChanged();
					RaisePropertyChanged("CurrentUser");
					RaisePropertyChanged("CanShowSelfTest");
          RaisePropertyChanged("CanShowThermalProtocol");
          // A new user starts an active-script read. Its forceUpdate is false, but the user
          // differs from lastActiveUser, so the list is rebuilt.
          ReadActiveScripts();
				}
			}
		}
		User currentUser;

		public string SoftwareVersion
		{
			get
			{
				// Version of the assembly that contains this class.
				return (typeof(Gen2Controller.RuntimeContext).Assembly.GetName().Version).ToString();
			}
		}

		public string FirmwareVersion
		{
			get
			{
				// Last version string the device reported; instrument and its Device must be set.
				return instrument.Device.LastVersion;
			}
		}

		public string SystemID
		{
			get
			{
				return System.Environment.MachineName;
			}
		}

    public HardwareSettings HwSettings
    {
      get
      {
        return hwSettings;
      }
      set
      {
        hwSettings = value;
      }
    }
		/// <summary>
		/// Starts as a new object so UseDefaultHardwareSettings has something to fill in when no
		/// file exists.
		/// </summary>
		HardwareSettings hwSettings = new HardwareSettings();

    public SoftwareSettings SwSettings
    {
      get
      {
        return swSettings;
      }
      set
      {
        swSettings = value;
      }
    }
		SoftwareSettings swSettings = new SoftwareSettings();

    public string SupportedChips
		{
			get
			{
				return supportedChips;
			}
			set
			{
				supportedChips = value;
				RaisePropertyChanged("SupportedChips");
			}
		}
		string supportedChips;

    public ListItemMode DisplayScriptMode
		{
			get
			{
				return displayScriptMode;
			}
			set
			{
				displayScriptMode = value;
			}
		}

		ListItemMode displayScriptMode;

    public ListItemMode DisplayProtocolMode
		{
			get
			{
				return displayProtocolMode;
			}
			set
			{
				displayProtocolMode = value;
			}
		}

		ListItemMode displayProtocolMode;

		/// <summary>
		/// Guards the replacement of activeScripts. The getter returns the list itself, so callers
		/// read it outside the lock.
		/// </summary>
		private Object accessActiveScriptsLock = new System.Object();

		public List<ScriptTagInfo> ActiveScripts
		{
			get
			{
				lock (accessActiveScriptsLock)
				{
					return activeScripts;
				}
			}
		}
    List<ScriptTagInfo> activeScripts = new List<ScriptTagInfo>();

		private Object accessAllScriptsLock = new System.Object();

		public List<ScriptTagInfo> AllScripts
    {
			get
			{
				lock (accessAllScriptsLock)
				{
					return allScripts;
				}
			}
		}		

    List<ScriptTagInfo> allScripts = new List<ScriptTagInfo>();

    /// <summary>
    /// Replaced under the static accessAllProtocolsLock by UpdateAllProtocols.
    /// </summary>
    List<TagInfo> allProtocols = new List<TagInfo>();
    public List<TagInfo> AllProtocols
    {
      get
      {
        lock (accessAllProtocolsLock)
        {
          return allProtocols;
        }
      }
    }

    List<ProjectTagInfo> allScriptProjects = new List<ProjectTagInfo>();
		public List<ProjectTagInfo> AllScriptProjects
    {
			get
			{
				lock (accessAllProjectsLock)
				{
					return allScriptProjects;
				}
			}
		}

    /// <summary>
    /// Written as an out argument by GetExternalAllScriptsNProjects in UpdateAllScriptsNProjects.
    /// </summary>
    public bool HasOrphanScript = false;

		/// <summary>
		/// Records where the last active-script list came from. Only UpdateActiveScripts sets it.
		/// </summary>
		ActiveScriptsSource activeScriptsMode;
		public ActiveScriptsSource ActiveScriptsMode
		{
			get
			{
				return this.activeScriptsMode;
			}
		}
		/// <summary>
		/// Key of the last active-script rebuild. lastActiveUser is also written by
		/// UpdateAllScripts and UpdateAllScriptsNProjects, so rebuilding either list counts as seen
		/// for the other's user check.
		/// </summary>
		string lastActiveBarcode;
		User lastActiveUser;

		/// <summary>
		/// Rebuilds the scripts offered for the current user, barcode and MAC. With forceUpdate
		/// false and both user and barcode unchanged, nothing is fetched. Monitor locks are
		/// re-entrant, so a callback on the same thread during the fetch finds the list null and
		/// returns, while other threads wait on the lock.
		/// </summary>
		private void UpdateActiveScripts(bool forceUpdate = false)
		{
			lock (accessActiveScriptsLock)
			{
				// null while this thread rebuilds the list: the ScriptManager refresh it set off calls back here
				if (activeScripts == null)
					return;
				if (forceUpdate || this.currentUser != lastActiveUser || this.LastBarcode != lastActiveBarcode)
				{
					activeScripts.Clear();
					activeScripts = null;

					// The external path needs a thumb drive, its script folder and a barcode. A
					// null or empty external result falls back to the internal list and records
					// InternalWithInvalidExternal.
					if (FolderManager.SearchForThumbdrive() && Directory.Exists(FolderManager.ExternalScript) && this.LastBarcode != null)
					{
            activeScripts = scriptManager.GetExternalAllScripts(currentUser, instrumentMac, LastBarcode, true);
            if (activeScripts != null && activeScripts.Count > 0)
            {
              activeScriptsMode = ActiveScriptsSource.External;
            }
            else
            {
              activeScripts = scriptManager.GetActiveScripts(currentUser, LastBarcode, instrumentMac);
              activeScriptsMode = ActiveScriptsSource.InternalWithInvalidExternal;
            }
					}
          else
          {
            activeScripts = scriptManager.GetActiveScripts(currentUser, LastBarcode, instrumentMac);
            activeScriptsMode = ActiveScriptsSource.Internal;
          } 	

          // Stored only after a fetch, so the next non-forced call compares against this pair.
          lastActiveBarcode = this.LastBarcode;
					lastActiveUser = currentUser;

					RaisePropertyChanged("ActiveScripts");
				}
			}
		}

		/// <summary>
		/// Replaces the full script list. It reads the external folder in External mode and
		/// internal storage in any other mode. activeScriptsMode is left unchanged. Every caller in
		/// this class passes forceUpdate true.
		/// </summary>
		private void UpdateAllScripts(bool forceUpdate = true)
		{
			lock (accessAllScriptsLock)
			{
				if (allScripts == null)
					return;
				if (forceUpdate || this.currentUser != lastActiveUser)
				{
					allScripts.Clear();
					allScripts = null;
          switch (displayScriptMode)
          {
            case ListItemMode.External:
              allScripts = scriptManager.GetExternalAllScripts(currentUser, instrumentMac, null, true);
              break;
            case ListItemMode.Normal:
            default:
              allScripts = scriptManager.GetAllScripts(currentUser, instrumentMac);
              break;
          }			

					lastActiveUser = currentUser;

					RaisePropertyChanged("AllScripts");
				}
			}
		}

    /// <summary>
    /// Acts only in External mode. It fetches scripts and projects together and replaces
    /// allScripts, allScriptProjects and HasOrphanScript through out arguments; in Normal mode it
    /// does nothing. Only the static projects lock is held while allScripts is replaced.
    /// </summary>
    private void UpdateAllScriptsNProjects(bool forceUpdate = true)
    {
      lock (accessAllProjectsLock)
      {
        if (forceUpdate || this.currentUser != lastActiveUser)
        {
          if (displayScriptMode == ListItemMode.External)
          {
            allScripts.Clear();
            allScripts = null;

            allScriptProjects.Clear();
            allScriptProjects = null;

            scriptManager.GetExternalAllScriptsNProjects(currentUser, instrumentMac, out allScripts, out allScriptProjects, out HasOrphanScript);

            lastActiveUser = currentUser;

            RaisePropertyChanged("AllScripts");
            RaisePropertyChanged("AllScriptProjects");
          }
        }
      }
    }

    /// <summary>
    /// With forceUpdate false, nothing happens. Otherwise the protocol list is cleared, set to null
    /// and refetched from the external or internal store according to displayProtocolMode. Readers
    /// of AllProtocols on other threads wait on the lock meanwhile.
    /// </summary>
    public void UpdateAllProtocols(bool forceUpdate = true)
    {
      lock (accessAllProtocolsLock)
      {
        if (forceUpdate)
        {
          allProtocols.Clear();
          allProtocols = null;

          switch (displayProtocolMode)
          {
            case ListItemMode.External:
              allProtocols = pclManager.GetExternalAllProtocols();
              break;
            case ListItemMode.Normal:
            default:
              allProtocols = pclManager.GetAllProtocols();
              break;
          }

          RaisePropertyChanged("AllProtocols");
        }
      }
    }

		public string InsideInterfacePlateStatus
		{
			get
			{
				// Empty when no plate is inside, or when its stored type is None or Unrecognized.
				// Otherwise it is the type name followed by " Interface Plate": a type printing as
				// X gives "X Interface Plate".
				if (instrument.LoaderModule.HasInterfacePlateInside)
				{
					string s = " Interface Plate";
					if (instrument.LoaderModule.StoredInterfacePlateType == InterfacePlateFlags.None ||
					instrument.LoaderModule.StoredInterfacePlateType == InterfacePlateFlags.Unrecognized)
					{
						s = "";
					}
					else
					{
						s = instrument.LoaderModule.StoredInterfacePlateType.ToString() +  s;
					}
					return s;
				}
				else
				{
					return "";
				}
			}
		}

		// A boxed Visibility: a WPF type in a member signature stops Unity from building this class
		// where WPF is absent (Mono runs the runtime).
		public object ChipPresenceSymbolVisibility
		{
			get
			{
				// Any carrier state other than NoCarrier shows the symbol. Hidden, unlike
				// Collapsed, keeps the symbol's layout space.
				if (instrument.LoaderModule.CarrierLoadState != CarrierLoadStates.NoCarrier)
				{
					return Visibility.Visible;
				}
				else
				{
					return Visibility.Hidden;
				}
			}
		}

		public string LastBarcode
		{
			get
			{
				// Read live from the loader each time, so it follows whatever Load and the vacuum
				// methods last wrote there.
				return instrument.LoaderModule.LastBarcode;
			}
		}

		/// <summary>
		/// Returns null when the barcode is usable, or else the message to show. The trimmed text
		/// must parse as an unsigned 64-bit number and be exactly 10 characters long. Its start
		/// must match some chip carrier's BarcodePrefix. With an interface plate installed, that
		/// plate must also support the prefix. " 123 " is trimmed to "123" and fails the length
		/// check with the invalid-barcode message.
		/// </summary>
		public string ValidateBarcode(string barcode)
		{
			UInt64 value;
			if (string.IsNullOrWhiteSpace(barcode))
			{
				return "The barcode cannot be empty";
			}
			barcode = barcode.Trim();
			if (!UInt64.TryParse(barcode, out value) || barcode.Trim().Length != 10)
			{
				return "This is not a valid barcode";
			}
			if (this.ChipCarrierManager.ChipCarriers.FirstOrDefault(item => barcode.StartsWith(item.BarcodePrefix)) == null)
			{
				return "This barcode does not match any known chip types";
			}

			if (instrument.PneumaticModule.InterfacePlate != null)
			{
				// Refreshed just before the check so the supported list matches the installed
				// plate. Load then picks its carrier from this same list.
				this.ChipCarrierManager.RefreshIpSupportedChipCarriers();
				if (this.ChipCarrierManager.IpSupportedChipCarriers.FirstOrDefault(item => barcode.StartsWith(item.BarcodePrefix)) == null)
				{
					return string.Format("The installed {0} interface plate does not support the chip type {1} ", instrument.LoaderModule.StoredInterfacePlateType.ToString(), barcode);
				}
			}
			return null;
		}

		/// <summary>
		/// Passed to instrument.Load in the skipDoor branch and in the normal branch.
		/// </summary>
		public bool SkipInterfacePlate = false;

		/// <summary>
		/// Passed to instrument.Load in the normal branch. Load() also reads it to stop early when
		/// no barcode can be read.
		/// </summary>
		private bool skipBarcodeAndOrientation = false;
		public bool SkipBarcodeAndOrientation
		{
			get
			{
				return skipBarcodeAndOrientation;
			}
			set
			{
				skipBarcodeAndOrientation = value;
			}
		}

		private bool uiAlwaysKeepDoorOpen = false;
		public bool UiAlwaysKeepDoorOpen
		{
			get
			{
				return uiAlwaysKeepDoorOpen;
			}
			set
			{
				// Blocks the caller: SetUIKeepDoorOpen waits for the previous task and then for
				// its own. The backing field is written only inside that task.
				SetUIKeepDoorOpen(value);
				RaisePropertyChanged("UiAlwaysKeepDoorOpen");
			}
		}

		public bool SkipThermalVacuum
		{
			get
			{
				return skipThermalVacuum;
			}
			set
			{
				skipThermalVacuum = value;
			}
		}
		private bool skipThermalVacuum = false;
		/// <summary>
		/// Load declares a local skipDoor that hides this field, so Load does not read this value.
		/// </summary>
		public bool SkipDoor
		{
			get
			{
				return skipDoor;
			}
			set
			{
				skipDoor = value;
			}
		}
		private bool skipDoor = false;

    /// <summary>
    /// Reads the XML file when it exists. Otherwise it builds the default configuration and writes
    /// it out, so the file exists on the next start. Deserialization errors reach the caller.
    /// </summary>
    public void LoadRampRatesConfiguration()
    {
      if (File.Exists(FolderManager.RampRatesConfigurationFile))
      {
        System.Xml.Serialization.XmlSerializer F = new System.Xml.Serialization.XmlSerializer(typeof(RampRatesConfiguration));
        using (FileStream stream = File.Open(FolderManager.RampRatesConfigurationFile, FileMode.Open, FileAccess.Read))
        {
          rampRatesConfiguration = (RampRatesConfiguration)F.Deserialize(stream);
        }
        return;
      }

      rampRatesConfiguration = RampRatesConfiguration.CreateDefaultConfiguration();
      SaveRampRatesConfiguration();
    }

    public void SaveRampRatesConfiguration()
    {
      System.Xml.Serialization.XmlSerializer F = new System.Xml.Serialization.XmlSerializer(typeof(RampRatesConfiguration));

      // FileMode.Create truncates an existing file before the new content is written.
      using (FileStream stream = File.Open(FolderManager.RampRatesConfigurationFile, FileMode.Create))
      {
        F.Serialize(stream, rampRatesConfiguration);
      }
    }

    /// <summary>
    /// Order matters. Settings load first because swSettings feeds the loader defaults further
    /// down. The script modules need scriptEngine, the managers are refreshed before their events
    /// are hooked, and the monitor timer is created last, in a stopped state.
    /// </summary>
    public RuntimeContext(IGen2Instrument instrument) : base()
    {
      this.LoadHardwareSettings();
      this.LoadSoftwareSettings();

      this.isAllowedDomain = AccessControl.IsWithinAllowedDomain();
      this.instrument = instrument;
      // The MAC of the first adapter that is up, as the licence writes it (01-58-FD-3E-1D-0A).
      // The loopback adapter has no hardware address.
      var nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
      // The address bytes become two-digit hex pairs joined by dashes, the form
      // BitConverter.ToString produces.
      this.instrumentMac = nic == null ? null : BitConverter.ToString(nic.GetPhysicalAddress().GetAddressBytes());

      this.lastTask = null;
      this.LastSelfTestDateTime = DateTime.MinValue;
      // The state field is set directly, so no StateChanged event is raised during construction.
      this.state = RuntimeContextStates.Booting;

      // When TurnOffLCDBackLightWhenIdle is set, monitor power changes switch the LED between its
      // sleep colour and the last recorded colour.
      PowerManager.IsMonitorOnChanged += new EventHandler(PowerManager_IsMonitorOnChanged);

      var dictionary = new Dictionary<string, object>();
      dictionary.Add("LightweightScopes", true);
      // LightweightScopes is passed to IronPython as an engine option in this dictionary.
      scriptEngine = Python.CreateEngine(dictionary);

      // The real script module targets the real instrument. The simulated module's instrument and
      // both modules' boards are assigned further down.
      scriptModule = new ScriptModule(this, scriptEngine);
      scriptModule.TargetInstrument = this.Instrument;

      simulatedScriptModule = new TimelessScriptModule(this, scriptEngine);

      // Loading these assemblies into the script runtime lets Python scripts import .NET types
      // from the assemblies that hold string, GranicusDevice, Gen2InstrumentBase and
      // ObservableObject.
      scriptEngine.Runtime.LoadAssembly(typeof(string).Assembly);
      scriptEngine.Runtime.LoadAssembly(typeof(FirmwareInterface.GranicusDevice).Assembly);
      scriptEngine.Runtime.LoadAssembly(typeof(Gen2Instrument.Gen2InstrumentBase).Assembly);
      scriptEngine.Runtime.LoadAssembly(typeof(ObservableObject).Assembly);
      scriptScope = scriptEngine.CreateScope();

      scriptManager = new ScriptManager(scriptEngine, scriptScope);
      scriptManager.Storage = new FileScriptStorage(FolderManager.InternalScript);
      // The first Refresh call is made before Refreshed is hooked. The active and full lists are
      // otherwise rebuilt by a user change, a state handler, a read command or a later refresh.
      scriptManager.Refresh();
      scriptManager.Refreshed += scriptManager_Refreshed;

      this.interfacePlateManager = new InterfacePlateManager(this);
      this.interfacePlateManager.Refresh();

      this.chipCarrierManager = new ChipCarrierManager(this);
      this.chipCarrierManager.Refresh();

      this.pclManager = new ProtocolManager(this);
      this.pclManager.Refresh();

      this.pclModule = new ProtocolModule(this);
      this.pclModule.TargetInstrument = this.Instrument;

      this.logExportManager = new ExportManager(this);

      // Registered in the shared Unity container so other code resolving these types gets these
      // same instances.
      Gen2Container.Current.RegisterInstance<ScriptModule>(this.scriptModule);
      Gen2Container.Current.RegisterInstance<ScriptManager>(this.scriptManager);
      Gen2Container.Current.RegisterInstance<ScriptEngine>(this.scriptEngine);
      Gen2Container.Current.RegisterInstance<InterfacePlateManager>(this.interfacePlateManager);
      Gen2Container.Current.RegisterInstance<ProtocolManager>(this.pclManager);

      instrument.EventTriggered += new EventHandler<ModuleEventArgs>(instrument_EventTriggered);
      instrument.StateChanged += new EventHandler(instrument_StateChanged);
      scriptModule.StateChanged += new EventHandler(scriptModule_StateChanged);
      scriptModule.EventTriggered += new EventHandler<ScriptModuleEventArgs>(scriptModule_EventTriggered);

      instrument.LoaderModule.VacuumError += new EventHandler<LoaderModuleEventArgs>(LoaderModule_VacuumError);


      // The loader's defaults come from the software settings. GetIPFlag falls back to the value
      // cast from 7 when the setting's text matches no member name.
      instrument.LoaderModule.DefaultBarcode = swSettings.DefaultBarcode;
      instrument.LoaderModule.DefaultInterfacePlate = GetIPFlag(swSettings.DefaultInterfacePlate);

      instrument.Device.MessageReceived += new MessageReceivedEventHandler(Device_MessageReceived);

      scriptManager.EventTriggered += new EventHandler<ScriptManagerEventArgs>(scriptManager_EventTriggered);

      pclModule.EventTriggered += new EventHandler<ProtocolModuleEventArgs>(pclModule_EventTriggered);
      pclManager.EventTriggered += new EventHandler<ProtocolManagerEventArgs>(protocolManager_EventTriggered);

      this.userManager = new UserManager(this);
      this.userManager.Refresh();

      // Set through the field, so the setter's refresh does not run during construction. The Can*
      // properties that read CurrentUser still see a non-null user.
      this.currentUser = User.NullUser;

      // The timeless thermocycler takes the timeless instrument itself as its TimeTracker.
      this.simulatedInstrument = new Gen2TimelessInstrument(new SimulatedGen2Device(), new Gen2TimelessPneumaticModule(), new Gen2TimelessThermocyclerModule(), new Gen2TimelessLoaderModule());
      (this.simulatedInstrument.ThermalModule as Gen2TimelessThermocyclerModule).TimeTracker = this.simulatedInstrument;
      this.simulatedScriptModule.TargetInstrument = this.simulatedInstrument;

      this.pressureBoard = new PressureSensorBoardV25();
      this.temperatureBoard = new TemperatureBoard();
      this.simulatedPressureBoard = new SimulatedPressureBoard();
      this.simulatedTemperatureBoard = new SimulatedTemperatureBoard();

      this.scriptModule.TargetPressureBoard = this.pressureBoard;
      this.scriptModule.TargetTemperatureBoard = this.temperatureBoard;
      this.scriptModule.ProtocolManager = this.pclManager;
      this.simulatedScriptModule.TargetPressureBoard = this.simulatedPressureBoard;
      this.simulatedScriptModule.TargetTemperatureBoard = this.simulatedTemperatureBoard;
      this.simulatedScriptModule.ProtocolManager = this.pclManager;

      // A due time of Infinite keeps the timer stopped. The 1000 ms period is replaced when
      // scriptModule_EventTriggered calls Change after the boot self-test.
      monitorTimer = new Timer(OnMonitorTimer, this, Timeout.Infinite, 1000);
    }

    void PowerManager_IsMonitorOnChanged(object sender, EventArgs e)
    {
      // Each colour change is queued after lastTask, so it runs only once the work in progress
      // ends.
      if (swSettings.TurnOffLCDBackLightWhenIdle)
      {
        if (PowerManager.IsMonitorOn)
        {
          this.QueueTask(ResumeLEDStatusFromSleep);
        }
        else
        {
          this.QueueTask(SetSleepColor);
        }
      }
    }

    /// <summary>
    /// Steps a thermal protocol one instruction at a time. Parsing puts the thermocycler in Running
    /// mode and executes the first instruction, each RunNextInstruction executes the next one, and
    /// any end event idles the thermal module. Each step is queued after lastTask.
    /// UpdateActiveSlice needs no action here.
    /// </summary>
    void pclModule_EventTriggered(object sender, ProtocolModuleEventArgs e)
    {
      switch (e.Type)
      {
        case ProtocolModuleEvents.Parsed:
          //run the first instruction
          this.QueueTask(() =>
          {
            instrument.ThermalModule.SetMode(ThermocyclerModes.Running);
            pclModule.ExecuteThermalInstruction();
          });
          break;
        case ProtocolModuleEvents.RunNextInstruction:
          this.QueueTask(() =>
          {
            pclModule.ExecuteThermalInstruction();
          });
          break;
        case ProtocolModuleEvents.Aborted:
        case ProtocolModuleEvents.Finished:
        case ProtocolModuleEvents.Error:
          this.QueueTask(() =>
          {
            instrument.ThermalModule.Idle();
          });
          break;
        case ProtocolModuleEvents.UpdateActiveSlice:
        default:
          break;
      }
    }

		/// <summary>
		/// A null name uses the fixed configuration path. A missing file applies defaults to the
		/// current object; otherwise a newly deserialized object replaces it. The method returns
		/// true whenever it does not throw.
		/// </summary>
		public bool LoadHardwareSettings(string fileName = null)
		{
			if (fileName == null)
			{
				fileName = @"C:\Data\Configuration\HardwareSettings.xml";
			}

			if (!File.Exists(fileName))
				UseDefaultHardwareSettings();
			else
			{
				System.Xml.Serialization.XmlSerializer F = new System.Xml.Serialization.XmlSerializer(typeof(HardwareSettings));
				using (FileStream stream = File.Open(fileName, FileMode.Open, FileAccess.Read))
				{
					hwSettings = (HardwareSettings)F.Deserialize(stream);
				}
			}
			return true;
		}

		public void UseDefaultHardwareSettings()
		{
			// Only these two fields are set; every other field keeps its current value.
			hwSettings.ScreenRatioMode = 0;
			hwSettings.SupportIPTypeDetection = false;
		}

		public void SaveHardwareSettings(string fileName = null)
		{
			if (fileName == null)
			{
				fileName = @"C:\Data\Configuration\HardwareSettings.xml";
			}

			System.Xml.Serialization.XmlSerializer F = new System.Xml.Serialization.XmlSerializer(typeof(HardwareSettings));
			using (FileStream stream = File.Open(fileName, FileMode.Create))
			{
				F.Serialize(stream, hwSettings);
			}
		}

		public bool LoadSoftwareSettings(string fileName = null)
		{
			if (fileName == null)
			{
				fileName = @"C:\Data\Configuration\SoftwareSettings.xml";
			}

			if (!File.Exists(fileName))
				UseDefaultSoftwareSettings();
			else
			{
				System.Xml.Serialization.XmlSerializer F = new System.Xml.Serialization.XmlSerializer(typeof(SoftwareSettings));
				using (FileStream stream = File.Open(fileName, FileMode.Open, FileAccess.Read))
				{
					swSettings = (SoftwareSettings)F.Deserialize(stream);
				}
			}
			return true;
		}

		public void UseDefaultSoftwareSettings()
		{
      // Only these fields are set; every other field keeps its current value.
      swSettings.SupportMultipleIPs = false;
      swSettings.WithPreInstalledThermalProtocols = false;
      swSettings.DefaultBarcode = "1780123456";
			swSettings.DefaultInterfacePlate = "C1";
      swSettings.TurnOffLCDBackLightWhenIdle = false;
      swSettings.NormalLedLightRed = 0;
      swSettings.NormalLedLightGreen = 0;
			swSettings.NormalLedLightBlue = 250;
		}

		/// <summary>
		/// Maps a setting's text to an InterfacePlateFlags member by case-insensitive name, so "c1"
		/// and "C1" pick the same member when one has that name. Null or unmatched text returns the
		/// value cast from 7.
		/// </summary>
		public InterfacePlateFlags GetIPFlag(string str)
		{
      InterfacePlateFlags returnFlag = (InterfacePlateFlags)7;

			if (str == null)
			{
				return returnFlag;
			}

			// Compared by name: a value with alias names (HX is also AddingSeriesIDs) may print as
			// its alias, which would never match the setting's text.
			foreach (string name in Enum.GetNames(typeof(InterfacePlateFlags)))
			{
				if (string.Compare(name, str, true) == 0)
				{
					returnFlag = (InterfacePlateFlags)Enum.Parse(typeof(InterfacePlateFlags), name);
					return returnFlag;
				}
			}

			return returnFlag;
		}

		public void SaveSoftwareSettings(string fileName = null)
		{
			if (fileName == null)
			{
				fileName = @"C:\Data\Configuration\SoftwareSettings.xml";
			}

			System.Xml.Serialization.XmlSerializer F = new System.Xml.Serialization.XmlSerializer(typeof(SoftwareSettings));
			using (FileStream stream = File.Open(fileName, FileMode.Create))
			{
				F.Serialize(stream, swSettings);
			}
		}

		/// <summary>
		/// Drives the ScriptManager copy loop through events. Each CopyAllScriptsNext queues one
		/// sync step and each CopyAllScriptsNextDone queues a new StartSynchronize, so the copy
		/// advances one queued step at a time. UpdateAllScripts queues a rebuild that uses the chip
		/// and plate managers. displayScriptMode is read when the queued work runs, not when the
		/// event arrives.
		/// </summary>
		void scriptManager_EventTriggered(object sender, ScriptManagerEventArgs e)
		{
			switch (e.Type)
			{
				case ScriptManagerEvents.CopyAllScriptsNext:
					this.QueueTask(() =>
					{
            this.ScriptManager.ExecuteScriptSynStep(displayScriptMode);
					});
					break;
				case ScriptManagerEvents.CopyAllScriptsNextDone:
					this.QueueTask(() =>
					{
						this.ScriptManager.StartSynchronize(displayScriptMode);
					});
					break;

				case ScriptManagerEvents.UpdateAllScripts:
					this.QueueTask(() =>
					{
            this.ScriptManager.RefreshAllScripts(displayScriptMode, this.ChipCarrierManager, this.InterfacePlateManager);
					});
					break;
				case ScriptManagerEvents.CopyAllScriptsDone:
				case ScriptManagerEvents.RequireConfirmation:
				default:
					break;
			}
		}

    /// <summary>
    /// The protocol counterpart of the script copy loop: next-step events queue one sync step and
    /// next-done events restart synchronisation, each using displayProtocolMode as read when the
    /// queued work runs.
    /// </summary>
    void protocolManager_EventTriggered(object sender, ProtocolManagerEventArgs e)
    {
      switch (e.Type)
      {
        case ProtocolManagerEvents.CopyAllProtocolsNext:
          this.QueueTask(() =>
          {
            this.PclManager.ExecuteScriptSynStep(displayProtocolMode);
          });
          break;
        case ProtocolManagerEvents.CopyAllProtocolsNextDone:
          this.QueueTask(() =>
          {
            this.PclManager.StartSynchronize(displayProtocolMode);
          });
          break;

        case ProtocolManagerEvents.UpdateAllProtocols:
          this.QueueTask(() =>
          {
            this.PclManager.RefreshAllProtocols(displayProtocolMode);
          });
          break;
        case ProtocolManagerEvents.CopyAllProtocolsDone:
        case ProtocolManagerEvents.RequireConfirmation:
        default:
          break;
      }
    }

		void Device_MessageReceived(object sender, EventArgs e)
		{
			// Each device message notifies both vacuum properties, so vacuum readouts refresh at
			// the message rate.
			RaisePropertyChanged("VacuumPressure");
			RaisePropertyChanged("TTFVacuumThreshold");
		}

    /// <summary>
    /// Builds a warning from the event's description, the loader threshold to two decimals and the
    /// centre chuck temperature to one. With description "7.2", threshold 6 and temperature 95.04,
    /// the text is "Vacuum level 7.2psi is above 6.00psi at 95.0°C". The warning is always logged.
    /// </summary>
    void LoaderModule_VacuumError(object sender, LoaderModuleEventArgs e)
		{
      string vacuumErrorFormat = "Vacuum level {0}psi is above {1}psi at {2}°C";
      string description = e.Description;
			string threShold = instrument.LoaderModule.VacuumThreshold.ToString("F2");
      string temperature = instrument.ThermalModule.Status.CenterChuckTemperature.ToString("F1");
			string msg = string.Format(vacuumErrorFormat, description, threShold, temperature);
      Gen2Container.CurrentLog.Write(msg, "Warnning");

			// Only above 50 on the centre chuck is the message also added to the running script's
			// vacuum errors.
			if (instrument.ThermalModule.Status.CenterChuckTemperature > 50)
			{
				scriptModule.append_vacuum_error(msg);
			}
		}

		void scriptManager_Refreshed(object sender, EventArgs e)
		{
			// forceUpdate true bypasses the user and barcode checks, so both lists are rebuilt
			// after every manager refresh.
			UpdateActiveScripts(true);
			UpdateAllScripts(true);
		}

		void OnMonitorTimer(object state)
		{
			// Runs on a timer thread. SelfTest checks the instrument state itself before queuing
			// any work.
			SelfTest();
		}

		/// <summary>
		/// Blocks the caller until lastTask ends. The test is true for every task that was not
		/// cancelled, so finished tasks are waited on too. Wait then returns at once for a
		/// completed task, but throws the task's AggregateException for a faulted one.
		/// </summary>
		private void WaitLastTask()
		{
			if (lastTask != null)
			{
				if (!lastTask.IsCompleted || !lastTask.IsCanceled || lastTask.IsFaulted)
				{
					lastTask.Wait();
				}
			}
		}

		/// <summary>
		/// Runs func after the current lastTask ends, whether it completed, faulted or was
		/// cancelled, because ContinueWith is given no condition here. The continuation is not
		/// stored, so lastTask stays the same and WaitLastTask does not wait for queued work. Only
		/// when no task exists yet is func started directly and made lastTask.
		/// </summary>
		private void QueueTask(Action func)
		{
			if (lastTask != null)
			{
				lastTask.ContinueWith(ant => func());
			}
			else
			{
				lastTask = Task.Factory.StartNew(() => func());
			}
		}

		public void Startup()
		{
			WaitLastTask();
			// Boot runs as the new lastTask, so the next action method waits for booting to
			// finish.
			lastTask = Task.Factory.StartNew(() => instrument.Boot());
		}

		public void Shutdown()
		{
      // Requests an abort and sleeps four seconds on the calling thread before anything else is
      // stopped.
      this.ForceAbortScript();
      System.Threading.Thread.Sleep(4000);
      // The timer is stopped, the instrument shut down, any open board closed and the
      // constructor's handlers removed. Removal with new delegate objects works because delegates
      // compare equal by target and method. An exception in any of these steps is swallowed and
      // the steps after it are skipped.
      try
      {
        monitorTimer.Change(Timeout.Infinite, Timeout.Infinite);
        instrument.Shutdown();

        if (PressureBoard != null && PressureBoard.IsOpen)
        {
          PressureBoard.Close();
        }

        if (TemperatureBoard != null && TemperatureBoard.IsOpen)
        {
          TemperatureBoard.Close();
        }

        instrument.EventTriggered -= new EventHandler<ModuleEventArgs>(instrument_EventTriggered);
        instrument.StateChanged -= new EventHandler(instrument_StateChanged);
        scriptModule.StateChanged -= new EventHandler(scriptModule_StateChanged);
        scriptModule.EventTriggered -= new EventHandler<ScriptModuleEventArgs>(scriptModule_EventTriggered);

        instrument.LoaderModule.VacuumError -= new EventHandler<LoaderModuleEventArgs>(LoaderModule_VacuumError);

        instrument.Device.MessageReceived -= new MessageReceivedEventHandler(Device_MessageReceived);

        scriptManager.EventTriggered -= new EventHandler<ScriptManagerEventArgs>(scriptManager_EventTriggered);

        pclModule.EventTriggered -= new EventHandler<ProtocolModuleEventArgs>(pclModule_EventTriggered);
        pclManager.EventTriggered -= new EventHandler<ProtocolManagerEventArgs>(protocolManager_EventTriggered);

        scriptManager.Refreshed -= new EventHandler(scriptManager_Refreshed);
      }
      catch
      {
      }
		}

		/// <summary>
		/// Returns whole seconds since the last user input, or 0 if the call fails or the
		/// difference is not positive. Tick counts are compared as 32-bit ints. With TickCount
		/// 125000 and the last input at 5000, the difference is 120000 ms, so 120 s is returned.
		/// </summary>
		public static int GetLastInputTime()
		{
			int idleTime = 0;
			LASTINPUTINFO lastInputInfo = new LASTINPUTINFO();
			lastInputInfo.cbSize = Marshal.SizeOf(lastInputInfo);
			lastInputInfo.dwTime = 0;

			int envTicks = Environment.TickCount;

			if (GetLastInputInfo(ref lastInputInfo))
			{
				int lastInputTick = (int)lastInputInfo.dwTime;

				idleTime = envTicks - lastInputTick;
			}

			if (idleTime > 0)
			{
				return idleTime / 1000;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// All of the following must hold: the instrument is Normal, the loader is in a resting
		/// state, the pneumatics and script module are Idle, and the context is Idle or Booting.
		/// The dialog check comes last, so UIContext is asked only when everything else allows a
		/// test.
		/// </summary>
		private bool IsValidStateForSelfTest()
		{
			if (instrument.State == Gen2InstrumentStates.Normal)
			{
				// LoadedDown is where the instrument library leaves the loader after its boot.
				if (instrument.LoaderModule.State == LoaderModuleStates.Loaded || instrument.LoaderModule.State == LoaderModuleStates.Ejected || instrument.LoaderModule.State == LoaderModuleStates.ErrorOnLoading || instrument.LoaderModule.State == LoaderModuleStates.LoadedDown)
				{
					if (instrument.PneumaticModule.State == PneumaticModuleStates.Idle)
					{
            if (ScriptModule.State == ScriptModuleStates.Idle) //The system should be idle before start SelfTest
            {
              if (State == RuntimeContextStates.Idle || State == RuntimeContextStates.Booting)
              {
                if (IsTouchUIShowingDialog())
                  return false;

                return true;
              }
            }
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Asks the touch UI whether a dialog is on screen. A program without the touch UI (the
		/// estimator, the tests) has none; there UIContext is not registered, and is not loaded,
		/// since it needs WPF.
		/// </summary>
		private bool IsTouchUIShowingDialog()
		{
			if (!Gen2Container.Current.IsRegistered<UIContext>())
				return false;
			return AskTouchUIForDialog();
		}

		/// <summary>
		/// Because the JIT resolves the types a method uses when it compiles that method, keeping
		/// UIContext in a separate method lets IsTouchUIShowingDialog run where UIContext cannot be
		/// loaded.
		/// </summary>
		private bool AskTouchUIForDialog()
		{
			UIContext uiContext = Gen2Container.Current.Resolve<UIContext>();
			uiContext.StillShowingDialog();
			return this.HasDialog;
		}

		/// <summary>
		/// Starts a self-test when the state allows it. The first run, with no finished test yet,
		/// skips the period, idle and hour checks, which makes it the boot-time test.
		/// </summary>
		public void SelfTest()
		{
			if (this.IsValidStateForSelfTest())
			{
				double hours = (DateTime.Now - this.LastSelfTestDateTime).TotalHours;
				if (this.LastSelfTestDateTime != DateTime.MinValue)
				{
					// Both conditions must pass. At least SelfTestPeriodInHours must have passed
					// since the last test, and input must have been idle longer than
					// IdlePeriodInHours. With IdlePeriodInHours 2, idle time must exceed 7200 s.
					if (hours < this.instrument.SelfTestConfig.SelfTestPeriodInHours
					|| RuntimeContext.GetLastInputTime() <= (3600 * this.Instrument.SelfTestConfig.IdlePeriodInHours))
					{
						return;
					}

					DateTime now = DateTime.Now;
					// Only the hour is compared, inclusively. Earliest 1 and latest 5 allow starts
					// from 01:00 through 05:59.
					if (now.Hour < this.instrument.SelfTestConfig.AllowedEarliestTimeInHour
					|| DateTime.Now.Hour > this.instrument.SelfTestConfig.AllowedLatestTimeInHour)
					{
						return;
					}
				}

				Action startSelfTestScript = null;
				// Uses the first script of type SelfTest in the manager's list.
				ScriptInformation selfTestScript = this.scriptManager.Scripts.FirstOrDefault(info => info.Script.Type == ScriptType.SelfTest);
				if (selfTestScript != null && !this.Instrument.IsRevABoard())
				{
					startSelfTestScript = () =>
					{
						this.AskAbortScriptConfirmation = false;
            scriptModule.Script = selfTestScript.Script;
            // The boot case is reported as BootingRunningSelfTest and added to the instrument's
            // boot activities. A periodic run is reported as RunningSelfTest instead.
            if (this.LastSelfTestDateTime == DateTime.MinValue)
            {
              this.State = RuntimeContextStates.BootingRunningSelfTest;
              instrument.BootActivities.Add(new BootScriptModuleActivity() { Title = "System Checking", ScriptM = scriptModule });
            }
            else
            {
              this.State = RuntimeContextStates.RunningSelfTest;
              this.ShowSelfTestingRunning = true;
            }
            this.InternalStartSelfTest = true;
            // Run(true) is used for self-tests, while InternalRunScript uses Run(false).
            scriptModule.Run(true);
					};
					this.QueueTask(startSelfTestScript);
				}
				else
				{
					// With no self-test script or on a rev A board, the test is skipped and the
					// context returns to Idle, which also ends the Booting state.
					this.SkipSelfTestError();
				}
			}
		}

		public void SkipSelfTestError()
		{
			// Queued after lastTask. It resets the script module and sets the context to Idle,
			// whatever self-test outcome preceded it.
			this.QueueTask(() =>
			{
				this.AskAbortScriptConfirmation = false;
				this.ScriptModule.Reset();

				this.State = RuntimeContextStates.Idle;
			});
		}

		public void SetAlternateAir(bool state)
		{
			// Synchronous: waits for the previous task, starts the air change and waits for it to
			// finish before returning.
			WaitLastTask();

			lastTask = Task.Factory.StartNew(() => instrument.SetAlternateAir(state));

			WaitLastTask();
		}

		public void SetUIKeepDoorOpen(bool state)
		{
			WaitLastTask();

			// The field and the loader flag are written together inside the task, so the getter
			// reports the new value only after the task has run.
			lastTask = Task.Factory.StartNew(() =>
			{
				this.uiAlwaysKeepDoorOpen = state;
				instrument.LoaderModule.UiAlwaysKeepDoorOpen = state;
			});

			WaitLastTask();
		}

    /// <summary>
    /// Waits for the previous task, then ejects with a false flag and removes both the carrier and
    /// the plate from the pneumatic module. If the script module has reached a terminal state, the
    /// selection is also cleared and the module reset.
    /// </summary>
    public void Eject()
    { 
      WaitLastTask();

      lastTask = Task.Factory.StartNew(() =>
      {
        instrument.Eject(false);
        instrument.PneumaticModule.InstallChipCarrier(null);
		instrument.PneumaticModule.InstallInterfacePlate(null);

        if (this.CanResetTerminatedScript)
        {
          this.SelectedScript = null;
          this.ScriptModule.Reset();
        }
      });
    }

		public void EjectWithInterfacePlate()
		{
			WaitLastTask();

			lastTask = Task.Factory.StartNew(() =>
			{
				// The only eject variant that passes true to instrument.Eject.
				instrument.Eject(true);
				instrument.PneumaticModule.InstallChipCarrier(null);
				instrument.PneumaticModule.InstallInterfacePlate(null);

        if (this.CanResetTerminatedScript)
        {
          this.SelectedScript = null;
          this.ScriptModule.Reset();
        }
			});
		}

		public void EjectWithoutInterfacePlate()
		{
			WaitLastTask();

			lastTask = Task.Factory.StartNew(() =>
			{
				// Performs the same steps as Eject.
				instrument.Eject(false);
				instrument.PneumaticModule.InstallChipCarrier(null);
				instrument.PneumaticModule.InstallInterfacePlate(null);

        if (this.CanResetTerminatedScript)
        {
          this.SelectedScript = null;
          this.ScriptModule.Reset();
        }
			});
		}

		/// <summary>
		/// Serialises Load() callers up to the point where the load task starts. The task itself
		/// runs after the lock is released.
		/// </summary>
		private Object lockLoad = new System.Object();

		public void Load()
		{
			lock (lockLoad)
			{
				// With barcode reading skipped and the door not held open, a loader that cannot
				// read a barcode ends the call before any task is started.
				if (this.skipBarcodeAndOrientation && !this.UiAlwaysKeepDoorOpen && this.Instrument.LoaderModule.NotAbleToReadBarcode())
				{
					return;
				}

				Load(null);
			}
		}

		public void Load(string carrierBarcode)
		{
			WaitLastTask();

			lastTask = Task.Factory.StartNew(() =>
			{
				// These locals hide the SkipDoor field. They become true only when the door is
				// kept open and the matching external board answers.
				bool skipDoor = false;
				bool skipTemp = false;
				if (this.uiAlwaysKeepDoorOpen)
				{
					skipDoor = pressureBoard.IsBoardConnected();
					skipTemp = temperatureBoard.IsBoardConnected();
				}

				// An open pressure or temperature board takes precedence over everything else, and
				// the default barcode is used. The first and third Load arguments say which board
				// is open alone; with both boards open, both arguments are false.
				if (this.PressureBoard.IsOpen || TemperatureBoard.IsOpen)
				{
					this.Instrument.LoaderModule.LastBarcode = "1000000000";
				}
				else
				{
					this.Instrument.LoaderModule.LastBarcode = carrierBarcode;
				}

				if (this.PressureBoard.IsOpen || TemperatureBoard.IsOpen)
				{
					this.Instrument.LoaderModule.LastBarcode = this.swSettings.DefaultBarcode;
					this.instrument.Load(this.PressureBoard.IsOpen && !TemperatureBoard.IsOpen, true, !this.PressureBoard.IsOpen && TemperatureBoard.IsOpen, true);
				}
				else if (skipDoor)
				{
					// A connected pressure board, with the door held open, loads with the default
					// barcode and honours SkipInterfacePlate.
					this.Instrument.LoaderModule.LastBarcode = this.swSettings.DefaultBarcode;
					this.instrument.Load(true, true, this.SkipInterfacePlate, true);
				}
				else if (skipTemp)
				{
					// A connected temperature board runs only CheckVacuum instead of a load. If
					// the loader then reports CheckingVacuum, the method stops below and the
					// vacuum commands take over.
					this.Instrument.LoaderModule.LastBarcode = this.swSettings.DefaultBarcode;
					this.instrument.CheckVacuum();
				}
				else
				{
					// The normal load, driven by the skip settings; it is the only branch that
					// passes false as the fourth argument.
					this.instrument.Load(this.skipThermalVacuum, this.skipBarcodeAndOrientation, this.SkipInterfacePlate, false);
				}

				// The load waits for LoadAfterVacuumChecking or CancelVacuumChecking; no plate or
				// carrier is installed yet.
				if (instrument.LoaderModule.State == LoaderModuleStates.CheckingVacuum)
				{
					return;
				}

				// The plate is installed before validation so that ValidateBarcode checks the
				// barcode against the plate just loaded.
				if (instrument.LoaderModule.State == LoaderModuleStates.Loaded)
				{
					instrument.PneumaticModule.InstallInterfacePlate(this.instrument.LoaderModule.StoredInterfacePlateType, this.InterfacePlateManager.InterfacePlates);
				}

				if (instrument.LoaderModule.LastBarcode != null)
				{
					// An unusable barcode is reported to the loader and no carrier or clamp
					// pressure is set.
					if (this.ValidateBarcode(this.instrument.LoaderModule.LastBarcode) != null)
					{
						this.instrument.LoaderModule.NotSupportedBarcode();
						return;
					}
					else
					{
						// Installs the first carrier supported by the plate whose prefix starts
						// the barcode. ValidateBarcode refreshed that list when a plate was
						// present.
						foreach (ChipCarrier chipCarrier in this.ChipCarrierManager.IpSupportedChipCarriers)
						{
							if (this.LastBarcode.StartsWith(chipCarrier.BarcodePrefix))
							{
								instrument.PneumaticModule.InstallChipCarrier(chipCarrier);
								break;
							}
						}
					}
				}
				// Clamp pressure is set only when the load ended in Loaded and a carrier matched
				// the barcode.
				if (instrument.LoaderModule.State == LoaderModuleStates.Loaded)
				{
					if (instrument.PneumaticModule.ChipCarrier != null)
             instrument.LoaderModule.SetClampPressure(instrument.PneumaticModule.ChipCarrier.DefaultClampPressure);
				}
			});
		}

		/// <summary>
		/// Completes a load left in CheckingVacuum, using the default barcode and fixed flags. It
		/// then installs the first carrier from the full list, not the plate-supported list, whose
		/// prefix matches. No barcode validation or clamp-pressure step follows.
		/// </summary>
		public void LoadAfterVacuumChecking()
		{
			WaitLastTask();
			
			lastTask = Task.Factory.StartNew(() =>
			{
				this.Instrument.LoaderModule.LastBarcode = this.swSettings.DefaultBarcode;
				this.instrument.Load(false, true, true, true);
				foreach (ChipCarrier chipCarrier in this.ChipCarrierManager.ChipCarriers)
				{
					if (this.LastBarcode.StartsWith(chipCarrier.BarcodePrefix))
					{
						instrument.PneumaticModule.InstallChipCarrier(chipCarrier);
						break;
					}
				}
			});
		}

		public void CancelVacuumChecking()
		{
			WaitLastTask();

			lastTask = Task.Factory.StartNew(() =>
			{
				// The barcode is cleared before the loader is told the check was cancelled.
				this.instrument.LoaderModule.LastBarcode = null;
				instrument.CheckVacuumCanceled();
			});
		}

		public void OnVacuum()
		{
			WaitLastTask();

			// The vacuum switch runs as the new lastTask, so later actions wait for it.
			lastTask = Task.Factory.StartNew(() =>
			{
				instrument.SetVacuum(true);
			});
		}

		public void OffVacuum()
		{
			WaitLastTask();

			lastTask = Task.Factory.StartNew(() =>
			{
				instrument.SetVacuum(false);
			});
		}

		public void Retract()
		{
			WaitLastTask();

			// Retract runs as the new lastTask, so later actions wait for it.
			lastTask = Task.Factory.StartNew(() => instrument.Retract());
		}

		public void UnSelectScript()
		{
			// Each parameter's Reset runs before the selection is cleared.
			if (SelectedScript != null && SelectedScript.Script != null)
			{
				foreach (ScriptParameter param in this.SelectedScript.Script.Parameters)
				{
					param.Reset();
				}
			}
			SelectedScript = null;
		}

		public void RunScriptSimulation()
		{
			WaitLastTask();

			lastTask = Task.Factory.StartNew(() =>
				{
					// The selection and CanRunScript are checked again inside the task, after the
					// wait for the previous task.
					if (selectedScript != null && CanRunScript)
					{
						AskAbortScriptConfirmation = false;
						scriptModule.Script = selectedScript.Script;
						scriptModule.RunSimulationOnly();
					}
				});
		}

    public void RunScript()
    {
      // The flag is set here and again in InternalRunScript. A false value means the end-of-script
      // handler does not idle the modules.
      this.scriptStartedFromUI = false;
      this.InternalRunScript(false);
    }

		/// <summary>
		/// Waits for the previous task, then starts the selected script only if it is still
		/// selected and the carrier is still loaded at that point. Run(false) is used here.
		/// </summary>
		public void InternalRunScript(bool startedFromUI)
		{
			this.scriptStartedFromUI = startedFromUI;

			WaitLastTask();

			lastTask = Task.Factory.StartNew(() =>
				{
          if (selectedScript != null && CanRunScript)
          {
            AskAbortScriptConfirmation = false;
            scriptModule.Script = selectedScript.Script;
            scriptModule.Run(false);
          }
				});
		}

		public void RunScriptFromUI()
		{
      this.scriptStartedFromUI = true;
      this.InternalRunScript(true);
		}

		public void AskAbortScript()
		{
			// Only raises the prompt; nothing is sent to the script module until AbortScript runs.
			AskAbortScriptConfirmation = true;
		}

		public void CancelAbortScript()
		{
			AskAbortScriptConfirmation = false;
			// Clears the prompt and withdraws any abort request already given to the script
			// module.
			ScriptModule.CancelAbortRequest();
		}

		public void AbortScript()
		{
			WaitLastTask();

			lastTask = Task.Factory.StartNew(() =>
				{
          // A Running script needs a selection to be aborted, but a Paused script is aborted even
          // with none selected.
          if ((selectedScript != null && ScriptModule.State == ScriptModuleStates.Running)
							|| ScriptModule.State == ScriptModuleStates.Paused)
					{
            ScriptModule.RequestAbort();
					}
				});
		}

    public void ForceAbortScript()
    {
      // Neither queued nor conditional; Shutdown calls it to stop a script at once.
      ScriptModule.RequestAbort();
    }

		public void PauseScript()
		{
			WaitLastTask();

			lastTask = Task.Factory.StartNew(() =>
				{
					// Pausing needs a selected script that is still Running when the task runs.
					if (selectedScript != null && ScriptModule.State == ScriptModuleStates.Running)
					{
            ScriptModule.RequestPause();
					}
				});
		}

		public void ResumeScript()
		{
			WaitLastTask();

			lastTask = Task.Factory.StartNew(() =>
				{
          // Resumes only a selected script that is still Paused when the task runs.
          if (selectedScript != null && ScriptModule.State == ScriptModuleStates.Paused)
					{
            ScriptModule.Resume();
					}
				});
		}

		public void ResetScript()
		{
			WaitLastTask();

			lastTask = Task.Factory.StartNew(() =>
				{
					// Only from a terminal state are the prompt, the selection and the script
					// module cleared.
					if (CanResetTerminatedScript)
					{
						AskAbortScriptConfirmation = false;
            SelectedScript = null;
            ScriptModule.Reset();
					}
				});
		}

		public void ReadScripts()
		{
			WaitLastTask();

			lastTask = Task.Factory.StartNew(() =>
				{
          // forceUpdate true, so the full list is refetched even for the same user.
          UpdateAllScripts(true);
				});
		}

		public void ReadActiveScripts()
		{
			WaitLastTask();

			lastTask = Task.Factory.StartNew(() =>
				{
					// forceUpdate false, so nothing is fetched unless the user or barcode changed
					// since the last rebuild.
					UpdateActiveScripts();
				});
		}

    public void OperateScript()
		{
			WaitLastTask();

			lastTask = Task.Factory.StartNew(() =>
				{
					// The ScriptManager's current operation mode decides the work: Delete removes
					// its current script, Refresh adds chip-type support from the chip carrier
					// manager, and any other mode does nothing.
					switch (this.ScriptManager.OperationMode)
					{
						case ScriptOperationMode.Delete:
							this.scriptManager.RemoveScript(this.scriptManager.CurrentScriptInfo, displayScriptMode);
							break;

						case ScriptOperationMode.Refresh:
							this.scriptManager.AddNewChipTypeSupport(this.chipCarrierManager);
							break;

						default:
							break;
					}
				});
		}

    public void CopyAllScripts()
		{
			WaitLastTask();

			lastTask = Task.Factory.StartNew(() =>
			{
				// Starts synchronisation. Its later steps arrive as events handled in
				// scriptManager_EventTriggered.
				this.scriptManager.StartSynchronize(displayScriptMode);
			});
		}

		public void ReadScriptsNProjects()
		{
			WaitLastTask();

			lastTask = Task.Factory.StartNew(() =>
				{
					UpdateAllScriptsNProjects(true);
				});
		}

    public void LoadProtocols()
    {
			WaitLastTask();

			lastTask = Task.Factory.StartNew(() =>
				{
          UpdateAllProtocols(true);
				});
    }

    public void OperateProtocol()
		{
			WaitLastTask();

			lastTask = Task.Factory.StartNew(() =>
				{
					// Delete, Save and the two segment or slice deletions each map to a PclManager
					// call. Read, CopyAll and any other mode do nothing here.
					switch (pclManager.OperationMode)
					{
            case ProtocolOperationMode.Delete:
              this.PclManager.RemoveProtocol(displayProtocolMode);
              break;
            case ProtocolOperationMode.Save:
              this.PclManager.SaveProtocol();
              break;
            case ProtocolOperationMode.DeleteSegment:
            case ProtocolOperationMode.DeleteSlice:
              this.PclManager.ModifyProtocol();
              break;
            case ProtocolOperationMode.Read:
            case ProtocolOperationMode.CopyAll:
            default:
              break;
					}
				});
      }

    public void CopyAllProtocols()
		{
			WaitLastTask();

			lastTask = Task.Factory.StartNew(() =>
			{
				// Starts protocol synchronisation. Its later steps arrive as events handled in
				// protocolManager_EventTriggered.
				this.PclManager.StartSynchronize(displayProtocolMode);
			});
		}


		public void showRescheduleDelay()
		{
			// Only shows the delay panel; the reschedule itself happens in RescheduleScriptDelay.
			DisplayRescheduleDelay = true;
		}

		public void RescheduleScriptDelay()
		{
			WaitLastTask();

			lastTask = Task.Factory.StartNew(() =>
				{
					// Acts only while the panel is shown and clears the flag afterwards, so a
					// second call does nothing.
					if (selectedScript != null && DisplayRescheduleDelay)
					{
            ScriptModule.RescheduleDelay();

						DisplayRescheduleDelay = false;
					}
				});
		}

		public void CancelRescheduleScriptDelay()
		{
			WaitLastTask();

			lastTask = Task.Factory.StartNew(() =>
				{
					// Mirrors RescheduleScriptDelay, but cancels the delay instead of rescheduling
					// it.
					if (selectedScript != null && DisplayRescheduleDelay)
					{
            ScriptModule.CancelRescheduleDelay();

						DisplayRescheduleDelay = false;
					}
				});
		}

    public void ExportLogs()
		{
			WaitLastTask();

			lastTask = Task.Factory.StartNew(() =>
				{
          // The export runs as the new lastTask, so later actions wait for it.
          LogExportManager.ExportLog();
					});
		}




    void scriptModule_StateChanged(object sender, EventArgs e)
		{
      // At a terminal state the prompt flag is cleared through the field, so no change notice is
      // raised for it.
      if (ScriptModule.State == ScriptModuleStates.Aborted ||
          ScriptModule.State == ScriptModuleStates.Finished ||
          ScriptModule.State == ScriptModuleStates.Error)
      {
				askAbortScriptConfirmation = false;
			}

      UpdateActiveScripts();

			// A null property name signals under INotifyPropertyChanged that every property may
			// have changed. The script-related commands then re-query CanExecute.
			RaisePropertyChanged(null);
			RunScriptCommand.RaiseCanExecuteChanged();
			RunScriptFromUICommand.RaiseCanExecuteChanged();
			AbortScriptCommand.RaiseCanExecuteChanged();
      AbortLoadedOrEjectedScriptCommand.RaiseCanExecuteChanged();
      AskAbortLoadedOrEjectedScriptCommand.RaiseCanExecuteChanged();
      CancelAbortScriptCommand.RaiseCanExecuteChanged();
			ResumeScriptCommand.RaiseCanExecuteChanged();
      ResumeLoadedScriptCommand.RaiseCanExecuteChanged();
      ResetTerminatedScriptComand.RaiseCanExecuteChanged();
			PauseScriptCommand.RaiseCanExecuteChanged();
			LoadCommand.RaiseCanExecuteChanged();
			EjectCommand.RaiseCanExecuteChanged();

			// A script error while the instrument itself is not in error queues the soft-error
			// colour.
			if (ScriptModule.State == ScriptModuleStates.Error &&
				instrument.State != Gen2InstrumentStates.Error)
			{
				this.QueueTask(SetSoftErrorColor);
			}
		}

		public void SetSleepColor()
		{
			try
			{
        // Every colour setter acts only on an open device and swallows device exceptions. This one
        // does not update lastLEDNonSleepStatus, so waking restores the colour set before sleep.
        if ((instrument != null) && (instrument.Device != null) && instrument.Device.IsOpen)
				{
					instrument.Device.AlternateColors(
						250, 250, 250,
						50, 50, 50,
						30);
				}
			}
			catch
			{
			}
		}

    public void SetSoftErrorColor()
		{
			try
			{
        if ((instrument != null) && (instrument.Device != null) && instrument.Device.IsOpen)
				{
					// The status is recorded only after the device call returns.
					instrument.Device.AlternateColors(250, 0, 0, 64, 0, 250, 100);
					lastLEDNonSleepStatus = LEDStatus.SoftError;
				}
			}
			catch
			{
			}
		}

		public void SetMajorErrorColor()
		{
			try
			{
        if ((instrument != null) && (instrument.Device != null) && instrument.Device.IsOpen)
				{
					instrument.Device.GotoColor(250, 0, 0, 50);
					lastLEDNonSleepStatus = LEDStatus.MajorError;
				}
			}
			catch
			{
			}
		}

		public void SetNormalColor()
		{
			try
			{
        if ((instrument != null) && (instrument.Device != null) && instrument.Device.IsOpen)
				{
					instrument.Device.GotoColor(this.swSettings.NormalLedLightRed, this.swSettings.NormalLedLightGreen, this.swSettings.NormalLedLightBlue, 30);
					lastLEDNonSleepStatus = LEDStatus.Normal;
				}
			}
			catch
			{
			}
		}
	
    public void ResumeLEDStatusFromSleep()
    {
      // catch { throw; } rethrows the exception unchanged, so errors behave as they would without
      // the try.
      try { SetLEDStatus(lastLEDNonSleepStatus); }
      catch { throw; }
    }

		public void SetLEDStatus(LEDStatus sts)
		{
			try
			{
				// Sleep goes through SetSleepColor, so passing it leaves lastLEDNonSleepStatus
				// unchanged. A value matching no case does nothing.
				switch (sts)
				{
					case LEDStatus.Sleep:
						SetSleepColor();
						break;
					case LEDStatus.Normal:
						SetNormalColor();
						break;
					case LEDStatus.SoftError:
						SetSoftErrorColor();
						break;
					case LEDStatus.MajorError:
						SetMajorErrorColor();
						break;
				}

			}
			catch { throw; }
		}

		/// <summary>
		/// Set when SelfTest starts a self-test script. Together with an unset
		/// lastSelfTestDateTime, it marks the boot self-test whose end starts the monitor timer.
		/// </summary>
		private bool InternalStartSelfTest = false;

		bool scriptStartedFromUI = false;

    /// <summary>
    /// Handles script ends. After a self-test, the modules are idled and the test time recorded.
    /// The context goes to Idle, or to SelfTestCompletedWithErrors if there was an error. After a
    /// UI-started script, the modules are idled once.
    /// </summary>
    void scriptModule_EventTriggered(object sender, ScriptModuleEventArgs e)
		{
			if (e.Type == ScriptModuleEvents.Finished ||
			e.Type == ScriptModuleEvents.Error ||
			e.Type == ScriptModuleEvents.Aborted)
			{
        if (ScriptModule.Script != null &&
        ScriptModule.Script.Type == ScriptType.SelfTest)
				{
					this.QueueTask(() =>
					{
						instrument.PneumaticModule.Idle();
						instrument.ThermalModule.Idle();
						if (this.lastSelfTestDateTime == DateTime.MinValue && this.InternalStartSelfTest)
						{
							// Due time and period are both the configured frequency in
							// milliseconds. A frequency of 0.5 hours gives 0.5 × 3600 × 1000 =
							// 1,800,000 ms.
							this.monitorTimer.Change((long)(this.instrument.SelfTestConfig.SelfTestMonitorFrequencyInHours * 3600 * 1000), (long)(this.instrument.SelfTestConfig.SelfTestMonitorFrequencyInHours * 3600 * 1000));
						}
						this.lastSelfTestDateTime = DateTime.Now;
						this.ShowSelfTestingRunning = false;
						// An error event or any recorded script error leaves the context in
						// SelfTestCompletedWithErrors with the script module not reset.
						if (e.Type == ScriptModuleEvents.Error || this.ScriptModule.LastError != null)
						{
							this.State = RuntimeContextStates.SelfTestCompletedWithErrors;
						}
						else
						{
							this.AskAbortScriptConfirmation = false;
							this.ScriptModule.Reset();
							this.State = RuntimeContextStates.Idle;
						}
					});
				}
			}

			if (e.Type == ScriptModuleEvents.Finished ||
			e.Type == ScriptModuleEvents.Error ||
			e.Type == ScriptModuleEvents.Aborted)
			{
				if (this.scriptStartedFromUI)
				{
					// The flag is cleared before queuing, so a later script end does not idle the
					// modules again.
					this.scriptStartedFromUI = false;
					this.QueueTask(() =>
					{
						instrument.PneumaticModule.Idle();
						instrument.ThermalModule.Idle();
					});
				}
			}
		}

		bool hasMajorError = false;

		public bool HasMajorError
		{
			get
			{
				return hasMajorError;
			}
			set
			{
				// Only the setter takes the lock; the getter reads the field directly.
				lock (lockSetError)
				{
					hasMajorError = value;
				}
			}
		}
		private Object lockSetError = new System.Object();

    void instrument_StateChanged(object sender, EventArgs e)
    {
      // Writes the field rather than State, so StateChanged is not raised for a reboot.
      if (instrument.State == Gen2InstrumentStates.Booting)
      {
        this.state = RuntimeContextStates.Booting;
      }
      UpdateActiveScripts();

      // A null name signals under INotifyPropertyChanged that every property may have changed.
      // Every loader-, script- and vacuum-related command then re-queries CanExecute.
      RaisePropertyChanged(null);
      EjectCommand.RaiseCanExecuteChanged();
      LoadCommand.RaiseCanExecuteChanged();
      RetractCommand.RaiseCanExecuteChanged();
      RetractIdleCommand.RaiseCanExecuteChanged();
      RunScriptCommand.RaiseCanExecuteChanged();
      RunScriptFromUICommand.RaiseCanExecuteChanged();
      AbortScriptCommand.RaiseCanExecuteChanged();
      AbortLoadedOrEjectedScriptCommand.RaiseCanExecuteChanged();
      AskAbortLoadedOrEjectedScriptCommand.RaiseCanExecuteChanged();
      CancelAbortScriptCommand.RaiseCanExecuteChanged();
      ResumeScriptCommand.RaiseCanExecuteChanged();
      ResumeLoadedScriptCommand.RaiseCanExecuteChanged();
      ResetTerminatedScriptComand.RaiseCanExecuteChanged();
      PauseScriptCommand.RaiseCanExecuteChanged();
      LoadAfterVacuumCheckingCommand.RaiseCanExecuteChanged();
      CancelVacuumCheckingCommand.RaiseCanExecuteChanged();
      OnVacuumCommand.RaiseCanExecuteChanged();
      OffVacuumCommand.RaiseCanExecuteChanged();

      // A major error in the instrument or any module sets HasMajorError, queues the major-error
      // colour and shuts down. Shutdown runs on the thread that raised this event and sleeps there
      // for four seconds.
      if (instrument.State == Gen2InstrumentStates.Error ||
					instrument.LoaderModule.State == LoaderModuleStates.InMajorError ||
					instrument.PneumaticModule.State == PneumaticModuleStates.MajorError ||
					instrument.ThermalModule.State == ThermocyclerModuleStates.Error)
      {
        HasMajorError = true;
        this.QueueTask(SetMajorErrorColor);
        Shutdown();
      }
    }

    
		/// <summary>
		/// Routes events by sender: the instrument, its loader or its pneumatics. The casts with as
		/// are dereferenced directly, so each sender must raise its matching argument type.
		/// </summary>
		void instrument_EventTriggered(object sender, ModuleEventArgs e)
		{
			if (sender == instrument)
			{
				InstrumentEventArgs instrumentEventArgs = e as InstrumentEventArgs;
				// An automatic shutdown queues a self-test attempt, which still goes through every
				// SelfTest check.
				if (instrumentEventArgs.Type == Gen2InstrumentEvents.AutoShuttingDown)
				{
					QueueTask(SelfTest);
				}
			}

			if (sender == instrument.LoaderModule)
			{
				LoaderModuleEventArgs loaderModuleEventArgs = e as LoaderModuleEventArgs;
				if (loaderModuleEventArgs.Type == LoaderModuleEvents.ErrorOccurred ||
				loaderModuleEventArgs.Type == LoaderModuleEvents.MajorErrorOccurred)
				{
					// A missing or unsupported barcode queues an eject, unless the shuttle is at
					// Gap.
					if (e.Error.Exception is MissingBarcodeLoadException ||
					e.Error.Exception is NotSupportedBarcodeLoadException)
					{
						if (instrument.LoaderModule.Status.ShuttleState != ShuttleStates.Gap)
						{
							QueueTask(Eject);
						}
					}
					QueueTask(SetSoftErrorColor);
				}
				// ErrorOccurred also matches this test, so after a loader error the soft-error
				// colour is queued first and the normal colour after it.
				if (loaderModuleEventArgs.Type == LoaderModuleEvents.FullyEjected ||
				loaderModuleEventArgs.Type == LoaderModuleEvents.ErrorOccurred ||
				loaderModuleEventArgs.Type == LoaderModuleEvents.FullyLoaded)
				{
					QueueTask(SetNormalColor);
				}
      }

			if (sender == instrument.PneumaticModule)
			{
				PneumaticModuleEventArgs pneumaticModuleEventArgs = e as PneumaticModuleEventArgs;
				if (pneumaticModuleEventArgs.Type == PneumaticModuleEvents.ErrorOccurred)
				{
					// A pneumatic error queues an eject, unless the shuttle is at Gap, followed by
					// the soft-error colour.
					if (instrument.LoaderModule.Status.ShuttleState != ShuttleStates.Gap)
					{
						QueueTask(Eject);
					}
					QueueTask(SetSoftErrorColor);
				}
			}
		}

		/// <summary>
		/// Builds an unsaved protocol named "New Protocol" with one segment, repeated once, holding
		/// one slice of duration 60 at 25.0. The file goes in the external protocol folder when
		/// external mode is shown and that folder is set, and in the internal folder otherwise.
		/// </summary>
		public ProtocolEditor.Protocol CreateNewProtocol()
		{
			ProtocolEditor.Protocol pcl = new ProtocolEditor.Protocol("New Protocol");
			string folder = FolderManager.ProtocolPath;
			if (this.DisplayProtocolMode == ListItemMode.External && FolderManager.ExternalProtocol != null)
			{
				folder = FolderManager.ExternalProtocol;
			}

			// The path is folder plus name plus extension, so two new protocols created in a row
			// get the same path until one is renamed.
			pcl.Filename = Path.Combine(folder, pcl.Name + FolderManager.ProtocolFileExtenson);
      pcl.RampRate = new ProtocolEditor.ProtocolRampRate() { StoredRampRate = 10, ActualRampRate = 1.7, Name = "Normal 2C/s" };
			pcl.Segments.Add(new ProtocolEditor.ProtocolSegmentInfo()
			{
				Name = "Segment 1",
				Repeats = 1
			});
			pcl.Segments[0].Slices.Add(new ProtocolEditor.ProtocolSliceInfo()
			{
				Name = "Slice 1",
				Duration = 60,
				Temperature = 25.0
			});
			return pcl;
		}
	}
}
