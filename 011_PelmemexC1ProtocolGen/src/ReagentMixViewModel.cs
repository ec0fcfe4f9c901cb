/*
 * Flattens a reagent's nested mix tree into an ordered list of rows, one per mix level, and
 * exposes each row's name, color, instructions and chamber assignments for editing. The static
 * builders walk ReagentMixComposition.ReagentComponents recursively through the private
 * AddReagentComponentMixes overloads, and every call appends to one shared list, so the list order
 * encodes the tree. In bottom-up order nested components come before their parent and the reagent
 * row comes last; in topdown order the reagent row comes first. Each row keeps references to the
 * underlying reagent, mix, component and step, and its setters write through to those objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;


namespace Pelmemex.C1.ProtocolGen
{
    /// <summary>
    /// Which fields are set depends on the constructor: a component row has reagentComponent, a
    /// reagent row does not, and step is set only by the step-based constructors. The display
    /// properties below branch on that combination.
    /// </summary>
    public class ReagentMixViewModel
    {
        protected C1ProtocolReagent reagent;
        protected ReagentMix reagentMix;
        /// <summary>
        /// Null on the top-level reagent row. When it is non-null the row is a nested component
        /// row, which changes HeaderText, ReagentName and the chamber properties.
        /// </summary>
        protected ReagentComponent reagentComponent;
        /// <summary>
        /// Set only on step-based rows. HeaderText and both chamber properties depend on it.
        /// </summary>
        protected C1ProtocolScriptStep step;

        /// <summary>
        /// Builds bottom-up rows for a reagent that has no step, with the reagent's own row
        /// appended after all component rows. Example: reagent R holds component A, which holds B,
        /// and each has a mix; this yields rows B, A, R. A null reagent gives an empty list.
        /// </summary>
        public static List<ReagentMixViewModel> GetReagentViewsByReagent(C1ProtocolReagent reagent)
        {
            var rmixViews = new List<ReagentMixViewModel>();
            if (reagent == null)
            {
                return rmixViews;
            }

            foreach (var component in reagent.ReagentMixComposition.ReagentComponents)
            {
                // recursive "wave"
                AddReagentComponentMixes(reagent, component, rmixViews);
            }

            ReagentMixViewModel rmixVm1 = new ReagentMixViewModel(reagent);
            rmixViews.Add(rmixVm1);

            return rmixViews;
        }


        /// <summary>
        /// Does the same component walk as the single-reagent overload. Instead of one reagent row,
        /// it appends one row per supplied step, each pairing that step with the reagent. The
        /// component rows carry no step, and an empty steps array leaves only component rows.
        /// </summary>
        public static List<ReagentMixViewModel> GetReagentViewsByReagent(C1ProtocolScriptStep[] steps, C1ProtocolReagent reagent)
        {
            var rmixViews = new List<ReagentMixViewModel>();
            if (reagent == null)
            {
                return rmixViews;
            }

            foreach (var component in reagent.ReagentMixComposition.ReagentComponents)
            {
                // recursive "wave"
                AddReagentComponentMixes(reagent, component, rmixViews);
            }

            foreach (var step in steps)
            {
                ReagentMixViewModel rmixVm = new ReagentMixViewModel(step, reagent);
                rmixViews.Add(rmixVm);
            }

            return rmixViews;
        }

        /// <summary>
        /// topdown selects pre-order or post-order, and every row here carries the step. For R &gt;
        /// A &gt; B, topdown gives R, A, B; otherwise the order is B, A, R.
        /// </summary>
        public static List<ReagentMixViewModel> GetReagentViewsByStep(C1ProtocolScriptStep step, bool topdown)
        {
            var rmixViews = new List<ReagentMixViewModel>();
            if (step == null || step.Reagent == null)
            {
                return rmixViews;
            }
            if (topdown == true)
            {
                ReagentMixViewModel itemvm = new ReagentMixViewModel(step, step.Reagent);
                rmixViews.Add(itemvm);
                // top is always expanded
            }

            foreach (var component in step.Reagent.ReagentMixComposition.ReagentComponents)
            {
                // recursive "wave"
                AddReagentComponentMixes(step, component, rmixViews, topdown);
            }

            if (topdown == false)
            {
                // top is always expanded
                ReagentMixViewModel rmixVm1 = new ReagentMixViewModel(step, step.Reagent);
                rmixViews.Add(rmixVm1);
            }

            return rmixViews;
        }

        /// <summary>
        /// Concatenates the per-step tree for each step of the script in step order, using the same
        /// ordering as the single-step overload. Steps without a reagent add no rows.
        /// </summary>
        public static List<ReagentMixViewModel> GetReagentViewsByStep(C1ProtocolScript script, bool topdown)
        {
            var rmixViews = new List<ReagentMixViewModel>();
            if (script == null)
            {
                return rmixViews;
            }

            foreach (var step in script.Steps)
            {
                if (step.Reagent != null)
                {
                    if (topdown == true)
                    {
                        ReagentMixViewModel itemvm = new ReagentMixViewModel(step, step.Reagent);
                        rmixViews.Add(itemvm);
                        // top is always expanded
                    }
                    foreach (var component in step.Reagent.ReagentMixComposition.ReagentComponents)
                    {
                        // recursive "wave"
                        AddReagentComponentMixes(step, component, rmixViews, topdown);
                    }
                    if (topdown == false)
                    {
                        // top is always expanded
                        ReagentMixViewModel rmixVm1 = new ReagentMixViewModel(step, step.Reagent);
                        rmixViews.Add(rmixVm1);
                    }
                }
            }

            return rmixViews;
        }

        /// <summary>
        /// Adds this component's row before or after its sub-components, depending on topdown. A
        /// component with no mix composition is skipped along with everything below it, because its
        /// children are reachable only through that mix.
        /// </summary>
        private static void AddReagentComponentMixes(
            C1ProtocolScriptStep step,
            ReagentComponent component,
            List<ReagentMixViewModel> list, bool topdown
        )
        {
            if (component == null || component.ReagentMixComposition == null)
            {
                return;
            }

            if (topdown == true)
            {
                ReagentMixViewModel rmixVm1 = new ReagentMixViewModel(step, component);
                list.Add(rmixVm1);
            }
            foreach (var subC in component.ReagentMixComposition.ReagentComponents)
            {
                AddReagentComponentMixes(step, subC, list, topdown);
            }

            if (topdown == false)
            {
                ReagentMixViewModel rmixVm1 = new ReagentMixViewModel(step, component);
                list.Add(rmixVm1);
            }
        }

        /// <summary>
        /// Always post-order: sub-components are added first, then this component's row, which is
        /// tagged with the reagent but no step.
        /// </summary>
        private static void AddReagentComponentMixes(
            C1ProtocolReagent reagent, 
            ReagentComponent component, 
            List<ReagentMixViewModel> list
        )
        {
            if (component == null || component.ReagentMixComposition == null)
            {
                return;
            }

            foreach (var subC in component.ReagentMixComposition.ReagentComponents)
            {
                AddReagentComponentMixes(reagent, subC, list);
            }

            ReagentMixViewModel rmixVm = new ReagentMixViewModel(reagent, component);
            list.Add(rmixVm);
        }

        /// <summary>
        /// A row built this way has no reagent, component or step, so it shows black and exposes no
        /// chambers.
        /// </summary>
        public ReagentMixViewModel(ReagentMix reagentMix)
        {
            this.reagentMix = reagentMix;
        }

        /// <summary>
        /// The reagent must be non-null because its mix is read here.
        /// </summary>
        public ReagentMixViewModel(C1ProtocolScriptStep step, C1ProtocolReagent reagent)
        {
            this.step = step;
            this.reagent = reagent;
            this.reagentMix = reagent.ReagentMixComposition;
        }

        public ReagentMixViewModel(C1ProtocolReagent reagent)
        {
            this.reagent = reagent;
            this.reagentMix = reagent.ReagentMixComposition;
        }

        /// <summary>
        /// The row's mix is the component's own nested mix, not the parent reagent's mix.
        /// ReagentComponents and SpecialInstructions therefore act one level down.
        /// </summary>
        public ReagentMixViewModel(C1ProtocolReagent reagent, ReagentComponent reagentComponent)
        {
            this.reagent = reagent;
            this.reagentComponent = reagentComponent;
            this.reagentMix = reagentComponent.ReagentMixComposition;
        }

        /// <summary>
        /// The reagent is taken from the step, so this row reports the color of the step's reagent.
        /// </summary>
        public ReagentMixViewModel(C1ProtocolScriptStep step, ReagentComponent reagentComponent)
        {
            this.step = step;
            this.reagent = step.Reagent;
            this.reagentComponent = reagentComponent;
            this.reagentMix = reagentComponent.ReagentMixComposition;
        }

        public C1ProtocolReagent Reagent
        {
            get
            {
                return reagent;
            }
        }

        public ReagentMix ReagentMix
        {
            get
            {
                return reagentMix;
            }
        }

        public ReagentComponent ReagentComponent
        {
            get
            {
                return reagentComponent;
            }
        }

        public C1ProtocolScriptStep Step
        {
            get
            {
                return step;
            }
        }

        /// <summary>
        /// Returns the mix's own list, so adding or removing entries changes the model directly.
        /// </summary>
        public List<ReagentComponent> ReagentComponents
        {
            get
            {
                return reagentMix.ReagentComponents;
            }
        }

        /// <summary>
        /// Writes go straight into the referenced mix, so every row built over the same mix sees
        /// the change.
        /// </summary>
        public string SpecialInstructions
        {
            get
            {
                return reagentMix.SpecialInstructions;
            }
            set
            {
                reagentMix.SpecialInstructions = value;
            }
        }

        /// <summary>
        /// The getter tries the row's reagent color first, then the step's reagent color, then
        /// black.
        /// </summary>
        public System.Drawing.Color DisplayColor
        {
            get
            {
                Color color = Color.Black;
                if (reagent != null)
                {
                    color = reagent.DisplayColor;
                }

                else if (step != null)
                {
                    color = step.Reagent.DisplayColor;
                }
                return color; 
            }
            // Only a row holding a reagent stores the color; on any other row the assigned value
            // is dropped.
            set
            {
                if (reagent != null)
                {
                    reagent.DisplayColor = value;
                }
            }
        }

        /// <summary>
        /// The checks run in the order component, step, mix, reagent. A reagent row without a step
        /// therefore shows the mix name whenever the reagent has a mix.
        /// </summary>
        public string HeaderText
        {
            get
            {
                if (reagentComponent != null)
                {
                    return string.Format("Reagent : {0}", reagentComponent.Name);
                }
                if (step != null)
                {
                    return string.Format("Step: {0}", step.Name);
                }
                if (reagentMix != null)
                {
                    return string.Format("Reagent Mix: {0}", reagentMix.Name);
                }
                if (reagent != null)
                {
                    return string.Format("Reagent: {0}", reagent.Name);
                }
                return string.Empty;
            }        
        }

        /// <summary>
        /// Only a step's top-level row, with a step set and no component, exposes the step's
        /// chamber assignments. Component rows and rows without a step get an empty array.
        /// </summary>
        public ExperimentChamberID[] ExperimentChamberIDs
        {
            get
            {
                if (reagentComponent == null && step != null)
                {
                    return step.ExperimentChamberAssigments;
                }
                return new ExperimentChamberID[0];
            }
        }

        /// <summary>
        /// Uses the same condition as ExperimentChamberIDs and joins the IDs with commas; otherwise
        /// the result is an empty string.
        /// </summary>
        public string ExperimentChambers
        {
            get
            {
                string chambers = string.Empty;
                if (reagentComponent == null && step != null)
                {
                    chambers = string.Join(",", step.ExperimentChamberAssigments);
                }
                return chambers;
            }
        }
        /// <summary>
        /// The getter prefers reagent over mix. The setter writes to every non-null target, except
        /// that a component row renames the component and its own mix but not the parent reagent.
        /// </summary>
        public string ReagentName
        {
            // A component row returns the component's name even though its reagent field is also
            // set.
            get
            {
                if (reagentComponent != null)
                {
                    return reagentComponent.Name;
                }
                if (reagent != null)
                {
                    return reagent.Name;
                }
                if (reagentMix != null)
                {
                    return reagentMix.Name;
                }

                return string.Empty;
            }
            set
            {
                if (reagentComponent != null)
                {
                    reagentComponent.Name = value;
                }

                if (reagentMix != null)
                {
                    reagentMix.Name = value;
                }

                if (reagent != null && reagentComponent == null)
                {
                    reagent.Name = value;
                }
            }
        }
    }
}
