// A caller of the auto-logoff tray program (046), which nothing in the suite calls: reads the idle
// seconds from ipc://TrayAutologoff/Idletime.rem once a second ("AutoLogoffClient [count]"), or asks
// it to log off the active session ("AutoLogoffClient logoff").
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using BrimerelFisher.Foundation.Auditing.AutoLogoffRemotableObject;

namespace AutoLogoffClient
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            ChannelServices.RegisterChannel(new IpcClientChannel("AutoLogoffClient", new BinaryClientFormatterSinkProvider()), false);
            var tray = (IAutoLogoffRemotableObject)Activator.GetObject(typeof(IAutoLogoffRemotableObject), "ipc://TrayAutologoff/Idletime.rem");
            if (args.Length > 0 && args[0] == "logoff")
            {
                try
                {
                    tray.LogoffSession(0);
                }
                catch (RemotingException ex)
                {
                    // The tray program runs in the session it logs off.
                    Console.WriteLine(ex.Message);
                }
                Console.WriteLine("Session logged off");
                return;
            }
            int count = args.Length > 0 ? int.Parse(args[0]) : 1;
            for (int i = 0; i < count; i++)
            {
                Thread.Sleep(i > 0 ? 1000 : 0);
                Console.WriteLine("Idle seconds: " + tray.GetLastInputTime());
            }
        }
    }
}
