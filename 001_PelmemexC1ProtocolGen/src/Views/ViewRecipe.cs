using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Pelmemex.C1.ProtocolGen.UI.Controls;

namespace Pelmemex.C1.ProtocolGen.Views
{
    /// <summary>
    /// "Protocol Recipe" page: the flow chart of the active version; the step clicked in it is
    /// edited below, harvest steps in ViewStepPropertiesHarvest2 and every other step in
    /// ViewStepPropertiesMix (reagent, incubation and thermal profile, chambers and chip inlets).
    /// </summary>
    public class ViewRecipe : XtraUserControl, IProtocolProjectEditor
    {
        private ControllerProject protocolControl;
        private ProtocolFlowChartControl protocolFlowChartControl1;
        private ViewStepPropertiesMix viewStepPropertiesMix1;
        private ViewStepPropertiesHarvest2 viewStepPropertiesHarvest21;

        public ViewRecipe()
        {
            this.protocolFlowChartControl1 = new ProtocolFlowChartControl();
            this.protocolFlowChartControl1.Name = "protocolFlowChartControl1";
            this.protocolFlowChartControl1.Dock = DockStyle.Top;
            this.protocolFlowChartControl1.Height = 190;
            // The structure of the protocol is changed in Modify Protocol, not here.
            this.protocolFlowChartControl1.AllowDrop = false;
            this.protocolFlowChartControl1.AllowScriptSelection = false;
            this.protocolFlowChartControl1.StepClicked += protocolFlowChartControl1_StepClicked;

            this.viewStepPropertiesMix1 = new ViewStepPropertiesMix();
            this.viewStepPropertiesMix1.Name = "viewStepPropertiesMix1";
            this.viewStepPropertiesMix1.Dock = DockStyle.Fill;

            this.viewStepPropertiesHarvest21 = new ViewStepPropertiesHarvest2();
            this.viewStepPropertiesHarvest21.Name = "viewStepPropertiesHarvest21";
            this.viewStepPropertiesHarvest21.Dock = DockStyle.Fill;
            this.viewStepPropertiesHarvest21.Visible = false;

            // The editors fill what the flow chart leaves, so they are added before it.
            this.Controls.Add(this.viewStepPropertiesMix1);
            this.Controls.Add(this.viewStepPropertiesHarvest21);
            this.Controls.Add(this.protocolFlowChartControl1);
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ControllerProject ProtocolControl
        {
            get { return protocolControl; }
            set
            {
                if (protocolControl != null)
                {
                    protocolControl.ActiveVersionChanged -= protocolControl_ActiveVersionChanged;
                    protocolControl.ProtocolChanged -= protocolControl_ProtocolChanged;
                }
                protocolControl = value;
                this.viewStepPropertiesMix1.ProtocolControl = value;
                this.viewStepPropertiesHarvest21.ProtocolControl = value;
                if (protocolControl != null)
                {
                    protocolControl.ActiveVersionChanged += protocolControl_ActiveVersionChanged;
                    protocolControl.ProtocolChanged += protocolControl_ProtocolChanged;
                }
                RefreshVersion();
            }
        }

        void protocolControl_ActiveVersionChanged(C1ProtocolVersion obj)
        {
            RefreshVersion();
        }

        /// <summary>
        /// Step states (completeness marks) change with every edit, so the chart is redrawn and
        /// keeps its selection.
        /// </summary>
        void protocolControl_ProtocolChanged()
        {
            this.protocolFlowChartControl1.Invalidate();
        }

        void protocolFlowChartControl1_StepClicked(C1ProtocolScriptStep step)
        {
            ShowStep(step);
        }

        /// <summary>
        /// Shows the editor that fits the step and hides the other one; a null step leaves the
        /// mix editor showing, disabled.
        /// </summary>
        private void ShowStep(C1ProtocolScriptStep step)
        {
            bool readOnly = protocolControl == null || protocolControl.IsReadOnly();
            bool harvest = step != null && step.StepType == C1ProtocolStepType.Harvest;

            this.viewStepPropertiesMix1.ReadOnly = readOnly;
            this.viewStepPropertiesHarvest21.ReadOnly = readOnly;
            this.viewStepPropertiesMix1.Step = harvest ? null : step;
            this.viewStepPropertiesHarvest21.Step = harvest ? step : null;
            this.viewStepPropertiesMix1.Visible = !harvest;
            this.viewStepPropertiesHarvest21.Visible = harvest;
        }

        public C1ProtocolScriptStep ActiveStep
        {
            get { return this.viewStepPropertiesHarvest21.Visible ? this.viewStepPropertiesHarvest21.Step : this.viewStepPropertiesMix1.Step; }
        }

        #region IProtocolProjectEditor
        /// <summary>
        /// Shows the active version and opens its first step.
        /// </summary>
        public void RefreshVersion()
        {
            C1ProtocolVersion version = protocolControl == null ? null : protocolControl.ActiveVersion;
            ShowStep(null);
            this.protocolFlowChartControl1.Version = version;
            this.protocolFlowChartControl1.SelectFirstStep();
        }

        public void EditorActivated()
        {
            this.protocolFlowChartControl1.RefreshVersion(false);
            if (this.viewStepPropertiesHarvest21.Visible)
            {
                this.viewStepPropertiesHarvest21.RefreshStep();
            }
            else
            {
                this.viewStepPropertiesMix1.RefreshStep();
            }
        }

        public void RedrawUI()
        {
            this.protocolFlowChartControl1.RefreshVersion(false);
        }
        #endregion
    }
}
