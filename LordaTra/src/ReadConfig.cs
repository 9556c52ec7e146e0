/*
 * Parses a Read Config Ack XML message into flat public string fields covering network profiles,
 * management systems, clock, NTP and display settings. ParseReadConfigAckXML checks the message
 * type and requires the message's protocol version to equal
 * MustangDevice.consistencyCheckXmlProtocolVersion. It then records that version and a device
 * family in shared MustangDevice state. Version-specific branches read profile names, IDs and
 * wired profile 2, and versions 3 and 4 also read optional clock, NTP and LED sections. Every
 * supported version then reads the device name, wired profile 1 addressing, wireless profile
 * details and management system addresses, and any exception is logged and returned as malformed
 * XML.
 */
using System;
using System.Windows.Controls;
using System.Reflection;

using Microsoft.Win32;
using Newtonsoft.Json;
using System.Xml;
using System.IO.Compression;
using SharpCompress.Archives;

namespace LordaTra
{
    /// <summary>
    /// Each field is a string copied straight from the XML without conversion. Initial values such
    /// as "Yes", "No Security" and "No Authentication" remain when the message does not supply that
    /// field. A reused instance keeps values from an earlier parse for any field a later parse
    /// skips.
    /// </summary>
    public class ReadConfig
    {
        /// <summary>
        /// Set from the message before the consistency check, so it holds the message's version
        /// even when that check fails.
        /// </summary>
        public string protocolVersion = "";

        // DeviceSettings information across all devices
        public string accountKey = "";
        /// <summary>
        /// accountKey and viewable are read only for protocol versions 2 to 4.
        /// </summary>
        public string viewable = "";
        public string deviceName = "";

        // Protocol 2.0
        //
        public string wiredProfile1UseDHCP = "Yes";
        /// <summary>
        /// Wired profile 1 addressing is read for every version, while its profile name and ID, and
        /// all of wired profile 2, are read only for versions 2 to 4.
        /// </summary>
        public string wiredProfile1IPaddress = "";
        public string wiredProfile1SubnetMask = "";
        public string wiredProfile1Gateway = "";
        public string wiredProfile1DNS1 = "";
        public string wiredProfile1DNS2 = "";

        public string wiredProfile1ProfileName = "";
        public string wiredProfile1ProfileID = "";

        public string wiredProfile2UseDHCP = "Yes";
        public string wiredProfile2IPaddress = "";
        public string wiredProfile2SubnetMask = "";
        public string wiredProfile2Gateway = "";
        public string wiredProfile2DNS1 = "";
        public string wiredProfile2DNS2 = "";

        public string wiredProfile2ProfileName = "";
        public string wiredProfile2ProfileID = "";

        /// <summary>
        /// Wireless profiles are matched by their index attribute, "1" to "4". A profile absent
        /// from the message leaves its fields as they were, and an element with any other index is
        /// ignored.
        /// </summary>
        public string wirelessProfile1UseDHCP = "Yes";
        public string wirelessProfile1IPaddress = "";
        public string wirelessProfile1SubnetMask = "";
        public string wirelessProfile1Gateway = "";
        public string wirelessProfile1DNS1 = "";
        public string wirelessProfile1DNS2 = "";
        public string wirelessProfile1SSID = "";
        /// <summary>
        /// Security type and RADIUS fields start as "No Security" and "No Authentication" rather
        /// than empty, so these are the values seen when no wireless profile with this index is
        /// present.
        /// </summary>
        public string wirelessProfile1SecurityType = "No Security";
        public string wirelessProfile1SecurityMode = "";
        public string wirelessProfile1SecurityKey = "";
        public string wirelessProfile1SecurityRadius = "No Authentication";
        public string wirelessProfile1SecurityRadiusID = "";
        public string wirelessProfile1SecurityRadiusPassword = "";

        public string wirelessProfile1ProfileName = "";
        public string wirelessProfile1ProfileID = "";

        public string wirelessProfile2UseDHCP = "Yes";
        public string wirelessProfile2IPaddress = "";
        public string wirelessProfile2SubnetMask = "";
        public string wirelessProfile2Gateway = "";
        public string wirelessProfile2DNS1 = "";
        public string wirelessProfile2DNS2 = "";
        public string wirelessProfile2SSID = "";
        public string wirelessProfile2SecurityType = "No Security";
        public string wirelessProfile2SecurityMode = "";
        public string wirelessProfile2SecurityKey = "";
        public string wirelessProfile2SecurityRadius = "No Authentication";
        public string wirelessProfile2SecurityRadiusID = "";
        public string wirelessProfile2SecurityRadiusPassword = "";

