namespace BrimerelFisher.Foundation.Auditing.TrayAutoLogoffDaemon.Properties
{
    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("BrimerelFisher.Foundation.Auditing.TrayAutoLogoffDaemon.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// The tray icon (kept as the bytes of its .ico file).
        /// </summary>
        internal static global::System.Drawing.Icon autologoff
        {
            get
            {
                byte[] obj = (byte[])ResourceManager.GetObject("autologoff", resourceCulture);
                return new global::System.Drawing.Icon(new global::System.IO.MemoryStream(obj));
            }
        }

        /// <summary>
        /// Looks up a localized string similar to BrimerelFisher System Tray Autologoff Program.
        /// </summary>
        internal static string ProcessIcon_Display_BrimerelFisher_System_Tray_Autologoff_Program
        {
            get { return ResourceManager.GetString("ProcessIcon_Display_BrimerelFisher_System_Tray_Autologoff_Program", resourceCulture); }
        }
    }
}
