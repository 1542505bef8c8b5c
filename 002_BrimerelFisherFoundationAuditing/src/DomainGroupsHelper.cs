/*
 * Lists the global groups of Windows domains through NetApi32 and returns them as "domain\group"
 * strings. For the all-domains case it starts one delegate job for each trusted domain, lists the
 * given domain on the calling thread, and then collects the jobs in order. A domain whose
 * controller can't be found, or whose job fails, adds nothing. The lookup of group members keeps
 * the last domain and its controller in static fields, so the controller is found again only when
 * the domain changes.
 */
using System;
using System.Collections.Generic;
using BrimerelFisher.Foundation.NativeMethods.Win32;

namespace BrimerelFisher.Foundation.Auditing.XcalUserManager
{
    internal static class DomainGroupsHelper
    {
        /// <summary>
        /// Runs one batch at a time: BeginEnum fills Jobs and EndEnum must follow before the next
        /// BeginEnum, since BeginEnum replaces the array.
        /// </summary>
        internal class AsyncDomainGroupEnumerate
        {
            #region delegates

            protected delegate System.Collections.Generic.List<string> AsyncGroupEnumDelegate(string domain);

            #endregion delegates

            #region types; structs

            /// <summary>
            /// A struct, so each field is set through Jobs[i] in place; copying an element to a
            /// local and changing it would leave the array unchanged.
            /// </summary>
            protected struct AsyncJobInfo
            {
                public AsyncGroupEnumDelegate job;

                public IAsyncResult asyncRes;

                public string domain;
            }

            #endregion types; structs

            /// <summary>
            /// Null before BeginEnum and after EndEnum; calling EndEnum then throws on Jobs.Length,
            /// which is outside the try.
            /// </summary>
            protected AsyncJobInfo[] Jobs;

            public void BeginEnum(System.Collections.Generic.IList<string> domains)
            {
                // An empty list gives zero jobs, and EndEnum then returns an empty list.
                int count = domains.Count;
                Jobs = new AsyncJobInfo[count];
                for (int i = 0; i < Jobs.Length; i++)
                {
                    Jobs[i].job = new AsyncGroupEnumDelegate(EnumDomainGroups);
                    Jobs[i].domain = domains[i];
                    // No callback is given; the result is collected later by EndInvoke.
                    Jobs[i].asyncRes = Jobs[i].job.BeginInvoke(domains[i], null, null);
                }
            }

            public System.Collections.Generic.List<string> EndEnum()
            {
                System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
                for (int i = 0; i < Jobs.Length; i++)
                {
                    try
                    {
                        // EndInvoke waits for this job and throws again any exception the job
                        // raised, which the catch below then drops.
                        System.Collections.Generic.List<string> strResult = Jobs[i].job.EndInvoke(Jobs[i].asyncRes);
                        foreach (string groupName in strResult)
                        {
                            // For example, domain "SALES" with group "Admins" gives
                            // "SALES\Admins".
                            result.Add(Jobs[i].domain + '\\' + groupName);
                        }
                    }
                    catch
                    {
                        //timeout on DC or delegate has failed to execute
                    }
                }
                Jobs = null;
                return result;
            }
        }

        #region internal; private members

        #region methods

        /// <summary>
        /// Returns bare group names without a domain prefix. It returns an empty list when no
        /// controller is found or a Win32Exception is raised; other exceptions still reach the
        /// caller.
        /// </summary>
        internal static System.Collections.Generic.List<string> EnumDomainGroups(string domain)
        {
            try
            {
                string dc = NetApi32.GetDCNameAny(domain);
                if (!String.IsNullOrEmpty(dc))
                {
                    return NetApi32.EnumGlobalGroups(dc);
                }
                else
                {
                    return new System.Collections.Generic.List<string>();
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return new System.Collections.Generic.List<string>();
            }
        }

        #endregion methods

        #endregion internal; private members

        #region public members

        #region methods

        /// <summary>
        /// list of groups in the given domain and in all trusted domains
        /// </summary>
        /// <param name="domain">the domain enumerated first</param>
        /// <returns></returns>
        public static System.Collections.Generic.List<string> EnumGroupsInAllDomains(string domain)
        {
            System.Collections.Generic.List<string> domainGroupList = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> trustedDomains = NetApi32.GetTrustedDomains();
            AsyncDomainGroupEnumerate helper = new AsyncDomainGroupEnumerate();
            // The trusted domains are started first, so their lookups overlap with the work on the
            // given domain below.
            helper.BeginEnum(trustedDomains);
            System.Collections.Generic.List<string> groups = EnumDomainGroups(domain);
            foreach (string groupName in groups)
            {
                domainGroupList.Add(domain + '\\' + groupName);
            }
            // Output order: the given domain's groups first, then each trusted domain in list
            // order.
            domainGroupList.AddRange(helper.EndEnum());
            return domainGroupList;
        }

        /// <summary>
        /// list of domain or workstation groups in a specific domain
        /// </summary>
        /// <param name="domain">the domain to enumerate</param>
        /// <returns></returns>
        public static System.Collections.Generic.List<string> EnumGroupsInDomain(string domain)
        {
            System.Collections.Generic.List<string> domainGroupList = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> groups = EnumDomainGroups(domain);
            foreach (string groupName in groups)
            {
                domainGroupList.Add(domain + '\\' + groupName);
            }
            return domainGroupList;
        }

        public static System.Collections.Generic.List<string> NetGroupGetUsers(string groupName, string domain)
        {
            // A case-insensitive match keeps the cached controller. On the first call domainName
            // is null, so any non-null domain sets it.
            if (String.Compare(domain, domainName, true, System.Globalization.CultureInfo.CurrentCulture) != 0)
            {
                Domain = domain;
            }
            // Uses the controller cached by the Domain setter, so a null domain on the first call
            // leaves it null.
            return NetApi32.NetGroupGetUsers(domainController, groupName);
        }
        
        #endregion methods

        #region properties

        /// <summary>
        /// Write-only: setting the domain also looks up its controller right away, so the two
        /// fields always change together.
        /// </summary>
        public static string Domain
        {
            set
            {
                domainName = value;
                domainController = NetApi32.GetDCNameAny(domainName);
            }
        }
        #endregion properties

        #region fields

        private static string domainName;
        /// <summary>
        /// Domain controller of the current domain
        /// </summary>
        private static string domainController;
        #endregion fields
        #endregion public members
    }
}
