using System;
using Pelmemex.VelnoRia.Common;
using Pelmemex.C1.ProtocolGen.ScriptGenerator;
using System.IO;

namespace Pelmemex.C1.ProtocolGen
{
    /// <summary>
    /// User of the ScriptValidator for runtime estimation.
    /// </summary>
    public class ScriptRunTimeEstimator
    {
        /// <summary>
        /// Holds the decoded text of the first generated script from the latest EstimateRunTime
        /// call; it stays unchanged when the estimate returns early.
        /// </summary>
        private string scriptText;
        public string ScriptText { get { return scriptText; } }

        /// <summary>
        /// Returns TimeSpan.Zero without error on an unsupported OS. Every failure inside is
        /// rethrown as ScriptValidatorException with the original as inner exception, so callers
        /// need to catch only that type.
        /// </summary>
        public TimeSpan EstimateRunTime(C1ProtocolScript script, C1ProtocolChipDefinition.BarcodeDefinition barcode)
        {
            TimeSpan returnValue = TimeSpan.Zero;

            // Checking for support after adding log setup wrapper.
            // The message should not show in most cases.
            // It may show if other validation libs are not properly installed.
            if (!ScriptValidateAndEstimate.SystemSupported())
            {
                return returnValue;
            }

            //validate that script is not null or missing important items
            try
            {
                if (script == null) throw new ScriptValidatorException("Script is null");
                //validate that hte script has a valid version
                C1ProtocolVersion version = script.Version;
                if (version == null) throw new ScriptValidatorException("Version is null");

                // It is possible to have '.ChipDefinition' populated with null,
                // if the op does not expand chipdef. This happens in normal
                // script gen & setup operation, but is extremely uncommon.
                C1ProtocolChipDefinition chipDef = version.ChipDefinition;
                if (chipDef == null) throw new ScriptValidatorException("ChipDefinition is null");
                // A null barcode falls back to the first barcode of the chip definition, so at
                // least one must exist before generation starts.
                if ((barcode == null) && (chipDef.Barcodes.Length < 1)) throw new ScriptValidatorException("No barcodes defined in chip definition");

                DesignRulesChecker designRule = new DesignRulesChecker(chipDef, true);
                // Generation runs only once every step passes the completeness check, so the
                // estimate is never simulated for a partially set up script.
                if (designRule.DesignCompletenessCheck(script) == false)
                    throw new ScriptValidatorException("All steps in the script must be completed");

                //save the script to a temp file
                Programmability.C1Licensing cts = ControllerLicensing.GetSystemSecurity();
                // The generator is built from the script's own version and chip definition, so the
                // output matches what the design check just accepted.
                C1ScriptGenerator scriptGenerator = new C1ScriptGenerator(cts, script.Version.ChipDefinition, script.Version, "FAKE");
                C1ProtocolScript explodedScript = ControllerScript.GetExplodedScript(script);
                // A fresh random temp root per call keeps concurrent estimates from sharing or
                // deleting each other's files.
                string rootPath = ControllerSystem.GetApplicationRandomTempPath();
                // The exploded script is generated, not the original one.
                scriptGenerator.GenerateScriptForBarcode(explodedScript, (barcode == null) ? chipDef.Barcodes[0] : barcode);
                scriptGenerator.SaveOutputFiles(script.Version, rootPath);

                ScriptValidateAndEstimate validator = new ScriptValidateAndEstimate(rootPath);

                // Get validation scripts - we should just have one
                string[] scriptPaths = scriptGenerator.GeneratedScriptPaths;
                // Only the first generated path is read and simulated; if the generator produces
                // no paths, the estimate stays zero and ScriptText keeps its earlier value.
                foreach (string sp in scriptPaths)
                {

                    //validate the file
                    //assumes script gen spits out encoded files (which will be true)
                    scriptText = Cipher.ReadEncodedFile(sp, Cipher.Scheme.TopazScheme);

                    validator.ValidateScript(sp);
                    returnValue = validator.LastRun;

                    break;  // Only validate 1 (for estimate)
                }

                // Cleanup failure is swallowed so a locked directory cannot turn a successful
                // estimate into an error; the folder may be left behind.
                try
                {
                    // Directory may still be locked by SAS.
                    // We'll get it eventually, so just ignore failure.
                    Directory.Delete(rootPath, true);
                }
                catch { }

            }
            catch (Exception ex)
            {
                throw new ScriptValidatorException(ex.Message, ex);
            }

            return returnValue;
        }
    }

    /// <summary>
    /// Wrapper around SAS/Validation, which may lock directory.
    /// Randomized temp root allows for reduced chance of collision in
    /// temp directories.
    /// </summary>
    public class ScriptValidateAndEstimate
    {
        /// <summary>
        /// Major version 6 or later counts as supported; ValidateScript checks it again on its own
        /// because it can be called directly.
        /// </summary>
        public static bool SystemSupported()
        {
            return ((Environment.OSVersion.Version.Major >= 6) ? true : false);
        }

        private string rootPath = string.Empty;
        private TimeSpan lastRun = TimeSpan.Zero;

        #region Implementation

        /// <summary>
        /// The root path is passed to the simulator as its working directory and is not created or
        /// deleted here.
        /// </summary>
        public ScriptValidateAndEstimate(string rootPath)
        {
            this.rootPath = rootPath;
        }

        #endregion

        public TimeSpan LastRun { get { return lastRun; } }

        /// <summary>
        /// Validate a generated script
        /// input: script file path
        /// output: success 
        /// </summary>
        public void ValidateScript(string scriptFilePath)
        {
            if (!SystemSupported())
            {
                return;
            }

            //if file does not exist, throw exception
            if (!File.Exists(scriptFilePath)) throw new ArgumentException("File does not exist");

            //launch C1ScriptAsSimulationEngine, passing scriptFilePath as a parameter
            var process = new System.Diagnostics.Process();

            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.RedirectStandardOutput = true;

            string applicationPath = Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location).FullName;
            process.StartInfo.FileName = Path.Combine(applicationPath, "C1SASVE", "C1SASVE.exe");
            // Each argument is quoted and has its backslashes doubled, for example C:\a becomes
            // "C:\\a", before being passed on the command line.
            process.StartInfo.Arguments = string.Format("\"{0}\" \"{1}\" \"{2}\"",
                ControllerSystem.SystemDirectories.SystemConfigurationPath.Replace("\\", "\\\\"),
                rootPath.Replace("\\", "\\\\"),
                scriptFilePath.Replace("\\", "\\\\"));
            process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;

            process.Start();
            // Standard error is drained in the background while standard output is read here, so
            // neither pipe can fill and block the child before it exits.
            var errorReader = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();

            //gather output
            string error = errorReader.Result;

            // Any non-blank text on standard error is treated as failure, even when standard
            // output holds a time.
            if (string.IsNullOrWhiteSpace(error) == false)
            {
                throw new Exception(error);
            }

            // Standard output must hold only a TimeSpan string, such as 05:30:00. lastRun is
            // overwritten even when parsing fails.
            if (TimeSpan.TryParse(output, out lastRun) == false)
            {
                throw new Exception("Failed to parse return time");
            }

            // Hours are shown as a running total: 1.02:15:00 prints as 26 hours and 15 minutes.
            Console.WriteLine(string.Format("\tEstimated run time is {0} hours and {1} minutes", lastRun.Hours + lastRun.Days * 24, lastRun.Minutes));
        }
    }
}
