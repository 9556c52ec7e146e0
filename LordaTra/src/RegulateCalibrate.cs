namespace LordaTra
{
    /// <summary>
    /// The message structure for the Regulate-Calibrate Config message
    /// </summary>
    internal class RegulateCalibrate
    {
        /// <summary>
        /// Create an optimized version of the Regulate-Calibrate XML message for a device.
        /// </summary>
        /// <returns>An optimized Regulate-Calibrate XML message for the device</returns>
        public string CreateRegulateCalibrateXML()
        {
            //
            // Create the Regulate-Calibrate Config XML
            //
            System.Xml.XmlDocument regulateCalibrateXML = new System.Xml.XmlDocument();
            regulateCalibrateXML.AppendChild(regulateCalibrateXML.CreateXmlDeclaration("1.0", null, null));
            System.Xml.XmlElement regulateCalibrateXMLMessage = regulateCalibrateXML.CreateElement("Message");
            regulateCalibrateXML.AppendChild(regulateCalibrateXMLMessage);
            System.Xml.XmlElement messageType = regulateCalibrateXML.CreateElement("MessageType");
            // Unlike the factory message, this one has no Timestamp and no version-dependent
            // branches. The same layout is produced for every protocolVersion.
            messageType.AppendChild(regulateCalibrateXML.CreateTextNode("Regulate-Calibrate"));
            regulateCalibrateXMLMessage.AppendChild(messageType);
            System.Xml.XmlElement regulateCalibrateXMLMessageProtocolVersion = regulateCalibrateXML.CreateElement("ProtocolVersion");
            regulateCalibrateXMLMessageProtocolVersion.AppendChild(regulateCalibrateXML.CreateTextNode(this.protocolVersion));
            regulateCalibrateXMLMessage.AppendChild(regulateCalibrateXMLMessageProtocolVersion);
            // The regulatory domain is sent as a "setting" attribute on an empty element, not as
            // element text.
            System.Xml.XmlElement regulateCalibrateXMLMessageDeviceRegulatoryDomain = regulateCalibrateXML.CreateElement("RegulatoryDomain");
            System.Xml.XmlAttribute regulateCalibrateXMLMessageDeviceRegulatoryDomainSetting = regulateCalibrateXML.CreateAttribute("setting");
            regulateCalibrateXMLMessageDeviceRegulatoryDomainSetting.Value = this.regulatoryDomain;
            regulateCalibrateXMLMessageDeviceRegulatoryDomain.Attributes.Append(regulateCalibrateXMLMessageDeviceRegulatoryDomainSetting);
            regulateCalibrateXMLMessage.AppendChild(regulateCalibrateXMLMessageDeviceRegulatoryDomain);
            System.Xml.XmlElement regulateCalibrateXMLMessageDeviceSensorCalibrations = regulateCalibrateXML.CreateElement("SensorCalibrations");
            System.Xml.XmlElement regulateCalibrateXMLMessageDeviceSensorCalibrationsSensorCalibration = regulateCalibrateXML.CreateElement("SensorCalibration");
            System.Xml.XmlAttribute regulateCalibrateXMLMessageDeviceSensorCalibrationsSensor1ChannelSettingChannel = regulateCalibrateXML.CreateAttribute("channel");
            regulateCalibrateXMLMessageDeviceSensorCalibrationsSensor1ChannelSettingChannel.Value = "1";
            regulateCalibrateXMLMessageDeviceSensorCalibrationsSensorCalibration.Attributes.Append(regulateCalibrateXMLMessageDeviceSensorCalibrationsSensor1ChannelSettingChannel);
            System.Xml.XmlAttribute regulateCalibrateXMLMessageDeviceSensorCalibrationsSensor1ChannelSettingValue = regulateCalibrateXML.CreateAttribute("value");
            regulateCalibrateXMLMessageDeviceSensorCalibrationsSensor1ChannelSettingValue.Value = this.sensor1CalibrationValue;
            regulateCalibrateXMLMessageDeviceSensorCalibrationsSensorCalibration.Attributes.Append(regulateCalibrateXMLMessageDeviceSensorCalibrationsSensor1ChannelSettingValue);
            regulateCalibrateXMLMessageDeviceSensorCalibrations.AppendChild(regulateCalibrateXMLMessageDeviceSensorCalibrationsSensorCalibration);
            // Channel 2 is a clone of channel 1 with both attributes overwritten. Exactly two
            // SensorCalibration elements are always written, even if a value is empty.
            System.Xml.XmlElement regulateCalibrateXMLMessageDeviceSensorCalibrationsSensorCalibration2 = (System.Xml.XmlElement)regulateCalibrateXMLMessageDeviceSensorCalibrationsSensorCalibration.Clone();
            regulateCalibrateXMLMessageDeviceSensorCalibrationsSensorCalibration2.SetAttribute("channel", "2");
            regulateCalibrateXMLMessageDeviceSensorCalibrationsSensorCalibration2.SetAttribute("value", this.sensor2CalibrationValue);
            regulateCalibrateXMLMessageDeviceSensorCalibrations.AppendChild(regulateCalibrateXMLMessageDeviceSensorCalibrationsSensorCalibration2);
            regulateCalibrateXMLMessage.AppendChild(regulateCalibrateXMLMessageDeviceSensorCalibrations);
            return regulateCalibrateXML.OuterXml;
        }

        /// <summary>
        /// All values are written verbatim with no validation. Empty defaults yield empty
        /// attributes or elements.
        /// </summary>
        public string protocolVersion = "";
        public string regulatoryDomain = "";
        public string sensor1CalibrationValue = "";
        public string sensor2CalibrationValue = "";
    }
}
