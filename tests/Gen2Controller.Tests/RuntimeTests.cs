/*
 * Boots one simulated controller runtime in a fresh temporary root, then drives scripts,
 * protocols, carriers, data acquisition, licensing and users through it. RuntimeFixture is an
 * xUnit class fixture, so every test in RuntimeTests shares the same booted runtime and instrument
 * state. Tests that load a carrier also eject it, so the next test finds the loader empty. WaitFor
 * polls conditions because most runtime actions finish on other threads. Scripts are copied in
 * only after boot, encoded as the instrument stores them, and one test relies on that to show
 * scripts are read later.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using FirmwareInterface;
using Gen2Controller;
using Gen2Core;
using Gen2Instrument;
using Gen2UI;
using Pelmemex.C1.Programmability;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace Gen2Controller.Tests
{
    /// <summary>Answers the simulated loader as the operator would: a normal load.</summary>
    class OperatorAnswers : ISimulationHelper
    {
        /// <summary>
        /// Answers yes to every yes/no question, picks the first of any choices, gives an empty
        /// answer to free questions and drops messages, so the simulated modules never wait on a
        /// person.
        /// </summary>
        public bool? AskBooleanQuestion(string question, bool canCancel = false) { return true; }
        public void ShowMessage(string message, bool synchronized = true) { }
        public int? AskMultipleChoiceQuestion(string[] choices, bool canCancel = false) { return 0; }
        public string AskQuestion(string question) { return string.Empty; }
    }

    /// <summary>
    /// The runtime as App builds it with the "simulation" switch (the same container
    /// registrations), over a data folder made from Inputs/, booted once for all the tests.
    /// </summary>
    public class RuntimeFixture
    {
        /// <summary>
        /// A new folder under the temp path for each fixture. Every FolderManager path below is set
        /// inside it before anything is resolved.
        /// </summary>
        public readonly string Root;
        public readonly RuntimeContext Runtime;
        /// <summary>
        /// Read before Startup, while no user file exists yet. This lets a test check which users a
        /// first start offers.
        /// </summary>
        public readonly List<string> ActiveUsersAtStart;
        /// <summary>
        /// Captured right after boot. Later tests load and eject carriers, which would change the
        /// live value.
        /// </summary>
        public bool CanEjectAfterBoot;

        public RuntimeFixture()
        {
            Root = Path.Combine(Path.GetTempPath(), "gen2controller-" + Guid.NewGuid().ToString("N"));
            // The FolderManager paths are static and are set before RuntimeContext is resolved, so
            // the modules built from it use this root. Thermal protocol scripts share the scripts
            // folder.
            FolderManager.rootPath = Root;
            FolderManager.InternalScript = Path.Combine(Root, "Scripts");
            FolderManager.LibScript = Path.Combine(FolderManager.InternalScript, "Common");
            FolderManager.ScriptThermalProtocol = FolderManager.InternalScript;
            FolderManager.UserFolder = Path.Combine(Root, "Users");
            FolderManager.ProtocolPath = Path.Combine(Root, "Protocols");
            FolderManager.RampRatesConfigurationFile = Path.Combine(Root, "RampRates.xml");
            Directory.CreateDirectory(FolderManager.UserFolder);

            // The scripts folder is created empty; its contents are added only after Startup.
            Directory.CreateDirectory(FolderManager.InternalScript);

            var container = Gen2Container.Current;
            // A container-controlled lifetime makes the container hand out one shared instance per
            // registration. The runtime and all the tests therefore see the same device and
            // modules.
            container.RegisterType<RuntimeContext>(new ContainerControlledLifetimeManager());
            container.RegisterInstance<ISimulationHelper>(new OperatorAnswers());
            container.RegisterType<IGen2Device, SimulatedGen2Device>(new ContainerControlledLifetimeManager());
            container.RegisterType<IGen2PneumaticModule, Gen2PneumaticModuleSimulation>(new ContainerControlledLifetimeManager());
            container.RegisterType<IGen2ThermocyclerModule, Gen2ThermocyclerModuleSimulation>(new ContainerControlledLifetimeManager());
            container.RegisterType<IGen2LoaderModule, Gen2LoaderModuleSimulation>(new ContainerControlledLifetimeManager());
            container.RegisterType<IGen2Instrument, Gen2InstrumentSimulation>(new ContainerControlledLifetimeManager());

            // Users are read here, before Startup.
            Runtime = container.Resolve<RuntimeContext>();
            ActiveUsersAtStart = Runtime.UserManager.ActiveUsers.Select(u => u.Name).ToList();
            // Startup returns before booting is done, so the fixture waits up to 60 s for Idle.
            // The wait's result is not asserted here; StartsBootsAndListsItsScripts checks the
            // state.
            Runtime.Startup();
            WaitFor(() => Runtime.State == RuntimeContextStates.Idle, 60);
            CanEjectAfterBoot = Runtime.CanEject;

            // The instrument booted on an empty scripts folder; scripts come afterwards.
            // Scripts are stored encoded, as the instrument keeps them.
            string inputs = Path.Combine(Path.GetDirectoryName(typeof(RuntimeTests).Assembly.Location), "Inputs", "Scripts");
            // Files keep their relative folders under Inputs/Scripts. A .py source is written
            // encoded with a c appended, so lib.py becomes lib.pyc; any other file is copied
            // unchanged.
            foreach (string file in Directory.GetFiles(inputs, "*", SearchOption.AllDirectories))
            {
                // The +1 skips the separator after the inputs folder path.
                string dest = Path.Combine(FolderManager.InternalScript, file.Substring(inputs.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                if (file.EndsWith(".py"))
                    Cipher.WriteEncodedFile(File.ReadAllText(file), dest + "c", Cipher.Scheme.VelnoriaScheme);
                else
                    File.Copy(file, dest);
            }
        }

        /// <summary>
        /// Tests the condition first, then every 50 ms. It returns true as soon as the condition
        /// holds, or false once more than the given seconds have passed. A condition already true
        /// returns without sleeping. Callers decide whether a timeout fails the test.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int seconds)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>
        /// A load counts as done only when scripts may run and the pneumatic module reports a chip
        /// carrier; either alone is not enough.
        /// </summary>
        public void LoadCarrier()
        {
            Runtime.Load();
            Assert.True(WaitFor(() => Runtime.CanRunScript && Runtime.Instrument.PneumaticModule.ChipCarrier != null, 60), "carrier not loaded");
        }

        /// <summary>
        /// Ejection counts as done only when the loader reports Ejected and no chip carrier
        /// remains.
        /// </summary>
        public void EjectCarrier()
        {
            Runtime.Eject();
            Assert.True(WaitFor(() => Runtime.Instrument.LoaderModule.State == LoaderModuleStates.Ejected && Runtime.Instrument.PneumaticModule.ChipCarrier == null, 60), "carrier not ejected");
        }
    }

    public class RuntimeTests : IClassFixture<RuntimeFixture>
    {
        /// <summary>
        /// The shared fixture; its runtime and instrument state carry over from one test to the
        /// next.
        /// </summary>
        private readonly RuntimeFixture f;
        private RuntimeContext Runtime { get { return f.Runtime; } }

        public RuntimeTests(RuntimeFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void StartsBootsAndListsItsScripts()
        {
            Assert.Equal(RuntimeContextStates.Idle, Runtime.State);
            Assert.Equal(Gen2InstrumentStates.Ready, Runtime.Instrument.State);
            // Single throws unless exactly one script has this name, so a missing or duplicated
            // entry fails here. The validity check shows the load exception's message when there
            // is one.
            var script = Runtime.ScriptManager.Scripts.Single(s => s.Name == "Short run");
            Assert.True(script.IsValid, script.LoadException == null ? null : script.LoadException.Message);
            Assert.Equal(new[] { "testlib" }, script.Script.CommonScripts.Select(c => c.Name));
            // The script is stored encoded and reads back with every character it was written with.
            Assert.EndsWith("(等待三秒).", script.Script.Description);
            Assert.Contains(Runtime.ScriptManager.CommonScripts, s => s.Name == "testlib");

            // On a first start (no user file yet) the default user is listed for log in.
            Assert.Equal(new[] { "Admin" }, f.ActiveUsersAtStart);
            // The touch window's Eject opens the loader that boot left closed, for a carrier.
            Assert.True(f.CanEjectAfterBoot);

            // info() is required of each script; another script's info() must not describe it.
            var noInfo = Runtime.ScriptManager.Scripts.Single(s => s.Script.ShortStorageReference == "no_info");
            Assert.False(noInfo.IsValid);
            Assert.Equal("no_info", noInfo.Name);
        }

        [Fact]
        public void BootsOnAnEmptyScriptsFolderAndReadsTheScriptsAddedAfterwards()
        {
            // The fixture wrote its scripts into the folder after the boot.
            Assert.Equal(RuntimeContextStates.Idle, Runtime.State);
            // ReadScripts lists scripts in the background. AllScripts may still be null meanwhile,
            // so the check guards against that while polling up to 30 s.
            Runtime.ReadScripts();
            Assert.True(RuntimeFixture.WaitFor(() => Runtime.AllScripts != null
                && Runtime.AllScripts.Any(t => t.Scripts.Any(s => s.Name == "Short run")), 30), "not listed");
        }

        [Fact]
        public void LoadsAndEjectsAChipCarrier()
        {
            // After the load the interface plate must be known. After the eject no script may run.
            f.LoadCarrier();
            Assert.Equal(LoaderModuleStates.Loaded, Runtime.Instrument.LoaderModule.State);
            Assert.NotNull(Runtime.Instrument.PneumaticModule.InterfacePlate);
            f.EjectCarrier();
            Assert.False(Runtime.CanRunScript);
        }

        [Fact]
        public void TheTouchWindowOffersScriptsForALoadedCarrierAndTheLoadPageOnceEjected()
        {
            // The touch window picks among script selection, confirmation and running for a loaded
            // carrier in IdleOpen, keeps its page while Opening, and shows eject/load once the
            // carrier is out; the run commands need CanRunScript.
            var loader = Runtime.Instrument.LoaderModule;
            // After a load the loader sits in IdleOpen with the carrier in, and scripts may run.
            f.LoadCarrier();
            Assert.True(loader.IsLoaded && loader.State == LoaderModuleStates.IdleOpen && Runtime.CanRunScript);
            // During the eject the loader passes through Opening while IsLoaded still holds. It
            // then ends, unloaded, in a state other than IdleOpen.
            Runtime.Eject();
            Assert.True(RuntimeFixture.WaitFor(() => loader.State == LoaderModuleStates.Opening, 30), "not opening");
            Assert.True(loader.IsLoaded);
            Assert.True(RuntimeFixture.WaitFor(() => !loader.IsLoaded && loader.State != LoaderModuleStates.Opening, 30), "not ejected");
            Assert.NotEqual(LoaderModuleStates.IdleOpen, loader.State);
        }

        [Fact]
        public void RunsAShortScriptToItsEndWithItsElapsedTime()
        {
            // The finally ejects even when an assertion fails, so later tests do not start with a
            // carrier loaded.
            f.LoadCarrier();
            try
            {
                Runtime.SelectedScript = Runtime.ScriptManager.Scripts.Single(s => s.Name == "Short run");

                // The estimate runs the script on the timeless instrument: its sleeps and ramp.
                Runtime.RunScriptSimulation();
                // The simulated run must report at least the three seconds the script waits. The
                // real run is then timed against the same three seconds with a stopwatch.
                Assert.True(RuntimeFixture.WaitFor(() => Runtime.SelectedScript.Script.HasBeenSimulated, 30), "no estimate");
                TimeSpan estimate = Runtime.SimulatedScriptModule.LastScriptElapsedTime;
                Assert.True(estimate >= TimeSpan.FromSeconds(3), estimate.ToString());

                var watch = Stopwatch.StartNew();
                Runtime.RunScript();
                // Waiting for Finished or Error ends the wait as soon as the run fails. The next
                // assertion then tells the two apart.
                Assert.True(RuntimeFixture.WaitFor(() => Runtime.ScriptModule.State == ScriptModuleStates.Finished
                                                     || Runtime.ScriptModule.State == ScriptModuleStates.Error, 60), "script did not end");
                Assert.Equal(ScriptModuleStates.Finished, Runtime.ScriptModule.State);
                Assert.True(watch.Elapsed >= TimeSpan.FromSeconds(3), watch.Elapsed.ToString());
                // The script's results must include an entry whose content is done.
                Assert.Contains(Runtime.ScriptModule.ScriptResults, r => r.Content == "done");
            }
            finally
            {
                f.EjectCarrier();
            }
        }

        [Fact]
        public void ACommandLineThatEndsAtOnceLeavesTheModuleFinished()
        {
            // The shared module raises its events through this handler. Finished sets the event. A
            // Started listener waits up to 1 s for Finished and then sleeps 200 ms, so the line
            // can end while Started is still being handled. The module must still settle in
            // Finished and accept lines again.
            var module = Runtime.ScriptModule;
            var finished = new ManualResetEventSlim();
            EventHandler<ScriptModuleEventArgs> onEvent = (s, e) =>
            {
                if (e.Type == ScriptModuleEvents.Finished) finished.Set();
                // A listener of Started that takes a while: the line may end meanwhile.
                if (e.Type == ScriptModuleEvents.Started && finished.Wait(1000)) Thread.Sleep(200);
            };
            module.EventTriggered += onEvent;
            try
            {
                module.RunLine("1 + 1");
                Assert.True(finished.Wait(10000), "the line did not end");
                Assert.True(RuntimeFixture.WaitFor(() => module.CanRunLine(), 10));
                Assert.Equal(ScriptModuleStates.Finished, module.State);
            }
            finally
            {
                // The module outlives this test through the fixture, so the handler is removed
                // even on failure.
                module.EventTriggered -= onEvent;
            }
        }

        [Fact]
        public void RefusesAScriptThatBreaksTheRules()
        {
            // Validation uses the simulated module and the stored common scripts; nothing is run.
            var module = Runtime.SimulatedScriptModule;
            var libraries = Runtime.ScriptManager.Storage.GetCommonScripts();
            // The IDE's New Script template keeps the rules.
            using (var template = new StreamReader(typeof(RuntimeContext).Assembly.GetManifestResourceStream("Gen2Controller.DefaultScriptTemplate.txt")))
                Assert.Equal("New script", module.ValidateFull(template.ReadToEnd(), libraries).Name);
            // Each rule raises its own exception: len called at module level, no main, a required
            // file that does not exist, and an unknown common script name.
            Assert.Throws<ScriptInvalidCallException>(() => module.ValidateFull("x = len('abc')\ndef main():\n    pass\n", libraries));
            Assert.Throws<ScriptMissingMainFunctionException>(() => module.ValidateFull("def info():\n    script.Name = 'x'\n", libraries));
            Assert.Throws<ScriptMissingRequiredFileException>(() => module.ValidateFull(
                "def info():\n    script.RequiredFiles.Add('ThermalProtocols/missing.pclc')\ndef main():\n    pass\n", libraries));
            Assert.Throws<InvalidOperationException>(() => module.ValidateFull(
                "def info():\n    script.CommonScriptNames.Add('nolib')\ndef main():\n    pass\n", libraries));
        }

        [Fact]
        public void RunsAScriptOnlyOnAnInstrumentItIsLicensedFor()
        {
            // Licensed elsewhere names the address 00:11:22:33:44:55 in its content. Run here, it
            // ends in Error with a message about the licence.
            var info = Runtime.ScriptManager.Scripts.Single(s => s.Name == "Licensed elsewhere");
            Runtime.ScriptModule.Script = info.Script;
            Runtime.ScriptModule.Run(false);
            Assert.Equal(ScriptModuleStates.Error, Runtime.ScriptModule.State);
            Assert.Contains("license", Runtime.ScriptModule.LastError.Exception.Message);

            // The same script licensed to this instrument's MAC runs.
            Runtime.ScriptModule.Script = Runtime.SimulatedScriptModule.ValidateFull(
                info.Script.Content.Replace("00:11:22:33:44:55", Runtime.InstrumentMac), new List<Script>());
            Runtime.ScriptModule.Run(false);
            Assert.True(RuntimeFixture.WaitFor(() => Runtime.ScriptModule.State == ScriptModuleStates.Finished, 30),
                Runtime.ScriptModule.State + " " + Runtime.ScriptModule.LastError?.Exception.Message);
        }

        [Fact]
        public void WritesTheSystemKeyFileALicenceRequestReads()
        {
            // The removable drive the diagnostics screen finds, rooted in a folder of the test
            // (Mono's DriveInfo(path, format) constructor).
            string usb = Directory.CreateDirectory(Path.Combine(f.Root, "usb")).FullName;
            var export = Runtime.LogExportManager;
            // Reflection reaches DriveInfo's non-public constructor taking a path and a format, so
            // the export writes into a test folder.
            export.usbDrive = (DriveInfo)Activator.CreateInstance(typeof(DriveInfo),
                BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { usb, "vfat" }, null);
            // Called twice. Afterwards UpdateKey is None, and the file read back holds exactly one
            // system.
            export.CreateSystemKey();
            export.CreateSystemKey();
            Assert.Equal(SystemKeyFileState.None, export.UpdateKey);

            // The file is parsed as a licence request would parse it. That system must carry this
            // runtime's ID and MAC.
            var licensing = new C1Licensing("test-key");
            licensing.ReadSystemConfigurationFileString(File.ReadAllText(Path.Combine(usb, "C1SystemKey.txt")));
            var system = Assert.Single(licensing.Systems);
            Assert.Equal(Runtime.SystemID, system.SystemName);
            Assert.Equal(Runtime.InstrumentMac, system.MACAddress);
        }

        [Fact]
        public void ReadsAThermalProtocol()
        {
            // The name is relative to the protocol folders and carries no extension.
            var protocol = Runtime.PclManager.LoadProtocol("ThermalProtocols/pcr_short");
            Assert.Equal("pcr_short", protocol.Name);
            Assert.Equal(new[] { "Hot start", "Cycle" }, protocol.Segments.Select(s => s.Name));
            Assert.Equal(3, protocol.Segments[1].Repeats);
            Assert.Equal(new[] { 94.0, 60.0 }, protocol.Segments[1].Slices.Select(s => s.Temperature));
            // Slice rates 10, 10 and 20 average to 13, nearest to the stored rate 10.
            Assert.Equal(10, protocol.RampRate.StoredRampRate);
        }

        [Fact]
        public void AProtocolRoundTripsThroughItsFile()
        {
            // A new protocol starts with Segment 1 holding Slice 1 at 25 degrees for 60. That is
            // why the loaded lists begin with those values before the added Cycle segment and its
            // two slices.
            var protocol = Runtime.CreateNewProtocol();
            // A rate found for 30 is stored as 30. The protocol and every loaded slice must carry
            // it.
            protocol.RampRate = Runtime.FindBestRampRate(30);
            protocol.Segments.Add(new ProtocolEditor.ProtocolSegmentInfo { Name = "Cycle", Repeats = 40 });
            protocol.Segments[1].Slices.Add(new ProtocolEditor.ProtocolSliceInfo { Name = "Melt", Duration = 15, Temperature = 95.5 });
            protocol.Segments[1].Slices.Add(new ProtocolEditor.ProtocolSliceInfo { Name = "Anneal", Duration = 30, Temperature = 58.25 });
            // The folder of the protocol's default file name is created here before saving.
            Directory.CreateDirectory(Path.GetDirectoryName(protocol.Filename));
            Runtime.PclManager.SaveProtocol(protocol);

            var loaded = Runtime.PclManager.LoadProtocol(protocol.Filename, true);
            Assert.Equal(protocol.Name, loaded.Name);
            Assert.Equal(new[] { "Segment 1", "Cycle" }, loaded.Segments.Select(s => s.Name));
            Assert.Equal(new[] { 1, 40 }, loaded.Segments.Select(s => s.Repeats));
            Assert.Equal(new[] { "Slice 1", "Melt", "Anneal" }, loaded.Segments.SelectMany(s => s.Slices).Select(s => s.Name));
            Assert.Equal(new[] { 60, 15, 30 }, loaded.Segments.SelectMany(s => s.Slices).Select(s => s.Duration));
            Assert.Equal(new[] { 25.0, 95.5, 58.25 }, loaded.Segments.SelectMany(s => s.Slices).Select(s => s.Temperature));
            Assert.Equal(30, loaded.RampRate.StoredRampRate);
            Assert.All(loaded.Segments.SelectMany(s => s.Slices), s => Assert.Equal(30, s.RampRate.StoredRampRate));
        }

        [Fact]
        public void RecordsADataAcquisitionFileAndExportsItToCsv()
        {
            string data = Path.Combine(f.Root, "run.dat");
            string csv = Path.Combine(f.Root, "run.csv");
            // Records about 2.5 s of instrument state. The manager must be Idle as soon as
            // StopDataAcquisition returns.
            Runtime.ScriptModule.StartDataAcquisition(data, recordInstrument: true);
            Thread.Sleep(2500);
            Runtime.ScriptModule.StopDataAcquisition();
            Assert.Equal(DataAcquisitionStates.Idle, Runtime.DataAcquisitionManager.State);

            // 500 is the row interval in ms, so 2.5 s of data gives a header and at least two rows
            // of equal width.
            Runtime.ScriptModule.ExportData("CSV", data, csv, 500);
            string[] lines = File.ReadAllLines(csv);
            // A header of the recorded series, then one row of values per 500 ms.
            Assert.True(lines.Length >= 3, string.Join("\n", lines));
            Assert.Equal(lines[0].Split(',').Length, lines[1].Split(',').Length);

            // A shorter recording into the same file holds only its own records.
            Runtime.ScriptModule.StartDataAcquisition(data, recordInstrument: true);
            Thread.Sleep(1200);
            Runtime.ScriptModule.StopDataAcquisition();
            Runtime.ScriptModule.ExportData("CSV", data, csv, 500);
            Assert.True(File.ReadAllLines(csv).Length < lines.Length, File.ReadAllLines(csv).Length + " rows after " + lines.Length);

            // After a recording of no instrument state, the next one starts from its own first state.
            Runtime.ScriptModule.StartDataAcquisition(data, recordCarrierStates: true);
            Thread.Sleep(2500);
            Runtime.ScriptModule.StopDataAcquisition();
            Runtime.ScriptModule.StartDataAcquisition(data, recordInstrument: true);
            Thread.Sleep(300);
            Runtime.ScriptModule.StopDataAcquisition();
            Assert.Equal(0, Runtime.DataAcquisitionManager.OpenFile(data).MultiFloatDataItems[0].Times[0]);
        }

        [Fact]
        public void DuplicatingAProtocolWritesItsOwnFileAndKeepsTheOriginal()
        {
            // Saved under its own name in the protocol folder, which is created first.
            var protocol = Runtime.CreateNewProtocol();
            protocol.Name = "Original";
            protocol.Filename = Path.Combine(FolderManager.ProtocolPath, "Original" + FolderManager.ProtocolFileExtenson);
            Directory.CreateDirectory(FolderManager.ProtocolPath);
            Runtime.PclManager.SaveProtocol(protocol);

            // The copy gets a file of its own. Raising its first slice to 60 must leave the
            // original's file at 25.
            var copy = Runtime.PclManager.DuplicateProtocol(protocol, "Copy");
            copy.Segments[0].Slices[0].Temperature = 60;
            Runtime.PclManager.SaveProtocol(copy);

            Assert.Equal(60.0, Runtime.PclManager.LoadProtocol(copy.Filename, true).Segments[0].Slices[0].Temperature);
            Assert.Equal(25.0, Runtime.PclManager.LoadProtocol(protocol.Filename, true).Segments[0].Slices[0].Temperature);
        }

        [Fact]
        public void ASavedChipCarrierKeepsItsCarrierType()
        {
            // A manager built directly on the runtime. The carrier name AXCarrier must survive a
            // save and load of the configuration file.
            var carriers = new ChipCarrierManager(Runtime);
            carriers.AddNewChip("151", "AX", true, "AXCarrier");
            string file = Path.Combine(f.Root, "ChipCarriers.xml");
            carriers.SaveConfiguration(file);
            Assert.Equal("AXCarrier", carriers.LoadConfiguration(file).ChipCarrierSettings.Single().CarrierName);
        }

        [Fact]
        public void ExportsARecordingWithAnEmptyStreamAndASeriesOfTwoColumns()
        {
            // One second in ticks, used both as the sample spacing and as the CSV row interval.
            long second = TimeSpan.FromSeconds(1).Ticks;
            var pressures = new MultiFloatGraphItem(2) { Name = "Pressures" };
            var series = new MultiFloatSubGraphItem(0) { Name = "P" };
            // Series P covers parent values 0 and 1, which gives the two columns headed Pressures
            // [0] | P and Pressures [1] | P.
            series.ParentIndexes.Add(1);
            pressures.Subitems.Add(series);
            for (int i = 0; i < 4; i++)
                pressures.Append(i * second, new float[] { i, 10 + i });
            // A stream that received no sample.
            var temperatures = new MultiFloatGraphItem(1) { Name = "Temperature" };
            temperatures.Subitems.Add(new MultiFloatSubGraphItem(0) { Name = "T" });
            var container = new DataAcquisitionDataContainer();
            container.MultiFloatDataItems.Add(pressures);
            container.MultiFloatDataItems.Add(temperatures);

            string csv = Path.Combine(f.Root, "streams.csv");
            // The empty Temperature stream adds no column to the header.
            container.ExportToCSV(csv, second);
            string[] lines = File.ReadAllLines(csv);
            Assert.Equal("Pressures [0] | P,Pressures [1] | P", lines[0]);
            Assert.Equal("2.00,12.00", lines[3]);

            string log = Path.Combine(f.Root, "streams.log");
            container.ExportToSensarrayCompatible(log);
            Assert.StartsWith("2.500\t0.000000\t", File.ReadAllLines(log).Last());
        }

        [Fact]
        public void AddsAndDeletesAUser()
        {
            var users = Runtime.UserManager;
            string error;
            Assert.True(users.CanAddUser("Operator 1", UserTypes.Normal, out error), error);
            users.AddUser(new User { Name = "Operator 1", Type = UserTypes.Normal, Password = "pin-1234" });
            // A name differing only in case is refused once Operator 1 exists.
            Assert.False(users.CanAddUser("operator 1", UserTypes.Normal, out error));

            // The user is in the stored list that a new manager reads; the password is not.
            string db = Path.Combine(FolderManager.UserFolder, "db.bin");
            // The stored file's bytes, read as UTF-8 text, must not contain the password.
            Assert.DoesNotContain("pin-1234", System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(db)));
            // A second manager reads the file afresh. VerifyLogin accepts the right password and
            // refuses another.
            var reread = new UserManager(Runtime);
            reread.Refresh();
            var added = reread.Users.Single(u => u.Name == "Operator 1");
            Assert.True(reread.VerifyLogin(added, "pin-1234"));
            Assert.False(reread.VerifyLogin(added, "pin-4321"));

            // A list stored with plain passwords still logs in, and is stored again without them.
            added.Password = "pin-1234";
            using (var stream = File.Open(db, FileMode.Create))
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, reread.Users.ToArray());
            reread.Refresh();
            Assert.True(reread.VerifyLogin(reread.Users.Single(u => u.Name == "Operator 1"), "pin-1234"));
            Assert.DoesNotContain("pin-1234", System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(db)));

            // Deleted by GUID through the first manager; the second manager sees the change only
            // after Refresh.
            users.DeleteUser(added.GUID);
            reread.Refresh();
            Assert.DoesNotContain(reread.Users, u => u.Name == "Operator 1");
        }
    }
}
