/*
 * Loads factory configuration defaults from XML text into public string fields, with one entry
 * point for sensor files and one for clock files. Each parser loads the text into an XmlDocument,
 * checks the message type and one required element, then fills the rest through ReadOptional,
 * which writes "" and raises nonfatalXmlParseError for anything absent. Both parsers share
 * ReadWirelessProfiles, which calls ReadWirelessProfile once for each index from 1 to 4. Fields
 * that a parser does not read keep whatever they held, so one instance holds the results of every
 * parse run on it.
 */
using System.Xml;

namespace LordaTra
{
    /// <summary>
    /// The factory configuration defaults read from DefaultSensorFactoryConfigSettings.xml or
    /// DefaultClockFactoryConfigSettings.xml. The files use the layout of the Factory Config
    /// message (see FactoryConfig), plus the customer order number. A required value that is
    /// missing fails the parse; an optional value that is missing is left "" and sets
    /// nonfatalXmlParseError, so the caller can warn that substitutes were used.
    /// </summary>
    public class FactoryConfigDefaults
    {
        /// <summary>
        /// Only ReadOptional sets this, and nothing here clears it, so once true it stays true for
        /// every later parse on the same instance; a parse that returns Success may still have set
        /// it.
        /// </summary>
        public bool nonfatalXmlParseError = false;

        /// <summary>
        /// Every field starts as "", the same value a missing optional entry gets, so a field's
        /// value alone cannot tell a missing entry from an empty one.
        /// </summary>
        public string customerOrderNumber = "";
        /// <summary>
        /// Only the clock parser reads the hardware version.
        /// </summary>
        public string hardwareVersion = "";
        public string defaultPassword = "";
        /// <summary>
        /// sensorType is filled only by the sensor parser and clockType only by the clock parser;
        /// the other keeps its prior value.
        /// </summary>
        public string sensorType = "";
        public string clockType = "";

        /// <summary>
        /// The wireless fields are set in groups of seven by ReadWirelessProfile, one group for
        /// each index attribute value from 1 to 4.
        /// </summary>
        public string wireless1SSID = "";
        public string wireless1SecurityType = "";
        public string wireless1SecurityMode = "";
        public string wireless1SecurityKey = "";
        public string wireless1SecurityRadius = "";
        public string wireless1SecurityRadiusId = "";
        public string wireless1SecurityRadiusPassword = "";
        public string wireless2SSID = "";
        public string wireless2SecurityType = "";
        public string wireless2SecurityMode = "";
        public string wireless2SecurityKey = "";
        public string wireless2SecurityRadius = "";
        public string wireless2SecurityRadiusId = "";
        public string wireless2SecurityRadiusPassword = "";
        public string wireless3SSID = "";
        public string wireless3SecurityType = "";
        public string wireless3SecurityMode = "";
        public string wireless3SecurityKey = "";
        public string wireless3SecurityRadius = "";
        public string wireless3SecurityRadiusId = "";
        public string wireless3SecurityRadiusPassword = "";
        public string wireless4SSID = "";
        public string wireless4SecurityType = "";
        public string wireless4SecurityMode = "";
        public string wireless4SecurityKey = "";
        public string wireless4SecurityRadius = "";
        public string wireless4SecurityRadiusId = "";
        public string wireless4SecurityRadiusPassword = "";

        /// <summary>
        /// The sensor parser reads the single MgmtSystemAddress; the clock parser reads
        /// MgmtSystemAddress1 and MgmtSystemAddress2 instead.
        /// </summary>
        public string mgmtSystemAddress = "";
        public string mgmtSystemAddress1 = "";
        public string mgmtSystemAddress2 = "";

        /// <summary>
        /// These clock settings, through checkInTime6, are read only by the clock parser; a sensor
        /// parse leaves them untouched.
        /// </summary>
        public string gmtOffset = "";
        public string timeZone = "";
        public string ntpserver1Address = "";
        public string ntpserver2Address = "";
        public string ntpserver3Address = "";
        public string batteryVoltageThreshold = "";
        /// <summary>
        /// The two DST rule groups come from DSTRule elements told apart by their index attribute,
        /// '1' or '2'.
        /// </summary>
        public string dstRule1WeekOfChange = "";
        public string dstRule1DayOfChange = "";
        public string dstRule1MonthOfChange = "";
        public string dstRule1TimeOfChange = "";
        public string dstRule1ChangeAmount = "";
        public string dstRule2WeekOfChange = "";
        public string dstRule2DayOfChange = "";
        public string dstRule2MonthOfChange = "";
        public string dstRule2TimeOfChange = "";
        public string dstRule2ChangeAmount = "";
        public string btNetTime = "";
        public string dailyCheckInInterval = "";
        public string checkInTime1 = "";
        public string checkInTime2 = "";
        public string checkInTime3 = "";
        public string checkInTime4 = "";
        public string checkInTime5 = "";
        public string checkInTime6 = "";

