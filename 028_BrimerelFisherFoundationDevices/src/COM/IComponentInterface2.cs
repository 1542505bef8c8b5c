namespace BrimerelFisher.Foundation.Devices.COM
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Drawing;
    using BrimerelFisher.Foundation.Win32;

    /// <summary>
    /// { 1cdecf91-4ca8-11d2-9f4e-00001c600bcf }
    /// The Component interface
    /// This interface is exposed by MSView components and is based heavily
    /// on the OLE 2 interfaces IOleObject, IPersistStorage, and IOleInPlaceActiveObject.
    /// Many of the methods in the interface are implemented by the base class (CompBase) so a
    /// component will only need to override a few key methods to implement a component.
    /// </summary>
    [ComImport,
   InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
   CLSCompliant(false),
    Guid("1cdecf91-4ca8-11d2-9f4e-00001c600bcf")]
    public interface IComponentInterface2
    {
        /// <summary>
        /// Creates the visuals for a control that is normally a UserControl.  
        /// The parent user control will exist so that the component can add its controls to it.
        /// The ardcess of the parent window containing the user control is passed.
        /// Normally the image created here is the same one that is returned by GetButtonImage.
        /// </summary>
        /// <param name="hParent">the ardcess of the parent window</param>
        /// <returns></returns>
        [PreserveSig]
        IntPtr CreateVisual(IntPtr hParent);

        /// <summary>
        /// Returns a Bitmap to display as a button image
        /// in the instrument setup or method editor user interface.  The bitmap should be 32X32 pixels
        /// with a black background and white transparent pixels.  Call DeleteObject
        /// on the returned IntPtr when done with it.
        /// </summary>
        /// <returns></returns>
        [PreserveSig]
        IntPtr GetButtonImage();

        /// <summary>
        /// Returns resource ID of an in-place menu to display or NULL if no in-place 
        /// menu should be displayed.  This menu will be displayed when the user 
        /// right-clicks the image in Method mode.
        /// </summary>
        /// <returns></returns>
        [PreserveSig]
        IntPtr GetInPlaceMenu();

        /// <summary>
        /// Returns the string for a command with the specified ID.
        /// The strings are accessed from the app.rc resource file. Each client and component's rc file
        /// has a base of 200000 IDs added upon it so that all component and client IDs are unique within
        /// an instrument application.
        /// </summary>
        /// <param name="id">the item id</param>
        /// <returns></returns>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.LPWStr)]
        string GetMenuString(UInt32 id);

        /// <summary>
        /// Returns the flags for an item ID.
        /// These flags are used by the return value from GetInPlaceMenu
        /// to identify the MENF_ flags to be used to indicate if the return
        /// menu items are checked or disabled.
        /// </summary>
        /// <param name="id">the item id</param>
        /// <returns></returns>
        [PreserveSig]
        UInt32 GetMenuFlags(UInt32 id);

        /// <summary>
        /// Executes the specified command ID.  This method is called when the user selects a command.
        /// </summary>
        /// <param name="id">the item id</param>
        [PreserveSig]
        void ExecuteCommand(UInt32 id);

        /// <summary>
        /// Called when a new document is to be created.
        /// </summary>
        void New();

        /// <summary>
        /// Open the document from the storage.  The storage is a collection of streams much like a
        /// file directory contains a collection of files.  Each component and control can have its own
        /// stream that it reads from and writes to.
        /// </summary>
        /// <param name="storage">The parameter storage is a pointer of the IStorage interface.</param>
        void Open(IStorage storage);

        /// <summary>
        /// The method saves the current document to the storage.  This may include state information also as
        /// current zoom, scroll position, etc.
        /// </summary>
        /// <param name="storage">The parameter pStg is a pointer of the IStorage interface.</param>
        void Save(IStorage storage);

        /// <summary>
        /// The method determines whether the object has changed since being last saved to
        /// storage.
        /// If the modified flag is on, S_OK is returned; otherwise, S_FALSE is returned.
        /// </summary>
        [PreserveSig]
        bool IsModified();

        /// <summary>
        /// The method determines whether the object can be saved to storage.
        /// If it can be saved then S_OK is returned; otherwise, S_FALSE is returned.
        /// </summary>
        [PreserveSig]
        bool CanBeSaved();

        /// <summary>
        /// This method is called when the framework needs to translate the keyboard
        /// messages before they are dispatched.
        /// </summary>
        /// <param name="msg">The message pointer.</param>
        [PreserveSig]
        bool CompPreTranslate(ref Message msg);

        /// <summary>
        /// This method is called when the application needs to print this page.
        /// </summary>
        /// <param name="hDC">The handle of the printing device context.</param>
        /// <param name="rect">the rectangle for printing.</param>
        /// <param name="pageNumber">the printed page number.</param>
        [PreserveSig]
        void Print(IntPtr hDC, ref Rectangle rect, int pageNumber);

        /// <summary>
        /// This method is called to determine the counts of the printing pages.
        /// </summary>
        [PreserveSig]
        int PageCount();

        /// <summary>
        /// This method is called to check whether this page can or cannot be printed.
        /// </summary>
        [PreserveSig]
        bool CanBePrinted();
    }
}
