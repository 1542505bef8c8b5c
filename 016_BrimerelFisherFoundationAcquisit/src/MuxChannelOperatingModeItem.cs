/*
 * Pairs a channel number with a MuxChannelOperatingMode; both are fixed once the constructor has
 * run, as the setters are private.
 */
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    class MuxChannelOperatingModeItem
    {
        public MuxChannelOperatingModeItem(int channelNumber, Acquisition.MuxChannelOperatingMode operatingMode)
        {
            ChannelNumber = channelNumber;
            OperatingMode = operatingMode;
        }

        public int ChannelNumber { get; private set; }
        public MuxChannelOperatingMode OperatingMode { get; private set; }
    }
}
