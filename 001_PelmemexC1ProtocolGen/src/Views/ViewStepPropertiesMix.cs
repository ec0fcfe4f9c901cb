/*
 * Shows one mix step of a protocol script in a two-column editor: step name, reagent mix, display
 * colour, neutralization, incubation settings, plus chamber and inlet assignment controls. Setting
 * Step or receiving a StepChanged event for that step runs LoadView, which rebinds the editors to
 * the step, rebuilds the advanced parameter editors, refreshes the status captions and applies the
 * ReadOnly state. Edits reach the step either through data bindings or through event handlers that
 * change the step and then call LoadView again. A shared loading flag stops handlers from writing
 * back while LoadView is filling in the controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout;
using Pelmemex.C1.ProtocolGen.Forms;
using Pelmemex.C1.ProtocolGen.Properties;
using Pelmemex.C1.ProtocolGen.UI.Controls;
using Pelmemex.VelnoRia.UIControls.ThermalProtocolEditor;
using Ptr = Pelmemex.C1.ProtocolGen.UI.Controls.ThermalProtocolViewer;
using ModLib = Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Tpe = Pelmemex.VelnoRia.UIControls.ThermalProtocolEditor;

namespace Pelmemex.C1.ProtocolGen.Views
{
    public partial class ViewStepPropertiesMix : XtraUserControl, IStepEditor
    {
        private ControllerProject protocolControl;                  // Reference to the protocol object we are editing
        /// <summary>
        /// The step being edited; null leaves the whole control disabled and skips every
        /// step-specific part of LoadView.
        /// </summary>
        private C1ProtocolScriptStep step;
        /// <summary>
        /// True only while LoadView or the neutralize handler is setting control values itself;
        /// handlers that change the step return early while it is set.
        /// </summary>
        private bool loading = false;
        
        public ViewStepPropertiesMix()
        {
            InitializeComponent();

            // The designer's two items are replaced by four because LoadView selects the item by
            // casting the incubation type to an index, so each item's position must equal the
            // integer value of the type the selection handler maps its text to.
            comboBoxEditIncubationType.Properties.Items.Clear();
            comboBoxEditIncubationType.Properties.Items.Add("Single Step");
            comboBoxEditIncubationType.Properties.Items.Add("Room Temperature");
            comboBoxEditIncubationType.Properties.Items.Add("Protocol");
            comboBoxEditIncubationType.Properties.Items.Add("None");
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ControllerProject ProtocolControl
        {
            get { return protocolControl; }
            // The handler is moved from the old controller to the new one, so only the current
            // controller triggers reloads and a replaced controller no longer reaches this view.
            set
            {
                if (protocolControl != null)
                    protocolControl.StepChanged -= protocolControl_StepChanged;

                protocolControl = value;
                
                if (protocolControl != null)
                    protocolControl.StepChanged += protocolControl_StepChanged;
            }
        }

        /// <summary>
        /// StepChanged events for any step other than the one shown are ignored.
        /// </summary>
        void protocolControl_StepChanged(C1ProtocolScriptStep obj)
        {
            // While the view loads, a binding that writes the value it just showed back to the
            // step (Mono's bindings do) must not start a second load inside the first.
            if (obj == step && !loading)
                LoadView();
        }

        #region " IStepEditor "
        /// <summary>
        /// Step Editors should allow users to edit the definition of the step when this
        /// property is false.  When true, only allow viewing, not editing.
        /// </summary>
        public Boolean ReadOnly { get; set; }           

        /// <summary>
        /// Allow a 3rd party control to cause this step editor to reload the user interface
        /// of properties.  Call when any non-step property is changed outside the context
        /// of this control that might affect the display of notes.
        /// </summary>
        public void RefreshStep()
        {
            // Forces a reload even when Step has not changed, which the Step setter alone would
            // not do.
            LoadView();
        }

        public C1ProtocolScriptStep Step 
        {
            get { return step; }
            set
            {
                // Assigning the same step again does nothing; the reference comparison means
                // changes inside the step need RefreshStep or a StepChanged event to show.
                if (step != value)
                {
                    step = value;
                    LoadView();
                }
            }
        }
        #endregion

        /// <summary>
        /// Configure DataBindings for this control.
        /// </summary>
        private void ConfigureCustomBindings()
        {
            // Clear any existing bindings
            checkEditMixIncubate.DataBindings.Clear();
            // All bindings are dropped first so a reload for another step, or for a new incubation
            // type, never leaves an editor writing into the previous target.
            spinEditIncubationTemperatureDuration.DataBindings.Clear();
            spinEditIncubationTemperature.DataBindings.Clear();
            buttonEditThermalProtocol.DataBindings.Clear();
            colorEditDisplayColor.DataBindings.Clear();
            textEditStepName.DataBindings.Clear();
            // The spin boxes start at 0 because they may get no binding below; LoadView later sets
            // them to null for the no-incubation and profile types.
            spinEditIncubationTemperatureDuration.EditValue = 0;
            spinEditIncubationTemperature.EditValue = 0;
            this.buttonEditReagent.DataBindings.Clear();
                
            if (step == null)
                return;

            // The binding source is pointed at the live step so the name binding below edits this
            // step directly.
            bindingSource1.DataSource = step;
            
            // The spin limits come from the step's own parameter ranges, so the editor cannot hold
            // a temperature or time outside what the incubation parameters allow.
            spinEditIncubationTemperature.Properties.MinValue = step.Incubation.IncubationTempParam.MinValue;
            spinEditIncubationTemperature.Properties.MaxValue = step.Incubation.IncubationTempParam.MaxValue;

            spinEditIncubationTemperatureDuration.Properties.MinValue = step.Incubation.IncubationTimeParam.MinValue;
            spinEditIncubationTemperatureDuration.Properties.MaxValue = step.Incubation.IncubationTimeParam.MaxValue;

            // The name is bound here with the others: Mono binds a designer binding only when the
            // box is given a binding context, which this box never is once its parents have taken
            // theirs while the view loaded.
            this.textEditStepName.DataBindings.Add(new Binding("EditValue", bindingSource1, "Name", true));

            // Bind Reagent Mix Name
            this.buttonEditReagent.DataBindings.Add(new Binding("EditValue", step.Reagent, "Name", false, DataSourceUpdateMode.OnValidation));
            // OnPropertyChanged writes the colour back as soon as it is picked, while the reagent
            // name above only updates on validation, where the EditValueChanging check has already
            // rejected blank names.
            this.colorEditDisplayColor.DataBindings.Add(new Binding("EditValue", step.Reagent, "DisplayColor", false, DataSourceUpdateMode.OnPropertyChanged));

            // Bind Controls
            this.checkEditMixIncubate.DataBindings.Add(new Binding("EditValue", step.Incubation, "MixWhileIncubate", false, DataSourceUpdateMode.OnPropertyChanged));

            // Temperature and duration are bound only for the single-step and room-temperature
            // types; for other types the spin boxes stay unbound so their displayed null cannot be
            // written into the step.
            if (step.Incubation.IncubationType == C1ProtocolIncubationType.SingleStep)
            {
                spinEditIncubationTemperatureDuration.DataBindings.Add(new Binding("EditValue", step.Incubation, "Duration", false, DataSourceUpdateMode.OnPropertyChanged));
                spinEditIncubationTemperature.DataBindings.Add(new Binding("EditValue", step.Incubation, "Temperature", false, DataSourceUpdateMode.OnPropertyChanged));
            }
            if (step.Incubation.IncubationType == C1ProtocolIncubationType.CycleAt)
            {
                spinEditIncubationTemperature.DataBindings.Add(new Binding("EditValue", step.Incubation, "Temperature", false, DataSourceUpdateMode.OnPropertyChanged));
                spinEditIncubationTemperatureDuration.DataBindings.Add(new Binding("EditValue", step.Incubation, "Duration", false, DataSourceUpdateMode.OnPropertyChanged));
            }
            // The thermal protocol name is shown only when a template exists; binding to a null
            // source would have no property to read.
            if (step.Incubation.ThermalProtocolTemplate != null)
            {
                buttonEditThermalProtocol.DataBindings.Add(new Binding("EditValue", step.Incubation.ThermalProtocolTemplate, "Name"));
            }
        }

        /// <summary>
        /// Holds every editor created for the advanced parameters so the next rebuild can detach
        /// and dispose them.
        /// </summary>
        private List<System.Windows.Forms.Control> advancedLayoutItems = new List<Control>();

        /// <summary>
        /// Builds one editor for a parameter and adds it with its caption to the advanced group.
        /// Booleans get a check box; int, double and decimal get a spin box only when UseRange is
        /// set, and any other parameter gets no editor at all. A read-only parameter gets a
        /// disabled editor.
        /// </summary>
        private void CreateEditControlForParam(IC1ProtocolParameter param)
        {
            if (param.ParameterType == typeof(bool))
            {
                CheckBox cb = new CheckBox();
                cb.Name = "CustomCB" + param.Name;
                cb.DataBindings.Add(new Binding("Checked", param, "Value", false, DataSourceUpdateMode.OnPropertyChanged));
                cb.Enabled = !param.ReadOnly;
                this.advancedLayoutItems.Add(cb);
                LayoutControlItem lci = layoutControlGroupAdvanced.AddItem(param.Caption, cb);
                lci.TextVisible = true;
            }
            else if ((param.ParameterType == typeof(int)) && (param.UseRange))
            {
                SpinEdit se = new SpinEdit();
                se.Name = "CustomSpin" + param.Name;
                // Integer parameters step by whole units and reject fractions, while the double
                // and decimal branches keep the spin box defaults.
                se.Properties.IsFloatValue = false;
                se.Properties.Increment = 1;                
                se.Properties.MinValue = param.MinValue;
                se.Properties.MaxValue = param.MaxValue;
                se.DataBindings.Add(new Binding("EditValue", param, "Value", false, DataSourceUpdateMode.OnPropertyChanged));
                se.Enabled = !param.ReadOnly;
                this.advancedLayoutItems.Add(se);
                LayoutControlItem lci = layoutControlGroupAdvanced.AddItem(param.Caption, se);
                lci.TextVisible = true;
            }
            else if ((param.ParameterType == typeof(double)) && (param.UseRange))
            {
                SpinEdit se = new SpinEdit();
                se.Name = "CustomSpin" + param.Name;
                se.Properties.MinValue = param.MinValue;
                se.Properties.MaxValue = param.MaxValue;
                se.DataBindings.Add(new Binding("EditValue", param, "Value", false, DataSourceUpdateMode.OnPropertyChanged));
                se.Enabled = !param.ReadOnly;
                this.advancedLayoutItems.Add(se);
                LayoutControlItem lci = layoutControlGroupAdvanced.AddItem(param.Caption, se);
                lci.TextVisible = true;
            }
            else if ((param.ParameterType == typeof(decimal)) && (param.UseRange))
            {
                SpinEdit se = new SpinEdit();
                se.Name = "CustomSpin" + param.Name;
                se.Properties.MinValue = param.MinValue;
                se.Properties.MaxValue = param.MaxValue;
                se.DataBindings.Add(new Binding("EditValue", param, "Value", false, DataSourceUpdateMode.OnPropertyChanged));
                se.Enabled = !param.ReadOnly;
                this.advancedLayoutItems.Add(se);
                LayoutControlItem lci = layoutControlGroupAdvanced.AddItem(param.Caption, se);
                lci.TextVisible = true;
            }
        }

        /// <summary>
        /// Tears down the previous advanced editors, then creates new ones for the current step.
        /// </summary>
        private void ConfigureCustomStepParameters()
        {
            // Clear
            foreach (Control c in this.advancedLayoutItems)
            {
                // Each control is detached from its parent before disposal, and each layout item
                // is removed separately below, so neither the layout nor the list keeps a disposed
                // control.
                c.Parent = null;
                c.Dispose();
            }
            this.advancedLayoutItems.Clear();

            while (layoutControlGroupAdvanced.Items.Count > 0)
                layoutControlGroupAdvanced.RemoveAt(0);

            if (step == null)
                return;

            // Rebuild
            foreach (IC1ProtocolParameter param in step.AllParameters)
            {
                // A parameter appears only when it is visible and the step also agrees to show it.
                if (param.Visible && this.step.ShowParameter(param))
                {
                    // A companion read-only parameter, when the step supplies one, is placed
                    // directly above the parameter it belongs to.
                    IC1ProtocolParameter readonlyParam = step.GetAdditionalReadOnlyParam(param);
                    if (readonlyParam != null)
                    {
                        CreateEditControlForParam(readonlyParam);
                    }
                    CreateEditControlForParam(param);
                }
            }
        }

        /// <summary>
        /// Refreshes every part of the view from the step. Bindings and advanced editors are
        /// rebuilt before the enabled states are set, and the ReadOnly rules run last so they
        /// override anything enabled by the step's own settings. LoadView is also called by the
        /// selection, thermal protocol and reagent handlers after they change the step.
        /// </summary>
        private void LoadView()
        {
            // Load warnings (if any)
            this.UpdateCompleteness();

            // The read-only text box with mixing, loading and run-time figures is shown only in
            // advanced mode.
            if (ControllerSystem.AdvancedMode)
                this.layoutControlItem3.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
            else
                this.layoutControlItem3.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;

            // Load step
            loading = true;
            // Disabling the whole control for a null step blocks every handler that would
            // otherwise use the step.
            this.Enabled = step != null;
            this.experimentChamberAssignmentControl1.ActiveStep = step;
            this.inletAssignmentImageControl1.ProtocolStep = step;

            ConfigureCustomBindings();
            ConfigureCustomStepParameters();

            if (step != null)
            {
                // Completeness is evaluated again once the sub-controls have been given the step.
                this.UpdateCompleteness();

                C1ProtocolChipDefinition chip = step.ChipDef;

                // A step named "Mix 1" in a script named "Run A" gives the caption "Mix 1
                // Properties [Run A]".
                this.groupControlStepProperties.Text = String.Format("{0} Properties [{1}]", step.Name, step.Script.Name);

                // Neutralization can be switched only on reagentless steps, or on standard purge
                // steps when advanced mode is on; for every other step the box just shows
                // step.Neutralize.
                if ((step.StepType == C1ProtocolStepType.Reagentless) || ((step.StepType == C1ProtocolStepType.StandardPurge) && (ControllerSystem.AdvancedMode)))
                    this.checkEditHarmful.Enabled = true;
                else
                    this.checkEditHarmful.Enabled = false;

                checkEditHarmful.Checked = step.Neutralize;

                // Only enable incubation mixing is this is a valid feature for this step...
                if ((chip != null) && (step.StepPerformsMixing()) && (chip.ExperimentChambersCanMix(step)))
                {
                    // Even when the chip can mix in its chambers, mixing during incubation is
                    // offered only when some incubation is set.
                    checkEditMixIncubate.Enabled = step.Incubation.IncubationType != C1ProtocolIncubationType.NoIncubation;
                }
                else
                    checkEditMixIncubate.Enabled = false;

                // The cast relies on the item order set in the constructor; the loading flag keeps
                // this assignment from reaching the selection handler.
                comboBoxEditIncubationType.SelectedIndex = (int)step.Incubation.IncubationType;
                // Temperature is editable only for single-step incubation; room temperature allows
                // just a duration.
                this.spinEditIncubationTemperature.Enabled = !ReadOnly && ((step.Incubation.IncubationType == C1ProtocolIncubationType.SingleStep));
                if ((step.Incubation.IncubationType == C1ProtocolIncubationType.NoIncubation) || (step.Incubation.IncubationType == C1ProtocolIncubationType.TemperatureProfile))
                {
                    // For no incubation and thermal profiles the spin boxes are blanked, since
                    // those types are unbound and have no single temperature or duration.
                    spinEditIncubationTemperature.EditValue = null;
                    spinEditIncubationTemperatureDuration.EditValue = null;
                }
                this.spinEditIncubationTemperatureDuration.Enabled = !ReadOnly && ((step.Incubation.IncubationType == C1ProtocolIncubationType.SingleStep) || (step.Incubation.IncubationType == C1ProtocolIncubationType.CycleAt));
                // This button is not governed by ReadOnly; in read-only mode the profile can still
                // be opened, and the dialog receives the ReadOnly flag.
                this.buttonEditThermalProtocol.Enabled = (step.Incubation.IncubationType == C1ProtocolIncubationType.TemperatureProfile);

                UpdateThermalProtocolView();

                // Priming steps keep their reagent: the selection button is disabled, although the
                // name stays bound.
                if (step.StepType == C1ProtocolStepType.Priming)
                {
                    this.buttonEditReagent.Properties.Buttons[0].Enabled = false;
                }
                else
                {
                    this.buttonEditReagent.Properties.Buttons[0].Enabled = true;
                }

                if (ControllerSystem.AdvancedMode)
                {
                    StringBuilder advanced = new StringBuilder();
                    // Each figure is written on its own line, with the line ending from
                    // Environment.NewLine.
                    advanced.AppendFormat("Mixing time = {0}{1}", step.CalculateMixTime(true), Environment.NewLine);
                    advanced.AppendFormat("Loading time = {0}{1}", step.Param_ReagentLoadTime, Environment.NewLine);

                    // Show estimated run time
                    foreach (var barcode in step.Script.Version.ChipDefinition.Barcodes)
                    {
                        // One estimated run time line is written for each barcode of the script's
                        // chip definition.
                        advanced.AppendFormat("Estimated run time = {0} {1}{2}", barcode.BarcodeString, ControllerScript.GetNonSimulatedEstimatedRunTime(step.Script, barcode), Environment.NewLine);
                    }
                    

                    // Output barcodeString-key=value pairs used for overriding script defaults
                    foreach (var barcode in step.Script.Version.ChipDefinition.Barcodes)
                    {
                        foreach (var item in barcode.ScriptDefaults)
                        {
                            // For a barcode "B1" with a default named "T" of value 5, the line
                            // reads "B1-T = 5".
                            advanced.AppendFormat("{0}-{1} = {2}{3}", barcode.BarcodeString, item.Name, item.Value, Environment.NewLine);
                        }
                    }

                    
                    this.memoEditAdvanced.Text = advanced.ToString();
                }
            }

            // These ReadOnly rules run even for a null step, so the state is consistent however
            // the view was left.
            this.comboBoxEditIncubationType.Enabled = !this.ReadOnly;
            if (this.ReadOnly)
                this.checkEditMixIncubate.Enabled = false;

            // Disabling the Properties group also disables the name, reagent, colour and
            // neutralize editors it contains.
            this.layoutControlGroupAdvanced.Enabled = !this.ReadOnly;
            this.layoutControlGroupProperties.Enabled = !this.ReadOnly;

            this.experimentChamberAssignmentControl1.Enabled = !this.ReadOnly;
            this.inletAssignmentImageControl1.Enabled = !this.ReadOnly;

            // Cleared only after every control has its final value, so user edits from now on
            // reach the handlers.
            loading = false;
        }

        /// <summary>
        /// Load the thermal protocol template designer for the currently selected incubation in this step.
        /// </summary>
        private void UpdateThermalProtocolView()
        {
            if (step == null)
                return;
            // Redraws the profile chart for the step's incubation, starting from where the
            // previous incubation in the script ended.
            ThermalProtocolCreator tpc = new ThermalProtocolCreator(step.Script);

            C1ProtocolIncubation incubation = step.Script.GetPreviousIncubation(step);
            // With no earlier incubation the start temperature is null, and GetThermalProtocol
            // receives that null.
            Double? startTemp = incubation == null ? null : incubation.LastIncubationTemperature();

            // Use the class contained in this control.
            thermalProtocolViewer1.LoadProtocolTemplate(step.Incubation.GetThermalProtocol(startTemp));
        }
 
        /// <summary>
        /// Has no body, so calling it changes nothing.
        /// </summary>
        private void ClearView()
        {
        }

 
        /// <summary>
        /// Update the display to ensure that we are showing help text on any required actions
        /// and are displaying checkmarks on any completed requirements.
        /// </summary>
        private void UpdateCompleteness()
        {
            // Returns before touching any caption for a null step, so the captions keep whatever
            // they last showed.
            if (step == null)
                return;

            // The captions are reset to their base text first, so repeated calls append each
            // suffix only once.
            this.groupControlExperimentChambers.Text = "Experiment Chambers";
            this.groupControlReagentInlets.Text = "IFC Inlets";
            this.layoutControlGroupIncubation.Text = "Incubation";

            if (step != null)       // Show readonly chamber and reagent inlet status...
            {
                // A read-only assignment adds a note, e.g. "Experiment Chambers [Automatically
                // assigned]", and any error text follows after it.
                if (step.ExperimentChambers.ReadOnly)
                    this.groupControlExperimentChambers.Text += " [Automatically assigned]";

                if (step.Reagent.ChipInlets.ReadOnly)
                    this.groupControlReagentInlets.Text += " [Automatically assigned]";
            }

            // StepCompleteness decides the state and the per-area error messages; this method only
            // turns them into captions and icons.
            StepCompleteness sc = new StepCompleteness(step);

            this.groupControlExperimentChambers.CaptionImage = null;
            this.layoutControlGroupIncubation.CaptionImage = null;
            this.groupControlReagentInlets.CaptionImage = null;

            // A configured step gets a check mark on all three areas and returns, so no error text
            // is added.
            if (sc.StepState == ScriptStepState.Configured)
            {
                groupControlExperimentChambers.CaptionImage = global::Pelmemex.C1.ProtocolGen.Properties.Resources.check_mark_3_16blue;
                layoutControlGroupIncubation.CaptionImage = global::Pelmemex.C1.ProtocolGen.Properties.Resources.check_mark_3_16blue;
                groupControlReagentInlets.CaptionImage = global::Pelmemex.C1.ProtocolGen.Properties.Resources.check_mark_3_16blue;
                return;
            }

            // Each area shows its own error independently; an empty or whitespace message leaves
            // that area with no icon.
            if (!String.IsNullOrWhiteSpace(sc.ChamberError))
            {
                groupControlExperimentChambers.Text += " - " + sc.ChamberError;
                groupControlExperimentChambers.CaptionImage = global::Pelmemex.C1.ProtocolGen.Properties.Resources.error_16_blue;
            }

            if (!String.IsNullOrWhiteSpace(sc.ProtocolError))
            {
                layoutControlGroupIncubation.Text += " - " + sc.ProtocolError;
                layoutControlGroupIncubation.CaptionImage = global::Pelmemex.C1.ProtocolGen.Properties.Resources.error_16_blue;
            }

            if (!String.IsNullOrWhiteSpace(sc.ChipInletError))
            {
                groupControlReagentInlets.Text += " - " + sc.ChipInletError;
                groupControlReagentInlets.CaptionImage = global::Pelmemex.C1.ProtocolGen.Properties.Resources.error_16_blue;
            }
        }

        /// <summary>
        /// Turns the selected text into an incubation type and reloads, because the spin bindings
        /// and enabled states depend on the type.
        /// </summary>
        private void comboBoxEditIncubationType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selections made by LoadView itself are ignored here, so loading cannot write the
            // type back or start a nested reload.
            if (loading)
                return;

            if (comboBoxEditIncubationType.SelectedItem == null)
                return;

            // The item text is matched literally, so renaming an item in the constructor also
            // needs a change here; any unmatched text falls to no incubation.
            if (comboBoxEditIncubationType.SelectedItem.ToString() == "Single Step")
                step.Incubation.IncubationType = C1ProtocolIncubationType.SingleStep;
            else if (comboBoxEditIncubationType.SelectedItem.ToString() == "Room Temperature")
                step.Incubation.IncubationType = C1ProtocolIncubationType.CycleAt;
            else if (comboBoxEditIncubationType.SelectedItem.ToString() == "Protocol")
                step.Incubation.IncubationType = C1ProtocolIncubationType.TemperatureProfile;
            else
                step.Incubation.IncubationType = C1ProtocolIncubationType.NoIncubation;
            
            LoadView();
        }

        /// <summary>
        /// Launch the thermal protocol editor to modify how the instrument should cycle temperature over time.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonEditThermalProtocol_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // Only an OK result stores the edited template and reloads, so a cancelled dialog
            // leaves the step untouched.
            ProtocolEditorDialog ed = new ProtocolEditorDialog(this.ReadOnly);
            ed.Template = step.Incubation.ThermalProtocolTemplate;
            if (ed.ShowDialog(this) == DialogResult.OK)
            {
                step.Incubation.ThermalProtocolTemplate = ed.Template;
                LoadView();
            }
        }

        /// <summary>
        /// Asks the script controller to add or remove the neutralizing reagent step, then shows
        /// whatever state the step actually ended in.
        /// </summary>
        private void checkEditHarmful_CheckedChanged(object sender, EventArgs e)
        {
            if (step == null || loading)
                return;
           // Nothing is done if the box already matches the step, such as after the re-sync below.
           if (checkEditHarmful.Checked != step.Neutralize)
            {
                try
                {
                    if (checkEditHarmful.Checked)
                        ControllerScript.SetStepNeutralization(step.Script, step, checkEditHarmful.Checked);
                    else
                        ControllerScript.RemoveNeutralizingReagentStep(step.Script, step);
                }
                catch (ControllerChipInlet.NeutralizeException ex)
                {
                    // A refused change is reported and the step keeps its previous value.
                    XtraMessageBox.Show(ex.Message);
                }
            }
            // The box is re-synced to step.Neutralize under the loading flag, so a refused change
            // is visibly undone and this assignment does not run the handler again.
            loading = true;
            checkEditHarmful.Checked = step.Neutralize;
            loading = false;
        }

        private void textEditStepName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Clearing all errors first means a name fixed since the last check no longer shows
            // the message.
            dxErrorProvider1.ClearErrors();

            if ((step.Script != null) && (step.Script.StepNameInUse(step, textEditStepName.Text)))
            {
                dxErrorProvider1.SetError(textEditStepName, "Step names must be unique");
                // Cancelling keeps focus in the box and stops the binding from writing a duplicate
                // name into the step.
                e.Cancel = true;
            }

        }

        /// <summary>
        /// Show the Reagent selection wizard to select a reagent or reagent mix for this step.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonEdit1_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            // Opens the reagent selection dialog. Picking a reagent to reuse shares that reagent
            // object with this step; picking a mix copies its definition into the step's current
            // reagent after the user confirms.
            ReagentSelectForm rsf = new ReagentSelectForm(step.Script, step.StepType, protocolControl);
            if (rsf.ShowDialog(this) == DialogResult.OK)
            {
                if (rsf.SelectedReuseReagent != null)
                {
                    // The step now shares the chosen reagent, and inlet assignments for reagents
                    // no longer used anywhere in the script are cleared so the automatic
                    // assignment can redo them.
                    step.Reagent = rsf.SelectedReuseReagent;

                    // Do not use "SetChipInletAssignments" here.  It attempts to preserve inlet selection if only the color of an existing reagent
                    // is changed, and in this case, choosing a different reagent to reuse might have changed the reagent manufacturer, such that
                    // host changes need to be done.  The automatic assignment logic will handle this correctly in all cases.
                    ControllerChipInlet.ClearUnusedReagentsChipInletAssignments(step.Script);
                }
                else if (rsf.SelectedReagentMix != null)
                {
                    // The count includes this step, so a result above 1 means at least one other
                    // step shares the reagent and will see the copied definition.
                    if (step.Script.Steps.Count(x => x.Reagent.GUID == step.Reagent.GUID) > 1)
                    {
                        string message = String.Format("The reagent assigned to this step is also reused in other steps.\r\n" +
                            "A change to the definition of the reagent mix will be reflected in the other steps which reuse this reagent.\r\n\r\n" +
                            "Are you sure you want to change the reagent mix definition?");
                        // Cancel leaves the step and its shared reagent unchanged and skips the
                        // reload.
                        if (XtraMessageBox.Show(message, "Reagent Mix", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
                            return;
                    }
                    else
                    {
                        string message = String.Format("The selected reagent mix \"{0}\" will be applied to the reagent mix definition of the selected step." +
                             "\r\nThis will overwrite any current reagent mix defintion for the step.\r\nContinue?", rsf.SelectedReagentMix.Name);
                        DialogResult dr = XtraMessageBox.Show(message, "Reagent Mix", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        // Any answer but Yes leaves the reagent definition as it was.
                        if (dr != DialogResult.Yes)
                            return;
                    }
                    step.Reagent.CopyFromReagentMix(rsf.SelectedReagentMix);
                    // Raising StepChanged lets other views, including this one through
                    // protocolControl_StepChanged, reload with the new definition.
                    step.OnStepChanged();  // Braodcasts step changes in case this mixrt is used by other sibling steps.
                }

                LoadView();
            }
        }

        /// <summary>
        /// Rejects a reagent name that is empty or only whitespace, keeping the old value and
        /// showing an error; a null new value passes unchecked.
        /// </summary>
        private void buttonEditReagent_EditValueChanging(object sender, ChangingEventArgs e)
        {
            // Earlier error text is cleared before each check, so a valid value removes the
            // message.
            this.buttonEditReagent.ErrorText = null;
            if (e.NewValue == null)
                return;
            if (string.IsNullOrWhiteSpace(e.NewValue.ToString()))
            {
                e.Cancel = true;
                this.buttonEditReagent.ErrorText = "Value must be defined";
            }
        }

        /// <summary>
        /// The handler is attached by the designer but has an empty body, so reagent name changes
        /// have no effect here beyond the binding.
        /// </summary>
        private void buttonEditReagent_EditValueChanged(object sender, EventArgs e)
        {
            
        }

    }
}
