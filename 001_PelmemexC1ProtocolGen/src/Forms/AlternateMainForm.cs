/*
 * Main window of a protocol editor. It owns one ControllerProject, listens for its project and
 * version changes, and rebuilds a set of editor tab pages whenever the project changes. Most menu
 * handlers first move focus with CauseFormValidation so editors commit their input. They then
 * check project, version, licence or save state and open a modal dialog. A BackgroundWorker
 * started on Load reads templates off the UI thread, and a timer started on Shown keeps the
 * title's modified marker current. The recent-file list lives in the application settings, newest
 * first, and is rebuilt into the Recent submenu after every change.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Pelmemex.C1.ProtocolGen.Properties;
using Pelmemex.C1.Programmability;
using DevExpress.Skins;
using System.Linq;
using System.Drawing;
using DevExpress.XtraEditors;
using System.DirectoryServices.AccountManagement;
using Pelmemex.C1.ProtocolGen.Views;
using System.ComponentModel;
using System.Reflection;
using Pelmemex.C1.ProtocolGen.UI.Controls;
using DevExpress.Utils;
using System.DirectoryServices.ActiveDirectory;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using ElementHost = System.Windows.Forms.Integration.ElementHost;
using TextBox = System.Windows.Forms.TextBox;
using System.Windows.Forms.Integration;
using DevExpress.XtraRichEdit;
using DevExpress.LookAndFeel;
using DevExpress.XtraTab;
using DevExpress.XtraReports.UI;

namespace Pelmemex.C1.ProtocolGen.Forms
{
    /// <summary>
    /// Every view created here receives the same protocolControl, so the project, the active
    /// version and the modified state are shared between all tabs and dialogs.
    /// </summary>
    public class AlternateMainForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Created in the constructor before InitializeComponent and never replaced, so handlers
        /// can read it without a null check; the Project and ActiveVersion it exposes can still be
        /// null.
        /// </summary>
        private ControllerProject protocolControl;
        /// <summary>
        /// Starts as Minimized, so the first Resize that reports another window state, such as
        /// Normal, counts as a change and redraws the editors.
        /// </summary>
        private FormWindowState LastWindowState = FormWindowState.Minimized;
        /// <summary>
        /// Set once by the directory lookup in the constructor. It hides or shows the package menu
        /// item, gates PublishToAppStore, and is passed into the submit, publish and summary
        /// dialogs.
        /// </summary>
        private bool isUserPelmemexPublisher = false;

        /// <summary>
        /// Holds the look-and-feel component and the timer created in InitializeComponent; Dispose
        /// releases them through this container.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraTab.XtraTabControl xtraTabControl1;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage1;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage2;
        private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private Pelmemex.C1.ProtocolGen.Views.ViewProjectProperties protocolPropertiesControl1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButtonSettings;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButtonEdit;
        private System.Windows.Forms.ToolStripMenuItem modifyStepsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearChamberAssignmentsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem scriptsQRCToolStripMenuItem;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButtonScripts;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButtonFile;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemOpen;
        private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItemNew;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItemSave;
        private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItemSaveAs;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItemExit;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem manageVersionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem designRuleCheckToolStripMenuItem;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButtonHelp;
        private System.Windows.Forms.ToolStripMenuItem userGuideToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private DevExpress.XtraEditors.ProgressBarControl progressBarControl1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemRecent;
        private System.Windows.Forms.ToolStripMenuItem enableAdvancedModeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newFromExistingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportAsTemplateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem generateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewQRCToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reagentLibraryToolStripMenuItem;
        private System.Windows.Forms.Timer timerModified;
        private System.Windows.Forms.ToolStripMenuItem reagentKitsToolStripMenuItem;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownPublish;
        private System.Windows.Forms.ToolStripMenuItem submitToC1ScriptHubToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem prepareC1ScriptHubPackageToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem publicationSummaryToolStripMenuItem;
        private DevExpress.XtraLayout.LayoutControl layoutControlLicense;
        private DevExpress.XtraEditors.SimpleButton simpleButton2;
        private DevExpress.XtraEditors.SimpleButton simpleButton1;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;

        /// <summary>
        /// Read-only, so the controller instance cannot be swapped after construction.
        /// </summary>
        public ControllerProject ProtocolControl
        {
            get { return protocolControl; }			
        }

        
        /// <summary>
        /// Order matters here: the publisher flag is settled first, then the controller is created,
        /// because InitializeComponent and UpdateProject both touch it. The change events are wired
        /// only after the first UpdateProject, which runs with no project loaded.
        /// </summary>
        public AlternateMainForm()
        {

            // The publisher lookup runs before InitializeComponent, so a slow directory query
            // delays the form being built. Domain.GetCurrentDomain throws when the machine is not
            // joined to a domain, and the catch below handles that.
            // The lookup is a method of its own, so that where System.DirectoryServices
            // .AccountManagement is absent (Mono) loading it throws into the catch below and the
            // user is not a publisher.
            void LookUpPublisher()
            {
                // A null domain leaves the flag at its false default without any exception.
                var domain = Domain.GetCurrentDomain();
                if (domain != null)
                {
                    // The name is compared in upper case, so a domain reported as "pelmemex.com"
                    // still matches.
                    if (domain.Name.ToUpper() == "PELMEMEX.COM")
                    {
                        using (var pc = new System.DirectoryServices.AccountManagement.PrincipalContext(ContextType.Domain, "PELMEMEX.com"))
                        {
                            // Both group names come from resources; membership in either group
                            // marks the user as a publisher.
                            GroupPrincipal pelmemexPublishGroup = 
                                GroupPrincipal.FindByIdentity(pc, 
                                    Resources.PublicationDomainGroup);
                            GroupPrincipal pelmemexPublishGroupDev = 
                                GroupPrincipal.FindByIdentity(pc, 
                                    Resources.PublicationDomainGroupDev);
                            // Only the bare account name is used, resolved inside the domain
                            // context opened above. Any exception from these lookups leaves
                            // through the catch below.
                            UserPrincipal user = UserPrincipal.FindByIdentity(pc, Environment.UserName);
                            isUserPelmemexPublisher = user.IsMemberOf(pelmemexPublishGroup) || user.IsMemberOf(pelmemexPublishGroupDev);
                            
                        }
                    }

                }
            }
            try
            {
                LookUpPublisher();
            }
            catch
            {
                // Any failure in the lookup, whatever its kind, makes the user a non-publisher.
                isUserPelmemexPublisher = false;
            }

            this.protocolControl = new ControllerProject();

            InitializeComponent();




            // UpdateProject below calls UpdateBackground, which sets BackColor to white, so this
            // colour is replaced before the form is shown.
            this.BackColor = Color.FromArgb(16,16,16);

            // The tab control fills the client area, and UpdateProject makes it visible only while
            // a project is loaded.
            this.xtraTabControl1.Visible = false;
            this.xtraTabControl1.Dock = DockStyle.Fill;
            // With no project yet, this clears the designer-made tab pages and disposes their
            // controls, including protocolPropertiesControl1, leaving the tab control empty and
            // hidden.
            this.UpdateProject();

            this.protocolControl.ActiveProjectChanged += new System.Action<C1ProtocolProject>(protocolControl_ProjectChanged);
            this.protocolControl.ActiveVersionChanged += new System.Action<C1ProtocolVersion>(protocolControl_VersionChanged);
            // The Color Scheme submenu lists one entry per installed skin; the click handler uses
            // each entry's text as the skin name. The designer hides this submenu.
            this.toolStripMenuItem1.DropDownItemClicked += new ToolStripItemClickedEventHandler(toolStripMenuItem1_DropDownItemClicked);
            foreach (SkinContainer item in DevExpress.Skins.SkinManager.Default.Skins)
            {
                this.toolStripMenuItem1.DropDownItems.Add(item.SkinName);
            }

            // Fills the Recent submenu from the saved settings before the form is first shown.
            UpdateMRU();

        }

        /// <summary>
        /// Rebuilds the submenu from scratch on each call, so removed paths disappear. Each entry
        /// shows only the file name; the full path goes into ToolTipText and into Tag, which the
        /// Recent click handler reads back. A null MRU setting gives an empty submenu.
        /// </summary>
        private void UpdateMRU()
        {
            toolStripMenuItemRecent.DropDownItems.Clear();
            
            if (Properties.Settings.Default.MRU != null)
            {
                foreach (string projectPath in Properties.Settings.Default.MRU)
                {
                    var item = new ToolStripMenuItem();
                    item.Text = Path.GetFileName(projectPath);
                    item.ToolTipText = projectPath;
                    item.Tag = projectPath;
                    toolStripMenuItemRecent.DropDownItems.Add(item);
                }
            }
        }		

        /// <summary>
        /// Works only because each entry was created from a SkinName; an entry with any other text
        /// would not name a skin.
        /// </summary>
        void toolStripMenuItem1_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            this.defaultLookAndFeel1.LookAndFeel.SetSkinStyle(e.ClickedItem.Text);
        }		

        void protocolControl_VersionChanged(C1ProtocolVersion obj)
        {
            this.UpdateTitle();
        }		

        void protocolControl_ProjectChanged(C1ProtocolProject obj)
        {
            this.UpdateProject();
        }		

        /// <summary>
        /// Returns OK when the project was written, or Cancel when the file dialog was cancelled.
        /// On an exception it returns the choice from the Retry/Cancel message. Retry calls this
        /// method again with the same saveAs flag, so the file dialog reappears only for Save As or
        /// an unnamed project. Example: an unnamed project whose dialog is cancelled returns
        /// Cancel, writes nothing and leaves the MRU unchanged.
        /// </summary>
        private DialogResult SaveProject(bool saveAs)
        {
            DialogResult result = DialogResult.OK;
            string path = this.protocolControl.ProjectFilename;
            try
            {
                // A dialog is needed for Save As, or for a project that has never been given a
                // file name; otherwise the existing path is overwritten directly.
                if (saveAs || string.IsNullOrWhiteSpace(this.protocolControl.ProjectFilename))
                {
                    SaveFileDialog fdlg = new SaveFileDialog();
                    fdlg.InitialDirectory = Properties.Settings.Default.ProjectPath;
                    fdlg.Filter = Resources.FileNameFilter;

                    // A default file name is offered only for a plain save of an unnamed project;
                    // Save As opens with an empty name.
                    if (!saveAs && this.protocolControl.ActiveVersion != null)
                    {
                        var fileName = this.protocolControl.ActiveVersion.Name;
                        // Each character that Windows forbids in file names becomes a dash, so a
                        // version named "Run 1/2" is offered as "Run 1-2" plus the resource
                        // extension.
                        foreach (char c in Path.GetInvalidFileNameChars())
                        {
                            fileName = fileName.Replace(c, '-');
                        }

                        fileName = fileName + Resources.FileNameExtension;
                        fdlg.FileName = fileName;

                    }


                    result = fdlg.ShowDialog(this);
                    if (result == DialogResult.OK)
                    {
                        // Remembering the folder here makes the next Open or Save dialog start
                        // where the user last saved.
                        Properties.Settings.Default.ProjectPath = Path.GetDirectoryName(fdlg.FileName);
                        Properties.Settings.Default.Save();


                        // path is updated before the write, so if SaveProject throws, the failure
                        // message names the newly chosen file rather than the old one.
                        path = fdlg.FileName;
                        this.protocolControl.SaveProject(fdlg.FileName);
                        // SaveMRU reads protocolControl.ProjectFilename, not the dialog's file
                        // name, and records nothing while that name is blank.
                        SaveMRU();
                    }
                }
                else
                {
                    this.protocolControl.SaveProject(this.protocolControl.ProjectFilename);
                    this.SaveMRU();
                }
            }
            catch
            {
                // When a save fails the message shows the path the save was written to.
                result = XtraMessageBox.Show("The protocol file failed to save to the path:\n" + path, "Save", MessageBoxButtons.RetryCancel);
                // Each retry is a fresh full attempt; repeated failures keep asking until the user
                // picks Cancel.
                if (result == DialogResult.Retry)
                {
                    result = this.SaveProject(saveAs);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns OK when there is no project or nothing has changed, No when the user declines to
        /// save, Cancel when the user cancels, and otherwise SaveProject's result. Most callers
        /// stop only on Cancel. Generate, submit and publish demand OK, so a declined save blocks
        /// them.
        /// </summary>
        private DialogResult SaveIfModified()
        {
            DialogResult result = DialogResult.OK;
            if (this.protocolControl.Project != null && this.protocolControl.IsProjectModified())
            {
                result = XtraMessageBox.Show(MessageStrings.SaveIfModified, "Save", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                if (result == DialogResult.Yes)
                {
                    result = this.SaveProject(false);
                }
            }
            return result;
        }		

        /// <summary>
        /// The Edit, Protocol and Publish buttons are shown only while a project is loaded; File,
        /// Settings and Help stay visible. Every tool-strip item gets the same foreground colour.
        /// </summary>
        private void UpdateBackground()
        {
            this.BackColor = Color.White;

            var color = Color.FromArgb(41, 60, 66);
            pictureBox2.Image = Properties.Resources.AppHeader2;
            for (int i = 0; i < this.toolStrip1.Items.Count; i++)
            {
                this.toolStrip1.Items[i].ForeColor = color;
            }

            this.toolStripDropDownButtonEdit.Visible = this.protocolControl.Project != null;
            this.toolStripDropDownButtonScripts.Visible = this.protocolControl.Project != null;
            this.toolStripDropDownPublish.Visible = this.protocolControl.Project != null;

            // Update repaints straight away instead of waiting for the next paint message.
            this.Update();
        }

        /// <summary>
        /// Builds the application title plus the project's file name, or "&lt;new&gt;" when there
        /// is no file, plus a trailing asterisk when modified. Example: a modified project at
        /// C:\p\run.ext gives "&lt;title&gt; - run.ext*". With no active version, only the
        /// application title is shown.
        /// </summary>
        private void UpdateTitle()
        {
            if (this.protocolControl.ActiveVersion == null)
            {
                this.Text = Resources.ApplicationTitle;
                return;
            }

            string oldTitle = this.Text;
            string newTitle = string.Empty;
            if (string.IsNullOrWhiteSpace(this.protocolControl.ProjectFilename))
            {
                newTitle = string.Format("{0} - <new>", Resources.ApplicationTitle);
            }
            else
            {
                newTitle = string.Format("{0} - {1}", Resources.ApplicationTitle, Path.GetFileName(this.protocolControl.ProjectFilename));
            }

            newTitle += this.protocolControl.IsProjectModified() ? "*" : "";

            // The timer calls this every two seconds, so the title is assigned only when it
            // differs, which avoids needless caption redraws.
            if (oldTitle != newTitle)
            {
                this.Text = newTitle;
            }
        }

        /// <summary>
        /// Refreshes only the editors on the visible page; the editors on other pages are refreshed
        /// when their page is selected, through EditorActivated.
        /// </summary>
        private void UpdateActiveView()
        {
            if (this.xtraTabControl1.SelectedTabPage != null)
            {
                foreach (var item in this.xtraTabControl1.SelectedTabPage.Controls)
                {
                    if (item is IProtocolProjectEditor)
                    {
                        ((IProtocolProjectEditor)item).RefreshVersion();
                    }
                }
            }
        }

        /// <summary>
        /// Tears down every existing page and then, if a project is loaded, builds four new editor
        /// pages bound to the controller. It runs at construction and on every project change, so a
        /// changed project never shows editors left over from the previous one.
        /// </summary>
        private void UpdateProject()
        {

            UpdateBackground();
            UpdateTitle();

            this.xtraTabControl1.Visible = this.protocolControl.Project != null;

            // Each editor's ProtocolControl is set to null before the editor is disposed, so the
            // disposed editor no longer holds the controller.
            foreach (XtraTabPage page in this.xtraTabControl1.TabPages)
            {
                foreach (var item in page.Controls)
                {
                    if (item is IProtocolProjectEditor)
                    {
                        ((IProtocolProjectEditor)item).ProtocolControl = null;
                    }
                    ((Control)item).Dispose();
                }
                page.Controls.Clear();
            }
            this.xtraTabControl1.TabPages.Clear();

            // Without a project the tab control was just hidden above and stays empty.
            if (this.protocolControl.Project == null)
            {
                return;
            }

            // Layout is suspended for the whole build, so the four pages are measured once at the
            // end rather than after each one is added.
            this.SuspendLayout();

            // SUMMARY
            var tabPageSummary = new XtraTabPage();
            tabPageSummary.SuspendLayout();
            tabPageSummary.Text = @"Protocol Summary";
            ViewProjectProperties viewProject = new ViewProjectProperties();
            viewProject.SuspendLayout();
            viewProject.ProtocolControl = this.protocolControl;
            viewProject.Dock = DockStyle.Fill;
            tabPageSummary.Controls.Add(viewProject);
            this.xtraTabControl1.TabPages.Add(tabPageSummary);

            // REAGENT ASSIGNMENT
            var tabPageChips = new XtraTabPage();
            tabPageChips.SuspendLayout();
            tabPageChips.Text = @"Reagent Assignment";
            ViewProtocolSummary assignmentEditor1 = new ViewProtocolSummary();
            assignmentEditor1.SuspendLayout();
            assignmentEditor1.ProtocolControl = this.protocolControl;
            assignmentEditor1.Dock = DockStyle.Fill;
            tabPageChips.Controls.Add(assignmentEditor1);
            this.xtraTabControl1.TabPages.Add(tabPageChips);

            // RECIPE
            var tabPageRecipe = new XtraTabPage();
            tabPageRecipe.SuspendLayout();
            tabPageRecipe.Text = @"Protocol Recipe";
            ViewRecipe recipeEditor = new ViewRecipe();
            recipeEditor.SuspendLayout();
            recipeEditor.ProtocolControl = this.protocolControl;
            recipeEditor.Dock = DockStyle.Fill;
            tabPageRecipe.Controls.Add(recipeEditor);
            this.xtraTabControl1.TabPages.Add(tabPageRecipe);

            // REVIEW
            var tabPageReview = new XtraTabPage();
            tabPageReview.SuspendLayout();
            tabPageReview.Text = @"Script Review";
            ViewProtocolReview reviewEditor = new ViewProtocolReview();
            reviewEditor.SuspendLayout();
            reviewEditor.ProtocolControl = this.protocolControl;
            reviewEditor.Dock = DockStyle.Fill;
            tabPageReview.Controls.Add(reviewEditor);
            this.xtraTabControl1.TabPages.Add(tabPageReview);

            // Each view and page suspended above is resumed here, after every page is in place,
            // and the form is resumed last.
            viewProject.ResumeLayout();
            reviewEditor.ResumeLayout();
            assignmentEditor1.ResumeLayout();
            recipeEditor.ResumeLayout();
            tabPageSummary.ResumeLayout();
            tabPageChips.ResumeLayout();
            tabPageReview.ResumeLayout();
            tabPageRecipe.ResumeLayout();
            this.ResumeLayout();

        }

        /// <summary>
        /// Menu handlers call this first, so a value still being typed into an editor reaches the
        /// project before the handler checks, saves or reads it.
        /// </summary>
        private void CauseFormValidation()
        {
            // move focus to another control so that the focused editor
            // validates and commits its pending changes
            this.pictureBox2.Focus();
        }		
        /// <summary>
        /// A version that is not Editable is refused with a message. On OK, the dialog's edited
        /// version replaces the active one in the project and becomes active. ClearData runs
        /// whether the dialog was accepted or cancelled.
        /// </summary>
        private void modifyStepsToolStripMenuItem_Click(object sender,EventArgs e)
        {
            this.CauseFormValidation();
            if(this.protocolControl.ActiveVersion==null)
            {
                return;
            }

            if(this.protocolControl.ActiveVersion.VersionState!=C1ProtocolVersion.VersionStates.Editable)
            {
                XtraMessageBox.Show(MessageStrings.VersionLockedEdit, "Modify Protocol", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
                                
            }

            ModifyProtocolForm dlg = new ModifyProtocolForm(this.protocolControl, this.protocolControl.ActiveVersion);
            if(dlg.ShowDialog(this)==DialogResult.OK)
            {
                this.protocolControl.Project.ReplaceVersion(this.protocolControl.ActiveVersion,dlg.Version);
                this.protocolControl.ActiveVersion=dlg.Version;
            }
            dlg.ClearData();
        }
		
        /// <summary>
        /// Uses the same lock check as Modify Protocol and asks for confirmation; the visible page
        /// is refreshed afterwards whether or not anything was cleared.
        /// </summary>
        private void clearChamberAssignmentsToolStripMenuItem_Click(object sender,EventArgs e)
        {
            this.CauseFormValidation();
            if(this.protocolControl.ActiveVersion==null)
            {
                return;
            }

            if (this.protocolControl.ActiveVersion.VersionState != C1ProtocolVersion.VersionStates.Editable)
            {
                XtraMessageBox.Show(MessageStrings.VersionLockedEdit, "Modify Protocol", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;

            }
            {
                if (XtraMessageBox.Show(MessageStrings.VersionClearAssignments,
                    "Clear Assignments",
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    this.protocolControl.ActiveVersion.ClearAllAssignments();
                }
            }
            this.UpdateActiveView();
        }		
        /// <summary>
        /// Does nothing beyond moving focus.
        /// </summary>
        private void scriptsQRCToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.CauseFormValidation();
        }		
        /// <summary>
        /// Opens the License Manager. The licence text is written to the registry only when the
        /// dialog is closed with OK.
        /// </summary>
        private void scriptsQRCToolStripMenuItem_Click(object sender,EventArgs e)
        {
            this.CauseFormValidation();
            try
            {
                // Any exception while reading the licence or running the dialog is shown to the
                // user as its message text.
                C1Licensing system = ControllerLicensing.GetSystemSecurity();
                LicenseForm dlg = new LicenseForm(system);
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    ControllerLicensing.WriteLicenseDataToRegistry(system.EncryptedLicenseText);
                }
            }
            catch (System.Exception ex)
            {
                XtraMessageBox.Show(ex.Message);
            }
        }		

        /// <summary>
        /// Declining to save (No) goes on to open and discards the changes; only Cancel stops the
        /// open. The chosen folder is stored before LoadProject, so it is remembered even if the
        /// load fails; a failed load shows a generic message and adds nothing to the MRU.
        /// </summary>
        private void toolStripMenuItemOpen_Click(object sender,EventArgs e)
        {
            this.CauseFormValidation();
            if (SaveIfModified() == DialogResult.Cancel)
                return;

            try
            {
                System.Windows.Forms.OpenFileDialog fdlg = new OpenFileDialog();
                fdlg.InitialDirectory = Properties.Settings.Default.ProjectPath;
                fdlg.Filter = Properties.Resources.FileNameFilter;
                if (fdlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    Properties.Settings.Default.ProjectPath = Path.GetDirectoryName(fdlg.FileName);
                    Properties.Settings.Default.Save();
                    this.protocolControl.LoadProject(fdlg.FileName);
                    SaveMRU();
                    
                }
            }
            catch
            {
                XtraMessageBox.Show(MessageStrings.FailedToOpenApp);
            }
        }		

        /// <summary>
        /// The file name is cleared before the new project is assigned, so the title shows
        /// "&lt;new&gt;" and the next Save asks for a path instead of overwriting the previous
        /// project's file.
        /// </summary>
        private void newToolStripMenuItemNew_Click(object sender,EventArgs e)
        {
            this.CauseFormValidation();

            if (SaveIfModified() == DialogResult.Cancel)
                return;

            NewProtocolForm dlg = new NewProtocolForm(this.protocolControl);

            if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                this.protocolControl.ProjectFilename = string.Empty;
                this.protocolControl.Project = dlg.NewProject;
            }
            dlg.ClearData();
        }		

        /// <summary>
        /// Does nothing without a project; otherwise it saves in place or, for an unnamed project,
        /// asks for a path.
        /// </summary>
        private void saveToolStripMenuItemSave_Click(object sender,EventArgs e)
        {
            this.CauseFormValidation();
            if (this.protocolControl.Project == null)
            {
             return;
            }
            this.SaveProject(false);
        }		

        /// <summary>
        /// Has no project check of its own; the File drop-down handler disables this item while no
        /// project is loaded.
        /// </summary>
        private void saveAsToolStripMenuItemSaveAs_Click(object sender,EventArgs e)
        {
            this.CauseFormValidation();
            this.SaveProject(true);
        }		

        /// <summary>
        /// Close raises FormClosing, which asks about unsaved changes and can still cancel the
        /// exit.
        /// </summary>
        private void exitToolStripMenuItemExit_Click(object sender,EventArgs e)
        {
            this.CauseFormValidation();
            this.Close();
        }		

        /// <summary>
        /// After a declined or completed save, the project is set to null, which leaves an empty
        /// form with the project menus hidden.
        /// </summary>
        private void closeToolStripMenuItem_Click(object sender,EventArgs e)
        {
            this.CauseFormValidation();
            if (SaveIfModified() == DialogResult.Cancel)
                return;

            this.protocolControl.Project = null;
        }		

        /// <summary>
        /// The menu entry's visibility follows the stored registry setting; a false result hides
        /// it.
        /// </summary>
        private void EnableAdvancedModeFromRegistry()
        {
            this.enableAdvancedModeToolStripMenuItem.Visible = ControllerSystem.EnableAdvancedModeFromRegistry();
        }

        /// <summary>
        /// Shows the licence dialog when no systems are licensed, or always when force is true.
        /// Returns Cancel if the dialog is cancelled, if no systems remain after OK, or if anything
        /// throws; otherwise it returns OK, including when no dialog was needed. Callers here
        /// ignore the result and read the licence again instead.
        /// </summary>
        private System.Windows.Forms.DialogResult ShowLicenseForm(bool force)
        {
            try
            {
                C1Licensing system = ControllerLicensing.GetSystemSecurity();
                if ((system.Systems.Length == 0)||force)
                {
                    using (LicenseForm dlg = new LicenseForm(system))
                    {
                        DialogResult result = dlg.ShowDialog(this);
                        if (result == DialogResult.OK)
                        {
                            ControllerLicensing.WriteLicenseDataToRegistry(system.EncryptedLicenseText);

                            if (system.Systems.Length == 0)
                                return DialogResult.Cancel;


                        }
                        else
                            return DialogResult.Cancel;
                    }
                }
            }
            catch
            {
                XtraMessageBox.Show(MessageStrings.FailedToReadLicense, "License", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return DialogResult.Cancel;
            }

            return DialogResult.OK;
        }		

        /// <summary>
        /// The title timer starts here, so its two-second ticks begin only once the form is on
        /// screen.
        /// </summary>
        private void AlternateMainForm_Shown(object sender,EventArgs e)
        {
            this.Update();
            timerModified.Enabled = true;


            // remove temporary folder
            try
            {
                // Any error while deleting the temporary folder is ignored, so a locked file does
                // not stop start-up.
                if (Directory.Exists(ControllerSystem.GetApplicationTempPath()))
                {
                    Directory.Delete(ControllerSystem.GetApplicationTempPath(), true);
                }
            }
            catch
            {
            }


            this.EnableAdvancedModeFromRegistry();
            this.Update();
            // With no licensed systems or an expired licence, the trial panel is shown and the
            // whole tool strip is disabled until the user acts on the panel.
            C1Licensing system = ControllerLicensing.GetSystemSecurity();
            if ((system.Systems.Length == 0)||system.IsLicenseExpired())
            {
                this.layoutControlLicense.Visible = true;
                this.toolStrip1.Enabled = !this.layoutControlLicense.Visible;
            }
            else
            {
                this.layoutControlLicense.Visible = false;
                this.toolStrip1.Enabled = !this.layoutControlLicense.Visible;
            }
            this.Update();
        }		

        


        /// <summary>
        /// Only Cancel from the save prompt keeps the form open. No closes without saving; a failed
        /// save that the user then cancels also keeps the form open.
        /// </summary>
        private void AlternateMainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (SaveIfModified() == DialogResult.Cancel)
            {
                e.Cancel = true;
            }

        }

        /// <summary>
        /// After the dialog, the project's current version becomes active. When the project has
        /// none, the active version is assigned to itself, so the controller's setter runs again
        /// with the same value.
        /// </summary>
        private void manageVersionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.CauseFormValidation();
            VersionManagementForm2 dlg = new VersionManagementForm2(this.protocolControl);
            dlg.ShowDialog(this);
            if (this.protocolControl.Project.CurrentVersion != null)
            {
                this.protocolControl.ActiveVersion = this.protocolControl.Project.CurrentVersion;
            }
            else
            {
                this.protocolControl.ActiveVersion = this.protocolControl.ActiveVersion;
            }
        }

        /// <summary>
        /// The check always ends with the result dialog, even when it found no errors or warnings.
        /// </summary>
        private void designRuleCheckToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.CauseFormValidation();
            DesignRulesChecker rulesChecker = new DesignRulesChecker(this.protocolControl.ActiveVersion.ChipDefinition, true);
            rulesChecker.DesignRuleCheck(this.protocolControl.ActiveVersion);
            DesignRuleCheckForm dlg = new DesignRuleCheckForm(rulesChecker.Errors, rulesChecker.Warnings, "Close");
            dlg.ShowDialog(this);
        }

        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// The title attribute is only tested for presence; when present, both the dialog title and
        /// the product name come from Application.ProductName.
        /// </summary>
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.CauseFormValidation();
            AboutDialog aboutDlg = new AboutDialog();
            aboutDlg.Logo = Properties.Resources.C1_Script_Builder_64;
            aboutDlg.Icon = this.Icon;
            var titleAttribute = GetAssemblyAttribute <AssemblyTitleAttribute>(Assembly.GetExecutingAssembly());
            if (titleAttribute != null)
            {
                aboutDlg.DialogTitle = Application.ProductName;
                aboutDlg.ProductName = Application.ProductName;
            }
            aboutDlg.ShowDialog();
        }

        /// <summary>
        /// Returns null when the assembly has no attribute of type T. SingleOrDefault throws if
        /// more than one match is found.
        /// </summary>
        public T GetAssemblyAttribute<T>(Assembly ass) where T : Attribute
        {
            object[] attributes = ass.GetCustomAttributes(typeof(T), false);
            if (attributes == null || attributes.Length == 0)
                return null;
            return attributes.OfType<T>().SingleOrDefault();
        }

        /// <summary>
        /// The resource URL is opened through the shell, so the user's default handler opens it.
        /// </summary>
        private void userGuideToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.CauseFormValidation();
            Process.Start(Resources.UserGuideURL);
        }

        /// <summary>
        /// Runs on a worker thread: it loads the system and user reagent templates, then one
        /// template set per subdirectory of the protocol template folder, and finally assigns the
        /// reagent mixes. Each subdirectory is followed by a one-second pause, so three template
        /// folders add at least three seconds. An exception is stored in e.Result instead of
        /// escaping, so the remaining folders are skipped and the completion handler reports it.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                this.protocolControl.LoadSystemReagentTemplates();
                this.protocolControl.LoadUserReagentTemplates();
                DirectoryInfo dirInfo = new DirectoryInfo(ControllerSystem.SystemDirectories.ProtocolTemplatePath);

                DirectoryInfo[] templateDirs = dirInfo.GetDirectories();
                foreach(DirectoryInfo templateDir in templateDirs)
                {
                    this.protocolControl.LoadSystemTemplates(templateDir.Name, templateDir.FullName, backgroundWorker1);
                    Thread.Sleep(1000);
                }
                this.protocolControl.AssignSystemTemplatesReagentMixes();
            }
            catch (Exception ex)
            {
                e.Result = ex;
            }

        }

        /// <summary>
        /// Runs on the UI thread after DoWork. Chip definitions are loaded here even when the
        /// worker reported an error.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.progressBarControl1.Visible = false;
            if (e.Result is Exception)
            {
                XtraMessageBox.Show(((Exception)e.Result).Message);
            }
            this.protocolControl.LoadChipDefinitions(ControllerSystem.SystemDirectories.ChipDefinitionsPath, null);
        }

        /// <summary>
        /// The controller reports through the worker passed to LoadSystemTemplates; each report
        /// brings the bar to the front and shows the percentage.
        /// </summary>
        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.progressBarControl1.BringToFront();
            this.progressBarControl1.Visible = true;
            this.progressBarControl1.EditValue = e.ProgressPercentage;
        }

        /// <summary>
        /// A path that no longer exists is reported, removed from the saved MRU and dropped from
        /// the submenu, and no save prompt is shown. An existing path goes through the same
        /// Cancel-only save check as Open. A failed load leaves the MRU as it was.
        /// </summary>
        private void toolStripMenuItemRecent_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem != null)
            {
                if (!string.IsNullOrWhiteSpace(e.ClickedItem.Tag.ToString()))
                {
                    string projectFile = e.ClickedItem.Tag.ToString();
                    if (!File.Exists(projectFile))
                    {
                        XtraMessageBox.Show(string.Format(MessageStrings.ProjectNotFound,projectFile), "Open", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        if (Properties.Settings.Default.MRU != null)
                        {
                            Properties.Settings.Default.MRU.Remove(projectFile);
                            Properties.Settings.Default.Save();
                        }
                        this.UpdateMRU();
                    }
                    else
                    {

                        if (SaveIfModified() == DialogResult.Cancel)
                            return;

                        try
                        {
                            this.protocolControl.LoadProject(projectFile);
                            SaveMRU();
                        }
                        catch
                        {
                            XtraMessageBox.Show(MessageStrings.FailedToOpenApp);
                        }

                    }
                }
                

            }
        }
        /// <summary>
        /// Moves the current file to the front: Remove then Insert(0) keeps one entry per path,
        /// matched by exact string equality. Example: MRU [b, a] after saving a becomes [a, b].
        /// Nothing here limits the list's length.
        /// </summary>
        private void SaveMRU()
        {
            if (!string.IsNullOrWhiteSpace(protocolControl.ProjectFilename))
            {
                if (Properties.Settings.Default.MRU == null)
                {
                    Properties.Settings.Default.MRU = new System.Collections.Specialized.StringCollection();
                }

                Properties.Settings.Default.MRU.Remove(protocolControl.ProjectFilename);
                Properties.Settings.Default.MRU.Insert(0,protocolControl.ProjectFilename);
                Properties.Settings.Default.Save();

                // update the UI
                this.UpdateMRU();
            }
        }

        /// <summary>
        /// Advanced mode is recomputed on each use: it is enabled only when the entered code equals
        /// a fixed value, and a wrong or empty code turns it off again.
        /// </summary>
        private void enableAdvancedModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CauseFormValidation();
            AdvancedModeEnableForm dlg = new AdvancedModeEnableForm();
            dlg.ShowDialog(this);
            ControllerSystem.AdvancedMode = dlg.Code=="666666";
            if (ControllerSystem.AdvancedMode)
            {
                XtraMessageBox.Show("Advanced mode enabled");
            }
        }

        /// <summary>
        /// The foreach casts every control on the page, so each page's controls must implement
        /// IProtocolProjectEditor; the pages built by UpdateProject hold exactly one editor each.
        /// </summary>
        private void xtraTabControl1_SelectedPageChanged(object sender, TabPageChangedEventArgs e)
        {
            if (e.Page == null)
                return;
            foreach (IProtocolProjectEditor item in e.Page.Controls)
            {
                item.EditorActivated();
            }
        }

        private void AlternateMainForm_ResizeEnd(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs on every resize but acts only when the window state changes (minimise, maximise,
        /// restore), not while the edges are dragged. It then redraws the editors on every page,
        /// including hidden ones.
        /// </summary>
        private void AlternateMainForm_Resize(object sender, EventArgs e)
        {
            if (this.WindowState != LastWindowState)
            {  
                LastWindowState = this.WindowState;           
                foreach (XtraTabPage page in this.xtraTabControl1.TabPages)
                {
                    foreach (var item in page.Controls)
                    {
                        if (item is IProtocolProjectEditor)
                        {
                            ((IProtocolProjectEditor)item).RedrawUI();
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Items that need a project are enabled or disabled each time the menu opens, so they
        /// follow project changes without other bookkeeping.
        /// </summary>
        private void toolStripDropDownButtonFile_DropDownOpened(object sender, EventArgs e)
        {
            this.newFromExistingToolStripMenuItem.Enabled = this.protocolControl.Project != null;
            this.exportAsTemplateToolStripMenuItem.Enabled = this.protocolControl.Project != null;
            this.saveAsToolStripMenuItemSaveAs.Enabled = this.protocolControl.Project != null;
            this.saveToolStripMenuItemSave.Enabled = this.protocolControl.Project != null;
            this.closeToolStripMenuItem.Enabled = this.protocolControl.Project != null;

        }

        /// <summary>
        /// Like New: the file name is cleared so the copied project counts as unsaved and its first
        /// Save asks for a path.
        /// </summary>
        private void newFromExistingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.CauseFormValidation();

            if (SaveIfModified() == DialogResult.Cancel)
                return;

            {
                NewFromExistingProtocolForm dlg = new NewFromExistingProtocolForm(this.protocolControl);
                if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    this.protocolControl.ProjectFilename = string.Empty;
                    this.protocolControl.Project = dlg.NewProject;
                }
            }
            
        }

        private void exportAsTemplateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.CauseFormValidation();
            ExportProtocolForm dlg = new ExportProtocolForm(this.protocolControl);
            dlg.ShowDialog(this);
        }

        /// <summary>
        /// Evaluated on each opening, like the File menu; Manage Versions is also hidden by the
        /// designer.
        /// </summary>
        private void toolStripDropDownButtonEdit_DropDownOpening(object sender, EventArgs e)
        {
            modifyStepsToolStripMenuItem.Enabled = this.protocolControl.Project != null;
            manageVersionsToolStripMenuItem.Enabled = this.protocolControl.Project != null;
            designRuleCheckToolStripMenuItem.Enabled = this.protocolControl.Project != null;
            clearChamberAssignmentsToolStripMenuItem.Enabled = this.protocolControl.Project != null;

        }

        private void toolStripDropDownButtonSettings_DropDownOpening(object sender, EventArgs e)
        {
        }

        private void toolStripDropDownButtonHelp_DropDownOpening(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// The order of gates: a project must exist, the licence dialog appears if no system is
        /// licensed, and the licence is read again. Unsaved changes must then be saved (No or
        /// Cancel stops, No with a warning). Design rules run next: errors block, warnings alone do
        /// not. The project is saved again after an accepted generation.
        /// </summary>
        private void generateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.CauseFormValidation();
            if (this.protocolControl.Project == null)
            {
                return;
            }
            this.CauseFormValidation();
            ShowLicenseForm(false);    
            C1Licensing system = ControllerLicensing.GetSystemSecurity();
            if ((system.Systems.Length == 0))
                return;

            DialogResult saveResult = this.SaveIfModified();
            if (saveResult != DialogResult.OK)
            {
                if (saveResult == System.Windows.Forms.DialogResult.No)
                {
                    XtraMessageBox.Show(MessageStrings.SaveBeforeScriptGenerate, "Save Required", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                return;
            }

            DesignRulesChecker rulesChecker = new DesignRulesChecker(this.protocolControl.ActiveVersion.ChipDefinition, true);
            rulesChecker.DesignRuleCheck(this.protocolControl.ActiveVersion);
            if (rulesChecker.Errors.Count() > 0 || rulesChecker.Warnings.Count() > 0)
            {
                DesignRuleCheckForm designDlg = new DesignRuleCheckForm(rulesChecker.Errors, rulesChecker.Warnings, "OK");
                designDlg.ShowDialog(this);
            }

            if (rulesChecker.Errors.Count() > 0)
            {
                XtraMessageBox.Show(MessageStrings.ScriptGenContinueError, "Script Generation", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            ScriptGenerateForm dlg = new ScriptGenerateForm(this.protocolControl);

            if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                this.SaveProject(false);
            }

            UpdateActiveView();
        }		
        /// <summary>
        /// Unlike generation, declining to save (No) still allows the preview; only Cancel stops
        /// it. The report preview opens only when the dialog returns OK and produced a report.
        /// </summary>
        private void viewQRCToolStripMenuItem_Click(object sender,EventArgs e)
        {
            this.CauseFormValidation();
            if (this.protocolControl.Project == null)
            {
                return;
            }
            DialogResult saveResult = this.SaveIfModified();
            if (saveResult == DialogResult.Cancel)
                return;

            DesignRulesChecker rulesChecker = new DesignRulesChecker(this.protocolControl.ActiveVersion.ChipDefinition, true);
            rulesChecker.DesignRuleCheck(this.protocolControl.ActiveVersion);
            if (rulesChecker.Errors.Count() > 0 || rulesChecker.Warnings.Count() > 0)
            {
                DesignRuleCheckForm designDlg = new DesignRuleCheckForm(rulesChecker.Errors, rulesChecker.Warnings, "OK");
                designDlg.ShowDialog(this);
            }

            if (rulesChecker.Errors.Count() > 0)
            {
                XtraMessageBox.Show(MessageStrings.QRCGenerationError
                    , "Script Generation", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            QRCGenerateForm dlg = new QRCGenerateForm(this.protocolControl);
            if ((dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)&&(dlg.Report != null))
            {
                dlg.Report.ShowPreviewDialog();
            }
        }

        private void xtraTabControl1_Click(object sender,EventArgs e)
        {
        }

        private void publishToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
        }

        private void appStorePublishToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CauseFormValidation();
        }

        /// <summary>
        /// Checks run in order: an active version, publisher membership, a completed save, at least
        /// one Complete or Published version anywhere in the project, and submission data on the
        /// active version. Two extra named rules are then switched on before the design check. Any
        /// error shows the message and the results and stops; warnings alone do not. On OK, the
        /// publish dialog's copied version, file option and revision string go to the review
        /// dialog.
        /// </summary>
        private void PublishToAppStore()
        {
            if (this.protocolControl.ActiveVersion == null)
            {
                return;
            }

            if (!isUserPelmemexPublisher)
            {
                XtraMessageBox.Show("You must be a member of the domain security group "+Resources.PublicationDomainGroup+" to use this feature");
                return;
            }

            DialogResult saveResult = this.SaveIfModified();
            if (saveResult != DialogResult.OK)
            {
                if (saveResult == System.Windows.Forms.DialogResult.No)
                {
                    XtraMessageBox.Show(MessageStrings.SaveBeforeScriptGenerate, "Save Required", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                return;
            }

            // Counts versions across the whole project, so an active version that is still
            // Editable passes as long as another version is Complete or Published.
            var finalProtocolVersions = 
                this.protocolControl.Project.Versions.Count(x=>x.VersionState== C1ProtocolVersion.VersionStates.Complete || x.VersionState== C1ProtocolVersion.VersionStates.Published);

            if (finalProtocolVersions == 0)
            {
                XtraMessageBox.Show("This protocol does not contain a completed version.",
                    "Submit", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (this.protocolControl.ActiveVersion.AppStoreSubmissionData == null)
            {
                XtraMessageBox.Show("This version does not contain customer submitted data which is required to publish.");
                return;
            }


            DesignRulesChecker rulesChecker = new DesignRulesChecker(this.protocolControl.ActiveVersion.ChipDefinition, true);
            // These two rules are switched on by name here in addition to the defaults used by the
            // other checks in this form.
            rulesChecker.SetRuleCheckState("STEP_MIXDEFINITIONSCOMPLETE", true);
            rulesChecker.SetRuleCheckState("STEP_MIXVOLUMEINSUFFICIENT", true);
            rulesChecker.DesignRuleCheck(this.protocolControl.ActiveVersion);
            if (rulesChecker.Errors.Count() > 0)
            {
                XtraMessageBox.Show(MessageStrings.VersionPublishCannotContinueError, "Script Generation", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                DesignRuleCheckForm designDlg = new DesignRuleCheckForm(rulesChecker.Errors, rulesChecker.Warnings, "OK");
                designDlg.ShowDialog(this);
                return;
            }


            if (this.protocolControl.ActiveVersion.AppStoreSubmissionData == null)
            {
                XtraMessageBox.Show("The publication submission data object is not defined");
                return;
            }
            PublishToScriptHubForm dlg2 = new PublishToScriptHubForm(this.protocolControl,isUserPelmemexPublisher);
            if (dlg2.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                PublishToScriptHubReviewForm dlg3 = new PublishToScriptHubReviewForm(this.protocolControl, 
                    dlg2.ProtocolVersionCopy, dlg2.IncludeProjectFile, dlg2.RevisionString);
                dlg3.ShowDialog(this);
            }
        }

        /// <summary>
        /// The user templates are reloaded only when the library dialog returns OK, so a cancelled
        /// dialog keeps the templates loaded before it.
        /// </summary>
        private void reagentLibraryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CauseFormValidation();
            ReagentLibraryForm dlg = new ReagentLibraryForm(this.protocolControl);
            if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                this.protocolControl.LoadUserReagentTemplates();
            }
        }

        /// <summary>
        /// Commits pending edits, then runs the same gated publish sequence as the package menu
        /// item.
        /// </summary>
        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            CauseFormValidation();
            PublishToAppStore();
        }

        /// <summary>
        /// Fires every 2000 ms once Shown enables it, so the asterisk appears or clears within
        /// about two seconds of a change or save.
        /// </summary>
        private void timerModified_Tick(object sender, EventArgs e)
        {
            if (this.protocolControl != null)
            {
              UpdateTitle();
            }
        }

        private void protocolPropertiesControl1_Load(object sender, EventArgs e)
        {

        }

        private void elementHost2_ChildChanged(object sender, ChildChangedEventArgs e)
        {

        }

        /// <summary>
        /// Load is raised before Shown, so template loading is already running while the licence
        /// check and trial panel are set up.
        /// </summary>
        private void AlternateMainForm_Load(object sender, EventArgs e)
        {
            // Templates, chip definitions and reagent libraries are loaded in the background.
            this.backgroundWorker1.RunWorkerAsync();
        }

        private void publishToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CauseFormValidation();
        }

        /// <summary>
        /// The same licence and save gates as script generation, with a submit-specific warning
        /// when the user declines to save. The visible page is refreshed after the dialog closes,
        /// whatever its result.
        /// </summary>
        private void submitToC1ScriptHubToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CauseFormValidation();
            if (this.protocolControl.Project == null)
            {
                return;
            }
            if (this.protocolControl.ActiveVersion == null)
            {
                return;
            }

            ShowLicenseForm(false);
            C1Licensing system = ControllerLicensing.GetSystemSecurity();
            if ((system.Systems.Length == 0))
                return;

            DialogResult saveResult = this.SaveIfModified();
            if (saveResult != DialogResult.OK)
            {
                if (saveResult == System.Windows.Forms.DialogResult.No)
                {
                    XtraMessageBox.Show(MessageStrings.SaveBeforeSubmit, "Save Required", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                return;
            }

            SubmitToScriptHubForm dlg = new SubmitToScriptHubForm(this.protocolControl,this.isUserPelmemexPublisher);
            dlg.ShowDialog(this);
            this.UpdateActiveView();
        }

        /// <summary>
        /// Guards against a missing project or version before the publish sequence, which checks
        /// the version again itself.
        /// </summary>
        private void prepareC1ScriptHubPackageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CauseFormValidation();
            if (this.protocolControl.Project == null)
            {
                return;
            }
            if (this.protocolControl.ActiveVersion == null)
            {
                return;
            }

            PublishToAppStore();
        }

        private void toolStripDropDownButtonScripts_DropDownOpening(object sender, EventArgs e)
        {

        }

        private void reagentKitsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.CauseFormValidation();
            ReagentKitAnalyzerForm dlg = new ReagentKitAnalyzerForm(this.protocolControl);
            dlg.ShowDialog();
        }

        /// <summary>
        /// The package item is visible only to publishers and enabled only once the active version
        /// has submission data, which the Publication Summary handler creates.
        /// </summary>
        private void toolStripDropDownPublish_DropDownOpening(object sender, EventArgs e)
        {
            prepareC1ScriptHubPackageToolStripMenuItem1.Visible = this.isUserPelmemexPublisher;
            prepareC1ScriptHubPackageToolStripMenuItem1.Enabled = this.protocolControl.ActiveVersion.AppStoreSubmissionData != null;
        }

        /// <summary>
        /// Missing submission data is created for the active version before the summary dialog
        /// opens, so the dialog always has an object to edit and the package item becomes enabled
        /// afterwards.
        /// </summary>
        private void publicationSummaryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CauseFormValidation();
            if (this.protocolControl.Project == null)
            {
                return;
            }
            if (this.protocolControl.ActiveVersion == null)
            {
                return;
            }

            if (this.protocolControl.ActiveVersion.AppStoreSubmissionData == null)
            {
                this.protocolControl.ActiveVersion.AppStoreSubmissionData = 
                    new C1ProtocolVersionSubmissionData(this.protocolControl.ActiveVersion);
            }

            PublicationSummaryForm dlg = new PublicationSummaryForm(this.protocolControl, false, this.isUserPelmemexPublisher);
            dlg.ShowDialog(this);
            this.UpdateActiveView();
        }

        private void simpleButton1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The trial panel's licence button always shows the licence dialog and then applies the
        /// same test as Shown, so a valid licence hides the panel and re-enables the tool strip.
        /// </summary>
        private void simpleButton2_Click(object sender, EventArgs e)
        {
            this.ShowLicenseForm(true);
            C1Licensing system = ControllerLicensing.GetSystemSecurity();
            if ((system.Systems.Length == 0)||system.IsLicenseExpired())
            {
                this.layoutControlLicense.Visible = true;
                this.toolStrip1.Enabled = !this.layoutControlLicense.Visible;
            }
            else
            {
                this.layoutControlLicense.Visible = false;
                this.toolStrip1.Enabled = !this.layoutControlLicense.Visible;
            }
        }

        /// <summary>
        /// Continuing the trial hides the panel and re-enables the tool strip without changing the
        /// licence.
        /// </summary>
        private void simpleButton1_Click_1(object sender, EventArgs e)
        {
            this.layoutControlLicense.Visible = false;
            this.toolStrip1.Enabled = !this.layoutControlLicense.Visible;
        }

        /// <summary>
        /// The link comes from the HTML text of the trial panel's label and is opened through the
        /// shell.
        /// </summary>
        private void labelControl1_HyperlinkClick(object sender, HyperlinkClickEventArgs e)
        {
            Process.Start(e.Link);
        }

        /// <summary>
        /// Only the components container is disposed here; child controls are released by the base
        /// form's Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the designer layout. The two tab pages and the properties view created here are
        /// discarded by the constructor's first UpdateProject. The worker is set to report
        /// progress, the timer interval is 2000 ms but it is enabled only in Shown, and the trial
        /// panel starts hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AlternateMainForm));
            DevExpress.XtraLayout.ColumnDefinition columnDefinition1 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.ColumnDefinition columnDefinition2 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.ColumnDefinition columnDefinition3 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.ColumnDefinition columnDefinition4 = new DevExpress.XtraLayout.ColumnDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition1 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition2 = new DevExpress.XtraLayout.RowDefinition();
            DevExpress.XtraLayout.RowDefinition rowDefinition3 = new DevExpress.XtraLayout.RowDefinition();
            this.xtraTabControl1 = new DevExpress.XtraTab.XtraTabControl();
            this.xtraTabPage1 = new DevExpress.XtraTab.XtraTabPage();
            this.protocolPropertiesControl1 = new Pelmemex.C1.ProtocolGen.Views.ViewProjectProperties();
            this.xtraTabPage2 = new DevExpress.XtraTab.XtraTabPage();
            this.progressBarControl1 = new DevExpress.XtraEditors.ProgressBarControl();
            this.defaultLookAndFeel1 = new DevExpress.LookAndFeel.DefaultLookAndFeel(this.components);
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripDropDownButtonFile = new System.Windows.Forms.ToolStripDropDownButton();
            this.newToolStripMenuItemNew = new System.Windows.Forms.ToolStripMenuItem();
            this.newFromExistingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemRecent = new System.Windows.Forms.ToolStripMenuItem();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.saveToolStripMenuItemSave = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItemSaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.exportAsTemplateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItemExit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButtonEdit = new System.Windows.Forms.ToolStripDropDownButton();
            this.modifyStepsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearChamberAssignmentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.designRuleCheckToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.manageVersionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButtonScripts = new System.Windows.Forms.ToolStripDropDownButton();
            this.generateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewQRCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reagentKitsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownPublish = new System.Windows.Forms.ToolStripDropDownButton();
            this.publicationSummaryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.submitToC1ScriptHubToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.prepareC1ScriptHubPackageToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButtonSettings = new System.Windows.Forms.ToolStripDropDownButton();
            this.scriptsQRCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.reagentLibraryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButtonHelp = new System.Windows.Forms.ToolStripDropDownButton();
            this.userGuideToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.enableAdvancedModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.timerModified = new System.Windows.Forms.Timer(this.components);
            this.layoutControlLicense = new DevExpress.XtraLayout.LayoutControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.simpleButton2 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).BeginInit();
            this.xtraTabControl1.SuspendLayout();
            this.xtraTabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarControl1.Properties)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlLicense)).BeginInit();
            this.layoutControlLicense.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            this.SuspendLayout();
            // 
            // xtraTabControl1
            // 
            this.xtraTabControl1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.xtraTabControl1.Appearance.Options.UseBackColor = true;
            this.xtraTabControl1.AppearancePage.Header.Font = new System.Drawing.Font("Verdana", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xtraTabControl1.AppearancePage.Header.Options.UseFont = true;
            this.xtraTabControl1.HeaderLocation = DevExpress.XtraTab.TabHeaderLocation.Top;
            this.xtraTabControl1.HeaderOrientation = DevExpress.XtraTab.TabOrientation.Vertical;
            this.xtraTabControl1.Location = new System.Drawing.Point(727, 319);
            this.xtraTabControl1.MultiLine = DevExpress.Utils.DefaultBoolean.False;
            this.xtraTabControl1.Name = "xtraTabControl1";
            this.xtraTabControl1.SelectedTabPage = this.xtraTabPage1;
            this.xtraTabControl1.Size = new System.Drawing.Size(222, 201);
            this.xtraTabControl1.TabIndex = 4;
            this.xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPage1,
            this.xtraTabPage2});
            this.xtraTabControl1.Visible = false;
            this.xtraTabControl1.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.xtraTabControl1_SelectedPageChanged);
            this.xtraTabControl1.Click += new System.EventHandler(this.xtraTabControl1_Click);
            // 
            // xtraTabPage1
            // 
            this.xtraTabPage1.Controls.Add(this.protocolPropertiesControl1);
            this.xtraTabPage1.Name = "xtraTabPage1";
            this.xtraTabPage1.Size = new System.Drawing.Size(181, 194);
            this.xtraTabPage1.Text = "PROPERTIES";
            // 
            // protocolPropertiesControl1
            // 
            this.protocolPropertiesControl1.Appearance.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal;
            this.protocolPropertiesControl1.AutoScroll = true;
            this.protocolPropertiesControl1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.protocolPropertiesControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.protocolPropertiesControl1.Location = new System.Drawing.Point(0, 0);
            this.protocolPropertiesControl1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.protocolPropertiesControl1.Name = "protocolPropertiesControl1";
            this.protocolPropertiesControl1.ProtocolControl = null;
            this.protocolPropertiesControl1.Size = new System.Drawing.Size(181, 194);
            this.protocolPropertiesControl1.TabIndex = 0;
            this.protocolPropertiesControl1.Load += new System.EventHandler(this.protocolPropertiesControl1_Load);
            // 
            // xtraTabPage2
            // 
            this.xtraTabPage2.Name = "xtraTabPage2";
            this.xtraTabPage2.Size = new System.Drawing.Size(181, 194);
            this.xtraTabPage2.Text = "Reagent Assignment";
            // 
            // progressBarControl1
            // 
            this.progressBarControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBarControl1.Location = new System.Drawing.Point(373, 35);
            this.progressBarControl1.Name = "progressBarControl1";
            this.progressBarControl1.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.progressBarControl1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.progressBarControl1.Properties.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(163)))), ((int)(((byte)(76)))), ((int)(((byte)(159)))));
            this.progressBarControl1.Properties.LookAndFeel.SkinName = "Black";
            this.progressBarControl1.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
            this.progressBarControl1.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.progressBarControl1.Properties.ProgressViewStyle = DevExpress.XtraEditors.Controls.ProgressViewStyle.Solid;
            this.progressBarControl1.Properties.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(135)))), ((int)(((byte)(59)))), ((int)(((byte)(129)))));
            this.tableLayoutPanel1.SetRowSpan(this.progressBarControl1, 2);
            this.progressBarControl1.Size = new System.Drawing.Size(43, 12);
            this.progressBarControl1.TabIndex = 0;
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackColor = System.Drawing.Color.Transparent;
            this.toolStrip1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStrip1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStrip1.GripMargin = new System.Windows.Forms.Padding(0);
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(48, 48);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripDropDownButtonFile,
            this.toolStripDropDownButtonEdit,
            this.toolStripDropDownButtonScripts,
            this.toolStripDropDownPublish,
            this.toolStripDropDownButtonSettings,
            this.toolStripDropDownButtonHelp});
            this.toolStrip1.Location = new System.Drawing.Point(419, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.tableLayoutPanel1.SetRowSpan(this.toolStrip1, 2);
            this.toolStrip1.Size = new System.Drawing.Size(589, 83);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "Tools";
            // 
            // toolStripDropDownButtonFile
            // 
            this.toolStripDropDownButtonFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButtonFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItemNew,
            this.newFromExistingToolStripMenuItem,
            this.toolStripMenuItemOpen,
            this.toolStripMenuItemRecent,
            this.closeToolStripMenuItem,
            this.toolStripSeparator1,
            this.saveToolStripMenuItemSave,
            this.saveAsToolStripMenuItemSaveAs,
            this.exportAsTemplateToolStripMenuItem,
            this.toolStripSeparator2,
            this.exitToolStripMenuItemExit});
            this.toolStripDropDownButtonFile.Font = new System.Drawing.Font("Verdana", 15.75F);
            this.toolStripDropDownButtonFile.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(41)))), ((int)(((byte)(60)))), ((int)(((byte)(66)))));
            this.toolStripDropDownButtonFile.Image = global::Pelmemex.C1.ProtocolGen.Properties.Resources.document_32;
            this.toolStripDropDownButtonFile.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripDropDownButtonFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButtonFile.Name = "toolStripDropDownButtonFile";
            this.toolStripDropDownButtonFile.ShowDropDownArrow = false;
            this.toolStripDropDownButtonFile.Size = new System.Drawing.Size(65, 80);
            this.toolStripDropDownButtonFile.Text = "&File";
            this.toolStripDropDownButtonFile.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripDropDownButtonFile.DropDownOpened += new System.EventHandler(this.toolStripDropDownButtonFile_DropDownOpened);
            // 
            // newToolStripMenuItemNew
            // 
            this.newToolStripMenuItemNew.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.newToolStripMenuItemNew.Name = "newToolStripMenuItemNew";
            this.newToolStripMenuItemNew.Size = new System.Drawing.Size(247, 26);
            this.newToolStripMenuItemNew.Text = "New";
            this.newToolStripMenuItemNew.Click += new System.EventHandler(this.newToolStripMenuItemNew_Click);
            // 
            // newFromExistingToolStripMenuItem
            // 
            this.newFromExistingToolStripMenuItem.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.newFromExistingToolStripMenuItem.Name = "newFromExistingToolStripMenuItem";
            this.newFromExistingToolStripMenuItem.Size = new System.Drawing.Size(247, 26);
            this.newFromExistingToolStripMenuItem.Text = "New from existing";
            this.newFromExistingToolStripMenuItem.Click += new System.EventHandler(this.newFromExistingToolStripMenuItem_Click);
            // 
            // toolStripMenuItemOpen
            // 
            this.toolStripMenuItemOpen.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.toolStripMenuItemOpen.Name = "toolStripMenuItemOpen";
            this.toolStripMenuItemOpen.Size = new System.Drawing.Size(247, 26);
            this.toolStripMenuItemOpen.Text = "Open";
            this.toolStripMenuItemOpen.Click += new System.EventHandler(this.toolStripMenuItemOpen_Click);
            // 
            // toolStripMenuItemRecent
            // 
            this.toolStripMenuItemRecent.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.toolStripMenuItemRecent.Name = "toolStripMenuItemRecent";
            this.toolStripMenuItemRecent.Size = new System.Drawing.Size(247, 26);
            this.toolStripMenuItemRecent.Text = "Recent";
            this.toolStripMenuItemRecent.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStripMenuItemRecent_DropDownItemClicked);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(247, 26);
            this.closeToolStripMenuItem.Text = "Close";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(244, 6);
            // 
            // saveToolStripMenuItemSave
            // 
            this.saveToolStripMenuItemSave.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.saveToolStripMenuItemSave.Name = "saveToolStripMenuItemSave";
            this.saveToolStripMenuItemSave.Size = new System.Drawing.Size(247, 26);
            this.saveToolStripMenuItemSave.Text = "Save";
            this.saveToolStripMenuItemSave.Click += new System.EventHandler(this.saveToolStripMenuItemSave_Click);
            // 
            // saveAsToolStripMenuItemSaveAs
            // 
            this.saveAsToolStripMenuItemSaveAs.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.saveAsToolStripMenuItemSaveAs.Name = "saveAsToolStripMenuItemSaveAs";
            this.saveAsToolStripMenuItemSaveAs.Size = new System.Drawing.Size(247, 26);
            this.saveAsToolStripMenuItemSaveAs.Text = "Save As";
            this.saveAsToolStripMenuItemSaveAs.Click += new System.EventHandler(this.saveAsToolStripMenuItemSaveAs_Click);
            // 
            // exportAsTemplateToolStripMenuItem
            // 
            this.exportAsTemplateToolStripMenuItem.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.exportAsTemplateToolStripMenuItem.Name = "exportAsTemplateToolStripMenuItem";
            this.exportAsTemplateToolStripMenuItem.Size = new System.Drawing.Size(247, 26);
            this.exportAsTemplateToolStripMenuItem.Text = "Export";
            this.exportAsTemplateToolStripMenuItem.Click += new System.EventHandler(this.exportAsTemplateToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(244, 6);
            // 
            // exitToolStripMenuItemExit
            // 
            this.exitToolStripMenuItemExit.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.exitToolStripMenuItemExit.Name = "exitToolStripMenuItemExit";
            this.exitToolStripMenuItemExit.Size = new System.Drawing.Size(247, 26);
            this.exitToolStripMenuItemExit.Text = "Exit";
            this.exitToolStripMenuItemExit.Click += new System.EventHandler(this.exitToolStripMenuItemExit_Click);
            // 
            // toolStripDropDownButtonEdit
            // 
            this.toolStripDropDownButtonEdit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButtonEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.modifyStepsToolStripMenuItem,
            this.clearChamberAssignmentsToolStripMenuItem,
            this.designRuleCheckToolStripMenuItem,
            this.manageVersionsToolStripMenuItem});
            this.toolStripDropDownButtonEdit.Font = new System.Drawing.Font("Verdana", 15.75F);
            this.toolStripDropDownButtonEdit.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(41)))), ((int)(((byte)(60)))), ((int)(((byte)(66)))));
            this.toolStripDropDownButtonEdit.Image = global::Pelmemex.C1.ProtocolGen.Properties.Resources.pencil_32;
            this.toolStripDropDownButtonEdit.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripDropDownButtonEdit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButtonEdit.Name = "toolStripDropDownButtonEdit";
            this.toolStripDropDownButtonEdit.ShowDropDownArrow = false;
            this.toolStripDropDownButtonEdit.Size = new System.Drawing.Size(71, 80);
            this.toolStripDropDownButtonEdit.Text = "&Edit";
            this.toolStripDropDownButtonEdit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toolStripDropDownButtonEdit.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripDropDownButtonEdit.DropDownOpening += new System.EventHandler(this.toolStripDropDownButtonEdit_DropDownOpening);
            // 
            // modifyStepsToolStripMenuItem
            // 
            this.modifyStepsToolStripMenuItem.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.modifyStepsToolStripMenuItem.Name = "modifyStepsToolStripMenuItem";
            this.modifyStepsToolStripMenuItem.Size = new System.Drawing.Size(251, 26);
            this.modifyStepsToolStripMenuItem.Text = "Modify Protocol";
            this.modifyStepsToolStripMenuItem.Click += new System.EventHandler(this.modifyStepsToolStripMenuItem_Click);
            // 
            // clearChamberAssignmentsToolStripMenuItem
            // 
            this.clearChamberAssignmentsToolStripMenuItem.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.clearChamberAssignmentsToolStripMenuItem.Name = "clearChamberAssignmentsToolStripMenuItem";
            this.clearChamberAssignmentsToolStripMenuItem.Size = new System.Drawing.Size(251, 26);
            this.clearChamberAssignmentsToolStripMenuItem.Text = "Clear Assignments";
            this.clearChamberAssignmentsToolStripMenuItem.Click += new System.EventHandler(this.clearChamberAssignmentsToolStripMenuItem_Click);
            // 
            // designRuleCheckToolStripMenuItem
            // 
            this.designRuleCheckToolStripMenuItem.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.designRuleCheckToolStripMenuItem.Name = "designRuleCheckToolStripMenuItem";
            this.designRuleCheckToolStripMenuItem.Size = new System.Drawing.Size(251, 26);
            this.designRuleCheckToolStripMenuItem.Text = "Design Rule Check";
            this.designRuleCheckToolStripMenuItem.Click += new System.EventHandler(this.designRuleCheckToolStripMenuItem_Click);
            // 
            // manageVersionsToolStripMenuItem
            // 
            this.manageVersionsToolStripMenuItem.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.manageVersionsToolStripMenuItem.Name = "manageVersionsToolStripMenuItem";
            this.manageVersionsToolStripMenuItem.Size = new System.Drawing.Size(251, 26);
            this.manageVersionsToolStripMenuItem.Text = "Manage Versions";
            this.manageVersionsToolStripMenuItem.Visible = false;
            this.manageVersionsToolStripMenuItem.Click += new System.EventHandler(this.manageVersionsToolStripMenuItem_Click);
            // 
            // toolStripDropDownButtonScripts
            // 
            this.toolStripDropDownButtonScripts.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButtonScripts.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.generateToolStripMenuItem,
            this.viewQRCToolStripMenuItem,
            this.reagentKitsToolStripMenuItem});
            this.toolStripDropDownButtonScripts.Font = new System.Drawing.Font("Verdana", 15.75F);
            this.toolStripDropDownButtonScripts.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(41)))), ((int)(((byte)(60)))), ((int)(((byte)(66)))));
            this.toolStripDropDownButtonScripts.Image = global::Pelmemex.C1.ProtocolGen.Properties.Resources.gear_32;
            this.toolStripDropDownButtonScripts.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripDropDownButtonScripts.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButtonScripts.Name = "toolStripDropDownButtonScripts";
            this.toolStripDropDownButtonScripts.ShowDropDownArrow = false;
            this.toolStripDropDownButtonScripts.Size = new System.Drawing.Size(127, 80);
            this.toolStripDropDownButtonScripts.Text = "&Protocol";
            this.toolStripDropDownButtonScripts.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripDropDownButtonScripts.ToolTipText = "Script generation and protocol worksheet";
            this.toolStripDropDownButtonScripts.DropDownOpening += new System.EventHandler(this.toolStripDropDownButtonScripts_DropDownOpening);
            // 
            // generateToolStripMenuItem
            // 
            this.generateToolStripMenuItem.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.generateToolStripMenuItem.Name = "generateToolStripMenuItem";
            this.generateToolStripMenuItem.Size = new System.Drawing.Size(327, 26);
            this.generateToolStripMenuItem.Text = "Generate Scripts";
            this.generateToolStripMenuItem.Click += new System.EventHandler(this.generateToolStripMenuItem_Click);
            // 
            // viewQRCToolStripMenuItem
            // 
            this.viewQRCToolStripMenuItem.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.viewQRCToolStripMenuItem.Name = "viewQRCToolStripMenuItem";
            this.viewQRCToolStripMenuItem.Size = new System.Drawing.Size(327, 26);
            this.viewQRCToolStripMenuItem.Text = "Preview Protocol Worksheet";
            this.viewQRCToolStripMenuItem.Click += new System.EventHandler(this.viewQRCToolStripMenuItem_Click);
            // 
            // reagentKitsToolStripMenuItem
            // 
            this.reagentKitsToolStripMenuItem.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.reagentKitsToolStripMenuItem.Name = "reagentKitsToolStripMenuItem";
            this.reagentKitsToolStripMenuItem.Size = new System.Drawing.Size(327, 26);
            this.reagentKitsToolStripMenuItem.Text = "Reagent List";
            this.reagentKitsToolStripMenuItem.Click += new System.EventHandler(this.reagentKitsToolStripMenuItem_Click);
            // 
            // toolStripDropDownPublish
            // 
            this.toolStripDropDownPublish.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownPublish.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.publicationSummaryToolStripMenuItem,
            this.submitToC1ScriptHubToolStripMenuItem1,
            this.prepareC1ScriptHubPackageToolStripMenuItem1});
            this.toolStripDropDownPublish.Font = new System.Drawing.Font("Verdana", 15.75F);
            this.toolStripDropDownPublish.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(41)))), ((int)(((byte)(60)))), ((int)(((byte)(66)))));
            this.toolStripDropDownPublish.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownPublish.Image")));
            this.toolStripDropDownPublish.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownPublish.Name = "toolStripDropDownPublish";
            this.toolStripDropDownPublish.ShowDropDownArrow = false;
            this.toolStripDropDownPublish.Size = new System.Drawing.Size(114, 80);
            this.toolStripDropDownPublish.Text = "P&ublish";
            this.toolStripDropDownPublish.DropDownOpening += new System.EventHandler(this.toolStripDropDownPublish_DropDownOpening);
            // 
            // publicationSummaryToolStripMenuItem
            // 
            this.publicationSummaryToolStripMenuItem.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.publicationSummaryToolStripMenuItem.Name = "publicationSummaryToolStripMenuItem";
            this.publicationSummaryToolStripMenuItem.Size = new System.Drawing.Size(329, 26);
            this.publicationSummaryToolStripMenuItem.Text = "Publication Summary";
            this.publicationSummaryToolStripMenuItem.Click += new System.EventHandler(this.publicationSummaryToolStripMenuItem_Click);
            // 
            // submitToC1ScriptHubToolStripMenuItem1
            // 
            this.submitToC1ScriptHubToolStripMenuItem1.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.submitToC1ScriptHubToolStripMenuItem1.Name = "submitToC1ScriptHubToolStripMenuItem1";
            this.submitToC1ScriptHubToolStripMenuItem1.Size = new System.Drawing.Size(329, 26);
            this.submitToC1ScriptHubToolStripMenuItem1.Text = "Submit to Script Hub";
            this.submitToC1ScriptHubToolStripMenuItem1.Click += new System.EventHandler(this.submitToC1ScriptHubToolStripMenuItem_Click);
            // 
            // prepareC1ScriptHubPackageToolStripMenuItem1
            // 
            this.prepareC1ScriptHubPackageToolStripMenuItem1.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.prepareC1ScriptHubPackageToolStripMenuItem1.Name = "prepareC1ScriptHubPackageToolStripMenuItem1";
            this.prepareC1ScriptHubPackageToolStripMenuItem1.Size = new System.Drawing.Size(329, 26);
            this.prepareC1ScriptHubPackageToolStripMenuItem1.Text = "Prepare Script Hub Package";
            this.prepareC1ScriptHubPackageToolStripMenuItem1.Click += new System.EventHandler(this.prepareC1ScriptHubPackageToolStripMenuItem_Click);
            // 
            // toolStripDropDownButtonSettings
            // 
            this.toolStripDropDownButtonSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButtonSettings.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.scriptsQRCToolStripMenuItem,
            this.toolStripMenuItem1,
            this.reagentLibraryToolStripMenuItem});
            this.toolStripDropDownButtonSettings.Font = new System.Drawing.Font("Verdana", 15.75F);
            this.toolStripDropDownButtonSettings.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(41)))), ((int)(((byte)(60)))), ((int)(((byte)(66)))));
            this.toolStripDropDownButtonSettings.Image = global::Pelmemex.C1.ProtocolGen.Properties.Resources.gear_32;
            this.toolStripDropDownButtonSettings.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripDropDownButtonSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButtonSettings.Name = "toolStripDropDownButtonSettings";
            this.toolStripDropDownButtonSettings.ShowDropDownArrow = false;
            this.toolStripDropDownButtonSettings.Size = new System.Drawing.Size(130, 80);
            this.toolStripDropDownButtonSettings.Text = "&Settings";
            this.toolStripDropDownButtonSettings.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripDropDownButtonSettings.DropDownOpening += new System.EventHandler(this.toolStripDropDownButtonSettings_DropDownOpening);
            // 
            // scriptsQRCToolStripMenuItem
            // 
            this.scriptsQRCToolStripMenuItem.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.scriptsQRCToolStripMenuItem.Name = "scriptsQRCToolStripMenuItem";
            this.scriptsQRCToolStripMenuItem.Size = new System.Drawing.Size(261, 26);
            this.scriptsQRCToolStripMenuItem.Text = "License Manager";
            this.scriptsQRCToolStripMenuItem.Click += new System.EventHandler(this.scriptsQRCToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(261, 26);
            this.toolStripMenuItem1.Text = "Color Scheme";
            this.toolStripMenuItem1.Visible = false;
            // 
            // reagentLibraryToolStripMenuItem
            // 
            this.reagentLibraryToolStripMenuItem.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.reagentLibraryToolStripMenuItem.Name = "reagentLibraryToolStripMenuItem";
            this.reagentLibraryToolStripMenuItem.Size = new System.Drawing.Size(261, 26);
            this.reagentLibraryToolStripMenuItem.Text = "Reagent Mix Library";
            this.reagentLibraryToolStripMenuItem.Click += new System.EventHandler(this.reagentLibraryToolStripMenuItem_Click);
            // 
            // toolStripDropDownButtonHelp
            // 
            this.toolStripDropDownButtonHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButtonHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.userGuideToolStripMenuItem,
            this.aboutToolStripMenuItem,
            this.enableAdvancedModeToolStripMenuItem});
            this.toolStripDropDownButtonHelp.Font = new System.Drawing.Font("Verdana", 15.75F);
            this.toolStripDropDownButtonHelp.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(41)))), ((int)(((byte)(60)))), ((int)(((byte)(66)))));
            this.toolStripDropDownButtonHelp.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButtonHelp.Image")));
            this.toolStripDropDownButtonHelp.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripDropDownButtonHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButtonHelp.Name = "toolStripDropDownButtonHelp";
            this.toolStripDropDownButtonHelp.ShowDropDownArrow = false;
            this.toolStripDropDownButtonHelp.Size = new System.Drawing.Size(79, 80);
            this.toolStripDropDownButtonHelp.Text = "&Help";
            this.toolStripDropDownButtonHelp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripDropDownButtonHelp.DropDownOpening += new System.EventHandler(this.toolStripDropDownButtonHelp_DropDownOpening);
            // 
            // userGuideToolStripMenuItem
            // 
            this.userGuideToolStripMenuItem.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.userGuideToolStripMenuItem.Name = "userGuideToolStripMenuItem";
            this.userGuideToolStripMenuItem.Size = new System.Drawing.Size(355, 26);
            this.userGuideToolStripMenuItem.Text = "Download User Documentation";
            this.userGuideToolStripMenuItem.Click += new System.EventHandler(this.userGuideToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(355, 26);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // enableAdvancedModeToolStripMenuItem
            // 
            this.enableAdvancedModeToolStripMenuItem.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.enableAdvancedModeToolStripMenuItem.Name = "enableAdvancedModeToolStripMenuItem";
            this.enableAdvancedModeToolStripMenuItem.Size = new System.Drawing.Size(355, 26);
            this.enableAdvancedModeToolStripMenuItem.Text = "Enable Advanced Mode";
            this.enableAdvancedModeToolStripMenuItem.Click += new System.EventHandler(this.enableAdvancedModeToolStripMenuItem_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.toolStrip1, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.pictureBox2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.progressBarControl1, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(1008, 83);
            this.tableLayoutPanel1.TabIndex = 5;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.pictureBox2.Image = global::Pelmemex.C1.ProtocolGen.Properties.Resources.AppHeader2;
            this.pictureBox2.Location = new System.Drawing.Point(3, 6);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Padding = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.tableLayoutPanel1.SetRowSpan(this.pictureBox2, 2);
            this.pictureBox2.Size = new System.Drawing.Size(364, 70);
            this.pictureBox2.TabIndex = 5;
            this.pictureBox2.TabStop = false;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // timerModified
            // 
            this.timerModified.Interval = 2000;
            this.timerModified.Tick += new System.EventHandler(this.timerModified_Tick);
            // 
            // layoutControlLicense
            // 
            this.layoutControlLicense.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.layoutControlLicense.Controls.Add(this.labelControl2);
            this.layoutControlLicense.Controls.Add(this.simpleButton2);
            this.layoutControlLicense.Controls.Add(this.simpleButton1);
            this.layoutControlLicense.Controls.Add(this.labelControl1);
            this.layoutControlLicense.Location = new System.Drawing.Point(230, 244);
            this.layoutControlLicense.Name = "layoutControlLicense";
            this.layoutControlLicense.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(976, 229, 250, 350);
            this.layoutControlLicense.Root = this.layoutControlGroup1;
            this.layoutControlLicense.Size = new System.Drawing.Size(564, 345);
            this.layoutControlLicense.TabIndex = 6;
            this.layoutControlLicense.Text = "layoutControl1";
            this.layoutControlLicense.Visible = false;
            // 
            // labelControl2
            // 
            this.labelControl2.Appearance.FontSizeDelta = 4;
            this.labelControl2.Appearance.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.labelControl2.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControl2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControl2.Location = new System.Drawing.Point(16, 16);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(532, 24);
            this.labelControl2.StyleController = this.layoutControlLicense;
            this.labelControl2.TabIndex = 6;
            this.labelControl2.Text = "TRIAL MODE";
            // 
            // simpleButton2
            // 
            this.simpleButton2.Appearance.FontSizeDelta = 2;
            this.simpleButton2.Appearance.Options.UseFont = true;
            this.simpleButton2.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.simpleButton2.Location = new System.Drawing.Point(96, 301);
            this.simpleButton2.Name = "simpleButton2";
            this.simpleButton2.Size = new System.Drawing.Size(183, 28);
            this.simpleButton2.StyleController = this.layoutControlLicense;
            this.simpleButton2.TabIndex = 5;
            this.simpleButton2.Text = "License Manager";
            this.simpleButton2.Click += new System.EventHandler(this.simpleButton2_Click);
            // 
            // simpleButton1
            // 
            this.simpleButton1.Appearance.FontSizeDelta = 2;
            this.simpleButton1.Appearance.Options.UseFont = true;
            this.simpleButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.simpleButton1.Location = new System.Drawing.Point(285, 301);
            this.simpleButton1.Name = "simpleButton1";
            this.simpleButton1.Size = new System.Drawing.Size(183, 28);
            this.simpleButton1.StyleController = this.layoutControlLicense;
            this.simpleButton1.TabIndex = 4;
            this.simpleButton1.Text = "Continue trial";
            this.simpleButton1.Click += new System.EventHandler(this.simpleButton1_Click_1);
            // 
            // labelControl1
            // 
            this.labelControl1.AllowHtmlString = true;
            this.labelControl1.Appearance.FontSizeDelta = 3;
            this.labelControl1.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControl1.Cursor = System.Windows.Forms.Cursors.Default;
            this.labelControl1.Location = new System.Drawing.Point(15, 73);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(534, 154);
            this.labelControl1.StyleController = this.layoutControlLicense;
            this.labelControl1.TabIndex = 0;
            this.labelControl1.Text = resources.GetString("labelControl1.Text");
            this.labelControl1.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(this.labelControl1_HyperlinkClick);
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.layoutControlItem2,
            this.layoutControlItem3,
            this.emptySpaceItem1,
            this.emptySpaceItem2,
            this.emptySpaceItem3,
            this.layoutControlItem4});
            this.layoutControlGroup1.LayoutMode = DevExpress.XtraLayout.Utils.LayoutMode.Table;
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "Root";
            columnDefinition1.SizeType = System.Windows.Forms.SizeType.Absolute;
            columnDefinition1.Width = 80D;
            columnDefinition2.SizeType = System.Windows.Forms.SizeType.Percent;
            columnDefinition2.Width = 50D;
            columnDefinition3.SizeType = System.Windows.Forms.SizeType.Percent;
            columnDefinition3.Width = 50D;
            columnDefinition4.SizeType = System.Windows.Forms.SizeType.Absolute;
            columnDefinition4.Width = 80D;
            this.layoutControlGroup1.OptionsTableLayoutGroup.ColumnDefinitions.AddRange(new DevExpress.XtraLayout.ColumnDefinition[] {
            columnDefinition1,
            columnDefinition2,
            columnDefinition3,
            columnDefinition4});
            rowDefinition1.Height = 30D;
            rowDefinition1.SizeType = System.Windows.Forms.SizeType.AutoSize;
            rowDefinition2.Height = 100D;
            rowDefinition2.SizeType = System.Windows.Forms.SizeType.Percent;
            rowDefinition3.Height = 34D;
            rowDefinition3.SizeType = System.Windows.Forms.SizeType.AutoSize;
            this.layoutControlGroup1.OptionsTableLayoutGroup.RowDefinitions.AddRange(new DevExpress.XtraLayout.RowDefinition[] {
            rowDefinition1,
            rowDefinition2,
            rowDefinition3});
            this.layoutControlGroup1.Size = new System.Drawing.Size(564, 345);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.labelControl1;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 30);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.OptionsTableLayoutItem.ColumnSpan = 4;
            this.layoutControlItem1.OptionsTableLayoutItem.RowIndex = 1;
            this.layoutControlItem1.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 30, 30);
            this.layoutControlItem1.Size = new System.Drawing.Size(538, 255);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.simpleButton1;
            this.layoutControlItem2.Location = new System.Drawing.Point(269, 285);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.OptionsTableLayoutItem.ColumnIndex = 2;
            this.layoutControlItem2.OptionsTableLayoutItem.RowIndex = 2;
            this.layoutControlItem2.Size = new System.Drawing.Size(189, 34);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.simpleButton2;
            this.layoutControlItem3.Location = new System.Drawing.Point(80, 285);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.OptionsTableLayoutItem.ColumnIndex = 1;
            this.layoutControlItem3.OptionsTableLayoutItem.RowIndex = 2;
            this.layoutControlItem3.Size = new System.Drawing.Size(189, 34);
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(80, 30);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.OptionsTableLayoutItem.ColumnIndex = 1;
            this.emptySpaceItem1.OptionsTableLayoutItem.RowIndex = 1;
            this.emptySpaceItem1.Size = new System.Drawing.Size(189, 255);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.Location = new System.Drawing.Point(0, 285);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.OptionsTableLayoutItem.RowIndex = 2;
            this.emptySpaceItem2.Size = new System.Drawing.Size(80, 34);
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem3
            // 
            this.emptySpaceItem3.AllowHotTrack = false;
            this.emptySpaceItem3.Location = new System.Drawing.Point(80, 285);
            this.emptySpaceItem3.Name = "emptySpaceItem3";
            this.emptySpaceItem3.OptionsTableLayoutItem.ColumnIndex = 1;
            this.emptySpaceItem3.OptionsTableLayoutItem.RowIndex = 2;
            this.emptySpaceItem3.Size = new System.Drawing.Size(189, 34);
            this.emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.labelControl2;
            this.layoutControlItem4.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.OptionsTableLayoutItem.ColumnSpan = 4;
            this.layoutControlItem4.Size = new System.Drawing.Size(538, 30);
            this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem4.TextVisible = false;
            // 
            // AlternateMainForm
            // 
            this.Appearance.BackColor = System.Drawing.Color.White;
            this.Appearance.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(39)))), ((int)(((byte)(41)))), ((int)(((byte)(42)))));
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(1008, 730);
            this.Controls.Add(this.layoutControlLicense);
            this.Controls.Add(this.xtraTabControl1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(900, 640);
            this.Name = "AlternateMainForm";
            this.Text = "C1 Script Builder";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AlternateMainForm_FormClosing);
            this.Load += new System.EventHandler(this.AlternateMainForm_Load);
            this.Shown += new System.EventHandler(this.AlternateMainForm_Shown);
            this.ResizeEnd += new System.EventHandler(this.AlternateMainForm_ResizeEnd);
            this.Resize += new System.EventHandler(this.AlternateMainForm_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).EndInit();
            this.xtraTabControl1.ResumeLayout(false);
            this.xtraTabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.progressBarControl1.Properties)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlLicense)).EndInit();
            this.layoutControlLicense.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
