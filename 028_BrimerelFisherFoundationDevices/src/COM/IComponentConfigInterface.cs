namespace BrimerelFisher.Foundation.Devices.COM
{
    using System;
    using System.Runtime.InteropServices;


    /// <summary>
    /// IComponentConfigInterface interface
    /// Guid = D634CBE0-57BD-11d1-B4E0-00AA003d3CB3
    /// </summary>
    [ComImport,
        Guid("d634cbe0-57bd-11d1-b4e0-00aa003d3cb3"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IComponentConfigInterface
    {
        /// <summary>
        /// This method launches a configuration dialog for a control.
        /// It may be called multiple times to allow access to a number of
        /// configuration dialogs for a single control.
        /// <param name="hParent">the ardcess of the parent window</param>
        /// </summary>
        [PreserveSig]
        int LaunchConfigDialog(IntPtr hParent);

        /// <summary>
        /// This method returns a bitmap to display as a button image
        /// in the configuration application.  The bitmap should be 32X32 pixels
        /// with a black background and white transparent pixels.  Call DeleteObject
        /// on the returned HBITMAP when done with it.
        /// </summary>
        /// <returns></returns>
        [PreserveSig]
        IntPtr GetButtonImage();
    }	
}
