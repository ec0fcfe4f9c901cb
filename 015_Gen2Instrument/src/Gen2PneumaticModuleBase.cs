/*
 * Models the pneumatic path of an instrument module: a pneumatic block, an interface plate and a
 * chip carrier, mated in that order, each pair mated only when both parts are present. It keeps
 * one state object per device and exposes name-based commands for valves, isolation valves,
 * accumulators, regulators and pumping. Each command flattens and maps the names, resolves them to
 * devices through a fixed chain of lookups, updates the matching states, calls an overridable
 * hardware hook and reruns the block simulation. Boot, Shutdown and Idle wrap overridable Try
 * methods so that any exception becomes a logged error, a MajorError event and a MajorError state.
 * Setters expect their devices in currentStates, which only installation fills, and lookups
 * dereference the installed block.
 */
namespace Gen2Instrument
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;


    using Gen2Core;

    /// <summary>
    /// Base class for pneumatic modules. Provides basic implementations that specific modules can take advanatage
    /// of. The basic impementations support pneumatic block, interface plate and chip carrier mating and carrier
    /// detection. Also the module supports installing static and dynamic name mappings for devices that can be
    /// used interchangeably to control the module (eg. ch1 (single input port) and chip inlet group 1 (maps to 
    /// multiple chip inlets all being in fact ch1)).
    /// </summary>
    public class Gen2PneumaticModuleBase : IGen2PneumaticModule
    {
        // ch1 and 1 can both be used to refer to chip inlet 1. This needs to be configurable and backed by the module.
        NamingConvention chipCarrierNamingConvention = new NamingConvention();
        /// <summary>
        /// Backing field for State. Writing it directly, as the constructor does, skips the
        /// StateChanged event.
        /// </summary>
        protected PneumaticModuleStates state = PneumaticModuleStates.Off;
        protected ErrorDescription lastError;
        /// <summary>
        /// Defaults to true. This class only stores it and exposes it through IsRevABoard.
        /// </summary>
        bool isRevABoard = true;
        /// <summary>
        /// The setter raises StateChanged only on a real change, so assigning Ready twice in a row
        /// fires the event once.
        /// </summary>
        public PneumaticModuleStates State
        {
            get { return state; }
            set
            {
                if (state != value)
                {
                    state = value;
                    OnStateChanged();
                }
            }
        }

        /// <summary>
        /// Holds the most recent error recorded by Boot, Shutdown, Idle, the flag-based interface
        /// plate install or UpdateStatus. This class overwrites it but never clears it.
        /// </summary>
        public ErrorDescription LastError
        {
            get { return lastError; }
            set { lastError = value; }
        }
        /// <summary>
        /// The low level driver triggered events should attach to this event.
        /// </summary>
        public event EventHandler<PneumaticModuleEventArgs> EventTriggered;
        /// <summary>
        /// Raises EventTriggered with this module as sender, and does nothing when there are no
        /// subscribers.
        /// </summary>
        protected void OnEventTriggered(PneumaticModuleEventArgs args)
        {
            if (EventTriggered != null)
                EventTriggered(this, args);
        }
        /// <summary>
        /// Raised only from the State setter, after the new value has been stored.
        /// </summary>
        public event EventHandler StateChanged;
        protected void OnStateChanged()
        {
            if (StateChanged != null)
                StateChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised by Simulate after the pneumatic block has recomputed currentStates, so handlers
        /// read the updated values.
        /// </summary>
        public event EventHandler CurrentStatesChanged;
        protected void OnCurrentStatesChanged()
        {
            if (CurrentStatesChanged != null)
                CurrentStatesChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// One cache per device kind, mapping the exact name string a caller used to the device it
        /// resolved to. The Find methods fill them on the first hit, and Install clears all six so
        /// no entry points at a device from an earlier configuration. Keys keep their case, so "V1"
        /// and "v1" are separate entries for the same valve. Misses are not cached.
        /// </summary>
        private Dictionary<string, PressureRegulator> regulatorMappings = new Dictionary<string, PressureRegulator>();
        private Dictionary<string, ThreeWayValve> valveMappings = new Dictionary<string, ThreeWayValve>();
        private Dictionary<string, ChipInletValveGroup> chipInletValveGroupMappings = new Dictionary<string, ChipInletValveGroup>();
        private Dictionary<string, ChipInletAccumulatorGroup> chipInletAccumulatorGroupMappings = new Dictionary<string, ChipInletAccumulatorGroup>();
        private Dictionary<string, ChipInletIsolationGroup> chipInletIsolationGroupMappings = new Dictionary<string, ChipInletIsolationGroup>();
        private Dictionary<string, IsolationValve> isolationMappings = new Dictionary<string, IsolationValve>();

        private object pneumaticLock = new object();

        /// <summary>
        /// Set only by Install. The same holds for pneumaticBlock and chipCarrier below.
        /// </summary>
        private InterfacePlate interfacePlate;
        public InterfacePlate InterfacePlate { get { return interfacePlate;} }

        private PneumaticBlock pneumaticBlock;
        public PneumaticBlock PneumaticBlock { get { return pneumaticBlock;} }

        private ChipCarrier chipCarrier;
        public ChipCarrier ChipCarrier { get { return chipCarrier;} }

        public NamingConvention ChipCarrierNamingConvention { get { return chipCarrierNamingConvention; } }

        /// <summary>
        /// Selects which check UpdateStatus runs: compressor run time when false, external tank
        /// pressure when true.
        /// </summary>
        private bool nopump;

        /// <summary>
        /// Gets or sets the flag indicating whether the pumps are not connected to the system
        /// </summary>
        public bool Nopump { get { return nopump; } set { nopump = value; } }
        public bool IsRevABoard { get { return isRevABoard; } set { isRevABoard = value; } }

        /// <summary>
        /// One state per device owned by the plate, the block and the carrier, plus one per chip
        /// inlet, rebuilt by BuildStates on each install. Setters index it directly, so a device
        /// that is not part of the installed configuration raises KeyNotFoundException. Simulate
        /// hands the whole dictionary to the block.
        /// </summary>
        private Dictionary<PneumaticDevice, PneumaticDeviceState> currentStates = new Dictionary<PneumaticDevice, PneumaticDeviceState>();

        /// <summary>
        /// DateTime.MinValue means no compressor run is being timed. UpdateStatus sets it at the
        /// first running report and resets it when a report shows the compressor stopped.
        /// </summary>
        private DateTime lastTimeCompressorActived = DateTime.MinValue;

        /// <summary>
        /// Replaced on every UpdateStatus call, even while monitoring is off.
        /// </summary>
        protected PneumaticModuleStatus lastStatus = new PneumaticModuleStatus();

        /// <summary>
        /// When true, SetStateByNames, SetIsolationByNames, SetAccumulatorByNames and
        /// StartPumpByNames return at once without doing anything. The pressure setters are not
        /// gated by it.
        /// </summary>
        protected bool skipPressure;
        /// <summary>
        /// Turning the flag on calls CloseAllValves, which is empty in this class. Turning it off
        /// runs nothing else.
        /// </summary>
        public bool SkipPressure
        {
            get { return skipPressure; }
            set { 
                skipPressure = value; 
                if(skipPressure)
                    CloseAllValves();
            }
        }

        /// <summary>
        /// While true, Simulate does nothing. TryIdle uses it to apply three batches of commands
        /// with a single simulation at the end.
        /// </summary>
        protected bool preventSimulate = false;

        /// <summary>
        /// Sets the field rather than the property, so construction raises no StateChanged event.
        /// </summary>
        public Gen2PneumaticModuleBase()
        {
            state = PneumaticModuleStates.Off;
        }

        /// <summary>
        /// Hook for derived modules. Called when SkipPressure is switched on.
        /// </summary>
        public virtual void CloseAllValves()
        {
        }

        /// <summary>
        /// Resets the activity's progress and title, runs TryBoot, then raises BootDone before
        /// setting Ready, so BootDone handlers still see the previous State. The try covers the
        /// handlers too: an exception from a BootDone or StateChanged handler also ends in
        /// MajorError.
        /// </summary>
        public virtual void Boot(BootModuleActivity activity)
        {
            try
            {
                activity.Progress = 0.0;
                activity.Title = "Initializing pneumatics...";

                TryBoot(activity);

                OnEventTriggered(new PneumaticModuleEventArgs { Type = PneumaticModuleEvents.BootDone });
                State = PneumaticModuleStates.Ready;
            }
            catch(Exception e)
            {
                // The ErrorCode enum is stored as its int value, and the same error object goes to
                // the log and to the event.
                lastError = new ErrorDescription { Exception = e, Code = (int) ErrorCode.BootPneumaticsError };
                Gen2Container.CurrentLog.Write( lastError.Exception, lastError.Code );

                OnEventTriggered( new PneumaticModuleEventArgs
                                      {
                                          Description = "Boot major error",
                                          Type = PneumaticModuleEvents.MajorError,
                                          Error = lastError
                                      } );
                State = PneumaticModuleStates.MajorError;
            }
        }

        /// <summary>
        /// Hook for the module-specific boot sequence. Any exception it throws is turned into a
        /// MajorError by Boot.
        /// </summary>
        public virtual void TryBoot(BootModuleActivity activity)
        {
        }

        /// <summary>
        /// Mirrors Boot. TryShutdown runs, ShutdownDone is raised before State becomes Off, and any
        /// exception in that sequence is logged and ends in MajorError.
        /// </summary>
        public virtual void Shutdown()
        {
            try
            {
                TryShutdown();

                OnEventTriggered(new PneumaticModuleEventArgs { Type = PneumaticModuleEvents.ShutdownDone });
                State = PneumaticModuleStates.Off;
            }
            catch (Exception e)
            {
                lastError = new ErrorDescription { Exception = e, Code = (int) ErrorCode.ShutdownPneumaticsError };
                Gen2Container.CurrentLog.Write( lastError.Exception, lastError.Code );

                OnEventTriggered( new PneumaticModuleEventArgs
                                      {
                                          Description = "Shutdown major error",
                                          Type = PneumaticModuleEvents.MajorError,
                                          Error = lastError
                                      } );
                State = PneumaticModuleStates.MajorError;
            }
        }

        /// <summary>
        /// Hook for the module-specific shutdown. It is empty in this class.
        /// </summary>
        public virtual void TryShutdown()
        {
        }

        /// <summary>
        /// Unlike Boot and Shutdown, a successful idle raises no event; it only sets State to
        /// Ready.
        /// </summary>
        public virtual void Idle()
        {
            try
            {
                TryIdle();
                State = PneumaticModuleStates.Ready;
            }
            catch(Exception exception)
            {
                lastError = new ErrorDescription() { Exception = exception, Code = (int)ErrorCode.IdlePneumaticsError };
                Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                OnEventTriggered(new PneumaticModuleEventArgs { Description = "Idle major error", Type = PneumaticModuleEvents.MajorError, Error = lastError });
                State = PneumaticModuleStates.MajorError;
            }

        }

        /// <summary>
        /// Zeroes the variable regulators of every root pressure source, then deactivates all
        /// three-way valves and all isolation valves. Each of those calls would normally simulate,
        /// so preventSimulate suppresses them and one Simulate runs at the end. Requires an
        /// installed pneumatic block.
        /// </summary>
        public virtual void TryIdle()
        {
            preventSimulate = true;

            foreach (PressureSource p in pneumaticBlock.RootPressureSources)
                SetPressureRegulators(p.VariableRegulators, 0.0);
            SetValves(pneumaticBlock.ThreeWayValves, false);
            SetIsolationValves(pneumaticBlock.IsolationValves, false);

            preventSimulate = false;
            Simulate();
        }

        /// <summary>
        /// Reinstalls with the new block and the current plate and carrier, so everything is
        /// unmated, re-mated and the states rebuilt.
        /// </summary>
        public virtual void InstallPneumaticBlock(PneumaticBlock block)
        {
            Install(block, interfacePlate, chipCarrier);
        }

        /// <summary>
        /// Passes null for the carrier. Installing a plate therefore drops the current chip
        /// carrier, and the carrier must be installed again afterwards.
        /// </summary>
        public virtual void InstallInterfacePlate(InterfacePlate p)
        {
            Install(pneumaticBlock, p, null);
        }

        /// <summary>
        ///  Can be called with something like: module.InstallInterfacePlate(InterfacePlateFlags.PressureAndVacuum, plateCollection.Plates);
        /// </summary>
        /// <param name="ipflag"></param>
        /// <param name="ips"></param>
        public virtual void InstallInterfacePlate(InterfacePlateFlags ipflag, IObservableCollectionEx<InterfacePlate> ips)
        {
            // Takes the first plate whose flags equal the requested value as a whole integer; this
            // is not a bit test. A plate whose flags include more bits than requested is skipped.
            try
            {
                InterfacePlate ip = null;
                foreach (var iplate in ips)
                {
                    if ((int)iplate.TypeFlags == (int)ipflag)
                    {
                        ip = iplate;
                        InstallInterfacePlate(ip);
                        Gen2Container.CurrentLog.Write(string.Format("{0} installed", iplate.DisplayName));
                        break;
                    }
                }

                // Reached when no plate matched. The ArgumentException is caught just below.
                // Failures here, including those thrown during Install, are reported as
                // InstallIPError without changing State, unlike the MajorError path of Boot.
                if (ip == null)
                {
                    string message = string.Format("{0} interface plate is not supported", ipflag.ToString());
                    throw new ArgumentException(message);
                }
            }
            catch (Exception exception)
            {
                lastError = new ErrorDescription() { Exception = exception, Code = (int)ErrorCode.InstallInterfacePlateError };
                Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);

                OnEventTriggered(
                    new PneumaticModuleEventArgs()
                    {
                        Description = exception.Message,
                        Type = PneumaticModuleEvents.InstallIPError,
                        Error = lastError
                    });
            }
        }

        /// <summary>
        /// Keeps the current block and plate and replaces only the carrier.
        /// </summary>
        public virtual void InstallChipCarrier(ChipCarrier cc)
        {
            Install(pneumaticBlock, interfacePlate, cc);
        }

        /// <summary>
        /// A null convention is replaced by a fresh, empty one, so this path never leaves the field
        /// null.
        /// </summary>
        public void InstallChipCarrierNamingConvention(NamingConvention nc)
        {
            if (nc != null)
                chipCarrierNamingConvention = nc;
            else
                chipCarrierNamingConvention = new NamingConvention();
        }

        /// <summary>
        /// Replaces the whole configuration in a fixed order. Caches are cleared, the held parts
        /// are unmated, the new pairs are checked with TestMate, and only then are the fields
        /// assigned, the pairs mated and the states rebuilt. ConfigurationChanged is raised only if
        /// BuildStates does not throw. BuildStates throws for inconsistent chip inlet groups after
        /// the parts are already mated.
        /// </summary>
        private void Install(PneumaticBlock block, InterfacePlate plate, ChipCarrier cc)
        {
            valveMappings.Clear();
            isolationMappings.Clear();
            regulatorMappings.Clear();
            chipInletValveGroupMappings.Clear();
            chipInletIsolationGroupMappings.Clear();
            chipInletAccumulatorGroupMappings.Clear();

            // Unmates whatever is currently held, even when the same object is being reinstalled,
            // so every install mates from scratch.
            if (pneumaticBlock != null)
                pneumaticBlock.Unmate();
            if (interfacePlate != null)
                interfacePlate.Unmate();
            if (chipCarrier != null)
                chipCarrier.Unmate();

            // The test runs on the incoming parts before any field changes. The chain is block to
            // plate, and plate to the carrier's Carrier rather than to the ChipCarrier itself.
            if (block != null && plate != null)
                block.TestMate(plate);
            if (plate != null && cc != null)
                plate.TestMate(cc.Carrier);

            pneumaticBlock = block;
            interfacePlate = plate;
            chipCarrier = cc;

            if (pneumaticBlock != null && interfacePlate != null)
                pneumaticBlock.Mate(interfacePlate);
            if (interfacePlate != null && chipCarrier != null)
                interfacePlate.Mate(chipCarrier.Carrier);

            // Rebuilds currentStates for the new set of devices. It also links chip inlet groups
            // to the regulator, valve, isolation valve or accumulator above them, which the group
            // lookups later read.
            BuildStates();

            OnEventTriggered(new PneumaticModuleEventArgs { Type = PneumaticModuleEvents.ConfigurationChanged });
        }

        /// <summary>
        /// Hardware hooks, empty in this class. Here a setter only records state and simulates.
        /// Derived modules override these to drive real devices.
        /// </summary>
        protected virtual void InternalSetValves(List<ThreeWayValve> vs, bool isActive)
        {
        }

        protected virtual void InternalSetValves(List<IsolationValve> vs, bool isActive)
        {
        }

        protected virtual void InternalSetValvePump(PumpState pumpState, bool isActive)
        {
        }

        protected virtual void InternalSetRegulators(List<PressureRegulator> regs, double pressure)
        {
        }

        protected virtual void InternalSetRegulators(List<PressureRegulator> regs, double pressure, double rampRate)
        {
        }


        /// <summary>
        /// Marks each valve's state active or inactive, then calls the hardware hook and simulates.
        /// Every valve must have an entry in currentStates, otherwise the indexer throws before the
        /// hook is reached.
        /// </summary>
        public void SetIsolationValves(List<IsolationValve> valves, bool isActive)
        {
            IsolationValveState s;
            foreach (IsolationValve v in valves)
            {
                s = currentStates[v] as IsolationValveState;
                s.IsActive = isActive;
            }
            InternalSetValves(valves, isActive);
            Simulate();
        }

        /// <summary>
        /// Besides setting IsActive, it zeroes Start, End and Period. Setting a valve that
        /// StartValves left pumping therefore cancels its pump timing, for example Period 100
        /// becomes 0.
        /// </summary>
        public void SetValves(List<ThreeWayValve> valves, bool isActive)
        {
            ThreeWayValveState s = null;
            foreach (ThreeWayValve v in valves)
            {
                s = currentStates[v] as ThreeWayValveState;
                s.IsActive = isActive;
                s.Start = 0.0;
                s.End = 0.0;
                s.Period = 0.0;
            }

            InternalSetValves(valves, isActive);
            Simulate();
        }

        /// <summary>
        /// Returns the flattened, mapped and de-duplicated names for any mix of ints, strings and
        /// nested collections.
        /// </summary>
        public List<string> CollectNames(object data)
        {
            List<string> result = new List<string>();
            CollectNames(result, data);
            return result;
        }

        /// <summary>
        /// The string check must come before the IEnumerable check, because a string is itself
        /// enumerable and would otherwise be split into characters. Other types, including doubles
        /// and null, are ignored. Duplicates are detected after mapping, so for {1, "ch2", {3, 1}}
        /// the second 1 is dropped, and two inputs that map to the same name give one entry.
        /// </summary>
        protected void CollectNames(List<string> list, object data)
        {
            if (data is int)
            {
                string s = ApplyMap(data.ToString());
                if (!list.Contains(s))
                {
                    list.Add(s);
                }
            }
            else if (data is string)
            {
                string s = ApplyMap((string)data);
                if (!list.Contains(s))
                {
                    list.Add(s);
                }                
            }
            else if (data is System.Collections.IEnumerable)
            {
                foreach (object o in data as System.Collections.IEnumerable)
                    CollectNames(list, o);
            }
        }

        /// <summary>
        /// Flattens nested collections and keeps each item that double.TryParse accepts in the
        /// current culture. Items that fail to parse are skipped, which can shorten the list and
        /// cause a count mismatch in StartPumpByNames. Unlike CollectNames, a null item reaches
        /// data.ToString() and throws.
        /// </summary>
        protected void CollectValues(List<double> list, object data)
        {
            double v;
            if (data is System.Collections.IEnumerable)
            {
                foreach (object o in data as System.Collections.IEnumerable)
                    CollectValues(list, o);
            }
            else if (double.TryParse(data.ToString(), out v))
            {
                list.Add(v);
            }
        }

        /// <summary>
        /// Cache first, then a case-insensitive scan of the block's isolation valves. The cache key
        /// is the name exactly as passed.
        /// </summary>
        public IsolationValve FindIsolationValve(string name)
        {
            IsolationValve n;
            if (isolationMappings.TryGetValue(name, out n))
                return n;

            IsolationValve c = pneumaticBlock.IsolationValves.FirstOrDefault(d => string.Compare(d.Name, name, true) == 0);
            if (c == null)
                return null;

            isolationMappings.Add(name, c);
            return c;
        }

        /// <summary>
        /// Caches the group rather than the valve and returns its ParentIsolationValve, which
        /// BuildStates assigns. Returns null when no carrier is installed, when no group has the
        /// name, or when the group is of another kind.
        /// </summary>
        public IsolationValve FindChipInletIsolationGroupValve(string name)
        {
            ChipInletIsolationGroup cg;
            if (chipCarrier == null) return null;
            if (!chipInletIsolationGroupMappings.TryGetValue(name, out cg))
            {
                ChipInletGroup g = chipCarrier.Chip.Groups.FirstOrDefault(d => string.Compare(d.Name, name, true) == 0);
                if (g == null || !(g is ChipInletIsolationGroup))
                    return null;

                chipInletIsolationGroupMappings.Add(name, g as ChipInletIsolationGroup);
                return (g as ChipInletIsolationGroup).ParentIsolationValve;
            }
            return cg.ParentIsolationValve;
        }

        /// <summary>
        /// Find a pressure regulator with the given name, will use the mapping for conversion.
        /// </summary>
        /// <param name="name">shorthand name</param>
        /// <returns>the regulator or null if not found</returns>
        public PressureRegulator FindPressureRegulator(string name)
        {
            // Scans every device the block owns, so a same-named device that is not a regulator
            // yields null instead of falling through to a regulator elsewhere.
            PressureRegulator r;
            if (!regulatorMappings.TryGetValue(name, out r))
            {
                PneumaticDevice d = pneumaticBlock.OwnedDevices.FirstOrDefault(c => string.Compare(c.Name, name, true) == 0);
                if (d == null)
                    return null;

                if (d is PressureRegulator)
                {
                    r = d as PressureRegulator;
                    regulatorMappings.Add(name, r);
                    return r;
                }

                return null;
            }
            else
                return r;
        }

        /// <summary>
        /// This lookup has no cache and scans the chip groups on every call. ParentRegulator is set
        /// by BuildStates.
        /// </summary>
        public PressureRegulator FindChipInletPressureGroupRegulator(string name)
        {
            if (chipCarrier == null) return null;

            ChipInletGroup g = chipCarrier.Chip.Groups.FirstOrDefault(d => string.Compare(d.Name, name, true) == 0);
            if (g == null || !(g is ChipInletPressureGroup))
                return null; 
            return (g as ChipInletPressureGroup).ParentRegulator;
        }
        /// <summary>
        /// Find the valve with the given name, will use the mapping for conversion.
        /// </summary>
        /// <param name="name">shorthand name</param>
        /// <returns>the valve or null if not found</returns>
        public ThreeWayValve FindThreeWayValve(string name)
        {
            // Same cache-then-scan pattern as FindIsolationValve, over the block's three-way
            // valves only.
            ThreeWayValve v;
            if (!valveMappings.TryGetValue(name, out v))
            {
                v = pneumaticBlock.ThreeWayValves.FirstOrDefault(c => string.Compare(c.Name, name, true) == 0);
                if (v == null)
                    return null;
                valveMappings.Add(name, v);
                return v;
            }
            else
                return v;
        }

        /// <summary>
        /// Walks up ParentDevice links through SingleInputPneumaticDevice until it meets a
        /// regulator. For an output whose parent is a valve whose parent is a regulator, with
        /// output and valve both single-input devices, it returns the regulator after two steps.
        /// Any other device, or a null parent, yields null. The next two methods use the same walk
        /// for valves and isolation valves.
        /// </summary>
        public PressureRegulator FindParentRegulator(PneumaticDevice childDevice)
        {
            if (childDevice is PressureRegulator)
                return childDevice as PressureRegulator;
            else if (childDevice is SingleInputPneumaticDevice)
                return FindParentRegulator((childDevice as SingleInputPneumaticDevice).ParentDevice);
            else
                return null;
        }

        public ThreeWayValve FindParentValve(PneumaticDevice childDevice)
        {
            if (childDevice is ThreeWayValve)
                return childDevice as ThreeWayValve;
            else if (childDevice is SingleInputPneumaticDevice)
                return FindParentValve((childDevice as SingleInputPneumaticDevice).ParentDevice);
            else
                return null;
        }

        public IsolationValve FindParentIsolation(PneumaticDevice childDevice)
        {
            if (childDevice is IsolationValve)
                return childDevice as IsolationValve;
            else if (childDevice is SingleInputPneumaticDevice)
                return FindParentIsolation((childDevice as SingleInputPneumaticDevice).ParentDevice);
            else
                return null;
        }

        /// <summary>
        /// Resolves a block output by case-insensitive name, then walks up to the valve that feeds
        /// it.
        /// </summary>
        public ThreeWayValve FindPneumaticBlockOutputValve(string name)
        {
            PneumaticOutput o = pneumaticBlock.Outputs.FirstOrDefault(d => string.Compare(d.Name, name, true) == 0);
            if (o == null) return null;
            return FindParentValve(o);
        }

        /// <summary>
        /// The carrier-input lookups return null when no carrier, or no carrier body, is installed.
        /// They do not use the name caches.
        /// </summary>
        public ThreeWayValve FindCarrierInputValve(string name)
        {
            if (chipCarrier == null || chipCarrier.Carrier == null) return null;
            CarrierInput o = chipCarrier.Carrier.Inputs.FirstOrDefault(d => string.Compare(d.Name, name, true) == 0);
            if (o == null) return null;
            return FindParentValve(o);
        }

        public PressureRegulator FindCarrierInputRegulator(string name)
        {
            if (chipCarrier == null || chipCarrier.Carrier == null) return null;
            CarrierInput o = chipCarrier.Carrier.Inputs.FirstOrDefault(d => string.Compare(d.Name, name, true) == 0);
            if (o == null) return null;
            return FindParentRegulator(o);
        }

        public IsolationValve FindCarrierInputIsolation(string name)
        {
            if (chipCarrier == null || chipCarrier.Carrier == null) return null;
            CarrierInput o = chipCarrier.Carrier.Inputs.FirstOrDefault(d => string.Compare(d.Name, name, true) == 0);
            if (o == null) return null;
            return FindParentIsolation(o);

        }

        public PressureRegulator FindPneumaticBlockOutputRegulator(string name)
        {
            PneumaticOutput o = pneumaticBlock.Outputs.FirstOrDefault(d => string.Compare(d.Name, name, true) == 0);
            if (o == null) return null;
            return FindParentRegulator(o);
        }

        public IsolationValve FindPneumaticBlockOutputIsolation(string name)
        {
            PneumaticOutput o = pneumaticBlock.Outputs.FirstOrDefault(d => string.Compare(d.Name, name, true) == 0);
            if (o == null) return null;
            return FindParentIsolation(o);
        }

        /// <summary>
        /// Returns the actuator valve of the group's accumulator, which BuildStates resolves from
        /// the check valve actuator output. The Carrier null check guards this, although the groups
        /// are read from the Chip.
        /// </summary>
        public ThreeWayValve FindAccumulatorValve(string name)
        {
            ChipInletAccumulatorGroup ca;
            if (chipCarrier == null || chipCarrier.Carrier == null) return null;
            if (!chipInletAccumulatorGroupMappings.TryGetValue(name, out ca))
            {
                ChipInletGroup g = chipCarrier.Chip.Groups.FirstOrDefault(d => string.Compare(d.Name, name, true) == 0);
                if (g == null || !(g is ChipInletAccumulatorGroup))
                    return null;

                chipInletAccumulatorGroupMappings.Add(name, g as ChipInletAccumulatorGroup);
                return (g as ChipInletAccumulatorGroup).ParentAccumulator.ParentCheckValveActuatorValve;
            }
            return ca.ParentAccumulator.ParentCheckValveActuatorValve;
        }

        /// <summary>
        /// ParentCheckValveActuatorValve is already a ThreeWayValve or null, so FindParentValve
        /// returns it unchanged.
        /// </summary>
        public ThreeWayValve FindCarrierAccumulatorActuatorValve(string name)
        {
            if (chipCarrier == null || chipCarrier.Carrier == null) return null;
            CarrierAccumulator o = chipCarrier.Carrier.Accumulators.FirstOrDefault(d => string.Compare(d.Name, name, true) == 0);
            if (o == null) return null;
            return FindParentValve(o.ParentCheckValveActuatorValve);
        }

        /// <summary>
        /// Caches the group and returns its ParentValve, which BuildStates set from the inlets'
        /// common upstream valve.
        /// </summary>
        public ThreeWayValve FindChipInletGroupValve(string name)
        {
            ChipInletValveGroup cg;
            if(chipCarrier == null) return null;
            if (!chipInletValveGroupMappings.TryGetValue(name, out cg))
            {
                ChipInletGroup g = chipCarrier.Chip.Groups.FirstOrDefault(d => string.Compare(d.Name, name, true) == 0);
                if (g == null || !(g is ChipInletValveGroup))
                    return null;

                chipInletValveGroupMappings.Add(name, g as ChipInletValveGroup);
                return (g as ChipInletValveGroup).ParentValve;
            }
            return cg.ParentValve;
        }


        /// <summary>
        /// For each name the first match wins, in this order: block valve, chip inlet valve group,
        /// block output, carrier input. Any unknown name throws before any valve is changed.
        /// Resolved valves are not de-duplicated, so two names that resolve to one valve put it in
        /// the list twice.
        /// </summary>
        public void SetStateByNames(object names, bool state)
        {
            if (SkipPressure) return;

            List<string> list = new List<string>();
            CollectNames(list, names);
            ThreeWayValve n;
            List<ThreeWayValve> found = new List<ThreeWayValve>();
            foreach (string g in list)
            {
                n = FindThreeWayValve(g);
                if (n == null)
                    n = FindChipInletGroupValve(g);
                if (n == null)
                    n = FindPneumaticBlockOutputValve(g);
                if (n == null)
                    n = FindCarrierInputValve(g);
                if (n == null)
                    throw new ArgumentException(string.Format("Could not find any match for name {0}", g));
                found.Add(n);
            }
            SetValves(found, state);
        }

        /// <summary>
        /// Same pattern as SetStateByNames for isolation valves: block isolation valve, chip
        /// isolation group, block output, then carrier input.
        /// </summary>
        public void SetIsolationByNames(object names, bool state)
        {
            if (SkipPressure) return;

            List<string> list = new List<string>();
            CollectNames(list, names);
            IsolationValve n;
            List<IsolationValve> found = new List<IsolationValve>();
            foreach (string g in list)
            {
                n = FindIsolationValve(g);
                if (n == null)
                    n = FindChipInletIsolationGroupValve(g);
                if (n == null)
                    n = FindPneumaticBlockOutputIsolation(g);
                if (n == null)
                    n = FindCarrierInputIsolation(g);
                if (n == null)
                    throw new ArgumentException(string.Format("Could not find any match for name {0}", g));
                found.Add(n);
            }
            SetIsolationValves(found, state);
        }



        /// <summary>
        /// Looks up the carrier accumulator first and the chip accumulator group second. Either way
        /// it switches the three-way valve that actuates the accumulator's check valve.
        /// </summary>
        public void SetAccumulatorByNames(object names, bool state)
        {
            if (SkipPressure) return;

            List<string> list = new List<string>();
            CollectNames(list, names);
            ThreeWayValve n;
            List<ThreeWayValve> found = new List<ThreeWayValve>();
            foreach (string g in list)
            {
                n = FindCarrierAccumulatorActuatorValve(g);
                if (n == null)
                    n = FindAccumulatorValve(g);
                if (n == null)
                    throw new ArgumentException(string.Format("Could not find any match for name {0}", g));
                found.Add(n);
            }
            SetValves(found, state);
        }

        /// <summary>
        /// Not gated by SkipPressure. The lookup order differs from the valve methods: chip
        /// pressure group, block output, named regulator, then carrier input. Regulators are
        /// de-duplicated, so "ch1" and a group fed by the same regulator set it once.
        /// </summary>
        public void SetPressureByNames(object names, double pressure)
        {
            List<string> list = new List<string>();
            CollectNames(list, names);
            PressureRegulator r;
            List<PressureRegulator> found = new List<PressureRegulator>();
            foreach (string g in list)
            {
                r = FindChipInletPressureGroupRegulator(g);
                if (r == null)
                    r = FindPneumaticBlockOutputRegulator(g);
                if (r == null)
                    r = FindPressureRegulator(g);
                if (r == null)
                    r = FindCarrierInputRegulator(g);
                if (r == null)
                    throw new ArgumentException(string.Format("Could not find any match for name {0}", g));
                if (!found.Contains(r))
                    found.Add(r);
            }
            SetPressureRegulators(found, pressure);
        }

        /// <summary>
        /// The hardware hook runs before the states are updated, the reverse of the valve setters.
        /// A regulator missing from currentStates therefore throws after the hook has already been
        /// called.
        /// </summary>
        public void SetPressureRegulators(List<PressureRegulator> allRegs, double pressure)
        {
            PressureRegulatorState s = null;

            InternalSetRegulators(allRegs, pressure);

            foreach (PressureRegulator r in allRegs)
            {
                s = currentStates[r] as PressureRegulatorState;
                s.Pressure = pressure;
            }

            Simulate();
        }

        /// <summary>
        /// Same name resolution as the overload without a ramp rate. The ramp rate goes only to the
        /// hardware hook; the state records just the target pressure.
        /// </summary>
        public void SetPressureByNames(object names, double pressure, double rampRate)
        {
            List<string> list = new List<string>();
            CollectNames(list, names);
            PressureRegulator r;
            List<PressureRegulator> found = new List<PressureRegulator>();
            foreach (string g in list)
            {
                r = FindChipInletPressureGroupRegulator(g);
                if (r == null)
                    r = FindPneumaticBlockOutputRegulator(g);
                if (r == null)
                    r = FindPressureRegulator(g);
                if (r == null)
                    r = FindCarrierInputRegulator(g);
                if (r == null)
                    throw new ArgumentException(string.Format("Could not find any match for name {0}", g));
                if (!found.Contains(r))
                    found.Add(r);
            }
            SetPressureRegulators(found, pressure, rampRate);
        }

        /// <summary>
        /// Only the ramp rate differs from the overload above. The stored state still holds just
        /// the final pressure.
        /// </summary>
        public void SetPressureRegulators(List<PressureRegulator> allRegs, double pressure, double rampRate)
        {
            PressureRegulatorState s = null;

            InternalSetRegulators(allRegs, pressure, rampRate);

            foreach (PressureRegulator r in allRegs)
            {
                s = currentStates[r] as PressureRegulatorState;
                s.Pressure = pressure;
            }

            Simulate();
        }


        /// <summary>
        /// Unlike ApplyMap, the reverse-mapping lookup uses the name as given, without lowercasing,
        /// and the group match is case-sensitive. Reads the simulated pressure from the
        /// accumulator's state and needs an installed carrier. Throws ArgumentException for an
        /// unknown group or a group of another kind.
        /// </summary>
        public double FindChipInletAccumulatorGroupPreloadPressure(string name)
        {
            //apply the chip carrier chip inlet group name filter 
            string mappedName;
            if (chipCarrierNamingConvention.ReverseMapping.TryGetValue(name, out mappedName))
                name = mappedName;

            ChipInletGroup group = chipCarrier.Chip.Groups.Find(c => { return c.Name == name; });
            if (group == null)
                throw new ArgumentException(string.Format("Unknown chip inlet accumulator group {0}", name));
            if (!(group is ChipInletAccumulatorGroup))
                throw new ArgumentException(string.Format("Chip inlet group {0} is not an accumulator group", name));

            ChipInletAccumulatorGroup cag = (group as ChipInletAccumulatorGroup);
            return (currentStates[cag.ParentAccumulator] as CarrierAccumulatorState).PressureState.Pressure;
        }

        /// <summary>
        /// Same mapping and exact matching as the accumulator version, but reads the pressure from
        /// the state of the group's isolation valve.
        /// </summary>
        public double FindChipInletIsolationGroupPreloadPressure(string name)
        {
            //apply the chip carrier chip inlet group name filter 
            string mappedName;
            if (chipCarrierNamingConvention.ReverseMapping.TryGetValue(name, out mappedName))
                name = mappedName;

            ChipInletGroup group = chipCarrier.Chip.Groups.Find(c => { return c.Name == name; });
            if (group == null)
                throw new ArgumentException(string.Format("Unknown chip inlet isolation group {0}", name));
            if (!(group is ChipInletIsolationGroup))
                throw new ArgumentException(string.Format("Chip inlet group {0} is not an isolation group", name));

            ChipInletIsolationGroup cig = (group as ChipInletIsolationGroup);
            return (currentStates[cig.ParentIsolationValve] as IsolationValveState).PressureState.Pressure;
        }

        /// <summary>
        /// Lowercases only the lookup key. An unmapped name comes back with its original case, so
        /// "CH1" stays "CH1" when no mapping exists.
        /// </summary>
        public string ApplyMap(string s)
        {
            if (chipCarrierNamingConvention == null)
                return s;
            else
            {
                string newS;
                if (chipCarrierNamingConvention.ReverseMapping.TryGetValue(s.ToLower(), out newS))
                    return newS;
                else
                    return s;
            }
        }

        /// <summary>
        /// Lowercases both names before passing them on, matching the lowercased key that ApplyMap
        /// looks up.
        /// </summary>
        public void Map(string currentName, string newName)
        {
            chipCarrierNamingConvention.Map(currentName.ToLower(), newName.ToLower());
        }

        /// <summary>
        /// Requires an installed block. Raises CurrentStatesChanged only when a simulation actually
        /// ran.
        /// </summary>
        private void Simulate()
        {
            if (!preventSimulate)
            {
                pneumaticBlock.Simulate(currentStates);
                OnCurrentStatesChanged();
            }
        }

        /// <summary>
        /// Period must be above 10. Names are collected, mapped and de-duplicated, but times are
        /// not, so names {"v1","v1"} with two starts and two ends give 1 name against 2 starts and
        /// throw the count mismatch error. Values are rounded with Math.Round, which rounds halves
        /// to even, so 2.5 becomes 2. A missing maxcycles becomes 0 for each element.
        /// </summary>
        public void StartPumpByNames(object names, double period, object starts, object ends, object maxcycles = null)
        {
            if (SkipPressure) return;

            if (period <= 10.0)
                throw new ArgumentException("Invalid pump period");

            List<string> valveNames = new List<string>();
            CollectNames(valveNames, names);
            if (valveNames.Count == 0)
                throw new ArgumentException("Could not find anything to pump");

            List<double> startTimes = new List<double>();
            List<double> endTimes = new List<double>();
            CollectValues(startTimes, starts);
            CollectValues(endTimes, ends);


            List<double> rawMaxCyles = null;
            if (maxcycles != null)
            {
                 rawMaxCyles = new List<double>();
                CollectValues(rawMaxCyles, maxcycles);
            }

            if (valveNames.Count == startTimes.Count && endTimes.Count == valveNames.Count && valveNames.Count > 0)
            {
                PumpState state = new PumpState();
                for (int i = 0; i < valveNames.Count; i++)
                {
                    if (rawMaxCyles != null)
                        state.Append(valveNames[i], (int) Math.Round(period), (int) Math.Round(startTimes[i]), (int) Math.Round(endTimes[i]), (int) Math.Round(rawMaxCyles[i]));
                    else
                        state.Append(valveNames[i], (int) Math.Round(period), (int) Math.Round(startTimes[i]), (int) Math.Round(endTimes[i]), 0);

                }

                // The range check runs on the rounded values. With period 100.4 and end 100.4,
                // both round to 100 and pass; an end of 120 fails. Valves are resolved in the
                // SetStateByNames order, and any failure throws before StartValves touches state.
                foreach (KeyValuePair<string, PumpStateElement> p in state.elements)
                {
                    PumpStateElement e = p.Value;
                    if (e.Start > e.Period || e.End > e.Period)
                        throw new ArgumentException(string.Format("Start and end times are not both valid relative to the given period for {0}", e.Name));

                    e.Valve = FindThreeWayValve(e.Name);
                    if (e.Valve == null)
                        e.Valve = FindChipInletGroupValve(e.Name);
                    if (e.Valve == null)
                        e.Valve = FindPneumaticBlockOutputValve(e.Name);
                    if (e.Valve == null)
                        e.Valve = FindCarrierInputValve(e.Name);
                    if (e.Valve == null)
                        throw new ArgumentException(string.Format("Could not find any match for name {0}", e.Name));
                }
                StartValves(state);
            }
            else
                throw new ArgumentException("Number of names, start and end times are not matching");
        }

        /// <summary>
        /// Expects each element's Valve to be resolved already, as StartPumpByNames does. Copies
        /// period, start and end into each valve's state, then passes the whole pump state to the
        /// hardware hook and simulates once.
        /// </summary>
        public void StartValves(PumpState pumpState)
        {
            ThreeWayValveState s;
            ThreeWayValve v;
            foreach (KeyValuePair<string, PumpStateElement> elem in pumpState.elements)
            {
                v = elem.Value.Valve;
                s = currentStates[v] as ThreeWayValveState;
                s.IsActive = true;
                if (s.IsActive)
                {
                    s.Period = elem.Value.Period;
                    s.Start = elem.Value.Start;
                    s.End = elem.Value.End;
                }
                else
                {
                    s.Period = 0.0;
                    s.Start = 0.0;
                    s.End = 0.0;
                }
            }
            InternalSetValvePump(pumpState, true);
            Simulate();
        }

        /// <summary>
        /// Returns the live dictionary, not a copy. Changes made through it bypass the setters and
        /// the simulation.
        /// </summary>
        public Dictionary<PneumaticDevice, PneumaticDeviceState> CurrentStates { get { return currentStates; } }

        /// <summary>
        /// Adds states for the plate, block, carrier body and chip inlets; a device owned by two of
        /// these makes Dictionary.Add throw. Group linking runs only when all three parts are
        /// installed. One pass per group kind then walks each inlet's parents up through
        /// SingleInputMultipleOutputPneumaticDevice links to the first device of that kind. The
        /// first inlet fixes the group's parent, and every later inlet must reach the same device.
        /// </summary>
        private void BuildStates()
        {
            currentStates.Clear();

            if (interfacePlate != null)
                foreach (PneumaticDevice d in interfacePlate.OwnedDevices)
                    currentStates.Add(d, d.CreateState());
            if (pneumaticBlock != null)
                foreach (PneumaticDevice d in pneumaticBlock.OwnedDevices)
                    currentStates.Add(d, d.CreateState());

            if (chipCarrier != null)
            {
                foreach (PneumaticDevice d in chipCarrier.Carrier.OwnedDevices)
                    currentStates.Add(d, d.CreateState());
                foreach(ChipInlet i in chipCarrier.Chip.Inlets)
                    currentStates.Add(i, i.CreateState());
            }

            if (chipCarrier == null || interfacePlate == null || pneumaticBlock == null)
                return;

            //find all chip pressure group mounts to see the regulator they connect to
            List<ChipInlet> processed = new List<ChipInlet>();
            foreach (ChipInletGroup currentGroup in chipCarrier.Chip.Groups)
            {
                if (currentGroup is ChipInletPressureGroup)
                {
                    ChipInletPressureGroup pressureGroup = currentGroup as ChipInletPressureGroup;
                    foreach (ChipInlet inlet in currentGroup.Inlets)
                    {
                        if (processed.Contains(inlet))
                        {
                            throw new ArgumentException(string.Format("Chip inlet {0} is inside two regulator groups", inlet.Name));
                        }

                        PneumaticDevice currentDevice = inlet;
                        PressureRegulator foundRegulator = null;
                        bool foundOne = false;
                        // The walk starts at the inlet's parent, so the inlet itself is never the
                        // match. It stops at the first device that is neither the target kind nor
                        // a multi-output device; a single-input device between the inlet and its
                        // regulator makes the inlet fail with "does not connect".
                        currentDevice = inlet.ParentDevice;
                        while (currentDevice != null)
                        {
                            if (currentDevice is PressureRegulator)
                            {
                                foundRegulator = currentDevice as PressureRegulator;
                                if (pressureGroup.ParentRegulator == null)
                                {
                                    //put the found regulator in the group
                                    pressureGroup.ParentRegulator = foundRegulator;
                                }
                                else if (foundRegulator != pressureGroup.ParentRegulator)
                                {
                                    //the found regulator is not the same as the one already in the group
                                    throw new ArgumentException(string.Format("Chip inlet {0} does not share the same regulator as the group {1}", inlet.Name, pressureGroup.Name));
                                }

                                foundOne = true;
                                processed.Add(inlet);
                                break;
                            }
                            else if (currentDevice is SingleInputMultipleOutputPneumaticDevice)
                                currentDevice = (currentDevice as SingleInputMultipleOutputPneumaticDevice).ParentDevice;
                            else
                                break;
                        }

                        if (!foundOne)
                        {
                            throw new ArgumentException(string.Format("Chip inlet {0} does not connect to any regulators as the group {1} does", inlet.Name, pressureGroup.Name));
                        }
                    }
                }
            }

            // Same walk as the pressure pass, but the target is the nearest upstream
            // ThreeWayValve, stored as the group's ParentValve.
            processed.Clear();
            foreach (ChipInletGroup currentGroup in chipCarrier.Chip.Groups)
            {
                if (currentGroup is ChipInletValveGroup)
                {
                    ChipInletValveGroup groupGroup = currentGroup as ChipInletValveGroup;
                    foreach (ChipInlet inlet in currentGroup.Inlets)
                    {
                        if (processed.Contains(inlet))
                        {
                            throw new ArgumentException(string.Format("Chip inlet {0} is inside two valve groups", inlet.Name));
                        }

                        PneumaticDevice currentDevice = inlet;
                        ThreeWayValve foundValve = null;
                        bool foundOne = false;
                        currentDevice = inlet.ParentDevice;
                        while (currentDevice != null)
                        {
                            if (currentDevice is ThreeWayValve)
                            {
                                foundValve = currentDevice as ThreeWayValve;
                                if (groupGroup.ParentValve == null)
                                {
                                    //put the found valve in the group
                                    groupGroup.ParentValve = foundValve;
                                }
                                else if (foundValve != groupGroup.ParentValve)
                                {
                                    //the found valve is not the same as the one already in the group
                                    throw new ArgumentException(string.Format("Chip inlet {0} does not share the same valve as the group {1}", inlet.Name, groupGroup.Name));
                                }

                                foundOne = true;
                                processed.Add(inlet);
                                break;
                            }
                            else if (currentDevice is SingleInputMultipleOutputPneumaticDevice)
                                currentDevice = (currentDevice as SingleInputMultipleOutputPneumaticDevice).ParentDevice;
                            else
                                break;
                        }

                        if (!foundOne)
                        {
                            throw new ArgumentException(string.Format("Chip inlet {0} does not connect to any valves as the group {1} does", inlet.Name, groupGroup.Name));
                        }
                    }
                }
            }

            // Same walk again, with the nearest upstream IsolationValve stored as the group's
            // ParentIsolationValve.
            processed.Clear();
            foreach (ChipInletGroup currentGroup in chipCarrier.Chip.Groups)
            {
                if (currentGroup is ChipInletIsolationGroup)
                {
                    ChipInletIsolationGroup groupGroup = currentGroup as ChipInletIsolationGroup;
                    foreach (ChipInlet inlet in currentGroup.Inlets)
                    {
                        if (processed.Contains(inlet))
                        {
                            throw new ArgumentException(string.Format("Chip inlet {0} is inside two isolation groups", inlet.Name));
                        }

                        PneumaticDevice currentDevice = inlet;
                        IsolationValve foundValve = null;
                        bool foundOne = false;
                        currentDevice = inlet.ParentDevice;
                        while (currentDevice != null)
                        {
                            if (currentDevice is IsolationValve)
                            {
                                foundValve = currentDevice as IsolationValve;
                                if (groupGroup.ParentIsolationValve == null)
                                {
                                    //put the found isolation valve in the group
                                    groupGroup.ParentIsolationValve = foundValve;
                                }
                                else if (foundValve != groupGroup.ParentIsolationValve)
                                {
                                    //the found isolation valve is not the same as the one already in the group
                                    throw new ArgumentException(string.Format("Chip inlet {0} does not share the same isolation valve as the group {1}", inlet.Name, groupGroup.Name));
                                }

                                foundOne = true;
                                processed.Add(inlet);
                                break;
                            }
                            else if (currentDevice is SingleInputMultipleOutputPneumaticDevice)
                                currentDevice = (currentDevice as SingleInputMultipleOutputPneumaticDevice).ParentDevice;
                            else
                                break;
                        }

                        if (!foundOne)
                        {
                            throw new ArgumentException(string.Format("Chip inlet {0} does not connect to any isolation as the group {1} does", inlet.Name, groupGroup.Name));
                        }
                    }
                }
            }

            // Accumulator pass. Besides linking each group to its accumulator, it resolves once
            // per accumulator the three-way valve that drives its check valve actuator.
            processed.Clear();
            foreach (ChipInletGroup currentGroup in chipCarrier.Chip.Groups)
            {
                if (currentGroup is ChipInletAccumulatorGroup)
                {
                    ChipInletAccumulatorGroup groupGroup = currentGroup as ChipInletAccumulatorGroup;
                    foreach (ChipInlet inlet in currentGroup.Inlets)
                    {
                        if (processed.Contains(inlet))
                        {
                            throw new ArgumentException(string.Format("Chip inlet {0} is inside two accumulator groups", inlet.Name));
                        }

                        PneumaticDevice currentDevice = inlet;
                        CarrierAccumulator foundAccumulator = null;
                        bool foundOne = false;
                        currentDevice = inlet.ParentDevice;
                        while (currentDevice != null)
                        {
                            if (currentDevice is CarrierAccumulator)
                            {
                                foundAccumulator = currentDevice as CarrierAccumulator;
                                // Resolved only while unset, so an accumulator shared by several
                                // groups or inlets is walked once. The accumulator's parent must
                                // be a CheckValveActuatorPneumaticOutput. From its ActuatorParent
                                // the walk climbs multi-output devices to the first ThreeWayValve,
                                // and reaching no valve throws.
                                if (foundAccumulator.ParentCheckValveActuatorValve == null)
                                {
                                    //find the valve
                                    if (foundAccumulator.ParentDevice is CheckValveActuatorPneumaticOutput)
                                    {
                                        // The cast in the loop step always succeeds, because the
                                        // body breaks out for any device that is not a
                                        // SingleInputMultipleOutputPneumaticDevice before the step
                                        // runs.
                                        for (PneumaticDevice actuatorParent = (foundAccumulator.ParentDevice as CheckValveActuatorPneumaticOutput).ActuatorParent; actuatorParent != null; actuatorParent = (actuatorParent as SingleInputMultipleOutputPneumaticDevice).ParentDevice)
                                        {
                                            if (actuatorParent is ThreeWayValve)
                                            {
                                                foundAccumulator.ParentCheckValveActuatorValve = actuatorParent as ThreeWayValve;
                                                break;
                                            }
                                            else if (!(actuatorParent is SingleInputMultipleOutputPneumaticDevice))
                                                break;
                                        }
                                        if (foundAccumulator.ParentCheckValveActuatorValve == null)
                                        {
                                            throw new ArgumentException(string.Format("Check valve actuator {0} is not connected to a valve and cannot be actuated", foundAccumulator.ParentDevice.Name));
                                        }
                                    }
                                    else
                                        throw new ArgumentException(string.Format("Carrier accumulator {0} is not mated with a check valve actuator", foundAccumulator.Name));
                                }
                                
                                if (groupGroup.ParentAccumulator == null)
                                {
                                    //put the found accumulator in the group
                                    groupGroup.ParentAccumulator = foundAccumulator;
                                }
                                else if (foundAccumulator != groupGroup.ParentAccumulator)
                                {
                                    //the found accumulator is not the same as the one already in the group
                                    throw new ArgumentException(string.Format("Chip inlet {0} does not share the same accumulator as the group {1}", inlet.Name, groupGroup.Name));
                                }

                                foundOne = true;
                                processed.Add(inlet);
                                break;
                            }
                            else if (currentDevice is SingleInputMultipleOutputPneumaticDevice)
                                currentDevice = (currentDevice as SingleInputMultipleOutputPneumaticDevice).ParentDevice;
                            else
                                break;
                        }

                        if (!foundOne)
                        {
                            throw new ArgumentException(string.Format("Chip inlet {0} does not connect to any accumulators as the group {1} does", inlet.Name, groupGroup.Name));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies into each state of dest from the src state of the same device. Every key in dest
        /// must exist in src, otherwise the indexer throws.
        /// </summary>
        private void CopyStates(Dictionary<PneumaticDevice, PneumaticDeviceState> src, Dictionary<PneumaticDevice, PneumaticDeviceState> dest)
        {
            foreach (KeyValuePair<PneumaticDevice, PneumaticDeviceState> pair in dest)
                pair.Value.CopyState(src[pair.Key]);
        }

        /// <summary>
        /// Stores the status first, then checks it only while monitoring is on. With pumps, a
        /// compressor reported running for 90 s or more since its first running report raises
        /// CompressorTimeout; reports at 0, 30, 60 and 95 s fire at 95. Any stopped report resets
        /// the timer. Without pumps, a tank pressure below 75 or above 95 raises
        /// ExternalAirPressureOutOfRange, while 75 and 95 pass.
        /// </summary>
        public void UpdateStatus(PneumaticModuleStatus newStatus)
        {
            lastStatus = newStatus;            

            if(isStatusMonitored)
            {
                if (!nopump)
                {
                    if (newStatus.IsCompressorRunning)
                    {
                        if (lastTimeCompressorActived == DateTime.MinValue) lastTimeCompressorActived = DateTime.Now;
                        if ((DateTime.Now - lastTimeCompressorActived).TotalSeconds >= 90.0)
                        {
                            // Monitoring is turned off before reporting, so the error fires once
                            // and stays off until IsStatusMonitored is set true again.
                            isStatusMonitored = false;
                            lastError = new ErrorDescription() { Exception = new CompressorTimeoutException(), Code = (int)ErrorCode.CompressorTimeout };
                            Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                            OnEventTriggered(new PneumaticModuleEventArgs { Description = "Pneumatics major error", Type = PneumaticModuleEvents.MajorError, Error = lastError });
                            State = PneumaticModuleStates.MajorError;
                        }
                    }
                    else
                        lastTimeCompressorActived = DateTime.MinValue;  
                }
                else
                {


                    // The bounds are inclusive on both ends. For example 74.9 and 95.1 raise the
                    // error, while 75 and 95 do not.
                    if ((newStatus.TankPressure < 75) || (newStatus.TankPressure > 95))
                    {
                        isStatusMonitored = false;
                        lastError = new ErrorDescription() { Exception = new ExternalAirPressureOutOfRangeException(), Code = (int)ErrorCode.ExternalAirPressureOutOfRange };
                        Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                        OnEventTriggered(new PneumaticModuleEventArgs { Description = "Pneumatics major error", Type = PneumaticModuleEvents.MajorError, Error = lastError });
                        State = PneumaticModuleStates.MajorError;
                    }
                }
            }
        }

        /// <summary>
        /// Defaults to false, so UpdateStatus only stores statuses until a caller enables
        /// monitoring.
        /// </summary>
        private bool isStatusMonitored;
        public bool IsStatusMonitored
        {
            get { return isStatusMonitored; }
            set { isStatusMonitored = value; }
        }

        /// <summary>
        /// The last status passed to UpdateStatus, or an empty PneumaticModuleStatus before the
        /// first call.
        /// </summary>
        public PneumaticModuleStatus Status
        {
            get { return lastStatus; }
        }
        
    }
}
