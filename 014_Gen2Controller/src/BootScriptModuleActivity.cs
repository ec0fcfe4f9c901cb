using System.ComponentModel;
using Gen2Instrument;

namespace Gen2Controller
{
    /// <summary>
    /// A boot activity carried out by a script (the boot-time self-test): its progress follows the
    /// script module's.
    /// </summary>
    public class BootScriptModuleActivity : BootModuleActivity
    {
        private ScriptModule scriptM;

        public ScriptModule ScriptM
        {
            get { return scriptM; }
            set
            {
                if (scriptM != null)
                    scriptM.PropertyChanged -= ScriptM_PropertyChanged;
                scriptM = value;
                if (scriptM != null)
                {
                    scriptM.PropertyChanged += ScriptM_PropertyChanged;
                    Progress = scriptM.Progress;
                }
            }
        }

        private void ScriptM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == null || e.PropertyName == "Progress")
                Progress = scriptM.Progress;
        }
    }
}
