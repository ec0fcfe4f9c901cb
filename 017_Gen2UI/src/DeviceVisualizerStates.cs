using System.Collections.Generic;
using Gen2Core;
using Gen2Instrument;

namespace Gen2UI
{
    /// <summary>
    /// The pneumatic device states a visualizer draws. The dictionary is shared with its owner,
    /// who calls TriggerUpdate after changing it so that bound visualizers redraw.
    /// </summary>
    public class DeviceVisualizerStates : ObservableObject
    {
        private Dictionary<PneumaticDevice, PneumaticDeviceState> states;

        public DeviceVisualizerStates(Dictionary<PneumaticDevice, PneumaticDeviceState> states)
        {
            this.states = states;
        }

        public Dictionary<PneumaticDevice, PneumaticDeviceState> States
        {
            get { return states; }
        }

        public void TriggerUpdate()
        {
            RaisePropertyChanged("States");
        }
    }
}