        public string wirelessProfile2ProfileName = "";
        public string wirelessProfile2ProfileID = "";

        public string wirelessProfile3UseDHCP = "Yes";
        public string wirelessProfile3IPaddress = "";
        public string wirelessProfile3SubnetMask = "";
        public string wirelessProfile3Gateway = "";
        public string wirelessProfile3DNS1 = "";
        public string wirelessProfile3DNS2 = "";
        public string wirelessProfile3SSID = "";
        public string wirelessProfile3SecurityType = "No Security";
        public string wirelessProfile3SecurityMode = "";
        public string wirelessProfile3SecurityKey = "";
        public string wirelessProfile3SecurityRadius = "No Authentication";
        public string wirelessProfile3SecurityRadiusID = "";
        public string wirelessProfile3SecurityRadiusPassword = "";

        public string wirelessProfile3ProfileName = "";
        public string wirelessProfile3ProfileID = "";

        public string wirelessProfile4UseDHCP = "Yes";
        public string wirelessProfile4IPaddress = "";
        public string wirelessProfile4SubnetMask = "";
        public string wirelessProfile4Gateway = "";
        public string wirelessProfile4DNS1 = "";
        public string wirelessProfile4DNS2 = "";
        public string wirelessProfile4SSID = "";
        public string wirelessProfile4SecurityType = "No Security";
        public string wirelessProfile4SecurityMode = "";
        public string wirelessProfile4SecurityKey = "";
        public string wirelessProfile4SecurityRadius = "No Authentication";
        public string wirelessProfile4SecurityRadiusID = "";
        public string wirelessProfile4SecurityRadiusPassword = "";

        public string wirelessProfile4ProfileName = "";
        public string wirelessProfile4ProfileID = "";

        // MgmtSystem information
        public string mgmtSystem1Address = "";
        /// <summary>
        /// Both management system addresses come from MgmtSystem elements with index "1" or "2";
        /// other indexes are ignored.
        /// </summary>
        public string mgmtSystem2Address = "";

        // ClockSettings information that's common across Mustang and Cronus
        public string gmtOffset = "";
        /// <summary>
        /// Clock fields are filled only when parsing versions 3 or 4 and a ClockSettings element
        /// exists.
        /// </summary>
        public string timeZoneIndex = "";
        /// <summary>
        /// dstStart fields come from the DSTRule with index "1", and dstEnd fields from the rule
        /// with index "2".
        /// </summary>
        public string dstStartWeek = "";
        public string dstStartDay = "";
        public string dstStartMonth = "";
        public string dstStartHour = "";
        public string dstStartChangeAmountMinutes = "";
        public string dstEndWeek = "";
        public string dstEndDay = "";
        public string dstEndMonth = "";
        public string dstEndHour = "";
        public string dstEndChangeAmountMinutes = "";
        public string dailyCheckInInterval = "";

        // ClockSettings information that's specific to Cronus and newer devices
        public string checkInTime1 = "";
        /// <summary>
        /// All six check-in times are required once ClockSettings is present, and a missing one
        /// aborts the parse as malformed.
        /// </summary>
        public string checkInTime2 = "";
        public string checkInTime3 = "";
        public string checkInTime4 = "";
        public string checkInTime5 = "";
        public string checkInTime6 = "";

        /// <summary>
        /// When present, clockType also sets the shared device family through
        /// MustangDevice.SetFamilyFromType.
        /// </summary>
        public string clockType = "";

        // Protocol 3.0 - protocol change for all new devices (Cronus and newer)
        public string ntpServer1 = "";
        /// <summary>
        /// NTP server addresses come from NTPServer elements indexed "1" to "3".
        /// </summary>
        public string ntpServer2 = "";
        public string ntpServer3 = "";

        /// <summary>
        /// Display fields come from the optional DigitalClockConfiguration element under
        /// ClockSettings; if that element exists, all eight children are required.
        /// </summary>
        public string brightness = "";
        public string pmDecimalPoint = "";
        public string buzzer = "";
        public string twentyFourHourMode = "";
        public string dateFormat = "";
        public string timeDateMode = "";
        public string timeDateRate = "";
        public string displayDayOfTheWeek = "";

