using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Xunit;

namespace LordaTra.Tests
{
    public class FactoryTests
    {
        // The default files are copied beside the test assembly, as they are beside the exe.
        private static string ReadDefaultFile(string name)
        {
            return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name));
        }

        // The shipped sensor defaults parse completely.
        [Fact]
        public void SensorDefaultsFileParsesWithoutNonfatalError()
        {
            FactoryConfigDefaults fd = new FactoryConfigDefaults();
            Assert.Equal(XmlParseResultType.Success, fd.ParseSensorFactoryConfigDefaultsXML(ReadDefaultFile("DefaultSensorFactoryConfigSettings.xml")));
            Assert.False(fd.nonfatalXmlParseError);
            Assert.Equal("T102", fd.sensorType);
        }

        // The shipped clock defaults parse completely, including the management
        // addresses that the NTP-only check box reads.
        [Fact]
        public void ClockDefaultsFileParsesWithoutNonfatalError()
        {
            FactoryConfigDefaults fd = new FactoryConfigDefaults();
            Assert.Equal(XmlParseResultType.Success, fd.ParseClockFactoryConfigDefaultsXML(ReadDefaultFile("DefaultClockFactoryConfigSettings.xml")));
            Assert.False(fd.nonfatalXmlParseError);
            Assert.Equal("96", fd.clockType);
            Assert.Equal("deviceapi.us-production.example", fd.mgmtSystemAddress1);
            Assert.Equal("deviceapi-alt.us-production.example", fd.mgmtSystemAddress2);
            // The start (index 1) and end (index 2) DST rules, each from its own element
            Assert.Equal(new[] { "2", "3", "+60" }, new[] { fd.dstRule1WeekOfChange, fd.dstRule1MonthOfChange, fd.dstRule1ChangeAmount });
            Assert.Equal(new[] { "1", "11", "-60" }, new[] { fd.dstRule2WeekOfChange, fd.dstRule2MonthOfChange, fd.dstRule2ChangeAmount });
        }

        // A missing optional value is left empty and flagged as non-fatal.
        [Fact]
        public void MissingOptionalValueIsFlaggedAsNonfatal()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(ReadDefaultFile("DefaultSensorFactoryConfigSettings.xml"));
            XmlNode node = doc.SelectSingleNode("/Message/CustomerOrderNumber");
            node.ParentNode.RemoveChild(node);

            FactoryConfigDefaults fd = new FactoryConfigDefaults();
            Assert.Equal(XmlParseResultType.Success, fd.ParseSensorFactoryConfigDefaultsXML(doc.OuterXml));
            Assert.True(fd.nonfatalXmlParseError);
            Assert.Equal("", fd.customerOrderNumber);
        }

        // A golden image file whose stored hash is not the hash of its content is refused.
        [Fact]
        public void SignatureCheckRefusesFileWhoseHashDoesNotMatch()
        {
            byte[] content = Encoding.UTF8.GetBytes("golden image content");
            byte[] hash;
            using (SHA256 sha256 = SHA256.Create())
            {
                hash = sha256.ComputeHash(content);
            }
            hash[0] ^= 0xFF;
            byte[] file = new byte[content.Length + 32 + 64];
            Array.Copy(content, file, content.Length);
            Array.Copy(hash, 0, file, content.Length, 32);

            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, file);
            Assert.False(EccDigitalSignature.VerifyDigitalSignature(path));
            File.Delete(path);
        }
    }
}
