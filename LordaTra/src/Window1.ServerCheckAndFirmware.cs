using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;      // for RoutedUICommand's, and for touch stylus input events
using System.Windows.Threading;  // for DispatcherTimer
using System.Windows.Media;      // for HitTestResultBehavior's and HitTestResultCallback's
using System.Windows.Shapes;     // for manipulating the current objects
using System.Windows.Media.Effects;
using System.Windows.Documents;
using Microsoft.Win32;           // for OpenFileDialog/SaveFileDialog
using System.IO;                 // for File
using System.Text;
using System.IO.Ports;           // for SerialPort
using System.Xml;                // for XmlTextWriter
using System.Net.NetworkInformation;  // for Ping
using System.Reflection;         // for MethodBase.GetCurrentMethod().Name
using System.Linq;
using SharpCompress;


namespace LordaTra
{
    public partial class Window1 : Window, INotifyPropertyChanged
    {
        void TestServer()
        {

            textBoxCommunicationLog.Text += "Test Profile 1 button pressed.  Waiting for device to perform test...\n";

            awaitingResultsPopup.IsOpen = true;

            // Set the cursor into an awaiting state.  Save what we're overwriting, so that we can restore it later
            Cursor tempCursor = gridWholeWindow.Cursor;
            gridWholeWindow.Cursor = Cursors.Wait;
            gridWholeWindow.IsEnabled = false;

            // A short wait runs before the port is opened, letting the popup and the wait cursor
            // show first.
            Wait(10);

            COMPort.OpenSerialPort(COMPort.activeComPort);
            try
            {
                // The request is a single unsegmented message: a hex length prefix covering 7
                // characters (the 6-character prefix plus the '#' type code), then the '#' type code
                // itself.
                string packet = NullL2Transport.NullL2TransportLayer(
                    NullL2TransportTypeCodes.UnsegmentedTypeCode,
                    0,
                    MessageLength.ToHex(7) + '#');
                COMPort.SendSerialPort(packet);

                //
                // The first response should be the ACK ('|')
                //
                string tempSerialPortResponseString = "";
                bool ackReceived = false;
                int tries = 0;

                // Wait for and find the serial port response to the message we sent to the device
                while ((ackReceived == false) & (tries < 4))
                {
                    try
                    {
                        tempSerialPortResponseString += COMPort.ReadSerialPort();
                        // Only the first buffered character is tested. If the reply does not start
                        // with '|', more reads are appended but the check still fails, so the loop
                        // ends only when the timeouts run out.
                        ackReceived = (tempSerialPortResponseString.Length >= 1) && (tempSerialPortResponseString.ElementAt(0).Equals('|'));
                        if (ackReceived)
                        {
                            // We already captured the first ACK character, remove it from the front
                            tempSerialPortResponseString = tempSerialPortResponseString.Substring(1);
                        }
                    }
                    catch (TimeoutException)
                    {
                        tries++;
                    }
                }

                // If we failed to receive a response from the device
                if (!ackReceived)
                {
                    // Every early exit must close the port and re-enable the window, or the next
                    // command finds the port still open and the UI disabled.
                    COMPort.CloseSerialPort();
                    awaitingResultsPopup.IsOpen = false;

                    // Restore the cursor
                    gridWholeWindow.Cursor = tempCursor;
                    gridWholeWindow.IsEnabled = true;

                    textBoxCommunicationLog.Text += "Device data cannot be read, because the sensor device failed to respond.\n";
                    GUIstatusBar.Content = "Device failed to respond.";

                    MessageBox.Show(
                                "Device data cannot be read, because the sensor device failed to respond.",
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);

                    return;
                }

                //
                // Wait until we've received the other end's messages
                //
                bool transferCompleted = false;
                bool transferFailed = false;

                // Read any messages coming from the other device
                string tempMessageString = "";

                int attemptCount = 0;
                bool validated = false;

                // Continue receiving packets until either the timeout duration passes, or we receive confirmation that the other end rec'd all
                while ((transferCompleted == false) && (transferFailed == false) && (attemptCount * 4 < 700))
                {
                    tries = 0;
                    // The validator's result is negated, so it returns false for a complete packet.
                    // Checking before reading lets a packet already buffered behind the ACK be
                    // processed without waiting for more serial data.
                    validated = !NullL2Transport.ValidateNullL2TransportLayer(tempSerialPortResponseString);

                    // Wait for and find the serial port response to the message we sent to the device
                    while ((!validated) && (tries < 4))
                    {
                        try
                        {
                            tempSerialPortResponseString += COMPort.ReadSerialPort();
                            validated = !NullL2Transport.ValidateNullL2TransportLayer(tempSerialPortResponseString);
                        }
                        catch (TimeoutException)
                        {
                            tries++;
                        }
                    }

                    if (validated)
                    {
                        // Send ACK to acknowledge receipt and processing of the data packet from the device
                        COMPort.SendSerialPort(Encoding.ASCII.GetString(new Byte[] { 0x7C }));

                        // Remove the extraneous pieces of the data packet, and keep just the body.
                        tempMessageString += tempSerialPortResponseString.Substring(NullL2Transport.headerLength, NullL2Transport.payloadLength);
                        // Anything past 63 characters already belongs to the next packet, so it is
                        // kept as the start of the next read instead of being dropped.
                        if (tempSerialPortResponseString.Length > NullL2Transport.frameLength)
                        {
                            tempSerialPortResponseString = tempSerialPortResponseString.Substring(NullL2Transport.frameLength);
                        }
                        else
                        {
                            tempSerialPortResponseString = "";
                        }

                        // Check to see if we've got a complete message yet
                        transferCompleted = tempMessageString.ElementAt(6).Equals('#') & (tempMessageString.Length >= MessageLength.FromHex(tempMessageString.Substring(0, 6)));
                        // Type code '3' marks a failed test; the reply then carries an error number at
                        // index 7, read below.
                        transferFailed = tempMessageString.ElementAt(6).Equals('3') & (tempMessageString.Length >= MessageLength.FromHex(tempMessageString.Substring(0, 6)));

                        // Delete anything that was tacked onto the end of the payload
                        if (transferCompleted || transferFailed)
                        {
                            // Bodies are a fixed 59 characters, so the last packet may carry padding
                            // past the declared length; trimming to that length leaves only the real
                            // message.
                            tempMessageString = tempMessageString.Substring(0, (int)MessageLength.FromHex(tempMessageString.Substring(0, 6)));
                        }
                    }
                    else
                    {
                        // Only a pass where no packet validated counts toward the timeout, so a device
                        // sending slowly but steadily is never cut off.
                        attemptCount++;
                    }
                }

                COMPort.CloseSerialPort();
                awaitingResultsPopup.IsOpen = false;
                gridWholeWindow.IsEnabled = true;

                // Restore the cursor
                gridWholeWindow.Cursor = tempCursor;
                Wait(10);

                // Read the response we got from the device
                if (transferCompleted == true)
                {
                    textBoxCommunicationLog.Text += "Test was successful.\n";
                    GUIstatusBar.Content = "Test was successful.";

                    MessageBox.Show(
                                "The device successfully connected to the server via Profile 1.",
                                "Status",
                                MessageBoxButton.OK,
                                MessageBoxImage.Asterisk);
                }
                else if (transferFailed == true)
                {
                    // A failure reply shorter than 8 characters has no error number, so only a general
                    // failure is reported.
                    if (tempMessageString.Length < 8)
                    {
                        textBoxCommunicationLog.Text += "Test was unsuccessful.\n";
                        GUIstatusBar.Content = "Test was unsuccessful.";

                        MessageBox.Show(
                                    "The device failed to connect to the server via Profile 1.",
                                    "Status",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Exclamation);
                    }
                    else
                    {
                        // Okay, translate the error number to a verbose message
                        int errorResult = tempMessageString.ElementAt(7);
                        string verboseMessageForTextBox;
                        string verboseMessageForMessageBox;
                        switch (errorResult)
                        {
                            case 1:
                                verboseMessageForTextBox = "Test was unsuccessful because no SSID was defined.\n";
                                GUIstatusBar.Content = "Test unsuccessful: No SSID.";
                                verboseMessageForMessageBox = "The device failed to connect to Server 1 via Profile 1, because no SSID was written to the device for Profile 1.";
                                break;

                            case 2:
                                verboseMessageForTextBox = "Test was unsuccessful because no Server 1 hostname/IP was defined.\n";
                                GUIstatusBar.Content = "Test unsuccessful: No Server 1 address.";
                                verboseMessageForMessageBox = "The device failed to connect to Server 1 via Profile 1, because no Server 1 domain/IP address was written to the device.";
                                break;

                            case 3:
                                verboseMessageForTextBox = "Test was unsuccessful because no static IP address and/or subnet mask was defined.\n";
                                GUIstatusBar.Content = "Test unsuccessful: No static IP address / subnet mask.";
                                verboseMessageForMessageBox = "The device failed to connect to Server 1 via Profile 1, because DHCP is not enabled but no static IP address and/or subnet mask was written to the device for Profile 1.";
                                break;

                            case 4:
                                verboseMessageForTextBox = "Test was unsuccessful because no static gateway address was defined.\n";
                                GUIstatusBar.Content = "Test unsuccessful: No static gateway.";
                                verboseMessageForMessageBox = "The device failed to connect to Server 1 via Profile 1, because DHCP is not enabled but no static gateway address was written to the device for Profile 1.";
                                break;

                            case 5:
                                verboseMessageForTextBox = "Test was unsuccessful because no static DNS1 or DNS2 address was defined.\n";
                                GUIstatusBar.Content = "Test unsuccessful: No static DNS.";
                                verboseMessageForMessageBox = "The device failed to connect to Server 1 via Profile 1, because DHCP is not enabled but no static DNS1 or DNS2 address was written to the device for Profile 1.";
                                break;

                            case 6:
                                verboseMessageForTextBox = "Test was unsuccessful because the access point (SSID) could not be located.\n";
                                GUIstatusBar.Content = "Test unsuccessful: Access point (SSID) not found.";
                                verboseMessageForMessageBox = "The device failed to connect to Server 1 via Profile 1, because no access point matches the SSID written to the device for Profile 1.";
                                break;

                            case 7:
                                verboseMessageForTextBox = "Test was unsuccessful because association with the access point (SSID) failed.\n";
                                GUIstatusBar.Content = "Test unsuccessful: Association failed.";
                                verboseMessageForMessageBox = "The device failed to connect to Server 1 via Profile 1, because association failed for the SSID written to the device for Profile 1.";
                                break;

                            case 8:
                                verboseMessageForTextBox = "Test was unsuccessful because of an IP socket address bind failure.\n";
                                GUIstatusBar.Content = "Test unsuccessful: IP socket bind failed.";
                                verboseMessageForMessageBox = "The device failed to connect to Server 1 via Profile 1, because the IP address written to the device for Profile 1 (or assigned by a DHCP server) could not be bound to a network socket.";
                                break;

                            case 9:
                                verboseMessageForTextBox = "Test was unsuccessful because no DHCP lease could be obtained from the access point.\n";
                                GUIstatusBar.Content = "Test unsuccessful: No DHCP lease.";
                                verboseMessageForMessageBox = "The device failed to connect to Server 1 via Profile 1, because no DHCP lease could be obtained after associating with the SSID written to the device for Profile 1.";
                                break;

                            case 10:
                                verboseMessageForTextBox = "Test was unsuccessful because DNS lookup failed for Server 1's hostname.\n";
                                GUIstatusBar.Content = "Test unsuccessful: DNS lookup failed.";
                                verboseMessageForMessageBox = "The device failed to connect to Server 1 via Profile 1, because DNS lookup failed for the Server 1 domain (hostname) address written to the device.  However, the device successfully associated with the SSID written to the device for Profile 1, and successfully obtained a DHCP lease or used static addresses per Profile 1.";
                                break;

                            case 11:
                                verboseMessageForTextBox = "Test was unsuccessful because connection to Server 1 port 443 failed.\n";
                                GUIstatusBar.Content = "Test unsuccessful: port 443 inaccessible.";
                                verboseMessageForMessageBox = "The device failed to connect to Server 1 via Profile 1, because the device could not establish a TCP connection to port 443 at the Server 1 domain/IP address written to the device.  However, the device successfully associated with the SSID written to the device for Profile 1, and successfully obtained a DHCP lease or used static addresses per Profile 1, and successfully performed a DNS lookup for the server's domain (hostname) address if required.";
                                break;

                            default:
                                verboseMessageForTextBox = "Test was unsuccessful because unknown error number '" + errorResult.ToString() + "' occurred.\n";
                                GUIstatusBar.Content = "Test unsuccessful (unknown error).";
                                verboseMessageForMessageBox = "The device failed to connect to Server 1 via Profile 1, because unknown error number '" + errorResult.ToString() + "' occurred.";
                                break;
                        }

                        textBoxCommunicationLog.Text += verboseMessageForTextBox;

                        MessageBox.Show(
                        verboseMessageForMessageBox,
                        "Status",
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);

                    }
                }
                else
                {
                    textBoxCommunicationLog.Text += "The device apparently failed to connect to the server via Profile 1, because the device did not respond, or responded with unintelligible data.\n";
                    GUIstatusBar.Content = "Device failed to respond.";

                    MessageBox.Show(
                        "The device apparently failed to connect to the server via Profile 1, because the device did not respond, or responded with unintelligible data.",
                        "Status",
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                }
            }
            catch (Exception e1)
            {
                // A serial error other than a timeout (e.g. the device is unplugged) ends the test.
                COMPort.CloseSerialPort();
                awaitingResultsPopup.IsOpen = false;
                gridWholeWindow.IsEnabled = true;
                gridWholeWindow.Cursor = tempCursor;
                MessageBox.Show("Exception " + e1.ToString() + ".\nOperation terminated!\n", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }


        private void buttonUpgradeFirmware_Click(object sender, RoutedEventArgs e)
        {
            // Find out what type of firmware the user wants to push to the device
            string typeOfFirmwareToUpdate = (string)((ComboBoxItem)comboBoxFirmwareType.Items[comboBoxFirmwareType.SelectedIndex]).Content;

            textBoxCommunicationLog.Text += "Upgrade firmware button pressed.  Sending " + typeOfFirmwareToUpdate + " firmware file '" + tblabelFirmwareFile.Text + "' to the device...\n";

            COMPort.OpenSerialPort(COMPort.activeComPort);

            // The whole file is read into memory before any packet is sent.
            byte[] binaryFirmwareFile = File.ReadAllBytes(upgradeFirmwareFileName);

            string messageToDevice = "";

            // Create the message type code sent to the device
            if (typeOfFirmwareToUpdate == "Clock")
            {
                // Com, Sensor and Bridge all share the '$' type code; only Clock and Radio have
                // codes of their own.
                messageToDevice = '*'.ToString();
            }
            else if (typeOfFirmwareToUpdate == "Com")
            {
                messageToDevice = '$'.ToString();
            }
            else if (typeOfFirmwareToUpdate == "Radio")
            {
                messageToDevice = '%'.ToString();
            }
            else if (typeOfFirmwareToUpdate == "Sensor")
            {
                messageToDevice = '$'.ToString();
            }
            else if (typeOfFirmwareToUpdate == "Bridge")
            {
                messageToDevice = '$'.ToString();
            }
            else
            {
                textBoxCommunicationLog.Text += "WARNING: " + MethodBase.GetCurrentMethod().Name + "Unknown firmware upgrade type" + "\n";
                // Returning here happens after the port was opened and leaves it open.
                return;
            }

            // Concatenate the firmware file name and the firmware file into the message to be sent to the device.
            // Pad the file name with spaces.
            messageToDevice += tblabelFirmwareFile.Text.PadRight(64);
            // Each byte becomes one char with the same code (0-255), so the file passes through
            // the string-based transport byte for byte. The string is later encoded for sending,
            // and the shown code does not show that encoding.
            messageToDevice += new string(binaryFirmwareFile.Select(Convert.ToChar).ToArray());

            // Determine the message length and pad it in front
            messageToDevice = MessageLength.ToHex(6 + messageToDevice.Length) + messageToDevice;

            // Parse it into an array of packets
            List<string> packetCollection = NullL2Transport.CreatePackets(messageToDevice);

            gridWholeWindow.IsEnabled = false;

            // Enable the progress bar
            labelProgressBar2.Content = "Sending data to device...";
            labelProgressBar2.Visibility = Visibility.Visible;
            progressBar2.Value = 0;
            progressBar2.Visibility = Visibility.Visible;
            labelFirmwareUpgradeInstructions.Visibility = Visibility.Visible;

            int packetCount = 1;

            //
            // The first response should be the ACK ('|')
            //
            string tempSerialPortResponseString = "";
            int tries = 0;

            foreach (string message in packetCollection)
            {
                try
                {
                    // A send error closes the port and hides the progress bar.
                    COMPort.SendSerialPort(message);
                }
                catch (Exception e1)
                {
                    COMPort.CloseSerialPort();
                    labelProgressBar2.Visibility = Visibility.Hidden;
                    progressBar2.Visibility = Visibility.Hidden;
                    gridWholeWindow.IsEnabled = true;

                    MessageBox.Show(
                                "Exception " + e1.ToString() + ".\nOperation terminated!\n",
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                    return;
                }
                // packetCount is incremented after it is used, so the bar reaches 100 on the last
                // packet. Integer division rounds the percentage down.
                progressBar2.Value = ((packetCount++) * 100) / packetCollection.Count;

                // If this is the last packet, then set up to capture the device disconnect.
                if (packetCount > packetCollection.Count)
                {
                    // The device may restart after the last packet, so a dropped connection from
                    // here on is expected rather than an error.
                    expectAbruptDisconnection = true;
                }

                Wait(10);

                // Wait for and find the serial port response to the message we sent to the device
                bool ackReceived = false;
                tries = 0;

                // Each packet is sent only after the previous one has been acknowledged with '|'.
                // Up to 25 read timeouts are allowed per packet, because the device may be slow
                // while it stores firmware.
                while ((ackReceived == false) & (tries < 25))
                {
                    try
                    {
                        // Text left over from earlier reads stays at the front of the buffer. If
                        // it does not start with '|', this packet's ACK can never be seen.
                        tempSerialPortResponseString += COMPort.ReadSerialPort();
                        ackReceived = (tempSerialPortResponseString.Length >= 1) && (tempSerialPortResponseString.ElementAt(0).Equals('|'));
                        if (ackReceived)
                        {
                            // We already captured the first ACK character, remove it from the front
                            tempSerialPortResponseString = tempSerialPortResponseString.Substring(1);
                        }
                    }
                    catch (TimeoutException)
                    {
                        tries++;
                    }
                }

                // If we failed to receive a response from the device
                if (!ackReceived)
                {
                    COMPort.CloseSerialPort();
                    labelProgressBar2.Visibility = Visibility.Hidden;
                    progressBar2.Visibility = Visibility.Hidden;
                    gridWholeWindow.IsEnabled = true;
                    textBoxCommunicationLog.Text += "Data could not be sent to the device, because the device failed to respond.\n";
                    GUIstatusBar.Content = "Device failed to respond.";

                    MessageBox.Show(
                                "Data could not be sent to the device, because the device failed to respond.",
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);

                    return;
                }
            } // end foreach message

            //
            // Wait until we've received the other end's messages
            //
            bool transferCompleted = false;

            bool transferFailed = false;

            // Read any messages coming from the other device
            string tempMessageString = "";

            int attemptCount = 0;
            bool validated = false;

            // Continue receiving packets until either the timeout duration passes, or we receive confirmation that the other end rec'd all
            while ((transferCompleted == false) && (transferFailed == false) && (attemptCount * 4 < 600))
            {
                tries = 0;
                validated = !NullL2Transport.ValidateNullL2TransportLayer(tempSerialPortResponseString);

                // Wait for and find the serial port response to the message we sent to the device
                while ((!validated) && (tries < 4))
                {
                    try
                    {
                        tempSerialPortResponseString += COMPort.ReadSerialPort();
                        validated = !NullL2Transport.ValidateNullL2TransportLayer(tempSerialPortResponseString);
                    }
                    catch (TimeoutException)
                    {
                        tries++;
                    }
                }

                if (validated)
                {
                    // Send ACK to acknowledge receipt and processing of the data packet from the device
                    COMPort.SendSerialPort(Encoding.ASCII.GetString(new Byte[] { 0x7C }));

                    // Remove the extraneous pieces of the data packet, and keep just the body.
                    tempMessageString += tempSerialPortResponseString.Substring(NullL2Transport.headerLength, NullL2Transport.payloadLength);
                    if (tempSerialPortResponseString.Length > NullL2Transport.frameLength)
                    {
                        tempSerialPortResponseString = tempSerialPortResponseString.Substring(NullL2Transport.frameLength);
                    }
                    else
                    {
                        tempSerialPortResponseString = "";
                    }

                    // Find the message type embedded in the message
                    SensorMessageCodes deviceAckCode = 0;
                    SensorMessageCodes deviceNackCode = 0;

                    // Create the update code the device should send back
                    if (typeOfFirmwareToUpdate == "Clock")
                    {
                        deviceAckCode = SensorMessageCodes.UpdateClock;
                        deviceNackCode = SensorMessageCodes.UpdateClockNack;
                    }
                    else if (typeOfFirmwareToUpdate == "Com")
                    {
                        deviceAckCode = SensorMessageCodes.UpdateDevice;
                        deviceNackCode = SensorMessageCodes.UpdateDeviceNack;
                    }
                    else if (typeOfFirmwareToUpdate == "Radio")
                    {
                        deviceAckCode = SensorMessageCodes.UpdateRadio;
                        deviceNackCode = SensorMessageCodes.UpdateRadioNack;
                    }
                    else if (typeOfFirmwareToUpdate == "Sensor")
                    {
                        deviceAckCode = SensorMessageCodes.UpdateDevice;
                        deviceNackCode = SensorMessageCodes.UpdateDeviceNack;
                    }
                    else if (typeOfFirmwareToUpdate == "Bridge")
                    {
                        deviceAckCode = SensorMessageCodes.UpdateDevice;
                        deviceNackCode = SensorMessageCodes.UpdateDeviceNack;
                    }
                    else
                    {
                        textBoxCommunicationLog.Text += "WARNING: " + MethodBase.GetCurrentMethod().Name + "Unknown firmware upgrade type" + "\n";
                        // This return would skip closing the port and re-enabling the window. It
                        // cannot run, because unknown types already returned before sending.
                        return;
                    }

                    // Check to see if we've got a complete message yet
                    transferCompleted = tempMessageString.ElementAt(6).Equals((char)deviceAckCode) & (tempMessageString.Length >= MessageLength.FromHex(tempMessageString.Substring(0, 6)));
                    transferFailed = tempMessageString.ElementAt(6).Equals((char)deviceNackCode) & (tempMessageString.Length >= MessageLength.FromHex(tempMessageString.Substring(0, 6)));

                    // Delete anything that was tacked onto the end of the payload
                    if (transferCompleted || transferFailed)
                    {
                        tempMessageString = tempMessageString.Substring(0, (int)MessageLength.FromHex(tempMessageString.Substring(0, 6)));
                    }
                } // end if valid body received
                else
                {
                    attemptCount++;
                }
            }

            COMPort.CloseSerialPort();
            labelProgressBar2.Visibility = Visibility.Hidden;
            progressBar2.Visibility = Visibility.Hidden;
            gridWholeWindow.IsEnabled = true;

            // Read the response we got from the device
            if (transferCompleted == true)
            {
                textBoxCommunicationLog.Text += "The device reported that firmware data was received successfully.";
                // On success no message box is shown; the device is left to restart on its own.
                GUIstatusBar.Content = "Firmware transferred... Wait for \"Con\" display.";
            }
            else if (transferFailed == true)
            {
                textBoxCommunicationLog.Text += "The device reported that the firmware upgrade FAILED.\n";
                GUIstatusBar.Content = "Device reported failure.";

                MessageBox.Show(
                            "The device reported that the firmware upgrade FAILED.",
                            "Status",
                            MessageBoxButton.OK,
                            MessageBoxImage.Hand);
            }
            else
            {
                textBoxCommunicationLog.Text += "The firmware upgrade has apparently FAILED, because the device did not respond, or responded with unintelligible data.\n";
                GUIstatusBar.Content = "Device failed to respond.";

                MessageBox.Show(
                    "The firmware upgrade has apparently FAILED, because the device did not respond, or responded with unintelligible data.",
                    "Status",
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }



        }


        private void MenuItem_File_PageSetup_Click(object sender, RoutedEventArgs e)
        {
            // This only shows a notice and takes no other action.
            MessageBox.Show("(Page Setup has not yet been implemented yet)");
        }

        private void MenuItem_File_PrintPreview_Click(object sender, RoutedEventArgs e)
        {
            // Dim the main window to make the popup stand out.
            Opacity = 0.9;

            // Instantiate the print preview window
            Window8 printPreviewWindow = new Window8();

            // Set the new window's owner to this window.  This allows us to make effects on both windows' opacity
            printPreviewWindow.Owner = this;

            // Create a fixed-page image of the documents for the print preview window
            printPreviewWindow.printPreviewer.Document = CreatePrintDocument();


            // Draw the POPUP WINDOW ITSELF now
            printPreviewWindow.ShowDialog(); 

            // Restore Main Frame Opacity after Popup
            Opacity = 1.0;


        }

        private void MenuItem_File_Print_Click(object sender, RoutedEventArgs e)
        {
            // Invoke the default print function
            PrintProfiles();
        }

        private void Button_Toolbar_Print_Click(object sender, RoutedEventArgs e)
        {
            // Invoke the default print function
            PrintProfiles();
        }

        void PrintProfiles()
        {
            // Create a new dialog
            var printDialog1 = new System.Windows.Controls.PrintDialog();

            // Set up the dialog to allow a range of pages and/or the current page
            printDialog1.PageRangeSelection = PageRangeSelection.AllPages;
            // UserPageRangeEnabled only lets the user choose a page range; PrintDocument below
            // always prints the whole paginator.
            printDialog1.UserPageRangeEnabled = true;

            // Show the dialog
            var result = printDialog1.ShowDialog();

            // ShowDialog returns a nullable bool, so false and null both mean cancelled.
            if (result == true)
            {
                // Create a fixed-page image of the documents
                FixedDocument fd = CreatePrintDocument();

                // Update the fixed document size based on the dialog's information.  Thankfully, the PrintableArea members
                // are automatically updated and don't require recalculation based on the XML retrieved earlier from the printer.
                fd.DocumentPaginator.PageSize = new Size(printDialog1.PrintableAreaWidth, printDialog1.PrintableAreaHeight);

                // Print from the fixed document
                printDialog1.PrintDocument(fd.DocumentPaginator, "LordaTra");

                GUIstatusBar.Content = "Configuration printed.";
            }

        }



    }
}
