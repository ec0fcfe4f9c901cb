/*
 * Defines the full-screen pages of the controller. Each page builds its control once in Create,
 * binding it to the runtime or the UI context, adding the toolbar items it needs and, for
 * ScreenRatioMode 1, setting fixed heights. Show applies the page's blur, sidebar and user-name
 * flags through ui.Root and then shows the control; Hide removes it again. Create must run before
 * Show or Hide because the controls exist only after it. BootPage skips the base flags and
 * animations on Show, and its Hide fades out and removes the control after a five-second delay.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Threading;



using System.Collections.Generic;

using Microsoft.Practices.EnterpriseLibrary.Logging;
using Unity;

using Gen2Core;
using Gen2Instrument;
using Gen2UI;

using ProtocolEditor;

namespace Gen2Controller
{               
    // Pages
    public class UIPage
    {
        #region Public Members
        /// <summary>
        /// These are read-only; subclasses change the protected fields, which only BootPage does in
        /// this file.
        /// </summary>
        public bool ShowSideBar { get { return showSideBar; } }
        public bool ShowUserName { get { return showUserName; } }
        public bool BlurBackground { get { return blurBackground; } }
        /// <summary>
        /// Subclasses append to this list in Create, so calling Create twice on one page would add
        /// each toolbar item twice.
        /// </summary>
        public List<ToolbarItem> RequiredToolbarItems { get { return requiredToolbarItems; } }
        #endregion
        #region Public Methods
        public virtual void Create(UIContext ui, RuntimeContext runtime)
        {
        }

        /// <summary>
        /// Each flag picks one of two root calls, so a page leaves the previous page's blur,
        /// sidebar and user-name state in no case unchanged. The base always passes true, while
        /// BootPage passes false.
        /// </summary>
        public virtual void Show(UIContext ui, RuntimeContext runtime)
        {
            if (blurBackground) ui.Root.ShowBlur(true);
            else ui.Root.HideBlur(true);

            if (showSideBar) ui.Root.ShowSideBar(true);
            else ui.Root.HideSideBar(true);

            if (showUserName) ui.Root.ShowUserName(true);
            else ui.Root.HideUserName(true);
        }

        /// <summary>
        /// Empty in the base; every page below overrides Hide without calling it.
        /// </summary>
        public virtual void Hide(UIContext ui, RuntimeContext runtime)
        {
        }

        /// <summary>
        /// A hook left empty; no page here overrides it.
        /// </summary>
        public virtual void Update(UIContext ui, RuntimeContext runtime)
        {
        }
        #endregion
        #region Protected Fields
        /// <summary>
        /// All three default to true, so a page that does not change them shows the sidebar, the
        /// user name and the blur.
        /// </summary>
        protected bool showSideBar = true;
        protected bool showUserName = true;
        protected bool blurBackground = true;
        #endregion
        #region Private Members
        private List<ToolbarItem> requiredToolbarItems = new List<ToolbarItem>();

        #endregion


    }

    public class AddEditUserPage : UIPage
    {
        AddEditUserControl user;

        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            user = new AddEditUserControl(ui);            
            // The toolbar item object is read from ui at Create time and stored in the list as
            // that reference.
            RequiredToolbarItems.Add(ui.ToolsToolbarItem);
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            // Layout flags are applied first, then the control is shown on top of that layout.
            base.Show(ui, runtime);
            ui.Root.Show(user);
        }

        public override void Hide(UIContext ui, RuntimeContext runtime)
        {                        
            ui.Root.Hide(user);
        }


        public void EditUser(User u)
        {
            user.EditUser(u);
        }
    }

    public class BootPage : UIPage
    {
        private StartupControl startup;

        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            // BootPage.Show does not call base.Show, so these flags are not applied through it;
            // they matter only to code reading ShowSideBar, ShowUserName or BlurBackground.
            blurBackground = false;
            showSideBar = false;
            showUserName = false;
            startup = new StartupControl();
            startup.DataContext = runtime;
            // Only ScreenRatioMode 1 changes the layout: height 768 and moved margins for the text
            // and progress list. Any other value keeps the control's own layout.
            if (runtime.HwSettings.ScreenRatioMode == 1)
            {
                startup.Height = 768;
                startup.textBlock.Margin = new System.Windows.Thickness(0, 0, 0, 380);
                startup.ProgressListBox.Margin = new System.Windows.Thickness(0, 520, 47, 0);
            }
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            // Shows the control and clears blur, sidebar and user name, passing false each time.
            // HideAll(false) starts the content hidden so FadeIn can reveal it later.
            ui.Root.Show(startup,false);
            ui.Root.HideBlur(false);
            ui.Root.HideSideBar(false);
            ui.Root.HideUserName(false);
            startup.HideAll(false);
        }

        public void FadeIn()
        {
            startup.ShowAll(true);
        }

        public void FadeOut()
        {
            startup.HideAll(true);
        }

        public override void Hide(UIContext ui, RuntimeContext runtime)
        {
            FadeOut();
            // Hide returns at once; the work given to ui.StartAction sleeps 5000 ms so the
            // fade-out can run, then passes the removal of the control to ui.DispatchAction.
            ui.StartAction(delegate()
            {
                Thread.Sleep(5000);
                ui.DispatchAction(()=>ui.Root.Hide(startup));
            });
        }

        
    }

    public class EjectLoadPage : UIPage
    {
        EjectLoadControl ejectLoad;

        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            ejectLoad = new EjectLoadControl();
            ejectLoad.DataContext = runtime;            
            RequiredToolbarItems.Add(ui.ToolsToolbarItem);
            RequiredToolbarItems.Add(ui.LoginLogoutToolbarItem);
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            base.Show(ui, runtime);

            // Clears an error left from the last visit before the control is shown.
            ejectLoad.HideEjectLoadError();
            ui.Root.Show(ejectLoad);
        }

        public override void Hide(UIContext ui, RuntimeContext runtime)
        {
            ui.Root.Hide(ejectLoad);
        }

        public void ShowError(ErrorDescription error)
        {
            // Same rule as the dialog version: the exception message wins, otherwise the error
            // code's description is looked up in IErrorCodeManager.
            if(error.Exception != null)
            {             
                ejectLoad.ShowEjectLoadError(error.Exception.Message);
            }
            else
            {
                IErrorCodeManager evm = Gen2Container.Current.Resolve<IErrorCodeManager>();
                ejectLoad.ShowEjectLoadError(evm.GetDescription(error.Code));
            }
        }

        /// <summary>
        /// Clears the error line without hiding the page itself.
        /// </summary>
        public void HideError()
        {
            ejectLoad.HideEjectLoadError();
        }
    }


    public class ScriptOperationPage : UIPage
    {
        public ScriptOperationControl scriptOp;
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            scriptOp = new ScriptOperationControl(ui);
            scriptOp.DataContext = runtime;
          
            // Only the tools item is added here, while the eject/load and script selection pages
            // also add login/logout.
            RequiredToolbarItems.Add(ui.ToolsToolbarItem);
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            base.Show(ui, runtime);
            ui.Root.Show(scriptOp);
        }

        public override void Hide(UIContext ui, RuntimeContext runtime)
        {
            ui.Root.Hide(scriptOp);
        }

    }

    public class ProjectScriptSelctionPage : UIPage
    {
        public ProjectScriptSelectionControl psSelection;
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            psSelection = new ProjectScriptSelectionControl(ui);
            psSelection.DataContext = runtime;
            RequiredToolbarItems.Add(ui.ToolsToolbarItem);
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            base.Show(ui, runtime);
           
            ui.Root.Show(psSelection);
           
        }

        public override void Hide(UIContext ui, RuntimeContext runtime)
        {
            ui.Root.Hide(psSelection);
        }

    }
  

    public class ProjectManagmentPage : UIPage
    {
        public ProjectManagementControl projectManagement;
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            projectManagement = new ProjectManagementControl(ui);
            projectManagement.DataContext = runtime;
            RequiredToolbarItems.Add(ui.ToolsToolbarItem);
            // With ScreenRatioMode 1 the control is fixed at 768 high and its first grid row at
            // 665; the same pattern is used by the script, script selection and protocol
            // management pages.
            if (runtime.HwSettings.ScreenRatioMode == 1)
            {
                projectManagement.Height = 768;
                projectManagement.mainGrid.RowDefinitions[0].Height = new GridLength(665);
            }
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            base.Show(ui, runtime);                        
            ui.Root.Show(projectManagement);
        }

        public override void Hide(UIContext ui, RuntimeContext runtime)
        {
            ui.Root.Hide(projectManagement);
        }
    }


    public class ScriptManagmentPage : UIPage
    {
        public ScriptManagementControl scriptManagement;
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            scriptManagement = new ScriptManagementControl(ui);
            scriptManagement.DataContext = runtime;
            RequiredToolbarItems.Add(ui.ToolsToolbarItem);
            if (runtime.HwSettings.ScreenRatioMode == 1)
            {
                scriptManagement.Height = 768;
                scriptManagement.mainGrid.RowDefinitions[0].Height = new GridLength(665);
            }
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            // The copy-all button is updated before the layout and control are shown, so it is
            // current when the page appears.
            scriptManagement.SetCopyAllButton();
            base.Show(ui, runtime);
         
            ui.Root.Show(scriptManagement);


        }

        public override void Hide(UIContext ui, RuntimeContext runtime)
        {
            ui.Root.Hide(scriptManagement);
        }

    }

    public class ScriptSelectionPage : UIPage
    {
        public ScriptSelectionControl scriptSelector;
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            scriptSelector = new ScriptSelectionControl(ui); 
            scriptSelector.DataContext = runtime;
            RequiredToolbarItems.Add(ui.ToolsToolbarItem);
            RequiredToolbarItems.Add(ui.LoginLogoutToolbarItem);
            if (runtime.HwSettings.ScreenRatioMode == 1)
            {
                scriptSelector.Height = 768;
                scriptSelector.mainGrid.RowDefinitions[0].Height = new GridLength(665);
            }
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            base.Show(ui, runtime);            
            ui.Root.Show(scriptSelector);
        }

        public override void Hide(UIContext ui, RuntimeContext runtime)
        {
            ui.Root.Hide(scriptSelector);
        }

    }

    public class ScriptConfirmationPage : UIPage
    {
        public ScriptConfirmationControl scriptConfirmation;
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            scriptConfirmation = new ScriptConfirmationControl();
            scriptConfirmation.DataContext = runtime;
            if (runtime.HwSettings.ScreenRatioMode == 1)
            {
                // This page uses 728, not 768, for ScreenRatioMode 1, along with its own inner
                // margins.
                scriptConfirmation.Height = 728;
                scriptConfirmation.paraItemCtrl.Margin = new System.Windows.Thickness(18, 54, 18, 18);

            }
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            base.Show(ui, runtime);
            ui.Root.Show(scriptConfirmation);
        }

        public override void Hide(UIContext ui, RuntimeContext runtime)
        {
            ui.Root.Hide(scriptConfirmation);
        }

        /// <summary>
        /// Forwards the busy state to the confirmation control; it can be toggled while the page is
        /// visible.
        /// </summary>
        public void ShowBusy(bool state)
        {
            scriptConfirmation.ShowBusy(state);
        }
    }

    public class ProtocolOperationPage : UIPage
    {
        public ProtocolOperationControl pclOp;
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            pclOp = new ProtocolOperationControl(ui);
            
            pclOp.DataContext = runtime;

            RequiredToolbarItems.Add(ui.ToolsToolbarItem);
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            base.Show(ui, runtime);
            ui.Root.Show(pclOp);
        }

        public override void Hide(UIContext ui, RuntimeContext runtime)
        {
            ui.Root.Hide(pclOp);
        }

    }

    public class ProtocolManagmentPage : UIPage
    {
        public ProtocolManagementControl protocolManagement;
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            protocolManagement = new ProtocolManagementControl(ui);
            protocolManagement.DataContext = runtime;
            RequiredToolbarItems.Add(ui.ToolsToolbarItem);
            if (runtime.HwSettings.ScreenRatioMode == 1)
            {
                protocolManagement.Height = 768;
                protocolManagement.mainGrid.RowDefinitions[0].Height = new GridLength(665);
            }
        }
       
        public void RefreshProtocolThumbnails()
        {
            // Lets other code refresh the protocol thumbnails without going through Show.
            protocolManagement.RefreshProtocolThumbnails();
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            protocolManagement.SetCopyAllButton();
            base.Show(ui, runtime);
            ui.Root.Show(protocolManagement);
        }

        public override void Hide(UIContext ui, RuntimeContext runtime)
        {
            ui.Root.Hide(protocolManagement);
        }

    }

    public class ProtocolEditorControlPage : UIPage
    {
        public ProtocolEditorControl pEditor;
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            pEditor = new ProtocolEditorControl(ui);
            if (runtime.HwSettings.ScreenRatioMode == 1)
            {
                pEditor.Height = 768;
                // For ScreenRatioMode 1 the editor grid is split into 580 for the editing row and
                // 100 for the second row.
                pEditor.editorGrid.RowDefinitions[0].Height = new GridLength(580);
                pEditor.editorGrid.RowDefinitions[1].Height = new GridLength(100);
            }
            
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            // The current protocol is reloaded from PclManager on every Show, so the editor
            // follows changes made elsewhere; the insert mode toggle is reset to unchecked each
            // time.
            pEditor.CurrentProtocol = runtime.PclManager.CurrentProtocol;
            (pEditor.InsertModeSlider as System.Windows.Controls.Primitives.ToggleButton).IsChecked = false;
                
            base.Show(ui, runtime);
            ui.Root.Show(pEditor);          
        }

        public override void Hide(UIContext ui, RuntimeContext runtime)
        {
            ui.Root.Hide(pEditor);
        }

        public void UpdateProtocol(UIContext ui, ProtocolSegmentInfo seg, ProtocolSliceInfo slice)
        {
            // Only DeleteSegment and DeleteSlice do anything; any other operation mode leaves the
            // editor untouched. The mode is read from ui.Runtime.
            switch (ui.Runtime.PclManager.OperationMode)
            {
                case ProtocolOperationMode.DeleteSegment:
                    pEditor.MainProtocolEditor.DoDeleteSegment(seg);
                    break;

                case ProtocolOperationMode.DeleteSlice:
                    pEditor.MainProtocolEditor.DoDeleteSlice(seg,slice);
                    break;
            }
        }
    }

    public class ToolsPage : UIPage
    {
        public ToolsControl tools;
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            tools = new ToolsControl(ui);
            tools.DataContext = ui;
            RequiredToolbarItems.Add(ui.ToolsToolbarItem);
            RequiredToolbarItems.Add(ui.LoginLogoutToolbarItem);
            if (runtime.HwSettings.ScreenRatioMode == 1)
            {
                // For ScreenRatioMode 1 only the height changes; the grid rows keep their layout.
                tools.Height = 768;
            }
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            base.Show(ui, runtime);
            ui.Root.Show(tools);
        }

        public override void Hide(UIContext ui, RuntimeContext runtime)
        {
            ui.Root.Hide(tools);
        }

    }

    public class UserManagementPage : UIPage
    {
        public UserManagementControl user;
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            user = new UserManagementControl(ui);            
            user.DataContext = ui;
            RequiredToolbarItems.Add(ui.ToolsToolbarItem);
            if (runtime.HwSettings.ScreenRatioMode == 1)
            {
                user.Height = 768;
            }
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            // Refreshes the active users before the list is shown, passing true only when the
            // current user's type is Full. CurrentUser must be non-null here.
            ui.Runtime.UserManager.GetActiveUsers(ui.Runtime.CurrentUser.Type == UserTypes.Full);
            base.Show(ui, runtime);
            ui.Root.Show(user);
        }

        public override void Hide(UIContext ui, RuntimeContext runtime)
        {
            ui.Root.Hide(user);
        }
    }

    public class DiagnosticsPage : UIPage
    {
        public DiagnosticsControl diag;
        public override void Create(UIContext ui, RuntimeContext runtime)
        {      
            diag = new DiagnosticsControl(ui);
            diag.DataContext = ui;
            if (runtime.HwSettings.ScreenRatioMode == 1)
            {
                // This page also uses 728 rather than 768 for ScreenRatioMode 1.
                diag.Height = 728;
            }
            RequiredToolbarItems.Add(ui.ToolsToolbarItem);
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            base.Show(ui, runtime);
            ui.Root.Show(diag);
        }

        public override void Hide(UIContext ui, RuntimeContext runtime)
        {
            ui.Root.Hide(diag);
        }

    }

}