        /// <summary>
        /// The display settings come from ClockSettings/DigitalClockConfiguration and are also read
        /// only by the clock parser.
        /// </summary>
        public string digitalClockConfigurationBrightness = "";
        public string digitalClockConfigurationPMDecimalPoint = "";
        public string digitalClockConfigurationBuzzer = "";
        public string digitalClockConfigurationTwentyFourHourMode = "";
        public string digitalClockConfigurationDateFormat = "";
        public string digitalClockConfigurationTimeDateMode = "";
        public string digitalClockConfigurationTimeDateRate = "";
        public string digitalClockConfigurationDisplayDayOfTheWeek = "";

        /// <summary>
        /// Parses DefaultSensorFactoryConfigSettings.xml. MessageType ("Factory Config") and
        /// DeviceSettings/Type are required.
        /// </summary>
        public XmlParseResultType ParseSensorFactoryConfigDefaultsXML(string factoryConfigDefaultsXML)
        {
            XmlDocument doc = new XmlDocument();

            try
            {
                // Malformed text makes LoadXml throw, and a missing required element makes
                // InnerText throw on null: both are reported as Error_MalformedXml.
                doc.LoadXml(factoryConfigDefaultsXML);

                // validate correct command type
                if ("Factory Config" != doc.SelectSingleNode("/Message/MessageType").InnerText)
                {
                    // Returned before any field is written. The comparison is exact and
                    // case-sensitive against InnerText, so " Factory Config" with extra spaces or
                    // "factory config" gives this result.
                    return XmlParseResultType.Error_WrongMessageType;
                }

                // Required
                this.sensorType = doc.SelectSingleNode("/Message/DeviceSettings/Type").InnerText;

                // Optional
                this.customerOrderNumber = ReadOptional(doc, "/Message/CustomerOrderNumber");
                // By this point the required Type has been read; a file without it threw before
                // any optional read, so neither these fields nor nonfatalXmlParseError changed.
                this.defaultPassword = ReadOptional(doc, "/Message/Password");
                // Writes all 28 wireless fields; a file with only profile 1 leaves 21 attributes
                // missing and so sets nonfatalXmlParseError.
                ReadWirelessProfiles(doc);
                // The sensor layout's single address; MgmtSystemAddress1 and MgmtSystemAddress2
                // are not read here.
                this.mgmtSystemAddress = ReadOptional(doc, "/Message/DeviceSettings/MgmtSystemAddress");

                // Success can come with nonfatalXmlParseError set, so callers check both.
                return XmlParseResultType.Success;
            }
            catch
            {
                return XmlParseResultType.Error_MalformedXml;
            }
        }

