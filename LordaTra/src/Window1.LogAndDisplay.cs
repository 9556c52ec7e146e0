/*
 * Event handlers for the main window's log panel and time settings. The expand/collapse button
 * moves the log grid between two containers and resizes the window. The date and time checkboxes
 * and radio buttons switch dependent controls on or off. The NTP-only checkbox clears the two
 * management system address boxes, or refills them from a default XML settings file beside the
 * executable. Each address change is appended to the shared communication log text as a line
 * starting with an HH:mm:ss.mmm timestamp.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace LordaTra
{
    public partial class Window1 : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// The button's own label is the only record of the panel state, so each click reads it and
        /// swaps it to the opposite value.
        /// </summary>
        private void buttonExpandCollapseLog_Click(object sender, RoutedEventArgs e)
        {
            MustangDevice.ReportMethodEntry();

            if (buttonExpandCollapseLog.Content.ToString().Equals("Expand", System.StringComparison.Ordinal))
            {
                buttonExpandCollapseLog.Content = "Collapse";
                CustomWidth = 1400;
                columnDefinition1.Width = new GridLength(1, GridUnitType.Star);

                // A WPF element can have only one logical parent, so it must be removed from its
                // old container before it is added to the new one, or Add throws.
                gridCommLog.Children.Remove(gridCommLogElements);
                gridWholeWindow.Children.Add(gridCommLogElements);
                Grid.SetColumn(gridCommLogElements, 1);
            }
            else if (buttonExpandCollapseLog.Content.ToString().Equals("Collapse", System.StringComparison.Ordinal))
            {
                buttonExpandCollapseLog.Content = "Expand";
                CustomWidth = 700;
                columnDefinition1.Width = new GridLength(0, GridUnitType.Star);

                gridWholeWindow.Children.Remove(gridCommLogElements);
                gridCommLog.Children.Add(gridCommLogElements);
                Grid.SetColumn(gridCommLogElements, 0);
            }
            else
            {
                // The label is compared by exact, case-sensitive match, so any initial label other
                // than "Expand" or "Collapse" makes the first click throw.
                throw new InvalidOperationException("Invalid communication log expand//collapse button state");
            }
        }

        private void radioButton24Hr_Checked(object sender, RoutedEventArgs e)
        {
            // The PM indication option stays enabled only while 24-hour display is not selected.
            checkBoxSHowPmIndication.IsEnabled = false;
        }

        private void radioButton24Hr_Unchecked(object sender, RoutedEventArgs e)
        {
            checkBoxSHowPmIndication.IsEnabled = true;
        }

        private void checkBoxDisplayDateAndTime_Checked(object sender, RoutedEventArgs e)
        {
            labelTimeDisplayPeriodseconds.IsEnabled = true;
            textBoxTimeDisplayPeriod.IsEnabled = true;
            buttonTimeDisplayPeriodUp.IsEnabled = true;
            buttonTimeDisplayPeriodDown.IsEnabled = true;

            // Only an exactly empty box gets the default period of 1; whitespace is left as it is.
            if (textBoxTimeDisplayPeriod.Text.Equals("", System.StringComparison.Ordinal))
            {
                textBoxTimeDisplayPeriod.Text = "1";
            }
        }

        private void checkBoxDisplayDateAndTime_Unchecked(object sender, RoutedEventArgs e)
        {
            labelTimeDisplayPeriodseconds.IsEnabled = false;
            textBoxTimeDisplayPeriod.IsEnabled = false;
            buttonTimeDisplayPeriodUp.IsEnabled = false;
            buttonTimeDisplayPeriodDown.IsEnabled = false;
        }

        private void checkBoxNtpServerTimeOnly_Checked(object sender, RoutedEventArgs e)
        {
            MustangDevice.ReportMethodEntry();

            textBoxServer1IpAddress.Text = "";
            textBoxServer2IpAddress.Text = "";

            // The fields were cleared just above, so these log lines record empty quoted
            // addresses.
            MustangDevice.communicationLog.Text += DateTime.Now.ToString("HH:mm:ss") + "." + DateTime.Now.Millisecond.ToString("000") + " MgmtSystem 1 address set to \"" + textBoxServer1IpAddress.Text + "\"\n";
            MustangDevice.communicationLog.Text += DateTime.Now.ToString("HH:mm:ss") + "." + DateTime.Now.Millisecond.ToString("000") + " MgmtSystem 2 address set to \"" + textBoxServer2IpAddress.Text + "\"\n";
        }

        private void checkBoxNtpServerTimeOnly_Unchecked(object sender, RoutedEventArgs e)
        {
            MustangDevice.ReportMethodEntry();

            // The defaults file is looked up in the directory holding the executing assembly, not
            // the working directory.
            string thisAssemblyLocation = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Built-in fallback addresses are set first and stay in place if any step of reading
            // the file fails.
            textBoxServer1IpAddress.Text = "deviceapi.timeservice.example";
            textBoxServer2IpAddress.Text = "deviceapi-alt.timeservice.example";

            try
            {
                //     Read the default config file's text.
                var configSettingsText = System.IO.File.ReadAllText(thisAssemblyLocation + @"\DefaultClockFactoryConfigSettings.xml");

                //     Load everything into an XmlDocument object.
                XmlDocument defaultConfigSettings = new XmlDocument();
                defaultConfigSettings.LoadXml(configSettingsText);

                //     The strings above will only be overwritten if we can read their
                //     values from the XML file.
                textBoxServer1IpAddress.Text = defaultConfigSettings.SelectSingleNode("/Message/DeviceSettings/MgmtSystemAddress1").InnerText;
                // If a node is missing, SelectSingleNode returns null and InnerText throws, which
                // is caught below. If only the second node fails, box 1 keeps the file value and
                // box 2 keeps its fallback.
                textBoxServer2IpAddress.Text = defaultConfigSettings.SelectSingleNode("/Message/DeviceSettings/MgmtSystemAddress2").InnerText;
            }
            catch (Exception ex)
            {
                // The error is written to the communication log and not rethrown, so the handler
                // still goes on to log whatever addresses the boxes now hold.
                MustangDevice.communicationLog.Text += "\nERROR: " + System.Reflection.MethodInfo.GetCurrentMethod().Name.ToString() + " failed. " + ex.ToString() + "\n\n";
            }

            MustangDevice.communicationLog.Text += DateTime.Now.ToString("HH:mm:ss") + "." + DateTime.Now.Millisecond.ToString("000") + " MgmtSystem 1 address set to \"" + textBoxServer1IpAddress.Text + "\" from DefaultClockFactoryConfigSettings.xml\n";
            MustangDevice.communicationLog.Text += DateTime.Now.ToString("HH:mm:ss") + "." + DateTime.Now.Millisecond.ToString("000") + " MgmtSystem 2 address set to \"" + textBoxServer2IpAddress.Text + "\" from DefaultClockFactoryConfigSettings.xml\n";
        }
    }
}
