/*
 * Checks that ConfigurationFile round-trips a small XML config through WriteConfigFile and
 * ReadConfigFile under the password given to Password.SetCurrentPassword. That password is shared
 * static state, so each test sets it before touching the file. The tests also check that text made
 * by StringAES.OldEncrypt still reads back, and that reading under another password yields an
 * empty string rather than an exception.
 */
using System.IO;
using Xunit;

namespace LordaTra.Tests
{
    public class ConfigurationFileTests
    {
        private const string config = "<?xml version=\"1.0\"?><Message><MessageType>Write Config</MessageType></Message>";

        [Fact]
        public void WrittenFileReadsBackWithTheCurrentPassword()
        {
            string path = Path.GetTempFileName();
            Password.SetCurrentPassword("secret");

            ConfigurationFile.WriteConfigFile(path, config);

            Assert.Equal(config, ConfigurationFile.ReadConfigFile(path));
            File.Delete(path);
        }

        [Fact]
        public void FileInTheOldEncryptionSchemeReadsBack()
        {
            string path = Path.GetTempFileName();
            Password.SetCurrentPassword("secret");

            File.WriteAllText(path, StringAES.OldEncrypt(config, "secret"));

            Assert.Equal(config, ConfigurationFile.ReadConfigFile(path));
            File.Delete(path);
        }

        [Fact]
        public void WrongPasswordReadsNothing()
        {
            string path = Path.GetTempFileName();
            Password.SetCurrentPassword("secret");
            ConfigurationFile.WriteConfigFile(path, config);

            // Only the current password changes here; the file written under the first password is
            // left as it is.
            Password.SetCurrentPassword("wrong");

            Assert.Equal("", ConfigurationFile.ReadConfigFile(path));
            File.Delete(path);
        }
    }
}
