using System;
using Process = System.Diagnostics.Process;
using System.IO;
using System.Linq;
using System.Net;
using BrimerelFisher.Foundation.QueueManager;
using Xunit;

namespace Messaging.Tests
{
    public class ListenerTests
    {
        // Channels 101-104 of this program on this host go to one IO each; every message of this program
        // also goes to PROGRAMFILE; the rest to DEFAULTFILE.
        private const string Config = @"<?xml version='1.0' encoding='UTF-8'?>
<LISTENER VERSION='1'>
  <CLIENT><HOSTNAME>localhost</HOSTNAME></CLIENT>
  <DISPATCH>
    <DEFAULT><THRESHOLD_SEVERITY>Info</THRESHOLD_SEVERITY><IO>DEFAULTFILE</IO></DEFAULT>
    <EXCEPTION>
      <ASSEMBLY MODULE='{0}' HOSTNAME='{1}' CHANNEL='101'><THRESHOLD_SEVERITY>Warning</THRESHOLD_SEVERITY><IO>CHANNELFILE</IO></ASSEMBLY>
      <ASSEMBLY MODULE='{0}' HOSTNAME='{1}' CHANNEL='102'><IO>MAIL</IO></ASSEMBLY>
      <ASSEMBLY MODULE='{0}' HOSTNAME='{1}' CHANNEL='103'><IO>REDIRECT</IO></ASSEMBLY>
      <ASSEMBLY MODULE='{0}' HOSTNAME='{1}' CHANNEL='104'><IO>BROADCAST</IO></ASSEMBLY>
      <ASSEMBLY MODULE='{0}' HOSTNAME='QM_DONOTCARE' CHANNEL='QM_DONOTCARE'><IO>PROGRAMFILE</IO></ASSEMBLY>
    </EXCEPTION>
  </DISPATCH>
  <DEF>
    <IO TYPE='FILE' NAME='DEFAULTFILE'><DIRECTORY>{2}</DIRECTORY><FILENAME>default.log</FILENAME><MB_MAXFILESIZE>10</MB_MAXFILESIZE></IO>
    <IO TYPE='FILE' NAME='CHANNELFILE'><DIRECTORY>{2}</DIRECTORY><FILENAME>channel.log</FILENAME><MB_MAXFILESIZE>10</MB_MAXFILESIZE></IO>
    <IO TYPE='FILE' NAME='PROGRAMFILE'><DIRECTORY>{2}</DIRECTORY><FILENAME>program.log</FILENAME><MB_MAXFILESIZE>10</MB_MAXFILESIZE></IO>
    <IO TYPE='FILE' NAME='ROTATING'><DIRECTORY>{2}</DIRECTORY><FILENAME>rotating.log</FILENAME><MB_MAXFILESIZE>0</MB_MAXFILESIZE></IO>
    <IO TYPE='EMAIL' NAME='LISTENERDEFAULT'><SERVER>localhost</SERVER><ACCOUNT>listener</ACCOUNT><PASSWORD>listener</PASSWORD></IO>
    <IO TYPE='EMAIL' NAME='MAIL'><FROM>listener@localhost</FROM><TO><ADDRESSEE>operator@localhost</ADDRESSEE></TO><SUBJECT>Listener</SUBJECT></IO>
    <IO TYPE='MSMQ' NAME='REDIRECT'><QUEUE>.\private$\TEST_REDIRECT</QUEUE></IO>
    <IO TYPE='QUEUE_RELAY' NAME='BROADCAST'><QUEUE>.\private$\TEST_BROADCAST_1</QUEUE><QUEUE>.\private$\TEST_BROADCAST_2</QUEUE></IO>
  </DEF>
  <PLUGIN>
    <IO TYPE='FILE'><ASM>BrimerelFisher.Foundation.QueueManager.Plugins.dll</ASM><TYPE>BrimerelFisher.Foundation.QueueManager.FilePlugin</TYPE><METHOD>ProcessMessage</METHOD></IO>
    <IO TYPE='EMAIL'><ASM>BrimerelFisher.Foundation.QueueManager.Plugins.dll</ASM><TYPE>BrimerelFisher.Foundation.QueueManager.EmailPlugin</TYPE><METHOD>ProcessMessage</METHOD></IO>
    <IO TYPE='MSMQ'><ASM>BrimerelFisher.Foundation.QueueManager.Plugins.dll</ASM><TYPE>BrimerelFisher.Foundation.QueueManager.QueueRedirectPlugin</TYPE><METHOD>ProcessMessage</METHOD></IO>
    <IO TYPE='QUEUE_RELAY'><ASM>BrimerelFisher.Foundation.QueueManager.Plugins.dll</ASM><TYPE>BrimerelFisher.Foundation.QueueManager.BroadcastPlugin</TYPE><METHOD>ProcessMessage</METHOD></IO>
  </PLUGIN>
</LISTENER>";

        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "bf-listener-" + Guid.NewGuid().ToString("N"));

