/*
 * Runs as a Windows service that listens on two local private message queues. Each incoming client
 * message goes either to a rotating trace file or to plug-in adapters chosen by the parsed
 * configuration, and client machines' configuration queues are kept supplied with a server-built
 * XML configuration. OnStart fixes the order: parse the configuration from the install directory,
 * load plug-in adapters, create queues and start asynchronous receives, watch the configuration
 * file, push configuration to the local host and every client, then start two one-minute timers.
 * Each receive handler re-arms itself in a finally block while _isListeningOnMSMQ is true, so
 * pause and stop end the receive chain and OnContinue restarts it. The ConfigParser built at start
 * is shared by the timer callbacks and both receive handlers, which can run on different threads.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ServiceProcess;
using System.Messaging;
using System.Xml;
using System.Net;
using System.Timers;
using System.IO;
using System.Security;
using System.Runtime.Serialization;
using Microsoft.Win32.SafeHandles;
using BrimerelFisher.Foundation.QueueManager;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Reflection;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.QueueManager
{
	/// <summary>
	/// The service control manager drives this class through OnStart, OnPause, OnContinue, OnStop
	/// and OnShutdown.
	/// </summary>
	public class MessageListenerService : System.ServiceProcess.ServiceBase
	{
		#region private constants
		/// <summary>
		/// Period of both timers: 60000 ms, so configuration is republished and temporary queues
		/// are checked once a minute.
		/// </summary>
		private const int timeCycleInMS = 60000;
		/// <summary>
		/// Base name of the trace file written under TraceSubDir; the rotated copy gets
		/// BackupLogFileExtension appended to it.
		/// </summary>
		private const string TraceFileName = "BrimerelFisher.Foundation.QueueManager";
		private const string TraceSubDir = "LOG";
		private const string BackupLogFileExtension = ".OLD";
		#endregion

		#region member variables

		/// <summary>
		/// Created in OnStart from the configuration path under the install directory; every
		/// handler and timer reads through it, and its MD5Hash labels the configuration messages
		/// sent to clients.
		/// </summary>
		private ConfigParser _configParser;
		private Timer _timerPublishConfig = new Timer(timeCycleInMS);
		private Timer _timerPopTempMsg = new Timer(timeCycleInMS);
		private FileSystemWatcher _fileSystemWatcher;
		/// <summary>
		/// Plug-in adapters keyed by the plug-in name listed in the configuration; filled once by
		/// LoadPlugins and read by InvokePlugin on its cached path.
		/// </summary>
		private Dictionary<string, PluginAdapter> _mapPlugins;
		/// <summary>
		/// Receives string messages from the normal-data queue; opened in DoMSMQEvents and handled
		/// by OnMsgArrived.
		/// </summary>
		private MessageQueue _messageQueueListenerPortal;
		/// <summary>
		/// Receives binary-formatted Serialization objects from the advanced-data queue, handled by
		/// OnSerializationArrived.
		/// </summary>
		private MessageQueue _serializationQueueListenerPortal;
		/// <summary>
		/// While true, each receive handler calls BeginReceive again after a message; pause, stop
		/// and shutdown set it false.
		/// </summary>
		private bool _isListeningOnMSMQ;
		/// <summary>
		/// Folder of the executing assembly, set first in OnStart; plug-in files, the configuration
		/// directory and the LOG folder are all resolved against it.
		/// </summary>
		private string _installedListenerDirectory;
		#endregion

		/// <summary>
		/// InitializeComponent creates the component container and sets the service name.
		/// </summary>
		public MessageListenerService()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#region private functions
		/// <summary>
		/// Resolves a PluginAdapter for ioType and calls it, returning whatever the plug-in
		/// returns, or null when any argument is empty or no cached adapter exists.
		/// </summary>
		private object InvokePlugin(string ioType, string ioName, string configPath, ClientMessageInfo clientMessageInfo, bool onDemand)
		{
			object returnedValue = null;
			PluginAdapter pluginAdapter = null;

			if (string.IsNullOrEmpty(ioType) || string.IsNullOrEmpty(ioName) || string.IsNullOrEmpty(configPath) || clientMessageInfo == null)
			{
				return returnedValue;
			}
			// Cached path: uses the adapter LoadPlugins stored under ioType, so a plug-in added to
			// the configuration after start is not found here.
			if (!onDemand)
			{

				if (_mapPlugins == null)
				{
					return returnedValue;
				}

				_mapPlugins.TryGetValue(ioType, out pluginAdapter);

				if (pluginAdapter == null)
				{
					return returnedValue;
				}
			}
			else
			{
				//
				// Temporary solution:
				// On-demand invoking of plug-in is introduced
				// because you may change the InputOutput tag
				// for your plug-in while this listener 
				// service is running.
				//

				string plugInFileName = null;
				string interfaceName = null;
				string methodName = null;

				// Rereads the plug-in file, interface and method for ioType from the
				// configuration, and builds an adapter only when that file exists in the install
				// directory.
				_configParser.GetPlugin(ioType, ref plugInFileName, ref interfaceName, ref methodName);

				if (string.IsNullOrEmpty(ioType) || string.IsNullOrEmpty(plugInFileName) || string.IsNullOrEmpty(interfaceName) || string.IsNullOrEmpty(methodName))
				{
					return returnedValue;
				}

				if (File.Exists(Path.Combine(_installedListenerDirectory, plugInFileName)))
				{
					pluginAdapter = PluginAdapter.GetPluginAdapter(ioType, Path.Combine(_installedListenerDirectory, plugInFileName), interfaceName, methodName);
				}
			}

			// The four arguments are passed as one object array in this fixed order.
			returnedValue = PluginAdapter.InvokePlugin(pluginAdapter,
				new object[] { ioType, ioName, configPath, clientMessageInfo });

			return returnedValue;
		}
		/// <summary>
		/// Adds one adapter per configured plug-in whose name, file, interface and method are all
		/// non-empty and whose file exists in the install directory; returns false only when there
		/// is no ConfigParser.
		/// </summary>
		private bool LoadPlugins()
		{
			bool returnedValue = false;

			if (_configParser == null)
			{
				return returnedValue;
			}

			if (_mapPlugins == null)
			{
				_mapPlugins = new Dictionary<string, PluginAdapter>();
			}

			if (_configParser.Plugins != null)
			{
				string fileName = null;
				string interfaceName = null;
				string methodName = null;

				foreach (string plugin in _configParser.Plugins)
				{
					_configParser.GetPlugin(plugin, ref fileName, ref interfaceName, ref methodName);

					if (!string.IsNullOrEmpty(plugin) && !string.IsNullOrEmpty(fileName) && !string.IsNullOrEmpty(interfaceName) && !string.IsNullOrEmpty(methodName))
					{
						// The first entry for a plug-in name wins and later duplicates are
						// skipped, so Add never throws on a repeated key; a missing file leaves
						// the plug-in out rather than failing start-up.
						if (File.Exists(Path.Combine(_installedListenerDirectory, fileName)) && !_mapPlugins.ContainsKey(plugin))
						{
							_mapPlugins.Add(plugin, PluginAdapter.GetPluginAdapter(plugin, Path.Combine(_installedListenerDirectory, fileName), interfaceName, methodName));
						}
					}
				}
			}

			returnedValue = true;
			return returnedValue;
		}

		/// <summary>
		/// Creates the watcher once, on the configuration file in the configuration directory,
		/// reporting only last-write changes; later calls leave the existing watcher untouched, and
		/// pause, continue and stop toggle it through EnableRaisingEvents.
		/// </summary>
		protected void SetupFileMonitoring(bool enableRaisingEvents)
		{
			if (_fileSystemWatcher == null)
			{
				_fileSystemWatcher = new FileSystemWatcher(ConfigParser.GetConfigurationDirectory(_installedListenerDirectory), ConfigParser.ConfigurationFile);
				_fileSystemWatcher.IncludeSubdirectories = false;
				_fileSystemWatcher.NotifyFilter = NotifyFilters.LastWrite;
				_fileSystemWatcher.EnableRaisingEvents = enableRaisingEvents;
				_fileSystemWatcher.Changed += new System.IO.FileSystemEventHandler(OnConfigFileChanged);
			}
		}

		private void OnConfigFileChanged(object source, System.IO.FileSystemEventArgs fileSystemEventArgs)
		{
		}
		#endregion

		#region override functions
		/// <summary>
		/// Each step returns early on failure; a null MD5Hash ends start-up before any plug-in,
		/// queue or timer is set up.
		/// </summary>
		protected override void OnStart(string[] args)
		{
			#region read and parse configuration file
			try
			{
				// Must come first, because the configuration path, plug-in files and log folder
				// are all resolved against this directory.
				_installedListenerDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				_configParser = new ConfigParser(ConfigParser.GetConfigurationPath(_installedListenerDirectory));
				if (_configParser.MD5Hash == null)
				{
					return;
				}
			}
			catch (Exception ex)
			{
				// An exception with a blank message is not traced; either way start-up stops here.
				if (!string.IsNullOrEmpty(ex.Message.Trim()))
				{
					ClientMessage.Trace(TraceLevel.Error, Definitions.SystemLogChannel, string.Format(null, "MessageListenerService.OnStart: {0}", new object[] { ex.Message }), true);
				}
				return;
			}
			#endregion

			#region load plugin adapters
			if (!LoadPlugins())
			{
				return;
			}
			#endregion

			#region bind to MSMQ events
			DoMSMQEvents();
			#endregion

			#region start configuration file monitoring timer
			//
			//    Instead of checking the refesh time, we assign
			// a function to the file changed event for the
			// monitored configuration file.
			//
			SetupFileMonitoring(true);
			#endregion

			#region notify and push config first
			// The local host is notified separately from the configured client list, so the
			// listener's own configuration queue is filled too.
			NotifyClient(_configParser, Dns.GetHostName());
			NotifyClients(_configParser);
			#endregion

			#region assigning functions to events
			// Handlers are attached only after the first push, so the first timed republish and
			// temporary-queue check come 60000 ms after Enabled is set.
			_timerPublishConfig.Elapsed += new ElapsedEventHandler(this.NotifyClients);
			_timerPopTempMsg.Elapsed += new ElapsedEventHandler(this.TransferClientTempMessages);

			_timerPublishConfig.Enabled = true;
			_timerPopTempMsg.Enabled = true;
			#endregion

			ClientMessage.Trace(TraceLevel.Info, Definitions.SystemLogChannel, "MessageListenerService: started", true);
		}

		/// <summary>
		/// Timer callback: for each configured client host, checks that host's temporary-data
		/// queue; a null host list does nothing.
		/// </summary>
		private void TransferClientTempMessages(object source, EventArgs e)
		{

			List<string> clientHostNames = _configParser.ClientHostNames;

			if ( clientHostNames == null)
			{
				return;
			}

			foreach ( string clientHostName in clientHostNames)
			{
				TransferClientMessages( clientHostName);
			}
		}

		/// <summary>
		/// Sends configuration to every client host in the configuration, one host at a time
		/// through NotifyClient; a null list sends nothing.
		/// </summary>
		static private void NotifyClients( ConfigParser configParser)
		{
			List<string> clientHostNames = configParser.ClientHostNames;

			if (clientHostNames == null)
			{
				return;
			}

			foreach (string clientHostName in clientHostNames)
			{
				NotifyClient( configParser, clientHostName);
			}
		}

		/// <summary>
		/// Timer callback wrapper: an exception from one host's queue operations is traced and
		/// skips the remaining hosts for this cycle, and the next tick tries all of them again.
		/// </summary>
		private void NotifyClients(object source, EventArgs eventArgs)
		{
			try
			{
				NotifyClients( _configParser);
			}
			catch (Exception ex)
			{
				if (!String.IsNullOrEmpty(ex.Message.Trim()))
				{
						ClientMessage.Trace(TraceLevel.Error, Definitions.SystemLogChannel, string.Format(null, "MessageListenerService.NotifyClients: {0}", new object[] { ex.Message }), true);
				}
			}
		}

		protected override void OnStop()
		{
			// Clearing the flag means each receive handler does not call BeginReceive again once
			// its pending receive completes.
			_isListeningOnMSMQ = false;

			if (_fileSystemWatcher != null)
			{
				_fileSystemWatcher.EnableRaisingEvents = false;
			}

			ClientMessage.Trace(TraceLevel.Info, Definitions.SystemLogChannel, "MessageListenerService: stopped", true);
		}

		protected override void OnShutdown()
		{
			// Besides ending the receive chains and file events, disables both timers so no
			// further republish or temporary-queue check starts.
			_isListeningOnMSMQ = false;
			_timerPublishConfig.Enabled = false;
			_timerPopTempMsg.Enabled = false;

			if (_fileSystemWatcher != null)
			{
				_fileSystemWatcher.EnableRaisingEvents = false;
			}

			ClientMessage.Trace(TraceLevel.Info, Definitions.SystemLogChannel, "MessageListenerService: shut down", true);
		}

		protected override void OnContinue()
		{
			// The flag is set before BeginReceive on each queue, so the first completed receive
			// re-arms the chain again.
			_isListeningOnMSMQ = true;

			if (_messageQueueListenerPortal != null)
			{
				_messageQueueListenerPortal.BeginReceive();
			}

			if (_serializationQueueListenerPortal != null)
			{
				_serializationQueueListenerPortal.BeginReceive();
			}

			if (_fileSystemWatcher != null)
			{
				_fileSystemWatcher.EnableRaisingEvents = true;
			}
			ClientMessage.Trace(TraceLevel.Info, Definitions.SystemLogChannel, "MessageListenerService: resumed", true);
		}

		protected override void OnPause()
		{
			// Stops re-arming receives and file events but leaves the timers running, so
			// configuration pushes continue while paused.
			_isListeningOnMSMQ = false;
			if (_fileSystemWatcher != null)
			{
				_fileSystemWatcher.EnableRaisingEvents = false;
			}

			ClientMessage.Trace(TraceLevel.Info, Definitions.SystemLogChannel, "MessageListenerService: paused", true);
		}
		#endregion

		#region protected functions
		/// <summary>
		/// Builds the configuration XML for one client: a LISTENER VERSION="1" root, and a SERVER
		/// element with this machine's DNS host name and the global severity threshold. When the
		/// client has module exceptions, a CLIENT element follows with one ASSEMBLY per module and
		/// channel, carrying that pair's threshold. Returns null for a null parser.
		/// </summary>
		protected static string CreateServerConfig( ConfigParser configParser, string clientHostName)
		{
			if ( configParser == null)
			{
				return null;
			}

			#region --------------- XML CONFIG FORMAT ---------------
			///////////////////////////////////////
			//	<LISTENER VERSION="1">
			//      <SERVER>
			//		    <HOSTNAME>ServerName</HOSTNAME>
			//          <THRESHOLD_SEVERITY>Fatal</THRESHOLD_SEVERITY>
			//      </SERVER>
			//      <CLIENT>
			//          <ASSEMBLY MODULE="FoundationIOLib" CHANNEL="Motor">
			//				<THRESHOLD_SEVERITY>Warning</THRESHOLD_SEVERITY>
			//          </ASSEMBLY>
			//      </CLIENT>      
			//	</LISTENER>
			///////////////////////////////////////
			#endregion


			string[]		listenerInfo = new string[] { "LISTENER", "VERSION", "SERVER", "HOSTNAME", "<?xml version='1.0' encoding='UTF-8'?>{0}", "CLIENT", "THRESHOLD_SEVERITY", "ASSEMBLY", "MODULE", "CHANNEL" };

			// listenerInfo holds names by index: 0 root, 1 version attribute, 2 server, 3 host
			// name, 4 declaration format string, 5 client, 6 threshold, 7 assembly, 8 module
			// attribute, 9 channel attribute.
			XmlDocument xmlDocument = new XmlDocument();

			XmlElement rootElement = xmlDocument.CreateElement( listenerInfo[0]);
			XmlAttribute rootAttrVersion = xmlDocument.CreateAttribute( listenerInfo[1]);
			rootAttrVersion.Value = "1";
			rootElement.SetAttributeNode(rootAttrVersion);
			xmlDocument.AppendChild(rootElement);


			XmlNode serverNode = xmlDocument.CreateElement( listenerInfo[2]);
			rootElement.AppendChild( serverNode);

			//	<SERVER>
			//			<HOSTNAME>ServerName</HOSTNAME>
			//          <THRESHOLD_SEVERITY>Fatal</THRESHOLD_SEVERITY>
			//      </SERVER>
			XmlNode specifiedLocalHostNameElement = xmlDocument.CreateElement( listenerInfo[3]);
            specifiedLocalHostNameElement.AppendChild(xmlDocument.CreateTextNode(Dns.GetHostName()));
			serverNode.AppendChild( specifiedLocalHostNameElement);

			XmlNode specifiedGlobalSeverityThresholdElement = xmlDocument.CreateElement( listenerInfo[6]);
			specifiedGlobalSeverityThresholdElement.AppendChild( xmlDocument.CreateTextNode( configParser.GetSeverityThreshold( null, null, "0")));
			serverNode.AppendChild( specifiedGlobalSeverityThresholdElement);


			//	<CLIENT>
			List<string> specifiedModuleEntries = configParser.GetSpecifiedModulesInException( clientHostName);

			// With no module exceptions for this host the CLIENT element is left out entirely; a
			// module whose channel list is null adds no ASSEMBLY element.
			if ( specifiedModuleEntries != null)
			{
				XmlNode clientModuleNodeCollection = xmlDocument.CreateElement( listenerInfo[5]);
				rootElement.AppendChild( clientModuleNodeCollection);

				foreach ( string specifiedModuleEntry in specifiedModuleEntries)
				{
					List<string> specifiedChannelEntries = configParser.GetSpecifiedChannelsInException( clientHostName, specifiedModuleEntry);
					if ( specifiedChannelEntries != null)
					{

						foreach ( string specifiedChannelEntry in specifiedChannelEntries)
						{
						//          <ASSEMBLY MODULE="FoundationIOLib" CHANNEL="Motor">
						//				<THRESHOLD_SEVERITY>Info</THRESHOLD_SEVERITY> 
						//          </ASSEMBLY>
							XmlElement clientChannelNode = xmlDocument.CreateElement( listenerInfo[7]);
							XmlAttribute attrClientModule = xmlDocument.CreateAttribute( listenerInfo[8]);
							attrClientModule.Value = specifiedModuleEntry;
							clientChannelNode.SetAttributeNode( attrClientModule);
							XmlAttribute attrClientChannel = xmlDocument.CreateAttribute( listenerInfo[9]);
							attrClientChannel.Value = specifiedChannelEntry;
							clientChannelNode.SetAttributeNode( attrClientChannel);

							XmlNode specifiedSeverityThresholdElement = xmlDocument.CreateElement( listenerInfo[6]);
							specifiedSeverityThresholdElement.AppendChild( xmlDocument.CreateTextNode( configParser.GetSeverityThreshold( clientHostName, specifiedModuleEntry, specifiedChannelEntry)));
							clientChannelNode.AppendChild( specifiedSeverityThresholdElement);

							clientModuleNodeCollection.AppendChild( clientChannelNode);
						}
					}
				}
			}

			// Index 4 prefixes OuterXml with an XML declaration, giving for example <?xml
			// version='1.0' encoding='UTF-8'?><LISTENER
			// VERSION="1"><SERVER><HOSTNAME>host</HOSTNAME>...
			return string.Format( null, listenerInfo[4], new object[] { xmlDocument.OuterXml});
		}

		/// <summary>
		/// Keeps the head of the host's configuration queue on the current configuration, labelled
		/// with the parser's MD5Hash; an empty queue just gets a new message, and a head that
		/// already carries the current hash is left alone.
		/// </summary>
		static protected void NotifyClient( ConfigParser configParser, string hostName)
		{

			if ( PeekClientConfig( hostName))
			{
				if (!PeekClientConfig(hostName, configParser.MD5Hash))
				{
					// The head is stale, so the new configuration is sent behind it, then after a
					// one-second wait head messages are received until the head matches the hash
					// or the queue is empty. For example, labels A and B queued with current hash
					// C become A, B, C, and two receives leave C first.
					MsmqWrapper.Send(MsgPriority.Normal, MsmqWrapper.GetDirectPrivateName(hostName, Definitions.ListenerWellKnownQueues[(int)PPQ.CONFIGURATION]), configParser.MD5Hash, CreateServerConfig(configParser, hostName), true);
					System.Threading.Thread.Sleep(1000);
					while (PeekClientConfig(hostName) && !PeekClientConfig(hostName, configParser.MD5Hash))
					{
						MsmqWrapper.Receive(MsgType.Normal, MsmqWrapper.GetDirectPrivateName(hostName, Definitions.ListenerWellKnownQueues[(int)PPQ.CONFIGURATION]));
					}
				}
			}
			else
			{
				MsmqWrapper.Send( MsgPriority.Normal, MsmqWrapper.GetDirectPrivateName(hostName, Definitions.ListenerWellKnownQueues[(int)PPQ.CONFIGURATION]), configParser.MD5Hash, CreateServerConfig( configParser, hostName), true);
			}
		}

		/// <summary>
		/// Checks the host's temporary-data queue first for Normal, then for Advanced messages.
		/// </summary>
		static protected void TransferClientMessages( string hostName)
		{

			PeekClientTemporaryQueue( MsgType.Normal, hostName);
			PeekClientTemporaryQueue( MsgType.Advanced, hostName);
		}

		/// <summary>
		/// True when MsmqWrapper.Peek finds a message of the given type on the host's
		/// temporary-data queue; the seek id is not used.
		/// </summary>
		static protected bool PeekClientTemporaryQueue( MsgType messageType, string hostName)
		{
			long seekId;
		
			return ( null != MsmqWrapper.Peek( out seekId, messageType, MsmqWrapper.GetDirectPrivateName(hostName, Definitions.ListenerWellKnownQueues[(int)PPQ.TEMPORARYDATA])));
		}

		/// <summary>
		/// True when the configuration queue holds a Normal message; a null host name selects the
		/// local machine's queue.
		/// </summary>
		static protected bool PeekClientConfig( string hostName)
		{

			long seekId;
		
			return ( null != MsmqWrapper.Peek( out seekId, MsgType.Normal, (null == hostName) ? MsmqWrapper.GetDirectPrivateName( Definitions.ListenerWellKnownQueues[(int)PPQ.CONFIGURATION]) : MsmqWrapper.GetDirectPrivateName( hostName, Definitions.ListenerWellKnownQueues[(int)PPQ.CONFIGURATION])));
		}

		/// <summary>
		/// True only when the queue has a message whose peeked label equals messageLabel; an empty
		/// queue, an empty or different label, or a null messageLabel (CompareTo(null) is positive)
		/// all give false.
		/// </summary>
		protected static bool PeekClientConfig(string hostName, string messageLabel)
		{
			bool returnedValue = false;
			string serverConfigQueueName = (null == hostName) ? MsmqWrapper.GetDirectPrivateName(Definitions.ListenerWellKnownQueues[(int)PPQ.CONFIGURATION]) : MsmqWrapper.GetDirectPrivateName(hostName, Definitions.ListenerWellKnownQueues[(int)PPQ.CONFIGURATION]);
			long seekId;
		
			if ( null != MsmqWrapper.Peek( out seekId, MsgType.Normal, serverConfigQueueName))
			{
				string configMessageLabel = MsmqWrapper.PeekLabel( MsgType.Normal, serverConfigQueueName);

				if (string.IsNullOrEmpty(configMessageLabel))
				{
					return returnedValue;
				}

				if (configMessageLabel.CompareTo(messageLabel) == 0)
				{
					returnedValue = true;
				}
			}

			return returnedValue;
		}

		#endregion

		#region file io-related functions
		/// <summary>
		/// Event handler that is called one time (since listening is asynchronous) when a message arrives in the monitored queue.
		/// </summary>
		private void OnMsgArrived(Object source, ReceiveCompletedEventArgs receiveCompletedEventArgs)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}

			if (receiveCompletedEventArgs == null)
			{
				throw new ArgumentNullException("receiveCompletedEventArgs");
			}

			// The source is the queue whose receive completed; the formatter is set again so the
			// body is read as an XML-serialized string.
			MessageQueue messageQueue = (MessageQueue)source;

			messageQueue.Formatter = new XmlMessageFormatter(new Type[] { typeof(string) });

			try
			{
				// End the async read, returns the message.
				Message message = messageQueue.EndReceive(receiveCompletedEventArgs.AsyncResult);

				// Non-string bodies are skipped; text not recognised as already decrypted is
				// decrypted with RijndaelCipher before parsing.
				if ((message.Body is string))
				{
					string messageContent = ClientMessage.IsDecrypted((string)message.Body) ? (string)message.Body : RijndaelCipher.GetString(RijndaelCipher.Action.Decrypt, (string)message.Body);

					// Processing needs non-empty content and a valid configuration; the message
					// label goes to the parser along with the content.
					if (!string.IsNullOrEmpty(messageContent) && _configParser.IsValid())
					{
						ClientMessageParser clientMessageParser = new ClientMessageParser(message.Label, messageContent);

						if (clientMessageParser.IsValid())
						{
							#region logging and trace messages

							// System-log-channel messages go to the trace file under LOG with a 10
							// MB limit, and all other channels go to plug-ins; a non-numeric
							// channel makes Convert.ToInt32 throw, which the catch below traces.
							if (System.Convert.ToInt32(clientMessageParser.Channel) == Definitions.SystemLogChannel)
							{
								Push(Path.Combine(_installedListenerDirectory, TraceSubDir), TraceFileName, 10, clientMessageParser);
							}
							else
							{
								#region plug-in
								// When the configuration has no IO items for this host, assembly
								// and channel, the lookup is repeated with a null assembly filter
								// instead.
								string assemblyFilter = _configParser.GetIOItems(clientMessageParser.HostName, clientMessageParser.Assembly, clientMessageParser.Channel) == null ? null : clientMessageParser.Assembly;
								List<String> listPlugins = _configParser.GetIOItems(clientMessageParser.HostName, assemblyFilter, clientMessageParser.Channel);
								List<String> listPluginsOnAnyHostAndChannel = _configParser.GetIOItems(clientMessageParser.Assembly);

								// Host-specific items and the items listed for the assembly alone
								// are combined, and a single existing list is used as is; for
								// example [A] for the host and [B] for the assembly give [A, B],
								// invoked in that order.
								if (listPlugins != null)
								{
									if (listPluginsOnAnyHostAndChannel != null)
									{
										listPlugins.AddRange(listPluginsOnAnyHostAndChannel);
									}
								}
								else
								{
									if (listPluginsOnAnyHostAndChannel != null)
									{
										listPlugins = listPluginsOnAnyHostAndChannel;
									}
								}

								if (listPlugins != null)
								{
									// Each item is mapped to its IO type, items without one are
									// skipped, and adapters come from the cache built at start.
									foreach (string plugin in listPlugins)
									{
										string ioType = _configParser.GetIOType(plugin);

										if (!string.IsNullOrEmpty(ioType))
										{
											InvokePlugin(ioType, plugin, _configParser.ConfigPath, clientMessageParser.ClientMessageInfo, false);
										}
									}
								}
								#endregion
							}

							#endregion
						}
					}
				}
			}
			catch (Exception ex)
			{
				if (!string.IsNullOrEmpty(ex.Message.Trim()))
				{
					ClientMessage.Trace(TraceLevel.Error, Definitions.SystemLogChannel, string.Format(null, "MessageListenerService.OnMsgArrived: {0}", new object[] { ex.Message }), true);
				}
			}
			finally
			{
				// Re-arms the receive whether or not processing succeeded, unless the service was
				// paused, stopped or shut down.
				if (_isListeningOnMSMQ)
				{
					messageQueue.BeginReceive();
				}
			}
		}

		/// <summary>
		/// Event handler that is called one time (since listening is asynchronous) when a message arrives in the monitored queue.
		/// </summary>
		private void OnSerializationArrived(Object source, ReceiveCompletedEventArgs receiveCompletedEventArgs)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}

			if (receiveCompletedEventArgs == null)
			{
				throw new ArgumentNullException("receiveCompletedEventArgs");
			}

			// Follows OnMsgArrived's flow for the advanced-data queue, but the body must be a
			// binary-formatted Serialization object, and there is no decryption, no trace-file
			// branch and no null-assembly retry in the IO-item lookup.
			MessageQueue messageQueue = (MessageQueue)source;

			messageQueue.Formatter = new BinaryMessageFormatter();

			try
			{
				// End the async read, returns the message.
				Message message = messageQueue.EndReceive(receiveCompletedEventArgs.AsyncResult);

				if ((message.Body != null) && (message.Body is Serialization) && _configParser.IsValid())
				{
					ClientMessageParser clientMessageParser = new ClientMessageParser(message.Label, message.Body);

					if (clientMessageParser.IsValid())
					{
						#region plug-in
						List<String> listPlugins = _configParser.GetIOItems(clientMessageParser.HostName, clientMessageParser.Assembly, clientMessageParser.Channel);
						List<String> listPluginsOnAnyHostAndChannel = _configParser.GetIOItems(clientMessageParser.Assembly);

						if (listPlugins != null)
						{
							if (listPluginsOnAnyHostAndChannel != null)
							{
								listPlugins.AddRange(listPluginsOnAnyHostAndChannel);
							}
						}
						else
						{
							if (listPluginsOnAnyHostAndChannel != null)
							{
								listPlugins = listPluginsOnAnyHostAndChannel;
							}
						}

						if (listPlugins != null)
						{
							foreach (string plugin in listPlugins)
							{
								string ioType = _configParser.GetIOType(plugin);

								if (!string.IsNullOrEmpty(ioType))
								{
									InvokePlugin(ioType, plugin, _configParser.ConfigPath, clientMessageParser.ClientMessageInfo, false);
								}
							}
						}
						#endregion
					}
				}
			}
			catch (Exception ex)
			{
				if (!string.IsNullOrEmpty(ex.Message.Trim()))
				{
					ClientMessage.Trace(TraceLevel.Error, Definitions.SystemLogChannel, string.Format(null, "MessageListenerService.OnSerializationArrived: {0}", new object[] { ex.Message }), true);
				}
			}
			finally
			{
				if (_isListeningOnMSMQ)
				{
					messageQueue.BeginReceive();
				}
			}
		}

		/// <summary>
		/// Push captured message(s) to file.
		/// </summary>
		static protected void Push(string fileFolder, string fileName, int nMaxFileSizeInMB, ClientMessageParser clientMessageParser)
		{
			//
			//    I am keeping the old backup file as well as the currenly used
			// log file. This is not the best way to do it since we have no idea
			// if the LOG directory is formatted as NTFS. We will defnitely
			// run out the space if this listener program is accidentally left
			// running and all clients run in the non-trace mode
			//

			Log(fileFolder, fileName, nMaxFileSizeInMB * 1000000, clientMessageParser);
		}

		/// <summary>
		/// Rotates the log when needed, then formats one entry from the parser's fields and appends
		/// it. When the current file has reached logFileSizeMax bytes it is copied over the .OLD
		/// backup and deleted, so at most one backup exists; Push's 10 MB arrives as 10 * 1000000 =
		/// 10,000,000 bytes.
		/// </summary>
		protected static void Log( string logDirectory, string logFileName, int logFileSizeMax, ClientMessageParser clientMessageParser)
		{
			// if log directory don't exist, create it
			if (!Directory.Exists(logDirectory))
				Directory.CreateDirectory(logDirectory);

			FileInfo fileInfoCurrentLog = new FileInfo( GetTraceFilePath( logDirectory, logFileName, false));
			if ( fileInfoCurrentLog.Exists)
			{
				// Setting the attributes to Archive alone replaces others such as ReadOnly, so the
				// later copy over the backup and the delete are not blocked by them.
				File.SetAttributes( GetTraceFilePath( logDirectory, logFileName, false), FileAttributes.Archive);
				if ( logFileSizeMax <= fileInfoCurrentLog.Length) 
				{			
					if ( File.Exists( GetTraceFilePath( logDirectory, logFileName, true)))
					{
						File.SetAttributes( GetTraceFilePath( logDirectory, logFileName, true), FileAttributes.Archive);
					}
					File.Copy( GetTraceFilePath( logDirectory, logFileName, false), GetTraceFilePath( logDirectory, logFileName, true), true);	

					File.Delete( GetTraceFilePath( logDirectory, logFileName, false));
				}
			}


			// Each field is added only when present, for example [time][HOST:pc1][PID:   42][TID:
			// 7](Error): text, with PID right-aligned to 5 characters and TID to 4.
			string messageString = string.Format( null, "[{0}]", new object[] { clientMessageParser.TimeStamp});

			if ( !string.IsNullOrEmpty( clientMessageParser.HostName)) 
			{
				messageString += string.Format( null, "[HOST:{0}]", new object[] { clientMessageParser.HostName});
			}
			if ( !string.IsNullOrEmpty( clientMessageParser.Identifier)) 
			{
				messageString += string.Format( null, "[ID:{0}]", new object[] { clientMessageParser.Identifier});
			}

			if ( !string.IsNullOrEmpty( clientMessageParser.Product)) 
			{
				messageString += string.Format( null, "[PD:{0}]", new object[] { clientMessageParser.Product});
			}

			if ( !string.IsNullOrEmpty( clientMessageParser.ProcessId)) 
			{
				messageString += string.Format( null, "[PID:{0,5}]", new object[] { clientMessageParser.ProcessId});
			}

			if ( !string.IsNullOrEmpty( clientMessageParser.ThreadId)) 
			{
				messageString += string.Format( null, "[TID:{0,4}]", new object[] { clientMessageParser.ThreadId});
			}

			if ( !string.IsNullOrEmpty( clientMessageParser.Assembly)) 
			{
				messageString += string.Format( null, "[ASSY:{0}]", new object[] { clientMessageParser.Assembly});
			}

			if ( !string.IsNullOrEmpty( clientMessageParser.Method)) 
			{
				messageString += string.Format( null, "[FNC:{0}]", new object[] { clientMessageParser.Method});
			}

			if ( !string.IsNullOrEmpty( clientMessageParser.Severity)) 
			{
				messageString += string.Format( null, "({0}): ", new object[] { clientMessageParser.Severity});
			}

			if ( null != clientMessageParser.Body) 
			{
				messageString += (string) clientMessageParser.Body;
			}


			// Appends the entry followed by an empty line, creating the file again if rotation has
			// just deleted it.
			Log( GetTraceFilePath( logDirectory, logFileName, false), messageString, true, true);
		}

		/// <summary>
		/// Log message alone.
		/// </summary>
		public static void Log(string fileFolder, string messageString, bool appendToExisting, bool addLineSpaceBetweenMessage)
		{
			// fileFolder is the full file path; appendToExisting false overwrites the file, and
			// the writer is flushed and closed after each message, so every call reopens the file.
			StreamWriter streamWriter = new StreamWriter( fileFolder, appendToExisting);

			streamWriter.WriteLine( messageString);
			if ( addLineSpaceBetweenMessage)
			{
				streamWriter.WriteLine( string.Empty);
			}
			streamWriter.Flush();
			streamWriter.Close();
		}

		protected static string GetTraceFilePath(string fileFolder, string fileName, bool isOldBackup)
		{
			// Joins folder and name and adds .OLD for the backup, so LOG and the trace name give
			// LOG\BrimerelFisher.Foundation.QueueManager.OLD.
			return Path.Combine(fileFolder, fileName) + (isOldBackup ? BackupLogFileExtension : string.Empty);
		}
		#endregion

		#region MsMQ related function
		/// <summary>
		/// Creates the normal-data, configuration and advanced-data local private queues, opens the
		/// two listener queues once, sets their formatters and handlers, and starts one
		/// asynchronous receive on each.
		/// </summary>
		private void DoMSMQEvents()
		{
			MsmqWrapper.CreateLocalPrivateQueue( Definitions.ListenerWellKnownQueues[(int)PPQ.NORMALDATA]);
			MsmqWrapper.CreateLocalPrivateQueue( Definitions.ListenerWellKnownQueues[(int)PPQ.CONFIGURATION]);
			MsmqWrapper.CreateLocalPrivateQueue( Definitions.ListenerWellKnownQueues[(int)PPQ.ADVANCEDDATA]);

			if (_messageQueueListenerPortal == null)
			{
				_messageQueueListenerPortal = new MessageQueue( MsmqWrapper.GetDirectPrivateName( Definitions.ListenerWellKnownQueues[(int)PPQ.NORMALDATA]));
			}
			if (_serializationQueueListenerPortal == null)
			{
				_serializationQueueListenerPortal = new MessageQueue( MsmqWrapper.GetDirectPrivateName( Definitions.ListenerWellKnownQueues[(int)PPQ.ADVANCEDDATA]));
			}

			_messageQueueListenerPortal.Formatter = new XmlMessageFormatter(new Type[] { typeof(string) });
			_serializationQueueListenerPortal.Formatter = new BinaryMessageFormatter();

			_messageQueueListenerPortal.ReceiveCompleted += new ReceiveCompletedEventHandler(OnMsgArrived);
			_serializationQueueListenerPortal.ReceiveCompleted += new ReceiveCompletedEventHandler(OnSerializationArrived);

			_messageQueueListenerPortal.GetLifetimeService();

			// Set before BeginReceive so that the first completed receive re-arms itself.
			_isListeningOnMSMQ = true;

			_messageQueueListenerPortal.BeginReceive();
			_serializationQueueListenerPortal.BeginReceive();
		}
		#endregion

		#region Component Designer generated code
		
		/// Required by the Win32 Designer.
		private IContainer components;
		
		/// Disposes resources used by the service.
		protected override void Dispose(bool disposing)
		{
			// base.Dispose runs in finally so the service base is released even if disposing a
			// member throws.
			try
			{
				if (disposing)
				{
					if (components != null)
					{
						_timerPublishConfig.Dispose();
						_timerPopTempMsg.Dispose();

						if (_messageQueueListenerPortal != null)
						{
							_messageQueueListenerPortal.Dispose();
						}

						if (_fileSystemWatcher != null)
						{
							_fileSystemWatcher.Dispose();
						}
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose( disposing);
			}
		}
		
		
		/// Required method for Win32 Designer support.
		private void InitializeComponent()
		{
			#region designer code
			components = new Container();
			// 
			// MessageListenerService
			// 
			this.ServiceName = "Brimerel Fisher Foundation Message Listener Service";
			#endregion
		}
		
		#endregion
	}
}
