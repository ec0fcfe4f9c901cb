/*
 * Records pressure, instrument-status, temperature and carrier-pressure samples to a binary file
 * and also builds in-memory graph items for display. Producers call the Append methods. These drop
 * data unless Start enabled that stream, and otherwise push it onto a per-stream concurrent queue.
 * A background thread started by Start drains the queues through Process and AppendItem, which
 * write each sample to the file and append it to its graph. While no new data arrives, the thread
 * repeats the last carrier and instrument states so those graphs keep advancing. Stop ends the
 * loop, waits for the final drain and file close, then disables every stream.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Gen2Core;
using Gen2Data;
using Gen2Instrument;
using Gen2UI;
using FirmwareInterface;

namespace Gen2Controller
{
    public class DataAcquisitionManager: ObservableObject
    {

        /// <summary>
        /// Latest instrument status and its wall-clock arrival time, read by ProcessThread to
        /// decide when to repeat the status; both are guarded by instrumentStatusLock.
        /// </summary>
        private TimestampedInstrumentStatus lastInstrumentStatus;
        private DateTime lastInstrumentStatusReceivedTime;
        /// <summary>
        /// The same pair for carrier pressures, guarded by carrierStatesLock.
        /// </summary>
        private TimestampedCarrierStates lastCarrierStates;
        private DateTime lastCarrierStatesReceivedTime;
        private TemperatureBoardConfiguration tempConfig;

        /// <summary>
        /// Each queue hands samples from Append callers to the processing thread; the queues are
        /// unbounded, so samples pile up while Process is not draining them.
        /// </summary>
        ConcurrentQueue<PressurePoint> pressurePointQueue = new ConcurrentQueue<PressurePoint>();
        public void AppendPressurePoint(PressurePoint p)
        {
            // Points arriving before Start or after Stop are discarded here rather than queued.
            if (!isRecordingPressure)
            {
                return;
            }

            pressurePointQueue.Enqueue(p);

        }        

        ConcurrentQueue<TimestampedInstrumentStatus> instrumentStatusQueue = new ConcurrentQueue<TimestampedInstrumentStatus>();
        /// <summary>
        /// Separate locks keep each last-state pair consistent with its queue against the repeat
        /// logic in ProcessThread.
        /// </summary>
        object instrumentStatusLock = new object();
        object carrierStatesLock = new object();

        public void AppendInstrumentStatus(TimeSpan timestamp, LoaderModuleStatus loaderStatus, ThermocyclerModuleStatus thermocyclerStatus, PneumaticModuleStatus pneumaticStatus)
        {

            if (!isRecordingInstrument)
            {
                return;
            }

            // The timestamp is stored as TimeSpan ticks, the same unit ProcessThread uses when it
            // adds elapsed time to a repeated status.
            var s = new TimestampedInstrumentStatus()
            {
                LoaderStatus = loaderStatus,
                PneumaticStatus = pneumaticStatus,
                ThermocyclerStatus = thermocyclerStatus,
                Tick = timestamp.Ticks
            };

            // Holding the lock across all three steps keeps ProcessThread from pairing one status
            // with another's arrival time while it decides whether to repeat it.
            lock (instrumentStatusLock)
            {
                lastInstrumentStatus = s;
                lastInstrumentStatusReceivedTime = DateTime.Now;
                instrumentStatusQueue.Enqueue(s);
            }
        }
        ConcurrentQueue<TimestampedCarrierStates> carrierStatesQueue = new ConcurrentQueue<TimestampedCarrierStates>();

        public void AppendPneumaticStates(TimeSpan timestamp, Dictionary<Gen2Instrument.PneumaticDevice, PneumaticDeviceState> states)
        {
            if (!isRecordingPneumaticStates)
            {
                return;
            }

            // One slot per configured carrier, placed at the index Start stored in carrierNames;
            // slots for carriers missing from states stay default entries with a null key.
            var s = new KeyValuePair<string, PressureState>[carrierNames.Count];


            int idx = -1;

            // Only accumulators and carrier inputs are kept; other device kinds and unconfigured
            // names are skipped. For example, with carriers [A, B] and states holding only B, the
            // result is [default, (B, pressure)].
            foreach (var kv in states)
            {
                if (kv.Key is CarrierAccumulator)
                {
                    var accState = kv.Value as CarrierAccumulatorState;
                    if (carrierNames.TryGetValue(kv.Key.Name, out idx))
                    {
                        s[idx] = new KeyValuePair<string, PressureState>(kv.Key.Name, accState.AccumulatedPressureState);
                    }
                }
                else if (kv.Key is CarrierInput)
                {
                    if (carrierNames.TryGetValue(kv.Key.Name, out idx))
                    {
                        s[idx] = new KeyValuePair<string, PressureState>(kv.Key.Name, (kv.Value as CarrierInputState).PressureState);
                    }
                }
            }

            var ss = new TimestampedCarrierStates()
            {
                Tick = timestamp.Ticks,
                CarrierPressures = s.ToArray()
            };

            // Same single-lock update as for instrument status, so a repeat never interleaves with
            // a fresh sample.
            lock (carrierStatesLock)
            {
                lastCarrierStates = ss;
                lastCarrierStatesReceivedTime = DateTime.Now;
                carrierStatesQueue.Enqueue(ss);
            }
        }


        /// <summary>
        /// Read by Start for temperature recordings, so it must be set before Start for calibration
        /// info to reach the container and file.
        /// </summary>
        public TemperatureBoardConfiguration TempConfig
        {
            get
            {
                return tempConfig;
            }
            set
            {
                tempConfig = value;
            }
        }
        ConcurrentQueue<TemperaturePoint> temperatureQueue = new ConcurrentQueue<TemperaturePoint>();
        public void AppendTemperaturePoint(TemperaturePoint p)
        {
            if (!isRecordingTemperature)
            {
                return;
            }
            temperatureQueue.Enqueue(p);
        }

        /// <summary>
        /// Moves queued samples into the file and graphs in rounds, taking at most one item per
        /// enabled queue each round, for up to nbPoints rounds. For example, with nbPoints 4 and
        /// ten pressure points queued, four are written and the call returns true.
        /// </summary>
        public bool Process(int nbPoints)
        {
            bool has = false;

            bool changed = false;

            for (int i = 0; i < nbPoints; i++)
            {
                // Reset each round, so only the last round decides the return value.
                has = false;

                if (isRecordingPressure)
                {
                    PressurePoint p;
                    if (pressurePointQueue.TryDequeue(out p))
                    {
                        AppendItem(pressureInfo, p);
                        has = true;
                    }
                }

                if (isRecordingInstrument)
                {
                    TimestampedInstrumentStatus r;
                    if (instrumentStatusQueue.TryDequeue(out r))
                    {
                        AppendItem(instrumentInfo, r);
                        has = true;
                    }
                }

                if (isRecordingPneumaticStates)
                {
                    TimestampedCarrierStates r;
                    if (carrierStatesQueue.TryDequeue(out r))
                    {
                        AppendItem(carrierInfo, r);
                        has = true;
                    }
                }

                if (isRecordingTemperature)
                {
                    TemperaturePoint p;
                    if (temperatureQueue.TryDequeue(out p))
                    {
                        AppendItem(tempInfo, p);
                        has = true;
                    }
                }

                if (has)
                {
                    changed = true;
                }

                // A round that dequeued nothing from any enabled queue means all of them are
                // empty, so further rounds would find nothing.
                if (!has)
                {
                    break;
                }
                
            }

            // Subscribers are notified once per call, on the thread running Process, and only if
            // at least one sample was appended.
            if (changed && db != null)
            {
                db(this, EventArgs.Empty);
            }

            // True means the last round still found data, so the caller should call again without
            // waiting.
            return has;
        }

        /// <summary>
        /// Per-stream description, written once to the file as a header record, plus the graph item
        /// its samples go to. ID stays -1 until AppendItem assigns one on the stream's first
        /// sample.
        /// </summary>
        public class ItemInfo
        {
            /// <summary>
            /// Leading ints that mark a header record and a sample record in the file.
            /// </summary>
            public static readonly int InfoType = 1232;
            public static readonly int MultiItemType = 2545;

            public List<string> Names;
            public string Name;
            public float MinAxis;
            public float MaxAxis;

            public MultiFloatGraphItem GraphItem;

            public int ID = -1;
        }

        /// <summary>
        /// Writes one sample of a stream, preceded on that stream's first sample by its header. The
        /// file therefore interleaves header and sample records, and a header always comes before
        /// any sample that uses its ID.
        /// </summary>
        void AppendItem(ItemInfo info, IMultiFloatItemConverter item)
        {
            // First sample of this stream: it gets an ID, and the header is written before the
            // sample so a reader can resolve the ID.
            if (info.ID < 0)
            {
                info.ID = currentID;
                // IDs step by two from 2, so four streams get 2, 4, 6 and 8 in the order their
                // first samples arrive; the counter wraps modulo 1073741823.
                currentID = (currentID + 2) % 1073741823;

                writer.Write(ItemInfo.InfoType);

                writer.Write(info.ID);
                writer.Write(info.Names.Count);
                // Null names are written as empty strings because BinaryWriter.Write(string)
                // throws on null.
                writer.Write(info.Name != null ? info.Name: "");
                writer.Write(info.MinAxis);
                writer.Write(info.MaxAxis);

                foreach (var i in info.Names)
                {
                    writer.Write(i != null ? i : "");
                }
                 
            }

            // Samples older than the graph's last time are dropped from both file and graph,
            // keeping each stream's times non-decreasing; equal ticks are still accepted.
            if (info.GraphItem.Count > 0 )
            {
                if ( item.Tick < info.GraphItem.Times[info.GraphItem.Count - 1] )
                {
                    return;
                }
            }

            // Sample record layout: type marker, stream ID, value count, tick, then the values.
            writer.Write(ItemInfo.MultiItemType);

            var arr = item.GetValues();

            writer.Write(info.ID);
            writer.Write(arr.Length);
            writer.Write(item.Tick);

            for (int i = 0; i < arr.Length; i++)
            {
                writer.Write(arr[i]);
            }

            // The graph is updated after the file writes, so a write failure leaves the graph
            // without this sample.
            info.GraphItem.Append(item.Tick, arr);
            
        }

        /// <summary>
        /// Next stream ID, reset to 2 at the start of each ProcessThread run.
        /// </summary>
        int currentID;

        BinaryWriter writer;

        int nbLogged;

        /// <summary>
        /// Per-stream switches set by Start and cleared by Stop; both the Append methods and
        /// Process check them.
        /// </summary>
        bool isRecordingPressure;
        bool isRecordingInstrument;
        bool isRecordingTemperature;
        bool isRecordingPneumaticStates;


        

        ItemInfo instrumentInfo;
        ItemInfo tempInfo;
        ItemInfo pressureInfo;
        ItemInfo carrierInfo;

        MultiFloatGraphItem instrumentGraphItem,
                            tempGraphItem,
                            pressureGraphItem,
                            carrierGraphItem;

        /// <summary>
        /// Maps each carrier name to its slot index in carrier-state samples; Start rebuilds it.
        /// </summary>
        Dictionary<string, int> carrierNames;

        /// <summary>
        /// Body of the background thread. It opens the destination file, drains queues and repeats
        /// stale states until isRecording is cleared, then drains everything left and returns the
        /// state to Idle. On any exception it records the error and stops recording instead.
        /// </summary>
        public void ProcessThread()
        {

            FileStream stream = null;
            writer = null;

            currentID = 2;

            try
            {

                // Create truncates: a shorter recording over an older file leaves none of its records.
                stream = File.Open(destinationFile, FileMode.Create);
                writer = new BinaryWriter(stream);

                while (isRecording)
                {
                    // Up to four rounds per pass; the thread sleeps 10 ms when the queues ran dry,
                    // and otherwise loops straight back.
                    if (!Process(4))
                    {
                        Thread.Sleep(10);
                    }
                    // One time reading is shared by both repeat checks below.
                    var ts = DateTime.Now;
                    

                    // If no carrier states arrived for at least 498 ms, the last one is queued
                    // again with its tick advanced by the gap. For example, tick 10,000,000 with
                    // 500 ms elapsed gives 10,000,000 + 5,000,000 = 15,000,000. Resetting the
                    // arrival time spaces further repeats about 498 ms apart.
                    lock(carrierStatesLock)
                    {
                        if (lastCarrierStates != null)
                        {

                            var d = ts - lastCarrierStatesReceivedTime;
                            if (d.TotalMilliseconds >= 498)
                            {
                                lastCarrierStates = new TimestampedCarrierStates()
                                {
                                    Tick = lastCarrierStates.Tick + d.Ticks,
                                    CarrierPressures = lastCarrierStates.CarrierPressures
                                };
                                carrierStatesQueue.Enqueue(lastCarrierStates);
                                lastCarrierStatesReceivedTime = ts;
                            }
                        }
                    }

                    // The same repeat for instrument status, with a 998 ms threshold.
                    lock(instrumentStatusLock)
                    {

                        if (lastInstrumentStatus != null)
                        {

                            var d = ts - lastInstrumentStatusReceivedTime;
                            if (d.TotalMilliseconds >= 998)
                            {
                                lastInstrumentStatus = new TimestampedInstrumentStatus()
                                {
                                    Tick = lastInstrumentStatus.Tick + d.Ticks,
                                    LoaderStatus = lastInstrumentStatus.LoaderStatus,
                                    PneumaticStatus = lastInstrumentStatus.PneumaticStatus,
                                    ThermocyclerStatus = lastInstrumentStatus.ThermocyclerStatus
                                };
                                instrumentStatusQueue.Enqueue(lastInstrumentStatus);
                                lastInstrumentStatusReceivedTime = ts;
                            }
                        }
                    }

                }

                // Once isRecording is false, every queue is drained completely, so samples queued
                // before Stop still reach the file.
                Process(Int32.MaxValue);
                State = DataAcquisitionStates.Idle;
            }
            catch (Exception ex)
            {

                // Any failure, such as the file failing to open, ends recording and publishes the
                // exception through LastError and the Error state.
                LastError = ex;
                State = DataAcquisitionStates.Error;
                isRecording = false;

            }
            finally
            {
                // Runs on both normal exit and error, so the file is released before Stop's Join
                // returns.
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                }

                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
            }
        }

        public Exception LastError
        {
            get;
            private set;
        }

        Thread backgroundProcessThread;

        /// <summary>
        /// Loop flag for ProcessThread: set by Start, and cleared by Stop or on error.
        /// </summary>
        bool isRecording;

        /// <summary>
        /// Raises the change notification only when the value actually changes; ProcessThread sets
        /// it from the background thread.
        /// </summary>
        public DataAcquisitionStates State
        {
            get
            {
                return state;
            }
            set
            {
                if (state != value)
                {
                    state = value;
                    RaisePropertyChanged("State");
                }
            }
        }

        string destinationFile;
        public string DestinationFile
        {
            get
            {
                return destinationFile;
            }
        }

        DataAcquisitionStates state;

        DataAcquisitionDataContainer recordingContainer;
        public DataAcquisitionDataContainer RecordingDataContainer
        {
            get
            {
                return recordingContainer;
            }
        }

        /// <summary>
        /// Prepares a new recording: it resets the last states, enables the requested streams, and
        /// builds a graph item and an ItemInfo for each enabled stream. Only then does it launch
        /// ProcessThread, so the thread never sees a half-built stream.
        /// </summary>
        public void Start(string destinationFile, RuntimeContext context, bool recordPressure, bool recordInstrument, bool recordTemperature, List<string> carrierNames)
        {
            State = DataAcquisitionStates.Recording;

            nbLogged = 0;

            this.destinationFile = destinationFile;
            RaisePropertyChanged("DestinationFile");

            recordingContainer = new DataAcquisitionDataContainer()
            {
                StartDateTime = DateTime.Now
            };

            // The last states of an earlier recording are not repeated into this one.
            lastInstrumentStatus = null;
            lastCarrierStates = null;

            isRecordingInstrument = recordInstrument;
            isRecordingTemperature = recordTemperature;
            isRecordingPressure = recordPressure;
            // Carrier states are recorded only when at least one carrier name is given; null or an
            // empty list disables them.
            isRecordingPneumaticStates = carrierNames != null && carrierNames.Count > 0;

            // Rebuilt empty on each start, so names from a previous recording don't stay mapped.
            this.carrierNames = new Dictionary<string, int>();

            if (isRecordingInstrument)
            {
                // A blank instance supplies the channel names and title for both the graph and the
                // file header.
                var sIT = new TimestampedInstrumentStatus();

                var names = sIT.GetNames();

                instrumentGraphItem = new MultiFloatGraphItem(names.Count)
                {
                    Name = sIT.Name
                };

                for (int i = 0; i < names.Count; i++)
                {
                    instrumentGraphItem.Subitems.Add(GraphColor.LightGreen(new MultiFloatSubGraphItem(i) {
                        Name = names[i],
                        DisplayHeight = 60,
                        MinAxisValue = 0,
                        MaxAxisValue = 110
                    }));
                }

                recordingContainer.MultiFloatDataItems.Add(instrumentGraphItem);

                // A new ItemInfo starts with ID -1, so its header is written on the first sample
                // of this recording.
                instrumentInfo = new ItemInfo()
                {
                    MinAxis = 0,
                    MaxAxis = 110,
                    Name = instrumentGraphItem.Name,
                    Names = names,
                    GraphItem = instrumentGraphItem
                };
            }

            if (isRecordingPressure)
            {
                // Pressure channel names follow the sensor mapping's order, which also fixes the
                // order of values in each pressure sample.
                var sP = context.PressureBoard.SensorMapping.Select(kv => kv.Value.Name).ToList();

                pressureGraphItem = new MultiFloatGraphItem(sP.Count)
                {
                    Name = new PressurePoint().Name
                };

                for (int i = 0; i < sP.Count; i++)
                {
                    pressureGraphItem.Subitems.Add(GraphColor.LightGreen(new MultiFloatSubGraphItem(i)
                    {
                        Name = sP[i],
                        DisplayHeight = 60,
                        MinAxisValue = 0,
                        MaxAxisValue = 50
                    }));
                }

                recordingContainer.MultiFloatDataItems.Add(pressureGraphItem);

                pressureInfo = new ItemInfo()
                {
                    MinAxis = 0,
                    MaxAxis = 50,
                    Name = pressureGraphItem.Name,
                    Names = sP,
                    GraphItem = pressureGraphItem
                };
            }

            if (isRecordingTemperature)
            {
                var names = new TemperaturePoint().GetNames();

                tempGraphItem = new MultiFloatGraphItem(names.Count)
                {
                    Name = new TemperaturePoint().Name
                };

                for (int i = 0; i < names.Count; i++)
                {
                    tempGraphItem.Subitems.Add(GraphColor.LightGreen(new MultiFloatSubGraphItem(i)
                    {
                        Name = names[i],
                        DisplayHeight = 60,
                        MinAxisValue = 0,
                        MaxAxisValue = 110
                    }));
                }

                recordingContainer.MultiFloatDataItems.Add(tempGraphItem);

                // Cleared first, so a recording without a TempConfig carries no calibration info
                // from an earlier one.
                recordingContainer.TTFInfo.Clear();
                if (tempConfig != null)
                {
                    recordingContainer.TTFInfo.Add("" + tempConfig.SerialNumber);
                    recordingContainer.TTFInfo.Add("" + tempConfig.CalibrationDate.ToShortDateString());
                    recordingContainer.TTFInfo.Add("" + tempConfig.SensorType);
                    recordingContainer.TTFInfo.Add("" + DateTime.Now.ToShortDateString());
                    recordingContainer.TTFInfo.Add("" + DateTime.Now.ToString("HH:mm:ss"));

                    // The calibration info is appended as one extra name, so it goes into the file
                    // header only; the graph item was already sized from the count before this
                    // entry.
                    names.Add(String.Format("***TTFINFO***;{0};{1};{2};{3};{4}",
                     recordingContainer.TTFInfo[0],
                     recordingContainer.TTFInfo[1],
                     recordingContainer.TTFInfo[2],
                     recordingContainer.TTFInfo[3],
                     recordingContainer.TTFInfo[4]));
                }

                tempInfo = new ItemInfo()
                {
                    MinAxis = 0,
                    MaxAxis = 110,
                    Name = tempGraphItem.Name,
                    Names = names,
                    GraphItem = tempGraphItem
                };
            }

            if (isRecordingPneumaticStates)
            {
                carrierGraphItem = new MultiFloatGraphItem(carrierNames.Count)
                {
                    Name = "Carrier States",
                };

                for (int i = 0; i < carrierNames.Count; i++)
                {
                    carrierGraphItem.Subitems.Add(GraphColor.LightGreen(new MultiFloatSubGraphItem(i)
                    {
                        Name = carrierNames[i],
                        DisplayHeight = 60,
                        MinAxisValue = 0,
                        MaxAxisValue = 50
                    }));

                    // Dictionary.Add throws on a repeated carrier name, which stops Start before
                    // the thread is launched.
                    this.carrierNames.Add(carrierNames[i], i);
                }

                recordingContainer.MultiFloatDataItems.Add(carrierGraphItem);

                carrierInfo = new ItemInfo()
                {
                    MinAxis = 0,
                    MaxAxis = 50,
                    Name = "Carrier",
                    Names = carrierNames,
                    GraphItem = carrierGraphItem
                };
            }

            // Set before the thread starts, so its loop condition is already true.
            isRecording = true;

            backgroundProcessThread = new Thread(ProcessThread);
            backgroundProcessThread.Start();

        }

        /// <summary>
        /// Backing delegate for DataAppended, invoked by Process.
        /// </summary>
        EventHandler db;

        public event EventHandler DataAppended
        {
            // Lock-free add: combine with the current delegate and retry the compare-exchange
            // until no other thread changed db in between.
            add
            {
                EventHandler current = db;
                EventHandler eh;
                do
                {
                    eh = current;
                    EventHandler eh2 = (EventHandler)Delegate.Combine(eh, value);

                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref db, eh2, eh);
                } while (current != eh);
            }
            // The same retry loop for removal.
            remove
            {
                EventHandler current = db;
                EventHandler eh;
                do
                {
                    eh = current;
                    EventHandler eh2 = (EventHandler)Delegate.Remove(eh, value);

                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref db, eh2, eh);
                } while (current != eh);
            }
        }

        /// <summary>
        /// Join blocks until the thread's final drain and file close finish; Stop relies on Start
        /// having created the thread.
        /// </summary>
        public void Stop()
        {
            isRecording = false;
            backgroundProcessThread.Join();

            // Streams are disabled only after the join, so nothing queued before it is lost, and
            // later Append calls are ignored.
            isRecordingTemperature =
            isRecordingPressure =
            isRecordingInstrument =
            isRecordingPneumaticStates = false;

            


            State = DataAcquisitionStates.Idle;
            destinationFile = null;
            RaisePropertyChanged("DestinationFile");
        }

        
        /// <summary>
        /// Reads a recorded file into a fresh container, independent of any recording in progress.
        /// </summary>
        public DataAcquisitionDataContainer OpenFile(string filePath)
        {
            var container = new DataAcquisitionDataContainer();

            container.LoadFromFile(filePath);

            return container;
        }
    }
}
