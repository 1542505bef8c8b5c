using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace BrimerelFisher.Foundation.NativeMethods.Win32
{
	public static class NetApi32
    {
        //*******************************************************
        //* NetApiBuf
        //* This class is used to cleanup buffers returned
        //* by the NetXXXX API. This is a managed wrapper over 
        //* NetApiBufferFree
        //*******************************************************
        internal class NetApiBuf : MemoryBuf
        {
            //* Include NetApi32.dll and define method prototypes to be called
            [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
            private static extern int NetApiBufferFree(IntPtr Buffer);

            [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
            private static extern int NetApiBufferSize(IntPtr Buffer, out int bufSize);

            public int BufSize
            {
                get
                {
                    return this.GetBufferSize();
                }
            }
            protected override bool ReleaseHandle()
            {
                // The release counts as successful only when NetApiBufferFree returns 0. Any
                // nonzero status reports a failed release to the runtime.
                return (NetApiBufferFree(this.handle) == 0);
            }

            protected int GetBufferSize()
            {
                int size;
                // Throws Win32Exception on a nonzero status, so a caller never gets a size taken
                // from a failed call.
                int ret = NetApiBufferSize(this.handle, out size);
                if (ret != 0)
                    throw new Win32Exception(ret);
                return size;
            }
        }

        //* 0 indicates success
        internal const int NERR_Success = 0;

#region "Domain Functions"

        //* DS_DOMAIN_TRUST_TYPE
        //* Indicates the nature of the trust relationship
        //* between two domains.
        [Flags]
            internal enum DS_DOMAIN_TRUST_TYPE : uint
        {
            DS_DOMAIN_IN_FOREST = 0x0001,
            //* Set for the child and parent(s) in a domain tree.
            DS_DOMAIN_DIRECT_OUTBOUND = 0x0002,
            //* Set if the trust relationship exists between 
            //* the queried domain and another domain. The 
            //* information in the DS_DOMAIN_TRUSTS structure
            //* refers to the other domain.
            DS_DOMAIN_TREE_ROOT = 0x0004,
            //* Set for the root of an domain tree in the forest
            DS_DOMAIN_PRIMARY = 0x0008,
            //* Set for the primary domain of the queried server.
            DS_DOMAIN_NATIVE_MODE = 0x0010,
            //* Set if the domain is running in native mode.
            DS_DOMAIN_DIRECT_INBOUND = 0x0020,
            //* Set if the trust relationship exists between 
            //* another domain and the queried domain.
            DS_DOMAIN_VALID_FLAGS = 0x003F
            //* Valid flags range
        }

        //* DS_DOMAIN_TRUSTS
        //* Contains information about a trust relationship
        //* Used in calls to the DsEnumerateDomainTrusts Win32 API
        [StructLayout(LayoutKind.Sequential)]
            internal struct DS_DOMAIN_TRUSTS
        {
            [MarshalAs(UnmanagedType.LPWStr)]   //* flat-format name of the trusting domain
            public String NetbiosDomainName;

            [MarshalAs(UnmanagedType.LPWStr)]   //* DNS-format name of the trusting domain
            public String DnsDomainName;

            //* bit flag attributes of the trust (DS_DOMAIN_TRUST_TYPE)
            public DS_DOMAIN_TRUST_TYPE Flags;

            public UInt32 ParentIndex;
            //* zero-based index value into the DS_DOMAIN_TRUSTS
            //* trust relative to the local query

            public UInt32 TrustType;
            //* type of trust (TRUST_TYPE_*)

            public UInt32 TrustAttributes;
            //* specific TRUST_ATTRIBUTE_* flags

            public IntPtr DomainSid;
            //* control access to the trust object (SID*)

            public Guid DomainGuid;
            //* unique objectGUID attribute of the
            //* trust object in the trusting domain

        }

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern int DsEnumerateDomainTrusts(String ServerName, DS_DOMAIN_TRUST_TYPE Flags,
                                                            out NetApiBuf Domains, out UInt32 DomainCount);

        //* This structure is the same for both ANSI and UNICODE
        //* This contains the results of the DsGetDCName api
        [StructLayout(LayoutKind.Sequential)]
            internal struct DOMAIN_CONTROLLER_INFO
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public String DomainControllerName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public String DomainControllerAddress;
            public UInt32 DomainControllerAddressType;
            public Guid DomainGuid;
            [MarshalAs(UnmanagedType.LPWStr)]
            public String DomainName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public String DnsForestName;
            public UInt32 Flags;
            [MarshalAs(UnmanagedType.LPWStr)]
            public String DcSiteName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public String ClientSiteName;
        }

        [Flags]
            internal enum DsFlags : uint
        {
            DS_DIRECTORY_SERVICE_PREFERRED = 0x00000020,
            //* Directory Service designed
            DS_RETURN_DNS_NAME = 0x40000000,
            //* Build the name in DNS format
            DS_RETURN_FLAT_NAME = 0x80000000,
            //* Build the name in downlevel (NT4) format
            DS_IS_DNS_NAME = 0x00020000,
            //* Input name is in DNS format
            DS_IS_FLAT_NAME = 0x00010000,
            //* Input name is in downlevel format
        }

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern int DsGetDcName(String ComputerName, String DomainName,
                                                IntPtr DomainGuid, String SiteName,
                                                UInt32 Flags, out NetApiBuf buf);

        public static List<string> GetTrustedDomains()
        {
            List<string> result = new List<string>();

            // The buffer starts empty, which keeps the Dispose in the finally block valid even
            // when the API call throws first.
            NetApiBuf domains = new NetApiBuf();

            try
            {
                UInt32 dc;
                // A null server name queries the local computer. The flag set requests forest,
                // tree-root and both directions of direct trust.
                int ret = DsEnumerateDomainTrusts(null, DS_DOMAIN_TRUST_TYPE.DS_DOMAIN_IN_FOREST |
                                                        DS_DOMAIN_TRUST_TYPE.DS_DOMAIN_DIRECT_OUTBOUND |
                                                        DS_DOMAIN_TRUST_TYPE.DS_DOMAIN_TREE_ROOT |
                                                        DS_DOMAIN_TRUST_TYPE.DS_DOMAIN_DIRECT_INBOUND,
                                                     out domains, out dc);
                if (ret != 0)
                    throw new Win32Exception(ret);

                // dc is the number of DS_DOMAIN_TRUSTS records in the buffer. Reading past it
                // would address memory beyond the returned array.
                for (int i = 0; i < (int)dc; i++)
                {
                    DS_DOMAIN_TRUSTS std = domains.GetStructAt<DS_DOMAIN_TRUSTS>(i);
                    // Keeps only entries whose TrustType is 2, whose TrustAttributes has bit 0x4
                    // clear, and which are not flagged as the primary domain of the queried
                    // server. The NetBIOS name is collected, not the DNS name.
                    if (std.TrustType == 0x02 && ((std.TrustAttributes & 0x00000004) == 0) && ((std.Flags & DS_DOMAIN_TRUST_TYPE.DS_DOMAIN_PRIMARY) == 0))
                    {
                        result.Add(std.NetbiosDomainName);
                    }
                }
            }
            finally
            {
                // Frees the trust array on both the success and the exception paths. The names
                // already copied into result remain valid.
                domains.Dispose();
            }
            return result;
        }

        public static string GetDCNameDns(string domain)
        {
            // The input is declared as a flat (NetBIOS) name, and the controller name is requested
            // in DNS form.
            return DsGetDCName(domain, DsFlags.DS_DIRECTORY_SERVICE_PREFERRED | DsFlags.DS_IS_FLAT_NAME |
                                DsFlags.DS_RETURN_DNS_NAME);
        }

        public static string GetDCNameFlat(string domain)
        {
            // Same lookup as GetDCNameDns, but the controller name comes back in flat form.
            return DsGetDCName(domain, DsFlags.DS_DIRECTORY_SERVICE_PREFERRED | DsFlags.DS_IS_FLAT_NAME |
                                DsFlags.DS_RETURN_FLAT_NAME);
        }

        //* Gets a DC name in Dns format, if that fails then the flat
        //* name if that fails then an empty string. No exceptions are 
        //* thrown :)
        public static string GetDCNameAny(string domain)
        {
            try
            {
                // Only Win32Exception triggers the fallback. Any other exception type propagates
                // to the caller.
                return GetDCNameDns(domain);
            }
            catch (Win32Exception)
            {
                try
                {
                    return GetDCNameFlat(domain);
                }
                catch (Win32Exception)
                {
                    // An empty string is returned only after both the DNS and the flat lookups
                    // have failed.
                    return String.Empty;
                }
            }
        }

        internal static string DsGetDCName(string domain, DsFlags flags)
        {
            NetApiBuf netBuf = new NetApiBuf();

            try
            {
                // A null computer name runs the lookup from the local machine. IntPtr.Zero and a
                // null site mean no GUID or site constraint.
                int err = DsGetDcName(null, domain, IntPtr.Zero, null, (uint)flags, out netBuf);
                if (err != 0)
                    throw new Win32Exception(err);

                DOMAIN_CONTROLLER_INFO dci = netBuf.GetStructAt<DOMAIN_CONTROLLER_INFO>(0);
                // The name is copied out here, before the finally block frees the
                // DOMAIN_CONTROLLER_INFO buffer.
                return dci.DomainControllerName;
            }
            finally
            {
                netBuf.Dispose();
            }
        }
#endregion

#region "Group Functions"
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct NET_DISPLAY_GROUP
        {
            // The logon name of the group.
            [MarshalAs(UnmanagedType.LPWStr)]
            public string grp_name;

            // A comment associated with the group. For example, this member 
            // could be "Local Administrator Group" for the Administrators group.
            [MarshalAs(UnmanagedType.LPWStr)]
            public string grp_comment;

            // The relative identifier of the group.
            public uint grp_group_id;

            // The attributes of the group. This member can be a combination of the 
            // following values.
            public uint grp_attributes;

            // The index of the next group. This member provides no value if 
            // all groups have been enumerated.
            public uint grp_next_index;
        }

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern int NetQueryDisplayInformation(
            string ServerName, uint Level, uint Index, uint EntriesRequested,
            uint PreferedMaximumLength, out uint ReturnedEntryCount,
            out NetApiBuf SortedBuffer);

        //* Returns a list of global groups
        public static List<string> EnumGlobalGroups(string serverName)
        {
            List<string> result = new List<string>();

            NetApiBuf entryBuffer = new NetApiBuf();

            try
            {
                uint returnedEntryCount = 0;
                uint nextIndex = 0;
                int err = 0;

                while (true)
                {
                    // Level 3 returns NET_DISPLAY_GROUP records, up to 100 per call. nextIndex
                    // starts at 0 and later comes from the last record's grp_next_index, so each
                    // call resumes where the previous page ended.
                    err = NetQueryDisplayInformation(serverName, 3, nextIndex, 100, MAX_PREFERRED_LENGTH,
                                                        out returnedEntryCount, out entryBuffer);

                    // ERROR_MORE_DATA is not an error here. It means more pages remain, so only
                    // other nonzero codes throw.
                    if (err != NERR_Success && err != WinError.ERROR_MORE_DATA)
                    {
                        throw new Win32Exception(err);
                    }
                    else
                    {
                        //* a hack to remove the Domain Users display
                        //* when the target is the DC....
                        if (returnedEntryCount == 1)
                        {
                            NET_DISPLAY_GROUP ndg = entryBuffer.GetStructAt<NET_DISPLAY_GROUP>(0);
                            if (ndg.grp_name == "None")
                            {
                                // When the page holds a single group named "None", the count drops
                                // to zero. The loop below then adds nothing and leaves nextIndex
                                // unchanged.
                                returnedEntryCount--;
                            }
                        }

                        //* Read in the buffers
                        for (int i = 0; i < returnedEntryCount; i++)
                        {
                            NET_DISPLAY_GROUP ndg = entryBuffer.GetStructAt<NET_DISPLAY_GROUP>(i);
                            result.Add(ndg.grp_name);
                            // Only the last record's value matters. After a page of 100, the next
                            // call starts from the 100th record's grp_next_index.
                            nextIndex = ndg.grp_next_index;
                        }
                        //* Free the buffer
                        entryBuffer.Dispose();

                        //* Should we read some more data?
                        if (err != WinError.ERROR_MORE_DATA)
                            break;
                    }
                }
            }
            finally
            {
                // This runs after the per-page Dispose as well. Disposing a SafeHandle again
                // has no further effect.
                entryBuffer.Dispose();
            }
            return result;
        }

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern int NetLocalGroupEnum(String servername, uint level,
                                                        out NetApiBuf buf, UInt32 prefmaxlen,
                                                        out UInt32 entriesread, out UInt32 totalentries,
                                                        ref IntPtr resume_handle);

        [StructLayout(LayoutKind.Sequential)]
        internal struct LOCALGROUP_INFO_0
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public String lgrpi0_name;
        }

        public static List<string> EnumLocalGroups()
        {
            List<string> result = new List<string>();

            NetApiBuf buf = new NetApiBuf();

            try
            {
                IntPtr resume_handle = IntPtr.Zero;
                UInt32 entriesread, totalentries;
                int err = 0;

                while (true)
                {
                    // A null server enumerates local groups on this computer. Level 0 returns
                    // LOCALGROUP_INFO_0 name records, and resume_handle carries the position
                    // between calls.
                    err = NetLocalGroupEnum(null, 0, out buf, MAX_PREFERRED_LENGTH, out entriesread, out totalentries, ref resume_handle);
                    if (err != NERR_Success && err != WinError.ERROR_MORE_DATA)
                    {
                        throw new Win32Exception(err);
                    }
                    else
                    {
                        //* Read in the buffers
                        for (int i = 0; i < entriesread; i++)
                        {
                            result.Add(buf.GetStructAt<LOCALGROUP_INFO_0>(i).lgrpi0_name);
                        }
                        //* Free the buffer
                        buf.Dispose();    

                        //* Should we read some more data?
                        if (err != WinError.ERROR_MORE_DATA || (resume_handle == IntPtr.Zero))
                            break;                          
                    }
                }
            }
            finally
            {
                buf.Dispose();
            }
            return result;
        }

        [StructLayout(LayoutKind.Sequential)]
            internal struct GROUP_INFO_0
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public String grpi0_name;
        }

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern int NetGroupGetUsers(String ServerName, String GroupName,
                                                    uint Level, out NetApiBuf Buf, uint PrefMaxLen,
                                                    out uint EntriesRead, out uint TotalEntries,
                                                    ref IntPtr ResumeHandle);

        internal struct GROUP_USERS_INFO_0
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public String grui0_name;
        }

        public static List<string> NetGroupGetUsers(string serverName, string groupName)
        {
            List<string> result = new List<string>();

            NetApiBuf buf = new NetApiBuf();

            try
            {
                IntPtr resume_handle = IntPtr.Zero;
                uint entriesread, totalentries;

                while (true)
                {
                    // resume_handle starts at zero for the first page and is updated by the API
                    // for each later page.
                    int err = NetGroupGetUsers(serverName, groupName, 0, out buf, MAX_PREFERRED_LENGTH, out entriesread, out totalentries, ref resume_handle);
                    if (err != NERR_Success && err != WinError.ERROR_MORE_DATA)
                        throw new Win32Exception(err);

                    for (int i = 0; i < entriesread; i++)
                    {
                        result.Add(buf.GetStructAt<GROUP_USERS_INFO_0>(i).grui0_name);
                    }

                    buf.Dispose();

                    // Any status other than ERROR_MORE_DATA ends paging. Errors have already
                    // thrown above.
                    if (err != WinError.ERROR_MORE_DATA)
                        break;
                }
            }
            finally
            {
                buf.Dispose();
            }
            // Empty member names are removed before returning, so callers never see "" entries.
            RemoveEmptyLines(ref result);
            return result;
        }

        [DllImport("NetAPI32.dll", CharSet = CharSet.Unicode)]
        internal static extern int NetLocalGroupGetMembers(
        [MarshalAs(UnmanagedType.LPWStr)] string servername,
        [MarshalAs(UnmanagedType.LPWStr)] string localgroupname,
        UInt32 level,
        out NetApiBuf bufptr,
        uint prefmaxlen,
        out uint entriesread,
        out uint totalentries,
        ref IntPtr resume_handle);

        [StructLayout(LayoutKind.Sequential)]
            internal struct LOCALGROUP_MEMBERS_INFO_1
        {
            public IntPtr lgrmi1_sid;

            public SID_NAME_USE lgrmi1_sidusage;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string lgrmi1_name;
        }


        //* The SID_NAME_USE enumeration type represents the type of SID.
        //* Used as a member of the LOCALGROUP_MEMBERS_INFO_1 structure
        internal enum SID_NAME_USE
        {
            //* Indicates a user SID
            SidTypeUser = 1,
            //* Indicates a group SID
            SidTypeGroup,
            //* Indicates a domain SID
            SidTypeDomain,
            //* Indicates an alias SID. Alias SIDs represent
            //* local user groups
            SidTypeAlias,
            //* Indicates a SID describing a well-known group, such
            //* as the group of users that log onto anonymously
            SidTypeWellKnownGroup,
            //* Indicates a user SID for which the account has been
            //* deleted and the SID is no longer valid
            SidTypeDeletedAccount,
            //* Invalid SID. This value can be expected of a SID 
            //* structure that has been de-allocated and based on
            //* a subsequent file operation is no longer valid.
            SidTypeInvalid,
            //* Unknown SID type. We don't know what this SID is
            SidTypeUnknown,
            //* Indicates a SID for a computer
            SidTypeComputer
        }

        public static List<string> NetLocalGroupGetMembers(string serverName,
                                                            string groupName)
        {
            List<string> result = new List<string>();

            NetApiBuf buf = new NetApiBuf();

            try
            {
                IntPtr resume_handle = IntPtr.Zero;
                uint entriesread, totalentries;

                while (true)
                {
                    // Level 1 returns LOCALGROUP_MEMBERS_INFO_1, and only its name field is kept.
                    // The SID and its usage type are read but not used.
                    int err = NetLocalGroupGetMembers(serverName, groupName, 1, out buf, MAX_PREFERRED_LENGTH, out entriesread, out totalentries, ref resume_handle);
                    if (err != NERR_Success && err != WinError.ERROR_MORE_DATA)
                        throw new Win32Exception(err);

                    for (int i = 0; i < entriesread; i++)
                    {
                        result.Add(buf.GetStructAt<LOCALGROUP_MEMBERS_INFO_1>(i).lgrmi1_name);
                    }

                    buf.Dispose();

                    if (err != WinError.ERROR_MORE_DATA)
                        break;
                }
            }
            finally
            {
                buf.Dispose();
            }
            RemoveEmptyLines(ref result);
            return result;
        }

        private static void RemoveEmptyLines(ref List<string> sourceList)
        {
            // Removes every empty string, including duplicates, one at a time. Null entries are
            // not matched and stay in the list.
            while (sourceList.Contains(string.Empty))
            {
                sourceList.Remove(string.Empty);
            }
        }