        /// <summary>
        /// Returns Success only after the whole message is read. Fields are assigned as they are
        /// read, so an early return or an exception can leave some fields updated from this message
        /// and others unchanged. It also updates MustangDevice's current protocol version and
        /// family.
        /// </summary>
        public XmlParseResultType ParseReadConfigAckXML(string ReadConfigAckXML)
        {
            XmlDocument doc = new XmlDocument();

            try
            {
                MustangDevice.ReportMethodEntry();

                // LoadXml throws on text that is not well-formed XML, and the catch below maps
                // that to Error_MalformedXml.
                doc.LoadXml(ReadConfigAckXML);

                // Validate correct command type
                if ("Read Config Ack" != (doc.SelectSingleNode("/Message/MessageType")).InnerText)
                {
                    // Rejects other message types before any field or shared state changes.
                    return XmlParseResultType.Error_WrongMessageType;
                }

                // Next make sure the protocol matches the connection we're using
                protocolVersion = doc.SelectSingleNode("/Message/ProtocolVersion").InnerText;
                // The message version must equal the one recorded for consistency checking,
                // compared exactly as strings, so for example "3" and "3.0" do not match.
                if (false == protocolVersion.Equals(MustangDevice.consistencyCheckXmlProtocolVersion))
                {
                    return XmlParseResultType.Error_MismatchedProtocolVersion;
                }
                else
                {
                    // On a match, the loaded-configuration version is cleared and the message's
                    // version becomes the current one. The switch below reads
                    // currentXmlProtocolVersion, so it must be set first.
                    MustangDevice.loadedConfigurationXmlProtocolVersion = "";
                    MustangDevice.currentXmlProtocolVersion = protocolVersion;
                }

                // Clock, NTP and LED settings are only read for protocol 3 and newer
                bool parseClockSettings = true;

                // Example: a version "2" message sets family Sensor, reads the account key,
                // viewability, wired profile 2 and profile names, and skips clock settings.
                // Versions "3" and "4" read the same items but leave the family unchanged here and
                // go on to parse clock settings.
                switch (MustangDevice.currentXmlProtocolVersion)
                {
                    case "1":
                        // Version 1 reads nothing version-specific, so only the common data after
                        // the clock block is read.
                        MustangDevice.currentMustangFamily = MustangDevice.Family.Sensor;
                        parseClockSettings = false;
                        break;

                    case "2":

                        MustangDevice.currentMustangFamily = MustangDevice.Family.Sensor;
                        parseClockSettings = false;
                        // Next, save all of the remaining Mustang information we do NOT already have
                        accountKey = (doc.SelectSingleNode("/Message/AccountKey")).InnerText;
                        // Version 2 requires AccountKey, Viewable and both wired profile elements
                        // with all the attributes read below.
                        viewable = doc.SelectSingleNode("/Message/Viewable").InnerText;

                        // Wired Profile 1 (original) network settings in device communication protocol 1.0
                        wiredProfile1ProfileName = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile").Attributes["profileName"].Value;
                        // WiredProfile and WiredProfile2 must exist with these attributes. A
                        // missing element or attribute throws and is reported as malformed XML.
                        wiredProfile1ProfileID = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile").Attributes["profileID"].Value;

                        // Wired Profile 2 network settings in device communication protocol 2.0
                        wiredProfile2UseDHCP = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile2").Attributes["useDHCP"].Value;
                        wiredProfile2IPaddress = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile2").Attributes["ipAddress"].Value;
                        wiredProfile2SubnetMask = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile2").Attributes["subnetMask"].Value;
                        wiredProfile2Gateway = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile2").Attributes["gateway"].Value;
                        wiredProfile2DNS1 = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile2").Attributes["DNS1"].Value;
                        wiredProfile2DNS2 = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile2").Attributes["DNS2"].Value;
                        wiredProfile2ProfileName = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile2").Attributes["profileName"].Value;
                        wiredProfile2ProfileID = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile2").Attributes["profileID"].Value;

                        // Wireless network settings
                        foreach (XmlNode node in doc.SelectNodes("/Message/DeviceSettings/NetworkSettings/WirelessProfiles/WirelessProfile"))
                        {
                            // Only name and ID are read here. The addressing and security fields
                            // of the same wireless elements are read later for every version.
                            if (node.Attributes["index"].Value == "1")
                            {
                                wirelessProfile1ProfileName = node.Attributes["profileName"].Value;
                                wirelessProfile1ProfileID = node.Attributes["profileID"].Value;
                            }
                            else if (node.Attributes["index"].Value == "2")
                            {
                                wirelessProfile2ProfileName = node.Attributes["profileName"].Value;
                                wirelessProfile2ProfileID = node.Attributes["profileID"].Value;
                            }
                            else if (node.Attributes["index"].Value == "3")
                            {
                                wirelessProfile3ProfileName = node.Attributes["profileName"].Value;
                                wirelessProfile3ProfileID = node.Attributes["profileID"].Value;
                            }
                            else if (node.Attributes["index"].Value == "4")
                            {
                                wirelessProfile4ProfileName = node.Attributes["profileName"].Value;
                                wirelessProfile4ProfileID = node.Attributes["profileID"].Value;
                            }
                        }
                        break;

                    case "3":
                    // Versions 3 and 4 share one path. The family is not set here, so it stays as
                    // it was until a ClockType element in ClockSettings replaces it.
                    case "4":

                        // Next, save all of the remaining Mustang information we do NOT already have
                        accountKey = (doc.SelectSingleNode("/Message/AccountKey")).InnerText;
                        viewable = doc.SelectSingleNode("/Message/Viewable").InnerText;

                        // Wired Profile 1 (original) network settings in device communication protocol 1.0
                        wiredProfile1ProfileName = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile").Attributes["profileName"].Value;
                        wiredProfile1ProfileID = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile").Attributes["profileID"].Value;

                        // Wired Profile 2 network settings in device communication protocol 2.0
                        wiredProfile2UseDHCP = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile2").Attributes["useDHCP"].Value;
                        wiredProfile2IPaddress = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile2").Attributes["ipAddress"].Value;
                        wiredProfile2SubnetMask = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile2").Attributes["subnetMask"].Value;
                        wiredProfile2Gateway = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile2").Attributes["gateway"].Value;
                        wiredProfile2DNS1 = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile2").Attributes["DNS1"].Value;
                        wiredProfile2DNS2 = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile2").Attributes["DNS2"].Value;
                        wiredProfile2ProfileName = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile2").Attributes["profileName"].Value;
                        wiredProfile2ProfileID = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile2").Attributes["profileID"].Value;

                        // Wireless network settings
                        foreach (XmlNode node in doc.SelectNodes("/Message/DeviceSettings/NetworkSettings/WirelessProfiles/WirelessProfile"))
                        {
                            if (node.Attributes["index"].Value == "1")
                            {
                                wirelessProfile1ProfileName = node.Attributes["profileName"].Value;
                                wirelessProfile1ProfileID = node.Attributes["profileID"].Value;
                            }
                            else if (node.Attributes["index"].Value == "2")
                            {
                                wirelessProfile2ProfileName = node.Attributes["profileName"].Value;
                                wirelessProfile2ProfileID = node.Attributes["profileID"].Value;
                            }
                            else if (node.Attributes["index"].Value == "3")
                            {
                                wirelessProfile3ProfileName = node.Attributes["profileName"].Value;
                                wirelessProfile3ProfileID = node.Attributes["profileID"].Value;
                            }
                            else if (node.Attributes["index"].Value == "4")
                            {
                                wirelessProfile4ProfileName = node.Attributes["profileName"].Value;
                                wirelessProfile4ProfileID = node.Attributes["profileID"].Value;
                            }
                        }

                        break;

                    default:
                        // An unsupported version marks the family Unknown, while
                        // currentXmlProtocolVersion already holds that version from above.
                        MustangDevice.currentMustangFamily = MustangDevice.Family.Unknown;
                        return XmlParseResultType.Error_WrongProtocolVersion;
                }

                if (parseClockSettings)
                {
                    // Without a ClockSettings element, every field read in this block keeps its
                    // existing value and the family stays unchanged.
                    if (null != doc.SelectSingleNode("/Message/DeviceSettings/ClockSettings"))
                    {
                        // Some placeholder nodes which may not have been used
                        XmlNode tempNode;

                        // GMT offset is optional
                        tempNode = doc.SelectSingleNode("/Message/DeviceSettings/ClockSettings/GMTOffset");
                        // GMTOffset may be absent, but TimeZone on the next line is required and
                        // throws if missing.
                        if (null != tempNode)
                        {
                            gmtOffset = tempNode.InnerText;
                        }

                        timeZoneIndex = doc.SelectSingleNode("/Message/DeviceSettings/ClockSettings/TimeZone").InnerText;

                        // DST rules optional
                        if (null != doc.SelectSingleNode("/Message/DeviceSettings/ClockSettings/DSTRule"))
                        {
                            // DST rules are matched by index: "1" fills the start fields and "2"
                            // the end fields. Any other index is ignored, and a later rule with
                            // the same index overwrites an earlier one.
                            foreach (XmlNode node in doc.SelectNodes("/Message/DeviceSettings/ClockSettings/DSTRule"))
                            {
                                if (node.Attributes["index"].Value == "1")
                                {
                                    // Each matched rule must have all five child elements.
                                    dstStartWeek = node.SelectSingleNode("WeekOfChange").InnerText;
                                    dstStartDay = node.SelectSingleNode("DayOfChange").InnerText;
                                    dstStartMonth = node.SelectSingleNode("MonthOfChange").InnerText;
                                    dstStartHour = node.SelectSingleNode("TimeOfChange").InnerText;
                                    dstStartChangeAmountMinutes = node.SelectSingleNode("ChangeAmount").InnerText;
                                }
                                else if (node.Attributes["index"].Value == "2")
                                {
                                    dstEndWeek = node.SelectSingleNode("WeekOfChange").InnerText;
                                    dstEndDay = node.SelectSingleNode("DayOfChange").InnerText;
                                    dstEndMonth = node.SelectSingleNode("MonthOfChange").InnerText;
                                    dstEndHour = node.SelectSingleNode("TimeOfChange").InnerText;
                                    dstEndChangeAmountMinutes = node.SelectSingleNode("ChangeAmount").InnerText;
                                }
                            }
                        }

                        // Required for common functionality
                        dailyCheckInInterval = doc.SelectSingleNode("/Message/DeviceSettings/ClockSettings/DailyCheckInInterval").InnerText;

                        checkInTime1 = doc.SelectSingleNode("/Message/DeviceSettings/ClockSettings/CheckInTime1").InnerText;
                        checkInTime2 = doc.SelectSingleNode("/Message/DeviceSettings/ClockSettings/CheckInTime2").InnerText;
                        checkInTime3 = doc.SelectSingleNode("/Message/DeviceSettings/ClockSettings/CheckInTime3").InnerText;
                        checkInTime4 = doc.SelectSingleNode("/Message/DeviceSettings/ClockSettings/CheckInTime4").InnerText;
                        checkInTime5 = doc.SelectSingleNode("/Message/DeviceSettings/ClockSettings/CheckInTime5").InnerText;
                        checkInTime6 = doc.SelectSingleNode("/Message/DeviceSettings/ClockSettings/CheckInTime6").InnerText;


                        tempNode = doc.SelectSingleNode("/Message/DeviceSettings/ClockSettings/ClockType");
                        if (null == tempNode)
                        {
                            // When ClockType is absent, the family is left as it stood and a
                            // warning is appended to the communication log.
                            MustangDevice.communicationLog.Text +=
                                "WARNING: ClockType not in DeviceSettings. Using family " +
                                MustangDevice.currentMustangFamily.ToString() + " from Connect Ack\n";
                        }
                        else
                        {
                            // Override Mustang if running newer ClockType
                            clockType = tempNode.InnerText;
                            // A present ClockType replaces the family, whatever the
                            // version-specific branch left it as.
                            MustangDevice.currentMustangFamily = MustangDevice.SetFamilyFromType(clockType);
                        }
                    }

                    // NTPServers is optional. Inside it, each NTPServer needs index and address
                    // attributes, and indexes other than "1" to "3" are ignored.
                    if (null != doc.SelectSingleNode("/Message/DeviceSettings/NTPServers"))
                    {
                        foreach (XmlNode node in doc.SelectNodes("/Message/DeviceSettings/NTPServers/NTPServer"))
                        {
                            if (node.Attributes["index"].Value == "1")
                            {
                                ntpServer1 = node.Attributes["address"].Value;
                            }
                            else if (node.Attributes["index"].Value == "2")
                            {
                                ntpServer2 = node.Attributes["address"].Value;
                            }
                            else if (node.Attributes["index"].Value == "3")
                            {
                                ntpServer3 = node.Attributes["address"].Value;
                            }
                        }
                    }

                    // LED settings are optional (not used on Mustang and Impact)
                    XmlNode ledSettingsNode =
                        doc.SelectSingleNode("/Message/DeviceSettings/ClockSettings/DigitalClockConfiguration");

                    // Checked outside the ClockSettings block, but its path lies under
                    // ClockSettings, so it is found only when that element exists; all eight
                    // children are then required.
                    if (null != ledSettingsNode)
                    {
                        brightness = ledSettingsNode.SelectSingleNode("Brightness").InnerText;
                        pmDecimalPoint = ledSettingsNode.SelectSingleNode("PMDecimalPoint").InnerText;
                        buzzer = ledSettingsNode.SelectSingleNode("Buzzer").InnerText;
                        twentyFourHourMode = ledSettingsNode.SelectSingleNode("TwentyFourHourMode").InnerText;
                        dateFormat = ledSettingsNode.SelectSingleNode("DateFormat").InnerText;
                        timeDateMode = ledSettingsNode.SelectSingleNode("TimeDateMode").InnerText;
                        timeDateRate = ledSettingsNode.SelectSingleNode("TimeDateRate").InnerText;
                        displayDayOfTheWeek = ledSettingsNode.SelectSingleNode("DisplayDayOfTheWeek").InnerText;
                    }
                }

                // Now save data that's consistent across all protocols
                deviceName = doc.SelectSingleNode("/Message/DeviceSettings/DeviceName").InnerText;

                // Wired Profile 1 network settings in device communication protocol 1.0 (the original)
                wiredProfile1UseDHCP = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile").Attributes["useDHCP"].Value;
                // Wired profile 1 addressing is required for every version, so even a version 1
                // message without WiredProfile fails here as malformed.
                wiredProfile1IPaddress = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile").Attributes["ipAddress"].Value;
                wiredProfile1SubnetMask = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile").Attributes["subnetMask"].Value;
                wiredProfile1Gateway = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile").Attributes["gateway"].Value;
                wiredProfile1DNS1 = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile").Attributes["DNS1"].Value;
                wiredProfile1DNS2 = doc.SelectSingleNode("/Message/DeviceSettings/NetworkSettings/WiredProfile").Attributes["DNS2"].Value;

                // Wireless network settings
                foreach (XmlNode node in doc.SelectNodes("/Message/DeviceSettings/NetworkSettings/WirelessProfiles/WirelessProfile"))
                {
                    // Every wireless element matched by index must carry all six addressing
                    // attributes plus SSID and all six Security children; missing any of them
                    // aborts the parse.
                    if (node.Attributes["index"].Value == "1")
                    {
                        wirelessProfile1UseDHCP = node.Attributes["useDHCP"].Value;
                        wirelessProfile1IPaddress = node.Attributes["ipAddress"].Value;
                        wirelessProfile1SubnetMask = node.Attributes["subnetMask"].Value;
                        wirelessProfile1Gateway = node.Attributes["gateway"].Value;
                        wirelessProfile1DNS1 = node.Attributes["DNS1"].Value;
                        wirelessProfile1DNS2 = node.Attributes["DNS2"].Value;
                        // SSID and security values are element text, unlike the addressing values,
                        // which are attributes of the WirelessProfile element.
                        wirelessProfile1SSID = node.SelectSingleNode("SSID").InnerText;
                        wirelessProfile1SecurityType = node.SelectSingleNode("Security/Type").InnerText;
                        wirelessProfile1SecurityMode = node.SelectSingleNode("Security/Mode").InnerText;
                        wirelessProfile1SecurityKey = node.SelectSingleNode("Security/Key").InnerText;
                        wirelessProfile1SecurityRadius = node.SelectSingleNode("Security/Radius").InnerText;
                        wirelessProfile1SecurityRadiusID = node.SelectSingleNode("Security/RadiusId").InnerText;
                        wirelessProfile1SecurityRadiusPassword = node.SelectSingleNode("Security/RadiusPassword").InnerText;
                    }
                    else if (node.Attributes["index"].Value == "2")
                    {
                        wirelessProfile2UseDHCP = node.Attributes["useDHCP"].Value;
                        wirelessProfile2IPaddress = node.Attributes["ipAddress"].Value;
                        wirelessProfile2SubnetMask = node.Attributes["subnetMask"].Value;
                        wirelessProfile2Gateway = node.Attributes["gateway"].Value;
                        wirelessProfile2DNS1 = node.Attributes["DNS1"].Value;
                        wirelessProfile2DNS2 = node.Attributes["DNS2"].Value;
                        wirelessProfile2SSID = node.SelectSingleNode("SSID").InnerText;
                        wirelessProfile2SecurityType = node.SelectSingleNode("Security/Type").InnerText;
                        wirelessProfile2SecurityMode = node.SelectSingleNode("Security/Mode").InnerText;
                        wirelessProfile2SecurityKey = node.SelectSingleNode("Security/Key").InnerText;
                        wirelessProfile2SecurityRadius = node.SelectSingleNode("Security/Radius").InnerText;
                        wirelessProfile2SecurityRadiusID = node.SelectSingleNode("Security/RadiusId").InnerText;
                        wirelessProfile2SecurityRadiusPassword = node.SelectSingleNode("Security/RadiusPassword").InnerText;
                    }
                    else if (node.Attributes["index"].Value == "3")
                    {
                        wirelessProfile3UseDHCP = node.Attributes["useDHCP"].Value;
                        wirelessProfile3IPaddress = node.Attributes["ipAddress"].Value;
                        wirelessProfile3SubnetMask = node.Attributes["subnetMask"].Value;
                        wirelessProfile3Gateway = node.Attributes["gateway"].Value;
                        wirelessProfile3DNS1 = node.Attributes["DNS1"].Value;
                        wirelessProfile3DNS2 = node.Attributes["DNS2"].Value;
                        wirelessProfile3SSID = node.SelectSingleNode("SSID").InnerText;
                        wirelessProfile3SecurityType = node.SelectSingleNode("Security/Type").InnerText;
                        wirelessProfile3SecurityMode = node.SelectSingleNode("Security/Mode").InnerText;
                        wirelessProfile3SecurityKey = node.SelectSingleNode("Security/Key").InnerText;
                        wirelessProfile3SecurityRadius = node.SelectSingleNode("Security/Radius").InnerText;
                        wirelessProfile3SecurityRadiusID = node.SelectSingleNode("Security/RadiusId").InnerText;
                        wirelessProfile3SecurityRadiusPassword = node.SelectSingleNode("Security/RadiusPassword").InnerText;
                    }
                    else if (node.Attributes["index"].Value == "4")
                    {
                        wirelessProfile4UseDHCP = node.Attributes["useDHCP"].Value;
                        wirelessProfile4IPaddress = node.Attributes["ipAddress"].Value;
                        wirelessProfile4SubnetMask = node.Attributes["subnetMask"].Value;
                        wirelessProfile4Gateway = node.Attributes["gateway"].Value;
                        wirelessProfile4DNS1 = node.Attributes["DNS1"].Value;
                        wirelessProfile4DNS2 = node.Attributes["DNS2"].Value;
                        wirelessProfile4SSID = node.SelectSingleNode("SSID").InnerText;
                        wirelessProfile4SecurityType = node.SelectSingleNode("Security/Type").InnerText;
                        wirelessProfile4SecurityMode = node.SelectSingleNode("Security/Mode").InnerText;
                        wirelessProfile4SecurityKey = node.SelectSingleNode("Security/Key").InnerText;
                        wirelessProfile4SecurityRadius = node.SelectSingleNode("Security/Radius").InnerText;
                        wirelessProfile4SecurityRadiusID = node.SelectSingleNode("Security/RadiusId").InnerText;
                        wirelessProfile4SecurityRadiusPassword = node.SelectSingleNode("Security/RadiusPassword").InnerText;
                    }
                }

                // Management system elements are optional as a group, but each one present needs
                // index and address attributes.
                foreach (XmlNode node in doc.SelectNodes("/Message/DeviceSettings/MgmtSystems/MgmtSystem"))
                {
                    if (node.Attributes["index"].Value == "1")
                    {
                        mgmtSystem1Address = node.Attributes["address"].Value;
                    }
                    else if (node.Attributes["index"].Value == "2")
                    {
                        mgmtSystem2Address = node.Attributes["address"].Value;
                    }
                }

                // Reached only after all required reads succeed.
                return XmlParseResultType.Success;

            }
            catch (Exception ex)
            {
                // SelectSingleNode returns null for absent paths, so a missing required element
                // arrives here as an exception and gets the same malformed XML result as
                // unparseable text. Fields and shared state assigned before the failure keep their
                // new values.
                MustangDevice.communicationLog.Text +=
                    "\nERROR: " + MethodBase.GetCurrentMethod().Name.ToString() +
                    " failed. " + ex.ToString() + "\n\n";

                return XmlParseResultType.Error_MalformedXml;
            }
        }
    }
}
