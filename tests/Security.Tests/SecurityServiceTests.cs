using System;
using BrimerelFisher.Foundation.Auditing.FinSSClientLibForm;
using Xunit;

namespace Security.Tests
{
    [Collection("hosts")]
    public class SecurityServiceTests
    {
        [Fact]
        public void TheServiceUnderMonoServiceChecksPasswordsForAnotherProcess()
        {
            var client = new FinSSClient();
            Assert.True(FinSSClient.IsServiceRunning());
            Assert.True(FinSSClient.AuthenticateUser(Environment.MachineName, "super1", "boss"));
            Assert.False(FinSSClient.AuthenticateUser(Environment.MachineName, "super1", "Boss"));
            Assert.Equal("Logon failure: unknown user name or bad password.", client.GetErrorText);
            Assert.False(FinSSClient.AuthenticateUser(Environment.MachineName, "nobody", "boss"));
        }
    }
}
