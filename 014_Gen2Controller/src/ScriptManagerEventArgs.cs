/*
 * Event arguments for script manager events, adding the event type.
 */
using System;
using Gen2Instrument;

namespace Gen2Controller
{
    public class ScriptManagerEventArgs : ModuleEventArgs
    {
        public ScriptManagerEvents Type { get; set; }
    }
}
