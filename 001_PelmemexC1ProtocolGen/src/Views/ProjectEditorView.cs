/*
 * Base for main-window pages bound to a ControllerProject. Setting ProtocolControl moves the
 * ActiveVersionChanged subscription from the old controller to the new one, then calls
 * RefreshVersion. Subclasses override RefreshVersion to redraw from the active version.
 */
using System.ComponentModel;
using DevExpress.XtraEditors;

namespace Pelmemex.C1.ProtocolGen.Views
{
    /// <summary>
    /// A main-window page that shows the project's active version: it follows the controller's
    /// ActiveVersionChanged and refreshes itself.
    /// </summary>
    public class ProjectEditorView : XtraUserControl
    {
        protected ControllerProject protocolControl;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ControllerProject ProtocolControl
        {
            get { return protocolControl; }
            set
            {
                // Unsubscribing first stops a replaced controller from still refreshing this page.
                if (protocolControl != null)
                {
                    protocolControl.ActiveVersionChanged -= protocolControl_ActiveVersionChanged;
                }
                protocolControl = value;
                if (protocolControl != null)
                {
                    protocolControl.ActiveVersionChanged += protocolControl_ActiveVersionChanged;
                }
                // This runs for null too, so a page that loses its controller can empty itself.
                RefreshVersion();
            }
        }

        void protocolControl_ActiveVersionChanged(C1ProtocolVersion obj)
        {
            RefreshVersion();
        }

        public virtual void RefreshVersion()
        {
        }
    }
}
