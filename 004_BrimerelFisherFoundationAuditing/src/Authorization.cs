/*
 * Decides whether a numbered operation may go ahead for the current user by passing the check to a
 * SecurityCheck object, and reads a per-user registry flag that decides whether that object shows
 * its own warnings. OperationAllowed is the entry point. It asks UseSecurityWarnings for the flag
 * and passes the result to IdCheckForUser. When the check fails and the security layer was told
 * not to warn, it shows its own message box, and for the run-application id it then ends the
 * process. The control helpers use the same gate as IdCheckForUser. Any exception in
 * OperationAllowed is logged and ends the process.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using BrimerelFisher.Foundation.Auditing.FinSSClientLibrary;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
using BrimerelFisher.Foundation.Configuration;
using System.Security.AccessControl;
using System.Security.Principal;

namespace BrimerelFisher.Foundation.Auditing.CRCValidation
{
    public class Authorization
    {
        // Specifies the application has permission to start
        private const int ID_RUN_APP_ALLOWED = 16638;

        //Specifies the select dataset is enabled
        const int IDD_DATASETLISTDLG = 10973;

        /// <summary>
        /// Starts true and is never changed in this class, so every gate below takes the
        /// SecurityCheck path; if it were false, the checks would answer true without asking and
        /// the registry would not be read.
        /// </summary>
        private bool isInstanceMethod = true;

        /// <summary>
        /// Returns true unless the SecurityCheck denies id 16638 or 10973; id 0 and any other id
        /// are allowed without asking it.
        /// </summary>
        [System.CLSCompliant(false)]
        public bool OperationAllowed(int id, bool showWarning, ref string baseKey, SecurityCheck secCheck,
                                    string eventType, string comment)
        {
            // Be default all privileges are allowed
            bool bAllow = true;

            try
            {
                // The security layer shows its own warnings only when the caller wants them and
                // the registry flag is non-zero; for example, showWarning true with the flag 0
                // gives false here, so a denial is reported by the message boxes below instead.
                bool bShowWarning = (showWarning && UseSecurityWarnings(baseKey));

                switch (id)
                {
                    // Always allow the generic view command
                    case 0:
                        bAllow = true;
                        break;
                    case ID_RUN_APP_ALLOWED:
                        bAllow = IdCheckForUser(id, bShowWarning, ref secCheck, eventType, comment);

                        if (!bAllow)
                        {
                            // The local message appears only when the caller wanted a warning that
                            // the security layer was told not to show, so a user never sees two
                            // warnings for one denial.
                            if (showWarning && !bShowWarning)
                            {
                                MessageBox.Show((Convert.ToString((Properties.Resources.SecurityCheckFailure), System.Threading.Thread.CurrentThread.CurrentCulture)), Convert.ToString("CRCValidation", System.Threading.Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                // A refused start ends the process with exit code 0, and no value
                                // is returned to the caller.
                                Environment.Exit(0);
                            }
                        }
                        break;
                    case IDD_DATASETLISTDLG:
                        // A denied dataset dialog only warns and returns false; unlike the
                        // run-application case, the process keeps running.
                        bAllow = IdCheckForUser(id, bShowWarning, ref secCheck, eventType, comment);

                        if (!bAllow)
                        {
                            if (showWarning && !bShowWarning)
                            {
                                MessageBox.Show((Convert.ToString((Properties.Resources.DataSetDialog),
                                         System.Threading.Thread.CurrentThread.CurrentCulture)),
                                         Convert.ToString("CRCValidation",
                                         System.Threading.Thread.CurrentThread.CurrentCulture),
                                         MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                        break;

                    // Any id not listed keeps the default of true and only writes a debug trace.
                    default:
                        if (bAllow == true)
                            System.Diagnostics.Debug.WriteLine("Authorization to Display Results-" + id);
                        else
                            System.Diagnostics.Debug.WriteLine("NO Authorization to Display Results- " + id);
                        break;

                }
            }
            catch (Exception ex)
            {
                //Write stack trace to log file
                CommonUtils.WriteToLogFile("OperationAllowed", ex.StackTrace);
                //Stop the application form running on an exception
                Environment.Exit(0);
            }

            // An exception exits the process before this point, so any value returned here comes
            // from the switch.
            return bAllow;
        }

        [System.CLSCompliant(false)]
        public bool IdCheckForUser(int id, bool showWarning, ref SecurityCheck secCheck,
                                   string eventType, string comment)
        {
            // With no SecurityCheck the operation is allowed, not denied.
            if (!isInstanceMethod || (null == secCheck))
            {
                return true;
            }
            // The id is cast to uint, so a negative id wraps to a large unsigned value; the second
            // argument is always 0.
            return secCheck.IsAllowed((uint)id, 0, eventType, comment, showWarning);
        }



        /// <summary>
        /// Reads the "Use Security Warnings" value under the user's base key and creates it as 0
        /// when it is absent, so the first run returns false and later runs return true for any
        /// non-zero int stored there.
        /// </summary>
        public bool UseSecurityWarnings(string szBaseKey)
        {
            RegistryKey regkey = Registry.CurrentUser;
            regkey = null;
            int nStatus = 0;

            // check as user
            if (isInstanceMethod)
            {
                // Write access is requested along with query access because a missing value is
                // created below.
                regkey = PlatformRegistry.GetCurrentUserRegistryKey((AuditingCurrentUserRegistryKey)CurrentUserRegistryKey.BaseKey, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.QueryValues | RegistryRights.SetValue);
            }

            if (regkey != null)
            {
                if (regkey.GetValue("Use Security Warnings") == null)
                {
                    regkey.SetValue("Use Security Warnings", nStatus);
                }
                else
                {
                    object value = regkey.GetValue("Use Security Warnings", nStatus);
                    // A value of another registry type, such as a string, is ignored and the
                    // result stays false.
                    if (value is int)
                        nStatus = (int)value;
                }
            }

            return Convert.ToBoolean(nStatus);
        }



        /// <summary>
        /// With no SecurityCheck a control counts as hidden; otherwise the answer comes from
        /// IsControlHidden with a fixed second argument of 0.
        /// </summary>
        [System.CLSCompliant(false)]
        public bool IsTheControlHidden(int id, ref SecurityCheck so)
        {
            if (!isInstanceMethod || (null == so))
            {
                return true;
            }

            return so.IsControlHidden((uint)id, 0);
        }

        /// <summary>
        /// Here true means restricted, so a missing SecurityCheck makes the control forbidden,
        /// while IdCheckForUser treats the same case as allowed.
        /// </summary>
        [System.CLSCompliant(false)]
        public bool IsTheControlForbidden(int id,ref SecurityCheck secCheck) 
        {
             if (!isInstanceMethod || (null == secCheck)) {
                return true;
            }
 
            return secCheck.IsForbidden((uint)id, 0);

        }

    };
}
