using System;
using BrimerelFisher.Foundation.Auditing.CRCValidation.Properties;

namespace BrimerelFisher.Foundation.Auditing.CRCValidation
{
    /// <summary>
    /// Result of checking one file against the database and disk.
    /// </summary>
    public enum CRCStatus
    {
        /// <summary>
        /// Values are numbered 0 to 4 in declaration order, so reordering changes their integer
        /// values. UnknownStatus is 0 and is therefore the default.
        /// </summary>
        UnknownStatus,
        NotInDatabase,
        NotOnDisc,
        CRCMatch,
        CRCDoesNotMatch
    }

    /// <summary>
    /// Flags enumeration of menu item options
    /// </summary>
    [FlagsAttribute()]
    public enum ItemsValues
    {
        /// <summary>
        ///  ASFW_ANY=(UINT)(-1)
        ///  SMTO_NORMAL=0x0000
        ///  OTHER:
        /// 
        ///  If hmenu is NULL, GetMenuState returns -1
        /// </summary>
        None = 0,

        /// <summary>
        /// MFS_DISABLED = MF_DISABLED      // 0x00000002L
        /// </summary>
        ItemDisabled = 2,

        /// <summary>
        /// MFS_GRAYED = MF_GRAYED      // 0x00000001L
        /// </summary>
        ItemGrayed = 1,

        /// <summary>
        /// MF_CHECKED = 0x00000008L
        /// </summary>
        ItemChecked = 8,

        /// <summary>
        /// MFS_POPUP = MF_POPUP = 0x00000010L
        /// </summary>
        ItemPopup = 16,

        /// <summary>
        /// MF_MENUBARBREAK  = 0x00000020
        /// </summary>
        ItemBarBreak = 32,

        /// <summary>
        /// MF_MENUBREAK  = 0x00000040
        /// </summary>
        ItemBreak = 64,

        /// <summary>
        /// MF_BYPOSITION = 0x00000400L
        /// </summary>
        ItemByPosition = 1024,

        /// <summary>
        ///  MFT_SEPARATOR = MF_SEPARATOR  // 0x00000800L
        ///  MFT_STRING = MF_STRING   // 0x00000000L
        ///  MFT_BITMAP = MF_BITMAP   // 0x00000004L
        /// </summary>
        ItemSeparator = 2048
    };

    /// <summary>
    /// A subset of the overall http://msdn.microsoft.com/en-us/library/windows/desktop/ms644927(v=vs.85).aspx
    /// </summary>
    public enum WindowMessage
    {
        /// <summary>
        /// None is 0 and is not a message. SysCommand equals the Windows WM_SYSCOMMAND value.
        /// </summary>
        None = 0x0000,
        /// <summary>
        /// is a context menu command
        /// </summary>
        SysCommand = 0x0112
    }
}
