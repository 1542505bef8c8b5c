using System;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using BrimerelFisher.Foundation.Auditing.CFRUtil;
using BrimerelFisher.Foundation.Auditing.FinSSClientLibrary;
using BrimerelFisher.Foundation.Auditing.FinSSClientLibrary.AuditRecords;
using BrimerelFisher.Foundation.Auditing.FinSSClientLibrary.Profiles;
using BrimerelFisher.Foundation.Configuration;
using System.Globalization;
using BrimerelFisher.Foundation.InstConfig.Properties;
using System.Collections.Specialized;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
using Mutex = NamedMutexStandIn.Mutex;
using MonoProcessStandIn;

namespace BrimerelFisher.Foundation.InstConfig
{
    public static class MainApp
    {
        // This m_Mutex is used to prevent multiple instances of InstConfig coexisting.  
        // This is a temporary patch to hope to resolve a problem when to concurrent instances of
        // InstConfig running can mess up the CFR records that get written to the database as
        // part of InstConfig's modifications to the registry.
        private static Mutex m_Mutex;

        // Instance of acquisition support tray executable
        private static string _acqSupportTrayExecutable = "BrimerelFisher.Foundation.AcqSupportTray.exe";

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main(string[] arguments)
        {

            // Remove devices which are configured but which does not
            // actually exist in the DataAccess.xml
            string[] allDevices       = ConfigInfo.GetAllDeviceNames();
            string[] configuredDevice = ConfigInfo.GetConfiguredDeviceNames();
            // Runs before any exit check, so stale keys are removed even when startup stops below.
            // Names must match exactly, case included.
            RemoveDevicesWhichAreNotInstalled(allDevices, configuredDevice);

            if (ConfigInfo.ExternalDataSystemConfigured)
            {
                MessageBox.Show(Resources.ErrorExternalConfigured, Resources.MainTitle);
                return;
            }

            // Make sure there is at least one device to configure
            if (allDevices.Length == 0)
            {
                MessageBox.Show(Resources.NoInstalledDevices, Resources.MainTitle);
                return;
            }

            // Must run before the first form or control is created; Windows Forms throws
            // InvalidOperationException once one exists.
            Application.SetCompatibleTextRenderingDefault(false);

            // Make sure this app. has a mutex
            CheckforMultipleInstances();

            // Check if Xcalibur is in use
            // Check if XConfigure is in use
            CheckForApplicationDependencies();

            //Check command line arguments
            StringDictionary _args = ParseCommandLine(arguments);

            //Do themes?
            if (!_args.ContainsKey("NoThemes"))
            {
                // StringDictionary keys ignore case, so /nothemes and -NOTHEMES also skip visual
                // styles.
                Application.EnableVisualStyles();
            }

            //Culture is set with /Culture:<something> command line
            if (_args.ContainsKey("Culture"))
            {
                // An unknown culture name throws and is ignored. Only resource lookups change, not
                // formatting, and messages already shown keep the original language.
                try
                {
                    CultureInfo _newCulture = new CultureInfo(_args["Culture"]);
                    Thread.CurrentThread.CurrentUICulture = _newCulture;
                }
                catch
                {
                }
            }
            
            // Make sure Xcalibur and the Devices directory exists        
            if (!ConfigInfo.IsInstalled)
            {
                MessageBox.Show(Resources.ErrXcalNotInstalled, Resources.MainTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

           
            CustomExceptionHandler handler = new CustomExceptionHandler();
            Application.ThreadException += new ThreadExceptionEventHandler(handler.OnThreadException);

            frmInstrumentConfiguration _mainApp = new frmInstrumentConfiguration();
            Application.Run(_mainApp);
            // Application.Run blocks until the main form closes, so drivers reload only
            // afterwards; earlier returns and Environment.Exit skip this.
            LoadAllDevices();
            if (m_Mutex != null)
            {
                m_Mutex.Close();
            }
        }

        /// <summary>
        /// RemoveConfiguredDeviceKey is called for each configured name absent from allDevices,
        /// once per occurrence.
        /// </summary>
        private static void RemoveDevicesWhichAreNotInstalled(string[] allDevices, string[] configuredDeviceNames)
        {
            bool found;
            foreach (string deviceName in configuredDeviceNames)
            {
                found = false;
                foreach (string installedDevice in allDevices)
                {
                    if (installedDevice == deviceName)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    frmInstrumentConfiguration.RemoveConfiguredDeviceKey(deviceName);
                }
            }
        }

        private static void LoadAllDevices()
        {
            DeviceLoader deviceLoader = new DeviceLoader();
            if (deviceLoader.LoadDevices() == false)
            {
                MessageBox.Show(Resources.ErrorLoadingDevices, Resources.MainTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            KillOrStartTheAcqTraySupportProgram(true);
        }

        /// <summary>
        /// Kill (if any) and/or restart the acquisition support tray program.
        /// </summary>
        public static void KillOrStartTheAcqTraySupportProgram(bool restartProgram)
        {
            string processName = "BrimerelFisher.Foundation.AcqSupportTray";
            
            // Is the support tray program currently running?
            Process[] existingProcesses = MonoProcess.GetProcessesByName(processName);
            foreach (Process proc in existingProcesses)
            {
                // Restarts from the running copy's full path; without one, the bare file name in
                // the field is used. With several copies, the last path wins.
                _acqSupportTrayExecutable = MonoProcess.GetMainModuleFileName(proc);
                proc.Kill();
                // Waits at most 5000 ms per process; one still alive after that is not reported.
                proc.WaitForExit(5000);
            }

            if (restartProgram)
            {
                // Attempt to relaunch the support tray program.
                string failReason = null;
                // Failures in the restart step become the shown reason instead of being thrown.
                try
                {
                    // Start the support tray process.
                    Process process = Process.Start(_acqSupportTrayExecutable);
                
                    // Wait for process to spin up and enter its message loop.
                    bool isIdle = MonoProcess.WaitForInputIdle(process, 5000);
                    if (!isIdle)
                    {
                        // Unsuccessful relaunch.
                        failReason = Resources.AcqSupportTrayTooLongToStart;
                    }
                }
                catch (Exception ex)
                {
                    failReason = ex.Message;
                }

                // Tell the user what happened.
                if (failReason != null)
                {
                    string message = Resources.ErrorRestartingAcqSupportTray + "\n\n" + _acqSupportTrayExecutable + "\n\n" + failReason;
                    MessageBox.Show(message, Resources.MainTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
         /// Parse the command line
         /// </summary>
         /// <param name="arguments"></param>
         /// <returns></returns>
         private static StringDictionary ParseCommandLine(string[] arguments)
         {
             // Example: /Culture:de-DE gives key Culture, value de-DE; -NoThemes gives NoThemes
             // with an empty value. Arguments under three characters are ignored.
             StringDictionary _dst = new StringDictionary();
             foreach (String arg in arguments)
             {
                 if (arg.Length > 2)
                 {
                     if ((arg[0] == '/') || (arg[0] == '-'))
                     {
                         int idx = arg.IndexOf(':');
                         // idx > 1 needs at least one name character before the colon; /:x falls
                         // through and becomes key :x.
                         if (idx > 1)
                         {
                             // Each switch may appear once: a repeat, in any letter case, makes
                             // StringDictionary.Add throw ArgumentException.
                             _dst.Add(arg.Substring(1, idx - 1), arg.Substring(idx + 1));
                         }
                         else
                         {
                             _dst.Add(arg.Substring(1), "");
                         }
                     }
                 }
             }
             return _dst;
         }

        /// <summary>
        ///Make sure only one instance is running
        /// </summary>
        private static void CheckforMultipleInstances()
        {
            bool _createdMutex;
            string _mutexNm = "{C5CBE2F2-A2A1-46b8-BB44-102BB9E92DE6}";
            // initiallyOwned is false, so only the name's existence marks a running copy; without
            // a Global\ prefix it is per session.
            m_Mutex = new Mutex(false, _mutexNm);
            _createdMutex = m_Mutex.WaitOne(0, false);

            // Did the mutex object get create
            if (!_createdMutex)
            {
                MessageBox.Show(Convert.ToString("You cannot have two instances of this application running.", Thread.CurrentThread.CurrentCulture),
                    Resources.MainTitle, MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                // Environment.Exit ends the process here, so no device reload or tray restart
                // follows.
                Environment.Exit(1);
            }
        }

        //<-- Safeguard onto InstrumentInterlock
        private static void CheckForApplicationDependencies()
        {
            // Loops until EnterInstrumentEditor returns true; Cancel ends the process with exit
            // code 1. Any exception inside ends the check and startup continues.
            bool _checkForXCalibur = true;
            try
            {
                while (_checkForXCalibur)
                {
                    if (InstrumentInterlock.EnterInstrumentEditor())
                    {
                        _checkForXCalibur = false;
                    }
                    else
                    {
                        string _xCaliburWindow = Resources.CloseOtherWindows;
                        _checkForXCalibur = (MessageBox.Show(_xCaliburWindow, Resources.MainTitle, MessageBoxButtons.RetryCancel,
                            MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1) == DialogResult.Retry);
                        if (!_checkForXCalibur)
                        {
                            Environment.Exit(1);
                        }
                    }
                }

            }
            catch 
            {
            }
        }
    }
}