#endregion

#region NetUserGetInfo

        [DllImport("NetAPI32.dll", CharSet = CharSet.Unicode)]
        internal static extern int NetUserGetInfo(
              String servername,
              String username,
              uint   level,
              out  NetApiBuf buf );

        [StructLayout(LayoutKind.Sequential)]
            internal struct USER_INFO_10
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public String usri10_name;

            [MarshalAs(UnmanagedType.LPWStr)]
            public String usri10_comment;

            [MarshalAs(UnmanagedType.LPWStr)]
            public String usri10_usr_comment;

            [MarshalAs(UnmanagedType.LPWStr)]
            public String usri10_full_name;
        }

        public class UserInfo10
        {
            internal UserInfo10(USER_INFO_10 nativeData)
            {
                m_UserName = nativeData.usri10_name;
                m_Comment = nativeData.usri10_comment;
                m_UserComment = nativeData.usri10_usr_comment;
                m_FullName = nativeData.usri10_full_name;
            }

            private string m_UserName;
            public string UserName
            {
                get { return m_UserName; }
            }

            private string m_Comment;
            public string Comment
            {
                get { return m_Comment; }
            }

            private string m_UserComment;
            public string UserComment
            {
                get { return m_UserComment; }
            }

            private string m_FullName;
            public string FullName
            {
                get { return m_FullName; }
            }
        }

        public static UserInfo10 NetUserGetInfo(string server, string user)
        {
            NetApiBuf buf = new NetApiBuf();

            try
            {
                // Level 10 selects the USER_INFO_10 layout. A null server queries the local
                // computer.
                int err = NetUserGetInfo(server, user, 10, out buf);
                if (err != 0)
                    throw new Win32Exception(err);

                // The struct strings are copied into UserInfo10 before the finally block frees the
                // native buffer.
                return new UserInfo10(buf.GetStructAt<USER_INFO_10>(0));
            }
            finally
            {
                buf.Dispose();
            }
        }

        public static string GetUserFullName(string server, string user)
        {
            // Any Win32Exception from the lookup reaches the caller unchanged. FullName may be
            // null or empty.
            return NetUserGetInfo(server, user).FullName;
        }
