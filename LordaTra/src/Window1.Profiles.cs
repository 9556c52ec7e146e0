using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LordaTra
{
    public partial class Window1 : Window, INotifyPropertyChanged
    {
        #region stored profiles

        private void NewWirelessTabContents()
        {
            MustangDevice.ReportMethodEntry();
            for (int i = 0; i < wirelessTabContent.Length; i++)
            {
                wirelessTabContent[i] = new WirelessTabContent();
            }
        }

        private void NewWiredTabContents()
        {
            MustangDevice.ReportMethodEntry();
            for (int i = 0; i < wiredTabContent.Length; i++)
            {
                wiredTabContent[i] = new WiredTabContent();
            }
        }

        /// <summary>
        /// Returns false when the wireless profile holds no setting at all, so WriteToDevice sends
        /// its security type and RADIUS as "None" whatever the combo boxes show.
        /// </summary>
        private bool CheckEmptyWirelessSettings(int index)
        {
            WirelessTabContent profile = wirelessTabContent[index];
            return (profile.SSID.Length > 0)
                || (profile.SecurityKey.Length > 0)
                || (profile.SecurityRadiusID.Length > 0)
                || (profile.SecurityRadiusPassword.Length > 0)
                || (profile.IPaddress.Length > 0)
                || (profile.SubnetMask.Length > 0)
                || (profile.Gateway.Length > 0)
                || (profile.DNS1.Length > 0)
                || (profile.DNS2.Length > 0);
        }

        #endregion

        #region validation

        /// <summary>
        /// Returns true when s is NOT a valid subnet mask: four dotted decimal bytes whose bits are
        /// all ones followed by all zeros. For example, 255.255.255.0 is valid and 255.0.255.0 is
        /// not.
        /// </summary>
        private bool ValidateSubnetMask(string s)
        {
            string[] parts = s.Split('.');
            if (parts.Length != 4)
            {
                return true;
            }
            uint mask = 0;
            foreach (string part in parts)
            {
                byte value;
                if (!byte.TryParse(part, NumberStyles.None, CultureInfo.InvariantCulture, out value))
                {
                    return true;
                }
                mask = (mask << 8) | value;
            }
            // The host bits of a contiguous mask are all ones at the bottom, so adding 1 to them
            // leaves no bit in common with them.
            uint hostBits = ~mask;
            return (hostBits & (hostBits + 1)) != 0;
        }

        /// <summary>
        /// Returns true when key is NOT usable with the security type: WEP takes 10 or 26 hex
        /// digits or 5 or 13 characters, WPA and WPA2 take 8 to 63 characters or 64 hex digits.
        /// "No Security" needs no key, so any key passes.
        /// </summary>
        private bool ValidateWirelessSecurityKey(string key, string securityType)
        {
            bool allHex = key.All(Uri.IsHexDigit);
            switch (securityType)
            {
                case "WEP":
                    return !((key.Length == 5) || (key.Length == 13) || (((key.Length == 10) || (key.Length == 26)) && allHex));
                case "WPA":
                case "WPA2":
                    return !(((key.Length >= 8) && (key.Length <= 63)) || ((key.Length == 64) && allHex));
                default:
                    return false;
            }
        }

        #endregion

        #region wireless and wired profile boxes

        /// <summary>
        /// Shows the security mode choice and the key box that the security type needs. The mode
        /// captions are the values stored as SecurityMode (see presetSecurityMode).
        /// </summary>
        private void presetAPsecurityOptions(string type)
        {
            switch (type)
            {
                case "WEP":
                    radioButtonWirelessSecurityMode1.Content = "Shared";
                    radioButtonWirelessSecurityMode2.Content = "Open";
                    break;
                case "WPA":
                case "WPA2":
                    radioButtonWirelessSecurityMode1.Content = "AES";
                    radioButtonWirelessSecurityMode2.Content = "TKIP";
                    break;
                default:
                    // "No Security": no mode and no key, as NewSensor leaves them.
                    labelWirelessSecurityModeCaption.Visibility = Visibility.Hidden;
                    radioButtonWirelessSecurityMode1.Visibility = Visibility.Hidden;
                    radioButtonWirelessSecurityMode2.Visibility = Visibility.Hidden;
                    labelWirelessSecurityKeyCaption.IsEnabled = false;
                    passwordBoxWirelessSecurityKey.IsEnabled = false;
                    return;
            }
            labelWirelessSecurityModeCaption.Visibility = Visibility.Visible;
            radioButtonWirelessSecurityMode1.Visibility = Visibility.Visible;
            radioButtonWirelessSecurityMode2.Visibility = Visibility.Visible;
            labelWirelessSecurityKeyCaption.IsEnabled = true;
            passwordBoxWirelessSecurityKey.IsEnabled = true;
        }

        /// <summary>
        /// Enables the RADIUS identity and password that the RADIUS type needs. EAP-TLS
        /// authenticates with the client certificate and private key of the RADIUS certificate
        /// tab, so it takes the identity but no password.
        /// </summary>
        private void presetRadiusOptions(string radius)
        {
            bool useIdentity = (radius != "No Authentication");
            bool usePassword = useIdentity && (radius != "EAP-TLS");
            labelWirelessRadiusIdCaption.IsEnabled = useIdentity;
            textBoxWirelessRadiusId.IsEnabled = useIdentity;
            labelWirelessRadiusPasswordCaption.IsEnabled = usePassword;
            passwordBoxWirelessRadiusPassword.IsEnabled = usePassword;
        }

        /// <summary>
        /// The static address fields are editable only without DHCP. Their stored values are kept.
        /// </summary>
        private void EnableDisableWirelessStaticAddressControls(bool enable)
        {
            labelWirelessIpAddCaption.IsEnabled = enable;
            textBoxWirelessIpAddress.IsEnabled = enable;
            labelWirelessSubnetMaskCaption.IsEnabled = enable;
            textBoxWirelessSubnetMask.IsEnabled = enable;
            labelWirelessGatewayCaption.IsEnabled = enable;
            textBoxWirelessGateway.IsEnabled = enable;
            labelWirelessDNS1Caption.IsEnabled = enable;
            textBoxWirelessDNS1.IsEnabled = enable;
            labelWirelessDNS2Caption.IsEnabled = enable;
            textBoxWirelessDNS2.IsEnabled = enable;
        }

        private void EnableDisableWiredStaticAddressControls(bool enable)
        {
            labelWiredIpAddCaption.IsEnabled = enable;
            textBoxWiredIpAddress.IsEnabled = enable;
            labelWiredSubnetMaskCaption.IsEnabled = enable;
            textBoxWiredSubnetMask.IsEnabled = enable;
            labelWiredGatewayCaption.IsEnabled = enable;
            textBoxWiredGateway.IsEnabled = enable;
            labelWiredDNS1Caption.IsEnabled = enable;
            textBoxWiredDNS1.IsEnabled = enable;
            labelWiredDNS2Caption.IsEnabled = enable;
            textBoxWiredDNS2.IsEnabled = enable;
        }

        /// <summary>
        /// Shows the stored wireless profile that the profile combo box maps to.
        /// </summary>
        private void LoadWirelessProfileIntoBoxes()
        {
            MustangDevice.ReportMethodEntry();
            WirelessTabContent profile = wirelessTabContent[MapWirelessNumber(comboBoxWirelessProfileNumber.SelectedIndex)];
            // Each box set below fires its change handler, which stores the same value back into
            // this profile. Only the security type handler stores something else (the default
            // mode), so the stored mode is kept aside first and put back at the end.
            string securityMode = profile.SecurityMode;

            checkBoxWirelessUseDHCP.IsChecked = profile.UseDHCP;
            EnableDisableWirelessStaticAddressControls(!profile.UseDHCP);
            textBoxWirelessIpAddress.Text = profile.IPaddress;
            textBoxWirelessSubnetMask.Text = profile.SubnetMask;
            textBoxWirelessGateway.Text = profile.Gateway;
            textBoxWirelessDNS1.Text = profile.DNS1;
            textBoxWirelessDNS2.Text = profile.DNS2;
            textBoxWirelessSSID.Text = profile.SSID;
            // The type comes before the key, because the key is checked against the stored type.
            presetSecurityType(profile.SecurityType);
            presetSecurityMode(securityMode);
            profile.SecurityMode = securityMode;
            passwordBoxWirelessSecurityKey.Password = profile.SecurityKey;
            presetRadiusType(profile.SecurityRadius);
            textBoxWirelessRadiusId.Text = profile.SecurityRadiusID;
            passwordBoxWirelessRadiusPassword.Password = profile.SecurityRadiusPassword;

            // In OneVue mode a profile that came from OneVue shows its name and stays locked until
            // its Edit button overrides it (which empties its name and ID).
            if (operatingMode == OperatingMode.WriteConfigToDevice)
            {
                Visibility fromOneVue = ((profile.ProfileName.Length > 0) || (profile.ProfileID.Length > 0)) ? Visibility.Visible : Visibility.Hidden;
                labelWirelessProfileName.Content = profile.ProfileName;
                labelWirelessProfileNameCaption.Visibility = fromOneVue;
                labelWirelessProfileName.Visibility = fromOneVue;
                buttonEditWirelessProfile.Visibility = fromOneVue;
                wirelessProfileContents.IsEnabled = (fromOneVue != Visibility.Visible);
            }
        }

        /// <summary>
        /// Shows the stored wired profile that the profile combo box maps to.
        /// </summary>
        private void LoadWiredProfileIntoBoxes()
        {
            MustangDevice.ReportMethodEntry();
            WiredTabContent profile = wiredTabContent[MapWiredNumber(comboBoxWiredProfileNumber.SelectedIndex)];

            checkBoxWiredUseDHCP.IsChecked = profile.UseDHCP;
            EnableDisableWiredStaticAddressControls(!profile.UseDHCP);
            textBoxWiredIpAddress.Text = profile.IPaddress;
            textBoxWiredSubnetMask.Text = profile.SubnetMask;
            textBoxWiredGateway.Text = profile.Gateway;
            textBoxWiredDNS1.Text = profile.DNS1;
            textBoxWiredDNS2.Text = profile.DNS2;

            if (operatingMode == OperatingMode.WriteConfigToDevice)
            {
                Visibility fromOneVue = ((profile.ProfileName.Length > 0) || (profile.ProfileID.Length > 0)) ? Visibility.Visible : Visibility.Hidden;
                labelWiredProfileName.Content = profile.ProfileName;
                labelWiredProfileNameCaption.Visibility = fromOneVue;
                labelWiredProfileName.Visibility = fromOneVue;
                buttonEditWiredProfile.Visibility = fromOneVue;
                wiredProfileContents.IsEnabled = (fromOneVue != Visibility.Visible);
            }
        }

        private void comboBoxWirelessProfileNumber_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LoadWirelessProfileIntoBoxes();
        }

        private void comboBoxWiredProfileNumber_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LoadWiredProfileIntoBoxes();
        }

        private void comboBoxWirelessSecurityType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string type = ((ComboBoxItem)comboBoxWirelessSecurityType.SelectedItem).Content.ToString();
            WirelessTabContent profile = wirelessTabContent[MapWirelessNumber(comboBoxWirelessProfileNumber.SelectedIndex)];
            profile.SecurityType = type;
            presetAPsecurityOptions(type);
            // A type with a mode starts at its first mode.
            if (type != "No Security")
            {
                radioButtonWirelessSecurityMode1.IsChecked = true;
                profile.SecurityMode = radioButtonWirelessSecurityMode1.Content.ToString();
            }

            // The key is judged again under the new type.
            if (ValidateWirelessSecurityKey(passwordBoxWirelessSecurityKey.Password, type))
                passwordBoxWirelessSecurityKey.Background = GlobalConstants.cautionBackground;
            else
                passwordBoxWirelessSecurityKey.Background = GlobalConstants.defaultBackground;
        }

        private void comboBoxWirelessRadius_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string radius = ((ComboBoxItem)comboBoxWirelessRadius.SelectedItem).Content.ToString();
            wirelessTabContent[MapWirelessNumber(comboBoxWirelessProfileNumber.SelectedIndex)].SecurityRadius = radius;
            presetRadiusOptions(radius);
        }

        private void checkBoxWirelessUseDHCP_Changed(object sender, RoutedEventArgs e)
        {
            wirelessTabContent[MapWirelessNumber(comboBoxWirelessProfileNumber.SelectedIndex)].UseDHCP = (checkBoxWirelessUseDHCP.IsChecked == true);
            EnableDisableWirelessStaticAddressControls(checkBoxWirelessUseDHCP.IsChecked != true);
        }

        private void checkBoxWiredUseDHCP_Changed(object sender, RoutedEventArgs e)
        {
            wiredTabContent[MapWiredNumber(comboBoxWiredProfileNumber.SelectedIndex)].UseDHCP = (checkBoxWiredUseDHCP.IsChecked == true);
            EnableDisableWiredStaticAddressControls(checkBoxWiredUseDHCP.IsChecked != true);
        }

        #endregion

        #region device configuration by protocol version and family

        /// <summary>
        /// Fits the configuration tabs to the XML protocol version: the clock tabs (time zone, DST
        /// rules, synchronisation, display, NTP servers) only for "3" and "4", and one wired
        /// profile for "1" (two otherwise).
        /// </summary>
        private void ManageDeviceConfigurationTabs(string version)
        {
            MustangDevice.ReportMethodEntry();
            Visibility clockTabs = (("3" == version) || ("4" == version)) ? Visibility.Visible : Visibility.Collapsed;
            tabItemTimeZone.Visibility = clockTabs;
            tabTimeZoneDstRules.Visibility = clockTabs;
            tabItemSynchronization.Visibility = clockTabs;
            tabItemDisplay.Visibility = clockTabs;
            tabItemNtpServers.Visibility = clockTabs;
            // A collapsed tab still shows its contents while it is selected, so the first tab is
            // selected instead.
            if ((clockTabs == Visibility.Collapsed)
                && (tabItemTimeZone.IsSelected || tabTimeZoneDstRules.IsSelected || tabItemSynchronization.IsSelected || tabItemDisplay.IsSelected || tabItemNtpServers.IsSelected))
            {
                tabControlProfiles.SelectedIndex = 0;
            }

            // Protocol 1 has a single wired profile. The selection is moved off the second entry
            // before it is removed, so the wired boxes always show a stored profile. The caption
            // of an added entry follows OneVueAMPmodeSwitch.
            if (("1" == version) && (2 == comboBoxWiredProfileNumber.Items.Count))
            {
                comboBoxWiredProfileNumber.SelectedIndex = 0;
                comboBoxWiredProfileNumber.Items.RemoveAt(1);
            }
            else if (("1" != version) && (1 == comboBoxWiredProfileNumber.Items.Count))
            {
                comboBoxWiredProfileNumber.Items.Add(new ComboBoxItem() { Content = (operatingMode == OperatingMode.AMPmode) ? "Wired 2" : "Wired: Migration" });
            }
        }

        /// <summary>
        /// Fits the screen to MustangDevice.currentXmlProtocolVersion, after a device is connected
        /// and after Change to AMP (which goes to protocol "1"). The OneVue controls are left to
        /// OneVueAMPmodeSwitch: a OneVue configuration on a protocol "1" device still needs its
        /// Change to AMP button.
        /// </summary>
        private void BackwardsCompatibilityCheck()
        {
            MustangDevice.ReportMethodEntry();
            ManageDeviceConfigurationTabs(MustangDevice.currentXmlProtocolVersion);
        }

        /// <summary>
        /// Only LED digital clocks can show the day of the week, apart from the Sync digital clocks
        /// without a day display (196 to 199; 202 is the one "with Day"). An unknown family keeps
        /// the current setting.
        /// </summary>
        private bool SetEnableCheckBoxShowDayOfWeek(bool current, string type, MustangDevice.Family family)
        {
            if (family == MustangDevice.Family.Unknown)
            {
                return current;
            }
            if (family == MustangDevice.Family.ClockLed)
            {
                return !((type == "196") || (type == "197") || (type == "198") || (type == "199"));
            }
            return false;
        }

        /// <summary>
        /// Protocols "1" and "2" are sensors; "3" and "4" are clocks whose family follows their type
        /// code (the same switch Window6 does after connecting).
        /// </summary>
        private MustangDevice.Family DetectMustangFamily(string version, string type)
        {
            switch (version)
            {
                case "1":
                case "2":
                    return MustangDevice.Family.Sensor;
                case "3":
                case "4":
                    return MustangDevice.SetFamilyFromType(type);
                default:
                    return MustangDevice.Family.Unknown;
            }
        }

        #endregion
    }
}
