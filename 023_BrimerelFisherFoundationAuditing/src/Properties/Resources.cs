namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer.Properties
{
    /// <summary>
    /// The service's messages, from Resources.resx.
    /// </summary>
    internal static class Resources
    {
        private static readonly System.Resources.ResourceManager resourceManager =
            new System.Resources.ResourceManager("BrimerelFisher.Foundation.Auditing.RemoteObjectLayer.Properties.Resources", typeof(Resources).Assembly);

        internal static string ErrMsgDbProviderNull { get { return resourceManager.GetString("ErrMsgDbProviderNull"); } }
        internal static string ErrMsgInvalidXcalDb { get { return resourceManager.GetString("ErrMsgInvalidXcalDb"); } }
        internal static string ErrmsgDatasetIsNull { get { return resourceManager.GetString("ErrmsgDatasetIsNull"); } }
        internal static string ErrmsgUnknown { get { return resourceManager.GetString("ErrmsgUnknown"); } }
        internal static string ErrmsgVerifyDbConfig { get { return resourceManager.GetString("ErrmsgVerifyDbConfig"); } }
        internal static string ErrmsgVerifyDbProvider { get { return resourceManager.GetString("ErrmsgVerifyDbProvider"); } }
    }
}
