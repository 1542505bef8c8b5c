using System;

namespace BrimerelFisher.Foundation.Auditing.CFRDBResources
{
  /// <summary>
  /// The Error Exception class that is used for handling Queries and the settings.
  /// </summary>
  [Serializable]
  public class ClassErrorException : System.Exception
  {

    /// <summary>
    /// Initializes a new instance of the <see cref="T:ClassErrorException"/> class.
    /// </summary>
    public ClassErrorException()
    {
    }


    /// <summary>
    /// Initializes a new instance of the <see cref="T:ClassErrorException"/> class.
    /// </summary>
    /// <param name="parameterError">The error.</param>
    public ClassErrorException(string parameterError) : base (parameterError) { m_theError = parameterError; }

        /// <summary>
        /// Starts empty, so the parameterless constructor yields an instance whose IsError is
        /// false.
        /// </summary>
        string m_theError = string.Empty;

        /// <summary>
        /// Gets the error.
        /// </summary>
        /// <value>The error.</value>
        public string GetError
        {
            get { return m_theError; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is error.
        /// </summary>
        /// <value><c>true</c> if this instance is error; otherwise, <c>false</c>.</value>
        public bool IsError
        {
            // A null or empty message counts as no error, even though the exception object exists.
            get { return !string.IsNullOrEmpty(m_theError); }
        }
    } // ClassErrorException
}
