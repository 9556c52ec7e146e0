using System;
using System.IO;
using System.Windows;

namespace LordaTra
{
    public partial class Window1 : Window
    {
        #region Configuration files

        /// <summary>
        /// Save (saveAs false) writes to the last file used, and asks for a file name only when
        /// there is none yet. Save As always asks. The file holds the same Write Config XML that
        /// WriteToDevice sends, encrypted with the current password.
        /// </summary>
        private void SaveConfig(bool saveAs)
        {
            MustangDevice.ReportMethodEntry();

            string pathFile = PersistentStorageFile.GetLastPWG();
            if (saveAs || (0 == pathFile.Length))
            {
                Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
                dialog.Filter = "Configuration Files|*.pwg";
                dialog.DefaultExt = ".pwg";
                if (dialog.ShowDialog() != true)
                {
                    return;
                }
                pathFile = dialog.FileName;
            }

            // A file keeps the whole configuration, so it is written as not crossing protocol
            // versions (WriteConfig leaves settings out of a cross-configuration for a device).
            string loadedVersion = MustangDevice.loadedConfigurationXmlProtocolVersion;
            MustangDevice.loadedConfigurationXmlProtocolVersion = "";
            ConfigurationFile.WriteConfigFile(pathFile, CreateWriteConfigFromScreen().CreateWriteConfigXML());
            MustangDevice.loadedConfigurationXmlProtocolVersion = loadedVersion;
            PersistentStorageFile.SaveLastPWG(pathFile);
            this.Title = "LordaTra - " + Path.GetFileName(pathFile);
            textBoxCommunicationLog.Text += "Configuration saved to " + pathFile + "\n";
            GUIstatusBar.Content = "Configuration saved.";
        }

        private void Button_Toolbar_Open_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "Configuration Files|*.pwg";
            // The dialog starts in the folder of the last file opened or saved.
            string lastFile = PersistentStorageFile.GetLastPWG();
            if (lastFile.Length > 0)
            {
                dialog.InitialDirectory = Path.GetDirectoryName(lastFile);
            }
            if (dialog.ShowDialog() == true)
            {
                OpenConfigFile(dialog.FileName);
            }
        }

