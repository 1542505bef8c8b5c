using System;
using System.Runtime.Serialization;

namespace BrimerelFisher.Foundation.Auditing.AuditViewer
{
    /// <summary>
    /// Provides the functionality to throw internal exceptions of audit viewer.
    /// 1. This class object would be created when any unexpected
    ///    exception is faced by the audit viewer. It overloads 
    ///    certain other constructors of the Exception class.
    /// 2. All the unexpected exceptions like disk write errors etc are wrapped inside
    ///    this custom exception class thus allowing the creation of a standard exception message.   
    /// </summary>
    [Serializable]
    public class AuditViewerException :System.Exception
    {
        /// <summary>
        /// A method to invoke the getobject data method in the base class to
        /// serialize the information received during handled exceptions.
        /// </summary>
        /// <param name="info">Serialization information class.</param>
        /// <param name="context">Streaming context class.</param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand,SerializationFormatter=true)]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			// The type adds no fields, so the base call writes everything. If fields are added,
			// this method and the protected deserialization constructor must handle them together.
			base.GetObjectData(info, context);
		}
        /// <summary>
        /// A public property to Get the inner exception.
        /// </summary>
        /// <returns>An Exception object.</returns>
		public new Exception InnerException 
		{
			// This hides Exception.InnerException rather than overriding it. Both return the same
			// object, which is null when the empty or message-only constructor was used.
			get
			{
                return base.InnerException;
			}
		}

        /// <summary>
        /// Empty Constructor.
        /// </summary>
        public AuditViewerException() 
        {
        }

        /// <summary>
        /// Constructor with message string.
        /// </summary>
        /// <param name="message">Error Message is inserted here.</param>
        public AuditViewerException(string message) : base (message) 
        {
        }

        /// <summary>
        /// Constructor with the message string and inner Exception.
        /// </summary>
        /// <param name="message">Error Message is inserted here.</param>
        /// <param name="innerException">Inner Exception is inserted here. </param>
        public AuditViewerException(string message, Exception innerException) : base (message, innerException) 
        {
        }

        /// <summary>
        /// Constructor with Serialization information and StreamingContext as parameters.
        /// </summary>
        /// <param name="info">Serialized Information.</param>
        /// <param name="context">Streaming Context.</param>
		protected AuditViewerException(SerializationInfo info, StreamingContext context) : base (info, context)
		{
		}
     }
}