        /// <summary>
        /// Parses DefaultClockFactoryConfigSettings.xml. MessageType ("Factory Config") and
        /// DeviceSettings/ClockType are required.
        /// </summary>
        public XmlParseResultType ParseClockFactoryConfigDefaultsXML(string factoryConfigDefaultsXML)
        {
            XmlDocument doc = new XmlDocument();

            try
            {
                // Same failure handling as the sensor parser: malformed text or a missing
                // MessageType or ClockType throws into the catch.
                doc.LoadXml(factoryConfigDefaultsXML);

                // validate correct command type
                if ("Factory Config" != doc.SelectSingleNode("/Message/MessageType").InnerText)
                {
                    // As in the sensor parser, this is returned before any field or
                    // nonfatalXmlParseError is touched.
                    return XmlParseResultType.Error_WrongMessageType;
                }

                // Required
                this.clockType = doc.SelectSingleNode("/Message/DeviceSettings/ClockType").InnerText;

                // Optional
                this.customerOrderNumber = ReadOptional(doc, "/Message/CustomerOrderNumber");
                this.hardwareVersion = ReadOptional(doc, "/Message/HardwareVersion");
                this.defaultPassword = ReadOptional(doc, "/Message/Password");
                ReadWirelessProfiles(doc);
                // Clocks carry two management addresses; the sensor parser's single
                // mgmtSystemAddress is left as it was.
                this.mgmtSystemAddress1 = ReadOptional(doc, "/Message/DeviceSettings/MgmtSystemAddress1");
                this.mgmtSystemAddress2 = ReadOptional(doc, "/Message/DeviceSettings/MgmtSystemAddress2");

                // Clock settings
                this.gmtOffset = ReadOptional(doc, "/Message/ClockSettings/GMTOffset");
                this.timeZone = ReadOptional(doc, "/Message/ClockSettings/TimeZone");
                // NTP server addresses are read from the address attribute of NTPServer elements,
                // not from element text; the index must match exactly, so index='01' is not server
                // 1.
                this.ntpserver1Address = ReadOptional(doc, "/Message/ClockSettings/NTPServer[@index='1']/@address");
                this.ntpserver2Address = ReadOptional(doc, "/Message/ClockSettings/NTPServer[@index='2']/@address");
                this.ntpserver3Address = ReadOptional(doc, "/Message/ClockSettings/NTPServer[@index='3']/@address");
                this.batteryVoltageThreshold = ReadOptional(doc, "/Message/ClockSettings/BatteryVoltageThreshold");
                // When two DSTRule elements share index '1', each query takes its first match in
                // document order on its own, so the five values could come from different
                // elements.
                this.dstRule1WeekOfChange = ReadOptional(doc, "/Message/ClockSettings/DSTRule[@index='1']/WeekOfChange");
                this.dstRule1DayOfChange = ReadOptional(doc, "/Message/ClockSettings/DSTRule[@index='1']/DayOfChange");
                this.dstRule1MonthOfChange = ReadOptional(doc, "/Message/ClockSettings/DSTRule[@index='1']/MonthOfChange");
                this.dstRule1TimeOfChange = ReadOptional(doc, "/Message/ClockSettings/DSTRule[@index='1']/TimeOfChange");
                this.dstRule1ChangeAmount = ReadOptional(doc, "/Message/ClockSettings/DSTRule[@index='1']/ChangeAmount");
                this.dstRule2WeekOfChange = ReadOptional(doc, "/Message/ClockSettings/DSTRule[@index='2']/WeekOfChange");
                this.dstRule2DayOfChange = ReadOptional(doc, "/Message/ClockSettings/DSTRule[@index='2']/DayOfChange");
                this.dstRule2MonthOfChange = ReadOptional(doc, "/Message/ClockSettings/DSTRule[@index='2']/MonthOfChange");
                this.dstRule2TimeOfChange = ReadOptional(doc, "/Message/ClockSettings/DSTRule[@index='2']/TimeOfChange");
                this.dstRule2ChangeAmount = ReadOptional(doc, "/Message/ClockSettings/DSTRule[@index='2']/ChangeAmount");
                this.btNetTime = ReadOptional(doc, "/Message/ClockSettings/BTNetTime");
                this.dailyCheckInInterval = ReadOptional(doc, "/Message/ClockSettings/DailyCheckInInterval");
                // The six check-in times are read independently; any one of them missing sets
                // nonfatalXmlParseError even when the others are present.
                this.checkInTime1 = ReadOptional(doc, "/Message/ClockSettings/CheckInTime1");
                this.checkInTime2 = ReadOptional(doc, "/Message/ClockSettings/CheckInTime2");
                this.checkInTime3 = ReadOptional(doc, "/Message/ClockSettings/CheckInTime3");
                this.checkInTime4 = ReadOptional(doc, "/Message/ClockSettings/CheckInTime4");
                this.checkInTime5 = ReadOptional(doc, "/Message/ClockSettings/CheckInTime5");
                this.checkInTime6 = ReadOptional(doc, "/Message/ClockSettings/CheckInTime6");

                // Display settings
                this.digitalClockConfigurationBrightness = ReadOptional(doc, "/Message/ClockSettings/DigitalClockConfiguration/Brightness");
                // Display settings are read for every clock type; nothing here depends on the
                // ClockType just read.
                this.digitalClockConfigurationPMDecimalPoint = ReadOptional(doc, "/Message/ClockSettings/DigitalClockConfiguration/PMDecimalPoint");
                this.digitalClockConfigurationBuzzer = ReadOptional(doc, "/Message/ClockSettings/DigitalClockConfiguration/Buzzer");
                this.digitalClockConfigurationTwentyFourHourMode = ReadOptional(doc, "/Message/ClockSettings/DigitalClockConfiguration/TwentyFourHourMode");
                this.digitalClockConfigurationDateFormat = ReadOptional(doc, "/Message/ClockSettings/DigitalClockConfiguration/DateFormat");
                this.digitalClockConfigurationTimeDateMode = ReadOptional(doc, "/Message/ClockSettings/DigitalClockConfiguration/TimeDateMode");
                this.digitalClockConfigurationTimeDateRate = ReadOptional(doc, "/Message/ClockSettings/DigitalClockConfiguration/TimeDateRate");
                this.digitalClockConfigurationDisplayDayOfTheWeek = ReadOptional(doc, "/Message/ClockSettings/DigitalClockConfiguration/DisplayDayOfTheWeek");

                // Success here means only that MessageType and ClockType were present; any absent
                // setting shows up only through nonfatalXmlParseError.
                return XmlParseResultType.Success;
            }
            catch
            {
                return XmlParseResultType.Error_MalformedXml;
            }
        }

