/*
 * Drives a sample loader through one IGen2Device: boot, loading a chip carrier with vacuum
 * hold-down and camera checks, raising and lowering the anvil, and ejecting. Whether an interface
 * plate is inside is kept both in fields and in a record file. LoadInterfacePlateState reads the
 * file back at boot and before the plate checks of TryLoad, TryLoadDown and TryRetract.
 * SaveInterfacePlateState rewrites it whenever a plate is registered or released. Vacuum
 * thresholds are derived from measured atmospheric pressure and shared by TryLoad and
 * UpdateStatus; UpdateStatus also turns over-temperature status bytes into major errors.
 */
using System;
using System.Linq;
using System.Threading;
using System.IO;
using Gen2Core;
using FirmwareInterface;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace Gen2Instrument
{
    /// <summary>
    /// Concrete loader for IGen2Device hardware. The camera reader, vacuum timing and plate record
    /// file belong to this class, while fields such as isLoaded, lastError, lastBarcode and
    /// storedInterfacePlateType are used here but declared in the base class.
    /// </summary>
    public class Gen2LoaderModule : Gen2LoaderModuleBase
    {
        #region Fields

        /// <summary>
        /// Every motor, valve, sensor and scanner command in this class goes through this device;
        /// its LastShuttleState and LastAnvilState are read after the commands that refresh them.
        /// </summary>
        private IGen2Device board;

        /// <summary>
        /// Get the camera reader.
        /// </summary>
        private CameraReader cameraReader;
        /// <summary>
        /// Exposes the reader built in the constructor; TryBoot replaces it with a new one if the
        /// field has become null.
        /// </summary>
        public CameraReader CameraReader { get { return cameraReader; } }

        /// <summary>
        /// Atmospheric pressure in psi; 14.6 only stands until ComputeVacuumThresholds measures it.
        /// </summary>
        private double atmosphericPressure = 14.6;
        /// <summary>
        /// Vacuum a load must reach, in psi, with success meaning a reading below it; the initial 0
        /// marks thresholds as not yet computed, and TryLoad then computes them before opening the
        /// valve.
        /// </summary>
        private double vacuumThresholdLoad = 0;
        /// <summary>
        /// The existence of this file records that an interface plate is inside; its first line
        /// holds the plate type name.
        /// </summary>
        private string InterfacePlateRecordFile = @"C:\Data\Configuration\HasInterfacePlate.txt";
        /// <summary>
        /// Lock shared by LoadInterfacePlateState and SaveInterfacePlateState, so reading and
        /// rewriting the record file within this instance never overlap.
        /// </summary>
        private object fileAccess = new object();

        /// <summary>
        /// Time of the latest status with vacuum off; MinValue means none has been seen yet, so the
        /// 10 s settling grace in UpdateStatus already counts as over the first time vacuum is seen
        /// on.
        /// </summary>
        private DateTime lastVacuumEnabled = DateTime.MinValue;
        /// <summary>
        /// Start of the current stretch without a vacuum error; MaxValue makes the elapsed time
        /// negative, so no vacuum error can be raised until a good reading or the grace period sets
        /// a real time.
        /// </summary>
        private DateTime vacuumNoErrorSince = DateTime.MaxValue;

        #endregion

        /// <summary>
        /// Construct a new Gen2LoaderModule and initialize it.
        /// </summary>
        public Gen2LoaderModule(IGen2Device board)
        {
            // Kept for every later hardware call; the camera reader below is built on the same
            // device.
            this.board = board;

            // Setup the camera reader
            cameraReader = new CameraReader(board);
        }

        #region Load/Unload functions

        /// <summary>
        /// Records error code 40 with a missing-barcode exception and raises a LoadError event.
        /// Unlike NotSupportedBarcode, it leaves isLoaded and State as they are; it always returns
        /// true.
        /// </summary>
        public override bool NotAbleToReadBarcode()
        {
            lastError = new ErrorDescription
            {
                Exception = new MissingBarcodeLoadException(),
                Code = 40
            };
            OnEventTriggered(new LoaderModuleEventArgs
            {
                Description = "No barcode reader",
                Type = LoaderModuleEvents.LoadError,
                Error = lastError
            });
            return true;
        }

        public override bool NotSupportedBarcode()
        {
            // The chip is marked not loaded before the event fires, so handlers already see the
            // loader unloaded; the exception and message pair lastBarcode with the stored plate
            // type.
            isLoaded = false;
            lastError = new ErrorDescription
            {
                Exception = new NotSupportedBarcodeLoadException(
                    lastBarcode,
                    storedInterfacePlateType.ToString()),
                Code = 40
            };
            OnEventTriggered(new LoaderModuleEventArgs
            {
                Description = string.Format(
                    "Barcode {0} is not supported with {1} interface plate",
                    lastBarcode,
                    storedInterfacePlateType.ToString()),
                Type = LoaderModuleEvents.LoadError,
                Error = lastError
            });
            // The same barcode and plate pairing goes to the log as well as to the event.
            Gen2Container.CurrentLog.Write(string.Format("Not supported chip barcode {0} with {1} " + 
                "interface plate", lastBarcode, storedInterfacePlateType.ToString()));
            // The state becomes Unknown rather than an error state; the method returns true in
            // every case.
            State = LoaderModuleStates.Unknown;
            return true;
        }

        /// <summary>
        /// Power-up the loader.
        /// </summary>
        public override void TryBoot(BootModuleActivity activity)
        {
            // Boot order: restore the plate record, load camera settings, query firmware,
            // pressurize regulator 0 to 40, close the vacuum valve, lower the anvil, close the
            // shuttle, measure vacuum thresholds and start a plate scan. Progress goes to 25, 50
            // and then 100. Reading the record first gives storedInterfacePlateType a value before
            // anything else runs.
            LoadInterfacePlateState();

            //Ensure instance is not null after sneaky Device Manager IO manipulation
            if (cameraReader == null)
            {
                //Setup the camera reader
                cameraReader = new CameraReader(board);
            }

            cameraReader.LoadSettings(null);

            //Hack to speed-up the boot
            Thread.Sleep(500);

            //Get firmware version
            board.GetVersion();
            activity.Progress = 25;

            //Start by pressurizing the regulator to be ready at any time
            board.SetRegulator(0, 40);
            // The valve is closed before the anvil moves; ComputeVacuumThresholds closes it again
            // itself before measuring.
            board.SetVacuum(false);
            board.LowerAnvil();
            activity.Progress = 50;

            // uiAlwaysKeepDoorOpen decides whether the door stays open; isFullyEjected then
            // follows the shuttle state the board recorded for this move.
            board.CloseShuttle(uiAlwaysKeepDoorOpen);
            isFullyEjected = (board.LastShuttleState == ShuttleStates.Opened);

            // Runs with the shuttle closed and takes at least two seconds, longer while readings
            // drift; if it throws, boot stops before the plate scan and the final progress.
            ComputeVacuumThresholds();
            // Only starts a scan; nothing here waits for it or reads its result.
            board.ScanInterfacePlate();
            activity.Progress = 100;
            activity.Title = "Loader Initialized";
        }

        /// <summary>
        /// Compute Vacuum thresholds depending on Altitude.
        /// </summary>
        private void ComputeVacuumThresholds()
        {
            // Measure Atmospheric pressure.
            board.SetVacuum(false);

            // To ensure we don't get fooled by vacuum hoses connected
            // significantly lowering atmospheric pressure, wait until
            // 2 consecutive measurements agree.
            Thread.Sleep(1000);
            // Two readings one second apart with the valve closed. The loop below slides this pair
            // forward every 3 s until two consecutive readings differ by less than 0.5 psi.
            double firstReading = board.ReadVacuumPressure();

            Thread.Sleep(1000);
            double secondReading = board.ReadVacuumPressure();

            // Compute Atmospheric pressure and vacuum thresholds.
            int maxTimeSec = 60000; // NO TIMEOUT!
            // The limit is compared against TotalSeconds, so the loop gives up only after 60000
            // seconds; otherwise it runs until the readings settle.
            DateTime start = DateTime.Now;
            TimeSpan elapsedTime = TimeSpan.Zero;

            // Example: readings of 13.9 then 14.5 differ by 0.6, so the loop waits and reads
            // again; 14.5 then 14.6 differ by 0.1, and it stops.
            while ((Math.Abs(secondReading - firstReading) >= 0.5) && (elapsedTime.TotalSeconds < maxTimeSec))
            {
                Thread.Sleep(3000);

                // Shifting keeps just the last two readings, so agreement is always judged between
                // consecutive samples.
                firstReading = secondReading;
                secondReading = board.ReadVacuumPressure();
                elapsedTime = DateTime.Now - start;
            }
            // Reached only if the readings never agreed in time; the exception leaves
            // atmosphericPressure and both thresholds at their earlier values.
            if (elapsedTime.TotalSeconds >= maxTimeSec)
            {
                Gen2Container.CurrentLog.Write(
                    "Calculate Vacuum Thresholds: Unable to find stable atmospheric pressure", "Error");
                throw new Exception("Loader compute vacuum threshold failed");
            }

            else
            {
                // A third reading, taken after the pair agreed, is the one stored.
                atmosphericPressure = board.ReadVacuumPressure(); // in psi
                // Linear estimate with 14.7 psi as sea level: 14.6 psi gives -662.61 × (-0.1) ≈
                // 66.3 m, and lower pressure means higher altitude.
                locationAltitude = -662.61 * (atmosphericPressure - 14.7); // in meters
                // The monitoring threshold falls 0.001 psi per metre: at 66.3 m it is 7.56 - 0.066
                // ≈ 7.494 psi. UpdateStatus flags readings above it.
                vacuumThreshold = (-0.001 * locationAltitude) + 7.56; // in psi
                // The load threshold sits 0.6 psi below the monitoring one, about 6.894 psi at
                // 66.3 m, so a load must reach a stronger vacuum than monitoring later requires.
                vacuumThresholdLoad = (-0.001 * locationAltitude) + 6.96; //in psi

                // Logs all four derived values, which helps when a site's loads fail on vacuum.
                Gen2Container.CurrentLog.Write(string.Format(
                    "Calculate Vacuum Thresholds: AtmosphericPressure={0} psi , Altitude= {1} m, " +
                    "VacuumThresholdLoad= {2} psi, VacuumThresholdMonitor= {3} psi",
                    atmosphericPressure, locationAltitude, vacuumThresholdLoad, vacuumThreshold), "Usage");
            }
        }

        /// <summary>
        /// Decodes the over-temperature byte: 0xff means checks are disabled, and a clear 0x10 bit
        /// means no fault. Otherwise the tests run in a fixed order, and only the first match is
        /// reported: heater NTC missing (0x08 clear, code 52), TEC NTC missing (0x02 clear, code
        /// 53), heater over temperature (0x04 set, code 50), then TEC over temperature (0x01 set,
        /// code 51). Example: 0x1A passes every test, while 0x1E fails the heater test with code
        /// 50.
        /// </summary>
        private void CheckOverTempStatus(byte status)
        {
            // if not enabled
            if (status == 0xff)
            {
                return;
            }

            // if good (bit 5 = 0), just return
            if ((status & 0x10) == 0)
            {
                return;
            }

            // if Heater NTC not present
            if ((status & 0x08) == 0)
            {
                // Switching monitoring off makes UpdateStatus skip all later vacuum and
                // temperature checks, so this major error is raised once rather than on every
                // status update.
                IsStatusMonitored = false;
                lastError = new ErrorDescription
                {
                    Code = 52,
                    Exception = new HeaterNTCNotPresentException(status)
                };
                // Each error path logs, raises a MajorError event and then sets State to
                // MajorError, in that order.
                Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                OnEventTriggered(new LoaderModuleEventArgs
                {
                    Description = string.Format("Heater NTC thermistor is not present. Status=0x{0:x2}", status),
                    Type = LoaderModuleEvents.MajorError,
                    Error = lastError
                });
                State = LoaderModuleStates.MajorError;
                return;
            }

            // if TEC NTC not present
            if ((status & 0x02) == 0)
            {
                IsStatusMonitored = false;
                lastError = new ErrorDescription
                {
                    Code = 53,
                    Exception = new TECNTCNotPresentException(status)
                };
                Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                OnEventTriggered(new LoaderModuleEventArgs
                {
                    Description = string.Format("TEC NTC thermistor is not present. Status=0x{0:x2}", status),
                    Type = LoaderModuleEvents.MajorError,
                    Error = lastError
                });
                State = LoaderModuleStates.MajorError;
                return;
            }

            // The over-temperature bits are tested only after both thermistors are known to be
            // present.
            if ((status & 0x04) > 0) // heater over temperature
            {
                IsStatusMonitored = false;
                lastError = new ErrorDescription
                {
                    Code = 50,
                    Exception = new HeaterOverTemperatureException(status)
                };
                Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                OnEventTriggered(new LoaderModuleEventArgs
                {
                    Description = string.Format("Heater is over temperature. Status=0x{0:x2}", status),
                    Type = LoaderModuleEvents.MajorError,
                    Error = lastError
                });
                State = LoaderModuleStates.MajorError;
                return;
            }

            if ((status & 0x01) > 0) // TEC over temperature
            {
                IsStatusMonitored = false;
                lastError = new ErrorDescription
                {
                    Code = 51,
                    Exception = new TECOverTemperatureException(status)
                };
                Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                OnEventTriggered(new LoaderModuleEventArgs
                {
                    Description = string.Format("TEC is over temperature. Status=0x{0:x2}", status),
                    Type = LoaderModuleEvents.MajorError,
                    Error = lastError
                });
                State = LoaderModuleStates.MajorError;
                return;
            }
        }

        public override void UpdateStatus(LoaderModuleStatus newStatus)
        {
            // The base class handles the status first; the checks below run only while
            // IsStatusMonitored is true.
            base.UpdateStatus(newStatus);

            // If status monitoring is currently active, check status, otherwise no checks are performed
            if (IsStatusMonitored)
            {
                if (newStatus.IsVacuumEnabled)
                {
                    // Check for Vacuum errors if Vacuum is enabled and wait at least 10 seconds.
                    TimeSpan ts = DateTime.Now - lastVacuumEnabled;
                    // Vacuum is judged only once more than 10 s have passed since the last status
                    // with the valve off, which gives the vacuum time to build.
                    if (ts.TotalSeconds > 10)
                    {
                        // Sanitize the vacuum reading to beware of vacuum leak, typically when
                        // a lens dry box spring clip gets stuck on a tube. If vacuum threshold
                        // not satisfied continuously for at least 5 seconds, report the error.
                        if (newStatus.VacuumPressure > this.vacuumThreshold)
                        {
                            // An out-of-range reading raises an error only after more than 5 s
                            // since the last good reading or the last report. Example: good at
                            // t=0, bad at t=2, 4 and 6 gives an error at t=6. The window then
                            // restarts, so a lasting leak is reported about every 5 s.
                            if ((DateTime.Now - this.vacuumNoErrorSince).TotalSeconds > 5)
                            {
                                OnVacuumError(newStatus.VacuumPressure);
                                this.vacuumNoErrorSince = DateTime.Now;
                            }
                        }
                        else
                        {
                            this.vacuumNoErrorSince = DateTime.Now;
                        }
                    }
                    else
                    {
                        // During the grace period the no-error window keeps restarting, so the 5 s
                        // count begins only after settling.
                        this.vacuumNoErrorSince = DateTime.Now;
                    }
                }
                else
                {
                    // Each vacuum-off status moves this time forward, so the 10 s grace starts
                    // again when the valve next opens.
                    lastVacuumEnabled = DateTime.Now;
                }

                // Check for heater/TEC errors if supported
                CheckOverTempStatus(newStatus.OverTempStatus);
            }
        }

        /// <summary>
        /// Load the chip.
        /// </summary>
        /// <param name="skipVacuum">skip Vacuum</param>
        /// <param name="skipOrientation">skip Orientation</param>
        public override void TryLoad(
            bool skipVacuum = false,
            bool skipOrientation = false,
            bool skipInterface = false,
            bool keepDoorOpen = false)
        {
            // Get chip present state
            board.GetSwitchStates();
            // Switch states are refreshed first so that LastShuttleState and LastAnvilState below
            // match the hardware. Skipping plate checks also skips reloading the record file, so
            // the plate state already in memory is used.
            isFullyEjected = (board.LastShuttleState == ShuttleStates.Opened);

            if (!skipInterface)
            {
                LoadInterfacePlateState();
            }

            // Check stored interface plate type vs IP sensor
            if (board.LastAnvilState != default(AnvilStates) && !skipInterface)
            {
                // Before closing, the scan is compared with the record. A plate seen while one is
                // recorded inside means two plates (conflict); an unknown type is unsupported;
                // digital input 8 set means misplaced; no plate seen and none recorded means
                // missing. These checks run only when the anvil state is not the enum default.
                InterfacePlateFlags scanned = CheckInterfacePlateType();
                if (scanned != InterfacePlateFlags.NotPresent)
                {
                    if (hasInterfacePlateInside)
                    {
                        throw new InterfacePlateConflictShuttleException();
                    }
                    else
                    {
                        if (scanned == InterfacePlateFlags.TypeNotKnown)
                        {
                            throw new NotSupportedInterfacePlateException();    // IP type not known, device is not backward compatible.
                        }
                        else
                        {
                            if (board.ReadDI(8))
                            {
                                throw new InterfacePlateIncorrectPlacementException();
                            }
                        }
                    }
                }
                else
                {
                    if (!hasInterfacePlateInside)
                    {
                        throw new InterfacePlateMissingException();
                    }
                }
            }

            // Open the valve
            if (!skipVacuum)
            {
                // 0 is still the initial value, so the thresholds are measured here if TryBoot has
                // not done so.
                if (this.vacuumThresholdLoad == 0)
                {
                    ComputeVacuumThresholds();
                }

                board.SetVacuum(true);

                // Check that vacuum is enough.
                int loopIndex = 0;
                double vacuumReading = 0;

                // Polls every 500 ms, and success needs a reading below vacuumThresholdLoad.
                // Reading 13 is the last chance: loopIndex 13 exceeds 12, so failure comes after
                // about 6.5 s.
                while (true)
                {
                    ++loopIndex; //iterate through loop
                    Thread.Sleep(500);
                    vacuumReading = board.ReadVacuumPressure();

                    if (vacuumReading < this.vacuumThresholdLoad)
                    {
                        break;
                    }

                    if (loopIndex > 12)
                    {
                        // On failure the valve is closed and the carrier is marked off and
                        // unloaded before the exception is thrown.
                        board.SetVacuum(false);

                        // Mark board as not loaded if vacuum is not enough.
                        isLoaded = false;
                        CarrierLoadState = CarrierLoadStates.Off;

                        Gen2Container.CurrentLog.Write(string.Format(
                            "Insufficient Vacuum. LastReading={0}psi, threshold={1}",
                            vacuumReading, this.vacuumThresholdLoad), "Error");
                        throw new CarrierVacuumLoadException();
                    }
                }
            }

            // Close shuttle
            if (uiAlwaysKeepDoorOpen)
            {
                // The UI setting can only force the door to stay open; it never overrides a
                // caller's true.
                keepDoorOpen = true;
            }

            board.CloseShuttle(keepDoorOpen);

            // Check stored interface plate type vs IP sensor when shuttle inserted
            if (board.LastAnvilState != default(AnvilStates) && !skipInterface)
            {
                // The same scan is repeated with the shuttle closed. A newly seen plate of known
                // type becomes storedInterfacePlateType, but hasInterfacePlateInside and the
                // record file stay unchanged; TryRaise registers the plate.
                InterfacePlateFlags scanned = CheckInterfacePlateType();
                if (scanned != InterfacePlateFlags.NotPresent)
                {
                    if (hasInterfacePlateInside)
                    {
                        throw new InterfacePlateConflictShuttleException();
                    }
                    else
                    {
                        if (scanned == InterfacePlateFlags.TypeNotKnown)
                        {
                            throw new NotSupportedInterfacePlateException(); // IP type not known, device is not backward compatible.
                        }
                        else
                        {
                            storedInterfacePlateType = scanned;
                        }
                    }
                }
            }

            // ipSkip
            if (skipInterface)
            {
                // With plate checks skipped, a missing or unknown stored type is replaced by
                // DefaultInterfacePlate.
                if ((storedInterfacePlateType == InterfacePlateFlags.NotPresent)
                    || (storedInterfacePlateType == InterfacePlateFlags.TypeNotKnown))
                {
                    storedInterfacePlateType = this.DefaultInterfacePlate;
                }
            }

            // New getSwitchState() call necessary since bit mapping differs between boards
            isFullyEjected = (board.LastShuttleState == ShuttleStates.Opened);

            // Send the move command and retrieve result
            string chipBarcode = null;
            // Orientation starts true, so when a barcode is already known the camera is not read
            // and the carrier counts as correctly oriented.
            bool? orientation = true;
            if (string.IsNullOrEmpty(LastBarcode))
            {
                int? interfacePlate = null;
                // The plate value reported by the camera is discarded here.
                cameraReader.Read(out chipBarcode, out orientation, out interfacePlate);
            }

            // Save the barcode
            if (chipBarcode != null)
            {
                // A null read keeps any earlier barcode.
                LastBarcode = chipBarcode;
            }

            // Process Chip presence
            if (!skipOrientation)
            {
                // A null orientation from the camera means no carrier was seen (Off);
                // skipOrientation forces CorrectOrientation regardless.
                if (orientation != null)
                {
                    CarrierLoadState = ((bool)orientation ? CarrierLoadStates.CorrectOrientation : CarrierLoadStates.WrongOrientation);
                }
                else
                {
                    CarrierLoadState = CarrierLoadStates.Off;
                }
            }
            else
            {
                CarrierLoadState = CarrierLoadStates.CorrectOrientation;
            }

            // The carrier counts as loaded only with correct orientation and a barcode. Otherwise
            // the first matching reason is thrown: wrong orientation, then no carrier, then
            // missing barcode.
            if ((carrierLoadState == CarrierLoadStates.CorrectOrientation) && (LastBarcode != null))
            {
                isLoaded = true;
                return;
            }
            else
            {
                isLoaded = false;

                // Throw the proper exception
                if (carrierLoadState == CarrierLoadStates.WrongOrientation)
                {
                    throw new CarrierOrientationLoadException();
                }
                else if (carrierLoadState == CarrierLoadStates.Off)
                {
                    throw new CarrierPresenceLoadException();
                }
                else if (LastBarcode == null)
                {
                    throw new MissingBarcodeLoadException();
                }
                return;
            }
        }

        /// <summary>
        /// Only LowerAnvilException becomes a false result with code 38; any other exception
        /// propagates.
        /// </summary>
        public override bool TryLower()
        {
            try
            {
                board.LowerAnvil();
                return true;
            }
            catch (LowerAnvilException e)
            {
                lastError = new ErrorDescription
                {
                    Exception = e,
                    Code = 38
                };
                Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                return false;
            }
        }

        public override bool TryLowerWithInterfacePlate()
        {
            try
            {
                // If Gen2, ascend opposite side if anvil and eject
                bool thereIsIP = true;
                // AXMX as the stored type asks the board to lower without expecting a plate.
                if (StoredInterfacePlateType == InterfacePlateFlags.AXMX)
                {
                    thereIsIP = false; // AXMX in Shuttle means no IP presence requested
                }

                board.LowerAnvil(true, thereIsIP);

                // Unregister the old IP type, will be registered again when detected
                hasInterfacePlateInside = false;
                // The plate is released in memory and on disk, so the next scan can register
                // whichever plate shows up.
                SaveInterfacePlateState();

                return true;
            }
            catch (LowerAnvilException e)
            {
                lastError = new ErrorDescription
                {
                    Exception = e,
                    Code = 38
                };
                Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                return false;
            }
        }

        /// <summary>
        /// Raise the chip.
        /// </summary>
        public override bool TryRaise()
        {
            // if we are skipping the pressure just return, the pressure valve never opened anyway
            if (SkipPressure)
            {
                // With SkipPressure set, nothing moves and success is reported.
                return true;
            }

            // Raise the anvil
            try
            {
                // A plate is registered only when plate checks are not skipped and the anvil is
                // currently lowered. Registration marks it inside, stores the scanned type and
                // writes the record file, all before the anvil rises.
                if (!skipInterfacePlate)
                {
                    board.GetSwitchStates();
                    if (board.LastAnvilState == AnvilStates.Lowered)
                    {
                        InterfacePlateFlags scanned = this.CheckInterfacePlateType();
                        if (scanned != InterfacePlateFlags.NotPresent)
                        {
                            // When it reaches here it means IP is NO1_NO2(the other <-> PageTest), 
                            // if box already has one IP inside, it means the shuttle delivers two IPs
                            if (hasInterfacePlateInside)
                            {
                                throw new InterfacePlateConflictShuttleException();
                            }
                            else
                            {
                                if (scanned == InterfacePlateFlags.TypeNotKnown)
                                {
                                    throw new NotSupportedInterfacePlateException(); // IP type not known, device is not backward compatible
                                }
                                else
                                {
                                    hasInterfacePlateInside = true;
                                    storedInterfacePlateType = scanned;
                                    SaveInterfacePlateState();
                                }
                            }
                        }
                    }
                }

                board.RaiseAnvil();
                return true;
            }
            catch (Exception e)
            {
                // Every exception, including the conflict and unsupported-type ones thrown above,
                // becomes lastError with code 36 and a false result; when one is thrown above, the
                // anvil is not raised.
                lastError = new ErrorDescription
                {
                    Exception = e,
                    Code = 36
                };
                Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                return false;
            }
        }

        public override void TrySetClampPressure(double chipCarrierClampPressure)
        {
            // Passes the pressure straight to the positive clamp regulator, with no range check
            // here.
            board.SetRegulator(RegulatorRotaryValveSource.PositiveClamp, chipCarrierClampPressure);
        }

        #endregion

        #region Other functions

        public override void Read(out string barcode, out bool? orientation, out int? interfacePlate)
        {
            // Reads the camera directly, without changing any loader state.
            cameraReader.Read(out barcode, out orientation, out interfacePlate);
        }

        /// <summary>
        /// Restores plate state from the record file. The file's existence alone sets
        /// hasInterfacePlateInside, and its first line is matched case-insensitively against the
        /// InterfacePlateFlags names. If nothing matches, including an empty file whose first line
        /// is null, storedInterfacePlateType keeps its previous value while the plate still counts
        /// as inside.
        /// </summary>
        public void LoadInterfacePlateState()
        {
            lock (fileAccess)
            {
                hasInterfacePlateInside = File.Exists(InterfacePlateRecordFile);
                if (hasInterfacePlateInside)
                {
                    using (StreamReader reader = new StreamReader(InterfacePlateRecordFile))
                    {
                        string ipTypeName = reader.ReadLine();
                        foreach (InterfacePlateFlags type in Enum.GetValues(typeof(InterfacePlateFlags))
                            .Cast<InterfacePlateFlags>())
                        {
                            if (string.Compare(ipTypeName, type.ToString(), true) == 0)
                            {
                                storedInterfacePlateType = type;
                                break;
                            }
                        }

                        reader.Close();
                    }
                }
                else
                {
                    // No file means no plate, so the type resets to NotPresent.
                    storedInterfacePlateType = InterfacePlateFlags.NotPresent;
                }
            }
        }

        public void ClearInterfacePlateState()
        {
            // Releases the plate in memory; SaveInterfacePlateState then deletes the file and
            // resets the type.
            hasInterfacePlateInside = false;
            SaveInterfacePlateState();
        }

        public void SaveInterfacePlateState()
        {
            lock (fileAccess)
            {
                // With a plate inside, the file is overwritten with the current type name;
                // otherwise it is deleted and the type reset to NotPresent. Either way the result
                // matches what LoadInterfacePlateState will read back.
                if (hasInterfacePlateInside)
                {
                    using (StreamWriter writer = new StreamWriter(InterfacePlateRecordFile, false))
                    {
                        writer.WriteLine(StoredInterfacePlateType.ToString());
                        writer.Flush();
                        writer.Close();
                    }
                }
                else
                {
                    File.Delete(InterfacePlateRecordFile);
                    storedInterfacePlateType = InterfacePlateFlags.NotPresent;
                }
            }
        }

        public override InterfacePlateFlags CheckInterfacePlateType()
        {
            // This default is overwritten in both branches, so TypeNotKnown comes back only if a
            // detected type code has that value.
            InterfacePlateFlags interfacePlateType = InterfacePlateFlags.TypeNotKnown;

            try
            {
                board.ScanInterfacePlate();

                // Without type detection, the single IP bit maps to C1 or NotPresent. With
                // detection, the IPType bits are cast straight to InterfacePlateFlags, so their
                // numeric values must match the enum.
                if (!supportIPTypeDetection) // Only one InterfacePlate type is supported, return it or NP
                {
                    ShuttleBoardFlags shuttleFlags;
                    // Boards without scan-done support get no wait, and the flags are read at
                    // once.
                    if (board.IsShuttleBoardSupportIPDetection())
                    {
                        Thread.Sleep(500); // Give time for the scan to complete
                        shuttleFlags = board.GetShuttleBoardFlags();
                        DateTime start = DateTime.Now;
                        // Waits 500 ms, then polls every 500 ms until ScanDone is set or 2 s have
                        // passed, so up to about 2.5 s pass before the timeout exception.
                        while ((shuttleFlags & ShuttleBoardFlags.ScanDone) == 0
                            && (DateTime.Now - start).TotalSeconds < 2)
                        {
                            Thread.Sleep(500); // Give time for the scan to complete
                            shuttleFlags = board.GetShuttleBoardFlags();
                        }

                        if ((shuttleFlags & ShuttleBoardFlags.ScanDone) == 0)
                        {
                            throw new Exception("Interface Plate Scan Done time out");
                        }
                    }

                    // The flags are read once more after the wait, and only the IP bit decides the
                    // result.
                    shuttleFlags = board.GetShuttleBoardFlags();
                    byte isIPBit = (byte)((byte)shuttleFlags & (byte)ShuttleBoardFlags.IP);
                    if (isIPBit <= 0)
                    {
                        interfacePlateType = InterfacePlateFlags.NotPresent;
                    }
                    else
                    {
                        interfacePlateType = InterfacePlateFlags.C1;
                    }
                }
                else // if IP type detection supported, read it
                {

                    // Give time for the InterfacePlate scanning
                    Thread.Sleep(500);

                    ShuttleBoardFlags shuttleFlags = board.GetShuttleBoardFlags();

                    // Wait for the scanner to complete
                    DateTime start = DateTime.Now;
                    while (((shuttleFlags & ShuttleBoardFlags.ScanDone) == 0)
                        && ((DateTime.Now - start).TotalSeconds < 2))
                    {
                        Thread.Sleep(500);
                        shuttleFlags = board.GetShuttleBoardFlags();
                    }

                    if ((shuttleFlags & ShuttleBoardFlags.ScanDone) == 0)
                    {
                        throw new Exception("Interface Plate Scan Done time out");
                    }

                    // if IP present return IP type
                    byte ipType = (byte)((byte)shuttleFlags & (byte)ShuttleBoardFlags.IPType);
                    // Zero means no plate; any nonzero masked value is returned as the plate type.
                    if (ipType <= 0)
                    {
                        interfacePlateType = InterfacePlateFlags.NotPresent;
                    }
                    else
                    {
                        interfacePlateType = (InterfacePlateFlags)ipType;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return interfacePlateType;
        }

        public override void TryEject(bool withInterfacePlate = true)
        {
            //Restore the clamp pressure and set vacuum to false every time eject the shuttle
            board.SetRegulator(RegulatorRotaryValveSource.PositiveClamp, 40.0); // psi
            // The clamp regulator goes back to 40 psi and the vacuum off before any movement on
            // every eject.
            board.SetVacuum(false);

            // If Gen2, ascend opposite side if anvil and eject
            bool thereIsIP = true;

            if (StoredInterfacePlateType == InterfacePlateFlags.AXMX)
            {
                thereIsIP = false; // AXMX in carrier means no IP presence requested
            }

            board.LowerAnvil(withInterfacePlate, thereIsIP);
            // With withInterfacePlate false, the anvil lowers without releasing the plate and the
            // record file is kept.
            if (withInterfacePlate)
            {
                // Unregister the old IP type, will be registered again when detected
                hasInterfacePlateInside = false;
                SaveInterfacePlateState();
            }

            board.EjectShuttle();
            isFullyEjected = (board.LastShuttleState == ShuttleStates.Opened);

            // Mark the board disengaged and unloaded
            CarrierLoadState = CarrierLoadStates.Off;
            // Afterwards the carrier is off and unloaded and the barcode cleared, so the next
            // TryLoad reads the camera again.
            isLoaded = false;
            LastBarcode = null;
        }

        public override void TryLoadDown()
        {
            // Like the first half of TryLoad without vacuum: it reloads the record and applies the
            // same plate checks, but gated by skipInterfacePlate and storing an accepted scanned
            // type at once. It then closes the shuttle and always reads the camera. Orientation
            // sets carrierLoadState only; nothing is thrown for a missing or wrong carrier, and
            // isLoaded is left as it is.
            LoadInterfacePlateState();

            // Check stored interface plate type vs IP sensor
            if (board.LastAnvilState != default(AnvilStates) && !skipInterfacePlate)
            {
                InterfacePlateFlags scanned = this.CheckInterfacePlateType();
                if (scanned != InterfacePlateFlags.NotPresent)
                {
                    if (hasInterfacePlateInside)
                    {
                        throw new InterfacePlateConflictShuttleException();
                    }
                    else
                    {
                        if (scanned == InterfacePlateFlags.TypeNotKnown)
                        {
                            throw new NotSupportedInterfacePlateException(); // IP type not known, device is not backward compatible.
                        }
                        else
                        {
                            if (board.ReadDI(8))
                            {
                                throw new InterfacePlateIncorrectPlacementException();
                            }
                            else
                            {
                                storedInterfacePlateType = scanned;
                            }
                        }
                    }
                }
                else
                {
                    if (!hasInterfacePlateInside)
                    {
                        throw new InterfacePlateMissingException();
                    }
                }
            }

            // Close the shuttle
            board.CloseShuttle(uiAlwaysKeepDoorOpen);

            // New getSwitchState() call necessary since bit mapping differs between boards
            isFullyEjected = (board.LastShuttleState == ShuttleStates.Opened);

            // Send the move command and retrieve result
            string chipBarcode;
            bool? orientation = true;
            int? interfacePlate;
            cameraReader.Read(out chipBarcode, out orientation, out interfacePlate);

            if (chipBarcode != null)
            {
                this.LastBarcode = chipBarcode;
            }

            // A null orientation means no carrier seen, so the state becomes Off.
            if (orientation != null)
            {
                carrierLoadState = ((bool)orientation)
                    ? CarrierLoadStates.CorrectOrientation : CarrierLoadStates.WrongOrientation;
            }
            else
            {
                carrierLoadState = CarrierLoadStates.Off;
            }
        }

        public override void TryRetract()
        {
            // Same plate checks as TryLoadDown, except that seeing no plate at all is not an
            // error; it then sets the clamp to 40 psi and closes the shuttle without reading the
            // camera.
            LoadInterfacePlateState();

            // Check stored interface plate type vs IP sensor
            if (board.LastAnvilState != default(AnvilStates) && !skipInterfacePlate)
            {
                InterfacePlateFlags scanned = this.CheckInterfacePlateType();
                if (scanned != InterfacePlateFlags.NotPresent)
                {
                    if (hasInterfacePlateInside)
                    {
                        throw new InterfacePlateConflictShuttleException();
                    }
                    else
                    {
                        if (scanned == InterfacePlateFlags.TypeNotKnown)
                        {
                            throw new NotSupportedInterfacePlateException(); // FlagError.NotSupportedInterfacePlate
                        }
                        else
                        {
                            if (board.ReadDI(8))
                            {
                                throw new InterfacePlateIncorrectPlacementException();
                            }
                            else
                            {
                                storedInterfacePlateType = scanned;
                            }
                        }
                    }
                }
            }

            board.SetRegulator(RegulatorRotaryValveSource.PositiveClamp, 40); // psi
            board.CloseShuttle(uiAlwaysKeepDoorOpen);

            // New getSwitchState() call necessary since bit mapping differs between boards
            isFullyEjected = (board.LastShuttleState == ShuttleStates.Opened);
        }

        public override bool? TryVerifyCarrierOrientation()
        {
            // Always reports correct orientation; TryLoad judges orientation itself from the
            // camera.
            return true;
        }

        public override bool? TryVerifyCarrierPresence()
        {
            // Always reports a carrier as present.
            return true;
        }

        #endregion

    }
}
