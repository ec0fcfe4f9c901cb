/*
 * Bootstraps the controller: it takes the shared Unity container, logs a start entry, registers
 * window, context and editor types, then reads command-line words to pick simulated or hardware
 * device and module implementations and to set hardware-skip flags. After resolving RuntimeContext
 * and UIContext it copies those flags onto the runtime and its instrument parts, creates the
 * runtime window, the IDE window or both with UIContext as data context, places them per monitor
 * and shows them. UI and runtime startup happen when the main window loads; on exit the IDE
 * window, UI and runtime are shut down before the windows close.
 */
using System;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using System.Windows.Threading;

using Microsoft.Win32;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Unity;
using Unity.Lifetime;
using Gen2Core;
using System.Windows.Media;
using System.Windows.Input;

namespace Gen2Controller
{
    public partial class App : Application
    {
        MainWindow mainWindow;
        UIContext ui;
        RuntimeContext runtime;
        /// <summary>
        /// Shared with the rest of the program through Container; it stays null until
        /// Application_Startup assigns it, so nothing may read Container before startup runs.
        /// </summary>
        static IUnityContainer container;

        /// <summary>
        /// False unless the word simulation appears among the arguments; it selects the simulated
        /// device and modules over the hardware ones.
        /// </summary>
        bool simulation;
        bool customizedFont;

        IDEMainWindow ideWindow;


        public static IUnityContainer Container
        {
            get
            {
                return container;
            }
        }


