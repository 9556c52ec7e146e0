/*
 * Moves device configuration between this WPF window and a device on a serial port. WriteToDevice
 * gathers the screen into a WriteConfig through CreateWriteConfigFromScreen, wraps the XML in a
 * length-prefixed message, splits it into NullL2Transport packets and waits for a one-character
 * acknowledgement after each. It then reassembles the device's framed reply to decide between
 * success and failure. GetBasicsFromDevice runs the reverse exchange: it sends a short query,
 * reassembles and parses the reply, fills the device fields on three tabs and sets the static
 * MustangDevice protocol version and family that the write path later reads. Serial read timeouts
 * are counted as retries, and the preset helpers select combo-box and radio-button entries from
 * stored strings.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Text;
using System.Threading;

namespace LordaTra
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// Sends the on-screen configuration to the device and reports the outcome in the log, the
        /// status bar and message boxes. It runs in three phases: connect and check the protocol
        /// version, send every packet and wait for a per-packet acknowledgement, then collect the
        /// device's framed answer. The window grid is disabled for the whole transfer, and every
        /// exit path that follows it closes the port, hides the progress bars and re-enables the
        /// grid.
        /// </summary>
        private void WriteToDevice()
        {
            textBoxCommunicationLog.Text += "Checking to see if device is currently connected...\n";
            // Stops here when no connection can be made. The protocol version logged and checked
            // below is the one held in MustangDevice at this point.
            if (!ConnectIfNeeded()) { return; }
            textBoxCommunicationLog.Text += "Current XML protocol version = " + MustangDevice.currentXmlProtocolVersion + "\n";
            textBoxCommunicationLog.Text += "Loaded XML protocol version = " + MustangDevice.loadedConfigurationXmlProtocolVersion + "\n";
            // A device on protocol "1" cannot take these settings, so the write is abandoned. The
            // user is offered the AMP alternative only when the configuration is viewable.
            if ((operatingMode == OperatingMode.WriteConfigToDevice) && ("1" == MustangDevice.currentXmlProtocolVersion))
            {
                string msg = "The device uses an older data format that is incompatible with OneVue-related settings.\n\nTo configure the device with these OneVue settings, you must first upgrade the device's firmware.";
                if (configViewable == true)
                {
                    msg += "\n\nOr, you can use most of these settings with an AMP server instead (click 'Change To AMP' and then correct any invalid settings).";
                }
                MessageBox.Show(msg, "Status", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // The port is opened before the try block, so a failure to open it leaves this method
            // without any of the cleanup in the catch below.
            COMPort.OpenSerialPort(COMPort.activeComPort);
            try
            {
                // CreateWriteConfigFromScreen reads the current contents of the controls. The
                // config therefore reflects whatever the user left on screen, including fields on
                // tabs that are not currently visible.
                WriteConfig xml = CreateWriteConfigFromScreen();
                string xmlString = xml.CreateWriteConfigXML();
                try
                {
                    // Re-serializes the XML through XElement, which reformats its whitespace. The
                    // reformatted text is what gets sent, so the message length depends on this
                    // step. If parsing fails, the error is logged and the unformatted string is
                    // sent instead.
                    xmlString = XElement.Parse(xmlString).ToString();
                }
                catch (XmlException e1)
                {
                    textBoxCommunicationLog.Text += "Problem with formating text in Request Pane: " + e1;
                }
                textBoxCommunicationLog.Text += "Attempting to send the following data to the device:\n";
                // Message layout, matching how replies are parsed further down: a six-character
                // hex length, then a one-character message type at index 6, then the XML body. The
                // length counts the six prefix characters as well. For example, a 100-character
                // XML string gives a content of 101 characters and a length value of 107.
                string content = '!'.ToString() + xmlString;
                content = (6 + content.Length).ToHex() + content;
                // CreatePackets splits the message into transport frames. Each frame is sent on
                // its own and must be acknowledged before the next one is sent.
                List<string> packetArray = NullL2Transport.CreatePackets(content);
                // Disables the whole window so that the user cannot edit settings or start another
                // transfer while packets are going out. Both progress bar pairs are shown and kept
                // in step.
                gridWholeWindow.IsEnabled = false;
                labelProgressBar1.Content = "Sending data to device...";
                this.labelProgressBar3.Content = this.labelProgressBar1.Content;
                labelProgressBar1.Visibility = Visibility.Visible;
                labelProgressBar3.Visibility = Visibility.Visible;
                progressBar1.Value = 0;
                progressBar3.Value = 0;
                progressBar1.Visibility = Visibility.Visible;
                progressBar3.Visibility = Visibility.Visible;
                // i counts the packets sent, for the progress bar. resonse is the receive buffer
                // shared by the acknowledgement wait and the reply phase, so bytes that arrive
                // after an acknowledgement are kept for reply parsing.
                int i = 1;
                string resonse = "";
                int timesDataReadReady = 0;
                foreach (string data in packetArray)
                {
                    // Logs each packet without its first four characters.
                    textBoxCommunicationLog.Text += data.Substring(4);
                    COMPort.SendSerialPort(data);
                    // Integer percentage of the packets sent so far. With 4 packets the bar reads
                    // 25, 50, 75 and 100.
                    progressBar1.Value = (i++ * 100) / packetArray.Count;
                    this.progressBar3.Value = progressBar1.Value;
                    // A short pause done through Wait, so the dispatcher keeps processing messages
                    // and the progress bars can repaint before the acknowledgement is read.
                    Wait(10);
                    bool ackReady = false;
                    timesDataReadReady = 0;
                    // Up to four read timeouts per packet. A read that returns data without a
                    // leading '|' does not count against the limit, so the loop keeps appending
                    // until either the acknowledgement shows up first in the buffer or four
                    // timeouts have occurred.
                    while ((!ackReady) && (timesDataReadReady < 4))
                    {
                        try
                        {
                            resonse += COMPort.ReadSerialPort();
                            // Only the first character of the buffer is tested. The
                            // acknowledgement must be the very first thing received.
                            ackReady = (resonse.Length >= 1) && (resonse.ElementAt(0).Equals('|'));
                            if (ackReady)
                            {
                                // Strips only the acknowledgement character. Anything after it
                                // stays in the buffer as the start of the device's reply.
                                resonse = resonse.Substring(1);
                            }
                        }
                        catch (System.TimeoutException)
                        {
                            timesDataReadReady ++;
                        }
                    }
                    // A packet that is not acknowledged aborts the whole transfer. No further
                    // packets are sent, and the device never receives the rest of the message.
                    if (!ackReady)
                    {
                        COMPort.CloseSerialPort();
                        labelProgressBar1.Visibility = Visibility.Hidden;
                        labelProgressBar3.Visibility = Visibility.Hidden;
                        progressBar1.Visibility = Visibility.Hidden;
                        progressBar3.Visibility = Visibility.Hidden;
                        gridWholeWindow.IsEnabled = true;
                        textBoxCommunicationLog.Text += "Data could not be sent to the device, because the device failed to respond.\n";
                        GUIstatusBar.Content = "Device failed to respond.";
                        MessageBox.Show("Data could not be sent to the device, because the device failed to respond.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }
                // Reply phase: frames are read and their payloads appended to message until the
                // reassembled text declares itself complete with a success or failure type
                // character.
                bool okReceived = false;
                bool failReceived = false;
                string message = "";
                int timesReceived = 0;
                bool messageReady = false;
                // timesReceived * 4 < 4 holds only while timesReceived is 0, so the outer loop
                // ends the first time the inner loop gives up without a complete frame.
                while (!(okReceived | failReceived) && timesReceived * 4 < 4)
                {
                    timesDataReadReady = 0;
                    // messageReady is the negation of ValidateNullL2TransportLayer, so a false
                    // return is taken to mean that the buffer holds a whole frame. Checking before
                    // reading lets a frame already buffered during the acknowledgement wait be
                    // used at once.
                    messageReady = !NullL2Transport.ValidateNullL2TransportLayer(resonse);
                    // Up to ten read timeouts while waiting for one reply frame. The query in
                    // GetBasicsFromDevice allows four.
                    while (!messageReady && timesDataReadReady < 10)
                    {
                        try
                        {
                            resonse += COMPort.ReadSerialPort();
                            messageReady = !NullL2Transport.ValidateNullL2TransportLayer(resonse);
                        }
                        catch (System.TimeoutException)
                        {
                            timesDataReadReady ++;
                        }
                    }
                    if (messageReady)
                    {
                        // Acknowledges each received frame with a single byte before processing
                        // it, so the device can send the next frame.
                        COMPort.SendSerialPort(Encoding.ASCII.GetString(new byte[] { 124 }));
                        // Takes the payload at its fixed offset and length inside the frame.
                        // Trailing bytes beyond frameLength belong to the next frame and are kept
                        // in the buffer, not discarded.
                        message += resonse.Substring(NullL2Transport.headerLength, NullL2Transport.payloadLength);
                        if (resonse.Length > NullL2Transport.frameLength)
                        {
                            resonse = resonse.Substring(NullL2Transport.frameLength);
                        }
                        else
                        {
                            resonse = "";
                        }
                        // The reply is complete when the type character at index 6 is '!' and at
                        // least the declared number of characters has arrived. For example, a
                        // declared length of 0x20 needs 32 characters. If message has fewer than
                        // seven characters, ElementAt throws and the outer catch handles it.
                        okReceived = ((message.ElementAt(6).Equals('!')) && (message.Length >= message.Substring(0, 6).FromHex()));
                        // A type character of '1' marks a failure reply. The length rule is the
                        // same as for success.
                        failReceived = ((message.ElementAt(6).Equals('1')) && (message.Length >= message.Substring(0, 6).FromHex()));
                        if ((okReceived) || (failReceived))
                        {
                            // Cuts the reassembled text to its declared length, dropping any
                            // padding from the last frame's fixed-size payload.
                            message = message.Substring(0, (int)message.Substring(0, 6).FromHex());
                        }
                    }
                    else
                    {
                        timesReceived ++;
                    }
                }
                // Cleanup happens before the outcome is reported, so the port is closed and the
                // window usable when a message box appears.
                COMPort.CloseSerialPort();
                labelProgressBar1.Visibility = Visibility.Hidden;
                labelProgressBar3.Visibility = Visibility.Hidden;
                progressBar1.Visibility = Visibility.Hidden;
                progressBar3.Visibility = Visibility.Hidden;
                gridWholeWindow.IsEnabled = true;
                // Only success returns quietly, with no message box. If neither flag is set, the
                // device sent nothing usable in time, and that is reported as an apparent failure
                // below.
                if (okReceived)
                {
                    textBoxCommunicationLog.Text += "\nThe device reported that configuration was performed successfully.\n";
                    GUIstatusBar.Content = "Configuration written OK.";
                    return;
                }
                if (failReceived)
                {
                    textBoxCommunicationLog.Text += "The device reported that configuration FAILED.\n";
                    GUIstatusBar.Content = "Write configuration failed.";
                    MessageBox.Show("The device reported that configuration FAILED.", "Status", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                textBoxCommunicationLog.Text += "\nConfiguration has apparently FAILED, because the device did not respond, or responded with unintelligible data (or no data at all).\n";
                GUIstatusBar.Content = "Device failed to respond.";
                MessageBox.Show("Configuration has apparently FAILED, because the device did not respond, or responded with unintelligible data (or no data at all).", "Status", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            catch (Exception e1)
            {
                // A serial error other than a timeout (e.g. the device is unplugged) ends the
                // write the same way as a missing acknowledgement.
                COMPort.CloseSerialPort();
                labelProgressBar1.Visibility = Visibility.Hidden;
                labelProgressBar3.Visibility = Visibility.Hidden;
                progressBar1.Visibility = Visibility.Hidden;
                progressBar3.Visibility = Visibility.Hidden;
                gridWholeWindow.IsEnabled = true;
                MessageBox.Show("Exception " + e1.ToString() + ".\nOperation terminated!\n", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Builds a WriteConfig from the current state of the controls and the per-profile tab
        /// data. It does not validate anything; text is copied as it stands, except for the device
        /// name, which is trimmed. Four wireless profiles (indexes 0 to 3) and two wired profiles
        /// (0 and 1) are read, so both arrays must hold at least that many entries. Time, check-in
        /// and display settings are added only for protocol versions "3" and "4".
        /// </summary>
        private WriteConfig CreateWriteConfigFromScreen()
        {
            WriteConfig xml = new WriteConfig();
            // The protocol version comes from the last connection, not from the screen. It
            // controls which sections are filled in below.
            xml.protocolVersion = MustangDevice.currentXmlProtocolVersion;
            xml.password = Password.GetCurrentPassword();
            xml.deviceName = textBoxDeviceName.Text.Trim();
            xml.accountKey = accountKey;
            // Booleans are turned into the text values the device XML expects: "true"/"false"
            // here, and "Yes"/"No" for DHCP.
            xml.viewable = (configViewable == true)? "true" : "false";
            xml.mgmtSystem1Address = textBoxServer1IpAddress.Text;
            xml.mgmtSystem2Address = textBoxServer2IpAddress.Text;
            xml.wirelessProfile1ProfileName = wirelessTabContent[0].ProfileName;
            xml.wirelessProfile1ProfileID = wirelessTabContent[0].ProfileID;
            xml.wirelessProfile1UseDHCP = (wirelessTabContent[0].UseDHCP)? "Yes" : "No";
            xml.wirelessProfile1IPaddress = wirelessTabContent[0].IPaddress;
            xml.wirelessProfile1SubnetMask = wirelessTabContent[0].SubnetMask;
            xml.wirelessProfile1Gateway = wirelessTabContent[0].Gateway;
            xml.wirelessProfile1DNS1 = wirelessTabContent[0].DNS1;
            xml.wirelessProfile1DNS2 = wirelessTabContent[0].DNS2;
            xml.wirelessProfile1SSID = wirelessTabContent[0].SSID;

            // When CheckEmptyWirelessSettings returns false for this profile, the security type is
            // sent as "None" whatever the combo box holds. Otherwise the screen text "No Security"
            // is translated to "None", and any other text is sent as is. The same pattern repeats
            // for every wireless profile.
            if (CheckEmptyWirelessSettings(0) == false)
            {
                xml.wirelessProfile1SecurityType = "None";
            }
            else
            {
                if( wirelessTabContent[0].SecurityType == "No Security")
                {
                    xml.wirelessProfile1SecurityType = "None";
                }
                else
                {
                    xml.wirelessProfile1SecurityType = wirelessTabContent[0].SecurityType;
                }
            }
            // Security mode and key are copied unconditionally, even when the security type above
            // was forced to "None".
            xml.wirelessProfile1SecurityMode = wirelessTabContent[0].SecurityMode;
            xml.wirelessProfile1SecurityKey = wirelessTabContent[0].SecurityKey;

            // Same rule for RADIUS: "None" when CheckEmptyWirelessSettings returns false, and the
            // screen text "No Authentication" is also sent as "None".
            if (CheckEmptyWirelessSettings(0) == false)
            {
                xml.wirelessProfile1SecurityRadius = "None";
            }
            else
            {
                if( wirelessTabContent[0].SecurityRadius == "No Authentication")
                {
                    xml.wirelessProfile1SecurityRadius = "None";
                }
                else
                {
                    xml.wirelessProfile1SecurityRadius = wirelessTabContent[0].SecurityRadius;
                }
            }
            xml.wirelessProfile1SecurityRadiusID = wirelessTabContent[0].SecurityRadiusID;
            xml.wirelessProfile1SecurityRadiusPassword = wirelessTabContent[0].SecurityRadiusPassword;

            // Profiles 2 to 4 repeat the profile 1 mapping, using wireless indexes 1, 2 and 3.
            xml.wirelessProfile2ProfileName = wirelessTabContent[1].ProfileName;
            xml.wirelessProfile2ProfileID = wirelessTabContent[1].ProfileID;
            xml.wirelessProfile2UseDHCP = (wirelessTabContent[1].UseDHCP)? "Yes" : "No";
            xml.wirelessProfile2IPaddress = wirelessTabContent[1].IPaddress;
            xml.wirelessProfile2SubnetMask = wirelessTabContent[1].SubnetMask;
            xml.wirelessProfile2Gateway = wirelessTabContent[1].Gateway;
            xml.wirelessProfile2DNS1 = wirelessTabContent[1].DNS1;
            xml.wirelessProfile2DNS2 = wirelessTabContent[1].DNS2;
            xml.wirelessProfile2SSID = wirelessTabContent[1].SSID;

            if (CheckEmptyWirelessSettings(1) == false)
            {
                xml.wirelessProfile2SecurityType = "None";
            }
            else
            {
                if( wirelessTabContent[1].SecurityType == "No Security")
                {
                    xml.wirelessProfile2SecurityType = "None";
                }
                else
                {
                    xml.wirelessProfile2SecurityType = wirelessTabContent[1].SecurityType;
                }
            }
            xml.wirelessProfile2SecurityMode = wirelessTabContent[1].SecurityMode;
            xml.wirelessProfile2SecurityKey = wirelessTabContent[1].SecurityKey;

            if (CheckEmptyWirelessSettings(1) == false)
            {
                xml.wirelessProfile2SecurityRadius = "None";
            }
            else
            {
                if( wirelessTabContent[1].SecurityRadius == "No Authentication")
                {
                    xml.wirelessProfile2SecurityRadius = "None";
                }
                else
                {
                    xml.wirelessProfile2SecurityRadius = wirelessTabContent[1].SecurityRadius;
                }
            }
            xml.wirelessProfile2SecurityRadiusID = wirelessTabContent[1].SecurityRadiusID;
            xml.wirelessProfile2SecurityRadiusPassword = wirelessTabContent[1].SecurityRadiusPassword;

            xml.wirelessProfile3ProfileName = wirelessTabContent[2].ProfileName;
            xml.wirelessProfile3ProfileID = wirelessTabContent[2].ProfileID;
            xml.wirelessProfile3UseDHCP = (wirelessTabContent[2].UseDHCP)? "Yes" : "No";
            xml.wirelessProfile3IPaddress = wirelessTabContent[2].IPaddress;
            xml.wirelessProfile3SubnetMask = wirelessTabContent[2].SubnetMask;
            xml.wirelessProfile3Gateway = wirelessTabContent[2].Gateway;
            xml.wirelessProfile3DNS1 = wirelessTabContent[2].DNS1;
            xml.wirelessProfile3DNS2 = wirelessTabContent[2].DNS2;
            xml.wirelessProfile3SSID = wirelessTabContent[2].SSID;

            if (CheckEmptyWirelessSettings(2) == false)
            {
                xml.wirelessProfile3SecurityType = "None";
            }
            else
            {
                if( wirelessTabContent[2].SecurityType == "No Security")
                {
                    xml.wirelessProfile3SecurityType = "None";
                }
                else
                {
                    xml.wirelessProfile3SecurityType = wirelessTabContent[2].SecurityType;
                }
            }
            xml.wirelessProfile3SecurityMode = wirelessTabContent[2].SecurityMode;
            xml.wirelessProfile3SecurityKey = wirelessTabContent[2].SecurityKey;

            if (CheckEmptyWirelessSettings(2) == false)
            {
                xml.wirelessProfile3SecurityRadius = "None";
            }
            else
            {
                if( wirelessTabContent[2].SecurityRadius == "No Authentication")
                {
                    xml.wirelessProfile3SecurityRadius = "None";
                }
                else
                {
                    xml.wirelessProfile3SecurityRadius = wirelessTabContent[2].SecurityRadius;
                }
            }
            xml.wirelessProfile3SecurityRadiusID = wirelessTabContent[2].SecurityRadiusID;
            xml.wirelessProfile3SecurityRadiusPassword = wirelessTabContent[2].SecurityRadiusPassword;

            xml.wirelessProfile4ProfileName = wirelessTabContent[3].ProfileName;
            xml.wirelessProfile4ProfileID = wirelessTabContent[3].ProfileID;
            xml.wirelessProfile4UseDHCP = (wirelessTabContent[3].UseDHCP)? "Yes" : "No";
            xml.wirelessProfile4IPaddress = wirelessTabContent[3].IPaddress;
            xml.wirelessProfile4SubnetMask = wirelessTabContent[3].SubnetMask;
            xml.wirelessProfile4Gateway = wirelessTabContent[3].Gateway;
            xml.wirelessProfile4DNS1 = wirelessTabContent[3].DNS1;
            xml.wirelessProfile4DNS2 = wirelessTabContent[3].DNS2;
            xml.wirelessProfile4SSID = wirelessTabContent[3].SSID;

            if (CheckEmptyWirelessSettings(3) == false)
            {
                xml.wirelessProfile4SecurityType = "None";
            }
            else
            {
                if( wirelessTabContent[3].SecurityType == "No Security")
                {
                    xml.wirelessProfile4SecurityType = "None";
                }
                else
                {
                    xml.wirelessProfile4SecurityType = wirelessTabContent[3].SecurityType;
                }
            }
            xml.wirelessProfile4SecurityMode = wirelessTabContent[3].SecurityMode;
            xml.wirelessProfile4SecurityKey = wirelessTabContent[3].SecurityKey;

            if (CheckEmptyWirelessSettings(3) == false)
            {
                xml.wirelessProfile4SecurityRadius = "None";
            }
            else
            {
                if( wirelessTabContent[3].SecurityRadius == "No Authentication")
                {
                    xml.wirelessProfile4SecurityRadius = "None";
                }
                else
                {
                    xml.wirelessProfile4SecurityRadius = wirelessTabContent[3].SecurityRadius;
                }
            }
            xml.wirelessProfile4SecurityRadiusID = wirelessTabContent[3].SecurityRadiusID;
            xml.wirelessProfile4SecurityRadiusPassword = wirelessTabContent[3].SecurityRadiusPassword;

            // Wired profiles carry only addressing fields: no SSID and no security settings.
            xml.wiredProfile1ProfileName = wiredTabContent[0].ProfileName;
            xml.wiredProfile1ProfileID = wiredTabContent[0].ProfileID;
            xml.wiredProfile1UseDHCP = (wiredTabContent[0].UseDHCP)? "Yes" : "No";
            xml.wiredProfile1IPaddress = wiredTabContent[0].IPaddress;
            xml.wiredProfile1SubnetMask = wiredTabContent[0].SubnetMask;
            xml.wiredProfile1Gateway = wiredTabContent[0].Gateway;
            xml.wiredProfile1DNS1 = wiredTabContent[0].DNS1;
            xml.wiredProfile1DNS2 = wiredTabContent[0].DNS2;

            xml.wiredProfile2ProfileName = wiredTabContent[1].ProfileName;
            xml.wiredProfile2ProfileID = wiredTabContent[1].ProfileID;
            xml.wiredProfile2UseDHCP = (wiredTabContent[1].UseDHCP)? "Yes" : "No";
            xml.wiredProfile2IPaddress = wiredTabContent[1].IPaddress;
            xml.wiredProfile2SubnetMask = wiredTabContent[1].SubnetMask;
            xml.wiredProfile2Gateway = wiredTabContent[1].Gateway;
            xml.wiredProfile2DNS1 = wiredTabContent[1].DNS1;
            xml.wiredProfile2DNS2 = wiredTabContent[1].DNS2;
            // Versions other than "3" and "4" leave every time-zone, check-in, NTP and display
            // field unset, so the config keeps whatever WriteConfig holds by default.
            if (MustangDevice.currentXmlProtocolVersion.Equals("3", StringComparison.Ordinal) || MustangDevice.currentXmlProtocolVersion.Equals("4", StringComparison.Ordinal))
            {
                // The combo box's selected value is used as the key into the DST table.
                // SelectedValue must be non-null here, or ToString throws.
                xml.timeZoneIndex = cmboTimeZone.SelectedValue.ToString();
                DataTable dst = TimeZoneInfo.GetDstTimeZoneInformation();
                // Sets the primary key so that Rows.Find can look up a row by time-zone index. If
                // no row matches, dr is null and the reads below throw.
                dst.PrimaryKey = new DataColumn[] { dst.Columns["TimeZoneIndex"] };
                DataRow dr = dst.Rows.Find(xml.timeZoneIndex);
                xml.dstStartMonth = dr["DstStartMonth"].ToString();
                xml.dstStartWeek = dr["DstStartWeek"].ToString();
                xml.dstStartDay = dr["DstStartDay"].ToString();
                xml.dstStartHour = dr["DstStartHour"].ToString();
                // The table stores the shift in seconds, and the device gets signed minutes. For
                // example, 3600 becomes "+60", -3600 becomes "-60", and 0 becomes "0" with no
                // sign.
                xml.dstStartChangeAmountMinutes = (Convert.ToInt32(dr["DstStartChangeAmountSeconds"]) / 60).ToString("+0;-0;0");
                xml.dstEndMonth = dr["DstEndMonth"].ToString();
                xml.dstEndWeek = dr["DstEndWeek"].ToString();
                xml.dstEndDay = dr["DstEndDay"].ToString();
                xml.dstEndHour = dr["DstEndHour"].ToString();
                xml.dstEndChangeAmountMinutes = (Convert.ToInt32(dr["DstEndChangeAmountSeconds"]) / 60).ToString("+0;-0;0");
                int gmtOffsetMinutes, gmtOffsetHours;
                // Builds a "+HH:MM" offset. Integer division truncates toward zero, so the hours
                // keep the sign and Math.Abs removes it from the minutes. For example, 19800 s
                // gives 330 min, "+05:30", and -12600 s gives -210 min, -3 h, "-03:30".
                gmtOffsetMinutes = Convert.ToInt32(dr["GMTOffsetSeconds"]) / 60;
                gmtOffsetHours = gmtOffsetMinutes / 60;
                xml.gmtOffset = gmtOffsetHours.ToString("+00;-00")+":"+Math.Abs(gmtOffsetMinutes % 60).ToString("00");
                // Only the schedule option sends explicit times. Every-third-day and daily both
                // blank all six times and differ only in the interval value. If no radio button is
                // checked, none of these fields is set.
                if (radioButtonSchedule.IsChecked == true)
                {
                    xml.dailyCheckInInterval = "1";
                    xml.checkInTime1 = textBoxCheckInTime1.Text;
                    xml.checkInTime2 = textBoxCheckInTime2.Text;
                    xml.checkInTime3 = textBoxCheckInTime3.Text;
                    xml.checkInTime4 = textBoxCheckInTime4.Text;
                    xml.checkInTime5 = textBoxCheckInTime5.Text;
                    xml.checkInTime6 = textBoxCheckInTime6.Text;
                }
                else if (radioButtonEvery3rdDay.IsChecked == true)
                {
                    xml.dailyCheckInInterval = "3";
                    xml.checkInTime1 = "";
                    xml.checkInTime2 = "";
                    xml.checkInTime3 = "";
                    xml.checkInTime4 = "";
                    xml.checkInTime5 = "";
                    xml.checkInTime6 = "";
                }
                else if (radioButtonDaily.IsChecked == true)
                {
                    xml.dailyCheckInInterval = "1";
                    xml.checkInTime1 = "";
                    xml.checkInTime2 = "";
                    xml.checkInTime3 = "";
                    xml.checkInTime4 = "";
                    xml.checkInTime5 = "";
                    xml.checkInTime6 = "";
                }
                xml.ntpServer1 = textBoxNtpServer1Url.Text;
                xml.ntpServer2 = textBoxNtpServer2Url.Text;
                xml.ntpServer3 = textBoxNtpServer3Url.Text;
                // A tri-state check box in the null state counts as unchecked.
                xml.checkBoxNtpServerTimeOnlyIsChecked = (checkBoxNtpServerTimeOnly.IsChecked ?? false);
                // Display settings (LED level, buzzer, clock and date formats) are skipped for the
                // ClockBridge family and sent for every other family, including Unknown.
                if (MustangDevice.Family.ClockBridge != MustangDevice.currentMustangFamily)
                {
                    // A missing LED level selection is sent as an empty string instead of
                    // throwing.
                    xml.brightness = (comboBoxLedLevel.SelectedValue ?? "").ToString();
                    xml.pmDecimalPoint = (checkBoxSHowPmIndication.IsChecked == true) ? "enabled" : "disabled";
                    xml.buzzer = (checkBoxEnableBuzzer.IsChecked == true) ? "enabled" : "disabled";
                    xml.twentyFourHourMode = (radioButton24Hr.IsChecked == true) ? "enabled" : "disabled";
                    xml.dateFormat = (radioButtonMdy.IsChecked == true) ? "MDY" : "DMY";
                    xml.timeDateMode = (checkBoxDisplayDateAndTime.IsChecked == true) ? "enabled" : "disabled";
                    xml.timeDateRate = textBoxTimeDisplayPeriod.Text;
                    xml.displayDayOfTheWeek = (checkBoxShowDayOfWeek.IsChecked == true) ? "enabled" : "disabled";
                }
            }
            return xml;
        }

        // The following method implements a simple delay (with interval as the delay time in milliseconds)
        private static void Wait(int interval)
        {
            // The sleep runs on a worker thread through ExecuteWait, so the UI thread is not
            // blocked during the delay.
            ExecuteWait(
                () =>
                {
                    Thread.Sleep(interval);
                }
            );
        }

        /// <summary>
        /// Runs action asynchronously and keeps the caller's dispatcher processing messages until
        /// it finishes. This is how the UI stays responsive during Wait while WriteToDevice still
        /// runs top to bottom on the UI thread. Because the frame pumps messages, other UI events
        /// can run while it waits.
        /// </summary>
        public static void ExecuteWait(Action action)
        {
            DispatcherFrame waitFrame = new DispatcherFrame();
            // Starts the action on a thread-pool thread through delegate BeginInvoke. The
            // completion callback clears Continue, and that is what lets PushFrame return.
            IAsyncResult asyncResult = action.BeginInvoke(
                (dummy) =>
                {
                    waitFrame.Continue = false;
                }
            , null);
            // Blocks in a nested message loop until the callback above sets Continue to false.
            Dispatcher.PushFrame(waitFrame);
            // EndInvoke completes the async call and rethrows on this thread any exception that
            // the action raised.
            action.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Selects the security-type combo entry whose text equals s and then applies the matching
        /// option presets. With no match, index 0 is selected and presetAPsecurityOptions is not
        /// called.
        /// </summary>
        private void presetSecurityType(string s)
        {
            // Setting the selection of the Security Type combo box by value does not work when the box is not in the window,
            // so we must, instead, find it manually...
            for (int i = 0; i <= comboBoxWirelessSecurityType.Items.Count-1; i++)
            {
                // The comparison is exact and case-sensitive against each item's displayed
                // content. Every item is expected to be a ComboBoxItem, or the cast throws.
                if (s == ((ComboBoxItem)comboBoxWirelessSecurityType.Items[i]).Content.ToString())
                {
                    comboBoxWirelessSecurityType.SelectedIndex = i;
                    presetAPsecurityOptions(s);
                    return;
                }
            }
            // If string does not match anything, we select the first Security Type.
            comboBoxWirelessSecurityType.SelectedIndex = 0;
        }

        /// <summary>
        /// Maps a stored security-mode string to one of the two radio buttons. "Shared" and "AES"
        /// select the first, "Open" and "TKIP" select the second, and any other value, including
        /// null, falls back to the first.
        /// </summary>
        private void presetSecurityMode(string s)
        {
            switch (s)
            {
                case "Shared":
                    radioButtonWirelessSecurityMode1.IsChecked = true;
                    break;
                case "Open":
                    radioButtonWirelessSecurityMode2.IsChecked = true;
                    break;
                case "AES":
                    radioButtonWirelessSecurityMode1.IsChecked = true;
                    break;
                case "TKIP":
                    radioButtonWirelessSecurityMode2.IsChecked = true;
                    break;
                default:
                    radioButtonWirelessSecurityMode1.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Same lookup as presetSecurityType, for the RADIUS combo box. A match also calls
        /// presetRadiusOptions; with no match, index 0 is selected and nothing else is preset.
        /// </summary>
        private void presetRadiusType(string s)
        {
            // Setting the selection of the Radius combo box by value does not work when the box is not in the window,
            // so we must, instead, find it manually...
            for (int i = 0; i <= comboBoxWirelessRadius.Items.Count-1; i++)
            {
                if (s == ((ComboBoxItem)comboBoxWirelessRadius.Items[i]).Content.ToString())
                {
                    comboBoxWirelessRadius.SelectedIndex = i;
                    presetRadiusOptions(s);
                    return;
                }
            }
            // If string does not match anything, we select the first Radius.
            comboBoxWirelessRadius.SelectedIndex = 0;
        }

        /// <summary>
        /// Queries the device on comPort for its identity and protocol version. It returns true
        /// only when the reply is reassembled and parsed successfully, and in that case it updates
        /// MustangDevice and the device fields on every tab. Transport failures are retried once,
        /// but a reply that arrives and fails to parse returns false straight away.
        /// </summary>
        private bool GetBasicsFromDevice(string comPort)
        {
            string message = "";
            // Two attempts. Each one opens, sends, reads and closes the port itself, so a failure
            // at any step moves cleanly to the next attempt.
            for (int i = 0; i < 2; i++)
            {
                int timesDataReadReady = 0;
                bool messageReady = false;
                message = "";
                try
                {
                    COMPort.OpenSerialPort(comPort);
                }
                catch
                {
                    continue;
                }
                //
                // 'U' + sizeof(Typecode.QueryBasics)
                //
                string data = NullL2Transport.NullL2TransportLayer(NullL2TransportTypeCodes.UnsegmentedTypeCode, 0, 7L.ToHex() + 'U');
                // The query frame is built with the unsegmented type code and carries a
                // one-character message, 'U', behind a length prefix of 7, which is the same
                // length-prefix layout WriteToDevice uses.
                try
                {
                    COMPort.SendSerialPort(data);
                }
                catch
                {
                    COMPort.CloseSerialPort();
                    continue;
                }
                //
                // Get first packet:
                //
                while (!messageReady && timesDataReadReady < 4)
                {
                    try
                    {
                        message += COMPort.ReadSerialPort();
                        // Caps the receive buffer at 500 characters. A longer run without an
                        // acknowledgement is cleared and counted as a timeout, so a stream of
                        // stray data cannot keep the loop running.
                        if (500 < message.Length)
                        {
                            message = "";
                            throw new System.TimeoutException();
                        }
                        // As in WriteToDevice, the acknowledgement must be the first character
                        // buffered. Only that character is removed, and the rest is kept for frame
                        // parsing.
                        messageReady = (message.Length >= 1) && (message.ElementAt(0).Equals('|'));
                        if (messageReady)
                        {
                            message = message.Substring(1);
                        }
                    }
                    catch (System.TimeoutException)
                    {
                        timesDataReadReady ++;
                    }
                }
                if (messageReady)
                {
                    bool allPacketsReceived = false;
                    string receivedMsg = "";
                    int timesReceived = 0;
                    // As in WriteToDevice, this loop ends after the first inner wait that does not
                    // complete a frame.
                    while (!allPacketsReceived && timesReceived * 4 < 4)
                    {
                        timesDataReadReady = 0;
                        // Checks the buffer before reading more, so a frame that arrived together
                        // with the acknowledgement is handled without waiting.
                        messageReady = !NullL2Transport.ValidateNullL2TransportLayer(message);
                        while (!messageReady && timesDataReadReady < 4)
                        {
                            try
                            {
                                message += COMPort.ReadSerialPort();
                                if (500 < message.Length)
                                {
                                    message = "";
                                    throw new System.TimeoutException();
                                }
                                messageReady = !NullL2Transport.ValidateNullL2TransportLayer(message);
                            }
                            catch (System.TimeoutException)
                            {
                                timesDataReadReady ++;
                            }
                        }
                        if (messageReady)
                        {
                            // Acknowledges each frame with one byte, so the device continues with
                            // its next frame.
                            COMPort.SendSerialPort(Encoding.ASCII.GetString(new byte[] { 124 }));
                            // Appends this frame's fixed-size payload and keeps any bytes past
                            // frameLength as the start of the next frame.
                            receivedMsg += message.Substring(NullL2Transport.headerLength, NullL2Transport.payloadLength);
                            if (message.Length > NullL2Transport.frameLength)
                            {
                                message = message.Substring(NullL2Transport.frameLength);
                            }
                            else
                            {
                                message = "";
                            }
                            // The reply is complete once its type character at index 6 is 'U',
                            // echoing the query, and the declared length has been reached.
                            allPacketsReceived = ((receivedMsg.ElementAt(6).Equals('U')) && (receivedMsg.Length >= receivedMsg.Substring(0, 6).FromHex()));
                            if (allPacketsReceived)
                            {
                                receivedMsg = receivedMsg.Substring(0, (int)receivedMsg.Substring(0, 6).FromHex());
                            }
                        }
                        else
                        {
                            timesReceived ++;
                        }
                    }
                    // The port is closed as soon as reading ends, whether or not the reply was
                    // complete. Errors during close are ignored.
                    try
                    {
                        COMPort.CloseSerialPort();
                    }
                    catch { }
                    if (allPacketsReceived)
                    {
                        textBoxCommunicationLog.Text += "Device data was:\n" + receivedMsg + "\n";
                        // Skips the six-character length and the type character, leaving only the
                        // XML body.
                        string xmlString = receivedMsg.Substring(7);
                        Connect connParser = new Connect();
                        XmlParseResultType connectParseResult = connParser.ParseConnectAckXML(xmlString);
                        // The family is reset before parsing, so every parse failure leaves it as
                        // Unknown instead of keeping a previous device's value.
                        MustangDevice.currentMustangFamily = MustangDevice.Family.Unknown;
                        switch (connectParseResult)
                        {
                            //
                            // Success:
                            //
                            case XmlParseResultType.Success:
                                textBoxCommunicationLog.Text += "Device data shown above was parsed without error.\n";
                                // Both the current and the consistency-check version are set from
                                // this reply. WriteToDevice and CreateWriteConfigFromScreen later
                                // branch on the current version.
                                MustangDevice.currentXmlProtocolVersion = connParser.protocolVersion;
                                MustangDevice.consistencyCheckXmlProtocolVersion = connParser.protocolVersion;
                                MustangDevice.currentMustangFamily = DetectMustangFamily(connParser.protocolVersion, connParser.type);
                                // Populate the text box for the Device Name
                                textBoxDeviceName.Text = connParser.name;
                                // Device tab info
                                guiModel1.Content = MustangFamilyToModel(MustangDevice.currentMustangFamily, connParser.type);
                                // The same identity values are copied into the matching labels on
                                // the device, wireless and wired tabs, so changes to one tab's
                                // fields usually need the same change on the other two.
                                guiMacAddress1.Content = Window6.FormatMacAddress(connParser.macAddress);
                                guiSensorFwVersion1.Content = connParser.firmwareVersion;
                                guiClockFwVersion1.Content = connParser.firmwareVersion;
                                guiComFwVersion1.Content = connParser.comVersion;
                                guiRadioFw1.Content = connParser.radioVersion;
                                guiHardwareVersion1.Content = connParser.hardwareVersion;
                                // The regulatory-domain label is shown only when the device
                                // reported a non-empty value.
                                labelRegulatoryDomain1.Visibility = ((connParser.regulatoryDomain.Length > 0) ? Visibility.Visible : Visibility.Hidden);
                                guiRegulatoryDomain1.Content = connParser.regulatoryDomain;
                                guiNuvotonPartNumber1.Content = connParser.partNumber;
                                guiNuvotonSerialNumber1.Content = connParser.serialNumber;
                                // SetEnableCheckBoxShowDayOfWeek receives the check box's current
                                // enabled state along with the type and family.
                                checkBoxShowDayOfWeek.IsEnabled = SetEnableCheckBoxShowDayOfWeek(checkBoxShowDayOfWeek.IsEnabled, connParser.type, MustangDevice.currentMustangFamily);
                                // Wireless tab info
                                guiModel2.Content = MustangFamilyToModel(MustangDevice.currentMustangFamily, connParser.type);
                                guiMacAddress2.Content = Window6.FormatMacAddress(connParser.macAddress);
                                guiSensorFwVersion2.Content = connParser.firmwareVersion;
                                guiClockFwVersion2.Content = connParser.firmwareVersion;
                                guiComFwVersion2.Content = connParser.comVersion;
                                guiRadioFw2.Content = connParser.radioVersion;
                                guiHardwareVersion2.Content = connParser.hardwareVersion;
                                labelRegulatoryDomain2.Visibility = ((connParser.regulatoryDomain.Length > 0) ? Visibility.Visible : Visibility.Hidden);
                                guiRegulatoryDomain2.Content = connParser.regulatoryDomain;
                                guiNuvotonPartNumber2.Content = connParser.partNumber;
                                guiNuvotonSerialNumber2.Content = connParser.serialNumber;
                                // Wired tab info
                                guiModel3.Content = MustangFamilyToModel(MustangDevice.currentMustangFamily, connParser.type);
                                guiMacAddress3.Content = Window6.FormatMacAddress(connParser.macAddress);
                                guiSensorFwVersion3.Content = connParser.firmwareVersion;
                                guiClockFwVersion3.Content = connParser.firmwareVersion;
                                guiComFwVersion3.Content = connParser.comVersion;
                                guiRadioFw3.Content = connParser.radioVersion;
                                guiHardwareVersion3.Content = connParser.hardwareVersion;
                                labelRegulatoryDomain3.Visibility = ((connParser.regulatoryDomain.Length > 0) ? Visibility.Visible : Visibility.Hidden);
                                guiRegulatoryDomain3.Content = connParser.regulatoryDomain;
                                guiNuvotonPartNumber3.Content = connParser.partNumber;
                                guiNuvotonSerialNumber3.Content = connParser.serialNumber;
                                //
                                // Backwards compatibility checker:
                                //
                                BackwardsCompatibilityCheck();
                                // Returns before the close further down; the port was already
                                // closed above.
                                return true;
                            //
                            // Error_MalformedXml:
                            //
                            case XmlParseResultType.Error_MalformedXml:
                                // A reply that arrives but does not parse returns false at once.
                                // It is not retried on the second attempt.
                                textBoxCommunicationLog.Text += "Device data shown above could not be parsed because it is MALFORMED.\n";
                                return false;
                            //
                            // Error_Unspecified:
                            //
                            case XmlParseResultType.Error_Unspecified:
                                textBoxCommunicationLog.Text += "Device data shown above could not be parsed due to an unspecified ERROR.\n";
                                return false;
                            //
                            // Error_WrongMessageType:
                            //
                            case XmlParseResultType.Error_WrongMessageType:
                                textBoxCommunicationLog.Text += "Device data shown above could not be parsed because its Message Type is INCORRECT.\n";
                                return false;
                            //
                            // Error_WrongProtocolVersion:
                            //
                            case XmlParseResultType.Error_WrongProtocolVersion:
                                textBoxCommunicationLog.Text += "Device data shown above could not be parsed because its Protocol Version is INCORRECT.\n";
                                return false;
                            // Any result not listed above is reported the same way as
                            // Error_Unspecified.
                            default:
                                textBoxCommunicationLog.Text += "Device data shown above could not be parsed due to an unspecified ERROR.\n";
                                return false;
                        }
                    }
                }
                // Reached when this attempt got no acknowledgement or no complete reply. The port
                // is closed, with errors ignored, before the next attempt.
                try
                {
                    COMPort.CloseSerialPort();
                }
                catch { }
            }
            // Reached only when both attempts failed at the transport level. Parse failures return
            // earlier with their own log messages.
            textBoxCommunicationLog.Text += "Unknown device on " + comPort + " provided an unintelligible response (or no response).\n";
            return false;
        }
    }
}
