/*
 * Builds a throwaway input tree once for the test class and runs the command-line estimator
 * against it as a child Mono process. EstimatorFolders copies the plain inputs shipped beside the
 * test assembly into a fresh temp folder, writing the ramp rates, the common steps library and
 * every test script through Cipher so the estimator finds them in their stored form. Each test
 * then calls Run with the system folder, the root folder and usually one script path, and checks
 * what lands on standard output and standard error. The folders are built in the constructor and
 * only read afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace GranicusCommandLine.Tests
{
    /// <summary>
    /// The folders Script Builder hands the estimator: a system folder with the encoded ramp
    /// rates, and a root folder with the common scripts, the thermal protocol and the scripts
    /// (.pyc as Script Builder writes them; common scripts as the instrument stores them).
    /// </summary>
    public class EstimatorFolders
    {
        public readonly string SystemFolder;
        public readonly string RootFolder;

        public EstimatorFolders()
        {
            string inputs = Path.Combine(Path.GetDirectoryName(typeof(EstimatorTests).Assembly.Location), "Inputs");
            // A new GUID in the folder name gives each fixture its own tree, so repeated or
            // parallel runs never see each other's files.
            string temp = Path.Combine(Path.GetTempPath(), "granicus-" + Guid.NewGuid().ToString("N"));
            SystemFolder = Path.Combine(temp, "System");
            RootFolder = Path.Combine(temp, "Root");
            Directory.CreateDirectory(SystemFolder);
            // CreateDirectory also creates the missing parents, so Root and Root/Scripts come into
            // being here along with the two leaf folders.
            Directory.CreateDirectory(Path.Combine(RootFolder, "Scripts", "Common"));
            Directory.CreateDirectory(Path.Combine(RootFolder, "Scripts", "ThermalProtocols"));

            // The ramp rates are stored encoded under an .xmx name and the steps library under
            // .pyc, each with the scheme passed here, while the thermal protocol below is copied
            // unchanged.
            Gen2Controller.Cipher.WriteEncodedFile(File.ReadAllText(Path.Combine(inputs, "System", "C1_RampRates.xml")),
                Path.Combine(SystemFolder, "C1_RampRates.xmx"), Gen2Controller.Cipher.Scheme.TopazScheme);
            Gen2Controller.Cipher.WriteEncodedFile(File.ReadAllText(Path.Combine(inputs, "Root", "Scripts", "Common", "steps.py")),
                Path.Combine(RootFolder, "Scripts", "Common", "steps.pyc"), Gen2Controller.Cipher.Scheme.VelnoriaScheme);
            File.Copy(Path.Combine(inputs, "Root", "Scripts", "ThermalProtocols", "pcr.pclc"),
                Path.Combine(RootFolder, "Scripts", "ThermalProtocols", "pcr.pclc"));
            // Every .py under Inputs/Scripts becomes Root/Scripts/<name>.pyc, so a test reaches
            // estimate.py through ScriptPath("estimate").
            foreach (string file in Directory.GetFiles(Path.Combine(inputs, "Scripts"), "*.py"))
            {
                Pelmemex.VelnoRia.Common.Cipher.WriteEncodedFile(File.ReadAllText(file),
                    ScriptPath(Path.GetFileNameWithoutExtension(file)), Pelmemex.VelnoRia.Common.Cipher.Scheme.TopazScheme);
            }
        }

        public string ScriptPath(string name)
        {
            return Path.Combine(RootFolder, "Scripts", name + ".pyc");
        }

        /// <summary>Runs the built program on Mono as Script Builder does; returns its standard output.</summary>
        public static string Run(out string error, params string[] args)
        {
            // Each argument is wrapped in double quotes so a temp path containing spaces still
            // arrives as one argument.
            var start = new ProcessStartInfo("mono")
            {
                Arguments = "\"" + Path.Combine(Path.GetDirectoryName(typeof(EstimatorTests).Assembly.Location), "GranicusCommandLine.exe") + "\" " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // MONO_IOMAP=all lets Mono resolve file paths without regard to case or slash
            // direction.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(start))
            {
                // Both streams are drained asynchronously before the wait, so a child that fills
                // one pipe cannot stall while the test waits for it to exit.
                var output = process.StandardOutput.ReadToEndAsync();
                var errors = process.StandardError.ReadToEndAsync();
                // A hung estimator fails the test after two minutes instead of blocking the whole
                // run.
                Assert.True(process.WaitForExit(120 * 1000), "estimator did not end");
                error = errors.Result;
                return output.Result;
            }
        }
    }

    /// <summary>
    /// The shared fixture means the encoding in the EstimatorFolders constructor runs once for all
    /// tests in this class.
    /// </summary>
    public class EstimatorTests : IClassFixture<EstimatorFolders>
    {
        private readonly EstimatorFolders f;

        public EstimatorTests(EstimatorFolders folders)
        {
            f = folders;
        }

        [Fact]
        public void PrintsTheRunTimeOfAValidScript()
        {
            string error;
            // The sum is 60 + 28 + 30 + 20 = 138 s, printed as hours, minutes and seconds; the
            // exact comparison also means no trailing newline may be written.
            string output = EstimatorFolders.Run(out error, f.SystemFolder, f.RootFolder, f.ScriptPath("estimate"));
            Assert.Equal("", error);
            // Sleeps and ramps at the rate the system's ramp rates give the protocol (2.5 C/s, not
            // the default 2 C/s): 60 + 70/2.5 + 30 + 50/2.5 seconds.
            Assert.Equal("00:02:18", output);
        }

        /// <summary>
        /// Each case pairs a script with text that must appear on standard error; null leaves the
        /// script argument out, so only two arguments are passed, and every failure must leave
        /// standard output empty.
        /// </summary>
        [Theory]
        [InlineData("module_call", "ScriptInvalidCallException")]
        [InlineData("no_main", "ScriptMissingMainFunctionException")]
        [InlineData("missing_common", "no matching element")]
        [InlineData(null, "Invalid command line argument count")]
        public void RejectsABrokenScriptOrShortCommandLineOnStandardError(string script, string reason)
        {
            string error;
            string output = script == null
                ? EstimatorFolders.Run(out error, f.SystemFolder, f.RootFolder)
                : EstimatorFolders.Run(out error, f.SystemFolder, f.RootFolder, f.ScriptPath(script));
            Assert.Contains(reason, error);
            Assert.Equal("", output);
        }
    }
}