        private void Application_Startup(object sender, StartupEventArgs e)
        {

            // Unity Container Bootstrap
            container = Gen2Container.Current;


            // Write a start entry to the log
            LogWriter log = container.Resolve<LogWriter>();
            log.Write("Starting gen2 controller application", "Usage");
            // Registered as one ready-made instance, so every resolve of IErrorCodeManager returns
            // this same object.
            container.RegisterInstance(typeof(IErrorCodeManager), new ErrorCodeManager());


            // Register the needed types
            container.RegisterType<MainWindow>(new ContainerControlledLifetimeManager());
            container.RegisterType<IDEMainWindow>(new ContainerControlledLifetimeManager());
            container.RegisterType<RuntimeContext>(new ContainerControlledLifetimeManager());
            container.RegisterType<UIContext>(new ContainerControlledLifetimeManager());
            container.RegisterType<Gen2Instrument.ISimulationHelper, UISimulationHelper>(new ContainerControlledLifetimeManager());

            // Editors use a transient lifetime: each resolve builds a new editor instance.
            container.RegisterType<ITextDocumentEditor, Gen2Controller.TextDocumentEditor>(new TransientLifetimeManager());
            container.RegisterType<IScriptDocumentEditor, Gen2Controller.ScriptDocumentEditor>(new TransientLifetimeManager());
            container.RegisterType<IDataAcquisitionDocumentEditor, Gen2Controller.DataAcquisitionDocumentEditor>(new TransientLifetimeManager());
            container.RegisterType<IProtocolDocumentEditor, Gen2Controller.ProtocolDocumentEditor>(new TransientLifetimeManager());

            // Simulation, I don't want to introduce any #if to control the build, based on settings instead
            //  To decouple the depedency on the GUI stack from other parts of the code.
            bool runIDE = true;
            bool runUI = false;
            bool cursor = false;
            bool noCamera = false;
            bool skipInterfacePlate = false;
            bool noDoor = false;
            bool noThermalOrVacuum = false;
            bool noPump = false;

            // Words are applied in order, so when two conflict the later one wins: ui then noui
            // leaves only the IDE, while noide then ide runs both windows. Unknown words are
            // ignored and matching is case-sensitive.
            foreach (string param in e.Args)
            {
                if (param == "full")
                {
                    this.simulation = false;
                }

                if (param == "simulation")
                {
                    this.simulation = true;
                }

                // now ide starts by default
                if (param == "ide")
                {
                    runIDE = true;
                }

                if (param == "ui")
                {
                    runUI = true;
                }

                if (param == "tr")
                {
                    customizedFont = true;
                }

                if (param == "nocamera")
                {
                    noCamera = true;
                }

                if (param == "camera")
                {
                    noCamera = false;
                }

                if (param == "nointerfaceplate")
                {
                    skipInterfacePlate = true;
                }

                // noui forces the IDE on and noide forces the runtime window on, and runIDE starts
                // true, so after the loop at least one of the two windows is always enabled.
                if (param == "noui" || param == "no-ui")
                {
                    runUI = false;
                    runIDE = true;
                }

                if (param == "noide" || param == "no-ide")
                {
                    runUI = true;
                    runIDE = false;
                }

                if (param == "cursor")
                {
                    cursor = true;
                }

                if (param == "nocursor" || param == "no-cursor")
                {
                    cursor = false;
                }

                if (param == "nodoor")
                {
                    noDoor = true;
                }

                if (param == "nothermalorvacuum")
                {
                    noThermalOrVacuum = true;
                }

                if (param == "nopump")
                {
                    noPump = true;
                }
            }

            // These mappings are registered before the Resolve calls below, so any of these types
            // the container builds afterwards uses the implementation chosen here.
            if (simulation)
            {
                container.RegisterType<FirmwareInterface.IGen2Device, FirmwareInterface.SimulatedGen2Device>(new ContainerControlledLifetimeManager());
                container.RegisterType<Gen2Instrument.IGen2PneumaticModule, Gen2Instrument.Gen2PneumaticModuleSimulation>(new ContainerControlledLifetimeManager());
                container.RegisterType<Gen2Instrument.IGen2ThermocyclerModule, Gen2Instrument.Gen2ThermocyclerModuleSimulation>(new ContainerControlledLifetimeManager());
                container.RegisterType<Gen2Instrument.IGen2LoaderModule, Gen2Instrument.Gen2LoaderModuleSimulation>(new ContainerControlledLifetimeManager());
                container.RegisterType<Gen2Instrument.IGen2Instrument, Gen2Instrument.Gen2InstrumentSimulation>(new ContainerControlledLifetimeManager());
            }
            else
            {
                container.RegisterType<FirmwareInterface.IGen2Device, FirmwareInterface.GranicusDevice>(new ContainerControlledLifetimeManager());
                container.RegisterType<Gen2Instrument.IGen2PneumaticModule, Gen2Instrument.Gen2PneumaticModule>(new ContainerControlledLifetimeManager());
                container.RegisterType<Gen2Instrument.IGen2ThermocyclerModule, Gen2Instrument.Gen2ThermocyclerModule>(new ContainerControlledLifetimeManager());
                container.RegisterType<Gen2Instrument.IGen2LoaderModule, Gen2Instrument.Gen2LoaderModule>(new ContainerControlledLifetimeManager());
                container.RegisterType<Gen2Instrument.IGen2Instrument, Gen2Instrument.GranicusInstrument>(new ContainerControlledLifetimeManager());
            }            

            // Now resolve the needed objects
            runtime = container.Resolve<RuntimeContext>();
            ui = container.Resolve<UIContext>();

            // Set UI-Specific things
            runtime.UiAlwaysKeepDoorOpen = false;
            runtime.Instrument.LoaderModule.UiAlwaysKeepDoorOpen = false;
            runtime.SkipInterfacePlate = skipInterfacePlate;
            runtime.SkipBarcodeAndOrientation = noCamera;
            runtime.Instrument.LoaderModule.SkipInterfacePlate = skipInterfacePlate;
            runtime.Instrument.Device.SkipDoor = noDoor;
            runtime.SkipThermalVacuum = noThermalOrVacuum;
            runtime.Instrument.ThermalModule.NoThermal = noThermalOrVacuum;
            runtime.Instrument.PneumaticModule.Nopump = noPump;
            runtime.SkipDoor = noDoor;
            // Interface-plate type detection has no command-line word; it is taken from the
            // runtime's hardware settings.
            runtime.Instrument.LoaderModule.SupportIPTypeDetection = runtime.HwSettings.SupportIPTypeDetection;
            
            // Set up runtime UI things
            if (runUI)
            {
                mainWindow = container.Resolve<MainWindow>();

                // Set up no-border look, unless we are in cursor mode.
                if (cursor == false)
                {
                    mainWindow.WindowStyle = WindowStyle.None;
                }
                else
                {
                    mainWindow.WindowStyle = WindowStyle.SingleBorderWindow;
                }

                mainWindow.ResizeMode = ResizeMode.NoResize;
                // Placement at 0,0 is only a start value; UpdateMonitorLayout below recentres the
                // window on the primary screen.
                mainWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                mainWindow.Left = 0.0;
                mainWindow.Top = 0.0;
                mainWindow.DataContext = this.ui;

                if (customizedFont)
                {
                    // Set on Root, so the font reaches the elements inside it that inherit
                    // FontFamily.
                    mainWindow.Root.FontFamily = new FontFamily("TR2N");
                }

                // Outside cursor mode the pointer is hidden over the window with Cursors.None; in
                // cursor mode ForceCursor is set instead.
                if (cursor)
                {
                    mainWindow.ForceCursor = true;
                }
                else
                {
                    mainWindow.ForceCursor = false;
                    mainWindow.Cursor = Cursors.None;
                }
            }

            if (runIDE)
            {
                ideWindow = container.Resolve<IDEMainWindow>();
                
                ideWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // Both windows use the same UIContext singleton as their data context.
                ideWindow.DataContext = this.ui;
            }

            // Layout runs before Show so windows open at their monitor positions; the event
            // handler repeats it whenever display settings change.
            UpdateMonitorLayout();
            // Manage monitor layout when desktop size changes
            SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);

