using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Pelmemex.VelnoRia.Common;
using Gen2Controller;
using GranicusCommandLine;

namespace GranicusCommandLine
{
    class Program
    {
        static void Main(string[] args)
        {
            // Redirect the output streams directly to a file.  If there are any errors, this
            // application will fail in a way that makes it impossible to retrieve out the results.
            TextWriter original = Console.Out;
            // GetTempFileName already creates an empty file; opening it with Create just truncates
            // it.
            String tempFile = Path.GetTempFileName();
            FileStream filestream = new FileStream(tempFile, FileMode.Create);
            var streamwriter = new StreamWriter(filestream);
            Console.SetOut(streamwriter);
            try
            {
                // Check the command line
                if (args.Length < 3) throw new Exception("Invalid command line argument count");
                string SystemFolder = args[0];
                string RootFolder = args[1];
                string protocolPath = args[2];

                // Create the validation object
                var svae = new ScriptValidateAndEstimate(SystemFolder, RootFolder);

                // Decode the file
                string scriptText = Pelmemex.VelnoRia.Common.Cipher.ReadEncodedFile(protocolPath, Pelmemex.VelnoRia.Common.Cipher.Scheme.TopazScheme);

                // Run the composition within a task, to impose a timeout on the whole operation.  We'll run it async,
                // and wait for some amount of time.  If it is impossible to complete in that time, it is abandoned.
                // 
                // We'll wait for a reasonable amount of time: 60 seconds.  If the computation fails to complete,
                // an error is reported.
                var computation = Task.Factory.StartNew(() => svae.ValidateScript(scriptText));
                // Wait only stops waiting: the task keeps running after the timeout, and an
                // exception thrown inside ValidateScript comes back wrapped in an
                // AggregateException, whose inner message is the one written to standard error.
                if (computation.Wait(60 * 1000) == false)
                    throw new Exception("Estimate failed to complete in allotted time");

                // Write out the result: the amount of time the script is calculated to take.
                original.Write(svae.LastRun.ToString());
            }
            catch (Exception e)
            {
                Console.Error.Write(e is AggregateException ? e.InnerException.Message : e.Message);
            }
            // Restores the console before closing the writer, so nothing is written to a closed
            // stream.
            Console.SetOut(original);
            streamwriter.Close();

            // Delete temporary file created by the application.
            if (File.Exists(tempFile))
                File.Delete(tempFile);
        }

        public class ScriptValidateAndEstimate
        {
            /// <summary>
            /// Static, so every instance shares one simulated instrument, and constructing a new
            /// instance replaces it.
            /// </summary>
            static RuntimeContext context;

            // Windows 6 (Vista) or later; on Unix (Mono) the version is the kernel's, so it does not apply.
            public static bool SystemSupported()
            {
                return System.Environment.OSVersion.Platform == PlatformID.Unix || System.Environment.OSVersion.Version.Major >= 6;
            }

            List<Gen2Controller.Script> libraries = new List<Gen2Controller.Script> { };
            TimeSpan lastRun = TimeSpan.Zero;

            public ScriptValidateAndEstimate(String systemPath, String rootPath)
            {
                // We always assume that $LIB scripts exist.
                FolderManager.rootPath = rootPath;
                FolderManager.InternalScript = Path.Combine(FolderManager.rootPath, "Scripts");
                FolderManager.LibScript = Path.Combine(FolderManager.InternalScript, "Common");
                FolderManager.UserFolder = Path.Combine(FolderManager.rootPath, "Users");
                Directory.CreateDirectory(FolderManager.UserFolder);
                FolderManager.ScriptThermalProtocol = FolderManager.InternalScript;
                FolderManager.ProtocolPath = Path.Combine(FolderManager.rootPath, "Protocols");

                var rampRatesSource = Path.Combine(systemPath, "C1_RampRates.xmx");
                FolderManager.RampRatesConfigurationFile = Path.Combine(FolderManager.rootPath, "RampRates.xml");

                // "Install" the ramp rates file.
                try
                {
                    if (File.Exists(rampRatesSource))
                    {
                        // Always true for the fixed .xmx source name above, so the copy branch is
                        // reached only if that name changes.
                        if (rampRatesSource.ToUpper().EndsWith(".XMX"))
                        {
                            // Encoded file
                            using (var inputStream = new FileStream(rampRatesSource, FileMode.Open, FileAccess.Read))
                            {
                                string contents = Gen2Controller.Cipher.ReadEncodedFile(inputStream, Gen2Controller.Cipher.Scheme.TopazScheme);
                                File.WriteAllText(FolderManager.RampRatesConfigurationFile, contents);
                            }
                        }
                        else
                        {
                            File.Copy(rampRatesSource, FolderManager.RampRatesConfigurationFile, true);
                        }
                    }
                }
                catch { }

                // On Windows versions below 6 no context is built; ValidateScript then returns
                // without running and libraries stays empty.
                if (SystemSupported())
                {
                    // Create the context
                    context = new RuntimeContext(new Gen2Instrument.Gen2TimelessInstrument(
                                                    new FirmwareInterface.SimulatedGen2Device(),
                                                    new Gen2Instrument.Gen2TimelessPneumaticModule(),
                                                    new Gen2Instrument.Gen2TimelessThermocyclerModule(),
                                                    new Gen2Instrument.Gen2TimelessLoaderModule()));

                    // install an interface plate, so the instrument is in "protocol" mode
                    context.SimulatedInstrument.PneumaticModule.InstallInterfacePlate(context.InterfacePlateManager.InterfacePlates.First());

                    // install the chip carrier
                    context.ChipCarrierManager.RefreshIpSupportedChipCarriers();
                    context.SimulatedInstrument.PneumaticModule.InstallChipCarrier(context.ChipCarrierManager.ChipCarriers.First());

                    // Load libraries
                    libraries = context.ScriptManager.Storage.GetCommonScripts();
                }
            }

            public TimeSpan LastRun { get { return lastRun; } }

            public void ValidateScript(String scriptText)
            {
                if (SystemSupported() == false)
                    return;

                // Idle and Reset run both before and after validation, so each run starts from and
                // leaves the same instrument and script state.
                context.SimulatedInstrument.Idle();
                context.SimulatedScriptModule.Reset();

                context.SimulatedScriptModule.Script = context.SimulatedScriptModule.ValidateFull(scriptText, libraries);

                // If the OS check failed, this is never set and the caller prints TimeSpan.Zero as
                // the estimate.
                lastRun = context.SimulatedScriptModule.LastScriptElapsedTime;

                context.SimulatedInstrument.Idle();
                context.SimulatedScriptModule.Reset();

                // Console.Out is redirected to the temp file at this point, so this line never
                // reaches the caller; only the bare TimeSpan written to the saved writer does.
                // Hours alone wraps at 24, so days are folded back in: 1 day 3 h 20 min prints as
                // 27 hours and 20 minutes.
                Console.WriteLine(String.Format("\tEstimated run time is {0} hours and {1} minutes",
                                        lastRun.Hours + lastRun.Days * 24, lastRun.Minutes));
            }
        }
    }
}
