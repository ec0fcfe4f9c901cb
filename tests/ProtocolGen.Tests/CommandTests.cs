/*
 * The constructor saves and removes the registry licence and Dispose puts it back; xUnit builds a
 * new instance for each test, so every test starts unlicensed. Run builds the main window on a
 * fresh STA thread, loads the templates and chip definitions, creates a fully assigned project
 * named Staining, runs the test body there and rethrows its failure on the test thread. Menu calls
 * a private click handler by name, and DialogAnswers, wrapped round each call, answers the modal
 * dialogs the handler opens and records them in Shown.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Ionic.Zip;
using Microsoft.Win32;
using Pelmemex.C1.ProtocolGen;
using Pelmemex.C1.ProtocolGen.Forms;
using Xunit;

namespace ProtocolGen.Tests
{
    /// <summary>
    /// The main window's commands, called as its menu calls them, on a new project and with no
    /// licence in the registry (the value is put back afterwards). The window is not shown, so its
    /// loading worker does not run; its controller is loaded here as the worker loads it. Each test
    /// runs on a thread of its own that holds Mono's WinForms posting control while it runs, as
    /// the main window tests do.
    /// </summary>
    public class ScriptBuilderCommandTests : IDisposable
    {
        const string Key = @"Software\Pelmemex\C1ProtocolGenerator";
        /// <summary>
        /// The licence value found before the test, or null when there was none.
        /// </summary>
        readonly object savedLicence;
        AlternateMainForm form;
        C1ProtocolVersion version;

        public ScriptBuilderCommandTests()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(Key))
            {
                savedLicence = key.GetValue("License");
                // Passing false makes the delete a no-op when there is no value to remove.
                key.DeleteValue("License", false);
            }
        }

        public void Dispose()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(Key))
            {
                // Restores the saved value, or removes whatever a test wrote when there was none
                // before.
                if (savedLicence != null) key.SetValue("License", savedLicence);
                else key.DeleteValue("License", false);
            }
        }

        void Run(Action body)
        {
            Exception error = null;
            var thread = new System.Threading.Thread(() =>
            {
                // A private static field of Mono's WinForms synchronization context; on a runtime
                // without it GetField gives null and the ?. steps below do nothing.
                var field = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static);
                object before = field?.GetValue(null);
                try
                {
                    // A handle-created control on this thread becomes the posting target, so work
                    // the form posts runs on this thread rather than on one that may have ended.
                    System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                    var invoke = new Control();
                    invoke.CreateControl();
                    field?.SetValue(null, invoke);
                    form = new AlternateMainForm();
                    var ctrl = form.ProtocolControl;
                    ctrl.LoadSystemReagentTemplates();
                    // Each subdirectory of the template path is loaded as one template set named
                    // after the directory.
                    foreach (var dir in new DirectoryInfo(ControllerSystem.SystemDirectories.ProtocolTemplatePath).GetDirectories())
                        ctrl.LoadSystemTemplates(dir.Name, dir.FullName, null);
                    ctrl.AssignSystemTemplatesReagentMixes();
                    ctrl.LoadChipDefinitions(ControllerSystem.SystemDirectories.ChipDefinitionsPath, null);
                    // AssignAll fills the new project's assignments, so the clear test below
                    // starts with inlets to remove.
                    version = ScriptBuilder.NewProject(ctrl);
                    version.Name = "Staining";
                    ScriptBuilder.AssignAll(version);
                    body();
                    // Hiding the form and pumping pending messages lets its queued work finish
                    // before the thread ends.
                    form.Hide();
                    Application.DoEvents();
                }
                catch (Exception e)
                {
                    // Kept for the test thread, since an exception leaving this thread would not
                    // fail the test.
                    error = e;
                }
                finally
                {
                    // Puts the previous posting control back even on failure, so later threads do
                    // not post to a control whose thread has finished.
                    field?.SetValue(null, before);
                }
            });
            // WinForms dialogs need a single-threaded apartment.
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            // A background thread does not keep the process alive if a dialog hangs and the join
            // below gives up.
            thread.IsBackground = true;
            thread.Start();
            // A modal dialog nobody answers blocks the thread, so a join that times out after
            // three minutes is reported as that.
            Assert.True(thread.Join(TimeSpan.FromMinutes(3)), "a dialog was left open");
            if (error != null)
                throw new Exception(error.Message, error);
        }

        void Menu(string handler)
        {
            // Handlers take (sender, EventArgs) and are called with a null sender; an exception
            // inside them comes out wrapped in TargetInvocationException.
            typeof(AlternateMainForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        static object Licence()
        {
            // OpenSubKey gives null when the key is absent, read here as no licence.
            using (var key = Registry.CurrentUser.OpenSubKey(Key))
                return key == null ? null : key.GetValue("License");
        }

        [Fact]
        public void GenerateScriptsAndSubmitAreRefusedWithoutALicence()
        {
            Run(() =>
            {
                // Each command gets its own DialogAnswers; cancelling the licence prompt must end
                // the command with no other dialog shown.
                foreach (string command in new[] { "generateToolStripMenuItem_Click", "submitToC1ScriptHubToolStripMenuItem_Click" })
                {
                    using (var answers = new DialogAnswers((f, n) => f.DialogResult = DialogResult.Cancel))
                    {
                        Menu(command);
                        Assert.Equal(new[] { typeof(LicenseForm) }, answers.Shown.Select(f => f.GetType()));
                    }
                }
                // No scripts were generated and no licence was written.
                Assert.Null(version.GenerateScriptsDate);
                Assert.Null(Licence());
            });
        }

        [Fact]
        public void LicenseManagerRefusesAMalformedKeyAndACancelWritesNothing()
        {
            Run(() =>
            {
                using (var answers = new DialogAnswers((f, n) =>
                {
                    var licence = f as LicenseForm;
                    if (licence != null && n == 0)
                    {
                        // Marker lines around text that is no licence key, which the manager must
                        // refuse.
                        licence.KeyText = "----BEGIN_KEY----\nnot a key\n----END_KEY----";
                        DialogAnswers.Click(f, "OK");
                    }
                    else if (licence != null)
                        DialogAnswers.Click(f, "Cancel");
                    else
                        f.DialogResult = DialogResult.OK;   // the refusal message
                }))
                {
                    Menu("scriptsQRCToolStripMenuItem_Click");
                    // The licence form and one other dialog, the refusal message.
                    Assert.Equal(2, answers.Shown.Count);
                    Assert.IsType<LicenseForm>(answers.Shown[0]);
                }
                // After the refusal nothing is stored in the registry.
                Assert.Null(Licence());
            });
        }

        [Fact]
        public void AdvancedModeRefusesAnotherCode()
        {
            Run(() =>
            {
                // Starting with the mode on shows that a refused code leaves it off, not merely
                // unchanged.
                ControllerSystem.AdvancedMode = true;
                using (new DialogAnswers((f, n) =>
                {
                    if (n == 0 && f is AdvancedModeEnableForm)
                    {
                        // Single fails if the form has no text box or more than one.
                        DialogAnswers.All(f).OfType<TextBox>().Single().Text = "123456";
                        DialogAnswers.Click(f, "OK");
                    }
                    else if (n == 0) f.DialogResult = DialogResult.OK;
                }))
                {
                    Menu("enableAdvancedModeToolStripMenuItem_Click");
                }
                Assert.False(ControllerSystem.AdvancedMode);
            });
        }

        [Fact]
        public void ClearAssignmentsEmptiesTheInletsAndChambersTheUserAssignedAndKeepsTheAutomaticChambers()
        {
            Run(() =>
            {
                var stain = ScriptBuilder.Step(version, "Stain Cells");
                // The step must hold inlet assignments before the clear, or the loop below would
                // prove nothing.
                Assert.NotEmpty(stain.Reagent.ChipInletAssigments);
                using (new DialogAnswers((f, n) => { if (n == 0) f.DialogResult = DialogResult.OK; }))
                {
                    Menu("clearChamberAssignmentsToolStripMenuItem_Click");
                }
                foreach (string name in new[] { "Load Cells", "Wash", "Stain Cells" })
                {
                    var step = ScriptBuilder.Step(version, name);
                    Assert.True(step.Reagent.ChipInletAssigments == null || step.Reagent.ChipInletAssigments.Length == 0, name);
                    // Chamber assignments stay exactly on steps whose chambers are read-only:
                    // non-empty there, empty everywhere else.
                    Assert.Equal(step.ExperimentChambers.ReadOnly, step.ExperimentChamberAssigments.Length > 0);
                }
            });
        }

        [Fact]
        public void ScriptHubPackageIsRefusedOffTheDomainAndTheReviewFormBuildsItsZip()
        {
            Run(() =>
            {
                using (var answers = new DialogAnswers((f, n) => f.DialogResult = DialogResult.OK))
                {
                    Menu("prepareC1ScriptHubPackageToolStripMenuItem_Click");
                    // Only one dialog appears and it is not the publish form, so the command stops
                    // at its check.
                    Assert.Single(answers.Shown);
                    Assert.False(answers.Shown[0] is PublishToScriptHubForm);
                }

                // Behind the check: a complete version with its summary, packaged by the review form.
                // Pending window messages go first: a main window a dialog has shown clears the
                // temporary folder when its Shown event comes.
                Application.DoEvents();
                // A folder unique to this run; the N format gives 32 hex digits without hyphens.
                string folder = Path.Combine(Path.GetTempPath(), "package-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                try
                {
                    var ctrl = form.ProtocolControl;
                    // The saved project and notes.txt give the package its .c1p file and its one
                    // attachment.
                    ctrl.SaveProject(Path.Combine(folder, "Staining.c1p"));
                    File.WriteAllText(Path.Combine(folder, "notes.txt"), "notes");
                    // A complete version with submission data is what the publish form accepts.
                    version.VersionState = C1ProtocolVersion.VersionStates.Complete;
                    version.AppStoreSubmissionData = new C1ProtocolVersionSubmissionData(version);
                    version.AppStoreSubmissionData.Name = "Live/dead staining";
                    version.AppStoreSubmissionData.IFCSupports.Add("V01.1");
                    version.AppStoreSubmissionData.FileAttachments.Add(new C1ProtocolVersionSubmissionData.FileAttachment("Notes", "notes.txt"));

                    using (var first = new PublishToScriptHubForm(ctrl, true))
                    {
                        first.RevisionString = "2";
                        // Accept with revision 2 must succeed before the review form can take the
                        // version copy and settings.
                        Assert.True(first.Accept());
                        string zip = Path.Combine(folder, "package.zip");
                        using (var answers = new DialogAnswers((f, n) => f.DialogResult = DialogResult.OK))
                        using (var review = new PublishToScriptHubReviewForm(ctrl, first.ProtocolVersionCopy, first.IncludeProjectFile, first.RevisionString))
                        {
                            review.Show();
                            var buttons = DialogAnswers.All(review).OfType<FlowLayoutPanel>().First(p => p.Name == "flowLayoutPanel3");
                            // Pumps messages for up to 1200 × 50 ms = 60 s until the button panel
                            // is enabled; no dialog may have been shown meanwhile.
                            for (int i = 0; i < 1200 && !buttons.Enabled; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(50); }
                            Assert.Empty(answers.Shown);
                            review.SavePackage(zip);
                        }
                        using (var package = ZipFile.Read(zip))
                        {
                            var names = package.Entries.Select(e => e.FileName).ToArray();
                            Assert.Contains("protocolsummary.json", names);
                            Assert.Contains("Data.zip", names);
                            Assert.Contains("Attachments.zip", names);
                            // The worksheet name is built from the project name Staining and
                            // revision 2.
                            Assert.Contains("Protocol Worksheet Staining Rev 2.pdf", names);
                            var data = new MemoryStream();
                            package["Data.zip"].Extract(data);
                            // The inner archive is extracted to memory and rewound to its start
                            // before it is read.
                            data.Position = 0;
                            using (var inner = ZipFile.Read(data))
                            {
                                var dataNames = inner.Entries.Select(e => e.FileName).ToArray();
                                // Compiled scripts sit under Scripts/, the attachment under
                                // Attachments/, and the project file with them.
                                Assert.Contains(dataNames, n => n.StartsWith("Scripts/") && n.EndsWith(".pyc"));
                                Assert.Contains("Attachments/notes.txt", dataNames);
                                Assert.Contains(dataNames, n => n.EndsWith(".c1p"));
                            }
                        }
                    }
                }
                finally
                {
                    // Recursive delete removes the project, notes and package even when an assert
                    // fails.
                    Directory.Delete(folder, true);
                }
            });
        }
    }
}