            if (mainWindow != null)
            {
                // Loaded is hooked before Show so the first load reaches the handler that starts
                // UI and runtime.
                mainWindow.Loaded += new RoutedEventHandler(mainWindow_Loaded);
                mainWindow.Show();
            }

            if (ideWindow != null)
            {
                ideWindow.Show();
            }
        }


        /// <summary>
        /// True only when the runtime window was created at startup, that is when runUI was in
        /// effect after reading the arguments.
        /// </summary>
        public bool HasMainWindow
        {
            get
            {
                return mainWindow != null;
            }
        }

        /// <summary>
        /// Centres the runtime window on the primary screen and the IDE window on the second entry
        /// of Screen.AllScreens, or on the primary screen when only one monitor exists. Example:
        /// primary bounds 0,0 1920x1080 and a window 800x600 give a centre of 960,540, so Left is
        /// 560 and Top is 240. Screen sizes are ints halved with integer division, so a width of
        /// 1921 also gives 960.
        /// </summary>
        private void UpdateMonitorLayout()
        {
            System.Windows.Forms.Screen[] screens = System.Windows.Forms.Screen.AllScreens;
            System.Windows.Forms.Screen primaryScreen =  System.Windows.Forms.Screen.PrimaryScreen;
            System.Windows.Forms.Screen secondaryScreen = null;

            primaryScreen = System.Windows.Forms.Screen.PrimaryScreen;
            if (screens.Length > 1)
            {
                secondaryScreen = screens[1];
            }
            else
            {
                secondaryScreen = primaryScreen;
            }

                if (mainWindow != null)
                {
                    System.Drawing.Rectangle mainRect = primaryScreen.Bounds;
                    System.Windows.Point mainCenter = new System.Windows.Point(
                    mainRect.Left + primaryScreen.Bounds.Width / 2,
                    mainRect.Top + primaryScreen.Bounds.Height / 2);

                    mainWindow.Left = mainCenter.X - mainWindow.Width / 2;
                    mainWindow.Top = mainCenter.Y - mainWindow.Height / 2;
                }

                if (ideWindow != null)
                {
                    System.Drawing.Rectangle ideRect = secondaryScreen.Bounds;
                    System.Windows.Point ideCenter = new System.Windows.Point(
                    ideRect.Left + secondaryScreen.Bounds.Width / 2,
                    ideRect.Top + secondaryScreen.Bounds.Height / 2);

                    ideWindow.Left = ideCenter.X - ideWindow.Width / 2;
                    ideWindow.Top = ideCenter.Y - ideWindow.Height / 2;
                }


        }


        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            UpdateMonitorLayout();
        }


        /// <summary>
        /// Layout is recomputed once the window has loaded, then UI and runtime are started; these
        /// Startup calls are reached only from this handler, so they run only when the runtime
        /// window exists.
        /// </summary>
        void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Write a start entry to the log
            LogWriter log = container.Resolve<LogWriter>();

            UpdateMonitorLayout();

            log.Write("Starting gen2 runtime", "Usage");

            ui.Startup();
            runtime.Startup();
        }

        /// <summary>
        /// Order is IDE window shutdown, then UI, then runtime, and only then are the windows
        /// closed. ui and runtime are used without null checks, so this relies on
        /// Application_Startup having resolved them.
        /// </summary>
        void Application_Exit(object sender, ExitEventArgs e)
        {
            LogWriter log = container.Resolve<LogWriter>();

            log.Write("Exiting gen2 controller application", "Usage");

            if (ideWindow != null)
            {
                ideWindow.Shutdown();
            }
            ui.Shutdown();
            runtime.Shutdown();
            
            if (mainWindow != null)
            {
                mainWindow.Close();
            }

            if (ideWindow != null)
            {
                ideWindow.Close();
            }

            log.Write("Exited gen2 controller application", "Usage");
        }

        /// <summary>
        /// The log write sits in an empty catch so a failing log writer cannot stop the message
        /// boxes; the exception text and stack trace are shown, then a second box for the inner
        /// exception when one exists.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Log the exception
            try
            {
                Gen2Container.CurrentLog.Write(e.Exception, 0);
            }
            catch (Exception)
            {
            }

            MessageBox.Show(e.Exception.Message + "\n" + e.Exception.StackTrace);
            if (e.Exception.InnerException != null)
            {
                MessageBox.Show(e.Exception.InnerException.Message + "\n" + e.Exception.InnerException.StackTrace);
            }

        }

        /// <summary>
        /// Application.Current.Shutdown ends the application, which raises the Exit event.
        /// </summary>
        public void TriggerExit()
        {
            Application.Current.Shutdown();
        }
    }
}
