/*
 * Parses a Connect Ack XML message from a device into public string fields such as name, type, MAC
 * address and version numbers. ParseConnectAckXML checks the message type first and then reads
 * ProtocolVersion. Next it reads fields whose XML locations depend on that version, and last the
 * DeviceInfo elements that every supported version shares. It returns an XmlParseResultType, and
 * any exception, including one caused by an absent required element, is logged to
 * MustangDevice.communicationLog and reported as malformed XML.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.Net.NetworkInformation;
using System.Xml;
using System.Runtime.InteropServices;

using Microsoft.Win32;
using Newtonsoft.Json;

namespace LordaTra
{
    /// <summary>
    /// Fields start empty and are filled in place by ParseConnectAckXML. A field that a given
    /// protocol version does not read keeps whatever it held before the call.
    /// </summary>
    [GuidAttribute("6BBA5652-F700-444D-A3EE-B3267B2B8FC7")]
    public class Connect
    {
        // 6BBA5652-F700-444D-A3EE-B3267B2B8FC7
        public string protocolVersion = "";
        public string name = "";
        public string type = "";
        public string macAddress = "";
        public string firmwareVersion = "";
        public string radioVersion = "";
        public string comVersion = "";
        public string hardwareVersion = "";
        public string regulatoryDomain = "";
        public string partNumber = "";
        public string serialNumber = "";

        /// <summary>
        /// Returns Success only after every version-specific element and every shared DeviceInfo
        /// element has been read. Fields are assigned as they are read, so an early return or an
        /// exception can leave some fields updated from this message and others unchanged.
        /// </summary>
        public XmlParseResultType ParseConnectAckXML(string ConnectAckXML)
        {
            XmlDocument doc = new XmlDocument();

            try
            {
                MustangDevice.ReportMethodEntry();

                // LoadXml throws on text that is not well-formed XML, and the catch below turns
                // that into Error_MalformedXml.
                doc.LoadXml(ConnectAckXML);

                // validate correct command type
                if ("Connect Ack" != doc.SelectSingleNode("/Message/MessageType").InnerText)
                {
                    // A message of another type is rejected before any field is changed.
                    return XmlParseResultType.Error_WrongMessageType;
                }

                // First, save the common information
                this.protocolVersion = doc.SelectSingleNode("/Message/ProtocolVersion").InnerText;

                // Then, save protocol-dependent information
                switch (this.protocolVersion)
                {
                    case "1":
                        this.type = doc.SelectSingleNode("/Message/DeviceInfo/Type").InnerText;
                        break;

                    case "2":
                        // Some new information, but not everything
                        this.type = doc.SelectSingleNode("/Message/DeviceInfo/Type").InnerText;
                        this.regulatoryDomain = doc.SelectSingleNode("/Message/DeviceInfo/RegulatoryDomain").InnerText;
                        break;

                    // From version 3 on, the type value comes from ClockType rather than Type, so
                    // for these versions type holds the clock type element's text.
                    case "3":
                        // Basically same information, but in locations mirroring ReadConfig
                        this.type = doc.SelectSingleNode("/Message/DeviceInfo/ClockType").InnerText;
                        this.comVersion = doc.SelectSingleNode("/Message/DeviceInfo/ComVersion").InnerText;
                        this.regulatoryDomain = doc.SelectSingleNode("/Message/DeviceInfo/RegulatoryDomain").InnerText;
                        break;

                    case "4":
                        // Same, plus part and serial numbers
                        this.type = doc.SelectSingleNode("/Message/DeviceInfo/ClockType").InnerText;
                        this.comVersion = doc.SelectSingleNode("/Message/DeviceInfo/ComVersion").InnerText;
                        this.regulatoryDomain = doc.SelectSingleNode("/Message/DeviceInfo/RegulatoryDomain").InnerText;
                        this.partNumber = doc.SelectSingleNode("/Message/DeviceInfo/PartNumber").InnerText;
                        this.serialNumber = doc.SelectSingleNode("/Message/DeviceInfo/SerialNumber").InnerText;
                        break;

                    default:
                        // Any other version is refused, but protocolVersion has already been
                        // overwritten with the unsupported value and the other fields are
                        // untouched.
                        return XmlParseResultType.Error_WrongProtocolVersion;
                }

                // Now, save universal information
                this.name = doc.SelectSingleNode("/Message/DeviceInfo/Name").InnerText;
                this.macAddress = doc.SelectSingleNode("/Message/DeviceInfo/MACAddress").InnerText;
                this.firmwareVersion = doc.SelectSingleNode("/Message/DeviceInfo/FirmwareVersion").InnerText;
                this.radioVersion = doc.SelectSingleNode("/Message/DeviceInfo/RadioVersion").InnerText;
                this.hardwareVersion = doc.SelectSingleNode("/Message/DeviceInfo/HardwareVersion").InnerText;

                return XmlParseResultType.Success;
            }
            catch (Exception ex)
            {
                // SelectSingleNode returns null for an absent path, so a missing required element
                // shows up here as a NullReferenceException and gets the same result as
                // unparseable text.
                MustangDevice.communicationLog.Text +=
                    "\nERROR: " + MethodBase.GetCurrentMethod().Name.ToString() +
                    " failed. " + ex.ToString() + "\n\n";

                return XmlParseResultType.Error_MalformedXml;
            }
        }
    }
}