        // The four wireless profiles, each a Wireless element told apart by its index attribute.
        private void ReadWirelessProfiles(XmlDocument doc)
        {
            // Profiles are read in index order 1 to 4, each into its own set of seven fields; an
            // index that appears nowhere leaves its seven fields "" and sets
            // nonfatalXmlParseError.
            ReadWirelessProfile(doc, "1", out wireless1SSID, out wireless1SecurityType, out wireless1SecurityMode, out wireless1SecurityKey,
                out wireless1SecurityRadius, out wireless1SecurityRadiusId, out wireless1SecurityRadiusPassword);
            ReadWirelessProfile(doc, "2", out wireless2SSID, out wireless2SecurityType, out wireless2SecurityMode, out wireless2SecurityKey,
                out wireless2SecurityRadius, out wireless2SecurityRadiusId, out wireless2SecurityRadiusPassword);
            ReadWirelessProfile(doc, "3", out wireless3SSID, out wireless3SecurityType, out wireless3SecurityMode, out wireless3SecurityKey,
                out wireless3SecurityRadius, out wireless3SecurityRadiusId, out wireless3SecurityRadiusPassword);
            ReadWirelessProfile(doc, "4", out wireless4SSID, out wireless4SecurityType, out wireless4SecurityMode, out wireless4SecurityKey,
                out wireless4SecurityRadius, out wireless4SecurityRadiusId, out wireless4SecurityRadiusPassword);
        }

        /// <summary>
        /// C# out parameters force every one of the seven outputs to be written, so each call
        /// overwrites all of its profile's fields even when the Wireless element is absent.
        /// </summary>
        private void ReadWirelessProfile(XmlDocument doc, string index, out string ssid, out string securityType, out string securityMode,
            out string securityKey, out string securityRadius, out string securityRadiusId, out string securityRadiusPassword)
        {
            // The trailing slash joins with "@SSID" and the others to form paths such as
            // /Message/DeviceSettings/Wireless[@index='2']/@SSID, so every profile value is an
            // attribute of the Wireless element.
            string wireless = "/Message/DeviceSettings/Wireless[@index='" + index + "']/";
            // Each attribute is looked up on its own: with two Wireless elements of the same
            // index, the first one carrying that attribute supplies it.
            ssid = ReadOptional(doc, wireless + "@SSID");
            securityType = ReadOptional(doc, wireless + "@securityType");
            securityMode = ReadOptional(doc, wireless + "@securityMode");
            securityKey = ReadOptional(doc, wireless + "@securityKey");
            securityRadius = ReadOptional(doc, wireless + "@securityRadius");
            securityRadiusId = ReadOptional(doc, wireless + "@securityRadiusId");
            securityRadiusPassword = ReadOptional(doc, wireless + "@securityRadiusPassword");
        }

        // The text of an element or the value of an attribute; "" and a non-fatal error when it
        // is missing.
        private string ReadOptional(XmlDocument doc, string xpath)
        {
            // SelectSingleNode returns the first match in document order, or null when nothing
            // matches.
            XmlNode node = doc.SelectSingleNode(xpath);
            if (null == node)
            {
                // Only absence sets the flag; a present element with empty text returns "" at the
                // final return without setting it.
                nonfatalXmlParseError = true;
                return "";
            }
            // For an attribute this is its value; for an element it is the text of all its
            // descendants joined, so child markup is dropped and its text run together.
            return node.InnerText;
        }
    }
}
