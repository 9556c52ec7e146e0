/*
 * Partial Window1 code that resets the editor to a blank sensor or clock configuration, keeps
 * per-profile wireless and wired network data in step with the text boxes, and routes Save and
 * Save As to SaveConfig. The New paths disconnect any live device first, then set the static
 * MustangDevice protocol version and family, then reset the controls, and only then rebuild the
 * wireless and wired tab contents. The field handlers store each edit into wirelessTabContent or
 * wiredTabContent at the entry mapped from the profile combo box, and tint the box from a Validate
 * result. Tab selection drives a shared handler that can stop Multi-Device Configuration and sets
 * the print controls.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Deployment.Application;
using System.Windows.Media.Effects;
using SharpCompress.Archives.Rar;
using SharpCompress.Common;
using SharpCompress.Readers;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace LordaTra
{
	public partial class Window1 : Window, INotifyPropertyChanged
	{
		// This event handler handles the tab change.
		// We need to make sure that the connection state
		// is right when we switch back to the Device
		// Configuration tab.
		private void tabControlMainScreen_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectionChanged is a bubbling routed event, so combo boxes and nested tab controls
			// inside this tab control also reach this handler; only changes raised by
			// tabControlMainScreen1 itself are acted on.
			if(e.OriginalSource == tabControlMainScreen1)
			{
				// Any tab change on the main control stops a running Multi-Device Configuration:
				// the listener is closed, the flag is cleared, both logs get a timestamped line
				// and the start and open-file controls are enabled again.
				if (massConfigActive && massConfigListener != null)
				{
					massConfigListener.Close();
					massConfigActive = false;
					textBoxCommunicationLog.Text += "Multi-Device Configuration was stopped at " + DateTime.Now.ToString() + "\n";
					textBoxMassConfigLog.Text += "Multi-Device Configuration was stopped at " + DateTime.Now.ToString() + "\n";
					buttonStartMassConfig.IsEnabled = true;
					labelHowToStopMassConfig.Visibility = Visibility.Hidden;
					buttonOpenMassConfigFile.IsEnabled = true;
				}

				// With no known device family the three device statistics grids are hidden;
				// otherwise their visibility is left as it is.
				if (MustangDevice.currentMustangFamily == MustangDevice.Family.Unknown)
				{
					gridDeviceStats1.Visibility = System.Windows.Visibility.Hidden;
					gridDeviceStats2.Visibility = System.Windows.Visibility.Hidden;
					gridDeviceStats3.Visibility = System.Windows.Visibility.Hidden;

				}

				// While the RADIUS certificate tab is selected the print controls are left
				// untouched; otherwise printing is enabled only on the first tab and only when
				// configViewable is true.
				if (tabRadiusCertificate.IsSelected == false)
				{
					if (tabControlMainScreen1.SelectedIndex == 0 && configViewable == true)
					{
						menuItemPrint.IsEnabled = true;
						menuItemPrintPreview.IsEnabled = true;
						toolbarButtonPrint.IsEnabled = true;
					}
					else
					{
						menuItemPrint.IsEnabled = false;
						menuItemPrintPreview.IsEnabled = false;
						toolbarButtonPrint.IsEnabled = false;
					}
				}
			}
		}

		#region Toolbar New Sensor Entries

		/// <summary>
		/// The toolbar button and the File &gt; New menu item both lead to NewSensor.
		/// </summary>
		private void Button_Toolbar_NewSensor_Click(object sender, RoutedEventArgs e)
		{
			NewSensor();
		}

		private void MenuItem_File_New_Click(object sender, RoutedEventArgs e)
		{
			NewSensor();
		}

		/// <summary>
		/// Resets the whole editor to an empty sensor configuration, using protocol version "2" and
		/// the Sensor family.
		/// </summary>
		private void NewSensor()
		{
			MustangDevice.ReportMethodEntry();

			// Disconnects before any state is reset, so the new blank configuration is never tied
			// to a device that is still connected.
			if (connected)
			{
				textBoxCommunicationLog.Text += "Disconnecting...\n";
				DisconnectFromDevice();
				GUIstatusBar.Content = "Not connected.";
				connected = false;
				NowDisconnected();
			}

			// Both the consistency-check version and the current version are set to "2", and the
			// loaded-file version is cleared, because this configuration does not come from a
			// file.
			MustangDevice.consistencyCheckXmlProtocolVersion = "2";

			MustangDevice.currentXmlProtocolVersion = "2";
			MustangDevice.currentMustangFamily = MustangDevice.Family.Sensor;
			MustangDevice.loadedConfigurationXmlProtocolVersion = "";

			this.Title = "LordaTra";

			// An empty string is saved as the last PWG value, so a stale one is not carried into
			// the new configuration.
			PersistentStorageFile.SaveLastPWG("");

			// Setting SelectedIndex to 0 raises tabControlMainScreen_SelectionChanged when the
			// index actually changes, which can stop Multi-Device Configuration and update the
			// print controls.
			tabControlMainScreen1.SelectedIndex = 0;
			tabDeviceConfiguration.Visibility = Visibility.Visible;
			tabLoadFile.Visibility = Visibility.Collapsed;

			accountKey = "";
            
            configViewable = true;

			operatingMode = OperatingMode.AMPmode;
			OneVueAMPmodeSwitch(operatingMode);

			HandleViewable("");

			// The current version is set to "2" again here, just before
			// ManageDeviceConfigurationTabs reads it below to choose which configuration tabs to
			// show.
			MustangDevice.currentXmlProtocolVersion = "2";
			ConfigureFirmwareUpgradeGui(MustangDevice.Family.Sensor,false);

			textBoxDeviceName.Clear();
			textBoxServer1IpAddress.Clear();
			textBoxServer2IpAddress.Clear();
			// Both profile combo boxes go to index 0 before any field is cleared, so the
			// TextChanged handlers raised by the Clear calls below write into the entry that
			// profile 0 maps to.
			comboBoxWirelessProfileNumber.SelectedIndex = 0;
			comboBoxWiredProfileNumber.SelectedIndex = 0;

			ManageDeviceConfigurationTabs(MustangDevice.currentXmlProtocolVersion);

			// wireless

			checkBoxWirelessUseDHCP.IsChecked = true;
			// With DHCP checked, every static address field is emptied and disabled along with its
			// caption, so no leftover address stays editable.
			labelWirelessIpAddCaption.IsEnabled = false;
			textBoxWirelessIpAddress.Clear();
			textBoxWirelessIpAddress.IsEnabled = false;
			labelWirelessSubnetMaskCaption.IsEnabled = false;
			textBoxWirelessSubnetMask.Clear();
			textBoxWirelessSubnetMask.IsEnabled = false;
			labelWirelessGatewayCaption.IsEnabled = false;
			textBoxWirelessGateway.Clear();
			textBoxWirelessGateway.IsEnabled = false;
			labelWirelessDNS1Caption.IsEnabled = false;
			textBoxWirelessDNS1.Clear();
			textBoxWirelessDNS1.IsEnabled = false;
			labelWirelessDNS2Caption.IsEnabled = false;
			textBoxWirelessDNS2.Clear();
			textBoxWirelessDNS2.IsEnabled = false;
			textBoxWirelessSSID.Clear();
			comboBoxWirelessSecurityType.SelectedIndex = 0;

			// The security mode radio buttons and their caption are hidden, since the security
			// type has just been reset to index 0.
			labelWirelessSecurityModeCaption.Visibility = Visibility.Hidden;
			radioButtonWirelessSecurityMode1.Visibility = Visibility.Hidden;
			radioButtonWirelessSecurityMode2.Visibility = Visibility.Hidden;

			labelWirelessSecurityKeyCaption.IsEnabled = false;
			passwordBoxWirelessSecurityKey.Clear();
			passwordBoxWirelessSecurityKey.IsEnabled = false;
			comboBoxWirelessRadius.SelectedIndex = 0;
			labelWirelessRadiusIdCaption.IsEnabled = false;
			textBoxWirelessRadiusId.Clear();
			textBoxWirelessRadiusId.IsEnabled = false;
			labelWirelessRadiusPasswordCaption.IsEnabled = false;
			passwordBoxWirelessRadiusPassword.Clear();
			passwordBoxWirelessRadiusPassword.IsEnabled = false;

			// Runs after all wireless controls are reset, so the empty strings stored by the
			// Clear-triggered handlers land before the profile contents are rebuilt.
			NewWirelessTabContents();

			// wired

			checkBoxWiredUseDHCP.IsChecked = true;
			labelWiredIpAddCaption.IsEnabled = false;
			textBoxWiredIpAddress.Clear();
			textBoxWiredIpAddress.IsEnabled = false;
			labelWiredSubnetMaskCaption.IsEnabled = false;
			textBoxWiredSubnetMask.Clear();
			textBoxWiredSubnetMask.IsEnabled = false;
			labelWiredGatewayCaption.IsEnabled = false;
			textBoxWiredGateway.Clear();
			textBoxWiredGateway.IsEnabled = false;
			labelWiredDNS1Caption.IsEnabled = false;
			textBoxWiredDNS1.Clear();
			textBoxWiredDNS1.IsEnabled = false;
			labelWiredDNS2Caption.IsEnabled = false;
			textBoxWiredDNS2.Clear();
			textBoxWiredDNS2.IsEnabled = false;

			// Called last, after the wired controls are reset, in the same order as the wireless
			// reset.
			NewWiredTabContents();
		}
		#endregion

		#region Toolbar New Clock Entries

		/// <summary>
		/// Resets the editor to an empty clock configuration for the given family, using protocol
		/// version "3"; apart from the version and the family passed on, the steps match NewSensor.
		/// </summary>
		private void NewClock(MustangDevice.Family family)
		{
			MustangDevice.ReportMethodEntry();
			
			// Only the four clock families are accepted; any other value throws before the device
			// is disconnected or any state changes. For example, passing Family.Sensor throws
			// ArgumentException at once.
			if (family != MustangDevice.Family.ClockGeneric && family != MustangDevice.Family.ClockLcd && family != MustangDevice.Family.ClockLed && family != MustangDevice.Family.ClockAnalog)
			{
				throw new ArgumentException("Not a clock family!");
			}

			if (connected)
			{
				textBoxCommunicationLog.Text += "Disconnecting...\n";
				DisconnectFromDevice();
				GUIstatusBar.Content = "Not connected.";
				connected = false;
				NowDisconnected();
			}

			// Clocks use protocol version "3" for both the consistency check and the current
			// version, and ManageDeviceConfigurationTabs reads this value below.
			MustangDevice.consistencyCheckXmlProtocolVersion = "3";

			MustangDevice.currentXmlProtocolVersion = "3";
			MustangDevice.currentMustangFamily = family;
			MustangDevice.loadedConfigurationXmlProtocolVersion = "";

			this.Title = "LordaTra";

			PersistentStorageFile.SaveLastPWG("");

			tabControlMainScreen1.SelectedIndex = 0;
			tabDeviceConfiguration.Visibility = Visibility.Visible;
			tabLoadFile.Visibility = Visibility.Collapsed;

			accountKey = "";

			configViewable = true;

			operatingMode = OperatingMode.AMPmode;
			OneVueAMPmodeSwitch(operatingMode);

			HandleViewable("");

			// The caller's family is passed to the firmware upgrade setup, so each clock variant
			// gets its own setup instead of a fixed Sensor one.
			ConfigureFirmwareUpgradeGui(family, false);

			textBoxDeviceName.Clear();
			textBoxServer1IpAddress.Clear();
			textBoxServer2IpAddress.Clear();
			comboBoxWirelessProfileNumber.SelectedIndex = 0;
			comboBoxWiredProfileNumber.SelectedIndex = 0;

			ManageDeviceConfigurationTabs(MustangDevice.currentXmlProtocolVersion);

			// wireless

			checkBoxWirelessUseDHCP.IsChecked = true;
			labelWirelessIpAddCaption.IsEnabled = false;
			textBoxWirelessIpAddress.Clear();
			textBoxWirelessIpAddress.IsEnabled = false;
			labelWirelessSubnetMaskCaption.IsEnabled = false;
			textBoxWirelessSubnetMask.Clear();
			textBoxWirelessSubnetMask.IsEnabled = false;
			labelWirelessGatewayCaption.IsEnabled = false;
			textBoxWirelessGateway.Clear();
			textBoxWirelessGateway.IsEnabled = false;
			labelWirelessDNS1Caption.IsEnabled = false;
			textBoxWirelessDNS1.Clear();
			textBoxWirelessDNS1.IsEnabled = false;
			labelWirelessDNS2Caption.IsEnabled = false;
			textBoxWirelessDNS2.Clear();
			textBoxWirelessDNS2.IsEnabled = false;
			textBoxWirelessSSID.Clear();
			comboBoxWirelessSecurityType.SelectedIndex = 0;
			labelWirelessSecurityModeCaption.Visibility = Visibility.Hidden;
			radioButtonWirelessSecurityMode1.Visibility = Visibility.Hidden;
			radioButtonWirelessSecurityMode2.Visibility = Visibility.Hidden;
			labelWirelessSecurityKeyCaption.IsEnabled = false;
			passwordBoxWirelessSecurityKey.Clear();
			passwordBoxWirelessSecurityKey.IsEnabled = false;
			comboBoxWirelessRadius.SelectedIndex = 0;
			labelWirelessRadiusIdCaption.IsEnabled = false;
			textBoxWirelessRadiusId.Clear();
			textBoxWirelessRadiusId.IsEnabled = false;
			labelWirelessRadiusPasswordCaption.IsEnabled = false;
			passwordBoxWirelessRadiusPassword.Clear();
			passwordBoxWirelessRadiusPassword.IsEnabled = false;

			// Comes after the control reset, so the empty values written by the Clear-triggered
			// handlers are in place before the wireless profile contents are rebuilt.
			NewWirelessTabContents();

			// wired

			checkBoxWiredUseDHCP.IsChecked = true;
			labelWiredIpAddCaption.IsEnabled = false;
			textBoxWiredIpAddress.Clear();
			textBoxWiredIpAddress.IsEnabled = false;
			labelWiredSubnetMaskCaption.IsEnabled = false;
			textBoxWiredSubnetMask.Clear();
			textBoxWiredSubnetMask.IsEnabled = false;
			labelWiredGatewayCaption.IsEnabled = false;
			textBoxWiredGateway.Clear();
			textBoxWiredGateway.IsEnabled = false;
			labelWiredDNS1Caption.IsEnabled = false;
			textBoxWiredDNS1.Clear();
			textBoxWiredDNS1.IsEnabled = false;
			labelWiredDNS2Caption.IsEnabled = false;
			textBoxWiredDNS2.Clear();
			textBoxWiredDNS2.IsEnabled = false;

			NewWiredTabContents();
		}
		#endregion

		#region Wireless Profile Entries

		/// <summary>
		/// Every wireless field handler stores its value in the entry at MapWirelessNumber(selected
		/// index), not at the raw combo box index, so each profile keeps its own values.
		/// </summary>
		private void textBox_WirelessIpAddress_TextChanged(object sender, TextChangedEventArgs e)
		{
			wirelessTabContent[MapWirelessNumber(comboBoxWirelessProfileNumber.SelectedIndex)].IPaddress = textBoxWirelessIpAddress.Text;

			// The caution background is used only when Validate.IpAddress returns true for
			// non-empty text; empty text always keeps the default background.
			if (Validate.IpAddress(textBoxWirelessIpAddress.Text) && textBoxWirelessIpAddress.Text.Length > 0)
				textBoxWirelessIpAddress.Background = GlobalConstants.cautionBackground;
			else
				textBoxWirelessIpAddress.Background = GlobalConstants.defaultBackground;
		}

		private void textBox_WirelessSubnetMask_TextChanged(object sender, TextChangedEventArgs e)
		{
			wirelessTabContent[MapWirelessNumber(comboBoxWirelessProfileNumber.SelectedIndex)].SubnetMask = textBoxWirelessSubnetMask.Text;

			// The subnet mask is checked by the window's own ValidateSubnetMask and not by
			// Validate.IpAddress, with the same non-empty rule.
			if (ValidateSubnetMask(textBoxWirelessSubnetMask.Text) && textBoxWirelessSubnetMask.Text.Length > 0)
				textBoxWirelessSubnetMask.Background = GlobalConstants.cautionBackground;
			else
				textBoxWirelessSubnetMask.Background = GlobalConstants.defaultBackground;
		}

		private void textBox_WirelessGateway_TextChanged(object sender, TextChangedEventArgs e)
		{
			wirelessTabContent[MapWirelessNumber(comboBoxWirelessProfileNumber.SelectedIndex)].Gateway = textBoxWirelessGateway.Text;

			if (Validate.IpAddress(textBoxWirelessGateway.Text) && textBoxWirelessGateway.Text.Length > 0)
				textBoxWirelessGateway.Background = GlobalConstants.cautionBackground;
			else
				textBoxWirelessGateway.Background = GlobalConstants.defaultBackground;
		}

		private void textBox_WirelessDNS1_TextChanged(object sender, TextChangedEventArgs e)
		{
			wirelessTabContent[MapWirelessNumber(comboBoxWirelessProfileNumber.SelectedIndex)].DNS1 = textBoxWirelessDNS1.Text;

			if (Validate.IpAddress(textBoxWirelessDNS1.Text) && textBoxWirelessDNS1.Text.Length > 0)
				textBoxWirelessDNS1.Background = GlobalConstants.cautionBackground;
			else
				textBoxWirelessDNS1.Background = GlobalConstants.defaultBackground;
				
		}

		private void textBox_WirelessDNS2_TextChanged(object sender, TextChangedEventArgs e)
		{
			wirelessTabContent[MapWirelessNumber(comboBoxWirelessProfileNumber.SelectedIndex)].DNS2 = textBoxWirelessDNS2.Text;

			if (Validate.IpAddress(textBoxWirelessDNS2.Text) && textBoxWirelessDNS2.Text.Length > 0)
				textBoxWirelessDNS2.Background = GlobalConstants.cautionBackground;
			else
				textBoxWirelessDNS2.Background = GlobalConstants.defaultBackground;
		}

		/// <summary>
		/// The SSID is only stored; no check or colouring is applied to it.
		/// </summary>
		private void textBox_WirelessSSID_TextChanged(object sender, TextChangedEventArgs e)
		{
			wirelessTabContent[MapWirelessNumber(comboBoxWirelessProfileNumber.SelectedIndex)].SSID = textBoxWirelessSSID.Text;
		}

		private void radioButton_WirelessSecurityMode1_Click(object sender, RoutedEventArgs e)
		{
			// The radio button's displayed Content text is stored as the SecurityMode value, so
			// changing the button label also changes the stored value.
			wirelessTabContent[MapWirelessNumber(comboBoxWirelessProfileNumber.SelectedIndex)].SecurityMode = radioButtonWirelessSecurityMode1.Content.ToString();
		}

		private void radioButton_WirelessSecurityMode2_Click(object sender, RoutedEventArgs e)
		{
			wirelessTabContent[MapWirelessNumber(comboBoxWirelessProfileNumber.SelectedIndex)].SecurityMode = radioButtonWirelessSecurityMode2.Content.ToString();
		}

		private void passwordBox_WirelessSecurityKey_PasswordChanged(object sender, RoutedEventArgs e)
		{
			wirelessTabContent[MapWirelessNumber(comboBoxWirelessProfileNumber.SelectedIndex)].SecurityKey = passwordBoxWirelessSecurityKey.Password;

			// The key is checked against the SecurityType already stored in the same profile
			// entry, not against the current combo box selection.
			if (ValidateWirelessSecurityKey(passwordBoxWirelessSecurityKey.Password, wirelessTabContent[MapWirelessNumber(comboBoxWirelessProfileNumber.SelectedIndex)].SecurityType))
				passwordBoxWirelessSecurityKey.Background = GlobalConstants.cautionBackground;
			else
				passwordBoxWirelessSecurityKey.Background = GlobalConstants.defaultBackground;

			passwordBoxWirelessSecurityKey.ToolTip = passwordBoxWirelessSecurityKey.Password;
		}

		private void textBox_WirelessRadiusId_TextChanged(object sender, TextChangedEventArgs e)
		{
			// The RADIUS identity is stored without any check.
			wirelessTabContent[MapWirelessNumber(comboBoxWirelessProfileNumber.SelectedIndex)].SecurityRadiusID = textBoxWirelessRadiusId.Text;
		}

		private void passwordBox_WirelessRadiusPassword_PasswordChanged(object sender, RoutedEventArgs e)
		{
			wirelessTabContent[MapWirelessNumber(comboBoxWirelessProfileNumber.SelectedIndex)].SecurityRadiusPassword = passwordBoxWirelessRadiusPassword.Password;

			passwordBoxWirelessRadiusPassword.ToolTip = passwordBoxWirelessRadiusPassword.Password;
		}

		#endregion

		#region General Network Entries
		/// <summary>
		/// The server addresses are not stored in any profile entry; this handler only sets the
		/// background. Empty text gives the default background.
		/// </summary>
		private void textBox_Server1IpAddress_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (textBoxServer1IpAddress.Text.Length == 0)
                textBoxServer1IpAddress.Background = GlobalConstants.defaultBackground;
			else
				if (Validate.DomainName(textBoxServer1IpAddress.Text) & Validate.IpAddress(textBoxServer1IpAddress.Text))
					textBoxServer1IpAddress.Background = GlobalConstants.cautionBackground;
				else

					textBoxServer1IpAddress.Background = GlobalConstants.defaultBackground;
		}

		/// <summary>
		/// Applies the same rules to the second server box as the first server handler does.
		/// </summary>
		private void textBox_Server2IpAddress_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (textBoxServer2IpAddress.Text.Length == 0)
                textBoxServer2IpAddress.Background = GlobalConstants.defaultBackground;
			else
				if (Validate.DomainName(textBoxServer2IpAddress.Text) & Validate.IpAddress(textBoxServer2IpAddress.Text))
					textBoxServer2IpAddress.Background = GlobalConstants.cautionBackground;
				else

					textBoxServer2IpAddress.Background = GlobalConstants.defaultBackground;
		}
		#endregion

		#region Wired Profile Entries
		/// <summary>
		/// Wired handlers mirror the wireless ones, but they index wiredTabContent through
		/// MapWiredNumber and the wired profile combo box.
		/// </summary>
		private void textBox_WiredIpAddress_TextChanged(object sender, TextChangedEventArgs e)
		{
			wiredTabContent[MapWiredNumber(comboBoxWiredProfileNumber.SelectedIndex)].IPaddress = textBoxWiredIpAddress.Text;

			if (Validate.IpAddress(textBoxWiredIpAddress.Text) && textBoxWiredIpAddress.Text.Length > 0)
				textBoxWiredIpAddress.Background = GlobalConstants.cautionBackground;
			else
				textBoxWiredIpAddress.Background = GlobalConstants.defaultBackground;
		}

		private void textBox_WiredSubnetMask_TextChanged(object sender, TextChangedEventArgs e)
		{
			wiredTabContent[MapWiredNumber(comboBoxWiredProfileNumber.SelectedIndex)].SubnetMask = textBoxWiredSubnetMask.Text;

			// Uses ValidateSubnetMask, as the wireless mask handler does; empty text keeps the
			// default background.
			if (ValidateSubnetMask(textBoxWiredSubnetMask.Text) && textBoxWiredSubnetMask.Text.Length > 0)
				textBoxWiredSubnetMask.Background = GlobalConstants.cautionBackground;
			else
				textBoxWiredSubnetMask.Background = GlobalConstants.defaultBackground;
		}

		private void textBox_WiredGateway_TextChanged(object sender, TextChangedEventArgs e)
		{
			wiredTabContent[MapWiredNumber(comboBoxWiredProfileNumber.SelectedIndex)].Gateway = textBoxWiredGateway.Text;

			if (Validate.IpAddress(textBoxWiredGateway.Text) && textBoxWiredGateway.Text.Length > 0)
				textBoxWiredGateway.Background = GlobalConstants.cautionBackground;
			else
				textBoxWiredGateway.Background = GlobalConstants.defaultBackground;
		}

		private void textBox_WiredDNS1_TextChanged(object sender, TextChangedEventArgs e)
		{
			wiredTabContent[MapWiredNumber(comboBoxWiredProfileNumber.SelectedIndex)].DNS1 = textBoxWiredDNS1.Text;

			if (Validate.IpAddress(textBoxWiredDNS1.Text) && textBoxWiredDNS1.Text.Length > 0)
				textBoxWiredDNS1.Background = GlobalConstants.cautionBackground;
			else
				textBoxWiredDNS1.Background = GlobalConstants.defaultBackground;
		}

		private void textBox_WiredDNS2_TextChanged(object sender, TextChangedEventArgs e)
		{
			wiredTabContent[MapWiredNumber(comboBoxWiredProfileNumber.SelectedIndex)].DNS2 = textBoxWiredDNS2.Text;

			if (Validate.IpAddress(textBoxWiredDNS2.Text) && textBoxWiredDNS2.Text.Length > 0)
				textBoxWiredDNS2.Background = GlobalConstants.cautionBackground;
			else
				textBoxWiredDNS2.Background = GlobalConstants.defaultBackground;
		}
		#endregion

		#region Toolbar Save Entries
		/// <summary>
		/// Every save entry first selects tab 0, which can raise the tab-change handler, and then
		/// calls SaveConfig: false for Save, true for Save As.
		/// </summary>
		private void Button_Toolbar_Save_Click(object sender, RoutedEventArgs e)
		{
			tabControlMainScreen1.SelectedIndex = 0;
			SaveConfig(false);
		}

		private void MenuItem_File_Save_Click(object sender, RoutedEventArgs e)
		{
			tabControlMainScreen1.SelectedIndex = 0;
			SaveConfig(false);
		}

		/// <summary>
		/// Save As differs from Save only in passing true to SaveConfig.
		/// </summary>
		private void Button_Toolbar_SaveAs_Click(object sender, RoutedEventArgs e)
		{
			tabControlMainScreen1.SelectedIndex = 0;
			SaveConfig(true);
		}

		private void MenuItem_File_SaveAs_Click(object sender, RoutedEventArgs e)
		{
			tabControlMainScreen1.SelectedIndex = 0;
			SaveConfig(true);
		}
		#endregion
	}
}
