/*
 * Shows a chip's experiment chambers for one script step, colors every chamber that any step of
 * the script has assigned, and lets the user assign or clear the active step's chambers through a
 * popup menu. Setting ActiveStep runs DisplayStep, which clears the chamber view, repaints
 * assignments through DisplayScript, shows the required reagent volume in advanced mode, and marks
 * the step's valid chambers selectable unless the step's chambers are read-only. A chamber click
 * asks ControllerExperimentChamber what is allowed and builds the popup from the answers. The menu
 * buttons then hand either the clicked chamber ID, kept in the button's Tag, or 0 to
 * SelectExperimentChamber.
 */
using System;
using DevExpress.XtraEditors;
using Pelmemex.C1.ProtocolGen.Properties;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Pelmemex.C1.ProtocolGen.UI.Controls;
using DevExpress.XtraBars;

namespace Pelmemex.C1.ProtocolGen.Controls
{
    public partial class ControlExperimentChamberAssignment : XtraUserControl
    {
        public ControlExperimentChamberAssignment()
        {
            InitializeComponent();
            // Set after InitializeComponent, because the chamber control only exists once the
            // designer code has created it.
            experimentChamberControl1.AllowSelection = true;
        }

        /// <summary>
        /// Null means no step is shown: DisplayStep stops after clearing, and chamber clicks are
        /// ignored.
        /// </summary>
        protected C1ProtocolScriptStep activeStep = null;
        /// <summary>
        /// Keeps the designer from listing or serializing the property, so assigning it never runs
        /// DisplayStep at design time.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public C1ProtocolScriptStep ActiveStep
        {
            get { return activeStep; }
            set
            {
                // Every assignment redraws the whole view, even when the same step is assigned
                // again.
                activeStep = value;
                DisplayStep();
            }
        }

        /// <summary>
        /// Reads the step type from activeStep, not from the script, so activeStep must already be
        /// set; DisplayStep guarantees this by returning early on a null step.
        /// </summary>
        public void DisplayScript(C1ProtocolScript script)
        {
            // configure the instrument type
            if (script == null)
                return;

            ConfigureStepType(activeStep.StepType);

            if (activeStep.StepType == C1ProtocolStepType.LoadIntraLayerFluid)
            {
                // ConfigureStepType sets both chamber groups on each call, so this second call
                // replaces the first. For example, an intra-layer fluid step under a BulkFluid
                // parent first disables DX10 and DX9, then enables DX10.
                ConfigureStepType(activeStep.ParentStepType);
            }

            // Goes through every step, not just the active one, so chambers taken by other steps
            // also show their reagent colors; IDs with no matching chamber are skipped.
            foreach (C1ProtocolScriptStep s in script.Steps)
            {
                foreach (ExperimentChamberID id in s.ExperimentChamberAssigments)
                {
                    ExperimentChamberControl.ExperimentChamber chamber = experimentChamberControl1.GetChamberByID(id);
                    if (chamber != null)
                    {
                        chamber.Assigned = true;
                        chamber.AssignedColor = s.Reagent.DisplayColor;
                        // A chamber shared by several steps collects each step's color, while
                        // AssignedColor is left holding the color of the last such step.
                        chamber.AddAssignedColor(s.Reagent.DisplayColor);
                    }
                }
            }
        }

        private void ConfigureStepType(C1ProtocolStepType type)
        {
            // the dx10 and dx9 get applied to Bulk fluid, array or carry overs
            experimentChamberControl1.EnableChambersByType(type == C1ProtocolStepType.BulkFluid, false, ExperimentChamberControl.ExperimentChamberType.DX10);
            // BulkFluid enables only DX10, LoadCarryover or LoadArray enables only DX9, and every
            // other type disables both groups.
            experimentChamberControl1.EnableChambersByType(type == C1ProtocolStepType.LoadCarryover || type == C1ProtocolStepType.LoadArray, false, ExperimentChamberControl.ExperimentChamberType.DX9);
        }

        public void ClearDisplay()
        {
            experimentChamberControl1.ClearDisplay();
        }

        public void DisplayStep()
        {
            // Clearing first keeps colors and selection state from the previously shown step from
            // carrying over.
            ClearDisplay();
            if (activeStep == null)
                return;

            DisplayScript(activeStep.Script);

            labelControlRequiredVolume.Text = string.Empty;
            if (ControllerSystem.AdvancedMode)
            {
                VolumeCalculator volCalc = new VolumeCalculator(activeStep.Script.Version.ChipDefinition, activeStep.Script, false);
                float? fvalue = volCalc.TotalReagentRequiredVolume(activeStep.Reagent);
                // A null volume from the calculator is shown as "N/A" rather than as an empty
                // number.
                labelControlRequiredVolume.Text = string.Format("Required reagent volume {0} µl", fvalue.HasValue ? fvalue.Value.ToString() : "N/A");
            }
            else
                labelControlRequiredVolume.Text = string.Empty;


            List<ExperimentChamberID> validExperimentChambers = ControllerExperimentChamber.GetValidExperimentChambers(activeStep);
            foreach(ExperimentChamberID id in validExperimentChambers)
            {
                // A read-only step still shows its valid chambers but makes them unselectable.
                experimentChamberControl1.GetChamberByID(id).Selectable = !activeStep.ExperimentChambers.ReadOnly;
            }

            this.Refresh();
        }

