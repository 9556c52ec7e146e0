namespace LordaTra
{
    // Object for Wireless Tab Content 
    class WirelessTabContent 
    {
        // Network Settings
        public string ProfileName = "";
        public string ProfileID = "";
        /// <summary>
        /// Defaults to DHCP, and the address fields below start empty.
        /// </summary>
        public bool UseDHCP = true;
        public string IPaddress = "";
        public string SubnetMask = "";
        public string Gateway = "";
        public string DNS1 = "";
        public string DNS2 = "";

        // Wireless Settings
        public string SSID = "";
        /// <summary>
        /// The default is one of the listed choices, while SecurityMode starts empty.
        /// </summary>
        public string SecurityType = "No Security";     // No Security, WPA2
        public string SecurityMode = "";                // Pre-Shared Key, WPA2
        public string SecurityKey = "";
        public string SecurityRadius = "No Authentication";     // No Authentication, PEAP, TTLS
        public string SecurityRadiusID = "";
        public string SecurityRadiusPassword = "";
    }

    // Object for Wired Tab Content
    class WiredTabContent
    {
        // Network Settings
        public string ProfileName = "";
        /// <summary>
        /// Same network defaults as WirelessTabContent, without the wireless settings.
        /// </summary>
        public string ProfileID = "";
        public bool UseDHCP = true;
        public string IPaddress = "";
        public string SubnetMask = "";
        public string Gateway = "";
        public string DNS1 = "";
        public string DNS2 = "";

    }
}
