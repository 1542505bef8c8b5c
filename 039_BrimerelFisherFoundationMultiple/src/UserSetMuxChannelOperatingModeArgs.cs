using System;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Multiplexing
{
/// <summary>
/// Carries the channel number and operating mode that a user requested. The constructor stores both
/// values unchecked, with no range check on the channel.
/// </summary>
public class UserSetMuxChannelOperatingModeArgs : EventArgs
{

public UserSetMuxChannelOperatingModeArgs(int channelNumber, MuxChannelOperatingMode operatingMode)
{
ChannelNumber = channelNumber;
OperatingMode = operatingMode;
}

/// <summary>
/// The requested MUX channel number
/// </summary>
public int ChannelNumber { get; set; }

/// <summary>
/// The requested operating mode
/// </summary>
public MuxChannelOperatingMode OperatingMode { get; set; }
}
}
