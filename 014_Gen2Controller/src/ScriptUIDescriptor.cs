using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Gen2Core;
using Gen2UI;
using Microsoft.Scripting.Utils;

namespace Gen2Controller
{
    /// <summary>
    /// Represents a UI used by scripts to display
    /// </summary>
    public class ScriptUIDescriptor
    {
        /// <summary>
        /// Set by End and cleared by InternalStart; HasEnded exposes it.
        /// </summary>
        private bool _endScriptUI;

        public bool HasEnded
        {
            get
            {
                return _endScriptUI;
            }
        }

        public virtual void Build(object container)
        {
        }

        /// <summary>
        /// A workaround for the fact that python can't use name with underscore prefix
        /// </summary>
        public void InternalStart()
        {
            // Cleared before Start so a reused descriptor doesn't read as ended from an earlier
            // run.
            this._endScriptUI = false;
            this.Start();
        }

        public virtual void Start()
        {
        }

        /// <summary>
        /// Force the script running on this UI to exit now
        /// </summary>        
        public void End()
        {
            _endScriptUI = true;
        }

        public virtual object GetResult()
        {
            // By default there is no result; subclasses override this.
            return null;
        }
    }
}
