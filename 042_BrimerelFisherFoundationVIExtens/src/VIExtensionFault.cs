using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Globalization;

using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// VIExtensionFault tranports fault information from server to client
    /// </summary>
    [DataContract]
    public sealed class VIExtensionFault
    {
        /// <summary>
        /// Placeholder {0} takes the exception message and {1} its stack trace. An exception that
        /// was never thrown has a null stack trace, which formats as empty.
        /// </summary>
        private const string ErrorFormat = "error: {0}, stack:{1}";

        /// <summary>
        /// This constructor is public, and the properties have setters, so the data contract
        /// serializer can populate instances.
        /// </summary>
        public VIExtensionFault(int errorCode, string message, string details)
        {
            ErrorCode = errorCode;
            Message = message;
            Details = details;
        }

        /// <summary>
        /// Error code
        /// </summary>
        [DataMember]
        public int ErrorCode
        {
            get;
            set;
        }

        /// <summary>
        /// Error message
        /// </summary>
        [DataMember]
        public string Message
        {
            get;
            set;
        }

        /// <summary>
        /// Detailed error message
        /// </summary>
        [DataMember]
        public string Details
        {
            get;
            set;
        }


        /// <summary>
        /// Construct fault object from exception
        /// </summary>
        /// <param name="errorCategory">error category that define local exception category.</param>
        /// <param name="error">exception happened on server side.</param>
        /// <returns>VIExtensionFault object</returns>
        internal static VIExtensionFault Construct(VIExtensionErrorCategory errorCategory, Exception error)
        {
            // The numeric error code is the enum's underlying value. The Message is the category's
            // description text, not the exception message.
            return new VIExtensionFault(
                (int)errorCategory,
                CustomizedDescriptionAttribute.GetDescription(errorCategory),
                FormatDetails(error));
        }

        /// <summary>
        /// Format the detail information of the exception
        /// </summary>
        /// <param name="error">exception information from server</param>
        /// <returns>formated error message</returns>
        private static string FormatDetails( Exception error)
        {
            // Throws NullReferenceException when error is null.
            return string.Format(CultureInfo.InvariantCulture, ErrorFormat, error.Message, error.StackTrace);
        }
    }
}