        private static readonly string ListenerQueue = MsmqWrapper.GetDirectPrivateName(Definitions.ListenerWellKnownQueues[(int)PPQ.NORMALDATA]);

        [Fact]
        public void ListenerLogsTracesHandsMessagesToThePluginsAndPushesItsSettings()
        {
            using (TestEnvironment.FreshQueues())
            using (SmtpSink mail = new SmtpSink())
            using (new TestListener())
            {
                foreach (string queue in new[] { "TEST_REDIRECT", "TEST_BROADCAST_1", "TEST_BROADCAST_2" })
                    MsmqWrapper.CreateLocalPrivateQueue(queue);

                ClientMessage.Trace(TraceLevel.Warning, Definitions.SystemLogChannel, "first trace", true);
                ClientMessage.Trace(TraceLevel.Error, Definitions.SystemLogChannel, "second trace", false);
                ClientMessage.Send(101, "first line", true);
                ClientMessage.Send(101, "second line", false);
                ClientMessage.Send(102, "first mail", true);
                ClientMessage.Send(102, "second mail", false);
                Guid redirected = new Guid(ClientMessage.Send(103, "redirected", true));
                Guid broadcast = new Guid(ClientMessage.Send(104, "broadcast", false));
                // Something that is no client message: the listener logs the error and goes on.
                MsmqWrapper.Send(MsgPriority.Normal, ListenerQueue, "not a message", "not a message", false);

                WaitFor(TestListener.LogFile, "MessageListenerService: started", "(Warning): first trace", "(Error): second trace", "MessageListenerService.OnMsgArrived:");
                WaitFor(Path.Combine(Folder, "channel.log"), "first line", "second line");
                TestEnvironment.Poll(() => mail.Mails.Length == 2 ? "" : null);
                Assert.Contains(mail.Mails, text => text.Contains("Subject: Listener") && text.Contains("first mail"));
                Assert.Contains(mail.Mails, text => text.Contains("Subject: Listener") && text.Contains("second mail"));
                Assert.Equal("redirected", TestEnvironment.Poll(() => ClientMessage.Receive(MsgType.Ascii, MsmqWrapper.GetPrivatePath("TEST_REDIRECT"), redirected)));
                Assert.Equal("broadcast", TestEnvironment.Poll(() => ClientMessage.Receive(MsgType.Ascii, MsmqWrapper.GetPrivatePath("TEST_BROADCAST_1"), broadcast)));
                Assert.Equal("broadcast", TestEnvironment.Poll(() => ClientMessage.Receive(MsgType.Ascii, MsmqWrapper.GetPrivatePath("TEST_BROADCAST_2"), broadcast)));

                // The clients' settings, labelled with the hash of the listener's configuration.
                string settingsQueue = MsmqWrapper.GetDirectPrivateName(Definitions.ListenerWellKnownQueues[(int)PPQ.CONFIGURATION]);
                long lookupId;
                Assert.Equal(new ConfigParser(ConfigParser.GetConfigurationPath(TestListener.Directory)).MD5Hash, MsmqWrapper.PeekLabel(MsgType.Ascii, settingsQueue));
                Assert.Contains("<SERVER><HOSTNAME>" + Dns.GetHostName() + "</HOSTNAME><THRESHOLD_SEVERITY>Info</THRESHOLD_SEVERITY></SERVER>", (string)MsmqWrapper.Peek(out lookupId, MsgType.Ascii, settingsQueue));
            }
        }

