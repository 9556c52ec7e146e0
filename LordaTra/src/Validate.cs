using System.Text.RegularExpressions;

namespace LordaTra
{
    // Checks of user-entered addresses
    // NOTE: As elsewhere in this program, these Return True when the Text is NOT Valid
    public static class Validate
    {
        // One number from 0 to 255
        private const string ipAddressNumber = "(25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9]?[0-9])";

        // One host name label: letters, digits and hyphens, not starting or ending with a hyphen
        private const string domainNameLabel = "[A-Za-z0-9]([A-Za-z0-9-]{0,61}[A-Za-z0-9])?";

        // Dotted IPv4 address of 4 numbers, e.g. 192.168.1.10
        public static bool IpAddress(string s)
        {
            return !Regex.IsMatch(s, "^(" + ipAddressNumber + "\\.){3}" + ipAddressNumber + "\\z");
        }

        // Host name of at least two labels, e.g. time.example.com
        public static bool DomainName(string s)
        {
            return !Regex.IsMatch(s, "^(" + domainNameLabel + "\\.)+" + domainNameLabel + "\\z");
        }
    }
}
