// Stands in for Process.GetProcessesByName where Mono falls short: Mono names another program's
// process after the runtime ("mono-sgen"), not after the program it runs, so a program's processes
// are also found by the program file that the runtime was given (/proc/<id>/cmdline). Likewise a
// process's main module file (Mono gives the runtime's) and Process.WaitForInputIdle (Mono has no
// input-idle state and waits out the time).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace MonoProcessStandIn
{
    public static class MonoProcess
    {
        [DllImport("libc", SetLastError = true)]
        private static extern int readlink(string path, byte[] buffer, int size);

        public static Process[] GetProcessesByName(string processName)
        {
            var found = new List<Process>();
            foreach (Process process in Process.GetProcesses())
            {
                string[] args;
                string name;
                try
                {
                    args = File.ReadAllText("/proc/" + process.Id + "/cmdline").Split('\0');
                    name = process.ProcessName;
                }
                catch (Exception e) when (e is IOException || e is InvalidOperationException)
                {
                    continue; // it has exited
                }
                string program = args.Skip(1).FirstOrDefault(arg => !arg.StartsWith("-", StringComparison.Ordinal));
                if (name == processName || (Path.GetFileName(args[0]).StartsWith("mono", StringComparison.Ordinal)
                    && program != null && string.Equals(Path.GetFileName(program), processName + ".exe", StringComparison.OrdinalIgnoreCase)))
                {
                    found.Add(process);
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// The program file a process runs: for the runtime, the program it was given (from the
        /// process's working folder), else the process's main module.
        /// </summary>
        public static string GetMainModuleFileName(Process process)
        {
            string[] args = File.ReadAllText("/proc/" + process.Id + "/cmdline").Split('\0');
            string program = args.Skip(1).FirstOrDefault(arg => !arg.StartsWith("-", StringComparison.Ordinal));
            if (Path.GetFileName(args[0]).StartsWith("mono", StringComparison.Ordinal) && !string.IsNullOrEmpty(program))
            {
                var folder = new byte[4096];
                int length = readlink("/proc/" + process.Id + "/cwd", folder, folder.Length);
                return Path.GetFullPath(Path.Combine(Encoding.UTF8.GetString(folder, 0, Math.Max(length, 0)), program));
            }
            return process.MainModule.FileName;
        }

        /// <summary>
        /// Waits until the process has started and waits for input: its processor time stands
        /// still for a moment. False when it ends or the time runs out first.
        /// </summary>
        public static bool WaitForInputIdle(Process process, int milliseconds)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            string last = null;
            int still = 0;
            while (DateTime.UtcNow < end && !process.HasExited)
            {
                string[] stat = File.ReadAllText("/proc/" + process.Id + "/stat").Split(')')[1].Split(' ');
                string time = stat[12] + " " + stat[13];
                still = time == last ? still + 1 : 0;
                if (still == 3)
                {
                    return true;
                }
                last = time;
                System.Threading.Thread.Sleep(100);
            }
            return false;
        }
    }
}
