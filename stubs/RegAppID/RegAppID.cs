// Stand-in for RegAppID.exe, which registers a device driver's COM AppID with Windows (a host
// that this machine lacks): it records each AppID it is asked for, with the time, in
// RegAppID.log in the temp folder, and prints it.
using System;
using System.IO;

namespace RegAppIDStandIn
{
    internal static class RegAppID
    {
        private static int Main(string[] args)
        {
            string appId = string.Join(" ", args);
            string record = DateTime.Now.ToString("s") + " " + appId;
            File.AppendAllText(Path.Combine(Path.GetTempPath(), "RegAppID.log"), record + Environment.NewLine);
            Console.WriteLine("RegAppID " + appId);
            return appId.Length == 0 ? 1 : 0;
        }
    }
}
