using System.Runtime.Serialization;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// This class describes an AutoSampler tray. Typical configuration
    /// is 2 different tray types with different size, therefore a list of trays
    /// will contains for instance a 54 size tray and a 96 tray.
    /// </summary>
    [DataContract]
    public class AutosamplerTray
    {
        /// <summary>
        /// Size is the number of positions in the tray, for example 54 or 96.
        /// </summary>
        public AutosamplerTray(string trayName, int size)
        {
            Size = size;
            TrayName = trayName;
        }

        /// <summary>
        /// TrayName is used also as a key. So it must be unique within a AutoSampler device
        /// and should be insensitive case.
        /// </summary>
        [DataMember]
        public string TrayName { get; set; }

        [DataMember]
        public int Size { get; set; }
    }
}
