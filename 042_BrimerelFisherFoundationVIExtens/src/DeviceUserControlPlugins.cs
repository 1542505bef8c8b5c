namespace BrimerelFisher.Foundation.VIExtension {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using System.IO;
	using System.Windows.Controls;
	using BrimerelFisher.Foundation.Acquisition;

	/// <summary>
	/// Provides capabilities to manipulate UserControls plugins
	/// </summary>
	public class DeviceUserControlPlugins {
		private Dictionary<string, DeviceUserControlDataBinding> _mapDataBindings;
		/// <summary>
		/// Starts as an empty delegate so the field is never null after construction, and raising
		/// the event needs no subscriber.
		/// </summary>
		private EventHandlerTemplate<string, string> _notifyCommitValueChanged = delegate { };

		/// <summary>
		/// Initializes a new instance of DeviceUserControlPlugins class.
		/// </summary>
		public DeviceUserControlPlugins() {
			Initialize();
		}

		/// <summary>
		/// Initializes the internal storage of DeviceUserControlPlugins instance.
		/// </summary>
		private void Initialize() {
			// The two dictionaries are keyed by the same plugin name and are filled together when
			// a plugin loads.
			UserControlsMapping = new Dictionary<string, UserControl>();
			_mapDataBindings = new Dictionary<string, DeviceUserControlDataBinding>();
		}

		/// <summary>
		/// Initilizes a new instance of DeviceUserControlPlugins class and initilizes the list of plugins to the provided dictionary.
		/// </summary>
		/// <param name="userControls">Key-value pairs of user control names and its respective file location.</param>
		public DeviceUserControlPlugins(Dictionary<string, string> userControls) {
			// Initialize must run before LoadPlugins, because loading adds to both dictionaries.
			Initialize();
			LoadPlugins(userControls);
		}

		/// <summary>
		/// Clear the data storage.
		/// </summary>
		public void Clear() {
			if (_mapDataBindings != null) {
				_mapDataBindings.Clear();
			}

			if (UserControlsMapping != null) {
				UserControlsMapping.Clear();
			}
		}

		/// <summary>
		/// Loads a UserControl plugin.
		/// </summary>
		/// <param name="pluginName">Name to be associated with the plugin.</param>
		/// <param name="userControlPath">Path to the physical file.</param>
		public void LoadPlugin(string pluginName, string userControlPath) {
			// Empty names, empty paths and missing files are skipped without any error, so a
			// caller cannot tell a skipped plugin from a loaded one.
			if (string.IsNullOrEmpty(pluginName)
				|| string.IsNullOrEmpty(userControlPath)
				|| !System.IO.File.Exists(userControlPath)) {
				return;
			}

			LoadDeviceWpfUserControlPlugin(pluginName, userControlPath);
		}

		/// <summary>
		/// Loads a collection of UserControl plugins from a given dictionary object.
		/// </summary>
		/// <param name="userControls">Key-value pairs that associate a name to a physical file.</param>
		public void LoadPlugins(Dictionary<string, string> userControls) {
			// Invalid entries are filtered out without notice. The query is deferred, so
			// File.Exists is checked for each entry while the loop runs.
			var validPlugins = from userControlPair in userControls
							   where !string.IsNullOrEmpty(userControlPair.Key)
							   && !string.IsNullOrEmpty(userControlPair.Value)
							   && System.IO.File.Exists(userControlPair.Value)
							   select userControlPair;
			foreach (var validPlugin in validPlugins) {
				LoadDeviceWpfUserControlPlugin(validPlugin.Key, validPlugin.Value);
			}
		}

		/// <summary>
		/// Gets the number of plugins stored.
		/// </summary>
		public int Count {
			get {
				return UserControlsMapping.Count;
			}
		}

		/// <summary>
		/// The NotifyCommitValueChanged interface implementation.
		/// </summary>
		public event EventHandlerTemplate<string, string> NotifyCommitValueChanged {
			add {
				_notifyCommitValueChanged += value;
			}

			remove {
				_notifyCommitValueChanged -= value;
			}
		}

		/// <summary>
		/// Returns all the plugins managed by the instance.
		/// </summary>
		public Dictionary<string, System.Windows.Controls.UserControl> UserControlsMapping { get; private set; }

		/// <summary>
		/// Selects the DeviceUserControlDataBinding instance associated with a given plugin name.
		/// </summary>
		/// <param name="name">Name of the given plugin.</param>
		/// <returns>The DeviceUserControlDataBinding instance associated with the plugin.</returns>
		public DeviceUserControlDataBinding SelectPluginData(string name) {
			// Throws KeyNotFoundException when no plugin was loaded under this name.
			return _mapDataBindings[name];
		}

		/// <summary>
		/// Selects a UserControl given a plugin name.
		/// </summary>
		/// <param name="name">Name of the plugin.</param>
		/// <returns>The UserControl instance wihch represents a plugin.</returns>
		public UserControl SelectControl(string name) {
			// Throws KeyNotFoundException when no plugin was loaded under this name.
			return UserControlsMapping[name];
		}

		/// <summary>
		/// Loads a wpf plugin.
		/// </summary>
		/// <param name="pluginName">Name to be associated with the plugin.</param>
		/// <param name="userControlPath">Path to the physical file.</param>
		private void LoadDeviceWpfUserControlPlugin(string pluginName, string userControlPath) {
			if (_mapDataBindings == null) {
				return;
			}

			// The full path is passed because Assembly.LoadFile accepts only absolute paths.
			UserControl control = LoadUserControlPlugin(Path.GetFullPath(userControlPath));
			// If the file has no usable control or fails to load, the plugin is skipped and
			// neither map changes.
			if (control == null) {
				return;
			}

			// Add throws ArgumentException for a plugin name that is already loaded. That happens
			// before the binding map is touched, so the two maps stay in step.
			UserControlsMapping.Add(pluginName, control);
			var uCDataBinding = new DeviceUserControlDataBinding();
			uCDataBinding.InitializePluginData(pluginName, control);
			// Values committed by the plugin reach this class's subscribers through
			// OnCommitValueChanged.
			uCDataBinding.OnCommitValueChanged += OnCommitValueChanged;
			_mapDataBindings.Add(pluginName, uCDataBinding);
		}

		/// <summary>
		/// Loads a UserControl using specified path.
		/// </summary>
		/// <param name="pluginRelativePath">Path to the physical file.</param>
		private static UserControl LoadUserControlPlugin(string pluginRelativePath) {
			UserControl control = null;
			try {
				// Only types that derive directly from UserControl count. A type that derives from
				// a UserControl subclass is not matched.
				var type = from assemblyType in Assembly.LoadFile(pluginRelativePath).GetTypes()
						   where assemblyType.BaseType == typeof(System.Windows.Controls.UserControl)
						   select assemblyType;
				foreach (var typeName in type) {
					// Only the first matching type is created. If the cast fails, the result is
					// null and the plugin is skipped.
					control = Activator.CreateInstance(typeName) as UserControl;
					break;
				}
			}
			catch (Exception) {
				// Any load, reflection or constructor failure becomes a null result, so a bad file
				// never throws out of LoadPlugin.
				control = null;
			}

			return control;
		}

		/// <summary>
		/// The handler for OnCommitValueChanged event.
		/// </summary>
		/// <param name="pluginName">The plugin name that request the handler.</param>
		/// <param name="commitValue">A commit value that plugin uses.</param>
		private void OnCommitValueChanged(string pluginName, string commitValue) {
			// The lock delivers one notification at a time, even when several plugins commit
			// values at once.
			lock (this) {
				if (_notifyCommitValueChanged != null) {
					_notifyCommitValueChanged(pluginName, commitValue);
				}
			}
		}
	}
}
