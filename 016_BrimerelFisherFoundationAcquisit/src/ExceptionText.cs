using System;
using System.Text;

namespace BrimerelFisher.Foundation.Acquisition.HelperMethods
{
    internal static class ExceptionText
    {
        /// <summary>
        /// The exception's message and those of its inner exceptions, then its whole stack trace.
        /// </summary>
        public static string ToMessageAndCompleteStacktrace(Exception exception)
        {
            var text = new StringBuilder(exception.Message);
            for (Exception inner = exception.InnerException; inner != null; inner = inner.InnerException)
            {
                text.Append(" -> ").Append(inner.Message);
            }
            return text.Append(Environment.NewLine).Append(exception).ToString();
        }
    }
}
