/*
 * Wraps a Script for display in the instrument explorer, together with its parsed ScriptSource,
 * whether it loaded, and any load error. Name and Description are derived from the wrapped Script
 * on each read, and setting Script raises a change notification for all properties.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;
using Gen2Core;
using Microsoft.Scripting.Hosting;
using Gen2Instrument;

namespace Gen2Controller
{
    public class ScriptInformation : ObservableObject, IInstrumentExplorerItem
    {
        private Script script;
        private ScriptSource source;
        private bool isValid;
        private Exception loadException;
        private bool isExternal;
        /// <summary>
        /// Items start out shown.
        /// </summary>
        private bool isShown = true;

        /// <summary>
        /// Passing null signals every property as changed, since Name, Description and DisplayName
        /// all depend on the script.
        /// </summary>
        public Script Script { get { return script; } set { script = value; RaisePropertyChanged(null); } }
        public ScriptSource Source { get { return source; } set { source = value; } }
        public bool IsValid { get { return isValid; } set { isValid = value; } }
        public Exception LoadException { get { return loadException; } set { loadException = value; } }
        public string Name { get { if (script == null) return null; if (string.IsNullOrEmpty(script.Name)) return script.ShortStorageReference; else return ((script.Name)); } }
        /// <summary>
        /// Valid or library scripts show their description or "[No description]". Any other script
        /// shows the inner exception's message if there is one, else the load exception's message,
        /// so LoadException must be set whenever the script is neither valid nor a library.
        /// </summary>
        public string Description { get { if (script != null) { if (IsValid || IsLibrary) { if (string.IsNullOrEmpty(script.Description)) return "[No description]"; else return script.Description; } else return string.Format("Invalid script:\n{0}", (loadException.InnerException != null ? loadException.InnerException.Message : loadException.Message)); } return "[No description]"; } }
        public bool IsLibrary { get; set; }
        public bool IsExternal { get { return isExternal; } set { isExternal = value; } }
        public bool IsShown { get { return isShown; } set { isShown = value; } }
        public ScriptInformation(Script script = null)
        {
            this.script = script;
        }

        //To implement IInstrumentExplorerItem
        public string DisplayName { get { return Name; } }
    }
}