#endregion

#region "User Functions"

        [StructLayout(LayoutKind.Sequential)]
            internal struct LOCALGROUP_USERS_INFO_0
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public String lgrui0_name;
        }

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
            internal static extern int NetUserGetLocalGroups(String serverName, String userName,
                uint level, uint flags, out NetApiBuf buffer, UInt32 maxLength,
                out UInt32 entriesRead, out UInt32 totalEntries);

        public static List<string> NetUserGetLocalGroups(string serverName, string userName)
        {
            List<string> result = new List<string>();

            NetApiBuf buf = new NetApiBuf();

            try
            {
                uint entriesread, totalentries;
                // Level 0 with flags 0 asks for LOCALGROUP_USERS_INFO_0 names. With
                // MAX_PREFERRED_LENGTH, the full list is expected in a single call.
                int err = NetUserGetLocalGroups(serverName, userName, 0, 0, out buf, MAX_PREFERRED_LENGTH,
                                                    out entriesread, out totalentries);
                // Only NERR_Success is accepted, so ERROR_MORE_DATA also throws here and there is
                // no paging.
                if (err != NERR_Success)
                    throw new Win32Exception(err);

                for (int i = 0; i < entriesread; i++)
                {
                    result.Add(buf.GetStructAt<LOCALGROUP_USERS_INFO_0>(i).lgrui0_name);
                }
            }
            finally
            {
                buf.Dispose();
            }
            return result;
        }

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern int NetUserGetGroups(string serverName, string userName,
            uint level, out NetApiBuf buffer, UInt32 maxLength, out UInt32 entriesRead,
            out UInt32 totalEntries);

        public static List<string> NetUserGetGroups(string serverName, string userName)
        {
            List<string> result = new List<string>();

            NetApiBuf buf = new NetApiBuf();

            try
            {
                uint entriesread, totalentries;
                // Level 0 returns GROUP_USERS_INFO_0 records, which share their layout with the
                // group-member reads above.
                int err = NetUserGetGroups(serverName, userName, 0, out buf, MAX_PREFERRED_LENGTH, out entriesread, out totalentries);
                // Like NetUserGetLocalGroups, this is a single call, and any nonzero status,
                // including ERROR_MORE_DATA, throws.
                if (err != NERR_Success)
                    throw new Win32Exception(err);

                for (int i = 0; i < entriesread; i++)
                {
                    result.Add(buf.GetStructAt<GROUP_USERS_INFO_0>(i).grui0_name);
                }
            }
            finally
            {
                buf.Dispose();
            }
            return result;
        }
