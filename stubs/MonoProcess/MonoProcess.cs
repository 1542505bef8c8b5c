// Stands in for Process.GetProcessesByName where Mono falls short: Mono names another program's
// process after the runtime ("mono-sgen"), not after the program it runs, so a program's processes
// are also found by the program file that the runtime was given (/proc/<id>/cmdline).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace MonoProcessStandIn
{
    public static class MonoProcess
    {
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
    }
}
