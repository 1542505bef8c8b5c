using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace BrimerelFisher.Foundation.Multiplexing
{
    /// <summary>
    /// Describes an error of the mux service or client: the category's number and description and
    /// the exception's details.
    /// </summary>
    [DataContract]
    public sealed class MuxFault
    {
        private const string ErrorFormat = "error: {0}, stack:{1}";

        public MuxFault(int errorCode, string message, string details)
        {
            ErrorCode = errorCode;
            Message = message;
            Details = details;
        }

        [DataMember]
        public int ErrorCode { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string Details { get; set; }

        internal static MuxFault Construct(MuxErrorCategory errorCategory, Exception error)
        {
            return new MuxFault((int)errorCategory, CustomizedDescriptionAttribute.GetDescription(errorCategory),
                string.Format(CultureInfo.InvariantCulture, ErrorFormat, error.Message, error.StackTrace));
        }
    }
}
