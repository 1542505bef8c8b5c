using System;
using System.Security.Permissions;
using System.ServiceModel;
using Microsoft.Win32;
using BrimerelFisher.Foundation.Utilities;

namespace BrimerelFisher.Foundation.Acquisition
{
	/// <summary>
	/// Program information corresponding to AcquisitionServer.Program
	/// </summary>
	[Serializable]
	public class Program : ICloneable
	{
        private string _commandLine;

		/// <summary>
		/// Constructor
		/// </summary>
		public Program() :
			this( string.Empty, false )
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="commandLine">command line</param>
        /// <param name="runSynchronously">run synchronously</param>
        public Program( string commandLine, bool runSynchronously )
        {
            // The constructor stores the value directly, bypassing the null check in the
            // CommandLine setter.
            _commandLine = commandLine;
            RunSynchronously = runSynchronously;
        }

        /// <summary>
        /// Command line
        /// </summary>
        public string CommandLine
        {
            get
            {
                return _commandLine;
            }
            set
            {
                // Null is rejected here, but a null passed to the constructor is still kept.
                Validation.CheckNull(value);

                _commandLine = value;
            }
        }

        /// <summary>
        /// Run synchronously
        /// </summary>
        public bool RunSynchronously
        {
            get;
            set;
        }

		#region ICloneable implementation
		/// <summary>
		/// Clone
		/// </summary>
		public object Clone()
		{
			// The copy is shallow; the command line string is shared, which is harmless because
			// strings are immutable.
			return this.MemberwiseClone();
		}
		#endregion
    }
}
