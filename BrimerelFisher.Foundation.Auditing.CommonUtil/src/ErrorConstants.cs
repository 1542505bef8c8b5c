using System;

namespace BrimerelFisher.Foundation.Auditing.CommonUtil
{
    public static class ErrorConstants
    {
        public const int cFDataAccessNoError = 0;
    }

    /// <summary>
    /// Result codes of the audit utility calls.
    /// </summary>
    public enum eCFRErrorCode
    {
        eUnexpectedError = unchecked((int)0x8000FFFF),
    }

    /// <summary>
    /// A failure inside the remote object layer.
    /// </summary>
    [Serializable]
    public class RemoteObjectLayerException : Exception
    {
        public RemoteObjectLayerException(string message) : base(message)
        {
        }

        protected RemoteObjectLayerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// A failure reading or writing a mapped file.
    /// </summary>
    [Serializable]
    public class FileMapIOException : System.IO.IOException
    {
        public FileMapIOException(string message) : base(message)
        {
        }

        protected FileMapIOException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