        /// <summary>
        /// Opens a configuration file and shows it. A file that is missing, cannot be decrypted
        /// with the current password or cannot be parsed is reported and nothing changes.
        /// </summary>
        private void OpenConfigFile(string pathFile)
        {
            MustangDevice.ReportMethodEntry();

            // ValidateConfigFile returns true on any failure, so find out which one it was.
            if (ConfigurationFile.ValidateConfigFile(pathFile))
            {
                string msg;
                if (!File.Exists(pathFile))
                {
                    msg = "The configuration file " + pathFile + " could not be found.";
                }
                else if (0 == ConfigurationFile.ReadConfigFile(pathFile).Length)
                {
                    msg = "The configuration file " + pathFile + " could not be opened with the current password.\n\nPlease set the password the file was saved with (click 'Password') and open the file again.";
                }
                else
                {
                    msg = "The configuration file " + pathFile + " could not be opened, because its contents could not be parsed.";
                }
                textBoxCommunicationLog.Text += msg + "\n";
                GUIstatusBar.Content = "Configuration file not opened.";
                MessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // ParseWriteConfigXML also sets the loaded-configuration version from the file.
            WriteConfig config = new WriteConfig();
            config.ParseWriteConfigXML(ConfigurationFile.ReadConfigFile(pathFile));
            // A connected device keeps its own version; WriteConfig then writes the file's settings
            // across the versions (cross-configuration).
            if (!connected)
            {
                MustangDevice.currentXmlProtocolVersion = config.protocolVersion;
                MustangDevice.consistencyCheckXmlProtocolVersion = config.protocolVersion;
                MustangDevice.currentMustangFamily = DetectMustangFamily(config.protocolVersion, "");
            }

            ShowConfiguration(config);
            // A configuration that is not viewable shows the Load File tab instead.
            HandleViewable(pathFile);

            PersistentStorageFile.SaveLastPWG(pathFile);
            this.Title = "LordaTra - " + Path.GetFileName(pathFile);
            textBoxCommunicationLog.Text += "Configuration file " + pathFile + " opened.\n";
            GUIstatusBar.Content = "Configuration file opened.";
        }

        /// <summary>
        /// ReadConfig carries the same field names as WriteConfig, so a configuration read from a
        /// device is copied field by field and shown the same way as one opened from a file.
        /// Fields that WriteConfig does not have (the clock type) are skipped.
        /// </summary>
        private void ShowConfiguration(ReadConfig config)
        {
            WriteConfig c = new WriteConfig();
            foreach (System.Reflection.FieldInfo field in typeof(ReadConfig).GetFields())
            {
                System.Reflection.FieldInfo target = typeof(WriteConfig).GetField(field.Name);
                if (target != null)
                {
                    target.SetValue(c, field.GetValue(config));
                }
            }
            ShowConfiguration(c);
        }

        /// <summary>
        /// Fills the screen and the stored profiles from a configuration. The protocol version and
        /// family are set by the caller. The UI labels "No Security" and "No Authentication" are
        /// shown for the device's "None", the inverse of WriteToDevice.
        /// </summary>
        private void ShowConfiguration(WriteConfig c)
        {
            MustangDevice.ReportMethodEntry();

            // The profile lists fit the version before the mode switch names their entries.
            BackwardsCompatibilityCheck();

            // A configuration that came from OneVue carries an account key. The mode is switched
            // before the profiles are filled, because AMP mode clears the profile names and IDs,
            // and before the viewable flag is set, because AMP mode marks the configuration
            // viewable.
            accountKey = c.accountKey;
            OneVueAMPmodeSwitch((accountKey.Length > 0) ? OperatingMode.WriteConfigToDevice : OperatingMode.AMPmode);
            configViewable = (c.viewable != "false");

            // wireless and wired profiles

            wirelessTabContent[0].ProfileName = c.wirelessProfile1ProfileName;
            wirelessTabContent[0].ProfileID = c.wirelessProfile1ProfileID;
            wirelessTabContent[0].UseDHCP = ("Yes" == c.wirelessProfile1UseDHCP);
            wirelessTabContent[0].IPaddress = c.wirelessProfile1IPaddress;
            wirelessTabContent[0].SubnetMask = c.wirelessProfile1SubnetMask;
            wirelessTabContent[0].Gateway = c.wirelessProfile1Gateway;
            wirelessTabContent[0].DNS1 = c.wirelessProfile1DNS1;
            wirelessTabContent[0].DNS2 = c.wirelessProfile1DNS2;
            wirelessTabContent[0].SSID = c.wirelessProfile1SSID;
            wirelessTabContent[0].SecurityType = ("None" == c.wirelessProfile1SecurityType) ? "No Security" : c.wirelessProfile1SecurityType;
            wirelessTabContent[0].SecurityMode = c.wirelessProfile1SecurityMode;
            wirelessTabContent[0].SecurityKey = c.wirelessProfile1SecurityKey;
            wirelessTabContent[0].SecurityRadius = ("None" == c.wirelessProfile1SecurityRadius) ? "No Authentication" : c.wirelessProfile1SecurityRadius;
            wirelessTabContent[0].SecurityRadiusID = c.wirelessProfile1SecurityRadiusID;
            wirelessTabContent[0].SecurityRadiusPassword = c.wirelessProfile1SecurityRadiusPassword;

            wirelessTabContent[1].ProfileName = c.wirelessProfile2ProfileName;
            wirelessTabContent[1].ProfileID = c.wirelessProfile2ProfileID;
            wirelessTabContent[1].UseDHCP = ("Yes" == c.wirelessProfile2UseDHCP);
            wirelessTabContent[1].IPaddress = c.wirelessProfile2IPaddress;
            wirelessTabContent[1].SubnetMask = c.wirelessProfile2SubnetMask;
            wirelessTabContent[1].Gateway = c.wirelessProfile2Gateway;
            wirelessTabContent[1].DNS1 = c.wirelessProfile2DNS1;
            wirelessTabContent[1].DNS2 = c.wirelessProfile2DNS2;
            wirelessTabContent[1].SSID = c.wirelessProfile2SSID;
            wirelessTabContent[1].SecurityType = ("None" == c.wirelessProfile2SecurityType) ? "No Security" : c.wirelessProfile2SecurityType;
            wirelessTabContent[1].SecurityMode = c.wirelessProfile2SecurityMode;
            wirelessTabContent[1].SecurityKey = c.wirelessProfile2SecurityKey;
            wirelessTabContent[1].SecurityRadius = ("None" == c.wirelessProfile2SecurityRadius) ? "No Authentication" : c.wirelessProfile2SecurityRadius;
            wirelessTabContent[1].SecurityRadiusID = c.wirelessProfile2SecurityRadiusID;
            wirelessTabContent[1].SecurityRadiusPassword = c.wirelessProfile2SecurityRadiusPassword;

            wirelessTabContent[2].ProfileName = c.wirelessProfile3ProfileName;
            wirelessTabContent[2].ProfileID = c.wirelessProfile3ProfileID;
            wirelessTabContent[2].UseDHCP = ("Yes" == c.wirelessProfile3UseDHCP);
            wirelessTabContent[2].IPaddress = c.wirelessProfile3IPaddress;
            wirelessTabContent[2].SubnetMask = c.wirelessProfile3SubnetMask;
            wirelessTabContent[2].Gateway = c.wirelessProfile3Gateway;
            wirelessTabContent[2].DNS1 = c.wirelessProfile3DNS1;
            wirelessTabContent[2].DNS2 = c.wirelessProfile3DNS2;
            wirelessTabContent[2].SSID = c.wirelessProfile3SSID;
            wirelessTabContent[2].SecurityType = ("None" == c.wirelessProfile3SecurityType) ? "No Security" : c.wirelessProfile3SecurityType;
            wirelessTabContent[2].SecurityMode = c.wirelessProfile3SecurityMode;
            wirelessTabContent[2].SecurityKey = c.wirelessProfile3SecurityKey;
            wirelessTabContent[2].SecurityRadius = ("None" == c.wirelessProfile3SecurityRadius) ? "No Authentication" : c.wirelessProfile3SecurityRadius;
            wirelessTabContent[2].SecurityRadiusID = c.wirelessProfile3SecurityRadiusID;
            wirelessTabContent[2].SecurityRadiusPassword = c.wirelessProfile3SecurityRadiusPassword;

            wirelessTabContent[3].ProfileName = c.wirelessProfile4ProfileName;
            wirelessTabContent[3].ProfileID = c.wirelessProfile4ProfileID;
            wirelessTabContent[3].UseDHCP = ("Yes" == c.wirelessProfile4UseDHCP);
            wirelessTabContent[3].IPaddress = c.wirelessProfile4IPaddress;
            wirelessTabContent[3].SubnetMask = c.wirelessProfile4SubnetMask;
            wirelessTabContent[3].Gateway = c.wirelessProfile4Gateway;
            wirelessTabContent[3].DNS1 = c.wirelessProfile4DNS1;
            wirelessTabContent[3].DNS2 = c.wirelessProfile4DNS2;
            wirelessTabContent[3].SSID = c.wirelessProfile4SSID;
            wirelessTabContent[3].SecurityType = ("None" == c.wirelessProfile4SecurityType) ? "No Security" : c.wirelessProfile4SecurityType;
            wirelessTabContent[3].SecurityMode = c.wirelessProfile4SecurityMode;
            wirelessTabContent[3].SecurityKey = c.wirelessProfile4SecurityKey;
            wirelessTabContent[3].SecurityRadius = ("None" == c.wirelessProfile4SecurityRadius) ? "No Authentication" : c.wirelessProfile4SecurityRadius;
            wirelessTabContent[3].SecurityRadiusID = c.wirelessProfile4SecurityRadiusID;
            wirelessTabContent[3].SecurityRadiusPassword = c.wirelessProfile4SecurityRadiusPassword;

            wiredTabContent[0].ProfileName = c.wiredProfile1ProfileName;
            wiredTabContent[0].ProfileID = c.wiredProfile1ProfileID;
            wiredTabContent[0].UseDHCP = ("Yes" == c.wiredProfile1UseDHCP);
            wiredTabContent[0].IPaddress = c.wiredProfile1IPaddress;
            wiredTabContent[0].SubnetMask = c.wiredProfile1SubnetMask;
            wiredTabContent[0].Gateway = c.wiredProfile1Gateway;
            wiredTabContent[0].DNS1 = c.wiredProfile1DNS1;
            wiredTabContent[0].DNS2 = c.wiredProfile1DNS2;

            wiredTabContent[1].ProfileName = c.wiredProfile2ProfileName;
            wiredTabContent[1].ProfileID = c.wiredProfile2ProfileID;
            wiredTabContent[1].UseDHCP = ("Yes" == c.wiredProfile2UseDHCP);
            wiredTabContent[1].IPaddress = c.wiredProfile2IPaddress;
            wiredTabContent[1].SubnetMask = c.wiredProfile2SubnetMask;
            wiredTabContent[1].Gateway = c.wiredProfile2Gateway;
            wiredTabContent[1].DNS1 = c.wiredProfile2DNS1;
            wiredTabContent[1].DNS2 = c.wiredProfile2DNS2;

            // Time zone, check-in schedule, time servers and display options exist only for
            // protocol versions "3" and "4".
            if (MustangDevice.currentXmlProtocolVersion.Equals("3", StringComparison.Ordinal) || MustangDevice.currentXmlProtocolVersion.Equals("4", StringComparison.Ordinal))
            {
                // The combo box's values are the table's integer TimeZoneIndex. A device's clock
                // settings are optional, and a file of another version has none.
                if (c.timeZoneIndex.Length > 0)
                {
                    cmboTimeZone.SelectedValue = Convert.ToInt32(c.timeZoneIndex);
                }
                // Saving and writing need a time zone; one that DSTRules.csv lacks leaves none.
                if (cmboTimeZone.SelectedIndex < 0)
                {
                    textBoxCommunicationLog.Text += "Time zone " + c.timeZoneIndex + " is not in DSTRules.csv; the first time zone is selected instead.\n";
                    cmboTimeZone.SelectedIndex = 0;
                }
                // Interval "3" is every third day. Interval "1" is the schedule when times were
                // entered, and daily when all six are blank.
                if ("3" == c.dailyCheckInInterval)
                {
                    radioButtonEvery3rdDay.IsChecked = true;
                }
                else if ((c.checkInTime1 + c.checkInTime2 + c.checkInTime3 + c.checkInTime4 + c.checkInTime5 + c.checkInTime6).Length > 0)
                {
                    radioButtonSchedule.IsChecked = true;
                }
                else
                {
                    radioButtonDaily.IsChecked = true;
                }
                textBoxCheckInTime1.Text = c.checkInTime1;
                textBoxCheckInTime2.Text = c.checkInTime2;
                textBoxCheckInTime3.Text = c.checkInTime3;
                textBoxCheckInTime4.Text = c.checkInTime4;
                textBoxCheckInTime5.Text = c.checkInTime5;
                textBoxCheckInTime6.Text = c.checkInTime6;
                EnableDisableSynchronizationSettingsControls(radioButtonSchedule.IsChecked == true);
                textBoxNtpServer1Url.Text = c.ntpServer1;
                textBoxNtpServer2Url.Text = c.ntpServer2;
                textBoxNtpServer3Url.Text = c.ntpServer3;
                // The NTP-only box blanks both management addresses when the configuration is
                // written, so it can only have been checked when both are empty. Its handlers
                // rewrite the addresses, so it is set before they are filled below.
                checkBoxNtpServerTimeOnly.IsChecked = (0 == (c.mgmtSystem1Address + c.mgmtSystem2Address).Length);
                // ClockBridge devices get no display settings.
                if (MustangDevice.Family.ClockBridge != MustangDevice.currentMustangFamily)
                {
                    comboBoxLedLevel.SelectedValue = c.brightness;
                    checkBoxSHowPmIndication.IsChecked = ("enabled" == c.pmDecimalPoint);
                    checkBoxEnableBuzzer.IsChecked = ("enabled" == c.buzzer);
                    if ("enabled" == c.twentyFourHourMode)
                    {
                        radioButton24Hr.IsChecked = true;
                    }
                    else
                    {
                        radioButton12Hr.IsChecked = true;
                    }
                    if ("MDY" == c.dateFormat)
                    {
                        radioButtonMdy.IsChecked = true;
                    }
                    else
                    {
                        radioButtonDmy.IsChecked = true;
                    }
                    checkBoxDisplayDateAndTime.IsChecked = ("enabled" == c.timeDateMode);
                    textBoxTimeDisplayPeriod.Text = c.timeDateRate;
                    checkBoxShowDayOfWeek.IsChecked = ("enabled" == c.displayDayOfTheWeek);
                }
            }

            textBoxDeviceName.Text = c.deviceName;
            textBoxServer1IpAddress.Text = c.mgmtSystem1Address;
            textBoxServer2IpAddress.Text = c.mgmtSystem2Address;

            ConfigureFirmwareUpgradeGui(MustangDevice.currentMustangFamily, connected);
            // The firmware types were rebuilt, so a chosen file may no longer match its type.
            comboBoxFirmwareType_DropDownClosed(this, EventArgs.Empty);
            LoadWirelessProfileIntoBoxes();
            LoadWiredProfileIntoBoxes();
        }

        #endregion

        #region Password

        private void Button_Toolbar_Password_Click(object sender, RoutedEventArgs e)
        {
            Window2 window = new Window2();
            window.Owner = this;
            if (window.ShowDialog() == true)
            {
                textBoxCommunicationLog.Text += "Password set.\n";
                GUIstatusBar.Content = "Password set.";
            }
        }

        #endregion
    }
}