#endregion

        /// <summary>
        /// This value asks the NetXXXX APIs to allocate whatever size the full result needs.
        /// </summary>
        internal const uint MAX_PREFERRED_LENGTH = 0xFFFFFFFF;
    }

	// Use Windows Security API to obtain User Info

	// Class to hold native data returned from Win32 API using PInvoke calls
	internal abstract class MemoryBuf : System.Runtime.InteropServices.SafeHandle
	{
		/// <summary>
		/// The handle starts at zero, so a buffer that no API call ever filled reports itself as
		/// invalid.
		/// </summary>
		public MemoryBuf()
			: base(System.IntPtr.Zero, true)
		{

		}

		/// <summary>
		/// Base address of allocated memory
		/// </summary>
		public IntPtr BufPtr
		{
			get
			{
				if (IsClosed || IsInvalid)
					throw new ObjectDisposedException("MemoryBuf", "Invalid buffer handle");
				return handle;
			}
		}

		/// <summary>
		/// Return a structure at an offset of the allocated buffer.
		/// </summary>
		/// <typeparam name="T">Structure to read</typeparam>
		/// <param name="index">index of structure</param>
		/// <returns></returns>
		public T GetStructAt<T>(int index)
		{
			// Reading from a zero or closed handle raises ObjectDisposedException rather than
			// dereferencing memory.
			if (IsClosed || IsInvalid)
				throw new ObjectDisposedException("MemoryBuf", "Invalid buffer handle");
			//* Get address of structure
			IntPtr stAddr = new System.IntPtr(BufPtr.ToInt64() + (index * System.Runtime.InteropServices.Marshal.SizeOf(typeof(T))));
			// PtrToStructure copies the LPWStr fields into managed strings, so the returned value
			// stays usable after the buffer is freed.
			return (T)System.Runtime.InteropServices.Marshal.PtrToStructure(stAddr, typeof(T));
		}
		/// <summary>
		/// Returns if user data is invalid
		/// </summary>
		public override bool IsInvalid
		{
			get
			{
				// A zero handle means no buffer was ever returned. SafeHandle then skips
				// ReleaseHandle for it.
				return handle == IntPtr.Zero;
			}
		}
	}

	public static class Secur32
	{
		/// <summary>
		/// Return the full name of the currently logged on operator
		/// </summary>
		/// <returns></returns>
		public static string GetCurrentUserFullName()
		{
			string domain = string.Empty;
			try
			{
				// The comparison ignores case. When the domain name equals the machine name, the
				// account is local and that name is used as the server.
				if (string.Compare(Environment.MachineName, Environment.UserDomainName, true) == 0)
				{
					domain = Environment.UserDomainName;
				}
				else
				{
					domain = Environment.UserDomainName;
					// For a domain account, the query goes to a domain controller found for that
					// domain. If no controller is found, the string is empty.
					domain = NetApi32.GetDCNameAny(domain);
				}

				//* Get a full name from the domain
				NetApi32.UserInfo10 ui = NetApi32.NetUserGetInfo(domain, System.Environment.UserName);
				string name = ui.FullName;

				//* If that fails then set the name the login =(
				if (string.IsNullOrEmpty(name))
				{
					name = System.Environment.UserName;
				}
				return name;
			}
			catch (Win32Exception)
			{
				//* If it all fails, just return the username
				return System.Environment.UserName;
			}
		}
	}

	/// <summary>
	/// NT Status code values. These are defined in ntstatus.h.
	/// There is no external listing of NTSTATUS values so the best place to obtain this information
	/// is to download the WDK and search its contents. Alternatively, the last release of MSDN has
	/// includes in its help base the entire ntstatus.h file. Some tools, like the network monitor,
	/// also include a parser that will parse an ntstatus.h file for viewing.
	/// </summary>
	internal static class NTSTATUS
	{
		/// <summary>
		/// Returned from NdisOpenProtocolConfiguration, NdisOpenConfiguration, NdisReadNetworkAddress when complete successly.
		/// </summary>
		public const uint STATUS_SUCCESS = 0;
	}

	/// <summary>
	/// Win32 error code values. These are defined in the WINERROR.H header file.
	/// </summary>
	internal static class WinError
	{
		public const int ERROR_SUCCESS = 0;
		/// <summary>
		/// Returned by the paging APIs while more entries remain to be read.
		/// </summary>
		public const int ERROR_MORE_DATA = 234;
	}
}
