/*
 * Keeps two sets of visual pneumatic states for a carrier view. One wraps the pneumatic module's
 * own current states; the other wraps a dictionary built here from the current carrier's inputs
 * and accumulators and filled with live pressure readings. SetInstrument moves the module event
 * subscriptions, builds both sets and, while no pressure board is held, resolves the runtime
 * context and subscribes to its pressure board. Pressure points write into the local dictionary
 * and redraw the real states, module state changes redraw the module states, and a carrier plug
 * change rebuilds both.
 */
using Gen2Instrument;
using Gen2UI;
using Unity;
using System.Collections.Generic;
namespace Gen2Controller
{
    public class CarrierViewModel : Gen2Core.ObservableObject
    {
        Gen2Instrument.IGen2Instrument instrument;
        FirmwareInterface.IPressureBoard preader;
        RuntimeContext context;
        public Gen2Instrument.IGen2PneumaticModule PneumaticModule
        {
            get { return instrument.PneumaticModule; }
        }

        /// <summary>
        /// Null when the module reports no ChipCarrier; Refresh and the pressure handler read it on
        /// each use, so a carrier change is seen without storing it here.
        /// </summary>
        public Carrier Carrier
        {
            get
            {
                if (instrument.PneumaticModule.ChipCarrier != null)
                {
                    return instrument.PneumaticModule.ChipCarrier.Carrier;
                }
                else
                {
                    return null;
                }
            }
        }

        DeviceVisualizerStates pneumaticStates;
        public DeviceVisualizerStates PneumaticStates
        {
            get { return pneumaticStates; }
        }

        DeviceVisualizerStates realPneumaticStates;
        public DeviceVisualizerStates RealPneumaticStates
        {
            get { return realPneumaticStates; }
        }

        /// <summary>
        /// Keyed by carrier input or accumulator; Refresh clears and refills it, and the pressure
        /// handler writes readings into its values.
        /// </summary>
        Dictionary<PneumaticDevice, PneumaticDeviceState> realStates = new Dictionary<PneumaticDevice, PneumaticDeviceState>();

        public CarrierViewModel(Gen2Instrument.IGen2Instrument instrument)
        {
            SetInstrument(instrument);
        }

        private void Refresh()
        {
            // Cleared first so that no carrier, or a carrier with no inputs, leaves no entries
            // from the previous carrier.
            realStates.Clear();
            if (Carrier == null)
            {
                return;
            }
            foreach (CarrierInput ci in Carrier.Inputs)
            {
                // Accumulators found among the inputs are skipped here and added by the next loop
                // with their own state type; Dictionary.Add throws on a key already present.
                if (!(ci is CarrierAccumulator))
                {
                    realStates.Add(ci, new CarrierInputState());
                }
            }
            foreach (CarrierAccumulator ca in Carrier.Accumulators)
            {
                realStates.Add(ca, new CarrierAccumulatorState());
            }
            realPneumaticStates = new DeviceVisualizerStates(realStates);
        }

        private void instrument_StatusChanged(object sender, System.EventArgs e)
        {
        }

        public void SetInstrument(Gen2Instrument.IGen2Instrument instrument)
        {
            if (this.instrument != null)
            {
                // The old module is unsubscribed first so it stops driving this view model after
                // the swap; removing with a new delegate works because delegates compare by target
                // and method.
                this.instrument.PneumaticModule.EventTriggered -= new System.EventHandler<PneumaticModuleEventArgs>(PneumaticModule_EventTriggered);
                this.instrument.PneumaticModule.CurrentStatesChanged -= new System.EventHandler(PneumaticModule_CurrentStatesChanged);
                pneumaticStates = null;
            }
            this.instrument = instrument;
            if (instrument != null)
            {
                pneumaticStates = new DeviceVisualizerStates(instrument.PneumaticModule.CurrentStates);
                instrument.PneumaticModule.EventTriggered += new System.EventHandler<PneumaticModuleEventArgs>(PneumaticModule_EventTriggered);
                instrument.PneumaticModule.CurrentStatesChanged += new System.EventHandler(PneumaticModule_CurrentStatesChanged);
                Refresh();
            }
            // Resolved from the container once; later calls keep the same pressure board
            // subscription.
            if (preader == null)
            {
                context = Gen2Core.Gen2Container.Current.Resolve<RuntimeContext>();
                preader = context.PressureBoard;
                preader.PressurePointReceived += new System.EventHandler<FirmwareInterface.PressurePoint>(preader_PressurePointReceived);
            }
            // Passing null instead of one property name raises the change for all properties, so
            // Carrier and both state sets are re-read.
            RaisePropertyChanged(null);
        }

        private void preader_PressurePointReceived(object sender, FirmwareInterface.PressurePoint e)
        {
            foreach (var kvp in realStates)
            {
                CarrierInputState cis = kvp.Value as CarrierInputState;
                CarrierInput key = kvp.Key as CarrierInput;
                // A Gen2Carrier looks up its reading by device Name, any other carrier by the
                // input's PressureSensorName.
                if (Carrier is Gen2Carrier)
                {
                    cis.PressureState = new PressureState()
                    {
                        Type = PressureStateTypes.None,
                        Pressure = e[kvp.Key.Name]
                    };
                }
                else
                {
                    cis.PressureState = new PressureState()
                    {
                        Type = PressureStateTypes.None,
                        Pressure = e[key.PressureSensorName]
                    };
                }
            }
            if (realPneumaticStates != null)
            {
                realPneumaticStates.TriggerUpdate();
            }
        }

        private void PneumaticModule_CurrentStatesChanged(object sender, System.EventArgs e)
        {
            if (pneumaticStates != null)
            {
                pneumaticStates.TriggerUpdate();
            }
        }

        private void PneumaticModule_EventTriggered(object sender, PneumaticModuleEventArgs e)
        {
            // Acts only on plug changes from the module currently held; the carrier may differ
            // now, so both state sets are rebuilt before bindings re-read.
            if (e.Type == PneumaticModuleEvents.CarrierPlugStateChanged && sender == instrument.PneumaticModule)
            {
                pneumaticStates = new DeviceVisualizerStates(instrument.PneumaticModule.CurrentStates);
                Refresh();
                RaisePropertyChanged(null);
            }
        }
    }
}
