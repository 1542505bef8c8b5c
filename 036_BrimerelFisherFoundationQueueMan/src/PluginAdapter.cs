using System;
using System.IO;
using System.Runtime.Remoting;

namespace BrimerelFisher.Foundation.QueueManager
{
    /// <summary>
    /// wrapper of the Plugin Dll
    /// </summary>
    public class PluginAdapter : IDisposable
    {
        public static object InvokePlugin(PluginAdapter pluginAdapter, object[] parameters)
        {
            object responds = null;

            // A null adapter or null parameters give null, the same result as a failed call.
            if (pluginAdapter == null || parameters == null)
            {
                return responds;
            }

            responds = pluginAdapter.Invoke(parameters);

            return responds;
        }

        /// <summary>
        /// Returns null when loading failed, so callers must check for null before use.
        /// </summary>
        public static PluginAdapter GetPluginAdapter(string ioName, string path, string type, string method)
        {
            PluginAdapter pluginAdapter = new PluginAdapter(ioName, path, type, method);

            if (pluginAdapter.Initialized == false)
            {
                pluginAdapter = null;
            }

            return pluginAdapter;
        }

        public bool Initialized { get; set; }
        public string Name { get; set; }

        private AppDomain _appDomain;
        private PluginLoader _pluginLoader;

        public PluginAdapter(string name, string assemblyPath, string typeName, string methodName)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(assemblyPath) || string.IsNullOrEmpty(typeName) || string.IsNullOrEmpty(methodName))
            {
                // Early returns leave Initialized false and create no domain.
                return;
            }

            if (File.Exists(assemblyPath) == false)
            {
                return;
            }

            Name = name;
            // The new domain takes this domain's folder and settings, also where a service host (mono-service)
            // runs the service in a domain of its own.
            _appDomain = AppDomain.CreateDomain(Guid.NewGuid().ToString(), null, AppDomain.CurrentDomain.SetupInformation);
            // Creating the loader inside the new domain makes the plug-in assembly load there, so
            // unloading that domain removes it again.
            _pluginLoader = (PluginLoader)_appDomain.CreateInstanceAndUnwrap(typeof(PluginLoader).Assembly.FullName, typeof(PluginLoader).FullName);
            Initialized = _pluginLoader.Initiate(assemblyPath, typeName, methodName);
        }

        public object Invoke(object[] parameters)
        {
            if (Initialized == false)
            {
                return null;
            }

            return _pluginLoader.Invoke(parameters);
        }

        #region Dispose implementation

        /// <summary>
        /// Be sure to call this method when the object is no longer needed.
        /// this method will kill the other app domain
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (_appDomain != null)
            {
                if (disposing)
                {
                    // Free any other managed objects here.
                    AppDomain.Unload(_appDomain);
                    // Clearing the field makes a repeated Dispose do nothing.
                    _appDomain = null;

                    GC.SuppressFinalize(this);
                }
            }
        }

        /// <summary>
        /// The finalizer passes false, so it never unloads the domain; only an explicit Dispose
        /// does.
        /// </summary>
        ~PluginAdapter()
        {
            Dispose(false);
        }

        #endregion Dispose implementation
    }
}
