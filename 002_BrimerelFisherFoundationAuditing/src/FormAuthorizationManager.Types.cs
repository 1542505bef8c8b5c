/*
 * Defines the nested helper types of the authorization form. They are a permission level enum,
 * small structs pairing group names with members or permission bits with option bits, and a
 * parameterless delegate.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using BrimerelFisher.Foundation.Auditing;
using BrimerelFisher.Foundation.Auditing.Data;
using System.Security.Principal;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
using Microsoft.Win32;
using BrimerelFisher.Foundation.Auditing.XcalUserManager.Properties;
using System.Security;
using BrimerelFisher.Foundation.NativeMethods;
using NativeMethods = BrimerelFisher.Foundation.Auditing.XcalUserManager.NativeMethods;
using BrimerelFisher.Foundation.NativeMethods.Win32;
using BrimerelFisher.Foundation.Auditing.CommonUtil.DataManagement;
using BrimerelFisher.Foundation.Auditing.CommonUtil.ControlComponent;
using BrimerelFisher.Foundation.Auditing.DataBaseUtil.Models;
using BrimerelFisher.Foundation.Auditing.CommonUtil.Forms;

namespace BrimerelFisher.Foundation.Auditing.XcalUserManager
{
    public partial class FormAuthorizationManager : Form
    {
        /// <summary>
        /// The values are numbered from 0 in the order written (Disallow 0 through NotSet 6), so
        /// reordering them changes any integer stored or cast from them.
        /// </summary>
        public enum PermissionAuthorizationManager
        {
            Disallow,
            SignatureList,
            SuperPass,
            Password,
            Allow,
            Menu,
            NotSet
        }
    
        /// <summary>
        /// Structure to hold signature list.
        /// </summary>
        private   struct SignatureList
        {
            /// <summary>
            /// store sig group names.
            /// </summary>
            public String groupNames;

            /// <summary>
            /// store member names.
            /// </summary>
            public System.Collections.Generic.List<string> strMembers;
        };

        /// <summary>
        /// Two plain integers; a default instance has both at 0.
        /// </summary>
        private   struct PermissionInfo
        {
            public int permissionBit;
            public int optionBit;
        };

        /// <summary>
        /// Copying this struct copies only the list references, so both copies share the same
        /// lists; a default instance has both lists null.
        /// </summary>
        private struct TreeInfo
        {
            public  System.Collections.Generic.List<string> appName;
            public System.Collections.Generic.List<string> keyValues;
        };

        /// <summary>
        /// Fits any parameterless method with no return value.
        /// </summary>
        private delegate void HideSplashDelegate();
    }

}
