using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using BrimerelFisher.Foundation.Auditing.AutoLogoffRemotableObject;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The auto-logoff tray program (046) started as its user starts it, in a session of its own.
    /// </summary>
    [Collection("hosts")]
    public sealed class TrayAutoLogoffTests : IDisposable
    {
        private readonly Process daemon;

        public TrayAutoLogoffTests()
        {
            File.Delete(Path.Combine(Path.GetTempPath(), "TrayAutologoff"));
            daemon = Start("setsid");
            for (int i = 0; i < 100 && !Serving(); i++)
            {
                Thread.Sleep(100);
            }
        }

        private static Process Start(string program)
        {
            return Process.Start(new ProcessStartInfo(program, (program == "setsid" ? "mono " : string.Empty) + "TrayAutoLogoffDaemon.exe")
            {
                UseShellExecute = false,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            });
        }

        private static bool Serving()
        {
            try
            {
                return Tray().GetLastInputTime() >= 0;
            }
            catch (RemotingException)
            {
                return false;
            }
        }

        private static IAutoLogoffRemotableObject Tray()
        {
            if (ChannelServices.GetChannel("AutoLogoffTests") == null)
            {
                ChannelServices.RegisterChannel(new IpcClientChannel("AutoLogoffTests", new BinaryClientFormatterSinkProvider()), false);
            }
            return (IAutoLogoffRemotableObject)Activator.GetObject(typeof(IAutoLogoffRemotableObject), "ipc://TrayAutologoff/Idletime.rem");
        }

        public void Dispose()
        {
            if (!daemon.HasExited)
            {
                daemon.Kill();
            }
        }

        [Fact]
        public void ASecondCopyDoesNotStart()
        {
            Process second = Start("mono");
            Assert.True(second.WaitForExit(30000));
            Assert.False(daemon.HasExited);
            Assert.True(Serving());
        }

        [Fact]
        public void TheIdleSecondsGrowWhileNothingIsTypedAndFallAfterInput()
        {
            IAutoLogoffRemotableObject tray = Tray();
            Process.Start("xdotool", "mousemove 10 10").WaitForExit();
            Thread.Sleep(1500);
            int before = tray.GetLastInputTime();
            Thread.Sleep(3000);
            int idle = tray.GetLastInputTime();
            Assert.InRange(idle - before, 2, 4);
            Process.Start("xdotool", "mousemove 200 150").WaitForExit();
            Thread.Sleep(1500);
            Assert.InRange(tray.GetLastInputTime(), 1, 2);
        }

        [Fact]
        public void LoggingOffTheSessionEndsItsPrograms()
        {
            Assert.Throws<RemotingException>(() => Tray().LogoffSession(0));
            Assert.True(daemon.WaitForExit(10000));
        }
    }
}
