/*
 * Edits one protocol script step in a panel of bound editors. Assigning Step, calling RefreshStep,
 * or a StepChanged notice from the assigned ControllerProject about the same step object all run
 * LoadView. LoadView binds the name field through the designer's binding source and binds the
 * display color to the step's reagent. It also hands the step to the chamber and inlet assignment
 * controls and rebuilds the advanced parameter editors. ReadOnly is only read inside LoadView, so
 * changing it shows up on the next load. The name field's Validating handler keeps focus in the
 * field while the script reports the typed name as in use.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;
using Pelmemex.VelnoRia.UIControls.ThermalProtocolEditor;

namespace Pelmemex.C1.ProtocolGen.Views
{
    public partial class ViewStepPropertiesHarvest2 : XtraUserControl, IStepEditor
    {
        /// <summary>
        /// Replaced only through ProtocolControl, which also moves the StepChanged subscription to
        /// the new controller.
        /// </summary>
        private ControllerProject protocolControl;
        /// <summary>
        /// The step being edited; null disables the whole control in LoadView.
        /// </summary>
        private C1ProtocolScriptStep step;

        public ViewStepPropertiesHarvest2()
        {
            this.InitializeComponent();
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ControllerProject ProtocolControl
        {
            get { return protocolControl; }
            set
            {
                // Detach from the old controller first, so it can no longer trigger reloads of
                // this view; null is accepted on both sides.
                if (protocolControl != null)
                {
                    protocolControl.StepChanged -= protocolControl_StepChanged;
                }
                protocolControl = value;
                if (protocolControl != null)
                {
                    protocolControl.StepChanged += protocolControl_StepChanged;
                }
            }
        }

        void protocolControl_StepChanged(C1ProtocolScriptStep obj)
        {
            // Reference comparison: changes to other steps, or to an equal but different object,
            // are ignored.
            if (obj == step)
            {
                this.LoadView();
            }
        }

        /// <summary>
        /// Event that is triggered any time a view editor changes something on the step.  This is used to trigger a refresh of the protocol view without having to reload the protocol or step from the file.
        /// </summary>
        public event Action<C1ProtocolScriptStep> StepChanged;

        /// <summary>
        /// Call this to trigger the StepChanged event.
        /// </summary>
        protected void OnStepChanged()
        {
            // Raised with the current step, which may be null.
            if (StepChanged != null)
            {
                StepChanged(step);
            }
        }

        /// <summary>
        /// True if the editor is to be read-only
        /// </summary>
        public bool ReadOnly { get; set; }

        public C1ProtocolScriptStep Step
        {
            get { return step; }
            set
            {
                // Assigning the same step again still forces a full reload.
                step = value;
                LoadView();
            }
        }


        /// <summary>
        /// Command to refresh the step. 
        /// </summary>
        public void RefreshStep()
        {
            LoadView();
        }

        private void ConfigureCustomBindings()
        {
            // Clearing first is needed because LoadView runs repeatedly, and WinForms rejects a
            // second binding to the same EditValue property.
            colorEditDisplayColor.DataBindings.Clear();

            if (step == null)
                return;

            // Bound to the step's Reagent rather than the step. OnPropertyChanged writes a picked
            // color back at once instead of waiting for validation.
            colorEditDisplayColor.DataBindings.Add(new Binding("EditValue", step.Reagent, "DisplayColor", false, DataSourceUpdateMode.OnPropertyChanged));
        }

        private void ConfigureCustomStepParameters()
        {
            // Editors from the previous load are detached and disposed, then the group's layout
            // items are removed one at a time from index 0 until none are left.
            foreach (Control item in advancedLayoutItems)
            {
                item.Parent = null;
                item.Dispose();
            }
            while (layoutControlGroupAdvanced.Items.Count > 0)
                layoutControlGroupAdvanced.RemoveAt(0);

            if (step == null)
                return;

            // A fresh list holds only this load's editors, so the next load disposes exactly
            // these.
            advancedLayoutItems = new System.Collections.Generic.List<Control>();
            foreach (IC1ProtocolParameter param in step.AllParameters)
            {
                // Hidden parameters get no editor. Visible ones whose type is not bool, or is int,
                // double or decimal without UseRange, are skipped as well.
                if (param.Visible)
                {
                    if (param.ParameterType == typeof(bool))
                    {
                        var ch = new CheckBox();
                        var layout = this.layoutControlGroupAdvanced.AddItem(param.Caption, ch);
                        layout.TextVisible = true;
                        ch.Name = "CustomCB" + param.Name;
                        // This binding uses the default update mode, so the parameter changes when
                        // the checkbox validates.
                        ch.DataBindings.Add(new Binding("Checked", param, "Value"));
                        ch.Enabled = !param.ReadOnly;
                        advancedLayoutItems.Add(ch);
                    }
                    else if (param.ParameterType == typeof(int) && param.UseRange)
                    {
                        var eSpin = new SpinEdit();
                        var layout = this.layoutControlGroupAdvanced.AddItem(param.Caption, eSpin);
                        layout.TextVisible = true;
                        eSpin.Name = "CustomSpin" + param.Name;
                        // Non-float mode with an increment of 1 keeps the spinner on whole numbers
                        // within the parameter's range.
                        eSpin.Properties.IsFloatValue = false;
                        eSpin.Properties.Increment = 1;
                        eSpin.Properties.MinValue = param.MinValue;
                        eSpin.Properties.MaxValue = param.MaxValue;
                        eSpin.DataBindings.Add(new Binding("EditValue", param, "Value"));
                        eSpin.Enabled = !param.ReadOnly;
                        advancedLayoutItems.Add(eSpin);
                    }
                    else if (param.ParameterType == typeof(double) && param.UseRange)
                    {
                        var eSpin = new SpinEdit();
                        var layout = this.layoutControlGroupAdvanced.AddItem(param.Caption, eSpin);
                        layout.TextVisible = true;
                        eSpin.Name = "CustomSpin" + param.Name;
                        // The range is passed as the boxed double it is; the spin editor turns it
                        // into its decimal bounds. This spin keeps its float default, unlike the
                        // int branch, which forces whole steps of 1.
                        eSpin.Properties.MinValue = param.MinValue;
                        eSpin.Properties.MaxValue = param.MaxValue;
                        eSpin.DataBindings.Add(new Binding("EditValue", param, "Value"));
                        eSpin.Enabled = !param.ReadOnly;
                        advancedLayoutItems.Add(eSpin);
                    }
                    else if (param.ParameterType == typeof(decimal) && param.UseRange)
                    {
                        // Same as the double branch: the range comes straight from the parameter,
                        // and the spinner keeps its default increment.
                        var eSpin = new SpinEdit();
                        var layout = this.layoutControlGroupAdvanced.AddItem(param.Caption, eSpin);
                        layout.TextVisible = true;
                        eSpin.Name = "CustomSpin" + param.Name;
                        eSpin.Properties.MinValue = param.MinValue;
                        eSpin.Properties.MaxValue = param.MaxValue;
                        eSpin.DataBindings.Add(new Binding("EditValue", param, "Value"));
                        eSpin.Enabled = !param.ReadOnly;
                        advancedLayoutItems.Add(eSpin);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the step to be edited.  This will cause the editor to show the values for the step specified.
        /// </summary>
        private void LoadView()
        {
            Enabled = step != null;
            experimentChamberAssignmentControl1.ActiveStep = step;
            inletAssignmentImageControl1.ProtocolStep = step;
            // With no step, the type keeps the binding schema intact so the name binding still
            // resolves while showing no item.
            if (step == null)
                bindingSource1.DataSource = typeof(C1ProtocolScriptStep);
            else
                bindingSource1.DataSource = step;

            // For a step named Wash in a script named Run A, the caption becomes "Wash Properties
            // [Run A]"; with no script it becomes "Wash Properties []".
            if (step != null)
                groupControlStepProperties.Text = string.Format("{0} Properties [{1}]", step.Name, step.Script != null ? step.Script.Name : string.Empty);

            ConfigureCustomBindings();
            ConfigureCustomStepParameters();

            // Applied after the rebuild, so the freshly created advanced editors are covered by
            // the group's disabled state.
            layoutControlGroupAdvanced.Enabled = !ReadOnly;
            layoutControlGroupProperties.Enabled = !ReadOnly;
            experimentChamberAssignmentControl1.Enabled = !ReadOnly;
            inletAssignmentImageControl1.Enabled = !ReadOnly;
        }

        private void ClearView()
        {

        }

        void buttonEditThermalProtocol_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            // Opens a dialog seeded with the step's current thermal template and writes the
            // template back only when the dialog returns OK.
            ProtocolEditorDialog f = new ProtocolEditorDialog(ReadOnly);
            f.Template = this.step.Incubation.ThermalProtocolTemplate;
            if (f.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                this.step.Incubation.ThermalProtocolTemplate = f.Template;
                this.LoadView();
            }
        }

        private void textEditStepName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // All errors on the provider are cleared, not just the one for this field.
            dxErrorProvider1.ClearErrors();
            // No check is made when the step has no script. Setting e.Cancel keeps focus in the
            // name field until the name is changed.
            if (step.Script != null && step.Script.StepNameInUse(step, textEditStepName.Text))
            {
                dxErrorProvider1.SetError(textEditStepName, "Step names must be unique");
                e.Cancel = true;
            }
        }
    }
}

#pragma warning restore 1591
