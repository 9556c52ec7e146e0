using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace LordaTra
{
    public partial class Window1 : Window, INotifyPropertyChanged
    {
        #region device connection

        /// <summary>
        /// The twin of Window6's ConnectIfNeeded: when no port is active, scans the COM ports for
        /// a device. Returns true when a device is connected.
        /// </summary>
        internal bool ConnectIfNeeded()
        {
            MustangDevice.ReportMethodEntry();
            if (COMPort.activeComPort.Length == 0)
            {
                GUIstatusBar.Content = "Connecting...";
                Wait(100);
                FindDeviceAndCOMport();
                if (COMPort.activeComPort.Length == 0)
                {
                    textBoxCommunicationLog.Text += "No device was found on any port of this computer.\n";
                    GUIstatusBar.Content = "Not connected.";
                    MessageBox.Show("No device was found.  Check that the device is plugged in, and try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
                NowConnected();
            }
            return true;
        }

        /// <summary>
        /// The twin of Window6's FindDeviceAndCOMport, using this window's GetBasicsFromDevice,
        /// which also fills the device information on the three tabs.
        /// </summary>
        private void FindDeviceAndCOMport()
        {
            // No COM port yet
            COMPort.activeComPort = "";

            // Gather COM ports.
            List<string> ports = new List<string>(SerialPort.GetPortNames());
            if (ports.Count != 0)
            {
                textBoxCommunicationLog.Text += "Found port(s) " + string.Join(" ", ports) + " on this computer...\n";
            }

            // Put the previous port first, so it's favored in a scan.
            if (ports.Remove(COMPort.previousComPort))
            {
                ports.Insert(0, COMPort.previousComPort);
            }

            foreach (string s in ports)
            {
                textBoxCommunicationLog.Text += "Looking for a device on " + s + "...\n";
                if (GetBasicsFromDevice(s))
                {
                    COMPort.activeComPort = s;
                    COMPort.previousComPort = s;
                    break;
                }
            }
        }

        private void DisconnectFromDevice()
        {
            MustangDevice.ReportMethodEntry();
            COMPort.CloseSerialPort();
            COMPort.activeComPort = "";
        }

        /// <summary>
        /// Shows the window as connected. Also called through AppEvents.SignalAppConnect when
        /// Window6 has connected a device.
        /// </summary>
        internal void NowConnected()
        {
            MustangDevice.ReportMethodEntry();
            connected = true;
            // Window6's connection sets only the current version and family.
            MustangDevice.consistencyCheckXmlProtocolVersion = MustangDevice.currentXmlProtocolVersion;
            BackwardsCompatibilityCheck();
            textBoxCommunicationLog.Text += "Connected to the device on " + COMPort.activeComPort + ".\n";
            GUIstatusBar.Content = "Connected on " + COMPort.activeComPort + ".";
            EnableDeviceCommands(true);
        }

        /// <summary>
        /// Shows the window as disconnected. The callers set connected and the status bar.
        /// </summary>
        private void NowDisconnected()
        {
            MustangDevice.ReportMethodEntry();
            EnableDeviceCommands(false);
        }

        /// <summary>
        /// Enables or disables the commands that need a connected device, and shows or hides the
        /// device statistics.
        /// </summary>
        private void EnableDeviceCommands(bool isConnected)
        {
            // The Test command is kept in toolbarMenuStatus as well, so that leaving the RADIUS
            // certificate tab (RestoreToolbarMenuStatus) brings back the right state. While that
            // tab has the toolbar locked, the controls themselves are left alone.
            toolbarMenuStatus.Test = isConnected;
            if (!tabRadiusCertificate.IsSelected)
            {
                toolbarButtonTestServer.IsEnabled = isConnected;
                menuItemTestServer.IsEnabled = isConnected;
            }
            // These buttons send to COMPort.activeComPort without connecting first.
            buttonWriteCertificate.IsEnabled = isConnected && (0 < radiusCaCertificateFileName.Length) && (0 < radiusClientCertificateFileName.Length) && (0 < radiusClientPrivateKeyFileName.Length);
            ConfigureFirmwareUpgradeGui(MustangDevice.currentMustangFamily, isConnected);
            // The firmware types were rebuilt for the device, so a file is chosen again (which
            // enables buttonUpgradeFirmware when connected).
            comboBoxFirmwareType_DropDownClosed(this, EventArgs.Empty);
            Visibility statsVisibility = isConnected ? Visibility.Visible : Visibility.Hidden;
            gridDeviceStats1.Visibility = statsVisibility;
            gridDeviceStats2.Visibility = statsVisibility;
            gridDeviceStats3.Visibility = statsVisibility;
        }

        /// <summary>
        /// Sends one request (type character + body) to the device on COMPort.activeComPort and
        /// collects its reply. Returns the whole reply (length + type character + body) when its
        /// type character is ackType or nakType, otherwise "" (no acknowledgement, no reply, or a
        /// serial error).
        /// </summary>
        internal string SendAndReceive(string typeAndBody, char ackType, char nakType)
        {
            MustangDevice.ReportMethodEntry();
            // The length prefix counts the 6 length characters themselves.
            string content = (6 + typeAndBody.Length).ToHex() + typeAndBody;
            List<string> packetArray = NullL2Transport.CreatePackets(content);
            COMPort.OpenSerialPort(COMPort.activeComPort);
            try
            {
                string resonse = "";
                int timesDataReadReady = 0;
                foreach (string data in packetArray)
                {
                    COMPort.SendSerialPort(data);
                    Wait(10);
                    bool ackReady = false;
                    timesDataReadReady = 0;
                    while ((!ackReady) && (timesDataReadReady < 4))
                    {
                        try
                        {
                            resonse += COMPort.ReadSerialPort();
                            // Each packet is acked with a leading '|'; text after it is already the reply.
                            ackReady = (resonse.Length >= 1) && (resonse.ElementAt(0).Equals('|'));
                            if (ackReady)
                            {
                                resonse = resonse.Substring(1);
                            }
                        }
                        catch (System.TimeoutException)
                        {
                            timesDataReadReady ++;
                        }
                    }
                    if (!ackReady)
                    {
                        COMPort.CloseSerialPort();
                        return "";
                    }
                }
                bool replyReceived = false;
                string message = "";
                int timesReceived = 0;
                bool messageReady = false;
                while (!replyReceived && timesReceived * 4 < 4)
                {
                    timesDataReadReady = 0;
                    messageReady = !NullL2Transport.ValidateNullL2TransportLayer(resonse);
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
                        // Ack the packet with '|' so the device sends the next one.
                        COMPort.SendSerialPort(Encoding.ASCII.GetString(new byte[] { 124 }));
                        message += resonse.Substring(NullL2Transport.headerLength, NullL2Transport.payloadLength);
                        if (resonse.Length > NullL2Transport.frameLength)
                        {
                            resonse = resonse.Substring(NullL2Transport.frameLength);
                        }
                        else
                        {
                            resonse = "";
                        }
                        replyReceived = (message.ElementAt(6).Equals(ackType) || message.ElementAt(6).Equals(nakType)) && (message.Length >= message.Substring(0, 6).FromHex());
                        if (replyReceived)
                        {
                            // Trim to the declared length so padding from the last packet is dropped.
                            message = message.Substring(0, (int)message.Substring(0, 6).FromHex());
                        }
                    }
                    else
                    {
                        timesReceived ++;
                    }
                }
                COMPort.CloseSerialPort();
                return replyReceived ? message : "";
            }
            catch (Exception)
            {
                // A serial error other than a timeout (e.g. the device is unplugged) counts as no reply.
                COMPort.CloseSerialPort();
                return "";
            }
        }

        #endregion

        #region toolbar and menu device commands

        private void Button_Toolbar_Connect_Click(object sender, RoutedEventArgs e)
        {
            MustangDevice.ReportMethodEntry();
            if (connected)
            {
                textBoxCommunicationLog.Text += "Disconnecting...\n";
                DisconnectFromDevice();
                GUIstatusBar.Content = "Not connected.";
                connected = false;
                NowDisconnected();
            }
            else
            {
                ConnectIfNeeded();
            }
        }

        private void Button_Toolbar_ReadConfiguration_Click(object sender, RoutedEventArgs e)
        {
            MustangDevice.ReportMethodEntry();
            textBoxCommunicationLog.Text += "Checking to see if device is currently connected...\n";
            if (!ConnectIfNeeded()) { return; }
            textBoxCommunicationLog.Text += "Read Configuration button pressed.  Waiting for the device to send its configuration...\n";

            awaitingResultsPopup.IsOpen = true;
            Cursor tempCursor = gridWholeWindow.Cursor;
            gridWholeWindow.Cursor = Cursors.Wait;
            gridWholeWindow.IsEnabled = false;
            Wait(10);

            string reply = SendAndReceive(((char)SensorMessageCodes.ReadConfig).ToString(), (char)SensorMessageCodes.ReadConfig, (char)SensorMessageCodes.ReadConfigNack);

            awaitingResultsPopup.IsOpen = false;
            gridWholeWindow.IsEnabled = true;
            gridWholeWindow.Cursor = tempCursor;

            if (reply.Length == 0)
            {
                textBoxCommunicationLog.Text += "Device data cannot be read, because the device did not respond, or responded with unintelligible data.\n";
                GUIstatusBar.Content = "Device failed to respond.";
                MessageBox.Show("Device data cannot be read, because the device did not respond, or responded with unintelligible data.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            textBoxCommunicationLog.Text += "Device data was:\n" + reply + "\n";
            if (!reply.ElementAt(6).Equals((char)SensorMessageCodes.ReadConfig))
            {
                textBoxCommunicationLog.Text += "The device reported that reading its configuration FAILED.\n";
                GUIstatusBar.Content = "Read configuration failed.";
                MessageBox.Show("The device reported that reading its configuration FAILED.", "Status", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // Skip the 6 length characters and the type character to leave only the XML.
            ReadConfig readConfig = new ReadConfig();
            switch (readConfig.ParseReadConfigAckXML(reply.Substring(7)))
            {
                case XmlParseResultType.Success:
                    textBoxCommunicationLog.Text += "Device data shown above was parsed without error.\n";
                    ShowConfiguration(readConfig);
                    HandleViewable("");
                    ManageDeviceConfigurationTabs(MustangDevice.currentXmlProtocolVersion);
                    GUIstatusBar.Content = "Configuration read OK.";
                    break;
                case XmlParseResultType.Error_MalformedXml:
                    textBoxCommunicationLog.Text += "Device data shown above could not be parsed because it is MALFORMED.\n";
                    GUIstatusBar.Content = "Read configuration failed: malformed data.";
                    break;
                case XmlParseResultType.Error_WrongMessageType:
                    textBoxCommunicationLog.Text += "Device data shown above could not be parsed because its Message Type is INCORRECT.\n";
                    GUIstatusBar.Content = "Read configuration failed: wrong message type.";
                    break;
                case XmlParseResultType.Error_WrongProtocolVersion:
                    textBoxCommunicationLog.Text += "Device data shown above could not be parsed because its Protocol Version is INCORRECT.\n";
                    GUIstatusBar.Content = "Read configuration failed: wrong protocol version.";
                    break;
                case XmlParseResultType.Error_MismatchedProtocolVersion:
                    textBoxCommunicationLog.Text += "Device data shown above could not be parsed because its Protocol Version does not MATCH the one the device reported when connecting.\n";
                    GUIstatusBar.Content = "Read configuration failed: mismatched protocol version.";
                    break;
                default:
                    textBoxCommunicationLog.Text += "Device data shown above could not be parsed due to an unspecified ERROR.\n";
                    GUIstatusBar.Content = "Read configuration failed.";
                    break;
            }
        }

        private void Button_Toolbar_WriteConfiguration_Click(object sender, RoutedEventArgs e)
        {
            MustangDevice.ReportMethodEntry();
            WriteToDevice();
        }

        private void Button_Toolbar_TestServer_Click(object sender, RoutedEventArgs e)
        {
            MustangDevice.ReportMethodEntry();
            if (ConnectIfNeeded())
            {
                TestServer();
            }
        }

        /// <summary>
        /// The Load File tab's Write button. Open filled the stored profiles and the screen from
        /// the loaded file, even when it is not viewable, so WriteToDevice writes that
        /// configuration.
        /// </summary>
        private void buttonWriteLoadedFile_Click(object sender, RoutedEventArgs e)
        {
            MustangDevice.ReportMethodEntry();
            textBoxCommunicationLog.Text += "Write button pressed.  Writing the loaded file '" + tblabelPWGfile.Text + "' to the device...\n";
            WriteToDevice();
        }

        #endregion

        #region firmware and certificate files

        /// <summary>
        /// Lets the user pick the firmware file, in the same way as the certificate pickers.
        /// buttonUpgradeFirmware is enabled only when a device is connected.
        /// </summary>
        private void button_OpenFirmwareFile_Click(object sender, RoutedEventArgs e)
        {
            this.Opacity = 0.90;
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            if (lastOpenedFirmwareUpgradeFileLocation.Length == 0)
            {
                dialog.InitialDirectory = "c:\\Fenteria Wireless";
            }
            else
            {
                dialog.InitialDirectory = lastOpenedFirmwareUpgradeFileLocation;
            }
            dialog.Filter = "Fenteria Wireless Firmware|*.bin;*.hex|All Files|*.*";
            if (dialog.ShowDialog() == true)
            {
                upgradeFirmwareFileName = dialog.FileName;
                tblabelFirmwareFile.Text = System.IO.Path.GetFileName(upgradeFirmwareFileName);
                tblabelFirmwareFile.ToolTip = upgradeFirmwareFileName;
                lastOpenedFirmwareUpgradeFileLocation = upgradeFirmwareFileName.Substring(0, upgradeFirmwareFileName.LastIndexOf("\\"));
                buttonUpgradeFirmware.IsEnabled = connected;
            }
            this.Opacity = 1.0;
        }

        /// <summary>
        /// Returns true when the file is not a DER-encoded X.509 certificate (PEM text, PKCS#7 and
        /// PKCS#12 files are refused).
        /// </summary>
        private bool ValidateDERcertificate(string path)
        {
            try
            {
                byte[] der = File.ReadAllBytes(path);
                int pos = 0, length;
                // One SEQUENCE covering the whole file.
                if ((ReadDerHeader(der, ref pos, out length) != 0x30) || (pos + length != der.Length))
                {
                    return true;
                }
                if (X509Certificate2.GetCertContentType(der) != X509ContentType.Cert)
                {
                    return true;
                }
                // Throws when the certificate cannot be parsed.
                new X509Certificate2(der);
                return false;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Returns true when the file is not a DER-encoded private key: a SEQUENCE covering the
        /// whole file whose first element is an INTEGER (version 0 or 1) and whose second is an INTEGER
        /// (PKCS#1 RSA key), a SEQUENCE (PKCS#8 algorithm) or an OCTET STRING (SEC1 EC key).
        /// </summary>
        private bool ValidateDERprivateKey(string path)
        {
            try
            {
                byte[] der = File.ReadAllBytes(path);
                int pos = 0, length;
                if ((ReadDerHeader(der, ref pos, out length) != 0x30) || (pos + length != der.Length))
                {
                    return true;
                }
                // The version of every key form is 0 or 1 (a PKCS#12 file, shaped alike, has 3).
                if ((ReadDerHeader(der, ref pos, out length) != 0x02) || (length != 1) || (der[pos] > 1))
                {
                    return true;
                }
                pos += length;
                byte second = ReadDerHeader(der, ref pos, out length);
                return !((second == 0x02) || (second == 0x30) || (second == 0x04));
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Reads the DER tag and definite length at pos, leaves pos at the contents and returns the
        /// tag. Throws when the length is not a definite DER length that fits in the data.
        /// </summary>
        private static byte ReadDerHeader(byte[] der, ref int pos, out int length)
        {
            byte tag = der[pos++];
            length = der[pos++];
            if (length > 0x7F)
            {
                int count = length & 0x7F;
                if ((count == 0) || (count > 3))
                {
                    throw new FormatException("Not a definite DER length.");
                }
                length = 0;
                for (int i = 0; i < count; i++)
                {
                    length = (length << 8) | der[pos++];
                }
            }
            if (length > der.Length - pos)
            {
                throw new FormatException("DER length runs past the end of the data.");
            }
            return tag;
        }

        #endregion
    }
}
