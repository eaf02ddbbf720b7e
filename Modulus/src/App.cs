/*
 * Starts the application: on WinCE it takes a named mutex so that a second copy exits at once. It
 * then sets up logging and the locale, shows a splash form on its own thread while the instrument
 * and UI manager initialize, and runs the start form's message loop. The splash fields are shared
 * between two threads: the splash thread creates the form and sets splashShown once the form is
 * shown, and the main thread waits on that event in CloseSplash before asking the form to close
 * itself. Settings are saved only when the message loop ends without an exception; the mutex is
 * released and logging shut down on both paths.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;

using System.Reflection;
using System.Windows.Forms;

using Beltetro.Instrument;
using log4net;
using log4net.Config;

namespace Modulus
{
    public class App
    {
        #region Support to display the splash screen
        /// <summary>
        /// Written by the splash thread in StartSplash and cleared by CloseSplash on the main
        /// thread. CloseSplash reads it only after splashShown is set, so it sees the form the
        /// other thread made.
        /// </summary>
        static SplashForm splash;
        /// <summary>
        /// Stays null until Main starts the splash thread, so a failure before that point makes
        /// CloseSplash return without waiting.
        /// </summary>
        static Thread splashThread;
        /// <summary>
        /// Set once the splash form is shown, so its handle exists for BeginInvoke.
        /// </summary>
        static ManualResetEvent splashShown = new ManualResetEvent(false);

        private const int kSplashUpdateInterval_ms = 1000;
        private const int kMinAmountOfSplashTime_ms = 100;

        /// <summary>
        /// Runs on splashThread: the form is created and pumped here, so other threads reach it
        /// only through BeginInvoke.
        /// </summary>
        public static void StartSplash()
        {
            splash = new SplashForm(kSplashUpdateInterval_ms);
            splash.Shown += delegate { splashShown.Set(); };
            // This is the UI thread.
            Application.Run(splash);
        }

        /// <summary>
        /// Called after initialization and again from Main's exception handler. The second call
        /// returns early because splash is already null, and WaitOne does not block again because
        /// the event stays set.
        /// </summary>
        public static void CloseSplash()
        {
            // A started splash thread may not have made and shown its form yet: BeginInvoke needs
            // the handle, and a form missed here would never close.
            if (splashThread != null)
                splashShown.WaitOne();

            if (splash == null)
            {
                return;
            }

            // Queues KillMe on the thread that owns the form and returns without waiting for the
            // form to close.
            splash.BeginInvoke(new EventHandler(splash.KillMe));

            splash = null;
        }
        #endregion

        #region The Application entry point
        #region WinCE mutex support
        /// <summary>
        /// P/Invoke entry points in coredll.dll, used only when Main detects WinCE. SetLastError on
        /// CreateMutex lets Marshal.GetLastWin32Error read the error that call left.
        /// </summary>
        private class WinCE
        {
            public const Int32 ERROR_ALREADY_EXISTS = 183;

            [DllImport("coredll.dll", SetLastError = true)]
            public static extern IntPtr CreateMutex(IntPtr lpMutexAttributes, bool bInitialOwner, string lpName);
            [DllImport("coredll.dll")]
            public static extern bool ReleaseMutex(IntPtr hMutex);
        }
       #endregion
        
        static void Main()
        {
            Thread.CurrentThread.Name = "Modulus Main";
    
            IntPtr ourHandle = IntPtr.Zero;
            // The mutex is named after the assembly. A valid handle paired with
            // ERROR_ALREADY_EXISTS means another instance holds the name, so Main returns before
            // any logging or UI starts.
            if (Environment.OSVersion.Platform == PlatformID.WinCE) // Detected WinCE
            {
                string FormName = Assembly.GetExecutingAssembly().GetName().Name;
                ourHandle = WinCE.CreateMutex(IntPtr.Zero, true, FormName);
                if ((ourHandle != IntPtr.Zero) && (Marshal.GetLastWin32Error() == WinCE.ERROR_ALREADY_EXISTS))
                    return;
            }
            
            UIControls.MouseCursor.Hide();			//Hide the mouse cursor for touch screens

            Uri assemblyURI = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase);
            string assemblyPath = Path.GetDirectoryName(assemblyURI.LocalPath);
            string log4NetURI = Path.Combine(assemblyPath, AppConstants.Log4NetConfigFileName);
            string configPath = string.Empty;
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                configPath = AppConstants.ConfigPathCE;
                // Set before XmlConfigurator.Configure runs, so the log4net configuration can
                // refer to this property.
                log4net.GlobalContext.Properties[AppConstants.LogsPathProp]= assemblyPath + AppConstants.LogsPath;
            }
            Beltetro.LLC.Client.ConfigSettings.ConfigPath = configPath;
            FileInfo log4NetCfg = new FileInfo(log4NetURI);

            XmlConfigurator.Configure(log4NetCfg);
            ILog log = LogManager.GetLogger(typeof(App));

            try
            {
                if (log.IsInfoEnabled)
                {
                    log.Info(String.Format("Started: {0}", "3.1.3 (Rev 11073)"));
                    log.Info("Disk Free Space: " + Instrument.GetFreeSpaceAvailable("Hard Disk").ToString());
                }

                //check and set the regional locale settings

                int initial_lcid = RegionalSettings.GetApplicationDefaultLocaleLCID;

                bool uploaded = false;
                bool supported = false;

                // With uploaded false, the locale comes from the current thread culture when
                // RegionalSettings supports it, and otherwise from the application default.
                if (!uploaded)
                {
                    initial_lcid = Thread.CurrentThread.CurrentCulture.LCID;
                    supported = RegionalSettings.IsLocaleSupported(initial_lcid);
                }

                if (!uploaded && !supported)
                    initial_lcid = RegionalSettings.GetApplicationDefaultLocaleLCID;

                // Changes are made only when the chosen LCID differs from the running culture: the
                // user is warned, the system default LCID is set, and a system power state request
                // follows with the flags as written.
                if (initial_lcid != Thread.CurrentThread.CurrentCulture.LCID)
                {
                    MessageBox.Show(
                        AppConstants.LocaleNotSupportedMsgCE,
                        AppConstants.LocaleNotSupportedHeader,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation,
                        MessageBoxDefaultButton.Button1);
                        
                    RegionalSettings.SetSystemDefaultLCID(initial_lcid);
                    RegionalSettings.SetSystemPowerState(null, 0x00800000, 0x1000);
                }

                RegionalSettings.SetLoacleVariables(initial_lcid);

                #region Instrument and UIManager Initialization
                // Instrument and UIManager initialize on this thread while the splash pumps its
                // own loop. StartForm is handed to Instrument before the splash is closed.
                splashThread = new Thread(new ThreadStart(StartSplash));
                // Setup the splash thread and the owner form as the main thread
                splashThread.Start();
                Instrument.Initialize();
                UIManager uiManager = UIManager.Instance();
                uiManager.Initialize();
                Instrument.StartForm = uiManager.StartForm;
                CloseSplash();
                #endregion Instrument and UIManager Initialization

                Instrument.CheckCalibration();  // Check and process the calibration

                #region Sleep Initialization
                // Minutes of inactivity before sleep, read from the UserInterface section with 120
                // as the fallback, which gives a TimeSpan of 2 hours.
                int iSleepInterval = (int)Beltetro.LLC.Client.ConfigSettings.Application.GetValue("UserInterface", "sleepIntervalMinutes", 120);
                TimeSpan SleepInterval = new TimeSpan(0, iSleepInterval, 0);
                UIControls.Sleep.InactiveSpan = SleepInterval;
                UIControls.Sleep.StartTimer();
                #endregion

                // Main message loop
                Application.Run(uiManager.StartForm);

                //Save the configuration settings
                Beltetro.LLC.Client.ConfigSettings.Application.Save(true);
            }

            // Catch ALL Exceptions here. We'll get a stack trace with Source and Target File/Line#'s
            catch (Exception ex)
            {
                // Logs the stack trace, closes the splash if it is still open, then shows the full
                // exception text. The settings save in the try block is skipped on this path.
                log.Fatal("Fatal Exception: " + ex.StackTrace.ToString(), ex);
                CloseSplash();
                MessageBox.Show(ex.ToString(), "Software Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }

            // The mutex is released only if CreateMutex returned a handle. LogManager.Shutdown
            // comes last so that messages logged on either path are flushed.
            if ((Environment.OSVersion.Platform == PlatformID.WinCE) && (ourHandle != IntPtr.Zero))
                WinCE.ReleaseMutex(ourHandle);
            
            LogManager.Shutdown();
        }

        #endregion
    }
}
