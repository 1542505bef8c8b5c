using System;

namespace BrimerelFisher.Foundation.Devices
{
    /// <summary>
    /// Base arguments for device events that carry only an event code; the code is fixed at
    /// construction and cannot be changed by handlers.
    /// </summary>
    public class SendEventsArgs : EventArgs
    {
        /// <summary>
        /// Constructor for SendEventsArgs
        /// </summary>
        /// <param name="eventCode"></param>
        public SendEventsArgs(int eventCode)
        {
            EventCode = eventCode;
        }
        /// <summary>
        /// Event code for the specific event argument.
        /// </summary>
        public int EventCode { get; private set; }
    }

    /// <summary>
    /// Event Arguments for when an event with a message is arises.
    /// </summary>
    public class SendEventWithMessageArgs : SendEventsArgs
    {
        /// <summary>
        /// The message is stored as given, so it may be null or empty; handlers should check before
        /// using it.
        /// </summary>
        public SendEventWithMessageArgs(int eventCode, string message)
            : base(eventCode)
        {
            Message = message;
        }
        /// <summary>
        /// Shadows nothing from the base class; SendEventWithParamsAndMessageArgs declares its own
        /// Message because it derives from the parameter branch instead.
        /// </summary>
        public string Message { get; private set; }

    }

    /// <summary>
    /// Event args for when an event and parameter are raised.
    /// </summary>
    public class SendEventWithParamsArgs: SendEventsArgs
    {
        /// <summary>
        /// Constructor for SendEventWithParamsArgs
        /// </summary>
        /// <param name="eventCode"></param>
        /// <param name="parameter1"></param>
        /// <param name="parameter2"></param>
        public SendEventWithParamsArgs(int eventCode, int parameter1, int parameter2) : base(eventCode)
        {
            // The two parameters have no fixed meaning here; their sense depends on the event code
            // passed to the base.
            Parameter1 = parameter1;
            Parameter2 = parameter2;
        }

        /// <summary>
        /// Parameter 1
        /// </summary>
        public int Parameter1 { get; private set; }
        /// <summary>
        /// Parameter 2
        /// </summary>
        public int Parameter2 { get; private set; }
    }

    /// <summary>
    /// Event arguments when an event, params, and message are raised.
    /// </summary>
    public class SendEventWithParamsAndMessageArgs : SendEventWithParamsArgs
    {
        /// <summary>
        /// Constructor for SendEventWithParamsAndMessageArgs
        /// </summary>
        /// <param name="eventCode"></param>
        /// <param name="parameter1"></param>
        /// <param name="parameter2"></param>
        /// <param name="message"></param>
        public SendEventWithParamsAndMessageArgs(int eventCode, int parameter1, int parameter2, string message)
            : base(eventCode, parameter1, parameter2)
        {
            // Kept separate from SendEventWithMessageArgs.Message since C# allows only one base
            // class, so both the parameter and message branches carry their own copy.
            Message = message;
        }
        /// <summary>
        /// Message for the event.
        /// </summary>
        public string Message { get; private set; }
    }
}
