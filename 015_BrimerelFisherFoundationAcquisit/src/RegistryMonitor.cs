using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace BrimerelFisher.Foundation.AcquisitionMonitor
{
    /// <summary>
    /// Watches a registry key: RegistryChanged is raised when its values or sub keys change, Error
    /// when it cannot be read. Mono keeps the registry in files and sends no change notification,
    /// so the key is read every half second and compared with the reading before.
    /// </summary>
    public class RegistryMonitor : IDisposable
    {
        private const int PollingIntervalInMs = 500;

        private readonly RegistryHive _hive;

        private readonly string _name;

        private Thread _thread;

        private volatile bool _isStopping;

        private string _last;

        public RegistryMonitor(RegistryHive hive, string name)
        {
            _hive = hive;
            _name = name;
        }

        public event EventHandler RegistryChanged;

        public event ErrorEventHandler Error;

        public void Start()
        {
            if (_thread != null)
            {
                return;
            }
            _isStopping = false;
            // The first reading is taken here, so a change made once Start has returned is seen.
            _last = Read();
            _thread = new Thread(Monitor) { IsBackground = true, Name = "RegistryMonitor " + _name };
            _thread.Start();
        }

        public void Stop()
        {
            if (_thread == null)
            {
                return;
            }
            _isStopping = true;
            _thread.Join();
            _thread = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private void Monitor()
        {
            while (!_isStopping)
            {
                try
                {
                    string reading = Read();
                    if (reading != _last)
                    {
                        RegistryChanged?.Invoke(this, EventArgs.Empty);
                    }
                    _last = reading;
                }
                catch (Exception e)
                {
                    Error?.Invoke(this, new ErrorEventArgs(e));
                }
                Thread.Sleep(PollingIntervalInMs);
            }
        }

        /// <summary>
        /// The key's sub keys and values as text; null when the key is not there.
        /// </summary>
        private string Read()
        {
            using (RegistryKey root = RegistryKey.OpenBaseKey(_hive, RegistryView.Default))
            using (RegistryKey key = root.OpenSubKey(_name))
            {
                if (key == null)
                {
                    return null;
                }
                var text = new StringBuilder(string.Join("\n", key.GetSubKeyNames().OrderBy(name => name)));
                foreach (string valueName in key.GetValueNames().OrderBy(name => name))
                {
                    text.Append('\n').Append(valueName).Append('=').Append(key.GetValue(valueName));
                }
                return text.ToString();
            }
        }
    }
}
