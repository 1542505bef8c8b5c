using System;
using System.Windows.Forms;

namespace BrimerelFisher.Foundation.InstConfig.Classes
{
    /* Definition: WindowMessage
     * 
     */
    public enum WindowMessage
    {
        None = 0,
        FlagSysCommand = 0x0112
    }

    /* Definition: ItemFlagMenus
     * 
     */
    [FlagsAttribute]
    public enum ItemFlagMenus
    {
        /// <summary>
        /// Bit flags meant to be combined with |; None sets no bit. FlagGrayed and FlagDisabled are
        /// separate bits, so both can be set.
        /// </summary>
        None = 0, /* This affects a menu item value (flag) passed to menu. */
        FlagPopup = 0x10, /* Menu item defined in FlagSysCommand has sub-menu */
        FlagByPosition = 0x400,
        FlagGrayed = 0x0001, /* Will appear grayed out in the menu dialog window. */
        FlagDisabled = 0x0002, /* Menu item will not be clickable */
        FlagChecked = 0x0008, /* Menu item has check indicator */
        FlagBarBreak = 0x20,
        FlagBreak = 0x40,
        FlagSeparator = 0x800, /* A separator line will placed after a menu item */
    }
}
