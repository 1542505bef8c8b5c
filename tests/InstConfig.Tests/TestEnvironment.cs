using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

// Mono's registry does not always find a key that another thread reads at the same time, and the
// forms of a test answer their dialogs on its own thread.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace InstConfig.Tests
{
    /// <summary>
    /// A fresh registry and temp folder for the test process; Seed installs and configures the
    /// stand-in instrument (StandInMS) and autosampler (StandInAS) as the README describes.
    /// </summary>
    internal static class TestEnvironment
    {
        internal const string MsDevice = "standinms";

        internal const string AsDevice = "standinas";

        internal const string DevicesKey = @"Software\Finnigan\Xcalibur\Devices\";

        internal const string CurrentConfigKey = @"Software\Finnigan\Xcalibur\CurrentConfig";

        internal const string InstrumentsKey = @"Software\Brimerel Scientific\Foundation\Instruments";

        internal static string Folder { get; private set; }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Folder = Path.Combine(Path.GetTempPath(), "bf-instconfig-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "registry"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Folder, "registry"));
            Environment.SetEnvironmentVariable("TMPDIR", Folder);
            AppDomain.CurrentDomain.DomainUnload += (sender, args) => Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Only the two stand-in devices installed and configured, no instrument yet.
        /// </summary>
        internal static void Seed()
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Finnigan", false);
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Brimerel Scientific", false);
            Install("StandInMS", "MS", "StandIn.Instrument", "Polarity", "Positive");
            Install("StandInAS", "Autosampler", "StandIn.Autosampler", "VialsX", 10);
        }

        private static void Install(string name, string type, string progId, string setting, object value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(DevicesKey + name))
            using (RegistryKey settings = key.CreateSubKey("Settings"))
            using (RegistryKey configured = Registry.LocalMachine.CreateSubKey(CurrentConfigKey + @"\" + name))
            {
                key.SetValue("Description", "Stand-in " + type);
                key.SetValue("DeviceType", type);
                key.SetValue("VirtualDeviceProgId", progId);
                key.SetValue("ConfigUIProgId", progId + "Config");
                settings.SetValue(setting, value);
                // Written through at once, for the programs the tests start
                key.Flush();
                settings.Flush();
                configured.Flush();
            }
        }

        internal static object Read(string key, string name)
        {
            using (RegistryKey opened = Registry.LocalMachine.OpenSubKey(key))
            {
                return opened == null ? null : opened.GetValue(name);
            }
        }

        internal static string[] SubKeys(string key)
        {
            using (RegistryKey opened = Registry.LocalMachine.OpenSubKey(key))
            {
                return opened == null ? new string[0] : opened.GetSubKeyNames().OrderBy(name => name).ToArray();
            }
        }

        /// <summary>
        /// Runs the action while a timer on this thread hands each window that opens to answer (a
        /// message box as its text), as a user would; returns what was seen.
        /// </summary>
        internal static List<string> Answering(Action action, Func<Form, bool> answer)
        {
            var seen = new List<string>();
            var handled = new HashSet<Form>();
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !handled.Contains(f)).ToArray())
                    {
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                        seen.Add(text != null ? "message: " + text.GetValue(form) : form.GetType().Name + ": " + form.Text);
                        if (answer(form))
                        {
                            handled.Add(form);
                        }
                    }
                };
                timer.Start();
                action();
            }
            return seen;
        }

        /// <summary>
        /// Starts the program from the test's folder with this registry and temp folder.
        /// </summary>
        internal static Process Start(string program)
        {
            var start = new ProcessStartInfo("mono", program) { UseShellExecute = false, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory };
            return Process.Start(start);
        }

        /// <summary>
        /// The windows called so on the X display (xdotool), with their size.
        /// </summary>
        internal static List<Tuple<string, string>> Windows(string name)
        {
            var windows = new List<Tuple<string, string>>();
            foreach (string window in Run("xdotool", "search --name \"^" + name + "$\"").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string geometry = Run("xdotool", "getwindowgeometry " + window);
                windows.Add(Tuple.Create(window, geometry.Substring(geometry.IndexOf("Geometry:", StringComparison.Ordinal) + 10).Trim()));
            }
            return windows;
        }

        internal static string Run(string program, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
