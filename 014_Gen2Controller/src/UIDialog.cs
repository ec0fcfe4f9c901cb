/*
 * Wraps each dialog of the controller around either a top-level Window or a UserControl that the
 * main window's root shows as an overlay. A subclass builds its view in Create and binds it to the
 * UI context or the runtime context; the base Show and Hide then display or remove whichever view
 * exists and track IsShowing. Create must run before Show, Hide or any Edit, Ask, Update or
 * ShowError helper, because those use the view fields directly. Several subclasses reset view
 * state, such as the last error or the entered barcode, in Show before calling the base.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;

using System.Windows.Media;


using System.Linq;

using Microsoft.Practices.EnterpriseLibrary.Logging;
using Unity;

using Gen2Core;
using Gen2Instrument;
using Gen2UI;

using ProtocolEditor;


namespace Gen2Controller
{
    public class UIDialog
    {
        /// <summary>
        /// Only the base Show and Hide update this flag; a subclass that overrides them without
        /// calling the base leaves it unchanged.
        /// </summary>
        public bool IsShowing { get { return isShowing; } set { isShowing = value; } }

        protected Window window;
        protected UserControl userControl;
        
        /// <summary>
        /// The base creates no view; with window and userControl both null, Show and Hide only flip
        /// IsShowing.
        /// </summary>
        public virtual void Create(UIContext ui, RuntimeContext runtime)
        {
        }

        public virtual void Show(UIContext ui, RuntimeContext runtime)
        {
            if (window != null)
            {
                // The owner is assigned again on every Show, so the window stays tied to the
                // current main window.
                window.Owner = ui.MainWindow;
                window.Show();
            }
            
            // The checks are independent, so a subclass that set both fields would get both the
            // window and the overlay.
            if (userControl != null)
                ui.MainWindow.Root.ShowDialog(userControl);

            isShowing = true;
        }

        public virtual void Hide(UIContext ui, RuntimeContext runtime)
        {
            isShowing = false;
            if (window != null)
            {
                window.Hide();
            }

            if (userControl != null)
                ui.MainWindow.Root.HideDialog(userControl);
        }

        private bool isShowing;
    }

    public class AbortScriptConfirmationDialog : UIDialog
    {
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            // The window's bindings read the runtime context, not the UI context.
            window = new AbortScriptConfirmationWindow();
            window.DataContext = runtime;
        }
    }

    public class ConfirmationScriptDialog  : UIDialog
    {
		/// <summary>
		/// Five minutes; OnShowMonitorTimer compares this as TotalSeconds, that is 300.
		/// </summary>
		TimeSpan maxShowWithIdlePeriod = new TimeSpan(0, 5, 0);
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            userControl = new ConfirmationWindowScriptRun(ui);
            userControl.DataContext = runtime;
            this.RunTime = runtime;
            // Both due time and period are Infinite, so the timer stays dormant until Show starts
            // it. The dialog is passed as state, but the callback reads the RunTime field instead.
            showMonitor = new Timer(OnShowMonitorTimer,this, Timeout.Infinite, Timeout.Infinite);

        }
        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            // Set before showing so that the next Hide calls CancelRescheduleUI, unless something
            // clears the flag in between.
            runtime.IsRescheduleCancelHide = true;
            (userControl as ConfirmationWindowScriptRun).AdjustMinTime();
            // The first check runs at once, then every 5 seconds for as long as the dialog is
            // shown.
            showMonitor.Change(0, 5000);
            base.Show(ui, runtime);
        }

        public override void Hide(UIContext ui, RuntimeContext runtime)
        {
            // Further ticks are stopped before the view is hidden, so the idle check does not keep
            // running against a closed dialog.
            showMonitor.Change(Timeout.Infinite, Timeout.Infinite);
            if (runtime.IsRescheduleCancelHide)
            {
                (userControl as ConfirmationWindowScriptRun).CancelRescheduleUI();
            }
            base.Hide(ui, runtime);
        }
		private Timer showMonitor;

        public void OnShowMonitorTimer(object state)
        {
            // Example: with GetLastInputTime returning 301 and DisplayRescheduleDelay true, 301 >
            // 300 holds and the reschedule delay is cancelled; at 300 or below nothing happens.
            // This runs on a thread-pool thread.
            if (RuntimeContext.GetLastInputTime() > maxShowWithIdlePeriod.TotalSeconds
                && RunTime.DisplayRescheduleDelay)
                RunTime.CancelRescheduleScriptDelay();
        }
        private RuntimeContext RunTime;
       
    }

    public class CarrierBarcodeEditorDialog : UIDialog
    {
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            userControl = new CarrierBarcodeEditor(ui);
            // Unlike most dialogs here, this one binds to the UI context rather than the runtime.
            userControl.DataContext = ui;
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            (userControl as CarrierBarcodeEditor).Barcode = "";
            (userControl as CarrierBarcodeEditor).LastError = null;
            base.Show(ui, runtime);
        }
    }
    
    public class EditDateTimeDialog : UIDialog
    {
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            userControl = new EditDateTimeControl();
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            (userControl as EditDateTimeControl).EditDateTime();
            
            base.Show(ui, runtime);
        }
    }
    public class EditNumberDialog : UIDialog
    {
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            userControl = new EditNumberControl(ui);
        }

        /// <summary>
        /// Forwards the title, the floating flag, the initial value (may be null), the OK callback
        /// and the min and max bounds to the control. It only fills the control; Show displays it.
        /// </summary>
        public void EditNumber(string title, bool floating, double? v, Action<double> okAction, double minv, double maxv)
        {
            (userControl as EditNumberControl).EditNumber(title, floating, v, okAction,minv, maxv);
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            (userControl as EditNumberControl).LastError = null;
            base.Show(ui, runtime);
        }
    }
    /// <summary>
    /// Dialog specific for the EditnumberControl, which unlike the normal EditNumberControl is not
    /// a centered popup, but a fixed window that is place at the right side of aprotocol step.
    /// </summary>
    public class CalloutEditNumberDialog : UIDialog
    {
        public override void Create(UIContext uicontext, RuntimeContext runtime)
        {
            // The context is kept because Move needs ui.protocolEditorPage to place the window.
            ui = uicontext;
            window = new CalloutEditNumberControl(ui);
        }

        /// <summary>
        /// Values are loaded first and the window is then placed beside element; a separate Show
        /// call is still needed to display it.
        /// </summary>
        public void EditNumber(string title, bool floating, double? v, FrameworkElement element, Action<double> okAction)
        {
            (window as CalloutEditNumberControl).EditNumber(title, floating, v, okAction,element);
            Move(element);
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        { 
            (window as CalloutEditNumberControl).LastError = null;
            base.Show(ui, runtime);
        }

        private void Move(FrameworkElement element = null)
        {
            if (element!= null)
            {
                // Gives the element's top-left corner relative to the protocol editor; WPF throws
                // InvalidOperationException if element is not inside pEditor.
                Point elementAbsoluteLocation = element.TransformToAncestor(ui.protocolEditorPage.pEditor).Transform(new Point(0, 0));
                double posX = elementAbsoluteLocation.X + element.ActualWidth + 20;
                // Example: element at Y = 100 with height 40 and window height 300 gives 100 + 40
                // + 200 = 340. Math.Max keeps Top from going negative.
                double posY = Math.Max(0, elementAbsoluteLocation.Y + element.ActualHeight + window.Height * 2 / 3);
                window.Top = posY;
                window.Left = posX;
            }
        }
        private UIContext ui;
    }
    public class EditPasswordDialog : UIDialog
    {
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            userControl = new EditPasswordControl(ui);
        }

        /// <summary>
        /// The callback receives the entered string; it is only forwarded to the control here.
        /// </summary>
        public void EditPassword(string title, Action<String> okAction)
        {
            (userControl as EditPasswordControl).EditPassword(title, okAction);
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            base.Show(ui, runtime);
        }
    }

    public class EditTextDialog : UIDialog
    {
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            userControl = new EditTextControl(ui);
        }

        /// <summary>
        /// Passes the initial text so the control starts with it; okAction receives the edited
        /// string.
        /// </summary>
        public void EditText(string title, string text,Action<String> okAction)
        {
            (userControl as EditTextControl).EditText(title, text, okAction);
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            base.Show(ui, runtime);
        }
    }

    public class SwitchUserDialog : UIDialog
    {
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            userControl = new SwitchUserControl(ui);
            userControl.DataContext = ui;
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            (userControl as SwitchUserControl).Update();
            base.Show(ui, runtime);
        }
    }


    public class EjectLoadErrorDialog : UIDialog
    {
        private EjectLoadErrorControl ejectLoad;
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            // A typed reference is kept next to the base field, so ShowError can call
            // control-specific methods without a cast.
            userControl = ejectLoad = new EjectLoadErrorControl(ui);
            userControl.DataContext = ui;
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            base.Show(ui, runtime);
        }

        public void ShowError(ErrorDescription error)
        {
            // An attached exception's message takes precedence; only without one is the error code
            // looked up through IErrorCodeManager, resolved from the container on each call. error
            // itself must be non-null.
            if (error.Exception != null)
            {
                ejectLoad.ShowError(error.Exception.Message);
            }
            else
            {
                IErrorCodeManager evm = Gen2Container.Current.Resolve<IErrorCodeManager>();
                ejectLoad.ShowError(evm.GetDescription(error.Code));
            }
        }
    }

    public class VacuumManualDialog : UIDialog
    {
        VacuumManualDialogControl vacuumCtrl;
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            userControl = vacuumCtrl = new VacuumManualDialogControl();
            userControl.DataContext = runtime;
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            // The vacuum control is reinitialised every time the dialog opens, not once at Create.
            vacuumCtrl.InitVacuumControl();
            base.Show(ui, runtime);
        }
    }

    public class MessageDialog : UIDialog
    {
        MessageDialogControl message;
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            userControl = message = new MessageDialogControl();
            userControl.DataContext = ui;
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            base.Show(ui, runtime);
        }

        public void ShowMessage(string title, string message)
        {
            // The title and text are forwarded to the control created in Create; the field named
            // message is distinct from the parameter of the same name, hence this.
            this.message.ShowMessage(title, message);
        }

        public void ShowError(string title, string message)
        {
            this.message.ShowError(title, message);
        }
    }

    public class EjectChoiceDialog : UIDialog
    {
        EjectChoiceControl eject;
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            userControl = eject = new EjectChoiceControl(ui);
            userControl.DataContext = ui;
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            base.Show(ui, runtime);
        }
    }

    public class UserDeletionDialog : UIDialog
    {
        ConfirmUserDeletionControl user;
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            userControl = user = new ConfirmUserDeletionControl(ui);
            userControl.DataContext = ui;
        }

        public void AskUser(User u)
        {
            // Hands the user to the confirmation control; Show must still be called to display it.
            user.AskUser(u);
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            base.Show(ui, runtime);
        }
    }

    public class ScriptOperationDialog : UIDialog
    {
        ConfirmScriptOperationControl script;
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            userControl = script = new ConfirmScriptOperationControl(ui);
            userControl.DataContext = runtime;
        }

        public void AskScript(ScriptInformation s)
        {
            // Passes the script details into the confirmation control, which binds to the runtime.
            script.AskScript(s);
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            base.Show(ui, runtime);
        }
    }

    public class SynchronizeScriptStepDialog : UIDialog
    {
        SynchronizeScriptStepControl SynCtrl;
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            userControl = SynCtrl = new SynchronizeScriptStepControl(ui);
            userControl.DataContext = runtime;
        }


        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            base.Show(ui, runtime);
        }

        public void Update(SynchronizeState state)
        {
            // Can be called repeatedly while the dialog is shown, so the screen follows each new
            // synchronisation state.
            SynCtrl.UpdateScreen(state);
        }
    }

    public class ProtocolOperationDialog :UIDialog
    {
        ConfirmProtocolOperationControl protocol;
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            userControl = protocol = new ConfirmProtocolOperationControl(ui);
            userControl.DataContext = runtime;
        }

        public void AskProtocol(Protocol p)
        {
            protocol.AskProtocol(p);
        }

        public void AskProtocol(Protocol p, ProtocolOperateConfirmEventArgs args)
        {
            // This overload also passes the confirmation event arguments through to the control.
            protocol.AskProtocol(p,args);
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            base.Show(ui, runtime);
        }
    }

    public class SynchronizeProtocolStepDialog : UIDialog
    {
        SynchronizeProtocolStepControl SynCtrl;
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            userControl = SynCtrl = new SynchronizeProtocolStepControl(ui);
            userControl.DataContext = runtime;
        }


        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            base.Show(ui, runtime);
        }

        public void Update(SynchronizeState state)
        {
            SynCtrl.UpdateScreen(state);
        }
    }

    public class SelfTestRunningDialog : UIDialog
    {
        SelfTestRunningControl ctrl;
        public override void Create(UIContext ui, RuntimeContext runtime)
        {
            // No UI context is passed, and the control binds only to the runtime.
            userControl = ctrl = new SelfTestRunningControl();
            userControl.DataContext = runtime;
        }

        public override void Show(UIContext ui, RuntimeContext runtime)
        {
            base.Show(ui, runtime);
        }
    }
}
