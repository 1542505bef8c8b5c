namespace BrimerelFisher.Foundation.IO
{
    /// <summary>
    /// The sipacketfromscanindex class.
    /// </summary>
    public class PacketTypeFromScanIndex
    {
        /// <summary>
        /// The xcaliburspectrumpackettype.
        /// </summary>
        public XcaliburSpectrumPacketType XCaliburSpectrumPacketType;

        /// <summary>
        /// The xcaliburscandata.
        /// </summary>
        public XcaliburSIScanData XCaliburSiScanData;

        /// <summary>
        /// Initializes a new instance of the <see cref="PacketTypeFromScanIndex"/> class.
        /// </summary>
        /// 
        /// <param name="xCaliburSiScanData">The xcalibur sidata.</param>
        /// <param name="xCaliburSpectrumPacketType">The xcalibur spectrum packet type.</param>
        public PacketTypeFromScanIndex(XcaliburSIScanData xCaliburSiScanData, XcaliburSpectrumPacketType xCaliburSpectrumPacketType)
        {
            // Stores the two parts of a packet type as split by GetSiScanData and GetSpectrumType.
            this.XCaliburSiScanData = xCaliburSiScanData;
            this.XCaliburSpectrumPacketType = xCaliburSpectrumPacketType;
        }
    }
}
