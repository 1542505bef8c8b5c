namespace BrimerelFisher.Foundation.QueueManager
{
    /// <summary>
    /// Contract for plug-in types. The loader finds the entry method by its configured name, not
    /// through this interface.
    /// </summary>
    public interface IPlugin
    {
        /// <summary>
        /// User-defined process for QM client message
        /// </summary>
        /// <param name="ioType">Specified by configuration file</param>
        /// <param name="ioName">Specified by configuration file</param>
        /// <param name="configPath">The working directory of QM</param>
        /// <param name="clientMessageInfo">ClientMessageInfo object defined by Foundation.QueueManager</param>
        /// <returns></returns>
        bool ProcessMessage(string ioType, string ioName, string configPath, ClientMessageInfo clientMessageInfo);
    }
}
