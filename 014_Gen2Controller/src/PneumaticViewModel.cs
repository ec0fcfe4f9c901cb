/*
 * Wraps the pneumatic module's current states in a DeviceVisualizerStates for display and exposes
 * the module and its block, both read through the instrument on each get.
 */
using Gen2Instrument;
using Gen2UI;
namespace Gen2Controller
{
    public class PneumaticViewModel : Gen2Core.ObservableObject
    {
        Gen2Instrument.IGen2Instrument instrument;

        public Gen2Instrument.IGen2PneumaticModule PneumaticModule
        {
            get { return instrument.PneumaticModule; }
        }

        public PneumaticBlock PneumaticBlock
        {
            get { return instrument.PneumaticModule.PneumaticBlock; }
        }

        DeviceVisualizerStates pneumaticStates;
        public DeviceVisualizerStates PneumaticStates
        {
            get { return pneumaticStates; }
        }

        public PneumaticViewModel(Gen2Instrument.IGen2Instrument instrument)
        {
            SetInstrument(instrument);
        }

        private void instrument_StatusChanged(object sender, System.EventArgs e)
        {
        }

        public void SetInstrument(Gen2Instrument.IGen2Instrument instrument)
        {
            // No events are subscribed, so the states object is rebuilt only here; passing null
            // asks bindings to re-read every property.
            this.instrument = instrument;
            pneumaticStates = new DeviceVisualizerStates(instrument.PneumaticModule.CurrentStates);
            RaisePropertyChanged(null);
        }

        
    }
}
