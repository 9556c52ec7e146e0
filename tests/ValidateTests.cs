/*
 * Checks Validate's IP address and domain name checks, which return true for invalid text: an
 * octet of 256 and a label starting with a hyphen are both refused.
 */
using Xunit;

namespace LordaTra.Tests
{
    // Validate returns true when the text is NOT valid
    public class ValidateTests
    {
        [Fact]
        public void IpAddressNeedsFourNumbersUpTo255()
        {
            Assert.False(Validate.IpAddress("192.168.1.10"));
            Assert.True(Validate.IpAddress("192.168.1.256"));
        }

        [Fact]
        public void DomainNameNeedsDottedLabels()
        {
            Assert.False(Validate.DomainName("time.example-1.com"));
            Assert.True(Validate.DomainName("-time.example.com"));
        }
    }
}
