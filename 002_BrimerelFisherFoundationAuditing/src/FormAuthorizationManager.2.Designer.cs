using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
using BrimerelFisher.Foundation.Auditing.XcalUserManager.Properties;

namespace BrimerelFisher.Foundation.Auditing.XcalUserManager
{
    [Flags]
    public enum OptionBits : int
    {
        None = 0,
        /// <summary>
        /// Disable comment.
        /// </summary>
        DisableComment = 0x0000001,
        /// <summary>
        /// Disable grayed.
        /// </summary>
        DisableGrayed = 0x0000002,
        /// <summary>
        /// Disable hidden.
        /// </summary>
        DisableHidden = 0x0000004,
        /// <summary>
        /// Disable allowed.
        /// </summary>
        DisableAllowed = 0x00000008,
        /// <summary>
        /// Disable password.
        /// </summary>
        DisablePassword = 0x00000010,
        /// <summary>
        /// Disable supervisor.
        /// </summary>
        DisableSupervisor = 0x00000020,
        /// <summary>
        /// Disable signature.
        /// </summary>
        DisableSignature = 0x00000040,
        /// <summary>
        /// Disable disallowed.
        /// </summary>
        DisableDisallowed = 0x00000080
    }

    [Flags]
    public enum ItemFlagMenus : int
    {
        None = 0,
        FlagDisabled = 0x0002,
        FlagGrayed = 0x0001,
        FlagChecked = 0x0008,
        FlagPopup = 0x0010,
        FlagBarBreak = 0x0020,
        FlagBreak = 0x0040,
        FlagByPosition = 0x0400,
        FlagSeparator = 0x000800
    }

    [Flags]
    public enum PrintOptionBits : int
    {
        /// <summary>
        /// None.
        /// </summary>
        None = 0x00000,
        /// <summary>
        /// Prints comments only.
        /// </summary>
        Comments = 0x00001,
        /// <summary>
        /// Prints grayed selections only.
        /// </summary>
        Grayed = 0x00002,
        /// <summary>
        /// Prints current users only.
        /// </summary>
        CurrentUser = 0x00004
    }

    public enum WindowMessage: int
    {
        /// <summary>
        /// Defaulted to none.
        /// </summary>
        None = 0x0000,
        FlagSysCommand = 0x0112
    }
}
