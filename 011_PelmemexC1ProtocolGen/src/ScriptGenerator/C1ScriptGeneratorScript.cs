/*
 * Builds one script text for a protocol script and chip barcode definition by filling text
 * templates. The constructor runs Generate, which follows these steps in order. It renders a code
 * segment for each step, once per assigned inlet, from step-type templates and sorts the segments
 * into per-type lists. It renders the barcode's script fragments, splicing those lists in at
 * marker lines. It then loads the main template, inserts the fragments and replaces header
 * placeholders. Thermal protocols go into the generator's application-wide list so later lookups
 * for the same step reuse one file name. The finished (file-safe name, text) pair is read through
 * GeneratedScripts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

using Pelmemex.VelnoRia.DataModel.Protocol;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Pelmemex.VelnoRia.Common;
using static Pelmemex.C1.Programmability.C1Licensing;
using System.Reflection;
using System.Diagnostics;

namespace Pelmemex.C1.ProtocolGen.ScriptGenerator
{
    /// <summary>
    /// All work happens inside the constructor, and the segment and fragment lists only ever grow,
    /// so after construction they describe exactly one generation run.
    /// </summary>
    public class C1ScriptGeneratorScript
    {
        protected C1ScriptGenerator GEN;
        protected C1ProtocolScript script;
        protected string publicationSupportedBarcodes;

        // State variables
        private Hashtable versionVariables = new Hashtable();
        private Hashtable scriptVariables = new Hashtable();

        // tracking the thermal protocols that are used by this script from scripts that belong to the same application
        private List<Tuple<C1ProtocolScriptStep, Guid, ProtocolModelTemplate>> scriptThermalProtocols =
            new List<Tuple<C1ProtocolScriptStep, Guid, ProtocolModelTemplate>>();

        // the generate script
        private List<Tuple<string, string>> generatedScripts = new List<Tuple<string, string>>();

        // the step segments (function calls for each step in the script)
        private List<string> configCaptureFlowthroughSegments = new List<string>();
        /// <summary>
        /// Every segment goes into one combined list and at most one specific list (Harvest only
        /// into its own). The combined count therefore equals the sum of its two specific counts;
        /// for example, two Capture and one Flowthrough segment give counts 3, 2 and 1.
        /// </summary>
        private List<string> configCaptureSegments = new List<string>();
        private List<string> configFlowthroughSegments = new List<string>();
        private List<string> configMixBackloadSegments = new List<string>();
        private List<string> configMixSegments = new List<string>();
        private List<string> configBackloadSegments = new List<string>();
        private List<string> configHarvestSegments = new List<string>();

        /// <summary>
        /// Pairs of (fragment name, rendered text) built by CreateSubScripts; ApplySubScripts
        /// inserts each text wherever a line holds the marker &lt;!name!&gt;.
        /// </summary>
        private List<Tuple<string, string>> subScriptsFragments = new List<Tuple<string, string>>();

        protected C1ProtocolChipDefinition.BarcodeDefinition barcode;

        /// <summary>
        /// Comma-separated barcode list; it stays null when the three-argument constructor is used,
        /// and then the barcode definition's own BarcodeSupport entries are used instead.
        /// </summary>
        public string PublicationSupportedBarcodes
        {
            get 
            {
                return this.publicationSupportedBarcodes;
            }
        }

        public C1ProtocolChipDefinition.BarcodeDefinition Barcode
        {
            get
            {
                return this.barcode;
            }
        }

        public C1ProtocolScript Script
        {
            get 
            {
                return this.script;
            }
        }

        /// <summary>
        /// Generate runs immediately, so the generator's chipDef, chipInletMap, security and
        /// applicationThermalProtocols must already be set up before this object is built.
        /// </summary>
        public C1ScriptGeneratorScript(C1ScriptGenerator gen, C1ProtocolScript script, C1ProtocolChipDefinition.BarcodeDefinition barcode)
        {
            GEN = gen;
            this.script = script;
            this.barcode = barcode;
            Generate();
        }
        /// <summary>
        /// When supportedBarcodes is non-blank, its first entry is used in the script name and the
        /// whole list fills the SUPPORTED_BARCODES fragment.
        /// </summary>
        public C1ScriptGeneratorScript(C1ScriptGenerator gen, C1ProtocolScript script, C1ProtocolChipDefinition.BarcodeDefinition barcode, string supportedBarcodes)
        {
            GEN = gen;
            this.script = script;
            this.barcode = barcode;
            this.publicationSupportedBarcodes = supportedBarcodes;
            Generate();
        }

        /// <summary>
        /// Returns a new array on each call; the underlying list gets exactly one pair, added at
        /// the end of Generate.
        /// </summary>
        public Tuple<string, string>[] GeneratedScripts
        {
            get
            {
                return generatedScripts.ToArray();
            }
        }

        /// <summary>
        /// Gives the thermal protocol placeholder an empty quoted string literal by default, so a
        /// step without incubation still yields valid template text; SetStepValueLookups overwrites
        /// it when a protocol is found.
        /// </summary>
        protected void InitStepLookup(Hashtable lookup) 
        {
            lookup["#####THERMAL_PROTOCOL_FILE#####"] = string.Format("\"\"");
        }

        protected void SetReagentValueLookups(ref Hashtable lookup, C1ProtocolReagent reagent)
        {

        }

        /// <summary>
        /// For each Image reagent with a field name, maps that field to its first inlet assignment,
        /// or to -1 when it has none. Generate repeats the same mapping over the whole main
        /// template.
        /// </summary>
        protected void SetScriptValueLookups(ref Hashtable lookup, C1ProtocolScript script)
        {
            IEnumerable<C1ProtocolReagent> owsReagents = script.Reagents.Where(x => x.StepType == C1ProtocolStepType.Image);
            foreach (C1ProtocolReagent reagent in owsReagents)
            {
                if (!string.IsNullOrWhiteSpace(reagent.Field))
                {
                    lookup[reagent.Field] = -1; // -1 by default

                    // if image reagent is used
                    if (reagent.ChipInletAssigments.Length > 0)
                    {
                        // Only the first assignment is used; any further assignments on the
                        // reagent are ignored here.
                        lookup[reagent.Field] = reagent.ChipInletAssigments[0]; // we currently support one OWS assignment per reagent
                    }
                }
            }
        }

        /// <summary>
        /// Step name is flattened to one line with quotes escaped; the Neutralize flag becomes the
        /// text True or False, which matches Python's boolean literals.
        /// </summary>
        protected void SetStepValueLookups(ref Hashtable lookup, C1ProtocolScriptStep step)
        {
            lookup["#####STEP_NAME#####"] = PythonDelimitString(step.Name);
            lookup["#####REAGENT_HARMFUL#####"] = step.Neutralize.ToString();

            if (step.Reagent != null && step.Incubation != null)
            {
                if (step.Incubation.MixWhileIncubateParam != null)
                {
                    lookup[step.Incubation.MixWhileIncubateParam.Field] = step.Incubation.MixWhileIncubateParam.StringValue;
                }

                // locate existing thermal protocol which is better than generating a new one
                Tuple<C1ProtocolScriptStep, Guid, ProtocolModelTemplate> thermalProtocolItem =
                    GEN.applicationThermalProtocols.FirstOrDefault(x => x.Item1 == step);

                // only generate a new one if no thermal protocol was located
                if (thermalProtocolItem == null) 
                {
                    // The previous incubation's last temperature is passed to GetThermalProtocol
                    // so the new profile can depend on where the earlier one ended; it stays null
                    // when no earlier incubation exists.
                    C1ProtocolIncubation previousIncubation = step.Script.GetPreviousIncubation(step);
                    double? lastTemperature = null;
                    if (previousIncubation != null)
                    {
                        lastTemperature = previousIncubation.LastIncubationTemperature();
                    }

                    ProtocolModelTemplate thermalProtocol = step.Incubation.GetThermalProtocol(lastTemperature);

                    if (thermalProtocol != null)
                    {
                        // A fresh Guid names the protocol file. The item is keyed by the step
                        // object in the shared list, so a later call for the same step, such as
                        // the next inlet of that step, finds it and reuses the same Guid.
                        Guid g = Guid.NewGuid();
                        thermalProtocolItem = new Tuple<C1ProtocolScriptStep, Guid, ProtocolModelTemplate>(step, g, thermalProtocol);
                        GEN.applicationThermalProtocols.Add(thermalProtocolItem);
                    }
                }

                // remember the tharmalprotocol for the applicat
                if (thermalProtocolItem != null)
                {
                    // Every located or created protocol is recorded so that
                    // GetRequiredFilesScriptLines can list its file.
                    scriptThermalProtocols.Add(thermalProtocolItem);

                    // set the script text
                    Guid thermalGuid = thermalProtocolItem.Item2;
                    if (!String.IsNullOrWhiteSpace(thermalGuid.ToString()))
                    {
                        // Path.Combine uses a backslash on Windows, and doubling it plus the
                        // surrounding quotes turns the path into a Python string literal, for
                        // example "ThermalProtocols\\<guid>.pclc".
                        lookup["#####THERMAL_PROTOCOL_FILE#####"] = 
                            string.Format("\"{0}\"", Path.Combine("ThermalProtocols", thermalProtocolItem.Item2.ToString() + ".pclc").Replace("\\", "\\\\"));
                    }
                }
            }

            string assignedExpChamber = string.Empty;
            if (step.ExperimentChamberAssigments.Length > 0)
            {
                // Every letter E is stripped from the chamber's text, so a chamber whose text is
                // E3 gives 3. The value stays empty when the step has no chamber assignments.
                assignedExpChamber = GEN.chipDef.GetLastSelectedExperimentChamber(step.ExperimentChamberAssigments).ToString().Replace("E", "");
            }
            lookup["#####REAGENT_CHAMBER#####"] = assignedExpChamber;

            // Reagent value lookups
            SetReagentValueLookups(ref lookup, step.Reagent);

            // Step parameter lookups
            foreach (IC1ProtocolParameter param in step.Parameters)
            {
                // Step parameters are written last in the lookup build, so they override script
                // defaults, inlet values and image-reagent values that share the same field key.
                if (!string.IsNullOrWhiteSpace(param.Field))
                {
                    lookup[param.Field] = param.StringValue;
                }
            }
        }

        // generate the step code
        protected string GenerateStepSegment(
            int stepIndex,
            C1ProtocolScript script,
            C1ProtocolScriptStep step,
            C1ProtocolChipDefinition.BarcodeDefinition barcode,
            string reagentInlet,
            string neutralizerInlet)
        {
            // The template is looked up by step type name. A Macro step falls back to the type
            // name joined with its parent type, for example Macro plus Mix gives MacroMix.
            string segment = LoadStepConfigTemplate(step.StepType.ToString(), GEN.chipDef, barcode);
            if (segment == null)
            {
                if (step.StepType == C1ProtocolStepType.Macro)
                {
                    string effCode = string.Format("{0}{1}", step.StepType.ToString(), step.ParentStepType.ToString());
                    segment = LoadStepConfigTemplate(effCode, GEN.chipDef, barcode);
                }

                if (segment == null)
                {
                    // A step type with no usable template aborts generation of the whole script,
                    // because this exception escapes the constructor.
                    throw new Exception("No script template for step type " + step.StepType.ToString());
                }
            }

            // The pattern needs four hashes, word characters, then five hashes, so it matches
            // leftover placeholders of the #####NAME##### form.
            Regex re = new Regex(@"####(\w+)#####");
            Hashtable lookup = new Hashtable();
            InitStepLookup(lookup);

            // ------------------
            // STEP INITIALIZATION

            // generate configuration index
            lookup["#####STEP_CONFIGURATION_INDEX#####"] = string.Format("Step{0}", stepIndex);

            // generate scirpt default parameter lookups
            foreach (C1ProtocolChipDefinition.ScriptVariable param in barcode.ScriptDefaults)
            {
                // Script defaults go in first so that any later, more specific assignment to the
                // same field replaces them.
                lookup[param.Field] = param.Value;
            }

            // assign inlets
            lookup["#####REAGENT_INLET#####"] = reagentInlet;
            if (string.IsNullOrWhiteSpace(neutralizerInlet))
            {
                // -1 stands for no neutralizer inlet, which also covers steps that do not
                // neutralize.
                lookup["#####NEUTRALIZER_INLET#####"] = "-1";
            }
            else
            {
                lookup["#####NEUTRALIZER_INLET#####"] = neutralizerInlet;
            }
            // The inlet map decides from the inlet string whether aspiration is needed first; the
            // answer is written as a Python boolean literal.
            if (GEN.chipInletMap.ChipInletAspirationRequired(reagentInlet))
            {
                lookup["#####INLET_REUSED#####"] = "True";
            }
            else
            {
                lookup["#####INLET_REUSED#####"] = "False";
            }

            if (GEN.chipInletMap.ChipInletAspirationRequired(neutralizerInlet))
            {
                lookup["#####NEUTRALIZER_INLET_REUSED#####"] = "True";
            }
            else
            {
                lookup["#####NEUTRALIZER_INLET_REUSED#####"] = "False";
            }

            // mix times
            lookup["#####MIXING_TIME#####"] = step.CalculateMixTime(true);
            // Capture and flowthrough times are computed by the step from the barcode's integer
            // variables.
            lookup["#####CAPTURE_TIME#####"] = step.CalculateCaptureTime(barcode.Variable_CaptureTime.Int32Value);
            lookup["#####FLOWTHROUGH_TIME#####"] = step.CalculateFlowthroughTime(barcode.Variable_FlowthroughTime.Int32Value);

            // -------------
            // SCRIPT ORDER
            SetScriptValueLookups(ref lookup, script);

            // ----------
            // STEP ORDER
            SetStepValueLookups(ref lookup, step);

            // ------------
            // OFFSET ORDER
            // Offset all configured parameters
            foreach (IC1ProtocolParameter param in step.OffsetParameters)
            {
                // Each offset is added to the value already in the lookup for its field, using the
                // parameter's declared numeric type. For example, a current value of 10 with an
                // Int32 offset of 5 becomes 15. Fields that are absent, other types, and values
                // that fail conversion are left as they were.
                if (lookup[param.Field] != null)
                {
                    try
                    {
                        if (param.ParameterType == typeof(Int32))
                        {
                            lookup[param.Field] = Convert.ToInt32(lookup[param.Field]) + param.Int32Value;
                        }
                        else if (param.ParameterType == typeof(Double))
                        {
                            lookup[param.Field] = Convert.ToDouble(lookup[param.Field]) + param.DoubleValue;
                            Convert.ToDouble(lookup[param.Field]);
                        }
                        else if (param.ParameterType == typeof(Decimal))
                        {
                            lookup[param.Field] = Convert.ToDecimal(lookup[param.Field]) + param.DecimalValue;
                        }
                    }
                    catch // swallow conversion exceptions
                    { }
                }
            }

            // ------------------
            // GENERATE EXTENSION

            // perform substitutions on segment
            foreach (DictionaryEntry d in lookup)
            {
                // Keys are uppercased before searching, so template placeholders must be written
                // in upper case; values are inserted through ToString.
                segment = segment.Replace(d.Key.ToString().ToUpper(), d.Value.ToString());
            }

            if (re.IsMatch(segment))
            {
                Console.WriteLine("Here");
            }

            return segment;
        }

        // Create the scipts function calls
        private void CreateStepSegments()
        {
            // The index counts generated segments rather than steps, so a step with two assigned
            // inlets produces Step0 and Step1 for the same step.
            int segIndex = 0;
            foreach (C1ProtocolScriptStep step in script.Steps)
            {
                // don't generate any code for unassigned inlets
                if (step.Reagent.ChipInletAssigments.Count() == 0)
                {
                    // Unassigned steps still get one segment, with empty inlet text, so the
                    // neutralizer placeholder becomes -1.
                    string segment = GenerateStepSegment(segIndex++, script, step, this.barcode, string.Empty, string.Empty);
                    
                    // ----------
                    // STEP ORDER

                    // Per-step type bucketing
                    if (step.StepType == C1ProtocolStepType.Capture)
                    {
                        // Step types not matched by these branches, including Macro steps whose
                        // parent type is Capture, are rendered but stored in no list, so they
                        // never reach the output.
                        this.configCaptureFlowthroughSegments.Add(segment);
                        this.configCaptureSegments.Add(segment);
                    }
                    else if (step.StepType == C1ProtocolStepType.Flowthrough)
                    {
                        this.configCaptureFlowthroughSegments.Add(segment);
                        this.configFlowthroughSegments.Add(segment);
                    }
                    else if (step.StepType == C1ProtocolStepType.Macro && step.ParentStepType == C1ProtocolStepType.Flowthrough)
                    {
                        // Fixed bucketing with parent step type
                        this.configCaptureFlowthroughSegments.Add(segment);
                        this.configFlowthroughSegments.Add(segment);
                    }
                    else if (step.StepType == C1ProtocolStepType.Mix)
                    {
                        this.configMixBackloadSegments.Add(segment);
                        this.configMixSegments.Add(segment);
                    }
                    else if (step.StepType == C1ProtocolStepType.Macro && step.ParentStepType == C1ProtocolStepType.Mix)
                    {
                        // Fixed bucketing with parent step type
                        this.configMixBackloadSegments.Add(segment);
                        this.configMixSegments.Add(segment);
                    }
                    else if (step.StepType == C1ProtocolStepType.Backload)
                    {
                        this.configMixBackloadSegments.Add(segment);
                        this.configBackloadSegments.Add(segment);
                    }
                    else if (step.StepType == C1ProtocolStepType.Harvest)
                    {
                        this.configHarvestSegments.Add(segment);
                    }
                }
                else // generate per-assigned inlet
                {
                    // One segment is generated per inlet assignment, each with that inlet as its
                    // reagent inlet.
                    for (int i = 0; i < step.Reagent.ChipInletAssigments.Count(); i++)
                    {
                        var neutralizerInlet = string.Empty;
                        if (step.Neutralize)
                        {
                            // The neutralizer inlet is the first inlet of the step whose GUID
                            // matches NeutralizerStepGUID. If no such step exists or it has no
                            // inlets, the value stays empty and becomes -1.
                            C1ProtocolScriptStep neuStep = script.Steps.FirstOrDefault(x => x.GUID == step.NeutralizerStepGUID);
                            if (neuStep != null && 
                                neuStep.Reagent.ChipInletAssigments != null && 
                                neuStep.Reagent.ChipInletAssigments.Count() > 0)
                            {
                                neutralizerInlet = neuStep.Reagent.ChipInletAssigments[0];
                            }
                        }
                    
                        string segment = GenerateStepSegment(
                            segIndex++, 
                            script, 
                            step,
                            this.barcode, 
                            step.Reagent.ChipInletAssigments[i].ToString(), 
                            neutralizerInlet);

                        // ----------
                        // STEP ORDER

                        // Per-step type bucketing
                        if (step.StepType == C1ProtocolStepType.Capture)
                        {
                            this.configCaptureFlowthroughSegments.Add(segment);
                            this.configCaptureSegments.Add(segment);
                        }
                        else if (step.StepType == C1ProtocolStepType.Flowthrough)
                        {
                            this.configCaptureFlowthroughSegments.Add(segment);
                            this.configFlowthroughSegments.Add(segment);
                        }
                        else if (step.StepType == C1ProtocolStepType.Macro && step.ParentStepType == C1ProtocolStepType.Flowthrough)
                        {
                            // Fixed bucketing with parent step type
                            this.configCaptureFlowthroughSegments.Add(segment);
                            this.configFlowthroughSegments.Add(segment);
                        }
                        else if (step.StepType == C1ProtocolStepType.Mix)
                        {
                            this.configMixBackloadSegments.Add(segment);
                            this.configMixSegments.Add(segment);
                        }
                        else if (step.StepType == C1ProtocolStepType.Macro && step.ParentStepType == C1ProtocolStepType.Mix)
                        {
                            // Fixed bucketing with parent step type
                            this.configMixBackloadSegments.Add(segment);
                            this.configMixSegments.Add(segment);
                        }
                        else if (step.StepType == C1ProtocolStepType.Backload)
                        {
                            this.configMixBackloadSegments.Add(segment);
                            this.configBackloadSegments.Add(segment);
                        }
                        else if (step.StepType == C1ProtocolStepType.Harvest)
                        {
                            this.configHarvestSegments.Add(segment);
                        }
                    }
                }
            }
        }

        // generate the script lines for all the interdependent script files
        private List<string> GetRequiredFilesScriptLines(string template)
        {
            // Emits one copy of the template per recorded thermal protocol, with the path's
            // backslash doubled for a Python string literal; no protocols gives an empty list and
            // so an empty fragment.
            List<string> scriptLines = new List<string>();
            foreach (Tuple<C1ProtocolScriptStep, Guid, ProtocolModelTemplate> tuple in scriptThermalProtocols)
            {
                scriptLines.Add(template.Replace("#####REQUIRED_FILE_PATH#####", 
                    string.Format("ThermalProtocols\\{0}.pclc", tuple.Item2).Replace("\\", "\\\\")));
            }

            return scriptLines;
        }

        // generate the script lines for all the supported barcodes
        private List<string> GetSupportedBarcodeLines(string template, C1ProtocolChipDefinition.BarcodeDefinition barcode, string publicationSupportedBarcodes)
        {
            // Emits one template copy per barcode; for example, the list A,B gives two lines.
            // Entries are split on commas without trimming, so spaces after commas stay in the
            // barcode text.
            List<string> scriptLines = new List<string>();

            // when publication supported barcodes is set then use it
            if (string.IsNullOrWhiteSpace(publicationSupportedBarcodes))
            {
                foreach (string barcodeStr in barcode.BarcodeSupport)
                {
                    scriptLines.Add(template.Replace("#####CHIP_BARCODE#####", barcodeStr));
                }
            }
            else
            {
                // process the CSV
                string[] barcodes = publicationSupportedBarcodes.Split(',');
                foreach (string barcodeStr in barcodes)
                {
                    scriptLines.Add(template.Replace("#####CHIP_BARCODE#####", barcodeStr));
                }
            }

            return scriptLines;
        }

        // generate the script lines for all the supported systems
        private List<string> GetLicenseSystemScriptLines(string template)
        {
            // One template copy per system in the generator's security configuration.
            List<string> scriptLines = new List<string>();
            foreach (C1SystemConfiguration sys in GEN.security.Systems)
            {
                scriptLines.Add(template.Replace("#####LICENSE_MAC_ADDRESS#####", sys.MACAddress));
            }

            return scriptLines;
        }

        // Create the sub scripts
        private void CreateSubScripts()
        {
            // Fragments whose text comes back null are skipped. The three list-style fragments are
            // expanded into one line per item first, and then marker lines are replaced by the
            // joined step segments.
            foreach (C1ProtocolChipDefinition.BarcodeDefinition.ScriptFragment fragment in barcode.ScriptFragments)
            {
                string scriptText = fragment.GetScriptText(GEN.chipDef.BaseTemplatePath);
                if (scriptText != null)
                {
                    if (fragment.Name == "SUPPORTED_BARCODES")
                    {
                        scriptText = string.Join(Environment.NewLine, GetSupportedBarcodeLines(scriptText, barcode, publicationSupportedBarcodes));
                    }

                    if (fragment.Name == "LICENSED_SYSTEMS")
                    {
                        scriptText = string.Join(Environment.NewLine, GetLicenseSystemScriptLines(scriptText));
                    }

                    if (fragment.Name == "REQUIRED_FILES")
                    {
                        scriptText = string.Join(Environment.NewLine, GetRequiredFilesScriptLines(scriptText));
                    }

                    StringBuilder sb = new StringBuilder();
                    using (StringReader reader = new StringReader(scriptText))
                    {
                        string line = null;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // build substitution string
                            string substText = line;
                            string search;

                            // Only the three combined lists are spliced into fragments; the
                            // single-type lists contribute only their counts in Generate.
                            search = string.Format("<!{0}!>", "STEPS_CAPTUREFLOWTHROUGH");
                            if (substText.Contains(search))
                            {
                                substText = ReplaceFullLineTemplate(
                                    substText,
                                    search,
                                    string.Join(Environment.NewLine, configCaptureFlowthroughSegments)
                                    );
                            }

                            search = string.Format("<!{0}!>", "STEPS_MIXBACKLOAD");
                            if (substText.Contains(search))
                            {
                                substText = ReplaceFullLineTemplate(
                                    substText,
                                    search,
                                    string.Join(Environment.NewLine, configMixBackloadSegments));
                            }

                            search = string.Format("<!{0}!>", "STEPS_HARVEST");
                            if (substText.Contains(search))
                            {
                                substText = ReplaceFullLineTemplate(
                                    substText,
                                    search,
                                    string.Join(Environment.NewLine, configHarvestSegments));
                            }


                            // ReplaceFullLineTemplate already ends its output with a newline, so
                            // AppendLine leaves a blank line after every replaced block, and an
                            // empty list leaves one empty line.
                            sb.AppendLine(substText);
                        }
                    }

                    subScriptsFragments.Add(new Tuple<string, string>(fragment.Name, sb.ToString()));
                }
            }
        }

        // Apply sub scripts
        private string ApplySubScripts(string scriptText) 
        {
            // When a group has no segments, its info and exec markers are removed before splicing,
            // so those fragments are never inserted for an unused group.
            if (configCaptureFlowthroughSegments.Count == 0)
            {
                scriptText = scriptText.Replace("<!SCRIPTINFO_CAPTUREFLOWTHROUGH!>", "");
                scriptText = scriptText.Replace("<!EXECBLOCK_CAPTUREFLOWTHROUGH!>", "");
            }
            if (configMixBackloadSegments.Count == 0)
            {
                scriptText = scriptText.Replace("<!SCRIPTINFO_MIXBACKLOAD!>", "");
                scriptText = scriptText.Replace("<!EXECBLOCK_MIXBACKLOAD!>", "");
            }
            if (configHarvestSegments.Count == 0)
            {
                scriptText = scriptText.Replace("<!SCRIPTINFO_HARVEST!>", "");
                scriptText = scriptText.Replace("<!EXECBLOCK_HARVEST!>", "");
            }

            StringBuilder sb = new StringBuilder();
            using (StringReader reader = new StringReader(scriptText))
            {
                string line = null;
                while ((line = reader.ReadLine()) != null)
                {
                    // build substitution string
                    string substText = line;
                    string search;
                    // Each fragment is searched in the text left by the previous ones; a line
                    // holding a marker is replaced entirely, keeping only its indentation.
                    foreach (Tuple<string, string> fragment in subScriptsFragments)
                    {
                        search = string.Format("<!{0}!>", fragment.Item1);

                        substText = this.ReplaceFullLineTemplate(
                            substText, 
                            search, 
                            fragment.Item2);

                    }

                    sb.AppendLine(substText);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Every whitespace character, including tabs and newlines, becomes a space. Double and
        /// single quotes are backslash-escaped and the ends are trimmed. For example, a tab
        /// followed by "x" becomes a space before \"x\", and the trim then removes that space.
        /// </summary>
        private string PythonDelimitString(string input)
        {
            string output = input;
            output = Regex.Replace(output, @"\s", " ");
            output = output.Replace("\"", "\\\"");
            output = output.Replace("'", "\\'");
            return output.Trim();
        }

        // Generate the script
        private void Generate()
        {
            // Order is required: segments must exist before fragments splice them, and fragments
            // must exist before ApplySubScripts inserts them into the main template.
            CreateStepSegments();
            CreateSubScripts();

            // Load and validate template
            string scriptTemplate = LoadScriptTemplate(barcode);
            scriptTemplate = ApplySubScripts(scriptTemplate);

            // substitute script defaults
            foreach (C1ProtocolChipDefinition.ScriptVariable d in barcode.ScriptDefaults)
            {
                // Defaults are replaced by their field text exactly as given, not uppercased as in
                // GenerateStepSegment.
                scriptTemplate = scriptTemplate.Replace(d.Field, d.Value);
            }

            // Perform per-chip file substitutions
            string barcodeStr = barcode.Barcode;
            // Split always returns at least one element, so a non-blank list always supplies its
            // first entry here.
            if (!string.IsNullOrWhiteSpace(publicationSupportedBarcodes))
            {
                string[] barcodes = publicationSupportedBarcodes.Split(',');
                if (barcodes.Length > 0)
                {
                    barcodeStr = barcodes[0];
                }
            }
            // For example, version V, script S, revision R and barcode 100 give "V: S R (100x)".
            // The loop below turns the colon, which is not allowed in file names, into a dash.
            string scriptName = string.Format("{0}: {1} {2} ({3}x)",
                script.Version.Name, script.Name, script.Version.VersionOrRevisionScriptString, barcodeStr);
            // protect versioned script name
            string path = scriptName;
            foreach (char badChar in Path.GetInvalidFileNameChars())
            {
                path = path.Replace(badChar, '-');
            }

            // apply protocol open state
            foreach (C1ProtocolReagent param in script.Reagents.Where(x => x.StepType == C1ProtocolStepType.Image))
            {
                if (!string.IsNullOrWhiteSpace(param.Field))
                {
                    string inletStr = "-1";
                    if (param.ChipInletAssigments.Length > 0)
                    {
                        inletStr = param.ChipInletAssigments[0];
                    }
                    scriptTemplate = scriptTemplate.Replace(param.Field, inletStr);
                }
            }

            // pickup global version info
            Assembly assembly = Assembly.GetExecutingAssembly();
            // Version and build text come from the executing assembly's product version and
            // assembly version through Utilities.GetVersionAndBuild.
            Version v = assembly.GetName().Version;
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(assembly.Location);
            string version, build;
            Utilities.GetVersionAndBuild(info.ProductVersion, v, out version, out build);
            // Stamps the local date of generation in yyyyMMdd form.
            scriptTemplate = scriptTemplate.Replace("#####YEARMONTHDAY#####", DateTime.Now.ToString("yyyyMMdd"));
            scriptTemplate = scriptTemplate.Replace("#####SOFTWARE_VERSION#####", version);
            scriptTemplate = scriptTemplate.Replace("#####SOFTWARE_BUILD#####", build);
            scriptTemplate = scriptTemplate.Replace("#####CHIP_BARCODE#####", this.barcode.BarcodeString);
            scriptTemplate = scriptTemplate.Replace("#####LIBRARY_NAME#####", Path.GetFileNameWithoutExtension(this.barcode.C1Library));
            scriptTemplate = scriptTemplate.Replace("#####LICENSE_TEXT#####", this.GEN.security.EncryptedLicenseText);
            scriptTemplate = scriptTemplate.Replace("#####LICENSE_MAC_ADDRESSES#####", this.GEN.security.GetLicensedMACAddresses());
            scriptTemplate = scriptTemplate.Replace("#####SCRIPT_NAME#####", PythonDelimitString(scriptName));
            scriptTemplate = scriptTemplate.Replace("#####SCRIPT_DESCRIPTION#####", script.GetScriptDescriptionString(barcode));
            scriptTemplate = scriptTemplate.Replace("#####SCRIPT_NAME_FILENAMESAFE#####", path);
            scriptTemplate = scriptTemplate.Replace("#####VERSION_NAME#####", PythonDelimitString(script.Version.Name));
            scriptTemplate = scriptTemplate.Replace("#####VERSION_NUMBER#####", script.Version.VersionOrRevisionNumber);

            // Perform step code substitutions
            scriptTemplate = scriptTemplate.Replace("#####NUMBER_CAPTURE_FLOWTHROUGH_STEPS#####", this.configCaptureFlowthroughSegments.Count().ToString());
            scriptTemplate = scriptTemplate.Replace("#####NUMBER_CAPTURE_STEPS#####", this.configCaptureSegments.Count().ToString());
            scriptTemplate = scriptTemplate.Replace("#####NUMBER_FLOWTHROUGH_STEPS#####", this.configFlowthroughSegments.Count().ToString());
            scriptTemplate = scriptTemplate.Replace("#####NUMBER_MIX_BACKLOAD_STEPS#####", this.configMixBackloadSegments.Count().ToString());
            scriptTemplate = scriptTemplate.Replace("#####NUMBER_MIX_STEPS#####", this.configMixSegments.Count().ToString());
            scriptTemplate = scriptTemplate.Replace("#####NUMBER_BACKLOAD_STEPS#####", this.configBackloadSegments.Count().ToString());
            scriptTemplate = scriptTemplate.Replace("#####NUMBER_HARVEST_STEPS#####", this.configHarvestSegments.Count().ToString());

            // replace code tabs with four spaces
            scriptTemplate = scriptTemplate.Replace("\t", "    ");

            // Check for unsubstituted template remnants
            Regex re = new Regex(@"####(\w+)#####");
            StringBuilder sb = new StringBuilder();
            using (StringReader reader = new StringReader(scriptTemplate))
            {
                string line = null;
                while ((line = reader.ReadLine()) != null)
                {
                    // Lines still holding a placeholder are dropped from the output, without
                    // reporting which placeholder was left.
                    if (!re.IsMatch(line))
                    {
                        sb.AppendLine(line);
                    }
                }
            }

            // The file-safe name is stored as the first item of the pair.
            generatedScripts.Add(new Tuple<string, string>(path, sb.ToString()));
        }

        /// <summary>
        /// Returns source unchanged when the marker is absent. Otherwise it discards the whole
        /// source line and returns each line of replace, trimmed and prefixed with as many spaces
        /// as the marker's column. For example, a marker at index 8 gives an eight-space indent. An
        /// empty replace gives an empty string.
        /// </summary>
        protected string ReplaceFullLineTemplate(string source, string search, string replace)
        {
            int tabs = source.IndexOf(search);
            if (tabs < 0)
            {
                return source;
            }

            string prefix = string.Empty;
            for (int i = 0; i < tabs; i++)
            {
                prefix += ' ';
            }

            StringBuilder sb = new StringBuilder();
            using (StringReader reader = new StringReader(replace))
            {
                string line = null;
                while ((line = reader.ReadLine()) != null)
                {
                    sb.AppendLine(prefix + line.Trim());
                }
            }

            return sb.ToString();
        }

        protected string LoadScriptTemplate(C1ProtocolChipDefinition.BarcodeDefinition barcode)
        {
            // C1Prime scripts use the prime template and all other types use the normal one; the
            // path is used as given, not joined with BaseTemplatePath.
            string file = (script.Type == ScriptType.C1Prime) ?
                barcode.PrimeScriptTemplate :
                barcode.ScriptTemplate;
            if (String.IsNullOrWhiteSpace(file))
            {
                throw new Exception("Failed to locate template file for script");
            }

            string data = string.Empty;
            // Files ending in .PYX, in any letter case, are read through Cipher.ReadEncodedFile;
            // any other file is read as plain text.
            if (file.ToUpper().EndsWith(".PYX"))
            {
                data = Cipher.ReadEncodedFile(file, Cipher.Scheme.TopazScheme);
            }
            else
            {
                data = File.ReadAllText(file);
            }

            return data;
        }

        protected string LoadStepConfigTemplate(
            string stepType,
            C1ProtocolChipDefinition chipDef,
            C1ProtocolChipDefinition.BarcodeDefinition barcode)
        {
            // Step names are matched without regard to case. Returning null for a missing entry or
            // blank file name lets GenerateStepSegment try the Macro fallback before failing.
            Tuple<string, string> template = barcode.SubScriptSteps.FirstOrDefault(x => x.Item1.ToUpper() == stepType.ToString().ToUpper());
            if (template == null)
            {
                return null;
            }
            if (String.IsNullOrWhiteSpace(template.Item2))
            {
                return null;
            }

            // File may not be found as enumeration parameters may not have a corresponding script template (not errror)
            string file = Path.Combine(chipDef.BaseTemplatePath, template.Item2);
            if (string.IsNullOrWhiteSpace(file))
            {
                return null;
            }

            string data = string.Empty;
            if (file.ToUpper().EndsWith(".PYX"))
            {
                data = Cipher.ReadEncodedFile(file, Cipher.Scheme.TopazScheme);
            }
            else
            {
                data = File.ReadAllText(file);
            }

            return data;
        }
    }
}
