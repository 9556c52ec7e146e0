/*
 * Privileged mode window, owned by Window1, that gathers a regulatory domain and up to two sensor
 * calibration values and writes them to the device. Each calibration button opens a modal Window5
 * and keeps its trimmed result in a field and a label. The write button gets Window1 from Owner,
 * uses its ConnectIfNeeded, SendAndReceive, communication log and status bar, and builds the
 * message from RegulateCalibrate XML. The nested lists pair device type codes with descriptions.
 * Factory configuration is handed to a modal Window6.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace LordaTra
{
    /// <summary>
    /// Interaction logic for Window3.xaml: the privileged mode window, opened from Window1. It
    /// opens the factory configuration (Window6), the calibration of a sensor channel (Window5),
    /// and sends the regulatory domain and the calibration values to the device.
    /// </summary>
    public partial class Window3 : Window
    {
        //======
        // DEVICE TYPE LISTS (code, description)
        //======

        internal class SensorTypes
        {
            /// <summary>
            /// Sensor types have a single entry.
            /// </summary>
            public List<Tuple<string, string>> selection = new List<Tuple<string, string>>
            {
                Tuple.Create("T102", "Temperature Sensor")
            };
        }

        internal class ClockTypes
        {
            /// <summary>
            /// The codes are strings, and Window1 compares them as strings, for example "196" to
            /// "199" when it decides whether the day of the week can be shown.
            /// </summary>
            public List<Tuple<string, string>> selection = new List<Tuple<string, string>>
            {
                Tuple.Create("96", "Analog Clock"),
                Tuple.Create("196", "Sync Digital Clock, 2.5 in. LED"),
                Tuple.Create("197", "Sync Digital Clock, 4 in. LED"),
                Tuple.Create("198", "Sync Digital Clock, 2.5 in. LED (Nuvoton)"),
                Tuple.Create("199", "Sync Digital Clock, 4 in. LED (Nuvoton)"),
                Tuple.Create("202", "Sync Digital Clock, 2.5 in. LED with Day (Nuvoton)"),
                Tuple.Create("212", "Sync Analog Clock, 12 in. (Nuvoton)"),
                Tuple.Create("214", "Sync Analog Clock, 16 in. (Nuvoton)"),
                Tuple.Create("215", "Sync Analog Clock, 12 in. Battery (Nuvoton)"),
                Tuple.Create("BC100", "Clock Bridge"),
                Tuple.Create("BC100-E", "Clock Bridge, Ethernet")
            };
        }

        /// <summary>
        /// The part numbers (part number, description) of a Nuvoton clock type. Each type has one
        /// part number here, its own type code; add the maker's part numbers of a type here.
        /// </summary>
        internal class NuvotonClockPartNumbers
        {
            public List<Tuple<string, string>> GetPartNumbersForType(string sku)
            {
                // A fresh ClockTypes list is built on each call and matched by exact,
                // case-sensitive equality. "212" gives the one entry ("212", "Sync Analog Clock,
                // 12 in. (Nuvoton)"), while "bc100" or an unknown code gives an empty list.
                return new ClockTypes().selection.Where(selection => selection.Item1 == sku).ToList();
            }
        }

        //======
        // CALIBRATION VALUES (adjusted values from Window5)
        //======

        private string sensor1CalibrationValue = "";
        /// <summary>
        /// Both values start empty and change only when a Window5 dialog returns true. An
        /// uncalibrated channel is sent as an empty string.
        /// </summary>
        private string sensor2CalibrationValue = "";

        //==========
        // CONSTRUCTOR
        //==========

        public Window3()
        {
            InitializeComponent();
        }

        private void buttonFactoryConfiguration_Click(object sender, RoutedEventArgs e)
        {
            MustangDevice.ReportMethodEntry();

            // Window6 reaches Window1 through its owner, this window
            Window6 w = new Window6();
            w.Owner = this;
            // ShowDialog blocks this window until Window6 closes.
            w.ShowDialog();
        }

        private void buttonCalibrateChannel1_Click(object sender, RoutedEventArgs e)
        {
            CalibrateChannel(1);
        }

        private void buttonCalibrateChannel2_Click(object sender, RoutedEventArgs e)
        {
            CalibrateChannel(2);
        }

        private void CalibrateChannel(int channel)
        {
            MustangDevice.ReportMethodEntry();

            // Modal dialog box to retrieve the adjusted value of the channel
            Window5 w = new Window5(channel);
            w.Owner = this;
            // ShowDialog returns a nullable bool, so false and null both count as a cancel and
            // leave the stored value and label unchanged.
            if (true == w.ShowDialog())
            {
                string value = w.textBoxAdjustedValue.Text.Trim();
                if (1 == channel)
                {
                    sensor1CalibrationValue = value;
                    labelSensor1CalibrationValue.Content = value;
                }
                else
                {
                    sensor2CalibrationValue = value;
                    labelSensor2CalibrationValue.Content = value;
                }
            }
        }

        private void buttonWriteRegulateCalibrate_Click(object sender, RoutedEventArgs e)
        {
            MustangDevice.ReportMethodEntry();

            // The cast needs Window1 as the owner, which MenuItem_PrivilegedMode_Click sets. Any
            // other owner makes it throw.
            Window1 w1 = (Window1)Owner;
            w1.textBoxCommunicationLog.Text += "Checking to see if device is currently connected...\n";
            // If no connection is made, nothing is built or sent.
            if (!w1.ConnectIfNeeded()) { return; }

            // The protocol version is read when the button is clicked, so it follows the device
            // that is connected at that moment.
            RegulateCalibrate rc = new RegulateCalibrate
            {
                protocolVersion = MustangDevice.currentXmlProtocolVersion,
                regulatoryDomain = textBoxRegulatoryDomain.Text.Trim(),
                sensor1CalibrationValue = sensor1CalibrationValue,
                sensor2CalibrationValue = sensor2CalibrationValue
            };
            string xml = rc.CreateRegulateCalibrateXML();
            w1.textBoxCommunicationLog.Text += "Attempting to send the following Regulate-Calibrate data to the device:\n" + xml + "\n";

            // No second click while the port is in use
            IsEnabled = false;
            // The message is the RegulateCalibrate code character followed by the XML. The same
            // code and the Nack code are passed as the two expected reply codes.
            string reply = w1.SendAndReceive(((char)SensorMessageCodes.RegulateCalibrate).ToString() + xml, (char)SensorMessageCodes.RegulateCalibrate, (char)SensorMessageCodes.RegulateCalibrateNack);
            // The window is enabled again whatever the reply is.
            IsEnabled = true;

            // An empty reply covers both silence and data that could not be understood.
            if (reply.Length == 0)
            {
                w1.textBoxCommunicationLog.Text += "Regulate-Calibrate has apparently FAILED, because the device did not respond, or responded with unintelligible data.\n";
                w1.GUIstatusBar.Content = "Device failed to respond.";
                MessageBox.Show("Regulate-Calibrate has apparently FAILED, because the device did not respond, or responded with unintelligible data.", "Status", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // Only the RegulateCalibrate code at index 6 of the reply counts as success. Any other
            // character, the Nack code included, is reported as a refusal.
            if (!reply.ElementAt(6).Equals((char)SensorMessageCodes.RegulateCalibrate))
            {
                w1.textBoxCommunicationLog.Text += "The device reported that Regulate-Calibrate FAILED.\n";
                w1.GUIstatusBar.Content = "Regulate-Calibrate failed.";
                MessageBox.Show("The device reported that Regulate-Calibrate FAILED.", "Status", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            w1.textBoxCommunicationLog.Text += "The device reported that Regulate-Calibrate was performed successfully.\n";
            w1.GUIstatusBar.Content = "Regulate-Calibrate written OK.";
            MessageBox.Show("The device reported that Regulate-Calibrate was performed successfully.", "Status", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
