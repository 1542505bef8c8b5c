using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using BrimerelFisher.Foundation.Auditing.FinSSClientLibrary;
using Xunit;

namespace Security.Tests
{
    [Collection("hosts")]
    public class SecurityCheckTests
    {
        private static readonly string User = Environment.UserName;

        private static List<string> WaitForAudit(string application, int count)
        {
            List<string> events = Hosts.AuditedEvents(application);
            for (int i = 0; i < 50 && events.Count < count; i++)
            {
                Thread.Sleep(200);
                events = Hosts.AuditedEvents(application);
            }
            return events;
        }

        /// <summary>
        /// The user's 1004 needs a supervisor (Supervisors may), 1005 the signatures of QA, then Supervisors.
        /// </summary>
        private static void WriteSigningSettings(string application)
        {
            Hosts.WriteSettings(application, @"[Authorization]
private\Operators;" + application + @"=100420,100510
private\Supervisors;" + application + @"=100440
[Private Group Members]
Operators=" + User + @"
Supervisors=super1
QA=signer1
[Signature Groups]
private\Operators;1005=QA,Supervisors
[System]
Private Groups=TRUE
");
        }

        [Fact]
        public void AnApplicationAsksTheRulesOfTheOutiFileAndTheAnswersAreAudited()
        {
            Hosts.WriteSettings("SecurityTest", @"[Authorization]
private\Operators;SecurityTest=100440,100100,100602,100330,100220,100510
private\Supervisors;SecurityTest=100240
[Private Group Members]
Operators=" + User + @"
Supervisors=super1
QA=signer1
[Signature Groups]
private\Operators;1005=QA,Supervisors
[Global Flags]
LogAllEvents=TRUE
Use Predefined Comments=FALSE
Defined Comments=Calibration,Maintenance
[Translations]
SecurityTest|Run Password Action=1003
[WorkBook Paths]
SecurityTest=/data/workbooks,/data/shared
[System]
Private Groups=TRUE
");
            using (new DialogAnswers(new[] { User, "userpw" }, new[] { "signer1", "sign1" }, new[] { "super1", "boss" }, new[] { "super1", "boss" }))
            {
                var security = new SecurityCheck("SecurityTest");
                Assert.True(security.IsGlobalFlagSet("LogAllEvents"));
                Assert.Equal(new[] { "/data/workbooks", "/data/shared" }, security.WorkbookPaths().Cast<string>());

                Assert.False(security.IsForbidden(1004, 0));
                Assert.True(security.IsAllowed(1004, 0, "Allow", string.Empty, false));
                Assert.True(security.IsForbidden(1001, 0));
                Assert.True(security.IsControlHidden(1001, 0));
                Assert.False(security.IsAllowed(1001, 0, "Disallow hidden", string.Empty, false));
                Assert.True(security.IsForbidden(1006, 0));
                Assert.False(security.IsControlHidden(1006, 0));

                Assert.True(security.IsAllowed(1003, 0, "Password", string.Empty, false));
                Assert.Equal(new[] { User }, security.LogOnNameSignatureList());
                Assert.True(security.IsAllowed(1005, 0, "Signatures", string.Empty, false));
                Assert.Equal(new[] { "signer1", "super1" }, security.LogOnNameSignatureList());
                Assert.True(security.IsAllowed(1002, 0, "Supervisor", string.Empty, false));
                Assert.Equal(new[] { "super1" }, security.LogOnNameSignatureList());
                security.LogSystemEvent("SecurityTest", "Finished", "OK", "Test finished");
            }
            Assert.Equal(new[]
            {
                User + ": Allowed", User + ": Disallowed", User + ": Accepted", "signer1: Signature 1 of 2 accepted",
                "super1: Signature 2 of 2 accepted", "super1: Supervisor accepted", User + ": Test finished",
            }, WaitForAudit("SecurityTest", 7));
        }

        [Fact]
        public void ASupervisorsApprovalLeavesTheUsersSignatureListInForce()
        {
            WriteSigningSettings("SupervisorTest");
            using (new DialogAnswers(new[] { "super1", "boss" }, new[] { "signer1", "sign1" }, new[] { "super1", "boss" }))
            {
                var security = new SecurityCheck("SupervisorTest");
                Assert.True(security.IsAllowed(1004, 0, "Supervisor", string.Empty, false));
                Assert.True(security.IsAllowed(1005, 0, "Signatures", string.Empty, false));
                Assert.Equal(new[] { "signer1", "super1" }, security.LogOnNameSignatureList());
            }
            Assert.Equal(new[] { "super1: Supervisor accepted", "signer1: Signature 1 of 2 accepted", "super1: Signature 2 of 2 accepted" },
                WaitForAudit("SupervisorTest", 3));
        }

        [Fact]
        public void TheHighestPermissionOfTheUsersPrivateGroupsWins()
        {
            Hosts.WriteSettings("GroupsTest", @"[Authorization]
private\Operators;GroupsTest=100400,100540
private\Admins;GroupsTest=100440,100500
private\Guests;GroupsTest=100640
[Private Group Members]
Operators=" + User + @"
Admins=someone," + User + @"
Guests=someone
[System]
Private Groups=TRUE
");
            var security = new SecurityCheck("GroupsTest");
            Assert.True(security.IsAllowed(1004, 0, "Either", string.Empty, false));
            Assert.True(security.IsAllowed(1005, 0, "Or", string.Empty, false));
            Assert.False(security.IsPermissionIdExist(1006, 0));
        }

        [Fact]
        public void TheUsersOwnGroupsOfThisMachineGiveTheRulesAndSignatureMembership()
        {
            var id = Process.Start(new ProcessStartInfo("id", "-gn") { UseShellExecute = false, RedirectStandardOutput = true });
            string group = id.StandardOutput.ReadToEnd().Trim();
            Hosts.WriteSettings("LocalGroupsTest", "[Authorization]\n" + group + ";LocalGroupsTest=100400,100510\nnosuchgroup-bf;LocalGroupsTest=100640\n[Signature Groups]\n"
                + group + ";1005=" + group + "\n[System]\nPrivate Groups=FALSE\n");
            using (new DialogAnswers(new[] { User, "userpw" }))
            {
                var security = new SecurityCheck("LocalGroupsTest");
                Assert.True(security.IsForbidden(1004, 0));
                Assert.False(security.IsPermissionIdExist(1006, 0));
                Assert.True(security.IsAllowed(1005, 0, "Sign", string.Empty, false));
                Assert.Equal(new[] { User }, security.LogOnNameSignatureList());
            }
        }

        [Fact]
        public void ASignerOutOfTurnIsDeniedAndCancellingEndsTheSignatures()
        {
            WriteSigningSettings("OrderTest");
            using (new DialogAnswers(new[] { "super1", "boss" }, null))
            {
                var security = new SecurityCheck("OrderTest");
                Assert.False(security.IsAllowed(1005, 0, "Sign", string.Empty, false));
                Assert.Empty(security.LogOnNameSignatureList());
            }
            Assert.Equal(new[] { "super1: Signature 1 of 2 denied" }, WaitForAudit("OrderTest", 1));
        }

        [Fact]
        public void AWrongPasswordIsRejectedThreeTimesThenTheActionIsDenied()
        {
            Hosts.WriteSettings("PasswordTest", @"[Authorization]
private\Operators;PasswordTest=100330
[Private Group Members]
Operators=" + User + @"
[System]
Private Groups=TRUE
");
            using (new DialogAnswers(new[] { User, "bad" }, new[] { User, "userPW" }, new[] { User, "x" }))
            {
                var security = new SecurityCheck("PasswordTest");
                Assert.False(security.IsAllowed(1003, 0, "Password", string.Empty, false));
            }
            Assert.Equal(Enumerable.Repeat(User + ": Rejected", 3), WaitForAudit("PasswordTest", 3));
        }
    }
}
