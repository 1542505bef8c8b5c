using System.IO;
using Xunit;

namespace InstallConfig.Tests
{
    public class InstallScriptExecutorTests
    {
        private static int Install(string responseText)
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string response = Path.Combine(dir, "setup.iss");
            File.WriteAllText(response, responseText);
            string setup = Path.Combine(TestRegistry.RepoRoot, "stubs", "SilentSetup", "setup.sh");
            return InstallScriptExecutor.Program.Main(new[]
            {
                "30", setup, "-s", "-f1" + response, "-f2" + Path.Combine(dir, "setup.log"), "-SMS", "/debuglog"
            });
        }

        [Fact]
        public void ExitCodeIsTheResultCodeOfTheSetupLog()
        {
            // The stand-in setup itself always exits 0; -3 can only come from its log.
            Assert.Equal(-3, Install("[Application]\r\nName=Suite\r\n"));
        }

        [Fact]
        public void TheResultCodeIsFoundAfterTheBlankLinesBetweenSectionsOfTheSetupLog()
        {
            // A setup log has its sections separated by blank lines, [ResponseResult] not first.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string setup = Path.Combine(dir, "setup.sh");
            File.WriteAllText(setup, "printf '[Application]\\r\\nName=Suite\\r\\n\\r\\n" +
                "[ResponseResult]\\r\\nResultCode=-3\\r\\n' > \"" + Path.Combine(dir, "setup.log") + "\"\nsleep 1\n");
            Assert.Equal(-3, InstallScriptExecutor.Program.Main(new[]
            {
                "30", "/bin/sh", setup, "-s", "-f1" + Path.Combine(dir, "setup.iss"), "-f2" + Path.Combine(dir, "setup.log"), "-SMS"
            }));
        }

        [Fact]
        public void TooFewArgumentsGiveMinus100WithoutStartingAnything()
        {
            Assert.Equal(-100, InstallScriptExecutor.Program.Main(new[] { "30", "setup", "-s" }));
        }
    }
}
