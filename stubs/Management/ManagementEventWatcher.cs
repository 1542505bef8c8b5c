// Stands in for WMI's event watcher (System.Management.ManagementEventWatcher), a Windows host
// that Mono lacks, for the registry events the suite asks for: a RegistryTreeChangeEvent query
// (Hive, RootPath) is served by polling Mono's registry. The tree under the root path (its keys and
// values) is read when the watcher starts and then twice a second; a difference raises EventArrived
// on a pool thread. Stop takes effect at once, also from an EventArrived handler. A tree that
// cannot be read whole (a key deleted meanwhile) is read again at the next poll.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;

namespace System.Management
{
    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class EventArrivedEventArgs : EventArgs
    {
    }

    public class EventQuery
    {
        public string QueryLanguage { get; set; }

        public string QueryString { get; set; }
    }

    public class ManagementPath
    {
        public string NamespacePath { get; set; }
    }

    public class ManagementScope
    {
        private readonly ManagementPath _path = new ManagementPath();

        public ManagementPath Path
        {
            get { return _path; }
        }
    }

    public class ManagementEventWatcher : IDisposable
    {
        private const int PollMilliseconds = 500;

        private static readonly object RegistryLock = new object();

        private readonly EventQuery _query = new EventQuery();

        private readonly ManagementScope _scope = new ManagementScope();

        private readonly object _lock = new object();

        private Timer _timer;

        private string _snapshot;

        public EventQuery Query
        {
            get { return _query; }
        }

        public ManagementScope Scope
        {
            get { return _scope; }
        }

        public event EventArrivedEventHandler EventArrived;

        public void Start()
        {
            RegistryKey hive;
            string rootPath;
            Parse(out hive, out rootPath);
            lock (_lock)
            {
                if (_timer != null)
                {
                    return;
                }
                _snapshot = Snapshot(hive, rootPath);
                Timer timer = null;
                timer = new Timer(state => Poll(timer, hive, rootPath));
                _timer = timer;
                timer.Change(PollMilliseconds, PollMilliseconds);
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Poll(Timer timer, RegistryKey hive, string rootPath)
        {
            if (!Monitor.TryEnter(timer))
            {
                return; // the previous poll is still running
            }
            try
            {
                string snapshot;
                try
                {
                    snapshot = Snapshot(hive, rootPath);
                }
                catch (Exception)
                {
                    return; // a key went away while it was read: the next poll sees the change
                }
                lock (_lock)
                {
                    if (_timer != timer || snapshot == _snapshot)
                    {
                        return;
                    }
                    _snapshot = snapshot;
                }
                EventArrivedEventHandler handler = EventArrived;
                if (handler != null)
                {
                    handler(this, new EventArrivedEventArgs());
                }
            }
            finally
            {
                Monitor.Exit(timer);
            }
        }

        /// <summary>
        /// The hive and root path of a RegistryTreeChangeEvent query; WQL doubles a backslash in a string.
        /// </summary>
        private void Parse(out RegistryKey hive, out string rootPath)
        {
            string query = _query.QueryString ?? string.Empty;
            Match hiveName = Regex.Match(query, @"\bHive\s*=\s*'([^']*)'", RegexOptions.IgnoreCase);
            Match root = Regex.Match(query, @"\bRootPath\s*=\s*'([^']*)'", RegexOptions.IgnoreCase);
            if (!Regex.IsMatch(query, @"\bFROM\s+RegistryTreeChangeEvent\b", RegexOptions.IgnoreCase) || !hiveName.Success || !root.Success)
            {
                throw new NotSupportedException("Only RegistryTreeChangeEvent queries with a Hive and a RootPath are watched: " + query);
            }
            switch (hiveName.Groups[1].Value.ToUpperInvariant())
            {
                case "HKEY_LOCAL_MACHINE":
                    hive = Registry.LocalMachine;
                    break;
                case "HKEY_USERS":
                    hive = Registry.Users;
                    break;
                case "HKEY_CURRENT_CONFIG":
                    hive = Registry.CurrentConfig;
                    break;
                default:
                    throw new NotSupportedException("Hive " + hiveName.Groups[1].Value);
            }
            rootPath = root.Groups[1].Value.Replace(@"\\", @"\");
        }

        /// <summary>
        /// The keys and values under the root path as text; empty when the root is absent.
        /// </summary>
        private static string Snapshot(RegistryKey hive, string rootPath)
        {
            var text = new StringBuilder();
            lock (RegistryLock) // Mono's registry loses keys that threads of a process read at once
            using (RegistryKey root = hive.OpenSubKey(rootPath))
            {
                if (root != null)
                {
                    Append(text, root, string.Empty);
                }
            }
            return text.ToString();
        }

        private static void Append(StringBuilder text, RegistryKey key, string path)
        {
            text.Append('[').Append(path).Append(']').Append('\n');
            var names = new List<string>(key.GetValueNames());
            names.Sort(StringComparer.OrdinalIgnoreCase);
            foreach (string name in names)
            {
                object value = key.GetValue(name);
                text.Append(name).Append('=').Append(value is Array ? string.Join(";", ((IEnumerable)value).Cast<object>()) : Convert.ToString(value)).Append('\n');
            }
            var subKeys = new List<string>(key.GetSubKeyNames());
            subKeys.Sort(StringComparer.OrdinalIgnoreCase);
            foreach (string subKey in subKeys)
            {
                using (RegistryKey child = key.OpenSubKey(subKey))
                {
                    if (child != null)
                    {
                        Append(text, child, path + "\\" + subKey);
                    }
                }
            }
        }
    }
}
