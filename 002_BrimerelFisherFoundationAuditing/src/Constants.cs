/*
 * Holds the shared text constants of the authorization manager: settings section names, log and
 * audit messages, file names and dialog filters, help page paths and a few small codes. It also
 * has four static fields that are worked out once, when the class is first used. None of it has
 * behavior; the values only matter where other code compares against them or joins them together.
 */
using System;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
using System.IO;
using Microsoft.Win32;

namespace BrimerelFisher.Foundation.Auditing.XcalUserManager
{
    public class Constants
    {
        #region Public members

        #region Constants

        /// <summary>
        /// A verbatim string holding one backslash, used to join path parts.
        /// </summary>
        public const string Separator = @"\";
        public const string EmptyString = "";
        public const string Security = "Security";
        public const string CopyRight = "Copyright © Contoso Corporation";
        public const string System = "System";
        public const string ApplicationSatrted = "Application started";
        public const string TrueName = "True Name";
        public const string SetToAllApps = "all apps";
        public const string SetAllPermissions = "Set all permissions";
        public const string CurrentUserSign = "Current User Must Sign";
        public const string No = "NO";
        public const string Yes = "Yes";
        public const string SignatureListMemberShip = "Signature List membership for ";
        public const string AddGroup = "Added group";
        public const string RemovedGroup = "Removed Group";
        public const string VariousStates = "Various States";
        public const string changedPrivategrp = "Changed private group status";
        public const string ChangedDomain = "Changed domain/workstation group status";
        public const string GroupStatus = "Group status";
        public const string NonSecure = "Non-secure";
        public const string Secure = "Secure";
        /// <summary>
        /// These codes are kept as one-character strings, so they must be compared as text, not as
        /// numbers.
        /// </summary>
        public const string Comment = "1";
        public const string CurrentUserMustSign = "4";
        public const string Hidden = "2";
        public const string CurrentUserWithComments = "5";
        /// <summary>
        /// NodeSeparator and ValueSeparator are single characters, so text can be split on them
        /// with string.Split.
        /// </summary>
        public const string NodeSeparator = ":";
        public const string ValueSeparator = ",";

        public const string Authorization = "Authorization";
        public const string ApplicationName = "Authorization Manager";
        public const string PrivateGroups = "Private Group Members";
        public const string Signatures = "Signature Groups";
        public const string GlobalFlags = "Global Flags";
        public const string Translations = "Translations";
        public const string WorkBookPaths = "WorkBook Paths";
        public const string SecureTemplatePath = "Secure Template Path";
        public const string DefinedComments = "Defined Comments";
        public const string UserPredefinedComments = "Use Predefined Comments";
        public const string PrimaryDomainController = "Primary Domain Controller";
        public const string PrivateMode = "Private Groups";
        
        /// <summary>
        /// Static initializers run in the order they are written, so PlatformInstallationPath is
        /// set before AuditViewerPath reads it. If AuditViewerPath were moved above it, the join
        /// would see null and give just "\Audit_Viewer.exe".
        /// </summary>
        public static string PlatformInstallationPath = CommonUtils.GetPlatformPath;
        /// <summary>
        /// Read once when the type is set up, so it keeps the account that first touched this
        /// class. The field is not readonly and can be overwritten.
        /// </summary>
        public static string userName = Environment.UserName;
        public static string HelpFilePath = CommonUtils.GetPlatformHelpFilePath;
        /// <summary>
        /// Worked out only once; a later change to PlatformInstallationPath does not update it.
        /// </summary>
        public static string AuditViewerPath = PlatformInstallationPath + @"\Audit_Viewer.exe";

        // xcal security files names
        public const string SecuritySettingsFile = "xcal.outi";
        public const string PrintFileName = "Permission.log";
        public const string programs = "programs";
        //default path to Security folder
        public const string DefaultPath = @"c:\xcalibur\system\security\";
        /// <summary>
        /// Upper case, so these differ from the "True"/"False" that bool.ToString gives; an
        /// ordinal, case-sensitive comparison between the two would fail.
        /// </summary>
        public const string True = "TRUE";
        public const string False = "FALSE";

        public const string EpermFile = "permissions.eperm";
        public const string ExportPermissionFile = "Export permissions file";
        public const string ImportPermissionFile = "Import permissions file";
        /// <summary>
        /// Written in file-dialog filter form: a description, a pipe, then the wildcard pattern.
        /// </summary>
        public const string ImportpermissionFilter = "Exported Permissions |*.eperm";
        public const string NewSecurityFile = "xcalnew.outi";

        public const string ChangePrivateGroupsLable = "Edit user list of private group";

        // ListViewItem names for Pemission Bit calculation
        public const string Disallowed = "DisAllowed";
        public const string SignatureList = "Signature List";
        public const string SuperVisorPassWord = "Supervisor Password";
        public const string Password = "Password";
        public const string Allowed = "Allowed";


        /// <summary>
        /// Paths are relative to the help file location; the text after '#' picks an anchor within
        /// the page.
        /// </summary>
        public const string AuthorizationPage = "/XCAL_Admin_Users_C5.50.1.htm#1075181";
        public const string ChooseSecureGroupPage = "/XCAL_Admin_Users_C5.50.9.htm";

    

        public const string CommentListPage = "/XCAL_Admin_Users_C5.50.11.htm#1075534";

        public const string PrivateGroupDialogPage = "/XCAL_Admin_Reference.63.48.htm";
        public const string NewCommentPage = "/XCAL_Admin_Reference.63.51.htm";
        public const string UserInGroupPage = "/XCAL_Admin_Reference.63.50.htm";

        /// <summary>
        /// Each value is wrapped in escaped quotes, so a value with spaces stays one argument when
        /// passed on a command line.
        /// </summary>
        public const string Aruguments = "\"/App \" \"Authorization Manager\"";
        #endregion Constants
        #endregion Public members

        #region Constants

        public const string DataBaseServiceName = "DaltelixDatabaseService";
        public const string ApplicationStopped = "Application stopped";
        /// <summary>
        /// Same text as SecureTemplatePath, so either name reaches the same settings section.
        /// </summary>
        public const string SecureTemplateFolderSectionName = "Secure Template Path";

        /// <summary>
        /// Upper-case mode tags, kept apart from the lower-case display texts above.
        /// </summary>
        public const string Add = "ADD";
        public const string Edit = "EDIT";
        public const string privateGroupName = "Xcal users";
        #endregion Constants
    }
}
