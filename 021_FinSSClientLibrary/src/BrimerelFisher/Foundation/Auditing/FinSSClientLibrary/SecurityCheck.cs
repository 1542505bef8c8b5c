/*
 * Decides, for each packed feature ID, whether the logged-on user may go ahead, and collects the
 * password, supervisor approval or group signatures that the configured permission demands,
 * writing every outcome to an audit trail. Construction first works out the application name. It
 * then reads that application's permission settings into an array of PermissionList entries and
 * the shared ExtraData state, and registers the session with a CFRUtility object. Later calls to
 * IsAllowed set m_nID, find the matching entry and hand off to a handler for its permission type.
 * The handlers run credential dialogs that authenticate through FinSSClient, allow three tries,
 * and record each accepted signer in ExtraData for SignatureRecord and the list methods. Failures
 * and suppressed messages are appended to a log file under the common application data folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Auditing.FinSSClientLibForm;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.CFRUtil;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
using BrimerelFisher.Foundation.NativeMethods.Win32;


namespace BrimerelFisher.Foundation.Auditing.FinSSClientLibrary
{
    public class SecurityCheck
    {
		// Private const strings
        #region [ const strings ]

		/// <summary>
        /// The m_cs disallowed.
        /// </summary>
        private const string m_csDisallowed = "Disallowed";

		/// <summary>
        /// The m_cs allowed.
        /// </summary>
        private const string m_csAllowed = "Allowed";

		/// <summary>
        /// The m_cs accepted.
        /// </summary>
        private const string m_csAccepted = "Accepted";

		/// <summary>
        /// The m_cs rejected.
        /// </summary>
        private const string m_csRejected = "Rejected";

		/// <summary>
        /// The m_super nam evisor accepted.
        /// </summary>
        private const string m_superNamevisorAccepted = "Supervisor accepted";

		/// <summary>
        /// The m_super nam evisor rejected.
        /// </summary>
        private const string m_superNamevisorRejected = "Supervisor rejected";

		/// <summary>
        /// The m_cs action.
        /// </summary>
        private const string m_csAction = "Denied";

		/// <summary>
        /// The m_values cannot be null.
        /// </summary>
        private const string m_valuesCannotBeNull = "values Cannot be null";

		/// <summary>
        /// The m_ register app session.
        /// </summary>
        private const string m_RegisterAppSession = "RegisterAppSession";

		/// <summary>
        /// The m_errorinvoking register app sessionmethod.
        /// </summary>
        private const string m_errorinvokingRegisterAppSessionmethod = "Error invoking RegisterAppSession method.";

		/// <summary>
        /// The m__supervisorpermission.
        /// </summary>
        private const string m_Supervisorpermission = "Supervisor permission : ";

		/// <summary>
        /// The m__supervisornotauthorized.
        /// </summary>
        private const string m_Supervisornotauthorized = "Supervisor not authorized";

		/// <summary>
        /// The m__logonfailure_ unknownusernameorbadpassword.
        /// </summary>
        private const string m_LogonfailureUnknownusernameorbadpassword = "Logon failure : Unknown username or bad password";

		/// <summary>
        /// The m__ you have.
        /// </summary>
        private const string m_Youhave = "You have ";

		/// <summary>
        /// The m__ moretries.
        /// </summary>
        private const string m_moretries = " more tries.";

		/// <summary>
        /// The m__ xcalibur security.
        /// </summary>
        private const string m_XcaliburSecurity = "Xcalibur Security : ";

		/// <summary>
        /// The m_comments.
        /// </summary>
        private const string m_Comments = "Comments";

		/// <summary>
        /// The m__ administrator.
        /// </summary>
        private const string m_Administrator = "Administrator";

		/// <summary>
        /// The m__ admin.
        /// </summary>
        private const string m_Admin = "Admin";

		/// <summary>
        /// The m_denied.
        /// </summary>
        private const string m_denied = "Denied";

		/// <summary>
        /// The m__run application_ operator use allowed.
        /// </summary>
        private const string m_RunApplicationOperatorUseAllowed = "Run Application | Operator Use Allowed";

		/// <summary>
        /// The m__current user signature accepted.
        /// </summary>
        private const string m_Currentusersignatureaccepted = "Current user signature accepted";

		/// <summary>
        /// The m__current user signature denied.
        /// </summary>
        private const string m_Currentusersignaturedenied = "Current user signature denied";

		/// <summary>
        /// The m__ successful.
        /// </summary>
        private const string m_Successful = "Successful";

		/// <summary>
        /// The m__ usernameorcomputernotfound.
        /// </summary>
        private const string m_Usernameorcomputernotfound = "Username or computer not found";

		/// <summary>
        /// The m__ net user get local groups security exception.
        /// </summary>
        private const string m_NetUserGetLocalGroupsSecurityException = "NetUserGetLocalGroupsSecurityException";

		/// <summary>
        /// The m_requires password sentence.
        /// </summary>
        private const string m_requiresPasswordSentence = "Although Windows allows user accounts to be created without a password, Xcalibur applications requires one. You cannot use an account created without a password for security validation.";

		/// <summary>
        /// The m_ meant for testing.
        /// </summary>
        private const string m_MeantForTesting = "Meant For Testing";

		/// <summary>
        /// The m__ of.
        /// </summary>
        private const string m_of = " of ";
		
		/// <summary>
        /// The m__is notamemberof.
        /// </summary>
        private const string m_isnotamemberof = " is not a member of ";

		/// <summary>
        /// The m_ signature.
        /// </summary>
        private const string m_Signature = "Signature ";

		/// <summary>
        /// The m_lc denied.
        /// </summary>
        private const string m_lcDenied = " denied";

		/// <summary>
        /// The m_lcaccepted.
        /// </summary>
        private const string m_lcaccepted = " accepted";

		/// <summary>
        /// The m__thisisnottheloggedinuser.
        /// </summary>
        private const string m_Thisisnottheloggedinuser = "This is not the logged in user.\n";

		/// <summary>
        /// The m__isnotasupervisorandisnotauthorizedtopermitthisaction.
        /// </summary>
        private const string m_isnotasupervisorandisnotauthorizedtopermitthisaction = " is not a supervisor and is not authorized to permit this action";

		/// <summary>
        /// The m_use predefined comments.
        /// </summary>
        private const string m_UsePredefinedComments = "Use Predefined Comments";

		/// <summary>
        /// The m__target invocation exception.
        /// </summary>
        private const string m_TargetInvocationException = " TargetInvocationException";

		/// <summary>
        /// The m__guest.
        /// </summary>
        private const string m_Guest = "Guest";
		
		/// <summary>
        /// The m__dot.
        /// </summary>
		private const string m_periodSeparator = ".";

		/// <summary>
        /// The m__crlf.
        /// </summary>
		private const string m_crlf = "\r\n";

		/// <summary>
        /// The m__daltelix xcalibur registry location.
        /// </summary>
		private const string m_DaltelixXcaliburRegistryLocation = @"SOFTWARE\Daltelix\Xcalibur\Global";

		/// <summary>
        /// The m__xcalibur path.
        /// </summary>
		private const string m_XcaliburPath = "Xcalibur Path";

		/// <summary>
        /// The m__start xcalibur path.
        /// </summary>
		private const string m_StartXcaliburPath = @"C:\Xcalibur";

		/// <summary>
        /// The m__system directory.
        /// </summary>
		private const string m_systemDirectory = @"\System\";

		/// <summary>
        /// The m__ one colon.
        /// </summary>
		private const string m_oneColon = " : ";
		
		/// <summary>
        /// The m_cs outi relative path.
        /// </summary>
		private const string m_csOutiRelativePath = "\\xcal.outi";

		/// <summary>
        /// The m__ twocolons.
        /// </summary>
		private const string m_twoColons = " :: ";
		
		/// <summary>
        /// The m__eoln.
        /// </summary>
		private const string m_eoln = "\n";

		/// <summary>
        /// The m__app labsdomain users.
        /// </summary>
		private const string m_OBVERELDomainUsers = @"OBVEREL\Domain Users";

		/// <summary>
        /// The m_ ntlm.
        /// </summary>
		private const string m_NTLM = "NTLM";

		/// <summary>
        /// The m__net user get local groups.
        /// </summary>
		private const string m_NetUserGetLocalGroups = "NetUserGetLocalGroups";

		/// <summary>
        /// The m__net user get groups.
        /// </summary>
		private const string m_NetUserGetGroups = "NetUserGetGroups";

		/// <summary>
        /// The m__in parenthesis.
        /// </summary>
		private const string m_inParenthesis = "( ";

		/// <summary>
        /// The m__out parenthesis.
        /// </summary>
		private const string m_outParenthesis = " )";

		/// <summary>
        /// The m__one space.
        /// </summary>
		private const string m_oneSpace = " ";

		/// <summary>
        /// The m__initialize named parameter list.
        /// </summary>
		private const string m_InitializeNamedParameterList = "InitializeNamedParameterList";

		/// <summary>
        /// The m__slash.
        /// </summary>
		private const string m_slash = @"\";

		/// <summary>
        /// The m_private group members.
        /// </summary>
		private const string m_PrivateGroupMembers = "Private Group Members";

		/// <summary>
        /// The m__private slash.
        /// </summary>
		private const string m_privateSlash = @"private\";

		/// <summary>
        /// The m__semicolon.
        /// </summary>
		private const string m_semicolon = ";";

		/// <summary>
        /// The m_authorization.
        /// </summary>
		private const string m_Authorization = "Authorization";

		/// <summary>
        /// The m_ private.
        /// </summary>
		private const string m_private = "private";

		/// <summary>
        /// The m_signature groups.
        /// </summary>
		private const string m_SignatureGroups = "Signature Groups";

		/// <summary>
        /// The m_ work book paths.
        /// </summary>
		private const string m_WorkBookPaths = "WorkBook Paths";

		/// <summary>
        /// The m_ global flags.
        /// </summary>
		private const string m_GlobalFlags = "Global Flags";

		/// <summary>
        /// The m_ true.
        /// </summary>
		private const string m_TRUE = "TRUE";

		/// <summary>
        /// The m__defined comments.
        /// </summary>
		private const string m_DefinedComments = "Defined Comments";

		/// <summary>
        /// The m__ translations.
        /// </summary>
		private const string m_Translations = "Translations";

		/// <summary>
        /// The m__ system.
        /// </summary>
		private const string m_System = "System";

		/// <summary>
        /// The m__ primary domain controller.
        /// </summary>
		private const string m_PrimaryDomainController = "Primary Domain Controller";

		/// <summary>
        /// The m__ private groups.
        /// </summary>
		private const string m_PrivateGroups = "Private Groups";

		/// <summary>
        /// The m__ log system event.
        /// </summary>
		private const string m_LogSystemEvent = "LoSystemEvent";

		/// <summary>
        /// The m__ list users in group.
        /// </summary>
		private const string m_ListUsersInGroup = "ListUsersInGroup";

		/// <summary>
        /// The m__ c security check.
        /// </summary>
		private const string m_CSecurityCheck = "CSecurityCheck";

		/// <summary>
        /// The m__ add audit entry.
        /// </summary>
		private const string m_AddAuditEntry = "AddAuditEntry";

		/// <summary>
        /// The m_vshost
        /// </summary>
		private const string m_vshost = "vshost";

		/// <summary>
        /// The authorization log file name.
        /// </summary>
		private const string _authorizationLogFileName = "Authorization.log";

        #endregion

		#region module declarations

		/// <summary>
		/// Number of named global flags that IsGlobalFlagSet scans. The position i at which a name
		/// is found selects bit i of m_nGlobalBitfield.
		/// </summary>
		private const int m_GlobalBools = 10;
		/// <summary>
		/// Attempt limit shared by every credential loop. IsOutOfTries treats a count above
		/// m_MaxTries - 1 as exhausted, so the third failed attempt ends a loop.
		/// </summary>
		private const int m_MaxTries = 3;

		/// <summary>
		/// Global flag bits filled by position from the Global Flags section of the outi file. Bit
		/// n is set when the n-th key's first value is exactly TRUE.
		/// </summary>
		private ulong m_nGlobalBitfield = 0;

		/// <summary>
		/// Settings folder that IsAllowed uses to locate the outi file. It is loaded from
		/// CommonUtils on the first check and reused afterwards.
		/// </summary>
		private string m_strXCalPath = null;

		#endregion
		
		/// <summary>
        /// Registers the app session.
        /// </summary>
        /// <exception cref="System.Runtime.InteropServices.COMException">Error invoking RegisterAppSession method.</exception>
        private void RegisterAppSession()
		{
			// Runs after InitializePermissionList. That call sets m_userName and, through
			// GetCurrentApp, fills m_appName, so registering earlier would send empty names.
			try
			{
				// The created CFRUtility stays in remoteObject. LogSystemEvent and AddAuditEntry
				// later reuse it as their audit sink when the application supplies no utility of
				// its own.
				remoteObject = new CFRUtility();
				if (remoteObject != null)
				{
					// Impersonate(IntPtr.Zero) makes the thread act as the process identity for
					// the remote call. Undo afterwards restores whatever impersonation was active
					// before.
					WindowsImpersonationContext wic = WindowsIdentity.Impersonate(IntPtr.Zero);
					string machineName = Environment.MachineName;
					string fullName = Secur32.GetCurrentUserFullName();
					remoteObject.RegisterAppSession(machineName, m_userName,
							fullName, m_appName);
					wic.Undo();
				}
			}
            catch (Exception ex)
            {
				// Any failure, including construction of CFRUtility, is appended to the log file
				// and rethrown as a COMException. Because Initialization calls this, both
				// constructors throw when session registration fails.
				LogErrors(m_RegisterAppSession, m_twoColons + ex.Message + m_eoln + ex.StackTrace);
                throw new COMException(Convert.ToString(m_errorinvokingRegisterAppSessionmethod, System.Threading.Thread.CurrentThread.CurrentCulture));
            }
        }

		/// <summary>
        /// Gets or sets the supervisor password permission list.
        /// </summary>
        public PermissionList[] SupervisorPasswordPermissionList
		{
			// Replacing this array changes what every later lookup reads: IsForbidden, the control
			// checks and IsAllowed all use m_psplPermission. A null value makes IsForbidden and
			// ControlledFeatures throw NullReferenceException, while IsAllowed and the control
			// checks treat null as no restrictions.
			get { return m_psplPermission; }
			set { m_psplPermission = value;}
		}

		/// <summary>
		/// Sets the supervisor password permission list.
		/// </summary>
		/// <param name="item">The item.</param>
		public void SetSupervisorPasswordPermissionList(PermissionList[] item)
		{
			SupervisorPasswordPermissionList = item;
		}

		/// <summary>
		/// Created in Initialization. Its GetErrorText supplies the first line of the retry
		/// messages shown after a failed authentication.
		/// </summary>
		private FinSSClient m_client = null;

		/// <summary>
		/// Per-instance holder for settings read from the outi file and for the signers gathered
		/// during checks. Initialization assigns a fresh instance before anything reads it.
		/// </summary>
		private ExtraData m_pExtra = new ExtraData(string.Empty, null, null, string.Empty, 0, 0, 0, string.Empty, false, false, false);

		/// <summary>
		/// Gets or sets the client.
		/// </summary>
		/// <value>The client.</value>
		public FinSSClient Client
		{
			get { return m_client; }
			set { m_client = value; }
		}

		/// <summary>
		/// Set from the user domain name each time a permission list is loaded, and used as the
		/// default domain for AuthenticateUser. GetStrippedDomainNameForAdmin may shorten it before
		/// a supervisor or signature check.
		/// </summary>
		string m_domainName = string.Empty;
		/// <summary>
		/// Logon name of the process user, or the Guest constant when that is empty.
		/// PasswordPermission accepts only this user's own password, and audit records fall back to
		/// it.
		/// </summary>
		string m_userName = string.Empty;
		/// <summary>
		/// Name of the supervisor whose permission list is held in m_psplSuperPermission.
		/// IsSupervisorAllowed reloads that list only when a different name arrives, so this acts
		/// as the cache key.
		/// </summary>
		string m_superName = string.Empty;
		/// <summary>
		/// Application name used to find the ini file, to match permission keys and to fill audit
		/// records. GetCurrentApp fills it when the constructor was given none, and LogSystemEvent
		/// overwrites it with its own argument.
		/// </summary>
		string m_appName = string.Empty;
		/// <summary>
		/// When false, AddAuditEntry records nothing. Derived classes switch it through the
		/// OKtoAuditLog property.
		/// </summary>
		bool m_OKtoAuditLog = true;

		/// <summary>
		/// Permissions of the logged-on user for this application. An empty array means nothing is
		/// configured, which IsAuthorizationTurnedOn reports as off.
		/// </summary>
		PermissionList[] m_psplPermission;
		/// <summary>
		/// Permissions of the supervisor checked most recently, loaded by IsSupervisorAllowed from
		/// the same outi file as the user's list.
		/// </summary>
		PermissionList[] m_psplSuperPermission;

		/// <summary>
		/// Merge buffer filled while the Authorization section is read, keyed by packed ID. It is
		/// cleared on every load, so user and supervisor loads both pass through it before their
		/// results are copied out to separate arrays.
		/// </summary>
		internal Dictionary<int, PermissionList> m_permissions = new Dictionary<int, PermissionList>();

		/// <summary>
		/// CFRUtility created at session registration. AddAuditEntry falls back to it when no
		/// utility object was supplied through SetAuditDataSetName.
		/// </summary>
		private CFRUtility remoteObject;

		/// <summary>
		/// Gets the super permission.
		/// </summary>
		/// <value>The super permission.</value>
		public PermissionList[] SuperPermission
		{
			get { return m_psplSuperPermission; }
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="T:System.Object"/> class.
        /// </summary>
		public SecurityCheck()
		{
			// Leaves m_appName empty, so GetCurrentApp derives the name from the running module
			// during the permission load.
			Initialization();
		}

		/// <summary>
        /// Initializes a new instance of the <see cref="T:System.Object"/> class.
        /// </summary>
		/// <param name="applicationName">Name of the application.</param>
        public SecurityCheck(string applicationName)
		{
			// A null or blank name makes GetCurrentApp derive the name from the running module
			// instead.
			m_appName = applicationName;
			Initialization();
        }

		/// <summary>
        /// Gets the extra data value.
        /// </summary>
		/// <value>The extra data value.</value>
		private ExtraData ExtraDataValue
		{
			get { return m_pExtra; }
		}

		/// <summary>
        /// Gets a value indicating whether [predefined comments].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [predefined comments]; otherwise, <c>false</c>.
        /// </value>
        public bool PredefinedComments
        {
            // Reflects the Use Predefined Comments key of the Global Flags section as read during
            // the last load.
            get { return m_pExtra.UsePredefinedCommentList; }
        }

		/// <summary>
        /// Gets the comments.
        /// </summary>
        /// <value>
        /// The comments.
        /// </value>
		public ArrayList Comments
        {
            // Predefined comment texts from the Defined Comments key. The comment and password
            // dialogs receive them as a string array.
            get { return m_pExtra.CommentList; }
        }

		/// <summary>
        /// Gets a value indicating whether [text comments].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [text comments]; otherwise, <c>false</c>.
        /// </value>
		public bool TextComments
		{
			// True when the last PasswordPermission call required a comment, which happens for
			// option bits equal to 1. It stays false until PasswordPermission runs.
			get { return m_comments; }
		}

        /// <summary>
        /// Who the am I.
        /// </summary>
        /// <returns></returns>
        public static string[] WhoAmI()
		{
			// Looks up the account record of the process user.
			return WhoAmI(System.Environment.UserName);
		}

		/// <summary>
        /// Who the am I.
        /// </summary>
        /// <param name="csUserName">Name of the cs user.</param>
        /// <returns></returns>
        public static string[] WhoAmI(string csUserName)
		{
			string server = string.Empty;
			// A case-insensitive comparison of machine name and user domain name tells a local
			// account from a domain one. For a local logon both are the computer name, so the
			// machine itself is asked; otherwise any domain controller of the user's domain is
			// located and asked.
			if (string.Compare(System.Environment.MachineName, System.Environment.UserDomainName, true) == 0)
			{
				server = System.Environment.UserDomainName;
			}
			else
			{
				server = NetApi32.GetDCNameAny(System.Environment.UserDomainName);
			}
			// Returns null when the account record cannot be read, and the FullName and UserName
			// helpers then fall back to the environment.
			return GetUserInfo(server, csUserName);
		}



		/// <summary>
		/// Set by PasswordPermission and read through TextComments.
		/// </summary>
		private bool m_comments = false;
		/// <summary>
		/// When true, message boxes are written to the log file instead of being shown, and the
		/// credential dialogs are not displayed. The test values from SetTestCaseValues then stand
		/// in for typed credentials.
		/// </summary>
		private bool suppressMessageBox = false;
		/// <summary>
		/// Caption override for the supervisor dialog in SuperPassPermission. Null or empty keeps
		/// the default prefix followed by the feature text.
		/// </summary>
		private string m_dialogTitle;
		/// <summary>
		/// Recomputed by every IsAllowed call. It decides whether an ID missing from the list is
		/// still dispatched, and whether AllowPermission writes an audit record.
		/// </summary>
		private bool m_isoutiExist;


		/// <summary>
        /// Gets the user info.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        private static string[] GetUserInfo(string server, string user)
		{
			try
			{
				// The level-10 account record is flattened by position: full name, comment, logon
				// name, user comment. FullName and UserName read the result by these indexes.
				NetApi32.UserInfo10 userInfo = NetApi32.NetUserGetInfo(server, user);
				string[] userFullName = new string[4];
				userFullName[0] = userInfo.FullName;
				userFullName[1] = userInfo.Comment;
				userFullName[2] = userInfo.UserName;
				userFullName[3] = userInfo.UserComment;
				return userFullName;
			}
			catch (Win32Exception)
			{
				// A lookup failure reported as Win32Exception yields null, and callers fall back
				// to Environment.UserName. Other exception types propagate.
				return null;
			}
		}

		/// <summary>
        /// Fulls the name.
        /// </summary>
        /// <returns></returns>
        public static string FullName()
		{
			return Secur32.GetCurrentUserFullName();
		}

		/// <summary>
        /// Fulls the name.
        /// </summary>
        /// <param name="csUserName">Name of the cs user.</param>
        /// <returns></returns>
        public static string FullName(string csUserName)
		{
			// When the lookup returns null, this falls back to the process user's logon name, not
			// to the argument.
			string[] nameAndComment = WhoAmI(csUserName);
			if (nameAndComment != null)
			{
				return nameAndComment[0];
			}
			return System.Environment.UserName;
		}

		/// <summary>
        /// Users the name.
        /// </summary>
        /// <returns></returns>
        public static string UserName()
        {
			// Index 2 of the record is the logon name as the account database stores it.
			string[] nameAndComment = WhoAmI();
			if (nameAndComment != null)
			{
				return nameAndComment[2];
			}
			return System.Environment.UserName;
		}

		/// <summary>
        /// Users the name.
        /// </summary>
        /// <param name="csFullName">Full name of the cs.</param>
        /// <returns></returns>
        public static string UserName(string csFullName)
        {
			// Passes the argument to the account lookup as a logon name and returns index 3, the
			// user comment field of that record.
			string [] nameAndComment = WhoAmI(csFullName);
			if (nameAndComment != null)
            {
				return nameAndComment[3];
            }
			return System.Environment.UserName;
        }

		/// <summary>
        /// Ares any features secure.
        /// </summary>
        /// <returns></returns>
        public static bool AreAnyFeaturesSecure()
        {
            // Constant true; no configuration is consulted.
            return true;
        }

		/// <summary>
        /// Fulls the name2.
        /// </summary>
        /// <returns></returns>
        public string FullName2()
        {
            // Uses the logon name chosen at construction.
            return FullName2(m_userName);
        }

		/// <summary>
        /// Fulls the name2.
        /// </summary>
        /// <param name="csLogOnName">Name of the cs log on.</param>
        /// <returns></returns>
        public static string FullName2(string csLogOnName)
        {
            return FullName(csLogOnName);
        }

		/// <summary>
        /// Gets the N ID.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="groupID">The group ID.</param>
        /// <returns></returns>
        [CLSCompliant(false)]
        protected static int Get_nID(uint id, uint groupID)
		{
			// Packs the feature ID into the low 16 bits and the group ID into the high 16 bits.
			// For example, id 5 and group 2 give 5 | 0x20000 = 131077, the same number the outi
			// file uses as a key. The values are combined with OR, so bits of id above 0xFFFF
			// merge into the group part, and a group of 0x8000 or more turns negative under the
			// unchecked cast.
			return unchecked((int)((id) | ((groupID) << 16)));
		}

		/// <summary>
        /// Determines whether the specified id if forbidden.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="groupId">The group id.</param>
        /// <returns></returns>
        [CLSCompliant(false)]
        public bool IsForbidden(uint id, uint groupId)
        {
            // True only for an explicit Disallow entry. It is also true when
            // SomebodyHasPermissions is set and either the entry's permission is outside the five
            // known values or the list has no entries. An ID missing from a non-empty list is
            // never forbidden.
            bool bResult = false;
            // Clears the comment left by the previous check.
            m_pExtra.Comment = string.Empty;
            // Throws NullReferenceException when the list was set to null; construction always
            // leaves an array.
            if (m_psplPermission.Length > 0)
            {
                PermissionList splP = GetPermissionFromID(Get_nID(id, groupId));
                // Id -1 is the not-found marker from GetPermissionFromID, so an unlisted ID leaves
                // the result false.
                if (splP.Id >= 0)
                {
                    switch (splP.Permission)
                    {
                        case PermissionXcalibur.Disallow:
                            bResult = true;
                            break;
                        case PermissionXcalibur.Allow:
                        case PermissionXcalibur.Password:
                        case PermissionXcalibur.SuperPass:
                        case PermissionXcalibur.SignatureList:
                            bResult = false;
                            break;
                        // Any permission value outside the five known ones lands here.
                        default:
                            if (m_pExtra.SomebodyHasPermissions)
                            {
                                bResult = true;
                            }
                            break;
                    }
                }
            }
            else
            {
                // With no entries at all, everything counts as forbidden only when the app grants
                // permissions to groups the user is not in.
                if (m_pExtra.SomebodyHasPermissions)
                {
                    bResult = true;
                }
            }
            return bResult;
        }

		/// <summary>
        /// Determines whether [is authorization turned on].
        /// </summary>
        /// <returns></returns>
        public bool IsAuthorizationTurnedOn()
        {
            // Authorization is on only when the loaded list has entries. A missing ini file or a
            // missing outi file produces an empty list.
            return ((m_psplPermission != null) && (m_psplPermission.Length > 0));
        }

		/// <summary>
		/// Determines whether the specified control id is disabled.
		/// </summary>
		/// <param name="controlId">The control id.</param>
		/// <param name="groupId">The group id.</param>
		/// <returns>
		///   <c>true</c> if the specified control id is disabled; otherwise, <c>false</c>.
		/// </returns>
		[CLSCompliant(false)]
        public bool IsControlDisabled(uint controlId, uint groupId)
        {
            bool bResult = false;
            if (m_psplPermission != null)
            {
                PermissionList splP = GetPermissionFromID(Get_nID(controlId, groupId));
                if (splP.Id >= 0)
                {
                    if (splP.Permission == PermissionXcalibur.Disallow)
                    {
                        // Only Disallow entries affect controls, and bit 0x2 of OptionBits chooses
                        // disable over hide. OptionBits 2 or 3 disables the control, while 0 or 1
                        // leaves it enabled; IsControlHidden reports those as hidden.
                        bResult = !((splP.OptionBits & 0x2) == 0);
                    }
                }
            }
            return bResult;
        }

		/// <summary>
        /// Determines whether the specified control id is hidden.
        /// </summary>
        /// <param name="controlId">The control id.</param>
        /// <param name="groupId">The group id.</param>
        /// <returns>
        ///   <c>true</c> if the specified control id is hidden; otherwise, <c>false</c>.
        /// </returns>
        [CLSCompliant(false)]
        public bool IsControlHidden(uint controlId, uint groupId)
        {
            bool bResult = false;
            if (m_psplPermission != null)
            {
                PermissionList splP = GetPermissionFromID(Get_nID(controlId, groupId));
                if (splP.Id >= 0)
                {
                    if (splP.Permission == PermissionXcalibur.Disallow)
                    {
                        // Mirror of IsControlDisabled: a Disallow entry whose bit 0x2 is clear is
                        // hidden. OptionBits 1 hides the control, OptionBits 3 does not, and other
                        // permissions never hide.
                        bResult = ((splP.OptionBits & 0x2) == 0);
                    }
                }
            }
            return bResult;
        }

		/// <summary>
        /// Determines whether [is global flag set] [the specified cs flag text].
        /// </summary>
        /// <param name="csFlagText">The cs flag text.</param>
        /// <returns>
        /// 	<c>true</c> if [is global flag set] [the specified cs flag text]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsGlobalFlagSet(string csFlagText)
        {
            // Finds csFlagText among the GlobalBool names with an exact, case-sensitive
            // comparison, and its index i picks bit i. A match at index 3 tests mask 8. A name
            // that is not found returns false without reading the bitfield.
            bool bTarget = false;
            bool isSet = false;
            int i = 0;
            for (; (i < m_GlobalBools); i++)
            {
                string globalBool = Convert.ToString(m_pExtra.GlobalBool[i], System.Threading.Thread.CurrentThread.CurrentCulture);
                // Empty name slots are skipped, so an empty csFlagText never matches.
                if (globalBool.Length == 0)
                    continue;
                if (string.Compare(csFlagText, globalBool) != 0)
                    continue;
                bTarget = true;
                break;
            }
            if (bTarget)
            {
                isSet = ((m_nGlobalBitfield & (1ul << i)) != 0);
            }
            return isSet;
        }

		/// <summary>
        /// Signatures the record.
        /// </summary>
        /// <param name="recordCount">The record count.</param>
        /// <param name="logOnName">Name of the log on.</param>
        /// <param name="fullName">The full name.</param>
        /// <param name="comment">The comment.</param>
        /// <param name="parameterTime">The time.</param>
        /// <returns></returns>
        public bool SignatureRecord(int recordCount, ref string logOnName, ref string fullName, ref string comment, ref string parameterTime)
        {
            // Each of the four lists is read on its own. An index within a list's bounds sets that
            // ref argument, with null entries becoming empty strings, and arguments for shorter
            // lists keep the caller's value. If two signers were accepted without comments,
            // recordCount 1 fills logOnName, fullName and parameterTime, leaves comment untouched,
            // and still returns true.
            bool bResult = false;
            if (m_pExtra.LogOnNameWhoSigned.Count > recordCount)
            {
                logOnName = m_pExtra.LogOnNameWhoSigned[recordCount] == null ? string.Empty : m_pExtra.LogOnNameWhoSigned[recordCount].ToString();
                bResult = true;
            }
            if (m_pExtra.FullNameWhoSigned.Count > recordCount)
            {
                fullName = m_pExtra.FullNameWhoSigned[recordCount] == null ? string.Empty : m_pExtra.FullNameWhoSigned[recordCount].ToString();
                bResult = true;
            }
            if (m_pExtra.CommentWhoSigned.Count > recordCount)
            {
                comment = m_pExtra.CommentWhoSigned[recordCount] == null ? string.Empty : m_pExtra.CommentWhoSigned[recordCount].ToString();
                bResult = true;
            }
            if (m_pExtra.TimeSigned.Count > recordCount)
            {
                parameterTime = m_pExtra.TimeSigned[recordCount] == null ? string.Empty : m_pExtra.TimeSigned[recordCount].ToString();
                bResult = true;
            }
            return bResult;
        }
        /// <summary>
        /// Logs the system event.
        /// </summary>
        /// <param name="csAppName">The application name.</param>
        /// <param name="csEvent">The event.</param>
        /// <param name="userResponse">The user response.</param>
        /// <param name="csComment">The comment.</param>
        /// <exception cref="Exception">TargetInvocationException.</exception>
        public void LogSystemEvent(string csAppName, string csEvent, string userResponse, string csComment)
        {
			// Builds a single record for the event and sends it through the session's CFRUtility,
			// committing afterwards. When no remoteObject exists, the record is built but not sent
			// anywhere.
			DBEventRecord recordCollection = new DBEventRecord();

            DBEventCollection vCollection = new DBEventCollection();
            // The given application name also becomes this instance's name for all later audit
            // records.
            m_appName = csAppName;

			recordCollection.ComputerName = System.Environment.MachineName;
			recordCollection.UserName = m_userName;
			recordCollection.UserFullName = Secur32.GetCurrentUserFullName();

			recordCollection.ApplicationName = csAppName;
			recordCollection.DataSetName = string.Empty;
            recordCollection.Event = csEvent;
            recordCollection.UserResponse = userResponse;
            recordCollection.Comments = csComment;
            vCollection.Add(recordCollection);
            try
            {
                if (remoteObject != null)
                {
                    // The send and commit run as the process identity (Impersonate with
                    // IntPtr.Zero), which Undo ends afterwards.
                    WindowsImpersonationContext wic =
                            WindowsIdentity.Impersonate(IntPtr.Zero);
                       remoteObject.LogSystemEvent(vCollection);
                       remoteObject.CommitAll(string.Empty, string.Empty);
                       wic.Undo();
                }
            }
            catch (Exception ex)
            {
				// Errors are written to the log file and rethrown unchanged.
				LogErrors(m_LogSystemEvent, m_twoColons + m_TargetInvocationException + ex.Message + m_eoln + ex.StackTrace);
				throw;
            }
        }

        /// <summary>
        /// Numbers the of workbook paths.
        /// </summary>
        /// <returns></returns>
        public int NumberOfWorkbookPaths()
        {
            // Count set when the Workbook Paths section lists this app; zero when that section is
            // missing.
            return m_pExtra.WorkbookPathsCount;
        }

        /// <summary>
        /// Workbooks the paths.
        /// </summary>
        /// <returns></returns>
        public ArrayList WorkbookPaths()
        {
            return m_pExtra.WorkbookPaths;
        }

        /// <summary>
        /// Comments this instance.
        /// </summary>
        /// <returns></returns>
        public string Comment()
        {
            return m_pExtra.Comment;
        }

        /// <summary>
        /// Comments the list.
        /// </summary>
        /// <returns></returns>
        public string[] CommentList()
        {
            // Comments are added only when a comment was required, so this list can be shorter
            // than the name and time lists and its indexes need not line up with them.
            return m_pExtra.CommentWhoSigned.ToArray(typeof(string)) as string[];
        }

        /// <summary>
        /// Fulls the name signature list.
        /// </summary>
        /// <returns></returns>
        public string[] FullNameSignatureList()
        {
            // Full names in the order signatures were accepted, parallel to LogOnNameSignatureList
            // and TimeSignedList.
            return m_pExtra.FullNameWhoSigned.ToArray(typeof(string)) as string[];
        }

        /// <summary>
        /// Logs the on name signature list.
        /// </summary>
        /// <returns></returns>
        public string[] LogOnNameSignatureList()
        {
            return m_pExtra.LogOnNameWhoSigned.ToArray(typeof(string)) as string[];
        }

        /// <summary>
        /// Times the signed list.
        /// </summary>
        /// <returns></returns>
        public string[] TimeSignedList()
        {
            // Times are local DateTime.Now values formatted with the default pattern of the
            // culture current when each signature was taken.
            return m_pExtra.TimeSigned.ToArray(typeof(string)) as string[];
        }

        /// <summary>
        /// Lists the users in group.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        /// <returns></returns>
        public static List<string> ListUsersInGroup(string groupName)
		{
			List<string> memberList = new List<string> ();
			try
			{
				// Uses the same local-versus-domain test as WhoAmI. A machine-local logon lists
				// the members of the local group on this computer; otherwise the global group is
				// listed on any domain controller of the current domain.
				if(string.Equals(Environment.MachineName, Environment.UserDomainName, StringComparison.OrdinalIgnoreCase))
				{
					// Machine Group
					memberList = NetApi32.NetLocalGroupGetMembers(null, groupName);
				}
				else
				{
					// Domain Group
					string controllerName = NetApi32.GetDCNameAny(null);
					memberList = NetApi32.NetGroupGetUsers(controllerName, groupName);
				}
			}
			catch (Exception ex)
			{
				// Any failure is logged and rethrown, so callers such as UserIsMemberOfGroup see
				// the original exception.
				LogErrors(m_ListUsersInGroup, ex.Message + m_eoln + ex.StackTrace);
				throw;
			}
			return memberList;
		}

		/// <summary>
        /// Sets the name of the audit data set.
        /// </summary>
        /// <param name="dataSetName">Name of the data set.</param>
        /// <param name="cfrUtilitiesFromApp">The CFR utilities from app.</param>
        public void SetAuditDataSetName(string dataSetName, object cfrUtilitiesFromApp = null)
        {
            // AddAuditEntry uses this object only if it is a CFRUtility. Any other type is ignored
            // there, and the session's own utility receives the records instead.
            m_pExtra.CFRUtilitiesFromApp = cfrUtilitiesFromApp;
	        // A null name is stored as empty. The value fills both DataSetName and InstanceName of
	        // later audit records.
	        m_pExtra.DataSet = dataSetName ?? string.Empty;
        }

        /// <summary>
        /// Determines whether an authorization type exists for a give ID
        /// </summary>
        /// <param name="id"></param>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public bool IsPermissionIdExist(uint id, uint groupId)
        {
            bool bResult = false;
            // Unlike IsForbidden, a null list is handled here and returns false.
            if ((m_psplPermission != null) && (m_psplPermission.Length > 0))
            {
                PermissionList splP = GetPermissionFromID(Get_nID(id, groupId));
                if (splP.Id >= 0)
                {
                    bResult = true;
                }
            }
            return bResult;
        }

		/// <summary>
        /// Initializations this instance.
        /// </summary>
        private void Initialization()
		{
            // Order matters: the permission load sets m_userName and may fill m_appName, and
            // RegisterAppSession then sends both.
            m_client = new FinSSClient();
			m_pExtra = new ExtraData(string.Empty, null, null, string.Empty, 0, 0, 0, string.Empty, false, false, false);
			InitializePermissionList();
            RegisterAppSession();
		}

		/// <summary>
        /// Shows the message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="heading">The heading.</param>
        /// <param name="buttonType">Type of the button.</param>
        /// <param name="iconType">Type of the icon.</param>
        /// <param name="defaultButton">The default button.</param>
        /// <param name="options">The options.</param>
		private void ShowMessage(string message, string heading, MessageBoxButtons buttonType, MessageBoxIcon iconType, MessageBoxDefaultButton defaultButton, MessageBoxOptions options)
		{
			// With dialogs suppressed, the text is appended to the log file and the heading takes
			// the method-name slot. The buttons, icon and options are then not used.
			if (!SuppressDialog)
			{
				MessageBox.Show(message, heading, buttonType, iconType, defaultButton, options);
			}
			else
			{
				LogErrors(heading, message);
			}
			return;
		}
		/// <summary>
        /// Shows the message.
        /// </summary>
        /// <param name="message">The message.</param>
        protected void ShowMessage(string message)
		{
            // The caption is the module-derived application name, not m_appName. Passing 0 means
            // no MessageBoxOptions.
            ShowMessage(message, FetchDefaultAppName(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, 0);
			return;
        }

		/// <summary>
        /// Shows the message for current culture.
        /// </summary>
        /// <param name="message">The message.</param>
        protected void ShowMessageForCurrentCulture(string message)
        {
            // Convert.ToString of a string returns the same string, so this shows exactly what
            // ShowMessage would.
            ShowMessage(Convert.ToString(message, System.Threading.Thread.CurrentThread.CurrentCulture),
                        Convert.ToString(FetchDefaultAppName(), System.Threading.Thread.CurrentThread.CurrentCulture),
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1,
                        0);
            return;

        }

		/// <summary>
        /// Logs the errors.
        /// </summary>
        /// <param name="strMethodName">Name of the STR method.</param>
        /// <param name="strErrorMessage">The STR error message.</param>
        private static void LogErrors(string strMethodName, string strErrorMessage)
		{
			// Each call opens the file, appends one line of the form CSecurityCheck :: method ::
			// message, and closes it again, so no handle is held between calls.
			string logFilePath = Path.Combine(CreateErrorLogFolder(), _authorizationLogFileName);
		    // OpenOrCreate together with the seek to the end appends instead of overwriting. The
		    // using blocks flush and close the writer and the stream.
		    using (FileStream fs = new FileStream(logFilePath, FileMode.OpenOrCreate))
		    {
		        using (StreamWriter logWriter = new StreamWriter(fs))
		        {
		            logWriter.BaseStream.Seek(0, SeekOrigin.End);
		            logWriter.WriteLine(m_CSecurityCheck + m_twoColons + strMethodName + m_twoColons + strErrorMessage);
		        }
		    }

		}

		/// <summary>
        /// Creates the error log folder.
        /// </summary>
        /// <returns></returns>
        private static string CreateErrorLogFolder()
        {
            string logfolder;

            // The folder is CommonApplicationData, then a fixed company folder, then the
            // module-derived application name. CreateDirectory builds every missing level and does
            // nothing if the folder already exists.
            string fullPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            fullPath = Path.Combine(fullPath, "Brimerel");
			logfolder = Path.Combine(fullPath, FetchDefaultAppName());
			if (!Directory.Exists(logfolder))
            {
				Directory.CreateDirectory(logfolder);
            }
			return logfolder;
        }

		/// <summary>
        /// Fetches the default name of the app.
        /// </summary>
        /// <returns></returns>
        public static string FetchDefaultAppName()
        {
            string csDefaultAppName;
            //the  method will return the full path or name of the currently processed file
			StringBuilder moduleName = SafeNativeMethods.RetrieveModuleName();
			// When no module name comes back, or it contains vshost, the name is cut from the
			// executable path. For ExecutablePath C:\App\Foo.exe with StartupPath C:\App, the
			// replace leaves \Foo.exe, and Substring(1, 4 - 1) yields Foo.
			if (moduleName == null || moduleName.ToString().Contains(m_vshost))
			{
				csDefaultAppName = Application.ExecutablePath.Replace(Application.StartupPath, string.Empty).Trim();
				csDefaultAppName =
					csDefaultAppName.Substring(1, csDefaultAppName.IndexOf(m_periodSeparator.ToCharArray()[0]) - 1);
			}
			else
			{
				// Otherwise the name is the piece before the last dot, minus any folders.
				// C:\App\Foo.exe splits into C:\App\Foo and exe, and the last backslash segment
				// gives Foo. A module called Foo.Tests.exe yields Tests.
				var tempName = moduleName.ToString();
				var moduleNameArray = tempName.Split(m_periodSeparator.ToCharArray()[0]);
				csDefaultAppName = moduleNameArray[moduleNameArray.Length - 2];
				if (csDefaultAppName.Contains(m_slash))
				{
					var nameArray = csDefaultAppName.Split(m_slash[0]);
					csDefaultAppName = nameArray[nameArray.Length - 1];
				}
			}
			return csDefaultAppName;
		}
		/// <summary>
        /// Users the is member of group.
        /// </summary>
        /// <param name="csTestUser">The cs test user.</param>
        /// <param name="csGroup">The cs group.</param>
		/// <returns>true if user is a member of a group</returns>
		private bool UserIsMemberOfGroup(string csTestUser, string csGroup)
		{
			// Private groups from the outi file decide first. If csGroup names one, membership
			// comes from its stored member list by exact, case-sensitive comparison, and the
			// operating system is not asked.
			bool bPrivateGroupFound = false;
			bool bMemberFound = false;
			bool bDomainVerified = true;
			int i;
			if (m_pExtra.PrivateGroups.Count > 0)
			{
				ArrayList tempPrivateGroups = new ArrayList();
				// The whole PrivateGroups list is added as a single element, so the outer loop
				// runs once with localPrivateGroups being that list.
				tempPrivateGroups.Add(m_pExtra.PrivateGroups);
				for (i = 0; i < tempPrivateGroups.Count; i++)
				{
					ArrayList localPrivateGroups = (ArrayList)tempPrivateGroups[i];
					for (int j = 0; j < localPrivateGroups.Count; j++)
					{
						PrivateGroups pgroup = (PrivateGroups)localPrivateGroups[j];
						if (pgroup.csGroupName == csGroup)
						{
							bPrivateGroupFound = true;
							for (int imember = 0; imember < pgroup.csMembers.Length; imember++)
							{
								if (csTestUser == pgroup.csMembers[imember])
								{
									bMemberFound = true;
									break;
								}
							}
						}
					}
					if (bMemberFound)
					{
						return true;
					}
					// A private group that was found but does not contain the user is a definite
					// no.
					if (bPrivateGroupFound)
					{
						return false;
					}
				}
			}
			// Drops everything up to and including the first backslash, so CORP\QA becomes QA. A
			// name without a backslash is kept whole, because IndexOf then returns -1.
			int nSlashPos = csGroup.IndexOf(m_slash);
			string stemp = csGroup.Substring(nSlashPos + 1);
			csGroup = stemp;
			// ListUsersInGroup picks local or domain lookup from the logon type, not from the
			// stripped domain prefix.
			List<string> pvar = ListUsersInGroup(csGroup);
			int nUserCount = pvar.Count;
			if (nUserCount == 0)
			{
				int nDelim = csGroup.IndexOf(@"\");
				string csNewDomain = string.Empty;
				if (nDelim > -1)
				{
					csNewDomain = csGroup.Substring(0, nDelim);
					csGroup = csGroup.Substring(((csGroup.Length - nDelim) - 1), csGroup.Length);
				}
				bDomainVerified = false;
				if (m_pExtra.DomainControllerName.Count == 0)
				{
					// get the domain controller from the system
					string tempStr = NetApi32.GetDCNameAny(null);
					m_pExtra.DomainControllerName.Clear();
					m_pExtra.DomainControllerName.AddRange(tempStr.ToCharArray());
				}
				if (csNewDomain != m_domainName)
				{
					pvar = ListUsersInGroup(csGroup);
					nUserCount = pvar.Count;
				}
				else
				{
					pvar = ListUsersInGroup(csGroup);
					nUserCount = pvar.Count;
				}
			}
			// Members are compared without regard to case, so USER1 in the group matches user1
			// typed in the dialog.
			if (nUserCount > 0)
			{
				for (i = 0; i < nUserCount; i++)
				{
					string myUserName = string.Empty;
					if (bDomainVerified)
					{
						myUserName = pvar[i].ToString();
					}
					//
					// i wanted a case insensitive compare
					//
					if (string.Compare(myUserName, csTestUser, true) == 0)
					{
						bMemberFound = true;
						break;
					}
				}
			}
			return bMemberFound;
		}

        /// <summary>
        /// Retrieves an array of strings containing the names of the groups to which a user account belongs.
        /// </summary>
        /// <param name="controllerName">Name of the controller.</param>
        /// <param name="userName">Username whose groups should be retrieved</param>
        /// <returns>
        /// An array of strings containing the names of the groups to which a user account belongs.
        /// </returns>
        private static List<string> RetrieveUserGroups(string controllerName, string userName)
        {
            List<string> groups;

            // Local logons get the user's local groups and domain logons get the global groups
            // from the given controller. A Win32Exception yields an empty list rather than an
            // exception.
            try
            {
                // Check to see if this user is defined on the local machine; if not, default to the domain.
                if (string.Compare(Environment.UserDomainName, Environment.MachineName, true) == 0)
                {
                    groups = NetApi32.NetUserGetLocalGroups(controllerName, userName);
                }
                else
                {
                    groups = NetApi32.NetUserGetGroups(controllerName, userName);
                }
            }
            catch (Win32Exception)
            {
                groups = new List<string>();
            }
            return groups;
        }

		/// <summary>
        /// Nets the user get local groups.
        /// </summary>
        /// <param name="Username">The username.</param>
        /// <returns></returns>
        private static List<string> NetUserGetLocalGroups(string Username)
		{
			// Queries this computer, since the server is null. An empty result is not an error
			// here; it yields an empty list, which leaves the caller with no group keys.
			List <string> nameStrings = null; 
			string strError = string.Empty;
			try
			{
                nameStrings = RetrieveUserGroups(null, Username);
                if (nameStrings.Count != 0)
				{
					strError = m_Successful;
				}
				else
				{
					strError = m_Usernameorcomputernotfound;
				}
			}
			catch (COMException ex)
			{
				// COM and security exceptions are logged and rethrown; other exception types pass
				// through without a log entry.
				LogErrors(m_NetUserGetLocalGroups, ex.Message + m_eoln + strError);
                throw;
			}
			catch (SecurityException sEx)
			{
				LogErrors(m_NetUserGetLocalGroups, m_twoColons + m_NetUserGetLocalGroupsSecurityException + sEx.Message + m_eoln + sEx.StackTrace);
				throw;
			}
			return nameStrings;
		}
/// <summary>
        /// Perform a NetUserGetGroups()
        /// </summary>
        /// <param name="userName">The user.</param>
        /// <returns>List of grouped names</returns>
        private static List<string> NetUserGetGroups(string userName)
        {
            List<string> nameStrings = null;
            string strError = string.Empty;
            try
            {
                // A dotted domain name is cut to its second-to-last label before a controller is
                // located, so sales.corp.local becomes corp.
                string dcName = Environment.UserDomainName;
                if (dcName.Contains(m_periodSeparator))
                {
                    string[] domainParsedArray = dcName.Split(m_periodSeparator.ToCharArray()[0]);
                    dcName = domainParsedArray[domainParsedArray.Length - 2];
                }

                string dc = NetApi32.GetDCNameAny(dcName);

                nameStrings = RetrieveUserGroups(dc, userName);
                if (nameStrings.Count > 0)
                {
                    strError = m_Successful;
                }
                else
                {
                    strError = m_Usernameorcomputernotfound;
                }
            }
            catch (Exception ex)
            {
                LogErrors(m_NetUserGetGroups, ex.Message + m_eoln + ex.StackTrace + strError);
                throw;
            }
            return nameStrings;
        }

		/// <summary>
		/// Gets the permission from ID.
		/// </summary>
		/// <param name="nID">The n ID.</param>
		/// <param name="list">The list.</param>
		/// <returns></returns>
		private static PermissionList GetPermissionFromID(int nID, PermissionList[] list)
		{
			// Linear search that returns the first entry whose Id matches. When nothing matches,
			// the result is a default entry with Id -1, which callers test with Id >= 0.
			// PermissionList is a value type, so callers get a copy, and a null list makes foreach
			// throw.
			PermissionList perList;
			perList = new PermissionList();
			perList.Id = -1;
			foreach (PermissionList p in list)
			{
				if (nID == p.Id)
				{
					perList = p;
					break;
				}
			}
			return perList;
		}

		/// <summary>
        /// Gets the permission from ID.
        /// </summary>
        /// <param name="nID">The n ID.</param>
        /// <returns></returns>
        private PermissionList GetPermissionFromID(int nID)
		{
			// Looks up an explicit ID in the user's list. The overloads below use m_nID instead,
			// which IsAllowed and IsSupervisorAllowed set first.
			return GetPermissionFromID(nID, m_psplPermission);
		}

		/// <summary>
        /// Gets the permission from ID.
        /// </summary>
        /// <returns></returns>
        private PermissionList GetPermissionFromID()
		{
			// Depends on m_nID having been set by the current IsAllowed call.
			return GetPermissionFromID(m_nID, m_psplPermission);
		}

		/// <summary>
        /// Gets the permission from ID.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns></returns>
        private PermissionList GetPermissionFromID(PermissionList[] list)
		{
			// Used with the supervisor's list to check the same ID the current check is about.
			return GetPermissionFromID(m_nID, list);
		}

		/// <summary>
		/// Sets a value indicating whether [show disallow dialog].
		/// </summary>
		/// <value><c>true</c> if [show disallow dialog]; otherwise, <c>false</c>.</value>
		protected bool ShowDisallowDialog
		{
			set
			{
				// IsAllowed overwrites this field with its own argument on every call, so a value
				// set here lasts only until the next check.
				m_showDisallowDialog = value;
			}
		}

		/// <summary>
		/// Packed ID of the check in progress. It is shared by the permission handlers, the
		/// signature lookup and IsSupervisorAllowed, so it must be set before any of them runs.
		/// </summary>
		int m_nID;

		/// <summary>
		/// When true, denial paths show an extra message box in addition to writing the audit
		/// entry.
		/// </summary>
		bool m_showDisallowDialog;

		/// <summary>
        /// Gets or sets the base_ N ID.
        /// </summary>
        /// <value>The base_ N ID.</value>
		protected int Base_nID
		{
			get { return m_nID; }
			set { m_nID = value; }
		}

		/// <summary>
        /// Gets the cs user.
        /// </summary>
        /// <value>The cs user.</value>
		protected string csUser
		{
			get { return m_userName; }
		}

		/// <summary>
        /// Gets the cs super.
        /// </summary>
        /// <value>The cs super.</value>
		protected string csSuper
		{
			get { return m_superName; }
		}
		
		#region module references

		/// <summary>
		/// Credentials used in place of dialogs when SuppressDialog is true; they are set only
		/// through SetTestCaseValues.
		/// </summary>
		private string testUserPwd = string.Empty;
		private string testSuperName = string.Empty;
		private string testSuperPwd = string.Empty;

		#endregion

		/// <summary>
        /// Gets or sets a value indicating whether dialogs are suppressed.
        /// </summary>
        /// <value><c>true</c> if dialogs are suppressed; otherwise, <c>false</c>.</value>
        public bool SuppressDialog
		{
			get { return suppressMessageBox; }
			set { suppressMessageBox = value; }
		}
		
		/// <summary>
        /// Gets the test user PWD.
        /// </summary>
        /// <value>The test user PWD.</value>
        public string TestUserPwd
		{
			get { return testUserPwd; }
		}

		protected bool OKtoAuditLog
		{
			// Setting false stops AddAuditEntry from recording, and lets SuperPassPermission keep
			// the last typed supervisor name.
			set{ m_OKtoAuditLog = value;}
		}

		/// <summary>
        /// Sets the test case values.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <exception cref="ArgumentException">values Cannot be null</exception>
        public void SetTestCaseValues(string[] values)
		{
			// Only an array of exactly three entries is taken: user password, supervisor name and
			// supervisor password, in that order. Any other length is ignored without an error.
			if (values == null)
			{
				throw new ArgumentException(Convert.ToString(m_valuesCannotBeNull, System.Threading.Thread.CurrentThread.CurrentCulture));
			}
			if (values.Length == 3)
			{
				testUserPwd = values[0];
				testSuperName = values[1];
				testSuperPwd = values[2];
			}

		}

		protected string DialogTitle
		{
			// Overrides the supervisor dialog caption in SuperPassPermission.
			set{m_dialogTitle = value;}
		}

		/// <summary>
        /// Tests the private methods.
        /// </summary>
		public void TestPrivateMethods()
		{
			// Writes two Disallowed audit entries, one with a fixed test comment and one without,
			// then asks for the groups of a fixed sample account. Exceptions from either step are
			// logged and rethrown.
			string itemChanged = string.Empty;
			string tempComment = m_MeantForTesting;
			m_pExtra.FeatureText = string.Empty;
			AddAuditEntry(m_csDisallowed, string.Empty, itemChanged, tempComment, m_pExtra.FeatureText);
			AddAuditEntry(m_csDisallowed, string.Empty, itemChanged, string.Empty, m_pExtra.FeatureText);

			NetUserGetGroups("sampleuser");
			
			return;
		}

		/// <summary>
        /// Tests the member of group.
        /// </summary>
        /// <returns></returns>
		public bool TestMemberOfGroup()
		{
			// Checks the process user against a fixed domain-users group constant.
			return UserIsMemberOfGroup(System.Environment.UserName, m_OBVERELDomainUsers);
		}
		
		/// <summary>
        /// Gets the number of controlled features.
        /// </summary>
        /// <value>The number of controlled features.</value>
		public int ControlledFeatures
		{
			// Throws NullReferenceException if the list was set to null.
			get{return m_psplPermission.Length;}
		}
		
		/// <summary>
        /// Initializes the permission list.
        /// </summary>
        private void InitializePermissionList()
        {
			// Falls back to the Guest constant when the environment reports an empty user name.
			m_userName = m_Guest;
			if (System.Environment.UserName.Length > 0)
			{
				m_userName = System.Environment.UserName;
			}

			// The user's list is loaded only here, so changes to the files are not seen until a
			// new instance is created.
			m_psplPermission = InitializeNamedPermissionList(m_userName);
        }

		/// <summary>
        /// Gets the INI path.
        /// </summary>
        /// <param name="csApp">The cs app.</param>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        protected string GetIniPath(string csApp, out string path)
		{
            // Returns <folder>\<app>.ini and hands the bare folder back through path, which
            // GetOutiFilePath needs. App Foo in folder F gives F\Foo.ini.
            string csIniPathTemp = path = CommonUtils.GetXcaliburIniFilesPath;
			csIniPathTemp = csIniPathTemp + m_slash + csApp + ".ini";
			return csIniPathTemp;
		}

		/// <summary>
        /// Gets the oti file path.
        /// </summary>
        /// <param name="basePath">The base path.</param>
        /// <returns></returns>
        private static string GetOutiFilePath(string basePath)
		{
            // Appends the fixed outi file name, so every application in the folder reads the same
            // outi file and tells its entries apart by the ;app suffix of each key.
            return basePath + m_csOutiRelativePath;
		}

		/// <summary>
		/// Gets the oti file path.
		/// </summary>
		/// <returns></returns>
		protected string GetOutiFilePath()
		{
			string path;
			GetIniPath(GetCurrentApp(), out path);
			return GetOutiFilePath(path);
		}

		/// <summary>
        /// Gets the current app.
        /// </summary>
        /// <returns></returns>
        protected string GetCurrentApp()
        {
			// A name given to the constructor, or derived on an earlier call, takes priority.
			if (!string.IsNullOrWhiteSpace(m_appName))
			{
				return m_appName;
			}

			string csApp = FetchDefaultAppName();

			//the DP.Net framework call to "retrieveModuleName" we get the name as nunit
			// for nunit based projects & ProcessInvocation for XUnit based projects, so changing it as CRCValidation to open the App ini file used for testing
			if (csApp.Equals("nunit") || csApp.Equals("nunit-console") || csApp.Equals("ProcessInvocation") || csApp.Equals("vstesthost") )  
			{
					csApp = "CRCValidation";
			}

            // Caches the derived name so later calls and audit records use it. A whitespace-only
            // name is left in place, though the check above still bypasses it.
            if (string.IsNullOrEmpty(m_appName))
            {
                m_appName = csApp;
            }

            return csApp;
		}
		/// <summary>
		/// Initializes the named permission list.
		/// </summary>
		/// <param name="csUserName">Name of the cs user.</param>
		/// <returns></returns>
		public PermissionList[] InitializeNamedPermissionList(string csUserName)
		{
			// The return value reflects how the files are set up. No <app>.ini file gives an empty
			// list, meaning authorization is off. An outi file of zero bytes gives one Allow
			// entry, and a missing outi file gives an empty list. Only a non-empty outi file is
			// parsed.
			string csApp = GetCurrentApp();
			string path;
			string temp= GetIniPath(csApp, out path);
			if (File.Exists(temp))
            {
                File.ReadAllText(temp);
            }
			else
            {
				return new PermissionList[0];
            }

			string pPath = GetOutiFilePath(path);
			if (File.Exists(pPath) && File.ReadAllBytes(pPath).Length <= 0)
			{
				// The single entry keeps the default Id 0, so it matches only packed ID 0, which
				// is feature 0 in group 0.
				PermissionList[] perList = new PermissionList[1];
				perList[0].Permission = PermissionXcalibur.Allow;
				perList[0].OptionBits = 0;
				return perList;
			}
			if (!File.Exists(pPath))
            {
				return new PermissionList[0];
            }
			// PrivateIni reads the outi file section by section, and each reader below sets
			// Section before reading values.
			var myPrivateIni = new PrivateIni { SetOutiName = pPath };

		    // Must run first, because it fills DomainControllerName and UsePrivateGroups, which
		    // the group matching and IsPrivateDomain rely on.
		    ReadOutiFileSystemSettings(myPrivateIni);

			int nRC = 0;
			string computerName = System.Environment.MachineName;
			List<string> domainUserGroups;
			// Also refreshes m_domainName, the default domain for AuthenticateUser, so a
			// supervisor lookup rewrites it too.
			string tmpDomainName = m_domainName = System.Environment.UserDomainName;
			bool bUseDomain = false;
			if (string.Compare(computerName, tmpDomainName, true) == 0)	// they match
			{
				// try to get the local groups for this user
				domainUserGroups = NetUserGetLocalGroups(csUserName);
				nRC = domainUserGroups.Count;
			}
			else	// they don't match, run against the domain
			{
				bUseDomain = InitializeNamedPermissionListComputerNameIsNotDomain(csUserName, out domainUserGroups, out nRC);
			}

			// prepend the domain name and app name to each found group name
			ArrayList cslGroupList = new ArrayList();
			// When the System section's Private Groups key is TRUE, only private groups are
			// considered, and the user's operating-system groups are not turned into keys.
			bool makePrivateGroups = INIWrapper.GetINIValue(pPath, m_System, m_PrivateGroups) == m_TRUE;
			if ((nRC != 0) && !makePrivateGroups)
			{
				// Keys take the form DOMAIN\group;app for domain logons and group;app for local
				// ones.
				cslGroupList = InitializeNamedPermissionListPrefixWithDomainName(bUseDomain, csApp, domainUserGroups, nRC, tmpDomainName);
			}
			if (makePrivateGroups)
			{
				ReadOutiFileReadPrivateGroups(csApp, cslGroupList, csUserName, myPrivateIni);
			}

			// The remaining reads do not depend on each other. They do depend on
			// ReadOutiFileSystemSettings having run and on the group list being complete.
			InitializeNamedPermissionFromRegistryKeys(csApp, myPrivateIni);

			InitializeNamedPermissionInitINIReadGlobalFlags(myPrivateIni);

			InitializeNamedPermissionInitINIReadWorkbookPaths(csApp, myPrivateIni);

			if (csUserName == m_userName)	// the signature lists are the user's; a supervisor's lookup leaves them
				InitializeNamedPermissionInitINIReadSignatureGroups(cslGroupList, myPrivateIni);

			// Authorization runs last and returns the merged permissions, one entry per packed ID.
			return InitializeNamedPermissionInitINIReadAuthorization(csApp, cslGroupList, myPrivateIni);
        }

        /// <summary>
        /// Initializes the named permission list computer name is not domain.
        /// </summary>
        /// <param name="csUserName">Name of the cs user.</param>
        /// <param name="domainuserGroupList">The domainuser group list.</param>
        /// <param name="nRC">The n RC.</param>
        /// <returns></returns>
		private bool InitializeNamedPermissionListComputerNameIsNotDomain(string csUserName, out List<string> domainuserGroupList, out int nRC)
        {
			// Always reports domain use, so the user's groups get the domain prefix.
			bool bUseDomain = true ;

			// The controller lookup runs outside the try, so its exceptions are not logged here;
			// only the cache update is guarded.
			char[] domainControllerNameChars = NetApi32.GetDCNameAny(null).ToCharArray();
            try
			{
				// Keeps a controller named in the System section; the looked-up name is stored
				// only when none was read.
				if ((m_pExtra.DomainControllerName.Count == 0) && (domainControllerNameChars != null))
				{
					m_pExtra.DomainControllerName.Clear();
					m_pExtra.DomainControllerName.AddRange(domainControllerNameChars);
				}
			}
			catch (Exception ex)
			{
				LogErrors(m_InitializeNamedParameterList, m_twoColons + ex.Message + m_eoln + ex.StackTrace);
				throw;
			}
			// try to get the global groups for this user

			domainuserGroupList = NetUserGetGroups(csUserName);
			nRC = domainuserGroupList.Count;
			return bUseDomain;
		}

        /// <summary>
        /// Initializes the named permission list prefix with domain name.
        /// </summary>
        /// <param name="bUseDomain">if set to <c>true</c> [b use domain].</param>
        /// <param name="csApp">The cs app.</param>
        /// <param name="domainuserGroupList">The domainuser group list.</param>
        /// <param name="nRC">The n RC.</param>
        /// <param name="sDomain">The s domain.</param>
        /// <returns></returns>
		private static ArrayList InitializeNamedPermissionListPrefixWithDomainName(bool bUseDomain, string csApp, List<string> domainuserGroupList, int nRC, string sDomain)
        {
			string tempStr = string.Empty;
			
			if (bUseDomain)
            {
				tempStr = sDomain + m_slash;
			}
			
			// The ;app suffix ties each group key to this application. Domain CORP, group
			// Operators and app Foo give CORP\Operators;Foo.
			string endOfStr = m_semicolon;
			endOfStr += csApp;
			StringBuilder tempBuilder = new StringBuilder();

			var cslGroupList = new ArrayList();
			// Bounded by nRC, which InitializeNamedPermissionList passes as the list's own count.
			for (int i=0; i<nRC; i++)
			{
			    if (tempBuilder.Length > 0)
			    {
			        // Clearing the builder lets one instance be reused for every key.
			        tempBuilder.Remove(0, tempBuilder.Length);
			    }
                tempBuilder.Append(tempStr);
			    tempBuilder.Append(domainuserGroupList[i].ToString());
			    tempBuilder.Append(endOfStr);
				cslGroupList.Add(tempBuilder.ToString());
			}
            return cslGroupList;
        }

		/// <summary>
        /// Reads the oti file from private ini.
        /// </summary>
        /// <param name="csApp">The cs app.</param>
        /// <param name="cslGroupList">The CSL group list.</param>
        /// <param name="csUserName">Name of the cs user.</param>
        /// <param name="myPrivateIni">My private ini.</param>
		private void ReadOutiFileReadPrivateGroups(string csApp, ArrayList cslGroupList,
                                                   string csUserName, PrivateIni myPrivateIni)
		{
			string[] privateSubKeys = null;
			// Each key in Private Group Members is a group name whose values list its members.
			myPrivateIni.Section = m_PrivateGroupMembers;
			if (myPrivateIni.GetSubKeyValueNames(m_PrivateGroupMembers, ref privateSubKeys))
			{
				var nameList = new ArrayList();

				for (int i = 0; i < privateSubKeys.Length; i++)
				{
					// let the structure figure out how big it needs to be for array members (csMembers)
					PrivateGroups pvgrp = new PrivateGroups(privateSubKeys[i], 1024);
					// PrivateGroups is a struct, so the list holds a boxed copy. That copy shares
					// the csMembers array, so members written below are visible through it. More
					// than 1024 members would overrun the array and throw
					// IndexOutOfRangeException.
					m_pExtra.PrivateGroups.Add(pvgrp);
					
					bool bFound = myPrivateIni.ReadMultipleStrings(privateSubKeys[i], out nameList);
					if (bFound)
					{
						bool bUserFound = false;
						for (int j = 0; j < nameList.Count; j++)
						{
							pvgrp.csMembers[j] = nameList[j].ToString();
							// Membership here is exact and case-sensitive, using culture-aware
							// CompareTo. A match adds private\group;app to the user's keys.
							if (csUserName.CompareTo(nameList[j].ToString()) == 0)
							{
								bUserFound = true;
							}
						}
						if (bUserFound)
						{
							cslGroupList.Add(m_privateSlash + privateSubKeys[i] + m_semicolon + csApp);
						}
					}
				}
			}
		}

		/// <summary>
        /// Initializes the named permission init INI read authorization.
        /// </summary>
        /// <param name="csApp">The cs app.</param>
        /// <param name="cslGroupList">The CSL group list.</param>
        /// <param name="myPrivateIni">My private ini.</param>
        /// <returns></returns>
        private PermissionList[] InitializeNamedPermissionInitINIReadAuthorization(string csApp, ArrayList cslGroupList,
		                                                                           PrivateIni myPrivateIni)
        {
            // The buffer is shared with supervisor loads, so it is cleared before each merge.
            m_permissions.Clear();

			string[] aSubKeyNames = null;
			// Authorization keys have the form group;app, and each key's values are permission
			// strings for that group.
			if (myPrivateIni.GetSubKeyValueNames(m_Authorization, ref aSubKeyNames) && aSubKeyNames.Length != 0)
			{
	            bool bInGroup = false;
	            bool bAppNameFound = false;
	            for (int j = 0; j < aSubKeyNames.Length; j++)
	            {
	                // The flags accumulate across keys. bAppNameFound turns true once any key
	                // belongs to this app, and bInGroup once any of those keys names one of the
	                // user's groups.
	                bAppNameFound = InitializeNamedPermissionListGetAuthorizedGroups(bAppNameFound, ref bInGroup, csApp, cslGroupList, aSubKeyNames[j]);
	            }

	            // This means the app restricts access to some groups and the user is in none of
	            // them. IsForbidden and the denial paths then refuse features that are not granted
	            // explicitly.
	            if (bAppNameFound && !bInGroup)
	            {
	                m_pExtra.SomebodyHasPermissions = true;
	            }

				myPrivateIni.Section = m_Authorization;
	            
				if (cslGroupList != null)
				{
				    InitializeNamedPermissionListInnerWithValidcslGroupList(cslGroupList, myPrivateIni);
				}
			}

			// Copies out of the shared dictionary. Entries come in the dictionary's enumeration
			// order, which the linear lookup does not depend on.
			PermissionList[] perArray = new PermissionList[m_permissions.Count];
			m_permissions.Values.CopyTo(perArray, 0);
			return perArray;
		}

        /// <summary>
        /// Initializes the named permission list inner with validcsl group list.
        /// </summary>
        /// <param name="cslGroupList">The CSL group list.</param>
        /// <param name="myPrivateIni">My private ini.</param>
		private void InitializeNamedPermissionListInnerWithValidcslGroupList(ArrayList cslGroupList, PrivateIni myPrivateIni)
        {
			// For each of the user's keys that exists in the Authorization section, the permission
			// strings are merged, unless the key belongs to the other private or non-private mode.
			for (int i=0; i<cslGroupList.Count; i++)
			{
				var MulVal = new ArrayList();
				myPrivateIni.Section = m_Authorization;
				string cscsGroupList = cslGroupList[i].ToString();
				bool bFound = myPrivateIni.ReadMultipleStrings(cscsGroupList, out MulVal);
				if (bFound)
				{
					// The mode check uses the part before the first backslash, or before the
					// semicolon when there is none. private\QA;Foo gives private, CORP\QA;Foo
					// gives CORP, and Operators;Foo gives Operators.
					string domain = string.Empty;
					if (cscsGroupList.Contains(m_slash))
					{
						domain = cscsGroupList.Substring(0, cscsGroupList.IndexOf(m_slash));
					}
					else if (cscsGroupList.Contains(m_semicolon))
					{
						domain = cscsGroupList.Substring(0, cscsGroupList.IndexOf(m_semicolon));
					}
					if (!IsPrivateDomain(domain))
					{
						InitializeNamedPermissionListInnerLoopMultiValCount(MulVal);
					}
				}
			}
        }

        /// <summary>
        /// Determines whether [is private domain] [the specified domain].
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <returns>
        /// 	<c>true</c> if [is private domain] [the specified domain]; otherwise, <c>false</c>.
        /// </returns>
		private bool IsPrivateDomain(string domain)
        {
            // True means skip: a private key while private groups are off, or a non-private key
            // while they are on. With UsePrivateGroups true, private passes and CORP is skipped.
            return ((domain == m_private) && (!m_pExtra.UsePrivateGroups)) ||
                   ((domain != m_private) && (m_pExtra.UsePrivateGroups));
        }

        /// <summary>
        /// Initializes the named permission list inner loop multi val count.
        /// </summary>
        /// <param name="MulVal">The mul val.</param>
        private void InitializeNamedPermissionListInnerLoopMultiValCount(ArrayList MulVal)
        {
            // Each value is the packed ID followed by a permission digit and an option digit. For
            // 13107731, the last character gives optionBits 1, the next gives permission 3, and
            // the remaining 131077 is the ID.
            for (int j = 0; j < MulVal.Count; j++)
            {
                string tempStr = MulVal[j].ToString();
                int lenTempStr = tempStr.Length;
                // Values shorter than two characters are skipped. Exactly two characters leave an
                // empty ID, which int.Parse rejects with a FormatException, and a non-digit in
                // either of the last two places makes Convert.ToInt32 throw.
                if (lenTempStr < 2)
                {
                    continue;
                }
                string stringInt = tempStr.Substring(tempStr.Length - 1, 1);
                int optionBits = Convert.ToInt32(stringInt, System.Threading.Thread.CurrentThread.CurrentCulture);
                tempStr = tempStr.Substring(0, lenTempStr - 1);
                lenTempStr -= 1;
                stringInt = tempStr.Substring(tempStr.Length - 1, 1);
                int nPer = Convert.ToInt32(stringInt, System.Threading.Thread.CurrentThread.CurrentCulture);
                tempStr = tempStr.Substring(0, lenTempStr - 1);
                var empInt = int.Parse(tempStr, System.Threading.Thread.CurrentThread.CurrentCulture);
                if (m_permissions.ContainsKey(empInt))	// we already have one of these lets compare them
                {
                    PermissionList checkPermission = m_permissions[empInt];
                    // Across groups the higher permission number wins. For example, 0 from one
                    // group and 3 from another keep 3, and the option bits of the first entry seen
                    // are kept.
                    if (nPer > (int)checkPermission.Permission)
                    {
                        checkPermission.Permission = (PermissionXcalibur)nPer;
                    }
                    // PermissionList is a value type, so the modified copy has to be stored back.
                    m_permissions[empInt] = checkPermission;
                    
                }
                else // we don't have any of these yet
                {
                    PermissionList perList;
                    perList = new PermissionList();
                    // A permission digit outside 0 to 4 still adds the ID, but leaves Permission
                    // and OptionBits at their defaults.
                    if ((nPer > -1) && (nPer < 5))
                    {
                        perList.Permission = (PermissionXcalibur)nPer;
                        perList.OptionBits = optionBits;
                    }
                    perList.Id = empInt;
                    m_permissions.Add(empInt, perList);
                }
            }
        }
/// <summary>
		/// Initializes the named permission list get authorized groups.
		/// </summary>
		/// <param name="bAppNameFound">if set to <c>true</c> [b app name found].</param>
		/// <param name="bInGroup">if set to <c>true</c> [b in group].</param>
		/// <param name="csApp">The cs app.</param>
		/// <param name="cslGroupList">The CSL group list.</param>
		/// <param name="csGroupApp">The cs group app.</param>
		private bool InitializeNamedPermissionListGetAuthorizedGroups(bool bAppNameFound, ref bool bInGroup, string csApp,
		                                                              ArrayList cslGroupList, string csGroupApp)
        {
			// Splits group;app. CORP\QA;Foo gives csOneName CORP\QA and csGroup Foo, so csGroup
			// holds the application part. A key without a semicolon makes Substring(0, -1) throw.
			int i = csGroupApp.IndexOf(m_semicolon);
			string csGroup = csGroupApp.Substring(i + 1);
			string csOneName = csGroupApp.Substring(0, i);
			// ExtraData.PermissionList maps each application in the file to the group names that
			// hold permissions for it.
			if (ExtraDataValue.PermissionList.ContainsKey(csGroup))
			{
				ArrayList bunch = (ArrayList)ExtraDataValue.PermissionList[csGroup];
				bunch.Add(csOneName);
				ExtraDataValue.PermissionList[csGroup] = bunch;
			}
			else
			{
				var tempborrow = new ArrayList();
				tempborrow.Add(csOneName);
				ExtraDataValue.PermissionList.Add(csGroup, tempborrow);
			}

			// CompareTo is case-sensitive here, so the app name must match the key exactly.
			if (csGroup.CompareTo(csApp) == 0)	// this permission record pertains to the app
			{
				bAppNameFound = true;
				for (int j = 0; j < cslGroupList.Count; j++)
				{
				    string tempStr = cslGroupList[j].ToString();
					// The user's keys are compared by their group part, so CORP\QA;Foo is matched
					// against CORP\QA.
					i = tempStr.IndexOf(m_semicolon);
					if (i >= 0)
					{
					    string cslGroupListName = string.Empty;
					    if (!string.IsNullOrEmpty(tempStr))
					    {
					        cslGroupListName = tempStr.Substring(0, i);
					    }
					    if (cslGroupListName == csOneName)
						{
							bInGroup = true;
							break;
						}
					}
				}
			}

		    return bAppNameFound;
        }

        /// <summary>
        /// Initializes the named permission init INI read signature groups.
        /// </summary>
        /// <param name="cslGroupList">The CSL group list.</param>
        /// <param name="myPrivateIni">My private ini.</param>
        private void InitializeNamedPermissionInitINIReadSignatureGroups(ArrayList cslGroupList, PrivateIni myPrivateIni)
        {
			string[] aSubKeyNames = null;
			// A missing Signature Groups section zeroes NumberOfSignatures and leaves
			// SignatureList as it was.
			if (!myPrivateIni.GetSubKeyValueNames(m_SignatureGroups, ref aSubKeyNames))
			{
				m_pExtra.NumberOfSignatures = 0;
				return;
			}

			// how many signatures does this app need
			int nSubGroupSize = aSubKeyNames.Length;
			// Signature Groups keys have the form group;ID. This counts one match per pair of user
			// group and key whose group parts are equal.
			int nSignaturesNeeded = 0;
			for (int i=0; i<cslGroupList.Count; i++)
			{
				string csImInGroup = cslGroupList[i].ToString();
				int nPos = csImInGroup.IndexOf(m_semicolon);
				// nPos > 0 keeps a key that starts with the semicolon whole.
				if (nPos > 0)
				{
					csImInGroup = csImInGroup.Substring(0, nPos);
				}
				for (int iGroup=0; iGroup<nSubGroupSize; iGroup++)
				{
					string anotherStr = aSubKeyNames[iGroup];
					// A Signature Groups key without a semicolon makes Substring(0, -1) throw.
					int n = anotherStr.IndexOf(';');
					string csGroupName = anotherStr.Substring(0, n);
					if (csGroupName == csImInGroup)
					{
						nSignaturesNeeded++;
					}
				}
			}

            m_pExtra.NumberOfSignatures = nSignaturesNeeded;

			m_pExtra.SignatureList.Clear();
            // Capacity is only a pre-allocation; InitializeNamedPermissionInitUsecslGroupList adds
            // the entries.
            m_pExtra.SignatureList.Capacity = nSignaturesNeeded;
            ArrayList psslP = m_pExtra.SignatureList;

			// nSignaturesNeeded now equals the number of signature groups for this particular user
			for (int i=0; i<cslGroupList.Count; i++)
			{
		        InitializeNamedPermissionInitUsecslGroupList(cslGroupList[i].ToString(), myPrivateIni,
		                                                     aSubKeyNames, nSubGroupSize, psslP);
			}
		}

        /// <summary>
        /// Initializes the named permission init use CSL group list.
        /// </summary>
        /// <param name="csImInGroup">The cs im in group.</param>
        /// <param name="myPrivateIni">My private ini.</param>
        /// <param name="SubKeys">The sub keys.</param>
        /// <param name="nSubGroupSize">Size of the n sub group.</param>
        /// <param name="psslP">The pssl p.</param>
        private void InitializeNamedPermissionInitUsecslGroupList(string csImInGroup, PrivateIni myPrivateIni,
		                                                          string[] SubKeys, int nSubGroupSize, ArrayList psslP)
        {
			// Strips ;app from the user's key and adds a SignatureList for every Signature Groups
			// key of that group. CORP\QA;131077 yields nid 131077, and its values are the groups
			// that must sign, in order.
			myPrivateIni.Section = m_SignatureGroups;
			int n = csImInGroup.IndexOf(m_semicolon);
			if (n > 0 && n < csImInGroup.Length)
			{
				csImInGroup = csImInGroup.Substring(0, n);
			}
			for (int iGroup=0; iGroup<nSubGroupSize; iGroup++)
			{
				string anotherStr = SubKeys[iGroup];
				int i = anotherStr.IndexOf(';');
				int len = anotherStr.Length;
				int nid = 0;
				if (i < len)
				{
					string csGroupName2 = anotherStr.Substring(i + 1, len - i - 1);
					nid = int.Parse(csGroupName2, System.Threading.Thread.CurrentThread.CurrentCulture);
				}
				string csGroupName = anotherStr.Substring(0, i);
				if (csGroupName == csImInGroup)
				{
					ArrayList tempArL = null;
					// Only names longer than 8 characters can start with private\, which is 8
					// characters long. Those are kept when their prefix matches the
					// UsePrivateGroups mode; shorter names are always kept.
					if (csGroupName.Length > 8)
					{
						if ((((m_pExtra.UsePrivateGroups) && (csGroupName.Substring(0, 8) == m_privateSlash))) ||
							((!(m_pExtra.UsePrivateGroups) && (csGroupName.Substring(0, 8) != m_privateSlash))))
						{
							// if the group is a private group we must read it but we needn't save it
							myPrivateIni.ReadMultipleStrings(anotherStr, out tempArL);
							// these all turned out to be true we have found a group that pertains to us
							if (psslP != null)
							{
							    var tempSignatureList = new SignatureList();
							    // ResetGroups copies the values into a fresh array, so the list
							    // entry does not share tempArL.
							    tempSignatureList.ResetGroups(nid, tempArL);
							    psslP.Add(tempSignatureList);
							}
						}
					}
					else
					{
						myPrivateIni.ReadMultipleStrings(anotherStr, out tempArL);
						if (psslP != null)
						{
						    var signatureL = new SignatureList();
						    signatureL.ResetGroups(nid, tempArL);
						    psslP.Add(signatureL);
						}
					}
				}
			}

			return;
        }

        /// <summary>
        /// Initializes the named permission init INI read work book paths.
        /// </summary>
        /// <param name="csApp">The cs app.</param>
        /// <param name="myPrivateIni">My private ini.</param>
        private void InitializeNamedPermissionInitINIReadWorkbookPaths(string csApp, PrivateIni myPrivateIni)
        {
			string[] aSubKeys = null;
			// When the section is missing, the count is reset to zero but the path list itself is
			// not cleared.
			if (!myPrivateIni.GetSubKeyValueNames(m_WorkBookPaths, ref aSubKeys))
			{
				m_pExtra.WorkbookPathsCount = 0;
				return;
			}

			myPrivateIni.Section = m_WorkBookPaths;
			for (int iGroup=0; iGroup<aSubKeys.Length; iGroup++)
			{
				string anotherStr = aSubKeys[iGroup];
				// Only the key equal to the app name, compared case-sensitively, is read. Its
				// values become the workbook paths, and the first match ends the scan.
				if (anotherStr.CompareTo(csApp) == 0)
				{
					ArrayList tempArL = m_pExtra.WorkbookPaths;
					// The out argument replaces tempArL with the reader's list, whose items are
					// then copied into WorkbookPaths after it is cleared.
					myPrivateIni.ReadMultipleStrings(anotherStr, out tempArL);
					m_pExtra.WorkbookPaths.Clear();
					m_pExtra.WorkbookPaths.AddRange(tempArL);
					m_pExtra.WorkbookPathsCount = m_pExtra.WorkbookPaths.Count;
					break;
				}
			}
		}

		/// <summary>
        /// Initializes the named permission init INI read global flags.
        /// </summary>
        /// <param name="myPrivateIni">My private ini.</param>
        private void InitializeNamedPermissionInitINIReadGlobalFlags(PrivateIni myPrivateIni)
        {
			string[] aSubKeys = null;
			// A missing section zeroes every flag bit.
			if (!myPrivateIni.GetSubKeyValueNames(m_GlobalFlags, ref aSubKeys))
			{
				m_nGlobalBitfield = 0;
				return;
			}
				// now the values
			myPrivateIni.Section = m_GlobalFlags;
			// Bit positions follow key order in the section, the two special keys included. Keys
			// A, Use Predefined Comments and B, with B TRUE, set bit 2, value 4. Positions of 64
			// or more wrap, because a ulong shift uses only the low six bits of the count.
			for (int iGroup=0; iGroup<aSubKeys.Length; iGroup++)
			{
				ArrayList tempArL = new ArrayList();
				string anotherStr = aSubKeys[iGroup];
				if (string.Compare(anotherStr, m_UsePredefinedComments) == 0)
				{
					myPrivateIni.ReadMultipleStrings(anotherStr, out tempArL);
					// An exact TRUE enables predefined comments; any other first value disables
					// them.
					m_pExtra.UsePredefinedCommentList = ((tempArL[0].ToString() == m_TRUE) ? true : false);
				}
				else if (string.Compare(anotherStr, m_DefinedComments) == 0)
				{
					ArrayList tempArLL = m_pExtra.CommentList;
					myPrivateIni.ReadMultipleStrings(anotherStr, out tempArLL);
					// Replaces the predefined comment list with this key's values.
					m_pExtra.CommentList.Clear();
					m_pExtra.CommentList.AddRange(tempArLL);
				}
				else
				{
					myPrivateIni.ReadMultipleStrings(anotherStr, out tempArL);
					if (tempArL != null && tempArL.Count > 0 && tempArL[0].ToString() == m_TRUE)
					{
						// Bits are only ever added here; a key that is not TRUE does not clear its
						// bit.
						m_nGlobalBitfield |= (1ul << iGroup);
					}
				}
			}
		}
		

		/// <summary>
		/// Initializes the named permission from registry keys.
		/// </summary>
		/// <param name="csApp">The cs app.</param>
		/// <param name="myPrivateIni">My private ini.</param>
		private void InitializeNamedPermissionFromRegistryKeys(string csApp, PrivateIni myPrivateIni)
        {
			// Translations keys have the form app|feature text, with the packed ID as the first
			// value. Key Foo|Print report with value 131077 maps ID 131077 to the text Print
			// report for app Foo.
			myPrivateIni.Section = m_Translations;
			string[] aSubKeys = null;
			bool bFound = myPrivateIni.GetSubKeyValueNames(m_Translations, ref aSubKeys);
			if (!bFound)
            {
				return;
            }
            // NumberOfTranslates counts every key, other apps' keys included, so TranslateList can
            // be shorter. LookUpMatchingAllowedTextString checks each index against the list's
            // Count for that reason.
            m_pExtra.NumberOfTranslates = aSubKeys.Length;
            m_pExtra.TranslateList.Clear();
            for (int iGroup = 0; iGroup < m_pExtra.NumberOfTranslates; iGroup++)
			{
                var multVal = new ArrayList();
				bFound = myPrivateIni.ReadMultipleStrings(aSubKeys[iGroup], out multVal);
				if (bFound)
				{
					string aSubKeyName = aSubKeys[iGroup];
					// Case-sensitive match of the part before the first bar against the app name.
					if (string.Compare(aSubKeyName.Split('|')[0].ToString(), csApp) == 0)
					{
						string csGroupName = multVal[0].ToString();
						// The first value must be an integer, otherwise int.Parse throws a
						// FormatException.
						var iVal = int.Parse(csGroupName, System.Threading.Thread.CurrentThread.CurrentCulture);
						int leng = aSubKeyName.Length;
						int i = aSubKeyName.IndexOf('|');
						// Everything after the first bar is the feature text. When there is no
						// bar, i is -1 and the whole key is kept.
						if (i < leng)
						{
							aSubKeyName = aSubKeyName.Substring(i + 1);
						}
						var tempTrans = new TranslateList(iVal, aSubKeyName);
						m_pExtra.TranslateList.Add(tempTrans);
					}
				}
			}
		}

		/// <summary>
        /// Reads the oti file system settings.
        /// </summary>
        /// <param name="myPrivateIni">My private ini.</param>
        private void ReadOutiFileSystemSettings(PrivateIni myPrivateIni)
        {
			// Reads the System section. Primary Domain Controller replaces the cached controller
			// name when it has a value, and Private Groups sets the private-group mode from an
			// exact TRUE; other keys are ignored.
			string[] aSubKeys = null;
			ArrayList tempMultiVal = new ArrayList();
			myPrivateIni.Section = m_System;
			bool bFound = myPrivateIni.GetSubKeyValueNames(m_System, ref aSubKeys);
			if (bFound && aSubKeys.Length > 0)
			{
				tempMultiVal.Clear();

				for (int i = 0; i < aSubKeys.Length; i++)
				{
					if (string.IsNullOrEmpty(aSubKeys[i]))
					{
						continue;
					}
					if (string.Compare(aSubKeys[i], m_PrimaryDomainController) == 0)
					{
						myPrivateIni.ReadMultipleStrings(aSubKeys[i], out tempMultiVal);

						if (tempMultiVal.Count > 0)
						{
							m_pExtra.DomainControllerName.Clear();
							m_pExtra.DomainControllerName.AddRange(tempMultiVal[0].ToString().ToCharArray());
						}
						continue;
					}
					if (string.Compare(aSubKeys[i], m_PrivateGroups) == 0)
					{
						myPrivateIni.ReadMultipleStrings(aSubKeys[i], out tempMultiVal);
						// An empty value list for Private Groups makes tempMultiVal[0] throw.
						m_pExtra.UsePrivateGroups = ((tempMultiVal[0].ToString() == m_TRUE) ? true : false);
						continue;
					}
				}
			}
		}

		/// <summary>
        /// Determines whether the specified id is allowed.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="groupId">The group id.</param>
        /// <param name="showDisallowDialog">If true, show disallow dialog.</param>
        /// <returns>
        /// 	<c>true</c> if allowed; otherwise, <c>false</c>.
        /// </returns>
        [CLSCompliant(false)]
        public bool IsAllowed(uint id, uint groupId, bool showDisallowDialog)
        {
            // Both uint overloads only pack the ID into m_nID and defer to the string overload,
            // which reads that field.
            m_nID = Get_nID(id, groupId);
            return IsAllowed(string.Empty, string.Empty, showDisallowDialog);
        }

        /// <summary>
        /// Determines whether the specified id is allowed.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="groupId">The group id.</param>
        /// <param name="csEvent">The cs event.</param>
        /// <param name="csAppComment">The cs app comment.</param>
        /// <param name="showDisallowDialog">If true, show disallow dialog.</param>
        /// <returns>
        /// 	<c>true</c> if allowed; otherwise, <c>false</c>.
        /// </returns>
        [CLSCompliant(false)]
        public bool IsAllowed(uint id, uint groupId, string csEvent, string csAppComment, bool showDisallowDialog)
        {
            m_nID = Get_nID(id, groupId);
            return IsAllowed(csEvent, csAppComment, showDisallowDialog);
        }

        /// <summary>
        /// Determines whether the specified cs event is allowed.
        /// </summary>
        /// <param name="csEvent">The cs event.</param>
        /// <param name="csAppComment">The cs app comment.</param>
        /// <param name="showDisallowDialog">If true, show disallow dialog.</param>
        /// <returns>
        /// 	<c>true</c> if the specified cs event is allowed; otherwise, <c>false</c>.
        /// </returns>
        public bool IsAllowed(string csEvent, string csAppComment, bool showDisallowDialog)
        {
            // A null permission list allows. A non-empty list dispatches on the entry when the ID
            // is listed or the outi file exists, and otherwise allows. An empty list denies only
            // when SomebodyHasPermissions is set.
            m_showDisallowDialog = showDisallowDialog;
            m_pExtra.Clear();
            if (string.IsNullOrEmpty(m_strXCalPath))
            {
                // The settings folder is cached on the first check.
                m_strXCalPath = CommonUtils.GetXcaliburIniFilesPath;
            }

            // True whenever the outi file exists, whatever its size.
            m_isoutiExist = File.Exists(m_strXCalPath + m_csOutiRelativePath) ||
                            (File.Exists(m_strXCalPath + m_csOutiRelativePath) &&
                             !(File.ReadAllBytes(m_strXCalPath + m_csOutiRelativePath).Length > 0));

			bool bResult = true;

            if (m_psplPermission != null)
            {
                if (m_psplPermission.Length > 0)
                {
                    PermissionList splP = GetPermissionFromID();
                    // With the outi file present, an unlisted ID is dispatched too, using the
                    // default entry with Id -1.
                    if (m_isoutiExist || splP.Id >= 0)
                    {
                        // Sets FeatureText, which serves as the dialog title, before any dialog
                        // opens.
                        LookUpMatchingAllowedTextString();

                        bResult = SelectPermissionMethod(csAppComment, csEvent, splP.OptionBits,
                                                                 splP.Permission);
                    }
                }
                else
                {
                    bResult = NoSecureItemsForThisUser(bResult, csAppComment, csEvent);
                }
            }
            return bResult;
        }

        /// <summary>
        /// Selects the permission method.
        /// </summary>
        /// <param name="csAppComment">The cs app comment.</param>
        /// <param name="csEvent">The cs event.</param>
        /// <param name="optionBits">The option bits.</param>
        /// <param name="permission">The permission.</param>
        /// <returns></returns>
        private bool SelectPermissionMethod(string csAppComment, string csEvent, int optionBits,
                                                    PermissionXcalibur permission)
        {
            bool bResult;
            // Each handler returns whether the action may go ahead and writes its own audit
            // entries.
            switch(permission)
            {
                case PermissionXcalibur.Disallow:
                    bResult = DisallowPermission(csEvent, csAppComment);
                                break;
                            case PermissionXcalibur.Allow:
                    bResult = AllowPermission(csEvent, optionBits);
                                break;
                            case PermissionXcalibur.Password:
                    bResult = PasswordPermission(csEvent, csAppComment, optionBits);
                                break;
                            case PermissionXcalibur.SignatureList:
                    bResult = SignatureListPermission(csEvent, csAppComment, optionBits);
                                break;
                            case PermissionXcalibur.SuperPass:
                    bResult = SuperPassPermission(csEvent, csAppComment, optionBits);
                                break;
                            default:
                    bResult = DefaultPermissionChoice(csEvent, csAppComment);
                    break;

            }
            return bResult;
        }

        /// <summary>
        /// No secure items for this user.
        /// </summary>
        /// <param name="bResult">if set to <c>true</c> [b result].</param>
        /// <param name="csAppComment">The cs app comment.</param>
        /// <param name="csEvent">The cs event.</param>
        /// <returns></returns>
        private bool NoSecureItemsForThisUser(bool bResult, string csAppComment, string csEvent)
        {
            //could happen because the supervisor file access is denied
            //supervisor access cannot supply any privileges to this app
            if (m_pExtra.SomebodyHasPermissions)
            {
                // The denial is audited for the process user. The message box appears only when
                // the caller asked for disallow dialogs.
                AddAuditEntry(m_denied, string.Empty, csEvent, csAppComment, string.Empty);
                if (m_showDisallowDialog)
                {
                    string msgText = m_denied + m_oneColon + m_userName;
                    ShowMessageForCurrentCulture(msgText);
                }
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Looks up matching allowed text string.
        /// </summary>
        private void LookUpMatchingAllowedTextString()
        {
            // Leaves the text empty when no translation matches m_nID; the first match wins.
            m_pExtra.FeatureText = string.Empty;
            for (int i = 0; i < m_pExtra.NumberOfTranslates; i++)
            {
                if ((m_pExtra.TranslateList != null)
                    && (m_pExtra.TranslateList.Count > 0)
                    && (m_pExtra.TranslateList.Count > i)
                    &&  (m_nID == ((TranslateList)m_pExtra.TranslateList[i]).nID))
                {
                    m_pExtra.FeatureText = ((TranslateList)m_pExtra.TranslateList[i]).csFeatureText;
                    return;
                }
            }
        }
		/// <summary>
        /// Defaults the permission choice.
        /// </summary>
        /// <param name="csEvent">The cs event.</param>
        /// <param name="csAppComment">The cs app comment.</param>
        /// <returns></returns>
        private bool DefaultPermissionChoice(string csEvent, string csAppComment)
        {
            // An unrecognised permission value denies only when SomebodyHasPermissions is set, and
            // allows otherwise.
            bool bResult = true;
            //could only happen because the supervisor file access is denied so ignore it
            if (m_pExtra.SomebodyHasPermissions)
            {
				StringBuilder sbText = new StringBuilder();
				sbText.Append(m_csAction);
                AddAuditEntry(sbText.ToString(), string.Empty, csEvent, csAppComment, string.Empty);
                if (m_showDisallowDialog)
                {
                    sbText.Append(m_oneColon + m_userName);
                    ShowMessageForCurrentCulture(sbText.ToString());
                }
                bResult = false;
            }
            return bResult;
        }

		/// <summary>
        /// Allows the permission.
        /// </summary>
        /// <param name="csEvent">The cs event.</param>
        /// <param name="OptionBits">The option bits.</param>
        /// <returns></returns>
		private bool AllowPermission(string csEvent, int OptionBits)
		{
			bool bCommentRequired;
			// Option bits 5 or 1 demand a comment; any other value allows without a dialog.
			if (OptionBits == 5)
			{
				bCommentRequired = true;
			}
			else
			{
				bCommentRequired = OptionBits == 1;
			}
			string tempComments = string.Empty;
			bool bResult = true;
			if (bCommentRequired)
			{
				bResult = false;
				string [] tempVal = (string[]) m_pExtra.CommentList.ToArray(typeof(string));
				var dlg = new FormComment();
				// The comment list is copied to an array because the dialog takes it by reference.
				dlg.Initialize(bCommentRequired, m_pExtra.UsePredefinedCommentList, ref tempVal);
				dlg.Text = m_pExtra.FeatureText;
			    DialogResult dlgResult;
				// With dialogs suppressed the form is never shown: the result counts as OK, and
				// the form's initial Comments value is taken.
				if (SuppressDialog)
                {
					dlgResult = DialogResult.OK;
                    tempComments = dlg.Comments;
                }
				else
				{
					dlgResult = dlg.ShowDialog();
					tempComments = dlg.Comments;
				}
				// Cancel keeps the result false, so the action is refused but still audited below.
				if (dlgResult == DialogResult.OK)
				{
					m_pExtra.Comment = tempComments;
					bResult = true;
			    }
			}
			// Allowed is audited only when the outi file exists, with the entered comment as the
			// user response. The record's Comments field then falls back to Allowed.
			if (m_isoutiExist)
			{
				AddAuditEntry(m_csAllowed, tempComments, csEvent, string.Empty, string.Empty);
			}
			return bResult;
        }

		/// <summary>
        /// Disallows the permission.
        /// </summary>
        /// <param name="csEvent">The cs event.</param>
        /// <param name="csAppComment">The cs app comment.</param>
        /// <returns></returns>
		private bool DisallowPermission(string csEvent, string csAppComment)
		{
			string tempComments = string.Empty;
			// Always refuses and audits Disallowed; no message box is shown here.
			AddAuditEntry(m_csDisallowed, tempComments, csEvent, csAppComment, string.Empty);
			return false;
		}

		/// <summary>
        /// Determines whether [is out of tries] [the specified n tries].
        /// </summary>
        /// <param name="nTries">The n tries.</param>
        /// <returns>
        /// 	<c>true</c> if [is out of tries] [the specified n tries]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsOutOfTries(int nTries)
		{
			// With m_MaxTries 3, counts 0, 1 and 2 leave tries and 3 is out.
			return (nTries > (m_MaxTries - 1));
		}

        /// <summary>
        /// Gets the user name password and comment.
        /// </summary>
        /// <param name="dlg">The DLG.</param>
        /// <param name="dlg2">The DLG2.</param>
        /// <param name="tempComments">The temp comments.</param>
        /// <param name="tempSuperPassword">The temp super password.</param>
        /// <param name="tempSuperUser">The temp super user.</param>
        /// <returns></returns>
		private DialogResult GetUserNamePasswordAndComment(FormSupervisorPassword dlg, FormPassword dlg2,
		                                                   out string tempComments, out string tempSuperPassword,
		                                                   out string tempSuperUser)
        {
			tempComments = string.Empty;
			tempSuperPassword = string.Empty;
			tempSuperUser = string.Empty;
            DialogResult dlgResult = DialogResult.OK;
            // The first matching case wins: suppressed supervisor dialog, then suppressed password
            // dialog, then showing whichever dialog was passed. Suppressed paths return OK with
            // the SetTestCaseValues credentials and the fixed Comments text. With both dialogs
            // null, OK is returned with empty strings.
            if (SuppressDialog && dlg != null)
            {
                tempSuperUser = testSuperName;
                tempSuperPassword = testSuperPwd;
                tempComments = m_Comments;
            }
            else if (SuppressDialog && dlg2 != null)
            {
                // The password form's preset user name is kept, so the name check in
                // PasswordPermission passes for the logged-on user.
                tempSuperUser = dlg2.User;
                tempSuperPassword = testUserPwd;
                tempComments = m_Comments;
            }
            else if (dlg2 != null)
            {
                dlgResult = dlg2.ShowDialog();
                tempSuperUser = dlg2.User;
                tempSuperPassword = dlg2.Password;
                tempComments = dlg2.Comments;
            }
            else if (dlg != null)
            {
                dlgResult = dlg.ShowDialog();
                tempSuperUser = dlg.SupervisorName;
				tempSuperPassword = dlg.Password;
				tempComments = dlg.Comments;
			}
			return dlgResult;
		}

		/// <summary>
		/// Adds the audit entry.
		/// </summary>
		/// <param name="sItemChanged">The s item changed.</param>
		/// <param name="sUserResponse">The s user response.</param>
		/// <param name="csEvent">The cs event.</param>
		/// <param name="csAppComment">The cs app comment.</param>
		/// <param name="csSuperName">Name of the cs super.</param>
		private void AddAuditEntry(string sItemChanged, string sUserResponse, string csEvent, string csAppComment,
		                           string csSuperName)
		{
			// Nothing is recorded while auditing is switched off.
			if (m_OKtoAuditLog)
			{
			    var recordComputer = Environment.MachineName;
			    // A supervisor or signer name, when given, becomes the record's user; otherwise
			    // the process user's logon name is used.
			    var recordUser = !string.IsNullOrEmpty(csSuperName) ? csSuperName : m_userName;
			    var avCollection = new DBEventCollection();
				DBEventRecord recordCollection = new DBEventRecord();
				recordCollection.ComputerName = recordComputer;
				recordCollection.UserName = recordUser;
				// The full name is always the process user's, even when UserName holds a
				// supervisor.
				recordCollection.UserFullName = Secur32.GetCurrentUserFullName();
				recordCollection.ApplicationName = m_appName;
				recordCollection.DataSetName = m_pExtra.DataSet;
				recordCollection.InstanceName = m_pExtra.DataSet;
			    recordCollection.Event = csEvent;
			    // csAppComment must not be null. When it is empty, sItemChanged, such as Allowed
			    // or Denied, becomes the comment.
			    recordCollection.Comments = csAppComment.Length > 0 ? csAppComment : sItemChanged;
			    recordCollection.UserResponse = sUserResponse;
				recordCollection.DateTime = DateTime.Now;
				avCollection.Add(recordCollection);
				try
				{
					// A utility object handed in by the application takes precedence and is not
					// committed here. The session's own object is committed after each add. With
					// neither object, the record is not sent.
					CFRUtility remotePublish = m_pExtra.CFRUtilitiesFromApp as CFRUtility;
					if(remotePublish != null)
					{ 
						WindowsImpersonationContext wic =
							WindowsIdentity.Impersonate(IntPtr.Zero);

						remotePublish.AddEventRecords(avCollection, avCollection.Count);
			            wic.Undo();
					}
                    else if (remoteObject != null)
					{
                        WindowsImpersonationContext wic = WindowsIdentity.Impersonate(IntPtr.Zero);
                        remoteObject.AddEventRecords(avCollection, avCollection.Count);
						remoteObject.CommitAll(" ", " ");
						wic.Undo();
					}
                    avCollection.Clear();
				}
			    catch (Exception ex)
				{
					// Audit failures are logged and rethrown, which aborts the permission check
					// that called this.
					LogErrors(m_AddAuditEntry, m_TargetInvocationException + ex.Message + m_eoln + ex.StackTrace);
					throw;
				}
			}
			return;
		}

        /// <summary>
        /// Passwords the permission.
        /// </summary>
        /// <param name="csEvent">The cs event.</param>
        /// <param name="csAppComment">The cs app comment.</param>
        /// <param name="OptionBits">The option bits.</param>
        /// <returns></returns>
		private bool PasswordPermission(string csEvent, string csAppComment, int OptionBits)
        {
			// Also publishes, through TextComments, whether a comment was required.
			bool bCommentRequired = (m_comments = (OptionBits == 1));
			string [] tempVal = (string[]) m_pExtra.CommentList.ToArray(typeof(string));
			var dlg = new FormPassword();
			dlg.Initialize(bCommentRequired, m_pExtra.UsePredefinedCommentList, ref tempVal);
			dlg.Title = m_pExtra.FeatureText;
			// Preset with the logged-on name; only this user's own password is accepted.
			dlg.User = m_userName;
			int nTries = 0;
			bool bResult = false;
			// The loop ends on Cancel, on the third failure, or on a successful authentication.
			// Success sets bResult, so the loop ends after the signer is recorded.
			while (!bResult)
			{
			    DialogResult dlgResult = GetUserNamePasswordAndComment(null, dlg, out var tempComments,
			                                                           out var tempSuperPassword, out var tempSuperUser);
			    if (dlgResult != DialogResult.OK)
			    {
			        break;
			    }

			    // A different name counts as a failed try, and the form's name is reset before
			    // asking again.
			    if (tempSuperUser != m_userName)
			    {
			        nTries = HandleUserAndPasswordIfNotCurrentUser(csAppComment, csEvent, nTries);
			        if (IsOutOfTries(nTries))
			        {
			            break;
			        }
			        dlg.User = m_userName;
			        continue;
			    }

			    // Authentication against m_domainName must succeed and the service must be
			    // running; either failure counts as a rejected try. A wrong password on tries one
			    // and two shows 2 and then 1 more tries, and the third failure ends the loop with
			    // false.
			    if (!(bResult = FinSSClient.AuthenticateUser(m_domainName, tempSuperUser, tempSuperPassword)) ||
			        !FinSSClient.IsServiceRunning())
			    {
			        bResult = false;
			        nTries = HandlePasswordPermissionNotAuthenticated(csAppComment, csEvent, nTries);
			        if (IsOutOfTries(nTries))
			        {
			            break;
			        }
			        continue;
			    }
			    HandlePasswordPermissionIsAuthenticated(bCommentRequired, csAppComment, csEvent, tempComments, tempSuperUser);
			}
			return bResult;
        }

        /// <summary>
        /// Handles the password permission is authenticated.
        /// </summary>
        /// <param name="bCommentRequired">if set to <c>true</c> [b comment required].</param>
        /// <param name="csAppComment">The cs app comment.</param>
        /// <param name="csEvent">The cs event.</param>
        /// <param name="tempComments">The temp comments.</param>
        /// <param name="tempUser">The temp user.</param>
        private void HandlePasswordPermissionIsAuthenticated(bool bCommentRequired, string csAppComment, string csEvent,
                                                             string tempComments, string tempUser)
        {
            string comment = string.Empty;
            // The comment is stored only when required. The logon name, full name and time are
            // recorded for every accepted signature.
            if (bCommentRequired)
            {
                m_pExtra.Comment = tempComments;
                m_pExtra.CommentWhoSigned.Add(tempComments);
                comment = tempComments;
            }
            m_pExtra.LogOnNameWhoSigned.Add(tempUser);
            m_pExtra.FullNameWhoSigned.Add(FullName2(tempUser));
            DateTime t1 = DateTime.Now;
            m_pExtra.TimeSigned.Add(t1.ToString());
            // A null supervisor name makes the record carry the process user.
            AddAuditEntry(m_csAccepted, comment, csEvent, csAppComment, null);
        }

        /// <summary>
        /// Handles the password permission not authenticated.
        /// </summary>
        /// <param name="csAppComment">The cs app comment.</param>
        /// <param name="csEvent">The cs event.</param>
        /// <param name="nTries">The n tries.</param>
        /// <returns></returns>
        private int HandlePasswordPermissionNotAuthenticated(string csAppComment, string csEvent, int nTries)
        {
            AddAuditEntry(m_csRejected, string.Empty, csEvent, csAppComment, null);

            //disallow passwords such as super user's on too
            if (!IsOutOfTries(++nTries))
            {
                // remains is 2 after the first failure and 1 after the second. No message follows
                // the failure that exhausts the tries.
                int remains = m_MaxTries - nTries;
                String strMsg = m_client.GetErrorText + m_crlf + m_Youhave + remains +
                                               m_moretries;

                ShowMessageForCurrentCulture(strMsg);

                if (m_showDisallowDialog)
                {
                    String str = m_XcaliburSecurity + m_client.GetErrorText;
                    ShowMessageForCurrentCulture(str);
                }
            }
            return nTries;
        }

        /// <summary>
        /// Handles the user and password if not current user.
        /// </summary>
        /// <param name="csAppComment">The cs app comment.</param>
        /// <param name="csEvent">The cs event.</param>
        /// <param name="nTries">The n tries.</param>
        /// <returns></returns>
        private int HandleUserAndPasswordIfNotCurrentUser(string csAppComment, string csEvent, int nTries)
        {
            // Passes the logged-on name explicitly, so the rejection is recorded against the real
            // user rather than the typed name.
            AddAuditEntry(m_csRejected, string.Empty, csEvent, csAppComment, m_userName);
            //disallow passwords such as super user's on too
            if (!IsOutOfTries(++nTries))
            {
                int remains = m_MaxTries - nTries;
                String strMsg = m_Thisisnottheloggedinuser + m_Youhave + remains +
                                               m_moretries;

                ShowMessageForCurrentCulture(strMsg);

                if (m_showDisallowDialog)
                {
                    String str = m_XcaliburSecurity + m_Thisisnottheloggedinuser;
                    ShowMessageForCurrentCulture(str);
                }
            }
            return nTries;
        }

        /// <summary>
        /// Signatures the list permission.
        /// </summary>
        /// <param name="csEvent">The cs event.</param>
        /// <param name="csAppComment">The cs app comment.</param>
        /// <param name="OptionBits">The option bits.</param>
        /// <returns></returns>
		private bool SignatureListPermission(string csEvent, string csAppComment, int OptionBits)
        {
			// Option bits 4 or 5 demand the current user's own signature first, and 5 also demands
			// a comment. When m_nID has an entry in SignatureList, each of its groups must then
			// sign. If neither applies, the action is allowed.
			bool bResult = true;
			bool bFound = false;
			int i;
			for (i=0; i<m_pExtra.NumberOfSignatures; i++)
			{
			    var signatureData = (SignatureList)m_pExtra.SignatureList[i];
				if ((signatureData.nID == m_nID))
				{
					bFound = true;
					break;
				}
			}

			bool bNoComments = false;
			if (OptionBits == 5)
			{
				bNoComments = true;
			}

		    // For example, OptionBits 4 with an entry for the ID asks the user to sign, then asks
		    // for one signer per listed group. OptionBits 0 with an entry skips the user's own
		    // signature.
		    if (bFound || bNoComments || (OptionBits == 4))
		    {
		        // bNoComments, despite its name, forces a comment.
		        bool bCommentRequired = bNoComments ? true : (OptionBits == 1);
				if (bNoComments || (OptionBits == 4))
				{
					bResult = GetUsersSignature(bCommentRequired, csAppComment, csEvent);
				}
				if (bFound)
				{
					if (bResult)
					{
						bResult = SignatureListMatchesAndReultedOK(bCommentRequired, bResult, csAppComment, csEvent);
					}
				}
		    }
		    return bResult;
        }

        /// <summary>
        /// Signatures the list matches and reulted OK.
        /// </summary>
        /// <param name="bCommentRequired">if set to <c>true</c> [b comment required].</param>
        /// <param name="bResult">if set to <c>true</c> [b result].</param>
        /// <param name="csAppComment">The cs app comment.</param>
        /// <param name="csEvent">The cs event.</param>
        /// <returns></returns>
		private bool SignatureListMatchesAndReultedOK(bool bCommentRequired, bool bResult, string csAppComment, string csEvent)
		{
			// Finds the same entry again by m_nID and asks each listed group in turn, numbering
			// them 1 of n, 2 of n and so on. The first refusal stops the rest.
			int nID = GetMatchingPermissionIndex();
			if (nID > -1)
			{
			    var signatureData = (SignatureList)m_pExtra.SignatureList[nID];
                int numberOfGroups = signatureData.csSignatureGroups.Length;
				for (int j = 0; j < numberOfGroups; j++)
				{
                    signatureData = (SignatureList)m_pExtra.SignatureList[nID];
				    bResult = VerifySignatureList(csEvent, csAppComment, bCommentRequired, numberOfGroups,
				                                          j + 1, signatureData.csSignatureGroups[j]);
				    if (!bResult)
				    {
				        break;
				    }
				}
			}
			return bResult;
		}

		/// <summary>
        /// Gets the index of the matching permission.
        /// </summary>
        /// <returns></returns>
        private int GetMatchingPermissionIndex()
        {
            // Index of the first SignatureList entry for m_nID, or -1 when there is none.
            int nID = -1;
            for (int i = 0; i < m_pExtra.SignatureList.Count; i++)
            {
                var signatureData = (SignatureList)m_pExtra.SignatureList[i];
                if (m_nID == signatureData.nID)
                {
                    nID = i;
                    break;
                }
            }
            return nID;
        }

        /// <summary>
        /// Gets the users signature.
        /// </summary>
        /// <param name="bCommentRequired">if set to <c>true</c> [b comment required].</param>
        /// <param name="csAppComment">The cs app comment.</param>
        /// <param name="csEvent">The cs event.</param>
        /// <returns></returns>
        private bool GetUsersSignature(bool bCommentRequired, string csAppComment, string csEvent)
        {
            bool bResult;
            string[] tempVal = (string[])m_pExtra.CommentList.ToArray(typeof(string));
            var dlg = new FormPassword();
            dlg.Initialize(bCommentRequired, m_pExtra.UsePredefinedCommentList, ref tempVal);
            dlg.Text = Convert.ToString(m_RunApplicationOperatorUseAllowed, System.Threading.Thread.CurrentThread.CurrentCulture);
            dlg.Title = m_pExtra.FeatureText;
            dlg.User = m_userName;
            bResult = false;
            bool mustUseOKPath = false;
            int nTries = 0;
            while (!bResult)
            {
                DialogResult dlgResult = GetUserNamePasswordAndComment(null, dlg, out var tempComments,
                                                                       out var tempSuperPassword, out var tempSuperUser);
                if (dlgResult != DialogResult.OK)
                {
                    break;
                }
                // A name other than the process user's forces the failure path even with a valid
                // password, so only the user's own signature is accepted.
                if (tempSuperUser != Environment.UserName)
                {
					mustUseOKPath = true;
                }

                bResult = FinSSClient.AuthenticateUser(m_domainName, tempSuperUser, tempSuperPassword);
                if (!bResult || mustUseOKPath || !FinSSClient.IsServiceRunning())
                {
                    // Resets both flags so the next attempt starts clean.
                    bResult = mustUseOKPath = false;
                    nTries = HandleSignatureListNotAuthenticated(csAppComment, csEvent, dlg, nTries, tempComments);
                    if (IsOutOfTries(nTries))
                    {
                        break;
                    }

                    continue;
                }
                HandleSignatureListAuthenticatedOK(bCommentRequired, csAppComment, csEvent, tempComments, tempSuperUser);
            }
            return bResult;
        }

        /// <summary>
        /// Handles the signature list authenticated OK.
        /// </summary>
        /// <param name="bCommentRequired">if set to <c>true</c> [b comment required].</param>
        /// <param name="csAppComment">The cs app comment.</param>
        /// <param name="csEvent">The cs event.</param>
        /// <param name="tempComments">The temp comments.</param>
        /// <param name="tempUser">The temp user.</param>
        private void HandleSignatureListAuthenticatedOK(bool bCommentRequired, string csAppComment, string csEvent,
                                                        string tempComments, string tempUser)
        {
            string comment = string.Empty;
            if (bCommentRequired)
            {
                m_pExtra.Comment = tempComments;
                m_pExtra.CommentWhoSigned.Add(tempComments);
                comment = tempComments;
            }

            m_pExtra.LogOnNameWhoSigned.Add(tempUser);
            m_pExtra.FullNameWhoSigned.Add(FullName2(tempUser));
            DateTime t1 = DateTime.Now;
            String t2 = t1.ToString();
            m_pExtra.TimeSigned.Add(t2);
            // Logged with an empty supervisor name, so the record carries the process user.
            AddAuditEntry(m_Currentusersignatureaccepted, comment, csEvent, csAppComment, string.Empty);
        }

        /// <summary>
        /// Handles the signature list not authenticated.
        /// </summary>
        /// <param name="csAppComment">The cs app comment.</param>
        /// <param name="csEvent">The cs event.</param>
        /// <param name="dlg">The DLG.</param>
        /// <param name="nTries">The n tries.</param>
        /// <param name="tempComments">The temp comments.</param>
        /// <returns></returns>
        private int HandleSignatureListNotAuthenticated(string csAppComment, string csEvent, FormPassword dlg,
                                                        int nTries, string tempComments)
        {
            // Resets the form's name to the process user before the next attempt.
            dlg.User = System.Environment.UserName;
            AddAuditEntry(m_Currentusersignaturedenied, tempComments, csEvent, csAppComment, m_userName);
            if (!IsOutOfTries(++nTries))
            {
                int remains = m_MaxTries - nTries;
                string strMsg = m_client.GetErrorText + m_crlf + m_Youhave + remains + m_moretries;
                // ShowMessage shows the same text as the culture variant would for a string.
                ShowMessage(strMsg);
                if (m_showDisallowDialog)
                {
                    string str = m_XcaliburSecurity + m_client.GetErrorText;
                    ShowMessageForCurrentCulture(str);
                }
            }
            return nTries;
        }

        /// <summary>
        /// Verifies the signature list.
        /// </summary>
        /// <param name="csEvent">The cs event.</param>
        /// <param name="csAppComment">The cs app comment.</param>
        /// <param name="bCommentRequired">if set to <c>true</c> [b comment required].</param>
        /// <param name="nNumSigsRequired">The n num sigs required.</param>
        /// <param name="val">The val.</param>
        /// <param name="csAuthorizationGroup">The cs authorization group.</param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
		private bool VerifySignatureList(string csEvent, string csAppComment, bool bCommentRequired, int nNumSigsRequired,
		                                 int val, string csAuthorizationGroup)
        {
            // Caption part such as ( 1 of 2 ), placed between the group name and the feature text.
            string signatureCount = m_inParenthesis + val + m_of + nNumSigsRequired + m_outParenthesis;
			string[] tempVal = (string[]) m_pExtra.CommentList.ToArray(typeof(string));
			var dlg = new FormSupervisorPassword();
			dlg.Initialize(bCommentRequired, m_pExtra.UsePredefinedCommentList, ref tempVal);
			// An empty group name puts the dialog into signature-list mode.
			if(string.IsNullOrEmpty(csAuthorizationGroup))
			{
				dlg.SignatureList = true;
			}
			// Example caption: group CORP\QA, signer 1 of 2 and feature Print report give CORP\QA(
			// 1 of 2 ) Print report.
			if (m_pExtra.FeatureText != null)
				dlg.Text = csAuthorizationGroup + signatureCount + m_oneSpace + m_pExtra.FeatureText;
			bool bResult = false;
			int nTries=0;
			while (!bResult)
			{
			    DialogResult dlgResult = GetUserNamePasswordAndComment(dlg, null, out var tempComments,
			                                                           out var tempSuperPassword, out var tempSuperUser);
			    if (dlgResult == DialogResult.OK)
			    {
			        // May shorten m_domainName when the process user is named Administrator or
			        // Admin.
			        GetStrippedDomainNameForAdmin();

			        // Membership is checked before the password. A non-member costs a try but gets
			        // no remaining-tries message.
			        if (!UserIsMemberOfGroup(tempSuperUser, csAuthorizationGroup))
			        {
			            var messageText = tempSuperUser + m_isnotamemberof + csAuthorizationGroup;
			            ShowMessage(messageText);
			            var itemChanged = m_Signature + val + m_of + nNumSigsRequired + m_lcDenied;
			            // The denial is recorded against the name in the supervisor form.
			            AddAuditEntry(itemChanged, tempComments, csEvent, csAppComment, dlg.SupervisorName);
			            if (IsOutOfTries(++nTries))
			            {
			                break;
			            }
			        }
			        else
			        {
			            string tempDomainName = string.Empty;
			            // A domain prefix on the group that differs from the user's domain is used
			            // for authentication. Group OTHER\QA with m_domainName CORP authenticates
			            // in OTHER.
			            int nSlashIndex = csAuthorizationGroup.IndexOf('\\');
			            if (nSlashIndex > -1)
			            {
			                tempDomainName = csAuthorizationGroup.Substring(0, nSlashIndex);
			            }
			            if (!string.IsNullOrEmpty(tempDomainName) && tempDomainName != m_domainName)
			            {
			                bResult = FinSSClient.AuthenticateUser(tempDomainName, tempSuperUser, tempSuperPassword);
			            }
			            else
			            {
			                bResult = FinSSClient.AuthenticateUser(m_domainName, tempSuperUser, tempSuperPassword);
			            }

			            if (!bResult || !FinSSClient.IsServiceRunning())
			            {
			                bResult = false;
			                nTries = VerifyAuthenticateFailed(csAppComment, csEvent, nNumSigsRequired, nTries, tempComments,
			                                                  tempSuperUser, val);
			                if (IsOutOfTries(nTries))
			                {
			                    break;
			                }
			                continue;
			            }
			            // Success ends the loop, and the signer is recorded for SignatureRecord
			            // and the signature lists.
			            VerifyAuthenticateSucceeded(bCommentRequired, csAppComment, csEvent, nNumSigsRequired, tempComments,
			                                        tempSuperUser, val);
			        }
			    }
			    else
			    {
			        bResult = false;
			        break;
			    }
			}
			return bResult;
		}

        /// <summary>
        /// Verifies the authenticate succeeded.
        /// </summary>
        /// <param name="bCommentRequired">if set to <c>true</c> [b comment required].</param>
        /// <param name="csAppComment">The cs app comment.</param>
        /// <param name="csEvent">The cs event.</param>
        /// <param name="nNumSigsRequired">The n num sigs required.</param>
        /// <param name="tempComments">The temp comments.</param>
        /// <param name="tempUser">The temp user.</param>
        /// <param name="val">The val.</param>
        private void VerifyAuthenticateSucceeded(bool bCommentRequired, string csAppComment, string csEvent,
                                                 int nNumSigsRequired, string tempComments, string tempUser, int val)
        {
            var comment = string.Empty;
            if (bCommentRequired)
            {
                m_pExtra.Comment = tempComments;
                m_pExtra.CommentWhoSigned.Add(tempComments);
                comment = tempComments;
            }
            var itemChanged = m_Signature + val + m_of + nNumSigsRequired + m_lcaccepted;
            // Records Signature n of m accepted, with the signer as the audit user.
            AddAuditEntry(itemChanged, comment, csEvent, csAppComment, tempUser);

            m_pExtra.LogOnNameWhoSigned.Add(tempUser);
            m_pExtra.FullNameWhoSigned.Add(FullName2(tempUser));
            var dateTime = DateTime.Now;
            var time = dateTime.ToString();
            m_pExtra.TimeSigned.Add(time);
        }

        /// <summary>
        /// Verifies the authenticate failed.
        /// </summary>
        /// <param name="csAppComment">The cs app comment.</param>
        /// <param name="csEvent">The cs event.</param>
        /// <param name="nNumSigsRequired">The n num sigs required.</param>
        /// <param name="nTries">The n tries.</param>
        /// <param name="tempComments">The temp comments.</param>
        /// <param name="tempUser">The temp user.</param>
        /// <param name="val">The val.</param>
        /// <returns></returns>
        private int VerifyAuthenticateFailed(string csAppComment, string csEvent, int nNumSigsRequired, int nTries,
                                             string tempComments, string tempUser, int val)
        {
            int tempVal = nNumSigsRequired;
            string itemChanged = m_Signature + val + m_of + tempVal + m_lcDenied;
            AddAuditEntry(itemChanged, tempComments, csEvent, csAppComment, tempUser);
            
            if (!IsOutOfTries(++nTries))
            {
                var remains = m_MaxTries - nTries;
                var strMsg = string.Empty;
                if (m_domainName != null)
                {
                    // On a local logon, where the domain name equals the machine name, a fixed
                    // unknown-user-or-bad-password text replaces the client's error text.
                    strMsg = m_domainName == System.Environment.MachineName
                                     ? m_LogonfailureUnknownusernameorbadpassword + m_crlf + m_Youhave +
                                       remains + m_moretries
                                     : m_client.GetErrorText + m_crlf + m_Youhave + remains + m_moretries;
                }
                ShowMessageForCurrentCulture(strMsg);
                if (m_showDisallowDialog)
                {
                    var strMsg2 = m_XcaliburSecurity + m_client.GetErrorText;
                    ShowMessageForCurrentCulture(strMsg2);
                }
            }

            return nTries;
        }

        /// <summary>
        /// Supers the pass permission.
        /// </summary>
        /// <param name="csEvent">The cs event.</param>
        /// <param name="csAppComment">The cs app comment.</param>
        /// <param name="OptionBits">The option bits.</param>
        /// <returns></returns>
        [CLSCompliant(false)]
        protected bool SuperPassPermission(string csEvent, string csAppComment, int OptionBits)
		{
			// A supervisor must authenticate and must also hold Allow or Password for the same
			// packed ID in their own permission list.
			bool bCommentRequired = (OptionBits == 1);
			var dlg = new FormSupervisorPassword();
			string[] tempVal = (string[]) m_pExtra.CommentList.ToArray(typeof(string));
			dlg.Initialize(bCommentRequired, m_pExtra.UsePredefinedCommentList, ref tempVal);
			// A title set through DialogTitle replaces the default prefix plus feature text.
			string temp = !string.IsNullOrEmpty(m_dialogTitle) ? m_dialogTitle : m_Supervisorpermission + m_pExtra.FeatureText;
			dlg.Text = Convert.ToString(temp, System.Threading.Thread.CurrentThread.CurrentCulture);
			bool bResult = false;
			string tempSuperUser = string.Empty;
			int nTries=0;
			while (!bResult)
			{
			    DialogResult dlgResult = GetUserNamePasswordAndComment(dlg, null, out var tempComments,
			                                                           out var tempSuperPassword, out tempSuperUser);
			    if (dlgResult != DialogResult.OK)
			    {
			        break;
			    }

			    GetStrippedDomainNameForAdmin();

			    // A failed authentication or a stopped service counts a try and shows the
			    // remaining count.
			    if (!FinSSClient.AuthenticateUser(m_domainName, tempSuperUser, tempSuperPassword) ||
			        !FinSSClient.IsServiceRunning())
			    {
			        bResult = false;
			        nTries = HandleIncorrectSupervisorName(csAppComment, csEvent, nTries, tempComments, tempSuperUser);
			        if (IsOutOfTries(nTries))
			        {
			            break;
			        }
			        continue;
			    }
			    bool disallowShown;
			    bResult = HandleCorrectSupervisorName(bCommentRequired, csAppComment, csEvent, out disallowShown,
			                                              tempComments, tempSuperUser);
			    // Stops once the not-authorized message was shown. Otherwise an authenticated but
			    // unpermitted supervisor also costs a try, so three such attempts end the loop.
			    if (disallowShown || (!bResult && IsOutOfTries(++nTries)))
			    {
			        break;
			    }
			}
			//for a case where we want to authorize user but don't want audit the records
			if ( !m_OKtoAuditLog && !tempSuperUser.Equals(m_superName) )
			{
				// With auditing off, the last typed supervisor name is remembered even when no
				// attempt succeeded.
				m_superName = tempSuperUser;
			}
			return bResult;
        }

        /// <summary>
        /// Handles the correct supervisor name.
        /// </summary>
        /// <param name="bCommentRequired">if set to <c>true</c> [b comment required].</param>
        /// <param name="csAppComment">The cs app comment.</param>
        /// <param name="csEvent">The cs event.</param>
        /// <param name="disallowShown">if set to <c>true</c> [disallow shown].</param>
        /// <param name="tempComments">The temp comments.</param>
        /// <param name="tempSuperUser">The temp super user.</param>
        /// <returns></returns>
        private bool HandleCorrectSupervisorName(bool bCommentRequired, string csAppComment, string csEvent,
                                                 out bool disallowShown, string tempComments, string tempSuperUser)
        {
            disallowShown = false;
            string sComment = string.Empty;
            // The comment is stored before the permission check, so it is kept whichever way the
            // check goes.
            if (bCommentRequired)
            {
                m_pExtra.Comment = tempComments;
                m_pExtra.CommentWhoSigned.Add(tempComments);
                sComment = tempComments;
            }

            // Loads and caches the supervisor's own permission list when the name changed.
            bool bResult = IsSupervisorAllowed(tempSuperUser);
            if (bResult)
            {
                PostAuditEntrySupervisorAccepted(csAppComment, sComment, csEvent, tempSuperUser);
            }
            else
            {
                AddAuditEntry(m_superNamevisorRejected, sComment, csEvent, csAppComment, tempSuperUser);
                if (m_showDisallowDialog)
                {
                    // An override returning false keeps SuperPassPermission retrying instead of
                    // stopping.
                    disallowShown = EntrantNotAllowedForThisOperation();
                }
            }
            return bResult;
        }

		/// <summary>
		/// Entrants the not allowed for this operation.
		/// </summary>
		/// <returns></returns>
		protected virtual bool EntrantNotAllowedForThisOperation()
        {
			// Returning true tells SuperPassPermission that a message was shown and the loop
			// should end.
			ShowMessageForCurrentCulture(m_Supervisornotauthorized);
			return true;
        }

        /// <summary>
        /// Handles the incorrect supervisor name.
        /// </summary>
        /// <param name="csAppComment">The cs app comment.</param>
        /// <param name="csEvent">The cs event.</param>
        /// <param name="nTries">The n tries.</param>
        /// <param name="tempComments">The temp comments.</param>
        /// <param name="tempSuperUser">The temp super user.</param>
        /// <returns></returns>
        private int HandleIncorrectSupervisorName(string csAppComment, string csEvent, int nTries, string tempComments,
                                                  string tempSuperUser)
        {

            // Recorded against the typed supervisor name.
            AddAuditEntry(m_superNamevisorRejected, tempComments, csEvent, csAppComment, tempSuperUser);

            if (!IsOutOfTries(++nTries))
            {
                int remains = m_MaxTries - nTries;
                if (m_domainName != null)
                {
                    string strMsg;
                    // Local logons get a fixed logon-failure text; domain logons get the client's
                    // error text.
                    if (m_domainName == System.Environment.MachineName)
                    {
                        strMsg = m_LogonfailureUnknownusernameorbadpassword + m_crlf + m_Youhave +
                                         remains +
                                         m_moretries;
                    }
                    else
                    {
                        strMsg = m_client.GetErrorText + m_crlf + m_Youhave + remains + m_moretries;
                    }
                    ShowMessageForCurrentCulture(strMsg);
                }

                // Overridable hook for the extra disallow message.
                HandleIncorrectSupervisorNameShowDisallowDialog();
            }
            return nTries;
        }

		/// <summary>
		/// Handles the incorrect supervisor name show disallow dialog.
		/// </summary>
		protected virtual void HandleIncorrectSupervisorNameShowDisallowDialog()
        {
            if (m_showDisallowDialog)
            {
				string strMsg = m_XcaliburSecurity + m_client.GetErrorText;
				ShowMessageForCurrentCulture(strMsg);
            }
        }

		/// <summary>
        /// Posts the audit entry supervisor accepted.
        /// </summary>
        /// <param name="csAppComment">The cs app comment.</param>
        /// <param name="csComment">The cs comment.</param>
        /// <param name="csEvent">The cs event.</param>
        /// <param name="tempSuperUser">The temp super user.</param>
        private void PostAuditEntrySupervisorAccepted(string csAppComment, string csComment, string csEvent,
                                                      string tempSuperUser)
        {
            // Records the supervisor as a signer, so SignatureRecord and the list methods report
            // the approval.
            AddAuditEntry(m_superNamevisorAccepted, csComment, csEvent, csAppComment, tempSuperUser);

            m_pExtra.LogOnNameWhoSigned.Add(tempSuperUser);
            m_pExtra.FullNameWhoSigned.Add(FullName2(tempSuperUser));
            DateTime t1 = DateTime.Now;
            string t2 = t1.ToString();
            m_pExtra.TimeSigned.Add(t2);
        }

        /// <summary>
        /// Determines whether [is supervisor allowed] [the specified super name].
        /// </summary>
        /// <param name="superName">The super name.</param>
        /// <param name="id">The id.</param>
        /// <param name="groupId">The group id.</param>
        /// <returns>
        /// 	<c>true</c> if [is supervisor allowed] [the specified super name]; otherwise, <c>false</c>.
        /// </returns>
        [CLSCompliant(false)]
        public bool IsSupervisorAllowed(string superName, uint id, uint groupId)
        {
            // Sets m_nID so the supervisor is checked for that packed ID.
            m_nID = Get_nID(id, groupId);
            return IsSupervisorAllowed(superName);
        }

        /// <summary>
        /// Determines whether [is supervisor allowed] [the specified super name].
        /// </summary>
        /// <param name="superName">The super name.</param>
        /// <returns></returns>
        private bool IsSupervisorAllowed(string superName)
        {
            // A reload runs the full load for the supervisor. It re-reads translations, global
            // flags, workbook paths and authorization into the shared ExtraData and refreshes
            // m_domainName. Signature groups are skipped unless the supervisor is the logged-on
            // user.
            if (superName != m_superName)
            {
                m_superName = superName;
                m_psplSuperPermission = InitializeNamedPermissionList(superName);
            }
            bool result = false;
            PermissionList splP = GetPermissionFromID(m_psplSuperPermission);
            if (splP.Id >= 0)
            {
                switch (splP.Permission)
                {
                    // Only Password and Allow let a supervisor approve. Any other permission, or
                    // an unlisted ID, refuses with a message.
                    case PermissionXcalibur.Password:
                    case PermissionXcalibur.Allow:
                        result = true;
                        break;
                    default:
                        DisplayEntrantNotAllowed(superName);
                        break;
                }
            }
            else
            {
                DisplayEntrantNotAllowed(superName);
            }
            return result;
        }

		/// <summary>
		/// Displays the entrant not allowed.
		/// </summary>
		/// <param name="name">The name.</param>
		protected virtual void DisplayEntrantNotAllowed(string name)
        {
			// Shown through ShowMessage, so under SuppressDialog the message goes to the log file.
			string temp = name + m_isnotasupervisorandisnotauthorizedtopermitthisaction;
            ShowMessage(temp);
        }

        /// <summary>
        /// Gets the strip_ domain_ name_ for_ admin.
        /// </summary>
        private void GetStrippedDomainNameForAdmin()
        {
            // Applies only when the process user is named exactly Administrator or Admin and the
            // domain name contains a dot; a.b.c then becomes b.
            if (System.Environment.UserName == m_Administrator || System.Environment.UserName == m_Admin)
            {
                string tempDomainName = System.Environment.UserDomainName;
                if (tempDomainName.Contains(m_periodSeparator))
                {
                    string[] domainParsedArray = tempDomainName.Split(m_periodSeparator.ToCharArray()[0]);
                    m_domainName = domainParsedArray[domainParsedArray.Length - 2];
                }
            }
        }

        /// <summary>
        /// Maps a packed feature ID to the text used as the dialog title for that feature.
        /// </summary>
        private struct TranslateList
        {
			public TranslateList(int nid, string featureText)
			{
				nID = nid;
				csFeatureText = featureText;
			}

			public int nID;

			public string csFeatureText;
		}

        /// <summary>
        /// Packed ID plus, in order, the groups from each of which one signer is required.
        /// </summary>
        private struct SignatureList
        {
            public int nID;

            public string[] csSignatureGroups;

			public void ResetGroups(int nIDx, ArrayList MulVal)
            {
				nID = nIDx;
				// Replaced by a fresh array sized to the values, so reusing an entry drops its
				// earlier groups.
				csSignatureGroups = null;
				csSignatureGroups = new string[MulVal.Count];
				for (int i=0; i<MulVal.Count; i++)
				{
					csSignatureGroups[i] = MulVal[i].ToString();
				}
			}
		}

        /// <summary>
        /// Private group name with a fixed-size member array; slots not filled from the file stay
        /// null.
        /// </summary>
        private struct PrivateGroups
        {
			public PrivateGroups(string groupName, int arraySize)
			{
				csGroupName = groupName;
				csMembers = new string[arraySize];
			}

			public string csGroupName;

			public string[] csMembers;
		}

		/// <summary>
		/// Sequential layout mirroring the native GROUP_USERS_INFO_0 record, whose only field
		/// points to a group name string.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		internal struct GROUP_USERS_INFO_0
		{
			public IntPtr grui0_name;
		}
		
	}
}
