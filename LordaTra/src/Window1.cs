/*
 * Handles part of the device configuration window. It pushes RADIUS certificate and key files to a
 * device over the serial port, and switches the window between AMP mode and the profile-managed
 * mode. It also keeps the toolbar, menus, firmware-upgrade list and clock-setting controls in step
 * with the current device family and state. The certificate upload builds one length-prefixed
 * message, splits it into transport packets, waits for a '|' after each packet, then reassembles
 * the device's reply frame by frame. Mode switching sets operatingMode first, because
 * MapWirelessNumber and MapWiredNumber read it to turn a combo box index into a profile slot. The
 * log text box is shared through the static MustangDevice.communicationLog, which its Initialized
 * handler sets.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;
using System.Security.AccessControl;
using System.Security.Principal;
using LordaTra.Properties;
using System.Collections.Generic;
using Microsoft.Win32;



namespace LordaTra
{
    public partial class Window1 : Window, INotifyPropertyChanged
    {

        //*   This function sets the startup state of the toolbar buttons and menu items
        private void RestoreToolbarMenuStatus()
        {
            // Each toolbar button and its matching menu item take the same flag from
            // toolbarMenuStatus, so the two cannot disagree after this runs. Privileged mode has
            // only a menu item. Flags set earlier, such as Print by HandleViewable, are what this
            // restores.
            MustangDevice.ReportMethodEntry();

            toolbarButtonConnect.IsEnabled = toolbarMenuStatus.Connect;
            menuItemConnect.IsEnabled = toolbarMenuStatus.Connect;

            toolbarButtonNewSensor.IsEnabled = toolbarMenuStatus.NewSensor;
            menuItemNewSensor.IsEnabled = toolbarMenuStatus.NewSensor;

            toolbarButtonNewAnalogClock.IsEnabled = toolbarMenuStatus.NewAnalogClock;
            menuItemNewAnalogClock.IsEnabled = toolbarMenuStatus.NewAnalogClock;

            toolbarButtonNewLedClock.IsEnabled = toolbarMenuStatus.NewLedClock;
            menuItemNewLedClock.IsEnabled = toolbarMenuStatus.NewLedClock;


            toolbarButtonNewLcdClock.IsEnabled = toolbarMenuStatus.NewLcdClock;
            menuItemNewLcdClock.IsEnabled = toolbarMenuStatus.NewLcdClock;

            toolbarButtonOpen.IsEnabled = toolbarMenuStatus.Open;
            menuItemOpen.IsEnabled = toolbarMenuStatus.Open;

            toolbarButtonPassword.IsEnabled = toolbarMenuStatus.Password;
            menuItemPassword.IsEnabled = toolbarMenuStatus.Password;

            toolbarButtonPrint.IsEnabled = toolbarMenuStatus.Print;
            menuItemPrint.IsEnabled = toolbarMenuStatus.Print;

            toolbarButtonReadConfiguration.IsEnabled = toolbarMenuStatus.Read;
            menuItemReadConfiguration.IsEnabled = toolbarMenuStatus.Read;

            toolbarButtonSave.IsEnabled = toolbarMenuStatus.Save;
            menuItemSave.IsEnabled = toolbarMenuStatus.Save;

            toolbarButtonSaveAs.IsEnabled = toolbarMenuStatus.SaveAs;
            menuItemSaveAs.IsEnabled = toolbarMenuStatus.SaveAs;

            toolbarButtonSiteSurvey.IsEnabled = toolbarMenuStatus.Survey;
            menuItemSiteSurvey.IsEnabled = toolbarMenuStatus.Survey;

            toolbarButtonTestServer.IsEnabled = toolbarMenuStatus.Test;
            menuItemTestServer.IsEnabled = toolbarMenuStatus.Test;

            toolbarButtonWriteConfiguration.IsEnabled = toolbarMenuStatus.Write;
            menuItemWriteConfiguration.IsEnabled = toolbarMenuStatus.Write;

            menuItemPrivilegedMode.IsEnabled = toolbarMenuStatus.Advanced;
        }

        #region command for upgrading firmware
        /// <summary>
        /// Writes the certificates only when ConnectIfNeeded returns true. The other button's
        /// handler below calls WriteCertificates with no connection check at all.
        /// </summary>
        private void buttonWriteCertificate2_Click(object sender, RoutedEventArgs e)
        {
            // Logs the file names before connecting, and WriteCertificates logs them again just
            // before sending.
            textBoxCommunicationLog.Text += "Write EAP-TLS Certificates + Private Key button pressed.  Attempting to send files to the device:\n   '"
                + radiusCaCertificateFileName + "'\n   '" + radiusClientCertificateFileName + "'\n   '" + radiusClientPrivateKeyFileName + "\n";
            if (ConnectIfNeeded())
            {
                WriteCertificates();
            }
        }


        private void buttonWriteCertificate_Click(object sender, RoutedEventArgs e)
        {
            WriteCertificates();
        }


        /// <summary>
        /// Sends the CA certificate, client certificate and client private key to the device as one
        /// message. It reports the device's answer in the log, the status bar and, on failure, a
        /// message box. The port is opened before the try, so an exception while opening reaches
        /// the caller instead of the catch below.
        /// </summary>
        private void WriteCertificates()
        {
            // The FileInfo lengths of the two certificates go into the message header. The key's
            // length is never sent and follows only from the total message length.
            FileInfo cafi = new FileInfo(radiusCaCertificateFileName);
            byte[] caCert = System.IO.File.ReadAllBytes(radiusCaCertificateFileName);
            FileInfo clfi = new FileInfo(radiusClientCertificateFileName);
            byte[] clCert = System.IO.File.ReadAllBytes(radiusClientCertificateFileName);
            byte[] privKey = System.IO.File.ReadAllBytes(radiusClientPrivateKeyFileName);

            // Joins the three files in the order CA, client, key, and the CRC-32 covers that whole
            // joined block.
            byte[] all = new byte[caCert.Length + clCert.Length + privKey.Length];
            caCert.CopyTo(all, 0);
            clCert.CopyTo(all, caCert.Length);
            privKey.CopyTo(all, caCert.Length+ clCert.Length);
            ulong crc32 = CRC.calculateCRC32(all);

            // Calculate CRC-32 value
            string checksumString = string.Format("{0:X8}", crc32);
            // Reorders the eight hex digits into four bytes, least significant first. For a
            // checksum formatted as 1234ABCD, certsCRC becomes 0xCD, 0xAB, 0x34, 0x12.
            byte[] certsCRC = new byte[4];
            certsCRC[0] = (byte)((16 * MessageLength.FromHex(checksumString.Substring(6, 1))) + MessageLength.FromHex(checksumString.Substring(7, 1)));
            certsCRC[1] = (byte)((16 * MessageLength.FromHex(checksumString.Substring(4, 1))) + MessageLength.FromHex(checksumString.Substring(5, 1)));
            certsCRC[2] = (byte)((16 * MessageLength.FromHex(checksumString.Substring(2, 1))) + MessageLength.FromHex(checksumString.Substring(3, 1)));
            certsCRC[3] = (byte)((16 * MessageLength.FromHex(checksumString.Substring(0, 1))) + MessageLength.FromHex(checksumString.Substring(1, 1)));

            textBoxCommunicationLog.Text += "Write EAP-TLS Certificates + Private Key button pressed.  Sending files to the device:\n   '"
                + radiusCaCertificateFileName + "'\n   '" + radiusClientCertificateFileName + "'\n   '" + radiusClientPrivateKeyFileName + "\n";

            // Send the data to the device.



            COMPort.OpenSerialPort(COMPort.activeComPort);



            try
            {
                // Message layout: the ')' command character, the CA and client certificate lengths
                // in hex, the four CRC bytes, then the three files. Each byte is turned into one
                // char with the same code (0 to 255), so the string length equals the byte count.
                string request = ')'.ToString() 
                    + MessageLength.ToHex(cafi.Length)
                    + MessageLength.ToHex(clfi.Length)
                    + new string(certsCRC.Select(Convert.ToChar).ToArray())
                    + new string(caCert.Select(Convert.ToChar).ToArray())
                    + new string(clCert.Select(Convert.ToChar).ToArray())
                    + new string(privKey.Select(Convert.ToChar).ToArray());
                // Prefixes the total length, adding 6 for the length field itself; the reply check
                // reads its length from the first six characters the same way. For a
                // 2000-character request the prefix encodes 2006.
                request = MessageLength.ToHex(6 + request.Length) + request;


                // CreatePackets splits the message into transport packets, which are sent one at a
                // time, each acknowledged before the next is sent.
                List<string> packets = NullL2Transport.CreatePackets(request);

                // The whole window is disabled while sending. Every exit below, the early return
                // on a missing acknowledgement, the normal end and a serial error, must close the
                // port, hide both progress bars and enable the window again.
                gridWholeWindow.IsEnabled = false;
                labelProgressBar1.Content = "Sending data to device...";
                labelProgressBar3.Content = labelProgressBar1.Content;
                labelProgressBar1.Visibility = Visibility.Visible;
                labelProgressBar3.Visibility = Visibility.Visible;
                progressBar1.Value = 0;
                progressBar3.Value = 0;
                progressBar1.Visibility = Visibility.Visible;
                progressBar3.Visibility = Visibility.Visible;

                int counter = 1;
                // responseStr carries over from one packet to the next and into the reply parsing,
                // so characters that arrive early are not lost.
                string responseStr = "";
                int attempts = 0;
                foreach (string str in packets)
                {
                    // Send the transport packet.
                    COMPort.SendSerialPort(str);
                    // Integer division gives the progress: with 3 packets the bars show 33, 66,
                    // then 100.
                    progressBar1.Value = (counter++ * 100) / packets.Count;
                    progressBar3.Value = progressBar1.Value;

                    // Verify that the device responds with a footer
                    Wait(10);  // wait a bit to let the device respond.
                    bool bAckd = false;
                    attempts = 0;
                    // Allows up to four read timeouts per packet. Reads accumulate because an
                    // acknowledgement may arrive together with the start of the device's reply.
                    // Any exception other than a timeout leaves the loop and ends in the outer
                    // catch.
                    while (!bAckd && attempts < 4)
                    {
                        try
                        {
                            responseStr += COMPort.ReadSerialPort();
                            // The acknowledgement is a leading '|'. It is removed, and any
                            // characters after it are kept for the reply parsing below.
                            bAckd = (responseStr.Length >= 1 && (responseStr.ElementAt(0) == '|'));
                            if (bAckd)
                            {
                                responseStr = responseStr.Substring(1);
                            }
                        }
                        catch (System.TimeoutException) { attempts++; }
                    }
                    // One packet without an acknowledgement abandons the whole transfer, and no
                    // later packet is sent.
                    if (!bAckd)
                    {
                        COMPort.CloseSerialPort();
                        labelProgressBar1.Visibility = Visibility.Hidden;
                        labelProgressBar3.Visibility = Visibility.Hidden;
                        progressBar1.Visibility = Visibility.Hidden;
                        progressBar3.Visibility = Visibility.Hidden;
                        gridWholeWindow.IsEnabled = true;
                        textBoxCommunicationLog.Text += "Data could not be sent to the device, because the device failed to respond.\n";
                        GUIstatusBar.Content = "Device failed to respond.";
                        MessageBox.Show("Data could not be sent to the device, because the device failed to respond.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
                // Retrieve response from the device
                bool responseIsAck = false;
                bool responseIsNak = false;
                string actualResponse = "";
                int responseAttempts = 0;
                bool responseBAckd = false;
                // Counts only rounds that ended without a complete frame. responseAttempts 0 gives
                // 0 < 5 and 1 gives 4 < 5, but 2 gives 8, so the loop stops after the second
                // failed round. Rounds that do get a frame keep looping until a success or failure
                // reply is recognised.
                while (!(responseIsAck || responseIsNak) && (responseAttempts * 4 < 5))
                {
                    attempts = 0;
                    // A frame counts as present when ValidateNullL2TransportLayer returns false.
                    // Data left over from earlier reads is checked first, before any new read.
                    responseBAckd = !NullL2Transport.ValidateNullL2TransportLayer(responseStr);
                    // Verify that the device responds with a start-of-transport footer
                    while (!responseBAckd && attempts < 4)
                    {
                        try
                        {
                            responseStr += COMPort.ReadSerialPort();
                            responseBAckd = !NullL2Transport.ValidateNullL2TransportLayer(responseStr);
                        }
                        catch (System.TimeoutException) { attempts++; }
                    }
                    if (responseBAckd)
                    {
                        // Acknowledges each received frame with a single '|' (ASCII 124), the same
                        // mark the device sends back for each packet.
                        COMPort.SendSerialPort(Encoding.ASCII.GetString(new byte[] { 124 }));
                        // Appends the payload of each frame to actualResponse. Anything past
                        // frameLength belongs to the next frame and is kept in responseStr.
                        actualResponse = actualResponse + responseStr.Substring(NullL2Transport.headerLength, NullL2Transport.payloadLength);
                        if (responseStr.Length > NullL2Transport.frameLength)
                        {
                            responseStr = responseStr.Substring(NullL2Transport.frameLength);
                        }
                        else
                        {
                            responseStr = "";
                        }
                        // Check the response
                        responseIsAck = ((actualResponse.ElementAt(6) == ')') && (actualResponse.Length >= MessageLength.FromHex(actualResponse.Substring(0, 6))));
                        responseIsNak = ((actualResponse.ElementAt(6) == '9') && (actualResponse.Length >= MessageLength.FromHex(actualResponse.Substring(0, 6))));
                        if (responseIsAck || responseIsNak)
                        {
                            // Trims anything beyond the declared length: a reply whose first six
                            // characters are 000007 keeps exactly seven characters.
                            actualResponse = actualResponse.Substring(0, (int)(MessageLength.FromHex(actualResponse.Substring(0, 6))));
                        }
                    }
                    else
                    {
                        responseAttempts++;
                    }
                }
                // Reached after a result or after both reply rounds fail. The window is restored
                // before any message box appears.
                COMPort.CloseSerialPort();
                labelProgressBar1.Visibility = Visibility.Hidden;
                labelProgressBar3.Visibility = Visibility.Hidden;
                progressBar1.Visibility = Visibility.Hidden;
                progressBar3.Visibility = Visibility.Hidden;
                gridWholeWindow.IsEnabled = true;
                // If neither flag is set, the reply never arrived or never matched either code;
                // the last branch reports that case.
                if (responseIsAck)
                {
                    textBoxCommunicationLog.Text += "The device reported that the certificate was loaded successfully.";
                    GUIstatusBar.Content = "Certificates & private key written OK.";
                }
                else if (responseIsNak)
                {
                    textBoxCommunicationLog.Text += "The device reported that loading the certificate FAILED.\n";
                    GUIstatusBar.Content = "Device reported failure.";
                    MessageBox.Show("The device reported that loading the certificate FAILED.", "Status", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    textBoxCommunicationLog.Text += "Loading the certificate has apparently FAILED, because the device did not respond, or responded with unintelligible data.\n";
                    GUIstatusBar.Content = "Device failed to respond.";
                    MessageBox.Show("Loading the certificate has apparently FAILED, because the device did not respond, or responded with unintelligible data.", "Status", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception e1)
            {
                // A serial error other than a timeout (e.g. the device is unplugged) ends the
                // transfer the same way as a missing acknowledgement.
                COMPort.CloseSerialPort();
                labelProgressBar1.Visibility = Visibility.Hidden;
                labelProgressBar3.Visibility = Visibility.Hidden;
                progressBar1.Visibility = Visibility.Hidden;
                progressBar3.Visibility = Visibility.Hidden;
                gridWholeWindow.IsEnabled = true;
                MessageBox.Show("Exception " + e1.ToString() + ".\nOperation terminated!\n", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #endregion

        #region change mode and menu and tool bar items
        /// <summary>
        /// Opens the web site in the default browser through Process.Start. Any exception shows a
        /// message with the address to visit another way.
        /// </summary>
        private void MenuItem_Help_Website_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.clockvendor.example");
            }
            catch
            {
                MessageBox.Show("An error occurred while trying to load the Fenteria Wireless\nweb site.  Your computer may be unable to connect to the\nInternet, or there is no default web browser.  Please use\nan alternative way to visit the Fenteria Wireless web site:\n\nwww.clockvendor.example", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        private void MenuItem_Help_Techsupport_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("For technical support please call:\n\n1-800-555-0100", "Technical Support Department", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Changing the firmware type clears the chosen file name, its label and its tooltip.
        /// </summary>
        private void comboBoxFirmwareType_DropDownClosed(object sender, EventArgs e)
        {
            tblabelFirmwareFile.Text = "";
            tblabelFirmwareFile.ToolTip = "";
            upgradeFirmwareFileName = "";  // disallow flashing a file that may not correspond to the new type of software being flashed.
            // The name was just emptied, so this check always holds and the upgrade button is
            // always disabled here.
            if (0 == upgradeFirmwareFileName.Length)
            {
                buttonUpgradeFirmware.IsEnabled = false;
            }
        }

        #endregion

        /// <summary>
        /// Switches to AMP mode: resets the title, selects XML protocol version "1", stores an
        /// empty last PWG value and clears the account key.
        /// </summary>
        private void button_ChangeToAmp_Click(object sender, RoutedEventArgs e)
        {
            Title = "LordaTra";
            MustangDevice.currentXmlProtocolVersion = "1";
            PersistentStorageFile.SaveLastPWG("");
            accountKey = "";

            // Runs before the mode switch, so the switch relabels the wired profile list using
            // whatever item count this check leaves.
            BackwardsCompatibilityCheck();
            OneVueAMPmodeSwitch(OperatingMode.AMPmode);
            // The profile list now maps to other stored profiles, so show the ones selected now.
            LoadWirelessProfileIntoBoxes();
            LoadWiredProfileIntoBoxes();
        }
        /// <summary>
        /// Sets operatingMode first, because MapWirelessNumber and MapWiredNumber read it. It then
        /// shows or hides the controls for that mode and relabels the profile combo boxes. The
        /// wireless box must hold at least three items and the wired box at least one.
        /// </summary>
        private void OneVueAMPmodeSwitch(OperatingMode mode)
        {
            MustangDevice.ReportMethodEntry();
            operatingMode = mode;

            // Only WriteConfigToDevice takes this branch, which shows profile names with edit
            // buttons and hides the server and device name controls. Every other mode value takes
            // the AMP branch.
            if (mode == OperatingMode.WriteConfigToDevice) // OneVue mode
            {
                // Clock families never show the change-to-AMP button in OneVue mode. Collapsed also
                // frees its layout space.
                if ((MustangDevice.currentMustangFamily == MustangDevice.Family.ClockGeneric)
                    || (MustangDevice.currentMustangFamily == MustangDevice.Family.ClockAnalog)
                    || (MustangDevice.currentMustangFamily == MustangDevice.Family.ClockLcd)
                    || (MustangDevice.currentMustangFamily == MustangDevice.Family.ClockLed))
                {
                    buttonChangeToAmp.Visibility = Visibility.Collapsed;
                }
                else
                {
                    buttonChangeToAmp.Visibility = Visibility.Visible;
                }
                groupBoxPrimexservers.Visibility = Visibility.Hidden;
                OneVueLogo.Visibility = Visibility.Visible;
                labelDeviceName.Visibility = Visibility.Hidden;
                textBoxDeviceName.Visibility = Visibility.Hidden;

                labelWirelessProfileNameCaption.Visibility = Visibility.Visible;
                labelWirelessProfileName.Visibility = Visibility.Visible;
                buttonEditWirelessProfile.Visibility = Visibility.Visible;
                labelWiredProfileNameCaption.Visibility = Visibility.Visible;
                labelWiredProfileName.Visibility = Visibility.Visible;
                buttonEditWiredProfile.Visibility = Visibility.Visible;
                ((ComboBoxItem)comboBoxWirelessProfileNumber.Items[0]).Content = "Wireless: Primary";
                ((ComboBoxItem)comboBoxWirelessProfileNumber.Items[1]).Content = "Wireless: Alternate";
                ((ComboBoxItem)comboBoxWirelessProfileNumber.Items[2]).Content = "Wireless: Migration";
                ((ComboBoxItem)comboBoxWiredProfileNumber.Items[0]).Content = "Wired: Primary";
                // Protocol 1 has a single wired profile (see BackwardsCompatibilityCheck).
                if (2 == comboBoxWiredProfileNumber.Items.Count)
                {
                    ((ComboBoxItem)comboBoxWiredProfileNumber.Items[1]).Content = "Wired: Migration";
                }
                // In OneVue mode the profile fields stay locked until the user chooses to edit a
                // profile.
                wirelessProfileContents.IsEnabled = false;
                wiredProfileContents.IsEnabled = false;
            }
            else
            {
                // Normal AMP mode. Leaving OneVue clears the account key and every profile name
                // and ID, and marks the configuration viewable.
                accountKey = "";
                // HandleViewable later reads configViewable to choose between the configuration
                // tabs and the load-file tab.
                configViewable = true;
                // Only ProfileName and ProfileID are cleared; the other profile fields keep their
                // values.
                for (int i = 0; i < wirelessTabContent.Length; i++)
                {
                    wirelessTabContent[i].ProfileName = "";
                    wirelessTabContent[i].ProfileID = "";
                }
                for (int i = 0; i < wiredTabContent.Length; i++)
                {
                    wiredTabContent[i].ProfileName = "";
                    wiredTabContent[i].ProfileID = "";
                }
                groupBoxPrimexservers.Visibility = Visibility.Visible;
                OneVueLogo.Visibility = Visibility.Hidden;
                // In AMP mode the change-to-AMP button is hidden rather than collapsed, so its
                // layout space stays reserved.
                buttonChangeToAmp.Visibility = Visibility.Hidden;
                labelDeviceName.Visibility = Visibility.Visible;
                textBoxDeviceName.Visibility = Visibility.Visible;
                labelWirelessProfileNameCaption.Visibility = Visibility.Hidden;
                labelWirelessProfileName.Visibility = Visibility.Hidden;
                buttonEditWirelessProfile.Visibility = Visibility.Hidden;
                labelWiredProfileNameCaption.Visibility = Visibility.Hidden;
                labelWiredProfileName.Visibility = Visibility.Hidden;
                buttonEditWiredProfile.Visibility = Visibility.Hidden;
                ((ComboBoxItem)comboBoxWirelessProfileNumber.Items[0]).Content = "Wireless 1";
                ((ComboBoxItem)comboBoxWirelessProfileNumber.Items[1]).Content = "Wireless 2";
                ((ComboBoxItem)comboBoxWirelessProfileNumber.Items[2]).Content = "Wireless 3";
                ((ComboBoxItem)comboBoxWiredProfileNumber.Items[0]).Content = "Wired 1";
                if (2 == comboBoxWiredProfileNumber.Items.Count)
                {
                    ((ComboBoxItem)comboBoxWiredProfileNumber.Items[1]).Content = "Wired 2";
                }
                // AMP mode makes the profile fields editable at once, whereas the other mode
                // leaves them locked until an edit button is used.
                wirelessProfileContents.IsEnabled = true;
                wiredProfileContents.IsEnabled = true;
            }
        }

        /// <summary>
        /// Shows either the configuration tabs or, when the configuration is not viewable, the
        /// load-file tab with a notice. In both cases it shows the file's name, with the full path
        /// as the tooltip.
        /// </summary>
        private void HandleViewable(string filename)
        {
            MustangDevice.ReportMethodEntry();
            // RestoreToolbarMenuStatus must not turn printing back on.
            toolbarMenuStatus.Print = configViewable;
            // Print, print preview and the print button are also set directly here, so they change
            // now instead of waiting for the next RestoreToolbarMenuStatus.
            if (configViewable)
            {
                labelSensorConfigNotViewable.Visibility = Visibility.Hidden;
                tabDeviceConfiguration.Visibility = Visibility.Visible;
                sensorConfigTabContents.Visibility = Visibility.Visible;

                tabLoadFile.Visibility = Visibility.Collapsed;
                loadFileTabContents.Visibility = Visibility.Collapsed;

                tabControlMainScreen1.SelectedIndex = 0;
                menuItemPrint.IsEnabled = true;
                menuItemPrintPreview.IsEnabled = true;
                toolbarButtonPrint.IsEnabled = true;
            }
            else
            {
                sensorConfigTabContents.Visibility = Visibility.Hidden;
                labelSensorConfigNotViewable.Visibility = Visibility.Visible;
                tabLoadFile.Visibility = Visibility.Visible;
                loadFileTabContents.Visibility = Visibility.Visible;
                tabControlMainScreen1.SelectedIndex = 5; // At this time, load from file is the only option for an encrypted configuration
                tabControlLoadFiles.SelectedIndex = 0;
                menuItemPrint.IsEnabled = false;
                menuItemPrintPreview.IsEnabled = false;
                toolbarButtonPrint.IsEnabled = false;
            }
            tblabelPWGfile.Text = System.IO.Path.GetFileName(filename);
            tblabelPWGfile.ToolTip = filename;
        }

        /// <summary>
        /// After a Yes, clears the name and ID of the slot the selected item maps to, hides the
        /// name display and edit button, and unlocks the fields; No changes nothing. In
        /// WriteConfigToDevice mode, selecting the second item (index 1) clears
        /// wirelessTabContent[2].
        /// </summary>
        private void button_EditWirelessProfile_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult response = MessageBox.Show("Do you want to permanently override OneVue's settings for " + ((ComboBoxItem)comboBoxWirelessProfileNumber.Items[comboBoxWirelessProfileNumber.SelectedIndex]).Content?.ToString() + "?  You can't undo this later!", "Warning", MessageBoxButton.YesNo);
            if (MessageBoxResult.Yes == response)
            {
                wirelessTabContent[MapWirelessNumber(comboBoxWirelessProfileNumber.SelectedIndex)].ProfileName = "";  // This will empty the fields that were loaded from OneVue
                wirelessTabContent[MapWirelessNumber(comboBoxWirelessProfileNumber.SelectedIndex)].ProfileID = "";  // This will empty the fields that were loaded from OneVue
                labelWirelessProfileNameCaption.Visibility = Visibility.Hidden;
                labelWirelessProfileName.Visibility = Visibility.Hidden;
                buttonEditWirelessProfile.Visibility = Visibility.Hidden;
                // Unlocks the profile fields that OneVueAMPmodeSwitch locks in OneVue mode.
                wirelessProfileContents.IsEnabled = true;
            }
        }

        /// <summary>
        /// Works like the wireless handler, but for the wired list. In WriteConfigToDevice mode the
        /// first item (index 0) clears wiredTabContent[1].
        /// </summary>
        private void button_EditWiredProfile_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult response = MessageBox.Show("Do you want to permanently override OneVue's settings for " + ((ComboBoxItem)comboBoxWiredProfileNumber.Items[comboBoxWiredProfileNumber.SelectedIndex]).Content?.ToString() + "?  You can't undo this later!", "Warning", MessageBoxButton.YesNo);
            if (MessageBoxResult.Yes == response)
            {
                wiredTabContent[MapWiredNumber(comboBoxWiredProfileNumber.SelectedIndex)].ProfileName = "";  // This will empty the fields that were loaded from OneVue
                wiredTabContent[MapWiredNumber(comboBoxWiredProfileNumber.SelectedIndex)].ProfileID = "";  // This will empty the fields that were loaded from OneVue
                labelWiredProfileNameCaption.Visibility = Visibility.Hidden;
                labelWiredProfileName.Visibility = Visibility.Hidden;
                buttonEditWiredProfile.Visibility = Visibility.Hidden;
                wiredProfileContents.IsEnabled = true;
            }
        }
        /// <summary>
        /// Only AMPmode passes the index through. Any other mode maps 0 to 1, 1 to 2 and 2 to 0.
        /// Any other index, including -1 for no selection, is returned unchanged.
        /// </summary>
        private int MapWirelessNumber(int selectedIndex)
        {
            // OneVue mode has to map to profile #0.
            // OneVue numbering scheme specifies S, A, M, but internally these 
            // have to map to 1, 2, and 0 respectively.  On the other hand, this same GUI can
            // also be used for AMP mode which uses 0, 1, and 2.
            if (operatingMode == OperatingMode.AMPmode)
            {
                return selectedIndex;  // no translation needed
            }
            else
            {
                if (0 == selectedIndex)
                {
                    return 1;
                }
                else if (1 == selectedIndex)
                {
                    return 2;
                }
                else if (2 == selectedIndex)
                {
                    return 0;
                }
                return selectedIndex;
            }
        }
        /// <summary>
        /// Outside AMPmode, indexes 0 and 1 swap, so the first item edits slot 1 and the second
        /// edits slot 0. Other indexes pass through unchanged.
        /// </summary>
        private int MapWiredNumber(int selectedIndex)
        {
            // OneVue mode has to map to profile #0.
            // OneVue numbering scheme specifies P, M, but internally these 
            // have to map to 1 and 0 respectively.  On the other hand, this same GUI can
            // also be used for AMP mode which uses 0 and 1.
            if (operatingMode == OperatingMode.AMPmode)
            {
                return selectedIndex;  // no translation needed
            }
            else
            {
                if (0 == selectedIndex)
                {
                    return 1;
                }
                else if (1 == selectedIndex)
                {
                    return 0;
                }
                return selectedIndex;
            }
        }

        #region wireless profile

        private void tabItemNtpServers_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        private void tabItemWirelessProfile_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        #endregion

        #region communication log
        /// <summary>
        /// Moves the caret to the end and scrolls there after each change, so the most recently
        /// appended log text stays visible.
        /// </summary>
        private void textBoxCommunicationLog_TextChanged(object sender, TextChangedEventArgs e)
        {
            textBoxCommunicationLog.SelectionStart = textBoxCommunicationLog.Text.Length;
            textBoxCommunicationLog.ScrollToEnd();
        }

        private void textBoxCommunicationLog_Initialized(object sender, EventArgs e)
        {
            // Assigned before anything is logged, so the start message and every later
            // MustangDevice.communicationLog use in this class reach this text box.
            MustangDevice.communicationLog = (TextBox)sender;

            MustangDevice.ReportMethodEntry();
            MustangDevice.communicationLog.Text += "Communications log was started at " + DateTime.Now.ToString() + ".\n";
        }
        #endregion
        /// <summary>
        /// Each of the three new-clock buttons only passes its clock family to NewClock.
        /// </summary>
        private void Button_Toolbar_NewAnalogClock_Click(object sender, RoutedEventArgs e)
        {
            NewClock(MustangDevice.Family.ClockAnalog);
        }


        private void Button_Toolbar_NewLcdDigitalClock_Click(object sender, RoutedEventArgs e)
        {
            NewClock(MustangDevice.Family.ClockLcd);
        }

        private void Button_Toolbar_NewLedDigitalClock_Click(object sender, RoutedEventArgs e)
        {
            NewClock(MustangDevice.Family.ClockLed);
        }

        private void cmboTimeZone_SelectionChanged(object sender, SelectionChangedEventArgs ev)
        {
            try
            {
                //Taken from StackOverflow - Determine currently selected item from combobox and setting the UsesDst to correct value
                int index = (sender as ComboBox).SelectedIndex;  // The SelectionChanged Event returns the Index of the Combo Box Object
                DataTable dt = TimeZoneInfo.GetDstTimeZoneInformation(); //Pull datatable definitions from TimeZone Function
                checkboxUsesDst.IsChecked = (bool)dt.Rows[index]["UsesDst"]; //Assign to checkbox


            }
            catch (Exception ex)
            {
                MustangDevice.communicationLog.Text += "\nERROR: cmboTimeZone_SelectionChanged failed. " + ex.ToString() + "\n\n";
            }
        }

        /// <summary>
        /// Switches the six check-in time labels and boxes together. Only the schedule radio button
        /// enables them; daily and every-third-day disable them.
        /// </summary>
        private void EnableDisableSynchronizationSettingsControls(bool enable)
        {
            labelCheckInTime1.IsEnabled = enable;
            labelCheckInTime2.IsEnabled = enable;
            labelCheckInTime3.IsEnabled = enable;
            labelCheckInTime4.IsEnabled = enable;
            labelCheckInTime5.IsEnabled = enable;
            labelCheckInTime6.IsEnabled = enable;
            textBoxCheckInTime1.IsEnabled = enable;
            textBoxCheckInTime2.IsEnabled = enable;
            textBoxCheckInTime3.IsEnabled = enable;
            textBoxCheckInTime4.IsEnabled = enable;
            textBoxCheckInTime5.IsEnabled = enable;
            textBoxCheckInTime6.IsEnabled = enable;
        }


        private void radioButtonDaily_Click(object sender, RoutedEventArgs e)
        {
            EnableDisableSynchronizationSettingsControls(false);
        }

        private void radioButtonEvery3rdDay_Click(object sender, RoutedEventArgs e)
        {
            EnableDisableSynchronizationSettingsControls(false);
        }
        private void radioButtonSchedule_Click(object sender, RoutedEventArgs e)
        {
            EnableDisableSynchronizationSettingsControls(true);
        }

        private void comboBoxLedLevel_Loaded(object sender, RoutedEventArgs e)
        {
            // Rebuilt and assigned again on every Loaded event, listing the levels from highest to
            // lowest.
            List<string> levelList = new List<string>();
            levelList.Add("100%");
            levelList.Add("75%");
            levelList.Add("50%");
            levelList.Add("25%");

            comboBoxLedLevel.ItemsSource = levelList;
        }

        /// <summary>
        /// Steps the period up by one, stopping at 9. Empty text is set to 0 without stepping.
        /// </summary>
        private void buttonTimeDisplayPeriodUp_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(textBoxTimeDisplayPeriod.Text))
            {
                textBoxTimeDisplayPeriod.Text = "0";
                return;
            }

            int time = Convert.ToInt16(textBoxTimeDisplayPeriod.Text);
            if (time < 9)
            {
                time++;
                textBoxTimeDisplayPeriod.Text = time.ToString();
            }
        }

        /// <summary>
        /// Steps the period down by one, stopping at 0, so values reached through the two buttons
        /// stay within 0 to 9.
        /// </summary>
        private void buttonTimeDisplayPeriodDown_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(textBoxTimeDisplayPeriod.Text))
            {
                textBoxTimeDisplayPeriod.Text = "0";
                return;
            }

            int time = Convert.ToInt16(textBoxTimeDisplayPeriod.Text);
            if (time > 0)
            {
                time--;
                textBoxTimeDisplayPeriod.Text = time.ToString();
            }

        }

        private void tabTimeZoneDstRules_Loaded(object sender, RoutedEventArgs e)
        {
            // The grid shows the same table the time zone combo reads, read-only so its rows
            // cannot be edited here.
            DataTable myDataTable = TimeZoneInfo.GetDstTimeZoneInformation(); //Pull datatable definitions from TimeZone Function
            dataGridTimeZoneDstRules.ItemsSource = myDataTable.DefaultView;
            dataGridTimeZoneDstRules.IsReadOnly = true;


        }

        private void buttonClearLogData_Click(object sender, RoutedEventArgs e)
        {
            // Clears the log through the shared static reference, which the Initialized handler
            // pointed at this window's log box.
            MustangDevice.communicationLog.Text = "";
        }

        /// <summary>
        /// Rebuilds the firmware type list for a family and selects the first entry. Sensors offer
        /// Sensor and Radio; clocks offer Com and Clock, plus Radio only for XML protocol version
        /// "4"; bridges offer Bridge. Any other family leaves the list empty. guiModel2 changes
        /// only when connected is true: shown for sensors, collapsed for clocks and bridges.
        /// </summary>
        private void ConfigureFirmwareUpgradeGui(MustangDevice.Family family, bool connected)
        {
            comboBoxFirmwareType.Items.Clear();
            if (family == MustangDevice.Family.Sensor)
            {
                for (int i = 0; i < 2; i++)
                {
                    comboBoxFirmwareType.Items.Add(new ComboBoxItem());
                }
                ((ComboBoxItem)comboBoxFirmwareType.Items[0]).Content = "Sensor";
                ((ComboBoxItem)comboBoxFirmwareType.Items[1]).Content = "Radio";
                comboBoxFirmwareType.SelectedIndex = 0;
                if (connected)
                {
                    guiModel2.Visibility = Visibility.Visible;
                }
            }
            else if ((family == MustangDevice.Family.ClockGeneric)
                || (family == MustangDevice.Family.ClockAnalog)
                || (family == MustangDevice.Family.ClockLcd)
                || (family == MustangDevice.Family.ClockLed))
            {
                int numItems = ("4" == MustangDevice.currentXmlProtocolVersion) ? 3 : 2;
                for (int i = 0; i < numItems; i++)
                {
                    comboBoxFirmwareType.Items.Add(new ComboBoxItem());
                }
                ((ComboBoxItem)comboBoxFirmwareType.Items[0]).Content = "Com";
                ((ComboBoxItem)comboBoxFirmwareType.Items[1]).Content = "Clock";
                if ("4" == MustangDevice.currentXmlProtocolVersion)
                {
                    ((ComboBoxItem)comboBoxFirmwareType.Items[2]).Content = "Radio";
                }
                comboBoxFirmwareType.SelectedIndex = 0;
                if (connected)
                {
                    guiModel2.Visibility = Visibility.Collapsed;
                }
            }
            else if (family == MustangDevice.Family.ClockBridge)
            {
                comboBoxFirmwareType.Items.Add(new ComboBoxItem());
                ((ComboBoxItem)comboBoxFirmwareType.Items[0]).Content = "Bridge";
                comboBoxFirmwareType.SelectedIndex = 0;
                if (connected)
                {
                    guiModel2.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void menuItemActions_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void menuItemActions_MouseEnter(object sender, MouseEventArgs e)
        {
           
        }
        /// <summary>
        /// Conform out default nomenclature to that used by regstudio and such, that is, "Sensor" is really a Fenteria 220, or a Fenteria 256.  "Clock" is really a regstudio CLOCK.
        /// and "Generic" is really a regstudio UNKNOWN.
        /// </summary>
        /// <param name="family"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private string MustangFamilyToModel(MustangDevice.Family family, string type)
        {
            // The type code matters only for Sensor, ClockAnalog and ClockLed. For example,
            // ClockLed with type 198 returns the sync digital clock name, while ClockLed with any
            // unlisted type gets the other LED name.
            string returnValue = type;
            // Sensors return the type string unchanged. Clocks and bridges get a fixed model name,
            // and only the listed type codes pick the Fenteria Sync names.
            if (family == MustangDevice.Family.Sensor)
            {
                returnValue = type;
            }
            else if (family == MustangDevice.Family.ClockGeneric)
            {
                returnValue = "Unknown";
            }
            else if (family == MustangDevice.Family.ClockLcd)
            {
                returnValue = "LCD Clock";
            }
            else if (family == MustangDevice.Family.ClockAnalog)
            {
                if ((type == "212") || (type == "214") || (type == "215"))
                {
                    returnValue = "Fenteria Sync Analog Clock";
                }
                else
                {
                    returnValue = "Analog Clock";
                }
            }
            else if (family == MustangDevice.Family.ClockLed)
            {
                if ((type == "196") || (type == "197") || (type == "198") || (type == "199") || (type == "202"))
                {
                    family = MustangDevice.Family.ClockAnalog;
                    returnValue = "Fenteria Sync Digital Clock";
                }
                else
                {
                    returnValue = "Levo Clock";
                }
            }
            else if (family == MustangDevice.Family.ClockBridge)
            {
                returnValue = "Clock Bridge";
            }
            else
            {
                returnValue = "Unknown";
            }
            return returnValue;
        }// end of method


        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, so repeated equal sets do
        /// not refresh bindings to CustomWidth.
        /// </summary>
        public int CustomWidth
        {
            get { return _width; }
            set { if (value != _width) { _width = value; if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("CustomWidth")); } } }
        }

        /// <summary>
        /// Raised by the CustomWidth setter, whose null check skips raising when nothing is
        /// subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
