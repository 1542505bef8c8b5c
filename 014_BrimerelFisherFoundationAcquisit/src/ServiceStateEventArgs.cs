using System;

namespace BrimerelFisher.Foundation.Acquisition
{
	/// <summary>
	/// Class ServiceStateEventArgs
	/// </summary>
	public class ServiceStateEventArgs : EventArgs
	{
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceStateEvent">service state event</param>
        public ServiceStateEventArgs( ServiceStateEvent serviceStateEvent )
        {
            // The event value is fixed at construction; the private setter keeps handlers from
            // changing it.
            this.ServiceStateEvent = serviceStateEvent;
        }

        /// <summary>
        /// ServiceStateEvent property
        /// </summary>
		public ServiceStateEvent ServiceStateEvent
		{
			get;
            private set;
		}
	}

	/// <summary>
	/// Class InstrumentEventArgs
	/// </summary>
	public class InstrumentEventArgs : EventArgs
	{
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        public InstrumentEventArgs( string instrumentName )
        {
            // A null or empty instrument name is accepted as is; derived argument classes pass it
            // straight through this constructor.
            InstrumentName = instrumentName;
        }

        /// <summary>
        /// InstrumentName property
        /// </summary>
		public string InstrumentName
		{
			get;
            private set;
		}
	}

	/// <summary>
	/// Class SequenceEventArgs
	/// </summary>
	public class SequenceEventArgs : InstrumentEventArgs
	{
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        /// <param name="sequenceId">sequence id</param>
        public SequenceEventArgs( string instrumentName, Guid sequenceId ) : base( instrumentName )
        {
            // SequenceId may be Guid.Empty, because no check is made on the value passed in.
            SequenceId = sequenceId;
        }

        /// <summary>
        /// SequenceId property
        /// </summary>
		public Guid SequenceId
		{
			get;
            private set;
		}
	}

	/// <summary>
	/// Class RunEventEventArgs
	/// </summary>
	public class RunEventEventArgs : InstrumentEventArgs
	{
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        /// <param name="runEvent">run event</param>
        public RunEventEventArgs( string instrumentName, RunEventInfo runEvent ) : base( instrumentName )
        {
            // The RunEventInfo reference is stored, not copied, so handlers share one instance
            // with the sender.
            this.RunEvent = runEvent;
        }

        /// <summary>
        /// RunEvent property
        /// </summary>
		public RunEventInfo RunEvent
		{
			get;
            private set;
		}
	}

	/// <summary>
	/// Class RunStateEventArgs
	/// </summary>
	public class RunStateEventArgs : InstrumentEventArgs
	{
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        /// <param name="runState">run state</param>
        public RunStateEventArgs( string instrumentName, RunStateInfo runState ) : base( instrumentName )
        {
            // The RunStateInfo reference is stored, not copied, so every handler sees the same
            // object.
            this.RunState = runState;
        }

        /// <summary>
        /// RunState property
        /// </summary>
		public RunStateInfo RunState
		{
			get;
            private set;
		}
	}

	/// <summary>
	/// Class DeviceStatusEventArgs
	/// </summary>
	public class DeviceStatusEventArgs : InstrumentEventArgs
	{
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        /// <param name="deviceStatus">device status</param>
        public DeviceStatusEventArgs( string instrumentName, DeviceStatusInfo deviceStatus ) : base( instrumentName )
        {
            // The DeviceStatusInfo reference is stored, not copied, so handlers share one instance
            // with the sender.
            this.DeviceStatus = deviceStatus;
        }

        /// <summary>
        /// DeviceStatus property
        /// </summary>
		public DeviceStatusInfo DeviceStatus
		{
			get;
            private set;
		}
	}

	/// <summary>
	/// Class DeviceEventArgs
	/// </summary>
	public class DeviceEventArgs : InstrumentEventArgs
	{
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        /// <param name="deviceEventInfo">device event</param>
        public DeviceEventArgs( string instrumentName, DeviceEventInfo deviceEventInfo ) : base( instrumentName )
        {
            // The property is named DeviceEvent while the parameter is deviceEventInfo; both refer
            // to the same stored reference.
            this.DeviceEvent = deviceEventInfo;
        }

        /// <summary>
        /// device event
        /// </summary>
		public DeviceEventInfo DeviceEvent
		{
			get;
			private set;
		}
	}
}
