// Stands in for RegistryUtils.RegistryMonitor (Thomas Freudenberg's CodeProject class, served by no registry): watches a registry key and raises RegChanged.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Win32;

namespace RegistryUtils
{
    /// <summary>
    /// Watches a registry key ("HKEY_LOCAL_MACHINE\..." form) and raises RegChanged when its values change
    /// </summary>
    public class RegistryMonitor
    {
        private readonly RegistryHive _Hive;
        private readonly string _SubKey;
        private readonly ManualResetEvent _Terminate = new ManualResetEvent(false);
        private Thread _Thread;

        /// <summary>
        /// Raised when the key or one of its values changes
        /// </summary>
        public event EventHandler RegChanged;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Full key name, starting with the hive</param>
        public RegistryMonitor(string name)
        {
            int index = name.IndexOf('\\');
            string hive = index < 0 ? name : name.Substring(0, index);
            _SubKey = index < 0 ? "" : name.Substring(index + 1);
            switch (hive.ToUpperInvariant())
            {
                case "HKEY_CLASSES_ROOT": _Hive = RegistryHive.ClassesRoot; break;
                case "HKEY_CURRENT_USER": _Hive = RegistryHive.CurrentUser; break;
                case "HKEY_USERS": _Hive = RegistryHive.Users; break;
                case "HKEY_CURRENT_CONFIG": _Hive = RegistryHive.CurrentConfig; break;
                case "HKEY_LOCAL_MACHINE": _Hive = RegistryHive.LocalMachine; break;
                default: throw new ArgumentException("Unknown registry hive: " + hive, "name");
            }
        }

        /// <summary>
        /// Starts watching
        /// </summary>
        public void Start()
        {
            if (_Thread != null)
            {
                return;
            }
            _Terminate.Reset();
            _Thread = new Thread(Monitor);
            _Thread.IsBackground = true;
            _Thread.Start();
        }

        /// <summary>
        /// Stops watching
        /// </summary>
        public void Stop()
        {
            if (_Thread == null)
            {
                return;
            }
            _Terminate.Set();
            _Thread.Join();
            _Thread = null;
        }

        private void Monitor()
        {
            try
            {
                string last = ReadKey();
                while (!_Terminate.WaitOne(500))
                {
                    string now = ReadKey();
                    if (now != last)
                    {
                        last = now;
                        if (RegChanged != null)
                        {
                            RegChanged(this, EventArgs.Empty);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // no registry here (e.g. not Windows): nothing to watch
            }
        }

        private string ReadKey()
        {
            using (RegistryKey hive = RegistryKey.OpenBaseKey(_Hive, RegistryView.Default))
            using (RegistryKey key = hive.OpenSubKey(_SubKey))
            {
                if (key == null)
                {
                    return null;
                }
                List<string> values = new List<string>();
                foreach (string valueName in key.GetValueNames())
                {
                    object value = key.GetValue(valueName);
                    values.Add(valueName + "=" + (value is string[] ? string.Join("\n", (string[])value) : value is byte[] ? Convert.ToBase64String((byte[])value) : Convert.ToString(value)));
                }
                values.Sort(StringComparer.Ordinal);
                return string.Join("\0", values) + "\0" + string.Join("\0", key.GetSubKeyNames());
            }
        }
    }
}