        [Fact]
        public void DispatchRulesPickTheIOsByProgramHostAndChannel()
        {
            using (TestEnvironment.FreshQueues())
            using (new TestListener())
            {
                // Below the channel's threshold: the client keeps it back.
                ClientMessage.Trace(TraceLevel.Info, 101, "below the threshold", true);
                ClientMessage.Trace(TraceLevel.Error, 101, "channel rule", true);
                ClientMessage.Send(999, "default rule", true);
                // Another program on channel 101: no EXCEPTION names it.
                MsmqWrapper.Send(MsgPriority.Normal, ListenerQueue, "other", string.Format(
                    "<?xml version='1.0' encoding='UTF-8'?><MSG VERSION='1'><SOURCE><HOSTNAME>{0}</HOSTNAME><ASSEMBLY>Other.exe</ASSEMBLY></SOURCE><CHANNEL>101</CHANNEL><BODY>other program</BODY></MSG>", Dns.GetHostName()), false);

                string channel = WaitFor(Path.Combine(Folder, "channel.log"), "channel rule");
                string defaults = WaitFor(Path.Combine(Folder, "default.log"), "default rule", "other program");
                string program = WaitFor(Path.Combine(Folder, "program.log"), "channel rule", "default rule");
                Assert.DoesNotContain("below the threshold", channel + defaults + program);
                Assert.DoesNotContain("default rule", channel);
                Assert.DoesNotContain("channel rule", defaults);
                Assert.DoesNotContain("other program", channel + program);
            }
        }

        [Fact]
        public void FilePluginRotatesItsFileToOldAtItsSizeAndTakesTextOfItsOwnType()
        {
            string folder = Path.Combine(Path.GetTempPath(), "bf-files-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string config = Path.Combine(folder, "config.xml");
            File.WriteAllText(config, string.Format(Config, "", "", folder));
            FilePlugin plugin = new FilePlugin();
            Func<string, ClientMessageInfo> message = body => new ClientMessageInfo("label", "<MSG><SOURCE><TIMESTAMP>now</TIMESTAMP></SOURCE><BODY>" + body + "</BODY></MSG>");

            foreach (string body in new[] { "first", "second", "third" })
                Assert.True(plugin.ProcessMessage("FILE", "ROTATING", config, message(body)));
            Assert.True(plugin.ProcessMessage("FILE", "PROGRAMFILE", config, message("kept")));
            Assert.True(plugin.ProcessMessage("FILE", "PROGRAMFILE", config, message("kept too")));
            // The plug-in's type is named as in the configuration; binary messages are not written.
            Assert.False(plugin.ProcessMessage("File", "PROGRAMFILE", config, message("wrong type")));
            Assert.False(plugin.ProcessMessage("FILE", "PROGRAMFILE", config, new ClientMessageInfo("label", new Serialization("<MSG><BODY>binary</BODY></MSG>", 1))));

            Assert.Equal(new[] { "[now]third" }, File.ReadAllLines(Path.Combine(folder, "rotating.log")));
            Assert.Equal(new[] { "[now]second" }, File.ReadAllLines(Path.Combine(folder, "rotating.log.OLD")));
            Assert.Equal(new[] { "[now]kept", "[now]kept too" }, File.ReadAllLines(Path.Combine(folder, "program.log")));
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Waits until the file holds every text, and returns it.
        /// </summary>
        private static string WaitFor(string file, params string[] texts)
        {
            TestEnvironment.Poll(() => File.Exists(file) && texts.All(File.ReadAllText(file).Contains) ? "" : null);
            string content = File.Exists(file) ? File.ReadAllText(file) : "";
            foreach (string text in texts)
                Assert.Contains(text, content);
            return content;
        }

        /// <summary>
        /// The listener service as mono-service runs it, with the test configuration in its folder.
        /// </summary>
        private sealed class TestListener : MessageListenerService
        {
            internal static readonly string Directory = Path.GetDirectoryName(typeof(MessageListenerService).Assembly.Location);

            internal static readonly string LogFile = Path.Combine(Directory, "LOG", "BrimerelFisher.Foundation.QueueManager");

            internal TestListener()
            {
                System.IO.Directory.CreateDirectory(ConfigParser.GetConfigurationDirectory(Directory));
                File.WriteAllText(ConfigParser.GetConfigurationPath(Directory), string.Format(Config, Process.GetCurrentProcess().MainModule.ModuleName, Dns.GetHostName(), Folder));
                File.Delete(LogFile);
                if (System.IO.Directory.Exists(Folder))
                    System.IO.Directory.Delete(Folder, true);
                OnStart(null);
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                    OnStop();
                base.Dispose(disposing);
                if (disposing)
                    System.IO.Directory.Delete(Folder, true);
            }
        }
    }
}
