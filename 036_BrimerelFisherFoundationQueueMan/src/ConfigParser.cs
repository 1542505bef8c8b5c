using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace BrimerelFisher.Foundation.QueueManager
{
	/// <summary>
	/// To handle the parsing of Queue Manager's configuration.
	/// The methods are:
	/// bool IsValid()						// If the file of configuration is valid?
	///
	/// string GetSeverityThreshold();
	/// List<string> GetIOItems(string assemblyName);
	/// List<string> GetSpecifiedModulesInException();
	/// List<string> GetSpecifiedChannelsInException(string moduleName);
	///
	/// string GetDirectory(string ioName);
	/// string GetFileName(string ioName);						// The output filename in Dispatch
	/// string GetFileMaxSize(string ioName);
	/// string GetQueue(string ioName);
	/// string GetStorageLifespan(string ioName);
	///
	/// string GetEmailFrom(string ioName);
	/// List<string> GetEmailTo(string ioName);
	/// string GetEmailSubject(string ioName);
	///
	/// List<string> GetQueues(string ioName);
	/// </summary>
	public class ConfigParser
	{
		#region Enum

		public enum PluginInvoke { StartUp, OnDemand }

		#endregion

		#region Member variable

        private XMLParser _xmlParser; // Parsing Queue Manager configuration by using XMLParser class.
        private string _configurationPath; // To record the path of configuration file (XML).
        /// <summary>
        /// Substituted literally into the EXCEPTION XPath, so it matches only ASSEMBLY nodes whose
        /// HOSTNAME and CHANNEL attributes hold this exact text.
        /// </summary>
        private const string DoNotCare = "QM_DONOTCARE";
        private const string SubFolderCONFIG = "CONFIG";
        private const string ConfigFileName = "CONFIG.XML";


        // Get the path of Queue Manager's configuration
        public static string GetConfigurationPath(string listenerDirectory)
        {
            // For example, "C:\QM" gives "C:\QM\CONFIG\CONFIG.XML".
            return Path.Combine(Path.Combine(listenerDirectory, SubFolderCONFIG), ConfigFileName);
        }

        /// <summary>
        /// Get the configuration file name
        /// </summary>
        public static string ConfigurationFile
        {
            get { return ConfigFileName; }
        }

        /// <summary>
        /// Get the host directory by Listener host path
        /// </summary>
        /// <param name="listenerDirectory"></param>
        /// <returns></returns>
        public static string GetConfigurationDirectory(string listenerDirectory)
        {
            return Path.Combine(listenerDirectory, SubFolderCONFIG);
        }

        /// <returns></returns>
        public string MD5Hash
        {
            get
            {
                string md5 = null;

                // Returns null when no path was given or the file is gone.
                if (string.IsNullOrEmpty(_configurationPath))
                    return md5;

                if (!File.Exists(_configurationPath))
                    return md5;

                XmlDocument doc = new XmlDocument();
                // Throws XmlException when the file is malformed.
                doc.Load(_configurationPath);

                // Hashes the loaded XML text rather than the raw file bytes.
                md5 = RijndaelCipher.GetMD5(doc.InnerXml);

                return md5;
            }
        }

        /// <returns></returns>
        public string ConfigPath
        {
            get { return _configurationPath;  }
        }

        /// <summary>
        /// Load the configuration file again
        /// </summary>
        public void Reload()
        {
            // Re-reads the file from disk. A missing file leaves the parser null, and every getter
            // then returns null until a later Reload succeeds.
            _xmlParser = new XMLParser(XMLParser.eXMLType.FILEPATH, _configurationPath);

            if (!_xmlParser.IsValidXML())
                _xmlParser = null;
        }

		#endregion

		#region Query template

        /// <summary>
        /// Query template strings
        /// </summary>
		private string[] queryTemplate = new string[]
		{
			// Severity-> SEVERITY
			// Note: If ASSEMBLY node, the SEVERITY wouldn't have the attribute of MODULE!!! *****
			"/LISTENER/DISPATCH/DEFAULT/THRESHOLD_SEVERITY",											// queryTemplate[0]
			"/LISTENER/DISPATCH/DEFAULT/IO",                                                            // queryTemplate[1]
			"/LISTENER/DISPATCH/EXCEPTION/ASSEMBLY[attribute::MODULE='{0}' and attribute::HOSTNAME='{1}' and attribute::CHANNEL='{2}']/THRESHOLD_SEVERITY",	        // queryTemplate[2]
			"/LISTENER/DISPATCH/EXCEPTION/ASSEMBLY[attribute::MODULE='{0}' and attribute::HOSTNAME='{1}' and attribute::CHANNEL='{2}']/IO",	                    // queryTemplate[3]
			// IO section ->DIRECTORY
			"/LISTENER/DEF/IO[attribute::TYPE='{0}' and attribute::NAME='{1}']/DIRECTORY",												// queryTemplate[4]
			// IO section ->FILENAME
			"/LISTENER/DEF/IO[attribute::TYPE='{0}' and attribute::NAME='{1}']/FILENAME",												// queryTemplate[5]
			// IO section ->QUEUE
			"/LISTENER/DEF/IO[attribute::TYPE='{0}' and attribute::NAME='{1}']/QUEUE",													// queryTemplate[6]
			// IO section ->MONTHS_MSGLIFESPAN
			"/LISTENER/DEF/IO[attribute::TYPE='{0}' and attribute::NAME='{1}']/MONTHS_MSGLIFESPAN",                                              // queryTemplate[7]
			// To get the type of specified IO
			"/LISTENER/DEF/IO[attribute::NAME='{0}']",                                                                                          // queryTemplate[8]
			"TYPE",																														// queryTemplate[9]
			// IO section ->MB_MAXFILESIZE
			"/LISTENER/DEF/IO[attribute::TYPE='{0}' and attribute::NAME='{1}']/MB_MAXFILESIZE",                                                 // queryTemplate[10]
            "/LISTENER/CLIENT/HOSTNAME",                                                                                                        // queryTemplate[11]
            "/LISTENER/DISPATCH/EXCEPTION/ASSEMBLY[attribute::HOSTNAME='{0}']",                                                                 // queryTemplate[12]
            "MODULE",                                                                                                                           // queryTemplate[13]
            "/LISTENER/DISPATCH/EXCEPTION/ASSEMBLY[attribute::HOSTNAME='{0}' and attribute::MODULE='{1}']",	                                    // queryTemplate[14]
            "CHANNEL",                                                                                                                          // queryTemplate[15]
            // IO section ->FROM
            "/LISTENER/DEF/IO[attribute::TYPE='{0}' and attribute::NAME='{1}']/FROM",                                                           // queryTemplate[16]
            // IO section ->ADDRESSEE
            "/LISTENER/DEF/IO[attribute::TYPE='{0}' and attribute::NAME='{1}']/TO/ADDRESSEE",                                                   // queryTemplate[17]
            // IO section ->SUBJECT
            "/LISTENER/DEF/IO[attribute::TYPE='{0}' and attribute::NAME='{1}']/SUBJECT",                                                        // queryTemplate[18]
            // Email Client ->SERVER
            "/LISTENER/DEF/IO[attribute::TYPE='{0}' and attribute::NAME='{1}']/SERVER",                                                         // queryTemplate[19]
            // Email Client ->ACCOUNT
            "/LISTENER/DEF/IO[attribute::TYPE='{0}' and attribute::NAME='{1}']/ACCOUNT",                                                        // queryTemplate[20]
            // Email Client ->DOMAIN
            "/LISTENER/DEF/IO[attribute::TYPE='{0}' and attribute::NAME='{1}']/DOMAIN",                                                         // queryTemplate[21]
            // Email Client ->PASSWORD
            "/LISTENER/DEF/IO[attribute::TYPE='{0}' and attribute::NAME='{1}']/PASSWORD",                                                       // queryTemplate[22]
            // Email Client ->The default name
            "LISTENERDEFAULT",                                                                                                                  // queryTemplate[23]
            // To specify IO, which would windup the DLL from plug-in section!
            "/LISTENER/PLUGIN/IO",                                                                                                              // queryTemplate[24]
            // Plugin startup condition <IO from: ALWAYS (StartUp) or ONDEMAND (OnDemand)>
            "/LISTENER/PLUGIN/IO[attribute::TYPE='{0}']",	                                                                                    // queryTemplate[25]
            // Plugin Assembly
            "/LISTENER/PLUGIN/IO[attribute::TYPE='{0}']/ASM",	                                                                                // queryTemplate[26]
            // Plugin Type
            "/LISTENER/PLUGIN/IO[attribute::TYPE='{0}']/TYPE",	                                                                                // queryTemplate[27]
            // Plugin Method
            "/LISTENER/PLUGIN/IO[attribute::TYPE='{0}']/METHOD",	                                                                            // queryTemplate[28]
            // DEF section ->PARAM
            "/LISTENER/DEF/PARAM[attribute::TYPE='{0}' and attribute::NAME='{1}']"		// queryTemplate[29]
        };

		#endregion

        

		#region Constructor

		/// <summary>
		/// A null or empty path skips loading, so IsValid is false and ConfigPath stays null.
		/// </summary>
		public ConfigParser(string configurationPath)
		{
            if (!string.IsNullOrEmpty(configurationPath))
            {
                _configurationPath = configurationPath;
                Reload();
            }
		}

		#endregion

		#region Public access

		/// <summary>
		/// To judge current ConfigParer is initialized and valid for using
		/// </summary>
		/// <returns></returns>
		public bool IsValid()
		{
            return (null == _xmlParser) ? false : true; 
        }

		/// <summary>
		/// Return the severity threshold...
		/// </summary>
		/// <returns></returns>
		public string GetSeverityThreshold(string hostName, string assemblyName, string channel)
		{
            // A non-null assemblyName uses only the EXCEPTION rule with exactly matching MODULE,
            // HOSTNAME and CHANNEL, and gives null when none matches. Assembly "A", host "H" and
            // channel "C" select ASSEMBLY[MODULE='A' and HOSTNAME='H' and
            // CHANNEL='C']/THRESHOLD_SEVERITY.
            if (null != _xmlParser)
            {
                // If there is any restriction for SERVERITY...
                if (null != assemblyName)
                {
                    // Note that we don't need to handle the "DoNotCare" system because 
                    // the DLL will provide the specified hostName and moduleName...
                    return _xmlParser.GetElement(string.Format(null, queryTemplate[2], assemblyName, hostName, channel));
                }

                // Return the restriction for Default!
                return _xmlParser.GetElement(queryTemplate[0]);
            }

			return null;
		}

		/// <summary>
		/// Return the list of supported client host names...
		/// </summary>
		/// <returns></returns>
		public List<string> ClientHostNames
		{
			get
			{
                if (null != _xmlParser)
                {
                    // Null when no non-empty HOSTNAME entry exists.
                    return _xmlParser.GetElements(queryTemplate[11]);
                }

				return null;
			}
		}


            /// <summary>
        /// Return false if this plug-in is StartUp
        /// </summary>
        /// <param name="ioType"></param>
        /// <returns></returns>
        public bool IsSetOnDemand(string ioType)
        {
            // Defaults to on-demand, so a missing type, configuration or element all give true.
            bool ret = true;

            if (string.IsNullOrEmpty(ioType) || (null == _xmlParser))
                return ret;
            
            string value = _xmlParser.GetElement(string.Format(null, queryTemplate[25], ioType));

            // Only the exact text "StartUp", taken from the enum name, selects start-up. Any other
            // non-empty value counts as on-demand.
            if (!string.IsNullOrEmpty(value))
                ret = (0 == value.CompareTo(ConfigParser.PluginInvoke.StartUp.ToString())) ? false : true;

            return ret;
        }
        

        /// <summary>
        /// Return the list of supported IO for plugin's configuration
        /// </summary>
        /// <returns></returns>
        public List<string> Plugins
        {
            get
            {
                if (null != _xmlParser)
                {
                    // Collects the TYPE attribute of every /LISTENER/PLUGIN/IO node, or returns
                    // null when there is none.
                    return _xmlParser.GetAttributes(queryTemplate[24], queryTemplate[9]);
                }

                return null;
            }
        }

        /// <summary>
        /// Get the plug-in and its method that you specified in configuration of Queue Manager 
        /// </summary>
        /// <param name="assemblyPath"></param>
        /// <param name="type"></param>
        /// <param name="entry"></param>
        /// <returns></returns>
        public bool GetPlugin(string ioType, ref string assemblyPath, ref string type, ref string entryMethod)
        {
            bool ret = false;

            if (string.IsNullOrEmpty(ioType) || (null == _xmlParser))
                return ret;

            // The ref arguments are overwritten one at a time, so a throw partway leaves the
            // earlier ones updated.
            try
            {
                assemblyPath = _xmlParser.GetElement(string.Format(null, queryTemplate[26], ioType));
                type = _xmlParser.GetElement(string.Format(null, queryTemplate[27], ioType));
                entryMethod = _xmlParser.GetElement(string.Format(null, queryTemplate[28], ioType));
            }
            finally
            {
                // True only when all three elements were found; empty elements still count as
                // found.
                ret = ((null != assemblyPath) && (null != type) && (null != entryMethod)) ? true : false;
            }

            return ret;
        }

		/// <summary>
		/// Return the list of supported IO name...
		/// </summary>
		/// <returns></returns>
		public List<string> GetIOItems(string assemblyName)
		{
			// Host and channel become the DoNotCare placeholder.
			return GetIOItems(DoNotCare, assemblyName, DoNotCare);
		}

		/// <summary>
		/// Return the list of supported IO name...
		/// </summary>
		/// <returns></returns>
		public List<string> GetIOItems(string hostName, string assemblyName, string channel)
		{
            // A non-null assemblyName uses the EXCEPTION IO list with no fallback; a null one uses
            // the DEFAULT list.
            if (null != _xmlParser)
            {
                // If there is any restriction for EXCEPTION
                if (null != assemblyName)
                {
                    // Note that we don't need to handle the "DoNotCare" system because 
                    // the DLL will provide the specified hostName and moduleName...
                    return _xmlParser.GetElements(string.Format(null, queryTemplate[3], assemblyName, hostName, channel));
                }

                // Return the restriction for Default!
                return _xmlParser.GetElements(queryTemplate[1]);
            }

			return null;
		}

		/// <summary>
		/// To return a list of modules from "/LISTENER/DISPATCH/EXCEPTION/MODULE/NAME"
		/// </summary>
		/// <param name="hostName"></param>
		/// <returns></returns>
		public List<string> GetSpecifiedModulesInException(string hostName)
		{
            if (null != _xmlParser)
            {
                // Returns the MODULE attributes of EXCEPTION ASSEMBLY nodes for this host, or null
                // when there are none.
                return _xmlParser.GetAttributes(string.Format(null, queryTemplate[12], hostName), queryTemplate[13]);
            }

			return null;
		}

		/// <summary>
		/// To return a list of channels from "/LISTENER/DISPATCH/EXCEPTION/MODULE/CHANNEL"
		/// </summary>
		/// <param name="hostName"></param>
		/// <param name="moduleName"></param>
		/// <returns></returns>
		public List<string> GetSpecifiedChannelsInException(string hostName, string moduleName)
		{
			// Note! There are cases that SpecifiedChannelsInException is null!!! Need to handle it!!
            if (null != _xmlParser)
            {
                // Returns null when no ASSEMBLY node has this host and module or none carries
                // CHANNEL; callers must handle that.
                return _xmlParser.GetAttributes(string.Format(null, queryTemplate[14], hostName, moduleName), queryTemplate[15]);
            }

			return null;
		}

		/// <summary>
		/// If this IO is marked as the file type in QM configuration, return the transfered directory
		/// </summary>
		/// <param name="ioName"></param>
		/// <returns>If the IO in Dispatch is file type, it will return the directory. Or, return null.</returns>
		public string GetDirectory(string ioName)
		{
            if (null != _xmlParser)
            {
                // The IO type is fixed to FILE, so an IO with this name but another TYPE gives
                // null. The file getters below do the same.
                return _xmlParser.GetElement(string.Format(null, queryTemplate[4], Definitions.IOType.FILE.ToString(), ioName));
            }

			return null;
		}

		/// <summary>
		/// If this IO is marked as the file type in QM configuration, return the transfered filename
		/// </summary>
		/// <param name="ioName"></param>
		/// <returns>If the IO in Dispatch is file type, it will return the file name. Or, return null.</returns>
		public string GetFileName(string ioName)
		{
            if (null != _xmlParser)
            {
                return _xmlParser.GetElement(string.Format(null, queryTemplate[5], Definitions.IOType.FILE.ToString(), ioName));
            }

			return null;
		}

        /// <summary>
        /// If this IO is marked as the file type in QM configuration, return the max file size
        /// </summary>
        /// <param name="ioName"></param>
        /// <returns></returns>
        public string GetFileMaxSize(string ioName)
        {
            if (null != _xmlParser)
            {
                return _xmlParser.GetElement(string.Format(null, queryTemplate[10], Definitions.IOType.FILE.ToString(), ioName));
            }

            return null;
        }

		/// <summary>
		/// If this IO is marked as queue in QM configuration, return the queue name
		/// </summary>
		/// <param name="ioName"></param>
		/// <returns></returns>
		public string GetQueue(string ioName)
		{
            if (null != _xmlParser)
            {
                // The type is fixed to MSMQ; the lifespan getter below uses the same filter.
                return _xmlParser.GetElement(string.Format(null, queryTemplate[6], Definitions.IOType.MSMQ.ToString(), ioName));
            }

			return null;
		}

		/// <summary>
		/// If thie IO is Message Queue, return the storage lifespan.
		/// </summary>
		/// <param name="ioName"></param>
		/// <returns></returns>
		public string GetStorageLifespan(string ioName)
		{
            if (null != _xmlParser)
            {
                return _xmlParser.GetElement(string.Format(null, queryTemplate[7], Definitions.IOType.MSMQ.ToString(), ioName));
            }

			return null;
		}

		/// <summary>
		/// Return the type of the specified IO.
		/// </summary>
		/// <param name="ioName"></param>
		/// <returns></returns>
		public string GetIOType(string ioName)
		{
            if (null != _xmlParser)
            {
                // Takes the first IO named ioName whatever its type and returns its TYPE
                // attribute.
                return _xmlParser.GetAttribute(string.Format(null, queryTemplate[8], ioName), null, queryTemplate[9]);
            }

			return null;
		}

		/// <param name="ioName"></param>
		/// <returns></returns>
		public string GetEmailFrom(string ioName)
		{
            if (null != _xmlParser)
            {
                return _xmlParser.GetElement(string.Format(null, queryTemplate[16], Definitions.IOType.EMAIL.ToString(), ioName));
            }

			return null;
		}

		/// <param name="ioName"></param>
		/// <returns></returns>
		public List<string> GetEmailTo(string ioName)
		{
            if (null != _xmlParser)
            {
                return _xmlParser.GetElements(string.Format(null, queryTemplate[17], Definitions.IOType.EMAIL.ToString(), ioName));
            }

			return null;
		}

		/// <param name="ioName"></param>
		/// <returns></returns>
		public string GetEmailSubject(string ioName)
		{
            if (null != _xmlParser)
            {
                return _xmlParser.GetElement(string.Format(null, queryTemplate[18], Definitions.IOType.EMAIL.ToString(), ioName));
            }

			return null;
		}

		/// <returns></returns>
		public string GetEmailServer()
		{
            if (null != _xmlParser)
            {
                // Server settings come from the IO named LISTENERDEFAULT, not from a per-IO name.
                // The account, password and domain getters do the same.
                return _xmlParser.GetElement(string.Format(null, queryTemplate[19], Definitions.IOType.EMAIL.ToString(), queryTemplate[23]));
            }

			return null;
		}

		/// <returns></returns>
		public string GetEmailAccount()
		{
            if (null != _xmlParser)
            {
                return _xmlParser.GetElement(string.Format(null, queryTemplate[20], Definitions.IOType.EMAIL.ToString(), queryTemplate[23]));
            }

			return null;
		}

		/// <returns></returns>
		public string GetEmailPassword()
		{
            if (null != _xmlParser)
            {
                return _xmlParser.GetElement(string.Format(null, queryTemplate[22], Definitions.IOType.EMAIL.ToString(), queryTemplate[23]));
            }

			return null;
		}

		/// <returns></returns>
		public string GetEmailDomain()
		{
            if (null != _xmlParser)
            {
                return _xmlParser.GetElement(string.Format(null, queryTemplate[21], Definitions.IOType.EMAIL.ToString(), queryTemplate[23]));
            }

			return null;
		}

        /// <summary>
        /// For QueueRelayer used. The format for multiple targeted queues are:
        /// MSMQ[1/2/3/...]
        /// The name in square bracket is the target queue name that you would like to transfer data to.
        /// </summary>
        /// <param name="ioName"></param>
        /// <returns></returns>
        public List<string> GetQueues(string ioName)
        {
            if (null != _xmlParser)
            {
                // Uses type QUEUE_RELAY; each non-empty QUEUE element becomes one target queue.
                return _xmlParser.GetElements(string.Format(null, queryTemplate[6], Definitions.IOType.QUEUE_RELAY.ToString(), ioName));
            }

            return null;
        }

		#endregion
	}
}
