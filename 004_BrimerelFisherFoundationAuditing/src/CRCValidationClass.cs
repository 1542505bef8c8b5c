/*
 * Sets up an audited session when an instance is built. The constructor requires the database
 * service to be running, creates a SecurityCheck and logs a start event. It then asks
 * Authorization whether the user may run the application, gathers the session identity and
 * registers the session with the remote CFRUtility object. The code returned by that registration
 * decides whether compliance mode stays on, a connection warning is shown or the process ends.
 * GetAuditingCommonInfo later copies the session fields into audit records, and LogEvents writes
 * the matching stop event and drops the SecurityCheck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
using BrimerelFisher.Foundation.Auditing.CFRUtil;
using BrimerelFisher.Foundation.Auditing.FinSSClientLibrary;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;


namespace BrimerelFisher.Foundation.Auditing.CRCValidation
{
    public class CRCValidationClass
    {
        /// <summary>
        /// Outcome of comparing a file on disc with its database record; UnknownStatus is 0 and the
        /// rest follow as 1 to 4 in declaration order, which matters wherever these values are
        /// stored as integers.
        /// </summary>
        public enum CRCStatus
        {
            UnknownStatus = 0,
            NotInDatabase,
            NotOnDisc,
            CRCMatch,
            CRCDoesNotMatch
        }
        // Specifies the application has permission to start
        private const int ID_RUN_APP_ALLOWED = 16638;

        /// <summary>
        /// Created only when the first service check in the constructor succeeds; the session
        /// registration later runs on this instance.
        /// </summary>
        private CFRUtility remoteObject;             // Remote object used at client side to activate execution of templates operation.
 
        private BrimerelFisher.Foundation.Auditing.FinSSClientLibrary.SecurityCheck m_pSecurity = null;

        //When this is false the application should terminated
        private bool isServiceUp;

        /// <summary>
        /// Set true when the service is found and false just before the exits on failure; early
        /// returns from the constructor leave it unchanged.
        /// </summary>
        public bool ServiceUp
        {
            get { return isServiceUp;}
            set { isServiceUp = value;}
        }


        #region Public Methods and Properties


        /// <summary>
        /// The setter replaces the SecurityCheck used by LogEvents and GetSessionInfo; assigning
        /// null makes both skip their security calls.
        /// </summary>
        [System.CLSCompliant(false)]
        public BrimerelFisher.Foundation.Auditing.FinSSClientLibrary.SecurityCheck Security
        {
            get { return m_pSecurity; }
            set { m_pSecurity = value; }
        }

        /// <summary>
        /// Filled by SetArrayStructureUI; ArrayStructureUI returns this same list, so a caller
        /// holding it sees later replacements.
        /// </summary>
        private System.Collections.ArrayList arr_STT_UI = new System.Collections.ArrayList();




 
        private string m_sLogonName = string.Empty;
        private string m_sFullName = string.Empty;
        private string m_sWorkstationName = string.Empty;
        private string m_sApplicationName = string.Empty;
        private string m_sDatasetName = string.Empty;

        /// <summary>
        /// Defaults to false and stays false if the constructor returns on a refused start; it is
        /// set true after authorization and set back to false when the service reports no
        /// configuration.
        /// </summary>
        private bool m_bCFR21_PART_11;

        /// <summary>
        /// Holds the executable's file name without extension; both AppName and BaseKey return it.
        /// </summary>
        private string m_szBaseKey = string.Empty;

        public CRCValidationClass()
        {
            // Checked first; without the service the process exits with code 1 before any
            // SecurityCheck is created.
            if (CFRUtility.IsServiceRunning("DaltelixDatabaseService", true))
            {
                remoteObject = new CFRUtility();
                isServiceUp = true;
            }
            else
            {
                MessageBox.Show((Convert.ToString(("The application has failed to create an instance of the compliance database service.\r\n It will be shut down to comply with 21 CFR Part 11 requirements.\n Please contact your system administrator for possible configuration or network errors."),
                                System.Threading.Thread.CurrentThread.CurrentCulture)),
                                Convert.ToString("CRCValidation",
                                System.Threading.Thread.CurrentThread.CurrentCulture),
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                //Shutdown the application immediately
                Environment.Exit(1);
            }

            //Audit app start
            string sBaseKey = AppName();

            Authorization authority = new Authorization();

            // Has the security instance been successfully created?
            m_pSecurity = new SecurityCheck();
            if (null == m_pSecurity)
            {
                MessageBox.Show((Convert.ToString(("The application is unable to create a secure instance.\r\n It will be shut down to comply with 21 CFR Part 11 requirements.\r\n Please contact your system administrator for possible configuration or network errors."),
                                System.Threading.Thread.CurrentThread.CurrentCulture)),
                                 Convert.ToString("CRCValidation",
                                 System.Threading.Thread.CurrentThread.CurrentCulture),
                                 MessageBoxButtons.OK, MessageBoxIcon.Warning);
                isServiceUp = false;
                //Shutdown the application immediately
                Environment.Exit(1);
            }

            // For example, a process started from "CRCValidation.exe" gives "CRCValidation".
            m_szBaseKey = System.IO.Path.GetFileNameWithoutExtension(System.Diagnostics.Process.GetCurrentProcess()
                .MainModule.ModuleName);

            // Under the Visual Studio hosting process the module name contains "vshost", as in
            // "CRCValidation.vshost", so the key is forced back to the plain name.
            if (m_szBaseKey.Contains("vshost"))
                m_szBaseKey = "CRCValidation";
            // Read again because the earlier call ran before m_szBaseKey was set and returned an
            // empty string.
            sBaseKey = AppName();
            
            m_sApplicationName = "CRCValidation";
            

            // The start event is logged before authorization, so a refused user still leaves an
            // "Application started" record.
            m_pSecurity.LogSystemEvent(m_sApplicationName, "Application started",
                                       string.Empty, string.Empty);

            string comment = string.Empty;

            //Check to see that the user has been allowed to run the application
            if (!authority.OperationAllowed(ID_RUN_APP_ALLOWED, true, ref sBaseKey,
                                            m_pSecurity, "Authorize Application", comment))
            {
                // Log application end out
                if (m_pSecurity != null)
                {
                    // The return is reached only when the security layer showed its own warning;
                    // otherwise OperationAllowed has already exited the process. Session fields
                    // stay empty, IsCFR stays false, and LogEvents later does nothing.
                    m_pSecurity = null;
                }
                return;
            }

            // Runs only after the user is authorized, while m_pSecurity is set, so the user names
            // can come from SecurityCheck.
            GetSessionInfo();
            m_bCFR21_PART_11 = true;
            object nError=new object();
            //1. Lets check to see whether the services installed or 2. the DLL class file has been successfully registered

            if (CFRUtility.IsServiceRunning("DaltelixDatabaseService", true))
            {
                // Impersonating a zero token reverts the thread to the process identity for the
                // remote call, and Undo restores the caller's identity afterwards.
                WindowsImpersonationContext wic = WindowsIdentity.Impersonate(new IntPtr(0));
                nError = remoteObject.RegisterAppSession(m_sWorkstationName, m_sLogonName, m_sFullName,
                                                       m_sApplicationName);
                wic.Undo();
            }
            else
            {
                MessageBox.Show((Convert.ToString("Service is not running", 
                                 System.Threading.Thread.CurrentThread.CurrentCulture)), 
                                 Convert.ToString("CRCValidation",
                                 System.Threading.Thread.CurrentThread.CurrentCulture), 
                                 MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }


            // The result is compared through its text, so any object whose string form is an
            // integer works. A result of 0 skips every branch, and non-numeric text throws
            // FormatException out of the constructor.
            if (Convert.ToInt32(nError.ToString(), System.Threading.Thread.CurrentThread.CurrentCulture) != 0)
            {
                // A non-zero code that matches none of the three declared values falls through,
                // and the constructor ends normally with IsCFR still true.
                if (Convert.ToInt32(nError.ToString(), System.Threading.Thread.CurrentThread.CurrentCulture) ==
                    BrimerelFisher.Foundation.Auditing.CFRDBResources.CFRDBDeclarations.DatabaseServiceNoConfiguration)
                {
                    // With no configuration, compliance mode is turned off but the application
                    // keeps running.
                    m_bCFR21_PART_11 = false;
                    return;
                }
                else if (Convert.ToInt32(nError.ToString(), System.Threading.Thread.CurrentThread.CurrentCulture) ==
                    BrimerelFisher.Foundation.Auditing.CFRDBResources.CFRDBDeclarations.DatabaseServiceConfigOrConnectionError)
                {
                    // On a connection error, compliance mode stays on and the application keeps
                    // running.
                    MessageBox.Show((Convert.ToString(("The application has failed to connect to the compliance database.\n It will continue to run and the audit information will be buffered and then logged into the audit database once the connection has been reestablished.\n If this error come up frequently please contact your system administrator for possible configuration or network errors"),
                                     System.Threading.Thread.CurrentThread.CurrentCulture)), 
                                     Convert.ToString("CRCValidaton",
                                     System.Threading.Thread.CurrentThread.CurrentCulture), 
                                     MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                else if (Convert.ToInt32(nError.ToString(), System.Threading.Thread.CurrentThread.CurrentCulture) ==
                    BrimerelFisher.Foundation.Auditing.CFRDBResources.CFRDBDeclarations.DatabaseServiceGeneralError)
                {
                    // As the message says, the application is shut down after this branch.
                    MessageBox.Show((Convert.ToString(("The application has failed to connect to the compliance database.\n It will be shut down to comply with 21 CFR Part 11 requirements.\n Please contact your system administrator for possible network errors."),
                                     System.Threading.Thread.CurrentThread.CurrentCulture)), 
                                     Convert.ToString("CRCValidaton",
                                     System.Threading.Thread.CurrentThread.CurrentCulture), 
                                     MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    isServiceUp = false;
                    //Shutdown the application immediately
                    Environment.Exit(1);
                }
            }

        }

        /// <summary>
        /// Writes the stop event under the process identity and then clears m_pSecurity, so a
        /// second call writes nothing and Security and SecurityObject then return null.
        /// </summary>
        public void LogEvents()
        {
            if (m_pSecurity != null)
            {
                WindowsImpersonationContext wic = WindowsIdentity.Impersonate(new IntPtr(0));
                m_pSecurity.LogSystemEvent(m_sApplicationName, "Application stopped", string.Empty,
                                           string.Empty);
                wic.Undo();
                m_pSecurity = null;
            }
        }


        public System.Collections.ArrayList ArrayStructureUI
        {
            get { return arr_STT_UI; }
        }

        /// <summary>
        /// Because the list is cleared before AddRange, passing the list from ArrayStructureUI
        /// itself leaves it empty, and passing null throws after the clear.
        /// </summary>
        public void SetArrayStructureUI(System.Collections.ArrayList item)
        {
            ArrayStructureUI.Clear();
            ArrayStructureUI.AddRange(item);
        }

        public string LogOnName
        {
            get { return m_sLogonName; }
            set { m_sLogonName = value; }
        }

        public string FullName
        {
            get { return m_sFullName; }
            set { m_sFullName = value; }
        }

        public string WorkstationName
        {
            get { return m_sWorkstationName; }
            set { m_sWorkstationName = value; }
        }

        public string ApplicationName
        {
            get { return m_sApplicationName; }
            set { this.m_sApplicationName = value; }
        }

        public bool IsCFR
        {
            get { return m_bCFR21_PART_11; }
            set { m_bCFR21_PART_11 = value; }
        }
        //Returns the appname base key across the app

        public string AppName()
        {
            return m_szBaseKey;
        }
        public string DataSetName
        {
            get { return m_sDatasetName; }
            set { m_sDatasetName = value; }
        }

        public string BaseKey
        {
            get { return m_szBaseKey; }
            set { m_szBaseKey = value; }
        }
        [System.CLSCompliant(false)]
        public SecurityCheck SecurityObject()
        {
            return m_pSecurity;
        }


        /// <summary>
        /// A null record is left as it is. The identity fields are empty if the constructor
        /// returned before GetSessionInfo ran. ApplicationName takes the module file name with its
        /// extension, such as "CRCValidation.exe", unlike m_sApplicationName, and every field
        /// without a value gets "NA".
        /// </summary>
        public void GetAuditingCommonInfo(ref DBHistoryRecord historyRecord)
        {
            if (null != historyRecord)
            {
                historyRecord.DateTime = System.DateTime.Now; ;
                historyRecord.ComputerName = m_sWorkstationName;
                historyRecord.UserName = m_sLogonName;
                historyRecord.UserFullName = m_sFullName;
                //Set this to cause compatibility with the Compliance configuration
                historyRecord.ApplicationName = Process.GetCurrentProcess().MainModule.ModuleName;
                historyRecord.DataSetName = "NA";
                historyRecord.FileName = "NA";
                historyRecord.FilePath = "NA";
                historyRecord.InstanceName = "NA";
                historyRecord.OldRow = "NA";
                historyRecord.NewRow = "NA";
                historyRecord.ChangeType = "NA";
                historyRecord.ItemChanged = "NA";
                historyRecord.OldValue = "NA";
                historyRecord.NewValue = "NA";
                historyRecord.UserData1 = "CCRCValidationDlg";
                historyRecord.UserData2 = "NA";
                historyRecord.UserData3 = "NA";
                historyRecord.UserData4 = "NA";
                historyRecord.UserData5 = "NA";
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Clears the session fields and refills them: the workstation from the machine name, and
        /// the user and full names from SecurityCheck only while m_pSecurity is set. An empty logon
        /// name falls back to the environment user name; the full name has no fallback and can stay
        /// empty.
        /// </summary>
        public void GetSessionInfo()
        {
          

            //Reset the values to empty strings

            m_sLogonName = string.Empty;
            m_sFullName = string.Empty;
            m_sWorkstationName = string.Empty;
            m_sApplicationName = string.Empty;

            //set-up logon info
            m_sWorkstationName = System.Environment.MachineName;

            if (m_pSecurity != null)
            {
                m_sLogonName = SecurityCheck.UserName();
                m_sFullName = SecurityCheck.FullName();
            }

            if(string.IsNullOrEmpty(m_sLogonName))
               m_sLogonName = System.Environment.UserName;
            
            m_sApplicationName = "CRCValidation";

        }
        #endregion

        /// <summary>
        /// Written only by FindOther, so it reads false until that has run.
        /// </summary>
        public bool SingleInst
        {
            get { return m_hSingleInst; }
            set { m_hSingleInst = value; }
        }

        private bool m_hSingleInst = false;

        /// <summary>
        /// Looks up processes named "CRCValidation". When exactly one is found it is killed and
        /// m_hSingleInst becomes true; with none or several, for example two, nothing is killed and
        /// the flag becomes false.
        /// </summary>
        private bool FindOther()
        {
            string curName = "CRCValidation";

            Process[] myProcess = Process.GetProcessesByName(curName);
            if (myProcess.Length != 1)
            {
                m_hSingleInst = false;
                return false;
            }
            else
            {
                m_hSingleInst = true;
                myProcess[0].Kill();
                return true;
            }
        }


    }
}
