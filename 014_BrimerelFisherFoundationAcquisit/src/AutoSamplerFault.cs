using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// This class describes an exception or error in runtime for the auto sampler
    /// </summary>
    [DataContract]
    public sealed class AutoSamplerFault
    {
        private const string ErrorFormat = "error: {0}, stack:{1}";

        public AutoSamplerFault(int errorCode, string message, string details)
        {
            ErrorCode = errorCode;
            Message = message;
            Details = details;
        }

        /// <summary>
        /// Error Code
        /// </summary>
        [DataMember]
        public int ErrorCode { get; set; }

        /// <summary>
        /// Short message bsased on the ErrorCode
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Details of the error
        /// </summary>
        [DataMember]
        public string Details { get; set; }

        /// <summary>
        /// Factory method to construct an exception detail based on the error category and STD error.
        /// </summary>
        /// <param name="errorCategory"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public static AutoSamplerFault Construct(AutoSamplerErrorCategory errorCategory, Exception error)
        {
            // The numeric enum value becomes ErrorCode, and the category's description becomes
            // Message.
            return new AutoSamplerFault((int) errorCategory, CustomizedDescriptionAttribute.GetDescription(errorCategory),
                                            FormatDetails(error));
        }

        private static string FormatDetails(Exception error)
        {
            // For example, "error: Timeout, stack:   at ...". A null error throws here.
            return string.Format(CultureInfo.InvariantCulture, ErrorFormat, error.Message, error.StackTrace);
        }
    }
}
