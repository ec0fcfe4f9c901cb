/*
 * Drives the generator's dialogs without a user. Each test builds a controller and protocol
 * version through ScriptBuilder, opens a form directly and then calls its methods or clicks its
 * buttons, and finally checks the model, a saved file or the registry. DialogAnswers handles modal
 * dialogs. While ShowDialog blocks the test thread, its message loop still runs the polling timer,
 * so the callback can fill in or close the dialog from inside that loop. Tests that write files
 * use a fresh temp folder, which is deleted in finally. The agreement test removes its registry
 * key the same way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ionic.Zip;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Pelmemex.C1.Programmability;
using Pelmemex.C1.ProtocolGen;
using Pelmemex.C1.ProtocolGen.Forms;
using Xunit;

namespace ProtocolGen.Tests
{
    /// <summary>
    /// Answers the modal dialogs a call opens: on each tick the topmost modal form is passed to the
    /// answer with the number of times it was seen before; forms that stay open are passed again.
    /// </summary>
    sealed class DialogAnswers : IDisposable
    {
        /// <summary>
        /// A Windows Forms timer ticks on the creating thread, and only while a message loop pumps,
        /// such as the one inside ShowDialog. It polls every 100 ms.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 100 };
        /// <summary>
        /// Counts the ticks on which each form was the top modal form. The keys keep those forms
        /// referenced for as long as this object lives.
        /// </summary>
        private readonly Dictionary<Form, int> seen = new Dictionary<Form, int>();
        /// <summary>
        /// Each distinct modal form, in the order it was first seen. Tests check it to learn
        /// whether any dialog appeared at all.
        /// </summary>
        public readonly List<Form> Shown = new List<Form>();

        public DialogAnswers(Action<Form, int> answer)
        {
            timer.Tick += (s, e) =>
            {
                // Of the visible modal forms, the last one in OpenForms is taken as the topmost.
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                if (top == null) return;
                int count;
                // For a form not yet seen, TryGetValue leaves count at 0. The answer therefore
                // gets 0 the first time, 1 on the next tick that form is still open, and so on.
                seen.TryGetValue(top, out count);
                seen[top] = count + 1;
                // A form is added only on its first sighting, so Shown has no duplicates.
                if (count == 0) Shown.Add(top);
                // Answered from the message loop, not inside the tick, so that a dialog the answer
                // opens gets its own answer.
                top.BeginInvoke(new Action(() => answer(top, count)));
            };
            // Polling starts in the constructor, so the object must be created before the call
            // that opens the dialog. It stops when the object is disposed.
            timer.Start();
        }

        /// <summary>
        /// Searches the form's nested controls and clicks the first button whose text matches
        /// exactly. First throws if no such button exists.
        /// </summary>
        public static void Click(Form form, string buttonText)
        {
            var button = All(form).OfType<Button>().First(b => b.Text == buttonText);
            button.PerformClick();
        }

        /// <summary>
        /// Walks the control tree depth-first, yielding each control before its children. The
        /// parent itself is not yielded.
        /// </summary>
        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in All(c)) yield return d;
            }
        }

        public void Dispose()
        {
            // Stops the polling. Forms seen so far are left as they are.
            timer.Dispose();
        }
    }

    public class DialogTests
    {
        static string TempFolder()
        {
            // The GUID in "N" format makes each folder unique, so parallel or repeated runs never
            // share files.
            string path = Path.Combine(Path.GetTempPath(), "dialog-files-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// A controller whose user reagent library is an empty file in the folder.
        /// </summary>
        static ControllerProject UserLibraryIn(string folder)
        {
            var ctrl = ScriptBuilder.LoadController();
            ctrl.UserReagentLibrary.LibraryPath = Path.Combine(folder, "UserReagentMixLibrary.xml");
            // The write comes after the path is set, so the file lands in the test's folder and is
            // the one the tests later read back.
            ctrl.UserReagentLibrary.WriteXmlFile(null);
            return ctrl;
        }

        static C1ProtocolVersion AssignedProject(ControllerProject ctrl)
        {
            // The name "Staining" is used by the tests when they look up generated file names and
            // report text.
            var version = ScriptBuilder.NewProject(ctrl);
            version.Name = "Staining";
            ScriptBuilder.AssignAll(version);
            return version;
        }

        [Fact]
        public void VersionManagementMakesAnEditableCopyAndLocksACompletedVersion()
        {
            var ctrl = ScriptBuilder.LoadController();
            var v1 = AssignedProject(ctrl);
            using (var dlg = new VersionManagementForm2(ctrl))
            {
                // The version is completed before it is copied. This shows that a new version can
                // be made from a locked one while the locked one stays completed.
                dlg.CompleteVersion(v1);
                var v2 = dlg.CreateNewVersion(v1);

                Assert.Equal(new[] { v1, v2 }, ctrl.Project.Versions);
                Assert.True(v1.IsCompletedState);
                Assert.Equal(C1ProtocolVersion.VersionStates.Editable, v2.VersionState);
                Assert.Equal(2, v2.VersionNumber);
                Assert.Equal(1, v2.ParentVersionNumber);
                Assert.Equal(v1.Scripts.Select(s => s.Name), v2.Scripts.Select(s => s.Name));
                // The scripts are new objects with the same names, so editing version 2 cannot
                // change the completed version 1.
                Assert.NotSame(v1.Scripts[0], v2.Scripts[0]);
            }
        }

        [Fact]
        public void DesignRuleCheckListsTheErrorsOfAnIncompleteStep()
        {
            var ctrl = ScriptBuilder.LoadController();
            var version = ScriptBuilder.NewProject(ctrl);
            ScriptBuilder.Step(version, "Load Cells").AssignChipInlet("C1");
            // Completeness is refreshed before the check, so the checker sees that only Load Cells
            // got an inlet.
            StepCompleteness.UpdateStepCompleteness(version);

            var checker = new DesignRulesChecker(version.ChipDefinition, true);
            checker.DesignRuleCheck(version);
            using (var dlg = new DesignRuleCheckForm(checker.Errors, checker.Warnings, "Close"))
            {
                // Errors carry an "Error: " prefix. The unassigned Stain Cells step is reported,
                // and the assigned Load Cells step is not.
                Assert.Contains(dlg.Results, r => r.StartsWith("Error: ") && r.Contains("\"Stain Cells\" is not complete"));
                Assert.DoesNotContain(dlg.Results, r => r.Contains("\"Load Cells\""));
            }
        }

        [Fact]
        public void ReagentListShowsTheKitsAndTheShoppingList()
        {
            var ctrl = ScriptBuilder.LoadController();
            AssignedProject(ctrl);
            using (var dlg = new ReagentKitAnalyzerForm(ctrl))
            {
                // Kit usage has one column per kit, named by the kit's part number, and one row
                // per component part number. The shopping list is a separate table.
                Assert.Contains(dlg.KitUsage.Columns.Cast<System.Data.DataColumn>(), c => c.ColumnName == "PMX-100");
                Assert.Contains(dlg.KitUsage.Rows.Cast<System.Data.DataRow>(), r => (string)r["PartNumber"] == "PMX-101");
                Assert.Contains(dlg.ShoppingList.Rows.Cast<System.Data.DataRow>(), r => (string)r["PartNumber"] == "LS-400");
            }
        }

        [Fact]
        public void ReagentMixLibraryEditorAddsAMixAndSaves()
        {
            string folder = TempFolder();
            try
            {
                var ctrl = UserLibraryIn(folder);
                using (var dlg = new ReagentLibraryForm(ctrl))
                {
                    // The form is shown so its grid and editing controls are created before cells
                    // are edited.
                    dlg.Show();
                    var mix = dlg.AddMix("Fixative");
                    // A component typed into the grid's new row, which is then left.
                    var grid = DialogAnswers.All(dlg).OfType<DataGridView>().Single();
                    foreach (var typed in new[] { Tuple.Create("Name", "Formaldehyde"), Tuple.Create("PartNumber", "F-1"), Tuple.Create("StockConcentration", "4") })
                    {
                        // Each value goes into row 0, the first component of the mix just added,
                        // by way of the cell's editing control.
                        grid.CurrentCell = grid.Rows[0].Cells[typed.Item1];
                        grid.BeginEdit(true);
                        grid.EditingControl.Text = typed.Item2;
                    }
                    // Moving the current cell to the grid's new row leaves row 0, which commits
                    // the typed values.
                    grid.CurrentCell = grid.Rows[grid.NewRowIndex].Cells[0];
                    // Mix names are compared without regard to case, so "fixative" clashes with
                    // "Fixative".
                    Assert.Throws<ArgumentException>(() => dlg.AddMix("fixative"));
                    dlg.SaveLibrary();
                }

                // Reading the file back, rather than the controller's library, shows that
                // SaveLibrary wrote to disk.
                var saved = ReagentLibrary.ReadXmlFile(Path.Combine(folder, "UserReagentMixLibrary.xml"));
                var read = saved.ReagentMixes.Single();
                Assert.Equal("Fixative", read.Name);
                Assert.Equal("F-1", read.ReagentComponents.Single().PartNumber);
                // The typed text "4" is stored as the number 4.
                Assert.Equal(4, read.ReagentComponents.Single().StockConcentration);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ReagentMixLibraryCancelLeavesTheLibraryAsItWas()
        {
            string folder = TempFolder();
            try
            {
                var ctrl = UserLibraryIn(folder);
                using (var dlg = new ReagentLibraryForm(ctrl))
                using (new DialogAnswers((form, n) => { dlg.AddMix("Fixative"); DialogAnswers.Click(dlg, "Cancel"); }))
                {
                    Assert.Equal(DialogResult.Cancel, dlg.ShowDialog());
                }
                // The mix added while the dialog was open is not kept after Cancel.
                Assert.Empty(ctrl.UserReagentLibrary.ReagentMixes);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        static void FillSummary(C1ProtocolVersion version, string attachment)
        {
            // Fills the version's submission summary with fixed values. An attachment is added
            // only when a path is given.
            var data = version.AppStoreSubmissionData;
            data.Name = "Live/dead staining";
            data.Authors = "A. Author";
            data.Institution = "Institute";
            data.Lab = "Lab 1";
            data.Method = "Stain and image";
            data.Overview = "Stains live and dead cells";
            data.Performance.Description = "Tested on two cell lines";
            data.Performance.PrepTimeHours = 2;
            data.Performance.NumberofChipRuns = 3;
            data.Performance.TestedCells.Add(new C1ProtocolVersionSubmissionData.TestedCellData("K562"));
            if (attachment != null)
                data.FileAttachments.Add(new C1ProtocolVersionSubmissionData.FileAttachment("Notes", attachment));
        }

        [Fact]
        public void PublicationSummaryIsEditedAndKeptWithTheVersion()
        {
            var ctrl = ScriptBuilder.LoadController();
            var version = AssignedProject(ctrl);
            string folder = TempFolder();
            try
            {
                string notes = Path.Combine(folder, "notes.txt");
                File.WriteAllText(notes, "notes");
                using (var dlg = new PublicationSummaryForm(ctrl, false, false))
                {
                    // Showing the form creates its controls, which are then found by their
                    // designer names.
                    dlg.Show();
                    DialogAnswers.All(dlg).OfType<TextBox>().Single(t => t.Name == "textEditAuthors").Text = "B. Writer";
                    DialogAnswers.All(dlg).OfType<TextBox>().Single(t => t.Name == "memoEditOverview").Text = "An overview";
                    dlg.AddAttachment(notes);
                    DialogAnswers.Click(dlg, "OK");
                    Assert.Equal(DialogResult.OK, dlg.DialogResult);
                }

                string file = Path.Combine(folder, "p.c1p");
                // The project is saved and reloaded, so the checks show the summary is written
                // into the project file, not only held in memory.
                ctrl.SaveProject(file);
                var kept = ControllerProject.LoadProjectFile(file).Versions[0].AppStoreSubmissionData;
                Assert.Equal("B. Writer", kept.Authors);
                Assert.Equal("An overview", kept.Overview);
                // The attachment keeps the full path it was added with.
                Assert.Equal(notes, kept.FileAttachments.Single().Path);

                // Cancel leaves the version's summary as it was.
                using (var dlg = new PublicationSummaryForm(ctrl, false, false))
                {
                    dlg.Show();
                    DialogAnswers.All(dlg).OfType<TextBox>().Single(t => t.Name == "textEditAuthors").Text = "Someone else";
                    DialogAnswers.Click(dlg, "Cancel");
                }
                // After Cancel, the authors set by the earlier OK are unchanged.
                Assert.Equal("B. Writer", version.AppStoreSubmissionData.Authors);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ScriptHubSubmissionZipHoldsTheSummaryTheAttachmentsAndTheProject()
        {
            var ctrl = ScriptBuilder.LoadController();
            var version = AssignedProject(ctrl);
            string folder = TempFolder();
            try
            {
                string notes = Path.Combine(folder, "notes.txt");
                File.WriteAllText(notes, "notes");
                // Fresh submission data replaces whatever the version held, so only the fields set
                // by FillSummary are present.
                version.AppStoreSubmissionData = new C1ProtocolVersionSubmissionData(version);
                FillSummary(version, notes);

                using (var draft = new SubmitToScriptHubForm(ctrl, false))
                {
                    // The version is still editable, so validation reports that it must be
                    // completed.
                    Assert.Contains("A version must be completed to be submitted for publication", draft.ValidationErrors);
                }

                // Once the state is Complete, the same summary passes validation and can be saved.
                version.VersionState = C1ProtocolVersion.VersionStates.Complete;
                string zipFile = Path.Combine(folder, "submission.zip");
                using (var dlg = new SubmitToScriptHubForm(ctrl, false))
                {
                    Assert.Empty(dlg.ValidationErrors);
                    dlg.SaveSubmission(zipFile);
                }

                using (var zip = ZipFile.Read(zipFile))
                {
                    var names = zip.Entries.Select(e => e.FileName).ToArray();
                    Assert.Contains("Attachments/notes.txt", names);
                    Assert.Contains(names, n => n.EndsWith("Protocol Submission.c1p"));
                    var json = new MemoryStream();
                    zip["protocolsummary.json"].Extract(json);
                    // A UTF-8 byte-order mark, if present, is stripped from the start of the text
                    // before it is parsed.
                    var summary = JObject.Parse(System.Text.Encoding.UTF8.GetString(json.ToArray()).TrimStart('\uFEFF'));
                    Assert.Equal("Live/dead staining", (string)summary["Name"]);
                    // The summary lists the scripts by name, in project order.
                    Assert.Equal(new[] { "Cell Load", "Stain", "Harvest" }, summary["ScriptDatas"].Select(s => (string)s["Name"]));
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void LegalAgreementShowsLicenseTxtAndRemembersTheAnswer()
        {
            // A unique app name keeps the remembered answer under its own registry key, so no
            // earlier run can affect this one.
            string app = "LegalAgreementTest" + Guid.NewGuid().ToString("N");
            string file = Path.Combine(Path.GetDirectoryName(typeof(DialogTests).Assembly.Location), "license.txt");
            // If license.txt was not copied next to the test assembly, a path relative to the
            // build output is used instead.
            if (!File.Exists(file))
                file = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(DialogTests).Assembly.Location), "../../../../../001_PelmemexC1ProtocolGen/license.txt"));
            try
            {
                string shownText = null;
                bool accepted;
                // The first time the agreement form is seen, its text is captured and it is
                // declined. Any other modal form is cancelled on first sight.
                using (var answers = new DialogAnswers((f, n) =>
                {
                    if (f is LegalAgreementForm2 && n == 0)
                    {
                        shownText = ((LegalAgreementForm2)f).AgreementText;
                        DialogAnswers.Click(f, "I Do Not Accept");
                    }
                    else if (n == 0)
                        f.DialogResult = DialogResult.Cancel;
                }))
                {
                    accepted = LegalAgreementControl.ShowAgreementFile(app, file);
                }
                // Declining returns false and is not recorded as acceptance, so the next call
                // shows the agreement again.
                Assert.False(accepted);
                Assert.Equal(File.ReadAllText(file), shownText);

                using (var answers = new DialogAnswers((f, n) => { if (n == 0 && f is LegalAgreementForm2) DialogAnswers.Click(f, "I Accept"); else if (n == 0) f.DialogResult = DialogResult.Cancel; }))
                {
                    Assert.True(LegalAgreementControl.ShowAgreementFile(app, file));
                    // The agreement was shown exactly once before it was accepted.
                    Assert.Single(answers.Shown);
                }
                // Once accepted, the agreement is not shown again.
                using (var answers = new DialogAnswers((f, n) => f.Close()))
                {
                    // Every form is closed on sight, so an agreement dialog could not return true
                    // here. The result comes from the recorded acceptance, and no modal form
                    // opens.
                    Assert.True(LegalAgreementControl.ShowAgreementFile(app, file));
                    Assert.Empty(answers.Shown);
                }
            }
            finally
            {
                // Passing false means a missing key does not throw during cleanup.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Pelmemex\VelnoRia\LegalAgreement\" + app, false);
            }
        }
    }
}
