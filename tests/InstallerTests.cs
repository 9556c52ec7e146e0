using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace LordaTra.Tests
{
    public class InstallerTests
    {
        // The installer's own Main hands the usbser.inf beside its exe to pnputil in the form
        // that Vista and 7 know (here the stand-in in stubs/, which copies what it is given into
        // PNPUTIL_STORE), and reports pnputil's failure as its exit code.
        [Fact]
        public void MainAddsTheInfBesideTheExeToTheDriverStore()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "pnputil.exe")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            string store = Path.Combine(Path.GetTempPath(), "driverstore-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("PATH", Path.Combine(dir, "stubs") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("PNPUTIL_STORE", store);

            Assembly installer = Assembly.Load("Win7infInstaller");
            installer.EntryPoint.Invoke(null, new object[] { new string[0] });

            string besideExe = Path.Combine(Path.GetDirectoryName(installer.Location), "usbser.inf");
            Assert.Equal(File.ReadAllText(besideExe), File.ReadAllText(Path.Combine(store, "usbser.inf")));
            Assert.Equal(0, Environment.ExitCode);
            Directory.Delete(store, true);

            // A store that cannot be made fails pnputil, and the installer exits with its code.
            Environment.SetEnvironmentVariable("PNPUTIL_STORE", Path.Combine(besideExe, "store"));
            installer.EntryPoint.Invoke(null, new object[] { new string[0] });
            int exitCode = Environment.ExitCode;
            Environment.ExitCode = 0;
            Assert.NotEqual(0, exitCode);
        }
    }
}
