/*
 * Drives the main window end to end on a thread of its own, the way a user would. OnUiThread hosts
 * each test body, Pump spins the message loop until a condition holds, and the Answer timers fill
 * in and close modal dialogs while a menu click is still blocked inside them. Start opens the
 * window, waits for its load and the trial panel, and passes the panel, so every test but the
 * first begins from it. Controls are found by their designer names and protected handlers are
 * invoked by reflection, so renaming a control, field or menu item breaks these tests. Each test
 * then checks the project model, the tab contents or the window title.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Pelmemex.C1.ProtocolGen;
using Pelmemex.C1.ProtocolGen.Forms;
using Pelmemex.C1.ProtocolGen.UI.Controls;
using Pelmemex.C1.ProtocolGen.Views;
using Xunit;

namespace ProtocolGen.Tests
{
    /// <summary>
    /// Script Builder's main window driven as a user drives it, under Xvfb: menus are clicked,
    /// dialogs answered when they open, tabs and editors used through their controls.
    /// </summary>
    public class MainFormTests
    {
        #region helpers
        /// <summary>
        /// Runs a test body on a thread of its own, as the program's UI thread.
        /// </summary>
        static void OnUiThread(Action body)
        {
            // Set on the worker thread and rethrown on the test thread after Join, so a failing
            // assertion inside body fails this test instead of escaping on another thread.
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    // Mono's WinForms context posts (the background worker's progress and
                    // completion) to one control made by the first thread that used it; the test
                    // thread takes it over, as the program's one UI thread has it.
                    // The control it had is given back afterwards.
                    SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                    // Made and created on this thread, so callbacks posted through the context are
                    // run on the thread that runs body.
                    var invoke = new Control();
                    invoke.CreateControl();
                    // A private static field of Mono's implementation; where the runtime has no
                    // such field, field is null and the ?. calls leave the context's control as it
                    // was.
                    var field = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static);
                    // Kept so the finally below can restore it for whichever test runs next.
                    object before = field?.GetValue(null);
                    field?.SetValue(null, invoke);
                    try
                    {
                        body();
                    }
                    finally
                    {
                        field?.SetValue(null, before);
                    }
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            // WinForms expects its UI thread to be a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            // A background thread, so one still stuck in a dialog after the timeout does not keep
            // the test process alive.
            thread.IsBackground = true;
            thread.Start();
            // A dialog nobody answers would keep the thread in its loop: the test fails instead.
            Assert.True(thread.Join(TimeSpan.FromMinutes(2)), "the window did not finish");
            // The original exception is kept as InnerException, so its stack trace still shows
            // where body failed.
            if (error != null)
                throw new Exception(error.Message, error);
        }

        /// <summary>
        /// Runs the message loop in 20 ms slices until the condition holds or timeoutMs has passed,
        /// then asserts once more. The final call re-evaluates until, so a condition first reached
        /// in the last slice still passes.
        /// </summary>
        static void Pump(Func<bool> until, int timeoutMs = 30000)
        {
            var watch = Stopwatch.StartNew();
            while (!until() && watch.ElapsedMilliseconds < timeoutMs)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(until(), "timed out");
        }

        /// <summary>
        /// Reads a private instance field declared on the owner's runtime type; a wrong name makes
        /// GetField return null, and the test fails with a NullReferenceException.
        /// </summary>
        static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Searches every descendant by Name; First throws when nothing matches, which fails the
        /// test.
        /// </summary>
        static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).First();
        }

        /// <summary>
        /// Depth first, each control before its children; the recursion is lazy, so later levels
        /// are read only as the caller enumerates them.
        /// </summary>
        static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in All(c)) yield return d;
            }
        }

        /// <summary>
        /// Button text is compared with the mnemonic ampersands removed, so "&amp;OK" matches "OK";
        /// the first match in depth-first order is clicked.
        /// </summary>
        static void Click(Form form, string text)
        {
            All(form).OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick();
        }

        /// <summary>
        /// Answers each modal form of type T that opens while the returned timer runs.
        /// </summary>
        static System.Windows.Forms.Timer Answer<T>(Action<T> answer) where T : Form
        {
            // Each form is answered at most once, so a dialog that is still visible on the tick
            // after its answer is not clicked again.
            var answered = new HashSet<Form>();
            // A WinForms timer ticks on this thread's message loop, so it keeps firing inside the
            // modal loop of a ShowDialog; that is how a dialog is answered while the click that
            // opened it has not returned yet.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Picks the last visible, not yet answered form of type T in
                // Application.OpenForms.
                T form = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible && !answered.Contains(f));
                if (form == null) return;
                answered.Add(form);
                answer(form);
            };
            timer.Start();
            // Disposing the timer at the end of a using block stops further answers.
            return timer;
        }

        /// <summary>Answers the message boxes that open while the returned timer runs.</summary>
        static System.Windows.Forms.Timer AnswerMessageBox(string button)
        {
            // Message boxes are matched by their type name. Answer<Form> sees every open form, so
            // any other dialog is marked answered too without a button being clicked.
            return Answer<Form>(dlg => { if (dlg.GetType().Name.Contains("MessageBox")) Click(dlg, button); });
        }

        /// <summary>
        /// Looks only at the dropdown items of toolStrip1's top-level items; deeper entries such as
        /// the recent files are reached through the item this returns.
        /// </summary>
        static ToolStripMenuItem Menu(AlternateMainForm form, string name)
        {
            var strip = Find<ToolStrip>(form, "toolStrip1");
            return strip.Items.OfType<ToolStripDropDownItem>().SelectMany(x => x.DropDownItems.OfType<ToolStripMenuItem>()).First(x => x.Name == name);
        }

        /// <summary>
        /// The main window as Main opens it after the legal agreement: shown, its worker has
        /// loaded templates and chip definitions, and the trial panel has been passed with
        /// "Continue trial".
        /// </summary>
        static AlternateMainForm Start()
        {
            var form = new AlternateMainForm();
            form.Show();
            // Waits for the chip definitions to reach the form before anything else is touched.
            Pump(() => form.ProtocolControl.ChipDefinitions.Length > 0);
            // The trial panel must be visible before its button can be found and clicked.
            Pump(() => Find<Control>(form, "layoutControlLicense").Visible);
            Click(form, "Continue trial");
            return form;
        }

        /// <summary>File ▸ New with the shipped template, named as given.</summary>
        static void NewFromTemplate(AlternateMainForm form, string name)
        {
            // The timer starts before the menu click because PerformClick blocks in the dialog's
            // modal loop until the answer presses OK.
            using (Answer<NewProtocolForm>(dlg =>
            {
                Find<Control>(dlg, "textEditName").Text = name;
                Click(dlg, "OK");
            }))
            {
                Menu(form, "newToolStripMenuItemNew").PerformClick();
            }
        }

        /// <summary>Clicks the middle of the named step's box in the flow chart.</summary>
        static void ClickStep(ProtocolFlowChartControl chart, string name)
        {
            // Repainted first, so the scan below works on the chart as it is now drawn.
            chart.Refresh();
            var hits = new List<Point>();
            bool before;
            // Samples a 4-pixel grid and averages the hits to reach the box's middle: hits from x
            // 100 to 196 average to 148.
            for (int y = 0; y < chart.Height; y += 4)
                for (int x = 0; x < chart.Width; x += 4)
                {
                    var s = chart.GetHitStep(new Point(x, y), out before);
                    if (s != null && s.Name == name) hits.Add(new Point(x, y));
                }
            Assert.NotEmpty(hits);
            // OnMouseClick is protected, so it is invoked by reflection; the chart handles it as
            // it would a real left click.
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.Left, 1, (int)hits.Average(p => p.X), (int)hits.Average(p => p.Y), 0) });
        }

        static TabPage Tab(AlternateMainForm form, string text)
        {
            // Selecting the page and pumping once lets the events of the tab change be processed
            // before the page is used.
            var tabs = Find<TabControl>(form, "xtraTabControl1");
            var page = tabs.TabPages.Cast<TabPage>().First(p => p.Text == text);
            tabs.SelectedTab = page;
            Application.DoEvents();
            return page;
        }

        static string TempFile(string name)
        {
            // A new folder for each call, so saved files never collide between tests.
            string folder = Path.Combine(Path.GetTempPath(), "project-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }

        /// <summary>The recipe's editor showing Stain Cells, chosen after Load Cells.</summary>
        static TabPage StainCells(AlternateMainForm form)
        {
            NewFromTemplate(form, "Staining");
            var page = Tab(form, "Protocol Recipe");
            var chart = Find<ProtocolFlowChartControl>(page, "protocolFlowChartControl1");
            // Load Cells is clicked first, so the editor switches to Stain Cells from another
            // step's contents.
            ClickStep(chart, "Load Cells");
            ClickStep(chart, "Stain Cells");
            return page;
        }
        #endregion

        [Fact]
        public void StartsIntoTrialModeWithTemplatesLoaded()
        {
            OnUiThread(() =>
            {
                // As Main opens the window once the legal agreement is accepted.
                using (var form = new AlternateMainForm())
                {
                    form.Show();
                    Pump(() => form.ProtocolControl.ChipDefinitions.Length > 0);
                    // The toolbar is checked while the trial panel is still up.
                    Pump(() => Find<Control>(form, "layoutControlLicense").Visible);
                    // The toolbar stays disabled until the trial panel is passed.
                    Assert.False(Find<ToolStrip>(form, "toolStrip1").Enabled);
                    Assert.NotEmpty(form.ProtocolControl.GetSystemTemplates(ControllerSystem.DefaultChipFamily).VersionTemplates);
                    Assert.NotEmpty(form.ProtocolControl.SystemReagentLibrary.ReagentMixes);

                    // Passing the panel enables the toolbar and hides the panel.
                    Click(form, "Continue trial");
                    Assert.True(Find<ToolStrip>(form, "toolStrip1").Enabled);
                    Assert.False(Find<Control>(form, "layoutControlLicense").Visible);
                }
            });
        }

        [Fact]
        public void NewProtocolFromTheTemplateAndFromAnExistingOne()
        {
            OnUiThread(() =>
            {
                using (var form = Start())
                {
                    NewFromTemplate(form, "Staining");

                    var version = form.ProtocolControl.ActiveVersion;
                    var template = form.ProtocolControl.GetSystemTemplates(ControllerSystem.DefaultChipFamily).VersionTemplates[0];
                    Assert.Equal("Staining", version.Name);
                    Assert.Equal(C1ProtocolVersion.VersionStates.Editable, version.VersionState);
                    Assert.NotNull(version.ChipDefinition);
                    Assert.Equal(template.Scripts.Select(x => x.Name), version.Scripts.Select(x => x.Name));
                    // The new version copies the template's scripts under new GUIDs rather than
                    // sharing them.
                    Assert.NotEqual(template.Scripts[0].GUID, version.Scripts[0].GUID);
                    Assert.Equal(new[] { "Protocol Summary", "Reagent Assignment", "Protocol Recipe", "Script Review" },
                        Find<TabControl>(form, "xtraTabControl1").TabPages.Cast<TabPage>().Select(p => p.Text));
                    // An unsaved new project shows "<new>" with the asterisk that marks it
                    // modified.
                    Assert.Equal("C1 Script Builder - <new>*", form.Text);

                    // The new project is not saved: "No" to the save prompt.
                    using (AnswerMessageBox("No"))
                    using (Answer<NewFromExistingProtocolForm>(dlg =>
                    {
                        Find<Control>(dlg, "textEditName").Text = "Staining 2";
                        Click(dlg, "OK");
                    }))
                    {
                        // Both timers run during this one click, each answering only its own kind
                        // of form.
                        Menu(form, "newFromExistingToolStripMenuItem").PerformClick();
                    }

                    var copy = form.ProtocolControl.ActiveVersion;
                    Assert.NotSame(version, copy);
                    // One version: the copy does not sit beside the first one in the project.
                    Assert.Single(form.ProtocolControl.Project.Versions);
                    Assert.Equal("Staining 2", copy.Name);
                    Assert.Equal(version.Scripts.Select(x => x.Name), copy.Scripts.Select(x => x.Name));
                    // The copy's scripts get GUIDs of their own as well.
                    Assert.NotEqual(version.Scripts[0].GUID, copy.Scripts[0].GUID);
                }
            });
        }

        [Fact]
        public void ReagentAndInletsAreAssignedInTheRecipe()
        {
            OnUiThread(() =>
            {
                using (var form = Start())
                {
                    NewFromTemplate(form, "Staining");
                    var page = Tab(form, "Protocol Recipe");

                    var chart = Find<ProtocolFlowChartControl>(page, "protocolFlowChartControl1");
                    // Clicking the step fills viewStepPropertiesMix1 with that step.
                    ClickStep(chart, "Stain Cells");
                    var editor = Find<ViewStepPropertiesMix>(page, "viewStepPropertiesMix1");
                    var step = editor.Step;
                    Assert.Equal("Stain Cells", step.Name);
                    Assert.Equal("Stain Cells", Find<DevExpress.XtraEditors.TextEdit>(editor, "textEditStepName").Text);
                    // The previous step's editors are gone from the panel: a disposed one left
                    // there made the window's mnemonic walk (a typed Space) loop forever.
                    Assert.DoesNotContain(All(editor), c => c.IsDisposed);

                    // Reagent: the library mix chosen in the reagent dialog, confirmed.
                    string mixName = form.ProtocolControl.SystemReagentLibrary.ReagentMixes.First(m => m.Name != step.Reagent.Name).Name;
                    using (Answer<ReagentSelectForm>(dlg =>
                    {
                        // The list box is found by its contents, not by name.
                        var list = All(dlg).OfType<ListBox>().First(l => l.Items.Cast<object>().Any(i => i.ToString() == mixName));
                        list.SelectedItem = list.Items.Cast<object>().First(i => i.ToString() == mixName);
                        Click(dlg, "OK");
                    }))
                    using (AnswerMessageBox("Yes"))
                    {
                        // The button inside the button edit is the one a user clicks to open the
                        // reagent dialog.
                        var reagentEdit = Find<DevExpress.XtraEditors.ButtonEdit>(editor, "buttonEditReagent");
                        var button = All(reagentEdit).OfType<Button>().First();
                        // The embedded button must fill the editor's height.
                        Assert.Equal(reagentEdit.Height, button.Height);
                        // Any message box the change opens is answered Yes.
                        button.PerformClick();
                    }
                    Assert.Equal(mixName, step.Reagent.Name);
                    // The focus leaving the reagent box writes it to this step's reagent only.
                    Find<Control>(editor, "buttonEditReagent").Select();
                    Find<Control>(editor, "textEditStepName").Select();
                    // Load Cells still holding "Cells" shows the write reached no other step.
                    Assert.Equal("Cells", ScriptBuilder.Step(form.ProtocolControl.ActiveVersion, "Load Cells").Reagent.Name);

                    // Inlet: the chip's inlet 3 clicked, then "Assign to ..." in its popup.
                    var chip = Find<Control>(editor, "inletAssignmentImageControl1");
                    var overlays = Find<ImageOverlayControl>(chip, "imageOverlayControl1");
                    overlays.Refresh();
                    // The selectable overlay named "3" is the inlet; clicking the middle of its
                    // hit rectangle, e.g. (40, 60, 20, 10) gives (50, 65), selects it.
                    var inlet = overlays.Overlays.First(o => o.Name == "3" && o.AllowSelect);
                    var center = new Point(inlet.HitRect.X + inlet.HitRect.Width / 2, inlet.HitRect.Y + inlet.HitRect.Height / 2);
                    typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(overlays, new object[] { new MouseEventArgs(MouseButtons.Left, 1, center.X, center.Y, 0) });
                    // The popup's context strip is driven directly and closed afterwards, so no
                    // menu stays open for the steps that follow.
                    var popup = Field<DevExpress.XtraBars.PopupMenu>(chip, "popupMenuMulti").ContextMenuStrip;
                    popup.Items.Cast<ToolStripItem>().First(i => i.Text.StartsWith("Assign to")).PerformClick();
                    popup.Close();

                    Assert.Equal(new[] { "3" }, step.Reagent.ChipInletAssigments);

                    // Going to another step leaves this one's incubation and colour as they were.
                    var incubation = Tuple.Create(step.Incubation.Duration, step.Incubation.Temperature, step.Reagent.DisplayColor);
                    ClickStep(chart, "Load Cells");
                    Assert.Equal("Load Cells", editor.Step.Name);
                    Assert.Equal(incubation, Tuple.Create(step.Incubation.Duration, step.Incubation.Temperature, step.Reagent.DisplayColor));
                    // The two steps show different colours, so the editor has really moved to Load
                    // Cells.
                    Assert.NotEqual(step.Reagent.DisplayColor, editor.Step.Reagent.DisplayColor);
                    Tab(form, "Reagent Assignment");
                    // The list view shows the steps of the selected script only, so the step's
                    // script is chosen first.
                    Find<ListBox>(form, "listBoxControlScripts").SelectedItem = step.Script;
                    var row = Find<ListView>(form, "listViewReagents").Items.Cast<ListViewItem>().First(i => i.Text == "Stain Cells");
                    // Column 1 holds the reagent and column 3 the inlet.
                    Assert.Equal(mixName, row.SubItems[1].Text);
                    Assert.Equal("3", row.SubItems[3].Text);
                    Tab(form, "Script Review");
                    Assert.Contains("Reagent: " + mixName, Find<Control>(form, "memoEditReview").Text);
                }
            });
        }

        [Fact]
        public void LeavingTheStepNameWritesItOnce()
        {
            OnUiThread(() =>
            {
                using (var form = Start())
                {
                    var page = StainCells(form);
                    int writes = 0;
                    // Counts only Name changes. Moving focus into and then out of the name box
                    // must raise exactly one, though no name was typed.
                    Find<ViewStepPropertiesMix>(page, "viewStepPropertiesMix1").Step.PropertyChanged += (s, e) => writes += e.PropertyName == "Name" ? 1 : 0;
                    Find<Control>(page, "textEditStepName").Select();
                    Find<Control>(page, "buttonEditReagent").Select();
                    Assert.Equal(1, writes);
                }
            });
        }

        [Fact]
        public void LoadTimeSetByTheChipDefinitionIsNotEditable()
        {
            OnUiThread(() =>
            {
                using (var form = Start())
                {
                    var page = StainCells(form);
                    // The load time is disabled while the mix time stays editable.
                    Assert.False(Find<Control>(page, "CustomSpinReagentLoadTime").Enabled);
                    Assert.True(Find<Control>(page, "CustomSpinMixTime").Enabled);
                }
            });
        }

        [Fact]
        public void PointerMovesOverTheRecipeLabels()
        {
            OnUiThread(() =>
            {
                using (var form = Start())
                {
                    // Passes when no label's mouse-move handler throws; each label in the step
                    // editor gets one move at (1, 1).
                    foreach (var label in All(StainCells(form)).OfType<DevExpress.XtraEditors.LabelControl>())
                        typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance)
                            .Invoke(label, new object[] { new MouseEventArgs(MouseButtons.None, 0, 1, 1, 0) });
                }
            });
        }

        [Fact]
        public void ExitWithAProjectOpenAsksOnceAndEndsOnNo()
        {
            OnUiThread(() =>
            {
                // Not in a using block: the exit is expected to dispose the form itself.
                var form = Start();
                NewFromTemplate(form, "Staining");
                var asked = new List<string>();
                // A command that fails shows its error, as Main has it shown.
                ThreadExceptionEventHandler failed = (s, e) => asked.Add(e.Exception.Message);
                Application.ThreadException += failed;
                // Each message box's caption is recorded before it is answered No.
                using (Answer<Form>(dlg => { if (dlg.GetType().Name.Contains("MessageBox")) { asked.Add(dlg.Text); Click(dlg, "No"); } }))
                {
                    Menu(form, "exitToolStripMenuItemExit").PerformClick();
                }
                // Detached, so later tests do not record into this list.
                Application.ThreadException -= failed;
                // Exactly one prompt, captioned Save, and no error message.
                Assert.Equal(new[] { "Save" }, asked);
                Assert.True(form.IsDisposed);
            });
        }

        [Fact]
        public void SavedClosedAndOpenedAgainFromTheRecentListWithTheModifiedMarker()
        {
            OnUiThread(() =>
            {
                string file = TempFile("Staining.c1p");
                using (var form = Start())
                {
                    NewFromTemplate(form, "Staining");
                    // Setting the filename directly means Save writes there without opening a save
                    // dialog.
                    form.ProtocolControl.ProjectFilename = file;
                    Menu(form, "saveToolStripMenuItemSave").PerformClick();
                    // The title shows the file name without an asterisk once it is saved.
                    Pump(() => form.Text == "C1 Script Builder - Staining.c1p", 5000);

                    Tab(form, "Protocol Summary");
                    Find<Control>(form, "textEditAuthor").Text = "A. Author";
                    // Editing the author marks the project modified, shown by the trailing
                    // asterisk.
                    Pump(() => form.Text == "C1 Script Builder - Staining.c1p*", 5000);
                    Menu(form, "saveToolStripMenuItemSave").PerformClick();

                    // Closed from a later tab than the first, as the user leaves it.
                    Tab(form, "Protocol Recipe");
                    Menu(form, "closeToolStripMenuItem").PerformClick();
                    // Closing leaves no project, and the tab control is hidden.
                    Assert.Null(form.ProtocolControl.Project);
                    Assert.False(Find<Control>(form, "xtraTabControl1").Visible);

                    var recent = Menu(form, "toolStripMenuItemRecent");
                    var item = recent.DropDownItems.Cast<ToolStripItem>().First();
                    // The recent entry keeps the full path in its Tag; the first entry is the file
                    // saved last.
                    Assert.Equal(file, item.Tag);
                    item.PerformClick();

                    Assert.Equal(file, form.ProtocolControl.ProjectFilename);
                    // The author edited before the second save comes back from the file.
                    Assert.Equal("A. Author", form.ProtocolControl.ActiveVersion.Author);
                    Assert.NotNull(form.ProtocolControl.ActiveVersion.ChipDefinition);
                    // Reopened clean: no asterisk in the title.
                    Pump(() => form.Text == "C1 Script Builder - Staining.c1p", 5000);
                }
            });
        }

        [Fact]
        public void RecentEntryOfAMissingFileIsDropped()
        {
            OnUiThread(() =>
            {
                string file = TempFile("Gone.c1p");
                using (var form = Start())
                {
                    NewFromTemplate(form, "Gone");
                    form.ProtocolControl.ProjectFilename = file;
                    Menu(form, "saveToolStripMenuItemSave").PerformClick();
                    // Deleted after saving, so the recent entry points at a file that no longer
                    // exists.
                    File.Delete(file);
                    var recent = Menu(form, "toolStripMenuItemRecent");

                    // The message the missing file raises is acknowledged with OK.
                    using (AnswerMessageBox("OK"))
                    {
                        recent.DropDownItems.Cast<ToolStripItem>().First(i => file.Equals(i.Tag)).PerformClick();
                    }

                    // The entry is gone from the recent list after the failed open.
                    Assert.DoesNotContain(recent.DropDownItems.Cast<ToolStripItem>(), i => file.Equals(i.Tag));
                    // The project that was open stays open.
                    Assert.Equal("Gone", form.ProtocolControl.ActiveVersion.Name);
                }
            });
        }

        [Fact]
        public void ExportedTemplateHoldsACopyOfTheVersionAndLeavesTheProjectAlone()
        {
            OnUiThread(() =>
            {
                string file = TempFile("Staining template.c1p");
                using (var form = Start())
                {
                    NewFromTemplate(form, "Staining");
                    using (Answer<ExportProtocolForm>(dlg =>
                    {
                        Find<Control>(dlg, "textEditName").Text = "My staining";
                        ((DevExpress.XtraEditors.ButtonEdit)Find<Control>(dlg, "buttonEditFile")).EditValue = file;
                        Click(dlg, "Export");
                    }))
                    {
                        Menu(form, "exportAsTemplateToolStripMenuItem").PerformClick();
                    }

                    // Read back from disk, apart from the form, to check what was written.
                    var exported = ControllerProject.LoadProjectFile(file);
                    var template = exported.Versions.Single();
                    Assert.Equal("My staining", template.Name);
                    // The exported version is marked as a template, while the open one keeps its
                    // name and its project stays unsaved.
                    Assert.Equal(C1ProtocolVersion.VersionStates.template, template.VersionState);
                    Assert.Equal(form.ProtocolControl.ActiveVersion.Scripts.Select(x => x.Name), template.Scripts.Select(x => x.Name));
                    Assert.Equal("Staining", form.ProtocolControl.ActiveVersion.Name);
                    // Exporting gives the project itself no filename.
                    Assert.Equal(string.Empty, form.ProtocolControl.ProjectFilename);
                }
            });
        }
    }
}
