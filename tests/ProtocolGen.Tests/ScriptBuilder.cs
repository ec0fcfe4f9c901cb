using System.IO;
using System.Linq;
using Pelmemex.C1.ProtocolGen;

namespace ProtocolGen.Tests
{
    /// <summary>
    /// A controller loaded the way the main window's start-up worker loads it, and a project made
    /// from the shipped V01.1 template.
    /// </summary>
    static class ScriptBuilder
    {
        public static ControllerProject LoadController()
        {
            var ctrl = new ControllerProject();
            ctrl.LoadSystemReagentTemplates();
            foreach (var dir in new DirectoryInfo(ControllerSystem.SystemDirectories.ProtocolTemplatePath).GetDirectories())
            {
                ctrl.LoadSystemTemplates(dir.Name, dir.FullName, null);
            }
            ctrl.AssignSystemTemplatesReagentMixes();
            ctrl.LoadChipDefinitions(ControllerSystem.SystemDirectories.ChipDefinitionsPath, null);
            return ctrl;
        }

        public static C1ProtocolVersion NewProject(ControllerProject ctrl)
        {
            var version = new C1ProtocolVersion(ctrl.GetSystemTemplates("V01.1").VersionTemplates[0]);
            version.VersionState = C1ProtocolVersion.VersionStates.Editable;
            version.ChipDefinition = ctrl.GetChipDefinition(version);
            var project = new C1ProtocolProject();
            project.AddVersion(version);
            ctrl.Project = project;
            return version;
        }

        public static C1ProtocolScriptStep Step(C1ProtocolVersion version, string name)
        {
            return version.Scripts.SelectMany(s => s.Steps).First(s => s.Name == name);
        }

        /// <summary>
        /// Assigns every step as a user would: cells on C1, wash on 1, stain on 3 into E1-E2.
        /// </summary>
        public static void AssignAll(C1ProtocolVersion version)
        {
            Step(version, "Load Cells").AssignChipInlet("C1");
            Step(version, "Wash").AssignChipInlet("1");
            var stain = Step(version, "Stain Cells");
            stain.SelectExperimentChamber(ExperimentChamberID.c_A3);
            stain.AssignChipInlet("3");
            StepCompleteness.UpdateStepCompleteness(version);
        }
    }
}
