/*
 * Builds an in-memory catalog of protocol templates from XML files in one directory and lets
 * callers refresh the reagents inside them from a reagent library. LoadSystemTemplates reads each
 * file, plain or encoded, and sorts the elements under a "Templates" root into four lists:
 * versions, prime scripts, other scripts and steps. ApplyReagentLibraryDefinitionsTemplates then
 * walks all four lists and passes each reagent to AssignLibraryReagentDefinition. Each load call
 * appends to the lists and nothing clears them, so loading the same directory twice yields
 * duplicate templates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using Pelmemex.VelnoRia.Common;
using System.Threading;
using System.IO;

namespace Pelmemex.C1.ProtocolGen
{
    public class ProtocolTemplates
    {
        List<C1ProtocolVersion> versionTemplates = new List<C1ProtocolVersion>();
        List<C1ProtocolScript> scriptTemplates = new List<C1ProtocolScript>();
        /// <summary>
        /// Scripts whose Type is ScriptType.Prime are kept here instead of in scriptTemplates, so
        /// the two lists never share a script from one load.
        /// </summary>
        List<C1ProtocolScript> primeTemplates = new List<C1ProtocolScript>();
        List<C1ProtocolScriptStep> stepTemplates = new List<C1ProtocolScriptStep>();

        public ProtocolTemplates() { }

        #region API for templates managment

        /// <summary>
        /// Looks only at the first script template named "Harvest" and its first step named
        /// "Harvest"; returns null if either is missing or the step's reagent name does not start
        /// with "Harvest".
        /// </summary>
        public C1ProtocolReagent GetDefaultHarvestReagent()
        {
            C1ProtocolReagent r = null;

            C1ProtocolScript script = scriptTemplates.FirstOrDefault(x => x.Name == "Harvest");
            if (script != null)
            {
                var step = script.Steps.FirstOrDefault(x => x.Name == "Harvest");
                if (step != null && step.Reagent.Name.StartsWith("Harvest"))
                    r = step.Reagent;
            }

            return r;
        }

        public void LoadSystemTemplates(string sourceDirectory, BackgroundWorker backgroundWorker)
        {
            DirectoryInfo workingDir = new DirectoryInfo(sourceDirectory);
            // The "*.xm*" pattern picks up both plain ".xml" files and encoded ".xmx" files; which
            // reader is used depends on the extension check below.
            var templateFiles = workingDir.GetFiles("*.xm*");

            for (int i = 0; i < templateFiles.Length; i++)
            {
                var file = templateFiles[i];
                if (backgroundWorker != null)
                {
                    // Progress counts the file about to be read, so with 4 files the reports are
                    // 25, 50, 75 and 100, reaching 100 on the last file rather than after it.
                    backgroundWorker.ReportProgress((int)((float)(i + 1) / (float)(templateFiles.Length) * 100), "Loading templates");
                    // When a worker is supplied, each file adds a 100 ms pause to the load.
                    Thread.Sleep(100);
                }

                string xmlString = string.Empty;

                //determine if the file is encoded or not
                if (file.Extension.ToUpper() == ".XMX")
                {
                    //read in encoded values
                    xmlString = Cipher.ReadEncodedFile(file.FullName, Cipher.Scheme.TopazScheme);
                }
                else
                {
                    //read regular file
                    xmlString = File.ReadAllText(file.FullName);
                }

                // A file with malformed XML throws here and stops the loop, leaving the templates
                // from earlier files already added to the lists.
                XElement xe = XElement.Parse(xmlString, LoadOptions.None);
                // Files whose root element is not "Templates" are skipped without error.
                if (xe.Name == "Templates")
                {
                    foreach (var el in xe.Elements("C1Protocol"))
                    {
                        // Each template reader gets the shared system directories from
                        // ControllerSystem, so those must be set up before loading.
                        versionTemplates.Add(C1ProtocolVersion.ReadXMLTemplate(el, ControllerSystem.SystemDirectories));
                    }

                    foreach (var el in xe.Elements("C1Script"))
                    {
                        C1ProtocolScript script = C1ProtocolScript.ReadXMLTemplate(el, ControllerSystem.SystemDirectories);
                        if (script.Type == ScriptType.Prime) primeTemplates.Add(script);
                        else scriptTemplates.Add(script);
                    }

                    foreach (var el in xe.Elements("C1ScriptStep"))
                    {
                        stepTemplates.Add(C1ProtocolScriptStep.ReadXMLTemplate(el, ControllerSystem.SystemDirectories));
                    }
                }
            }
        }

        /// <summary>
        /// Assigns a reagent definition with any/all information retrieved from the library.  Can
        /// accept a reagent library that comes back as null in order to assign nothing.
        /// </summary>
        /// <param name="r"></param>
        /// <param name="library"></param>
        public void AssignLibraryReagentDefinition(C1ProtocolReagent r, ReagentLibrary library)
        {
            // A null library leaves the reagent untouched, which lets callers pass through a
            // library lookup that failed.
            if (library == null)
            {
                return;
            }

            // Without a mix composition there is no LibraryID to match, so nothing is assigned.
            if (r.ReagentMixComposition == null)
            {
                return;
            }

            // A reagent mix with the same LibraryID takes precedence; the component lookup below
            // runs only when no mix matches.
            ReagentMix mix = library.ReagentMixes.FirstOrDefault(x => x.LibraryID == r.ReagentMixComposition.LibraryID);
            if (mix != null)
            {
                r.CopyFromReagentMix(mix);
                return;
            }

            // The same LibraryID is compared with component part numbers; if neither a mix nor a
            // component matches, the reagent stays as it was.
            ReagentComponent component = library.ReagentComponents.FirstOrDefault(x => x.PartNumber == r.ReagentMixComposition.LibraryID);
            if (component != null)
            {
                r.CopyFromReagentComponent(component);
                return;
            }
        }

        /// <summary>
        /// Updates all the reagent definitions with any information that was retrieved from the library.
        /// </summary>
        /// <param name="library"></param>
        public void ApplyReagentLibraryDefinitionsTemplates(ReagentLibrary library)
        {
            // Version templates hold reagents inside their scripts, so they need one more level of
            // nesting than the script lists below.
            foreach (var version in versionTemplates)
            {
                foreach (var script in version.Scripts)
                {
                    foreach (var reagent in script.Reagents)
                    {
                        AssignLibraryReagentDefinition(reagent, library);
                    }
                }
            }

            foreach (var script in scriptTemplates)
            {
                foreach (var reagent in script.Reagents)
                {
                    AssignLibraryReagentDefinition(reagent, library);
                }
            }

            foreach (var script in primeTemplates)
            {
                foreach (var reagent in script.Reagents)
                {
                    AssignLibraryReagentDefinition(reagent, library);
                }
            }

            // Step templates carry a single reagent that may be null, so a null check is needed
            // here that the script loops do not have.
            foreach (var step in stepTemplates)
            {
                if (step.Reagent != null)
                {
                    AssignLibraryReagentDefinition(step.Reagent, library);
                }
            }
        }

        public C1ProtocolVersion[] VersionTemplates
        {
            // ToArray returns a new array on each call, so adding to or removing from it does not
            // change the catalog's list.
            get { return versionTemplates.ToArray(); }
        }

        public C1ProtocolScript[] ScriptTemplates
        {
            get { return scriptTemplates.ToArray(); }
        }
        public C1ProtocolScript[] PrimeTemplates
        {
            get { return primeTemplates.ToArray(); }
        }

        public C1ProtocolScriptStep[] StepTemplates
        {
            get { return stepTemplates.ToArray(); }
        }

        #endregion API for templates managment
    }
}