        private void experimentChamberControl1_ChamberClicked_1(ExperimentChamberID arg1, Keys arg2)
        {
            // this is an activeStep based control
            if (activeStep == null || activeStep.Script == null)
                return;

            // All four menu items are hidden first, so each click shows only the items that fit
            // the current state.
            barStaticItemAssignmentMessage.Visibility =
                barStaticItemMessage.Visibility =
                barButtonItemChamberAssignment.Visibility =
                barButtonItemClearAssignment.Visibility = BarItemVisibility.Never;

            // determine if we can assign this step, the step must be valid and the previous steps must be valid
            if (!ControllerExperimentChamber.CanAssignExperimentChambers(activeStep))
            {
                barStaticItemMessage.Caption = string.Format("The previous step is not complete");
                barStaticItemMessage.Visibility = BarItemVisibility.Always;
            }
            else
            {
                ExperimentChamberID[] possibleSelection = ControllerExperimentChamber.GetExperimentChamberSelection(activeStep, arg1);
                // The two lists are compared as comma-joined strings, so order matters: a
                // selection of {a,b} matches a current assignment of {a,b} but not one of {b,a}.
                string toBeAssigned = string.Join(",", possibleSelection);
                string currentAssignment = string.Join(",", activeStep.ExperimentChamberAssigments);

                // if there are already assigned chambers then show the clear option
                if (activeStep.ExperimentChamberAssigments.Length > 0)
                {
                    // The clear option is added next to whichever message or button the checks
                    // below show.
                    barButtonItemClearAssignment.Visibility = BarItemVisibility.Always;
                }

                // An empty selection means the clicked chamber cannot be given to this step.
                if (possibleSelection.Length == 0)
                {
                    barStaticItemMessage.Caption = string.Format("Chamber {0} is already assigned to a previous step", arg1);
                    barStaticItemMessage.Visibility = BarItemVisibility.Always;
                }
                else if (toBeAssigned == currentAssignment)
                {
                    // already assigned to this step, its okay
                    if (possibleSelection.Length == 1)
                    {
                        barStaticItemMessage.Caption = string.Format("Chamber {0} is already assigned to {1}", currentAssignment, activeStep.Name);
                    }
                    else
                    {
                        barStaticItemMessage.Caption = string.Format("Chambers {0} are already assigned to {1}", currentAssignment, activeStep.Name);
                    }
                    barStaticItemMessage.Visibility = BarItemVisibility.Always;
                }
                else
                {
                    if (possibleSelection.Length == 1)
                    {
                        barButtonItemChamberAssignment.Caption = string.Format("Assign chamber {0} to {1}", toBeAssigned, activeStep.Name);
                    }
                    else
                    {
                        barButtonItemChamberAssignment.Caption = string.Format("Assign chambers {0} to {1}", toBeAssigned, activeStep.Name);
                    }
                    // Only the clicked chamber is stored, not the whole selection; the assign
                    // handler reads it back from Tag.
                    barButtonItemChamberAssignment.Tag = arg1;
                    barButtonItemChamberAssignment.Visibility = BarItemVisibility.Always;
                }
            }

            // The popup opens at the cursor in every branch, even when it only holds a message.
            popupMenu1.ShowPopup(barManager1, Cursor.Position);
        }



        private void experimentChamberControl1_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void experimentChamberControl1_MouseHover(object sender, EventArgs e)
        {
        }

        private void ControlExperimentChamberAssignment_MouseHover(object sender, EventArgs e)
        {
        }

        private void barButtonItemChamberAssignment_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Without a stored chamber ID there is nothing to assign, so the click does nothing.
            if (e.Item.Tag == null)
                return;

            ExperimentChamberID id = (ExperimentChamberID)e.Item.Tag;

            // The user is warned when the chamber is already used by another step; answering No
            // leaves the assignment unchanged.
            if (ControllerExperimentChamber.IsChamberAssignedToProceedingStep(activeStep.Script, id, activeStep))
            {
                DialogResult ret = XtraMessageBox.Show(MessageStrings.CHAMBER_ALREADY_ASSIGNED, "Assign Chamber", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (ret == DialogResult.No)
                    return;
            }
            ControllerExperimentChamber.SelectExperimentChamber(activeStep, id);

        }

        private void barButtonItemClearAssignment_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Sends 0 in place of a chamber ID through the same call that assignment uses.
            ControllerExperimentChamber.SelectExperimentChamber(activeStep, 0);
        }
    }
}
