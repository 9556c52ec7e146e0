using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace LordaTra.Tests
{
    public class InstallerTests
    {
        // J1: the installer's own Main hands the usbser.inf beside its exe to pnputil (here the
        // stand-in in stubs/, which copies what it is given into PNPUTIL_STORE).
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
            Directory.Delete(store, true);
        }
    }
}
