using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Win32;
using SharpCompress.Common;
using SharpCompress.Readers;
using static LordaTra.Window3;

namespace LordaTra
{

    //=============================================================================

    public partial class Window6 : Window
    {

        //======
        // MISC
        //======

        private string protocolVersionUsedByDevice = "";

        /// <summary>
        /// Working copy of the settings to be written. It is filled by the validate-and-store or
        /// blind-default methods, then by the cloud environment choice and the part number
        /// drop-down. WriteToDevice reads it field by field when it builds its own FactoryConfig.
        /// </summary>
        private FactoryConfig factoryConfigContent = new FactoryConfig();

        //======
        // TIMERS
        //======

        private DispatcherTimer delayTimer = new DispatcherTimer();

        //======
        // NUVOTON CODE
        //======

        private List<GoldenArchiveMetadata> goldenArchiveMetadataList = new List<GoldenArchiveMetadata>();

        //======
        // STRINGS
        //======

        private string PLACEHOLDER_GUI_TEXT = "---";

        //==========
        // CONSTRUCTOR
        //==========

        public Window6()
        {
            // Builds the controls declared in the XAML; the device type and cloud environment
            // lists are filled later by windowFactoryConfiguration_AdjustGui.
            InitializeComponent();
        }

        //===============
        // ON-LOADED METHODS
        //===============

        private void windowFactoryConfiguration_Loaded(Object sender, RoutedEventArgs e)
        {
            // Report
            MustangDevice.ReportMethodEntry();
            // Runs when the window has loaded, which is before ContentRendered loads the defaults,
            // so the drop-downs that LoadXmlDefaults, presetSensorType and presetClockType depend
            // on are filled first. Owner must be set, because the window is placed relative to it.
            MustangDevice.ReportMessage("Factory Configuration position adjusted\n");

            // Move the window just enough to the right of the Communication menu
            WindowStartupLocation = WindowStartupLocation.Manual;
            // Places the window 20 units to the right of and below the owner's top-left corner, so
            // both windows stay partly visible.
            this.Left = Owner.Left + 20;
            this.Top = Owner.Top + 20;

            // Update the GUI
            windowFactoryConfiguration_AdjustGui(MustangDevice.currentMustangFamily);

            // Set up a timer event
            delayTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            // The 500 ms interval is the delay between pressing Enter in a MAC box and the start
            // of the write. The handler is attached here, and the timer is only started from
            // textBox_MacAddress_KeyDown.
            delayTimer.Tick += new EventHandler(DelayTimerTickHandler);
        }

        //==========================
        // GUI/XML LOADING METHODS
        //==========================

        private void windowFactoryConfiguration_AdjustGui(MustangDevice.Family family)
        {
            // Report
            MustangDevice.ReportMethodEntry();

            // Set big text
            labelProgressBar.Visibility = Visibility.Hidden;
            // Both progress indicators start hidden; WriteToDevice and SendGoldenImageToDevice
            // show them only while packets are being sent.
            progressBar1.Visibility = Visibility.Hidden;

            // Update drop-down list elements
            comboBoxDeviceType.Items.Clear();
            // The device type list is rebuilt for the family, with each item formatted as 'code:
            // description' from the type table. Later code recovers the code either by cutting at
            // the first ':' or by taking the first three characters. For any other family, such as
            // Unknown, the list is left empty.
            if (family == MustangDevice.Family.Sensor)
            {
                foreach (Tuple<string, string> selection in new SensorTypes().selection)
                {
                    comboBoxDeviceType.Items.Add(selection.Item1 + ": " + selection.Item2);
                }
            }
            else if (family == MustangDevice.Family.ClockAnalog
            || family == MustangDevice.Family.ClockGeneric
            || family == MustangDevice.Family.ClockLcd
            || family == MustangDevice.Family.ClockLed
            || family == MustangDevice.Family.ClockBridge)
            {
                foreach (Tuple<string, string> selection in new ClockTypes().selection)
                {
                    comboBoxDeviceType.Items.Add(selection.Item1 + ": " + selection.Item2);
                }
                // Clearing the part number list here stops a family switch from leaving behind
                // part numbers for an earlier device type; comboBox_DeviceType_DropDownClosed
                // refills it.
                comboBoxNuvotonPartNumber.Items.Clear();
            }

            // Update static combo-boxes
            comboBoxCloudEnvironment.Items.Clear();
            // These entries must match the case labels in
            // UpdateFactoryConfigDefaultsForCloudEnvironment exactly. An entry without a matching
            // case falls through to its default branch and leaves the management addresses
            // unchanged.
            comboBoxCloudEnvironment.Items.Add("US Production");
            comboBoxCloudEnvironment.Items.Add("CAN Production");
            comboBoxCloudEnvironment.Items.Add("US Development");
            comboBoxCloudEnvironment.Items.Add("US Integration");
            comboBoxCloudEnvironment.Items.Add("US Staging");
            comboBoxCloudEnvironment.Items.Add("CAN Staging");
            comboBoxCloudEnvironment.Items.Add("OneVue Local");
            // Selecting index 0 matters for ordering: LoadXmlDefaults ends by reading this combo's
            // SelectedItem, which would be null without a selection.
            comboBoxCloudEnvironment.SelectedIndex = 0;

            // Drawer
            stackPanelNuvotonSettings.Visibility = Visibility.Collapsed;
            // The extra per-unit fields start collapsed and the single MAC box starts visible;
            // comboBox_DeviceType_DropDownClosed swaps them when the selected type passes
            // isNuvotonClock.
            groupBoxLegacyMAC.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Loads the defaults once the window has first rendered, after Loaded has filled the
        /// drop-downs. When the current family is neither sensor nor any clock kind,
        /// LoadXmlDefaults returns false, an error is shown and the window closes itself, because
        /// no type list exists to configure against.
        /// </summary>
        private void windowFactoryConfiguration_ContentRendered(Object sender, EventArgs e)
        {
            // Report
            MustangDevice.ReportMethodEntry();

            // Set default factory config data
            if (!windowFactoryConfiguration_LoadXmlDefaults(MustangDevice.currentMustangFamily))
            {
                MessageBox.Show("Error: Device family not set. This is set by either new sensor, new clock, or by connecting to a device.", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                (sender as Window).Close();
            }
        }

        /// <summary>
        /// Deletes the extracted firmware files of the last selected archive so they do not remain
        /// in the temporary folder once the window is gone.
        /// </summary>
        private void windowFactoryConfiguration_Closing(Object sender, System.ComponentModel.CancelEventArgs e)
        {
            DeleteAllTempFiles();
        }

        /// <summary>
        /// Decides the special clock path from the selected device type's text: true when the text
        /// begins with one of six three-digit codes. A current selection is required, because
        /// Items[-1] throws when SelectedIndex is -1. The three-digit length matches the
        /// Substring(0, 3) that comboBox_DeviceType_DropDownClosed uses to look up part numbers.
        /// </summary>
        private bool isNuvotonClock()
        {
            string item = (string)comboBoxDeviceType.Items[comboBoxDeviceType.SelectedIndex];
            return (item.StartsWith("198") || item.StartsWith("199") || item.StartsWith("202") || item.StartsWith("212") || item.StartsWith("214")|| item.StartsWith("215"));
        }


        /// <summary>
        /// Fills factoryConfigContent for the given family from the sensor or clock defaults XML in
        /// the executable's folder. It falls back to hard-coded substitutes when the file cannot be
        /// read, when parsing throws, or when the parse result is anything other than Success.
        /// Returns true for the sensor family and every clock kind, whichever source was used.
        /// Returns false for any other family; factoryConfigContent then changes only through the
        /// cloud environment step at the end.
        /// </summary>
        private bool windowFactoryConfiguration_LoadXmlDefaults(MustangDevice.Family family)
        {
            // Report
            MustangDevice.ReportMethodEntry();

            // Xml defaults? or blind defaults?
            Boolean ret = false;

            // Exe directory
            string dir = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            string content = "";

            if (family == MustangDevice.Family.Sensor)
            {
                try
                {
                    // A missing or unreadable file throws here and lands in the catch below, so it
                    // is handled the same way as malformed content.
                    content = System.IO.File.ReadAllText(dir + "\\DefaultSensorFactoryConfigSettings.xml");
                    FactoryConfigDefaults fd = new FactoryConfigDefaults();
                    //2.xx XML parsing
                    XmlParseResultType resultType = fd.ParseSensorFactoryConfigDefaultsXML(content);
                    if (resultType == XmlParseResultType.Success)
                    {
                        // Only a Success result is used, and even then each field is checked and
                        // corrected individually before it is stored.
                        ValidateCorrectStoreSensorFactoryConfigDefaults(fd);
                    }
                    else
                    {
                        CreateBlindSensorFactoryConfigDefaults();
                    }
                }
                catch
                {
                    // Any exception ends in the hard-coded substitutes, including one thrown by
                    // the validate-and-store step itself. The substitutes then overwrite whatever
                    // that step had already stored.
                    CreateBlindSensorFactoryConfigDefaults();
                }

                // True even when substitutes were used; the caller only needs to know that the
                // family was recognised.
                ret = true;
            }
            else if ((family == MustangDevice.Family.ClockGeneric)
            || (family == MustangDevice.Family.ClockAnalog)
            || (family == MustangDevice.Family.ClockLcd)
            || (family == MustangDevice.Family.ClockLed)
            || (family == MustangDevice.Family.ClockBridge))
            {
                try
                {
                    // Same flow as the sensor branch, with the clock defaults file and the clock
                    // parser and validator.
                    content = System.IO.File.ReadAllText(dir + "\\DefaultClockFactoryConfigSettings.xml");
                    FactoryConfigDefaults fd = new FactoryConfigDefaults();
                    //3.xx XML parsing of valid XML file
                    XmlParseResultType resultType = fd.ParseClockFactoryConfigDefaultsXML(content);
                    if (resultType == XmlParseResultType.Success)
                    {
                        ValidateCorrectStoreClockFactoryConfigDefaults(fd);
                    }
                    else
                    {
                        //If there's still a problem then embed a hard-coded factory config with the exe
                        CreateBlindClockFactoryConfigDefaults();
                    }
                }
                catch
                {
                    //If there's still a problem then embed a hard-coded factory config with the exe
                    CreateBlindClockFactoryConfigDefaults();
                }

                ret = true;
            }
            else
            {
                ret = false;
            }
            // Runs for every family and after either source of defaults. For each listed
            // environment, the management addresses finally stored are therefore those of the
            // selected cloud environment, not those from the XML file or the substitutes. This
            // requires AdjustGui to have selected an environment first.
            UpdateFactoryConfigDefaultsForCloudEnvironment();
            return ret;
        }

        /// <summary>
        /// Copies parsed sensor defaults from fd into factoryConfigContent and the order-number
        /// display, replacing each missing or inconsistent value with a usable substitute and
        /// recording that a substitution happened. For each of the four SSID slots, the security
        /// type, mode, key and RADIUS values are copied first and then selectively overwritten by
        /// the switch on the type, so only the faulty parts change. One warning is shown, and
        /// appended to the main window's log, if anything was substituted or the parser reported a
        /// nonfatal error. Owner must be a Window3 whose Owner is a Window1.
        /// </summary>
        private void ValidateCorrectStoreSensorFactoryConfigDefaults(FactoryConfigDefaults fd)
        {
            // hasError
            bool caution = true;
            // caution is always true, so every 'hasError |= caution' simply sets hasError, and
            // once set it stays set for the rest of the method.
            bool hasError = false;

            // The type check also selects the matching device type entry, and any substitution it
            // makes counts as an error here.
            hasError |= presetSensorType(fd.sensorType);

            // An empty order number is shown as six zeros and flagged. ValidateSettings only
            // checks for empty text, so this substitute passes it.
            if (fd.customerOrderNumber.Length == 0)
            {
                textBlockCustomerOrderNumber.Text = "000000";
                hasError |= caution;
            }
            else
            {
                textBlockCustomerOrderNumber.Text = fd.customerOrderNumber;
            }

            // An empty default password is flagged as a substitution; a non-empty one is stored as
            // read.
            if (fd.defaultPassword.Length == 0)
            {
                factoryConfigContent.defaultPassword = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(""));
                hasError |= caution;
            }
            else
            {
                factoryConfigContent.defaultPassword = fd.defaultPassword;
            }

            // Primary SSID
            factoryConfigContent.wireless1SSID = fd.wireless1SSID;
            // An empty SSID forces its security type and RADIUS choice to the 'none' values on fd
            // itself, so the two switches below treat the slot as unsecured. Any leftover mode,
            // key, RADIUS ID or password for that slot is then cleared and flagged. For example,
            // an empty SSID with mode 'AES' and a key ends up with an empty mode and key, and the
            // warning is raised.
            if (fd.wireless1SSID.Length == 0)
            {
                fd.wireless1SecurityType = "No Security";
                fd.wireless1SecurityRadius = "No Authentication";
            }

            // Primary wireless security
            factoryConfigContent.wireless1SecurityType = fd.wireless1SecurityType;
            factoryConfigContent.wireless1SecurityMode = fd.wireless1SecurityMode;
            factoryConfigContent.wireless1SecurityKey = fd.wireless1SecurityKey;
            // Security type rules. 'No Security' allows no mode or key. WEP needs mode Shared or
            // Open (otherwise Open) and a non-empty key (otherwise ten zeros). WPA and WPA2 need
            // mode AES or TKIP (otherwise AES) and a non-empty key (otherwise the placeholder
            // key). Any other type string becomes WPA2 with AES and the placeholder key.
            // Comparisons are exact and case-sensitive, so 'wpa2' counts as unknown.
            switch (fd.wireless1SecurityType)
            {
                case "No Security":
                    // null out all other security components
                    if (fd.wireless1SecurityMode.Length > 0 || fd.wireless1SecurityKey.Length > 0)
                    {
                        factoryConfigContent.wireless1SecurityMode = "";
                        factoryConfigContent.wireless1SecurityKey = "";
                        hasError |= caution;
                    }
                    break;
                case "WEP":
                    if ((fd.wireless1SecurityMode != "Shared") && (fd.wireless1SecurityMode != "Open"))
                    {
                        factoryConfigContent.wireless1SecurityMode = "Open";
                        hasError |= caution;
                    }
                    if (fd.wireless1SecurityKey.Length == 0)
                    {
                        factoryConfigContent.wireless1SecurityKey = "0000000000";
                        hasError |= caution;
                    }
                    break;
                case "WPA":
                case "WPA2":
                    if ((fd.wireless1SecurityMode != "AES") && (fd.wireless1SecurityMode != "TKIP"))
                    {
                        factoryConfigContent.wireless1SecurityMode = "AES";
                        hasError |= caution;
                    }
                    if (fd.wireless1SecurityKey.Length == 0)
                    {
                        factoryConfigContent.wireless1SecurityKey = "WIFI_KEY_PLACEHOLDER";
                        hasError |= caution;
                    }
                    break;
                // Reached for any type outside the four accepted strings, including an empty one.
                default:
                    factoryConfigContent.wireless1SecurityType = "WPA2";
                    factoryConfigContent.wireless1SecurityMode = "AES";
                    factoryConfigContent.wireless1SecurityKey = "WIFI_KEY_PLACEHOLDER";
                    hasError |= caution;
                    break;
            }
            factoryConfigContent.wireless1SecurityRadius = fd.wireless1SecurityRadius;
            factoryConfigContent.wireless1SecurityRadiusId = fd.wireless1SecurityRadiusId;
            factoryConfigContent.wireless1SecurityRadiusPassword = fd.wireless1SecurityRadiusPassword;
            // RADIUS rules. 'No Authentication' allows no ID or password. The five listed EAP and
            // PEAP methods need both an ID and a password; otherwise the slot falls back to 'No
            // Authentication' with both cleared. Any other value also falls back. For example,
            // 'EAP-TLS' with an ID but no password is stored as 'No Authentication'.
            switch (fd.wireless1SecurityRadius)
            {
                case "No Authentication":
                    // null out all other security components
                    if (fd.wireless1SecurityRadiusId.Length > 0 || fd.wireless1SecurityRadiusPassword.Length > 0)
                    {
                        factoryConfigContent.wireless1SecurityRadiusId = "";
                        factoryConfigContent.wireless1SecurityRadiusPassword = "";
                        hasError |= caution;
                    }
                    break;
                case "EAP-FAST":
                case "EAP-TLS":
                case "EAP-TTLS/MSCHAPv2":
                case "PEAPv0/MSCHAPv2":
                case "PEAPv1/GTC":
                    if ((fd.wireless1SecurityRadiusId.Length == 0) || (fd.wireless1SecurityRadiusPassword.Length == 0))
                    {
                        factoryConfigContent.wireless1SecurityRadius = "No Authentication";
                        factoryConfigContent.wireless1SecurityRadiusId = "";
                        factoryConfigContent.wireless1SecurityRadiusPassword = "";
                        hasError |= caution;
                    }
                    break;
                default:
                    factoryConfigContent.wireless1SecurityRadius = "No Authentication";
                    factoryConfigContent.wireless1SecurityRadiusId = "";
                    factoryConfigContent.wireless1SecurityRadiusPassword = "";
                    hasError |= caution;
                    break;
            }

            // Secondary SSID
            factoryConfigContent.wireless2SSID = fd.wireless2SSID;
            // Slots 2, 3 and 4 below repeat the slot 1 rules field for field, and the clock
            // validator repeats all four slots. A rule change has to be made in all eight places
            // to keep sensor and clock defaults consistent.
            if (fd.wireless2SSID.Length == 0)
            {
                fd.wireless2SecurityType = "No Security";
                fd.wireless2SecurityRadius = "No Authentication";
            }

            // Secondary wireless security
            factoryConfigContent.wireless2SecurityType = fd.wireless2SecurityType;
            factoryConfigContent.wireless2SecurityMode = fd.wireless2SecurityMode;
            factoryConfigContent.wireless2SecurityKey = fd.wireless2SecurityKey;
            switch (fd.wireless2SecurityType)
            {
                case "No Security":
                    // null out all other security components
                    if (fd.wireless2SecurityMode.Length > 0 || fd.wireless2SecurityKey.Length > 0)
                    {
                        factoryConfigContent.wireless2SecurityMode = "";
                        factoryConfigContent.wireless2SecurityKey = "";
                        hasError |= caution;
                    }
                    break;
                case "WEP":
                    if ((fd.wireless2SecurityMode != "Shared") && (fd.wireless2SecurityMode != "Open"))
                    {
                        factoryConfigContent.wireless2SecurityMode = "Open";
                        hasError |= caution;
                    }
                    if (fd.wireless2SecurityKey.Length == 0)
                    {
                        factoryConfigContent.wireless2SecurityKey = "0000000000";
                        hasError |= caution;
                    }
                    break;
                case "WPA":
                case "WPA2":
                    if ((fd.wireless2SecurityMode != "AES") && (fd.wireless2SecurityMode != "TKIP"))
                    {
                        factoryConfigContent.wireless2SecurityMode = "AES";
                        hasError |= caution;
                    }
                    if (fd.wireless2SecurityKey.Length == 0)
                    {
                        factoryConfigContent.wireless2SecurityKey = "WIFI_KEY_PLACEHOLDER";
                        hasError |= caution;
                    }
                    break;
                default:
                    factoryConfigContent.wireless2SecurityType = "WPA2";
                    factoryConfigContent.wireless2SecurityMode = "AES";
                    factoryConfigContent.wireless2SecurityKey = "WIFI_KEY_PLACEHOLDER";
                    hasError |= caution;
                    break;
            }
            factoryConfigContent.wireless2SecurityRadius = fd.wireless2SecurityRadius;
            factoryConfigContent.wireless2SecurityRadiusId = fd.wireless2SecurityRadiusId;
            factoryConfigContent.wireless2SecurityRadiusPassword = fd.wireless2SecurityRadiusPassword;
            switch (fd.wireless2SecurityRadius)
            {
                case "No Authentication":
                    // null out all other security components
                    if (fd.wireless2SecurityRadiusId.Length > 0 || fd.wireless2SecurityRadiusPassword.Length > 0)
                    {
                        factoryConfigContent.wireless2SecurityRadiusId = "";
                        factoryConfigContent.wireless2SecurityRadiusPassword = "";
                        hasError |= caution;
                    }
                    break;
                case "EAP-FAST":
                case "EAP-TLS":
                case "EAP-TTLS/MSCHAPv2":
                case "PEAPv0/MSCHAPv2":
                case "PEAPv1/GTC":
                    if ((fd.wireless2SecurityRadiusId.Length == 0) || (fd.wireless2SecurityRadiusPassword.Length == 0))
                    {
                        factoryConfigContent.wireless2SecurityRadius = "No Authentication";
                        factoryConfigContent.wireless2SecurityRadiusId = "";
                        factoryConfigContent.wireless2SecurityRadiusPassword = "";
                        hasError |= caution;
                    }
                    break;
                default:
                    factoryConfigContent.wireless2SecurityRadius = "No Authentication";
                    factoryConfigContent.wireless2SecurityRadiusId = "";
                    factoryConfigContent.wireless2SecurityRadiusPassword = "";
                    hasError |= caution;
                    break;
            }

            // Tertiary SSID
            factoryConfigContent.wireless3SSID = fd.wireless3SSID;
            if (fd.wireless3SSID.Length == 0)
            {
                fd.wireless3SecurityType = "No Security";
                fd.wireless3SecurityRadius = "No Authentication";
            }

            // Tertiary wireless security
            factoryConfigContent.wireless3SecurityType = fd.wireless3SecurityType;
            factoryConfigContent.wireless3SecurityMode = fd.wireless3SecurityMode;
            factoryConfigContent.wireless3SecurityKey = fd.wireless3SecurityKey;
            switch (fd.wireless3SecurityType)
            {
                case "No Security":
                    // null out all other security components
                    if (fd.wireless3SecurityMode.Length > 0 || fd.wireless3SecurityKey.Length > 0)
                    {
                        factoryConfigContent.wireless3SecurityMode = "";
                        factoryConfigContent.wireless3SecurityKey = "";
                        hasError |= caution;
                    }
                    break;
                case "WEP":
                    if ((fd.wireless3SecurityMode != "Shared") && (fd.wireless3SecurityMode != "Open"))
                    {
                        factoryConfigContent.wireless3SecurityMode = "Open";
                        hasError |= caution;
                    }
                    if (fd.wireless3SecurityKey.Length == 0)
                    {
                        factoryConfigContent.wireless3SecurityKey = "0000000000";
                        hasError |= caution;
                    }
                    break;
                case "WPA":
                case "WPA2":
                    if ((fd.wireless3SecurityMode != "AES") && (fd.wireless3SecurityMode != "TKIP"))
                    {
                        factoryConfigContent.wireless3SecurityMode = "AES";
                        hasError |= caution;
                    }
                    if (fd.wireless3SecurityKey.Length == 0)
                    {
                        factoryConfigContent.wireless3SecurityKey = "WIFI_KEY_PLACEHOLDER";
                        hasError |= caution;
                    }
                    break;
                default:
                    factoryConfigContent.wireless3SecurityType = "WPA2";
                    factoryConfigContent.wireless3SecurityMode = "AES";
                    factoryConfigContent.wireless3SecurityKey = "WIFI_KEY_PLACEHOLDER";
                    hasError |= caution;
                    break;
            }
            factoryConfigContent.wireless3SecurityRadius = fd.wireless3SecurityRadius;
            factoryConfigContent.wireless3SecurityRadiusId = fd.wireless3SecurityRadiusId;
            factoryConfigContent.wireless3SecurityRadiusPassword = fd.wireless3SecurityRadiusPassword;
            switch (fd.wireless3SecurityRadius)
            {
                case "No Authentication":
                    // null out all other security components
                    if (fd.wireless3SecurityRadiusId.Length > 0 || fd.wireless3SecurityRadiusPassword.Length > 0)
                    {
                        factoryConfigContent.wireless3SecurityRadiusId = "";
                        factoryConfigContent.wireless3SecurityRadiusPassword = "";
                        hasError |= caution;
                    }
                    break;
                case "EAP-FAST":
                case "EAP-TLS":
                case "EAP-TTLS/MSCHAPv2":
                case "PEAPv0/MSCHAPv2":
                case "PEAPv1/GTC":
                    if ((fd.wireless3SecurityRadiusId.Length == 0) || (fd.wireless3SecurityRadiusPassword.Length == 0))
                    {
                        factoryConfigContent.wireless3SecurityRadius = "No Authentication";
                        factoryConfigContent.wireless3SecurityRadiusId = "";
                        factoryConfigContent.wireless3SecurityRadiusPassword = "";
                        hasError |= caution;
                    }
                    break;
                default:
                    factoryConfigContent.wireless3SecurityRadius = "No Authentication";
                    factoryConfigContent.wireless3SecurityRadiusId = "";
                    factoryConfigContent.wireless3SecurityRadiusPassword = "";
                    hasError |= caution;
                    break;
            }

            // Quaternary SSID
            factoryConfigContent.wireless4SSID = fd.wireless4SSID;
            if (fd.wireless4SSID.Length == 0)
            {
                fd.wireless4SecurityType = "No Security";
                fd.wireless4SecurityRadius = "No Authentication";
            }

            // Quaternary wireless security
            factoryConfigContent.wireless4SecurityType = fd.wireless4SecurityType;
            factoryConfigContent.wireless4SecurityMode = fd.wireless4SecurityMode;
            factoryConfigContent.wireless4SecurityKey = fd.wireless4SecurityKey;
            switch (fd.wireless4SecurityType)
            {
                case "No Security":
                    // null out all other security components
                    if (fd.wireless4SecurityMode.Length > 0 || fd.wireless4SecurityKey.Length > 0)
                    {
                        factoryConfigContent.wireless4SecurityMode = "";
                        factoryConfigContent.wireless4SecurityKey = "";
                        hasError |= caution;
                    }
                    break;
                case "WEP":
                    if ((fd.wireless4SecurityMode != "Shared") && (fd.wireless4SecurityMode != "Open"))
                    {
                        factoryConfigContent.wireless4SecurityMode = "Open";
                        hasError |= caution;
                    }
                    if (fd.wireless4SecurityKey.Length == 0)
                    {
                        factoryConfigContent.wireless4SecurityKey = "0000000000";
                        hasError |= caution;
                    }
                    break;
                case "WPA":
                case "WPA2":
                    if ((fd.wireless4SecurityMode != "AES") && (fd.wireless4SecurityMode != "TKIP"))
                    {
                        factoryConfigContent.wireless4SecurityMode = "AES";
                        hasError |= caution;
                    }
                    if (fd.wireless4SecurityKey.Length == 0)
                    {
                        factoryConfigContent.wireless4SecurityKey = "WIFI_KEY_PLACEHOLDER";
                        hasError |= caution;
                    }
                    break;
                default:
                    factoryConfigContent.wireless4SecurityType = "WPA2";
                    factoryConfigContent.wireless4SecurityMode = "AES";
                    factoryConfigContent.wireless4SecurityKey = "WIFI_KEY_PLACEHOLDER";
                    hasError |= caution;
                    break;
            }
            factoryConfigContent.wireless4SecurityRadius = fd.wireless4SecurityRadius;
            factoryConfigContent.wireless4SecurityRadiusId = fd.wireless4SecurityRadiusId;
            factoryConfigContent.wireless4SecurityRadiusPassword = fd.wireless4SecurityRadiusPassword;
            switch (fd.wireless4SecurityRadius)
            {
                case "No Authentication":
                    // null out all other security components
                    if (fd.wireless4SecurityRadiusId.Length > 0 || fd.wireless4SecurityRadiusPassword.Length > 0)
                    {
                        factoryConfigContent.wireless4SecurityRadiusId = "";
                        factoryConfigContent.wireless4SecurityRadiusPassword = "";
                        hasError |= caution;
                    }
                    break;
                case "EAP-FAST":
                case "EAP-TLS":
                case "EAP-TTLS/MSCHAPv2":
                case "PEAPv0/MSCHAPv2":
                case "PEAPv1/GTC":
                    if ((fd.wireless4SecurityRadiusId.Length == 0) || (fd.wireless4SecurityRadiusPassword.Length == 0))
                    {
                        factoryConfigContent.wireless4SecurityRadius = "No Authentication";
                        factoryConfigContent.wireless4SecurityRadiusId = "";
                        factoryConfigContent.wireless4SecurityRadiusPassword = "";
                        hasError |= caution;
                    }
                    break;
                default:
                    factoryConfigContent.wireless4SecurityRadius = "No Authentication";
                    factoryConfigContent.wireless4SecurityRadiusId = "";
                    factoryConfigContent.wireless4SecurityRadiusPassword = "";
                    hasError |= caution;
                    break;
            }

            // Management System Address
            if (!Validate.IpAddress(fd.mgmtSystemAddress) || !Validate.DomainName(fd.mgmtSystemAddress))
            {
                factoryConfigContent.mgmtSystemAddress = fd.mgmtSystemAddress;
            }
            else
            {
                // Format incorrect, replace with something usable.
                factoryConfigContent.mgmtSystemAddress = "10.16.33.236";
                hasError |= caution;
            }

            // Warning
            if (hasError | fd.nonfatalXmlParseError)
            {
                // One warning covers every substitution made above; fd.nonfatalXmlParseError lets
                // the parser's own recoverable problems raise the same warning.
                MessageBox.Show("Error: One or more settings could not be loaded from the configuration file, or were found to be invalid.\n\n"
                    + "Those settings have been replaced with substitutes that are usable but incorrect.\n\n"
                    + "You must contact Fenteria Wireless to learn how to correct this error.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);

                ((Window1)((Window3)Owner).Owner).textBoxCommunicationLog.Text += "Error: One or more settings could not be loaded from the factory configuration file, "
                    + "or were found to be invalid.  Those settings have been replaced with substitutes that are usable but incorrect.  "
                    + "You must contact Fenteria Wireless to learn how to correct this error.\n";
                fd.nonfatalXmlParseError = false;
            }

        }

        /// <summary>
        /// Clock counterpart of the sensor validator. It applies the same order number, password
        /// and four-slot wireless rules, adds a hardware version check and handles two management
        /// addresses. It then copies the time zone, NTP, daylight-saving, check-in and display
        /// settings without any check. The clock type check selects the device type entry. It shows
        /// the same single warning and needs the same Window3 and Window1 owner chain.
        /// </summary>
        private void ValidateCorrectStoreClockFactoryConfigDefaults(FactoryConfigDefaults fd)
        {
            // hasError
            Boolean caution = true;
            // As in the sensor version, caution is a constant true used to set hasError.
            Boolean hasError = false;

            // Substitutes the default clock type when the file's type is empty or missing from the
            // clock type table.
            hasError |= presetClockType(fd.clockType);

            if (fd.customerOrderNumber.Length == 0)
            {
                textBlockCustomerOrderNumber.Text = "000000";
                hasError |= caution;
            }
            else
            {
                textBlockCustomerOrderNumber.Text = fd.customerOrderNumber;
            }

            // An empty hardware version is replaced with '0.0' on fd before it is copied.
            // WriteToDevice sends this stored value for every protocol version except 4, which
            // uses the typed hardware revision instead.
            if (fd.hardwareVersion.Length == 0)
            {
                fd.hardwareVersion = "0.0";
                hasError |= caution;
            }
            factoryConfigContent.hardwareVersion = fd.hardwareVersion;

            if (fd.defaultPassword.Length == 0)
            {
                factoryConfigContent.defaultPassword = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(""));
                hasError |= caution;
            }
            else
            {
                factoryConfigContent.defaultPassword = fd.defaultPassword;
            }

            // Primary SSID
            factoryConfigContent.wireless1SSID = fd.wireless1SSID;
            // The slot rules from here to the management addresses are identical to those in the
            // sensor validator.
            if (fd.wireless1SSID.Length == 0)
            {
                fd.wireless1SecurityType = "No Security";
                fd.wireless1SecurityRadius = "No Authentication";
            }

            // Primary wireless security
            factoryConfigContent.wireless1SecurityType = fd.wireless1SecurityType;
            factoryConfigContent.wireless1SecurityMode = fd.wireless1SecurityMode;
            factoryConfigContent.wireless1SecurityKey = fd.wireless1SecurityKey;
            switch (fd.wireless1SecurityType)
            {
                case "No Security":
                    // null out all other security components
                    if (fd.wireless1SecurityMode.Length > 0 || fd.wireless1SecurityKey.Length > 0)
                    {
                        factoryConfigContent.wireless1SecurityMode = "";
                        factoryConfigContent.wireless1SecurityKey = "";
                        hasError |= caution;
                    }
                    break;
                case "WEP":
                    if ((fd.wireless1SecurityMode != "Shared") && (fd.wireless1SecurityMode != "Open"))
                    {
                        factoryConfigContent.wireless1SecurityMode = "Open";
                        hasError |= caution;
                    }
                    if (fd.wireless1SecurityKey.Length == 0)
                    {
                        factoryConfigContent.wireless1SecurityKey = "0000000000";
                        hasError |= caution;
                    }
                    break;
                case "WPA":
                case "WPA2":
                    if ((fd.wireless1SecurityMode != "AES") && (fd.wireless1SecurityMode != "TKIP"))
                    {
                        factoryConfigContent.wireless1SecurityMode = "AES";
                        hasError |= caution;
                    }
                    if (fd.wireless1SecurityKey.Length == 0)
                    {
                        factoryConfigContent.wireless1SecurityKey = "WIFI_KEY_PLACEHOLDER";
                        hasError |= caution;
                    }
                    break;
                default:
                    factoryConfigContent.wireless1SecurityType = "WPA2";
                    factoryConfigContent.wireless1SecurityMode = "AES";
                    factoryConfigContent.wireless1SecurityKey = "WIFI_KEY_PLACEHOLDER";
                    hasError |= caution;
                    break;
            }
            factoryConfigContent.wireless1SecurityRadius = fd.wireless1SecurityRadius;
            factoryConfigContent.wireless1SecurityRadiusId = fd.wireless1SecurityRadiusId;
            factoryConfigContent.wireless1SecurityRadiusPassword = fd.wireless1SecurityRadiusPassword;
            switch (fd.wireless1SecurityRadius)
            {
                case "No Authentication":
                    // null out all other security components
                    if (fd.wireless1SecurityRadiusId.Length > 0 || fd.wireless1SecurityRadiusPassword.Length > 0)
                    {
                        factoryConfigContent.wireless1SecurityRadiusId = "";
                        factoryConfigContent.wireless1SecurityRadiusPassword = "";
                        hasError |= caution;
                    }
                    break;
                case "EAP-FAST":
                case "EAP-TLS":
                case "EAP-TTLS/MSCHAPv2":
                case "PEAPv0/MSCHAPv2":
                case "PEAPv1/GTC":
                    if ((fd.wireless1SecurityRadiusId.Length == 0) || (fd.wireless1SecurityRadiusPassword.Length == 0))
                    {
                        factoryConfigContent.wireless1SecurityRadius = "No Authentication";
                        factoryConfigContent.wireless1SecurityRadiusId = "";
                        factoryConfigContent.wireless1SecurityRadiusPassword = "";
                        hasError |= caution;
                    }
                    break;
                default:
                    factoryConfigContent.wireless1SecurityRadius = "No Authentication";
                    factoryConfigContent.wireless1SecurityRadiusId = "";
                    factoryConfigContent.wireless1SecurityRadiusPassword = "";
                    hasError |= caution;
                    break;
            }

            // Secondary SSID
            factoryConfigContent.wireless2SSID = fd.wireless2SSID;
            if (fd.wireless2SSID.Length == 0)
            {
                fd.wireless2SecurityType = "No Security";
                fd.wireless2SecurityRadius = "No Authentication";
            }

            // Secondary wireless security
            factoryConfigContent.wireless2SecurityType = fd.wireless2SecurityType;
            factoryConfigContent.wireless2SecurityMode = fd.wireless2SecurityMode;
            factoryConfigContent.wireless2SecurityKey = fd.wireless2SecurityKey;
            switch (fd.wireless2SecurityType)
            {
                case "No Security":
                    // null out all other security components
                    if (fd.wireless2SecurityMode.Length > 0 || fd.wireless2SecurityKey.Length > 0)
                    {
                        factoryConfigContent.wireless2SecurityMode = "";
                        factoryConfigContent.wireless2SecurityKey = "";
                        hasError |= caution;
                    }
                    break;
                case "WEP":
                    if ((fd.wireless2SecurityMode != "Shared") && (fd.wireless2SecurityMode != "Open"))
                    {
                        factoryConfigContent.wireless2SecurityMode = "Open";
                        hasError |= caution;
                    }
                    if (fd.wireless2SecurityKey.Length == 0)
                    {
                        factoryConfigContent.wireless2SecurityKey = "0000000000";
                        hasError |= caution;
                    }
                    break;
                case "WPA":
                case "WPA2":
                    if ((fd.wireless2SecurityMode != "AES") && (fd.wireless2SecurityMode != "TKIP"))
                    {
                        factoryConfigContent.wireless2SecurityMode = "AES";
                        hasError |= caution;
                    }
                    if (fd.wireless2SecurityKey.Length == 0)
                    {
                        factoryConfigContent.wireless2SecurityKey = "WIFI_KEY_PLACEHOLDER";
                        hasError |= caution;
                    }
                    break;
                default:
                    factoryConfigContent.wireless2SecurityType = "WPA2";
                    factoryConfigContent.wireless2SecurityMode = "AES";
                    factoryConfigContent.wireless2SecurityKey = "WIFI_KEY_PLACEHOLDER";
                    hasError |= caution;
                    break;
            }
            factoryConfigContent.wireless2SecurityRadius = fd.wireless2SecurityRadius;
            factoryConfigContent.wireless2SecurityRadiusId = fd.wireless2SecurityRadiusId;
            factoryConfigContent.wireless2SecurityRadiusPassword = fd.wireless2SecurityRadiusPassword;
            switch (fd.wireless2SecurityRadius)
            {
                case "No Authentication":
                    // null out all other security components
                    if (fd.wireless2SecurityRadiusId.Length > 0 || fd.wireless2SecurityRadiusPassword.Length > 0)
                    {
                        factoryConfigContent.wireless2SecurityRadiusId = "";
                        factoryConfigContent.wireless2SecurityRadiusPassword = "";
                        hasError |= caution;
                    }
                    break;
                case "EAP-FAST":
                case "EAP-TLS":
                case "EAP-TTLS/MSCHAPv2":
                case "PEAPv0/MSCHAPv2":
                case "PEAPv1/GTC":
                    if ((fd.wireless2SecurityRadiusId.Length == 0) || (fd.wireless2SecurityRadiusPassword.Length == 0))
                    {
                        factoryConfigContent.wireless2SecurityRadius = "No Authentication";
                        factoryConfigContent.wireless2SecurityRadiusId = "";
                        factoryConfigContent.wireless2SecurityRadiusPassword = "";
                        hasError |= caution;
                    }
                    break;
                default:
                    factoryConfigContent.wireless2SecurityRadius = "No Authentication";
                    factoryConfigContent.wireless2SecurityRadiusId = "";
                    factoryConfigContent.wireless2SecurityRadiusPassword = "";
                    hasError |= caution;
                    break;
            }

            // Tertiary SSID
            factoryConfigContent.wireless3SSID = fd.wireless3SSID;
            if (fd.wireless3SSID.Length == 0)
            {
                fd.wireless3SecurityType = "No Security";
                fd.wireless3SecurityRadius = "No Authentication";
            }

            // Tertiary wireless security
            factoryConfigContent.wireless3SecurityType = fd.wireless3SecurityType;
            factoryConfigContent.wireless3SecurityMode = fd.wireless3SecurityMode;
            factoryConfigContent.wireless3SecurityKey = fd.wireless3SecurityKey;
            switch (fd.wireless3SecurityType)
            {
                case "No Security":
                    // null out all other security components
                    if (fd.wireless3SecurityMode.Length > 0 || fd.wireless3SecurityKey.Length > 0)
                    {
                        factoryConfigContent.wireless3SecurityMode = "";
                        factoryConfigContent.wireless3SecurityKey = "";
                        hasError |= caution;
                    }
                    break;
                case "WEP":
                    if ((fd.wireless3SecurityMode != "Shared") && (fd.wireless3SecurityMode != "Open"))
                    {
                        factoryConfigContent.wireless3SecurityMode = "Open";
                        hasError |= caution;
                    }
                    if (fd.wireless3SecurityKey.Length == 0)
                    {
                        factoryConfigContent.wireless3SecurityKey = "0000000000";
                        hasError |= caution;
                    }
                    break;
                case "WPA":
                case "WPA2":
                    if ((fd.wireless3SecurityMode != "AES") && (fd.wireless3SecurityMode != "TKIP"))
                    {
                        factoryConfigContent.wireless3SecurityMode = "AES";
                        hasError |= caution;
                    }
                    if (fd.wireless3SecurityKey.Length == 0)
                    {
                        factoryConfigContent.wireless3SecurityKey = "WIFI_KEY_PLACEHOLDER";
                        hasError |= caution;
                    }
                    break;
                default:
                    factoryConfigContent.wireless3SecurityType = "WPA2";
                    factoryConfigContent.wireless3SecurityMode = "AES";
                    factoryConfigContent.wireless3SecurityKey = "WIFI_KEY_PLACEHOLDER";
                    hasError |= caution;
                    break;
            }
            factoryConfigContent.wireless3SecurityRadius = fd.wireless3SecurityRadius;
            factoryConfigContent.wireless3SecurityRadiusId = fd.wireless3SecurityRadiusId;
            factoryConfigContent.wireless3SecurityRadiusPassword = fd.wireless3SecurityRadiusPassword;
            switch (fd.wireless3SecurityRadius)
            {
                case "No Authentication":
                    // null out all other security components
                    if (fd.wireless3SecurityRadiusId.Length > 0 || fd.wireless3SecurityRadiusPassword.Length > 0)
                    {
                        factoryConfigContent.wireless3SecurityRadiusId = "";
                        factoryConfigContent.wireless3SecurityRadiusPassword = "";
                        hasError |= caution;
                    }
                    break;
                case "EAP-FAST":
                case "EAP-TLS":
                case "EAP-TTLS/MSCHAPv2":
                case "PEAPv0/MSCHAPv2":
                case "PEAPv1/GTC":
                    if ((fd.wireless3SecurityRadiusId.Length == 0) || (fd.wireless3SecurityRadiusPassword.Length == 0))
                    {
                        factoryConfigContent.wireless3SecurityRadius = "No Authentication";
                        factoryConfigContent.wireless3SecurityRadiusId = "";
                        factoryConfigContent.wireless3SecurityRadiusPassword = "";
                        hasError |= caution;
                    }
                    break;
                default:
                    factoryConfigContent.wireless3SecurityRadius = "No Authentication";
                    factoryConfigContent.wireless3SecurityRadiusId = "";
                    factoryConfigContent.wireless3SecurityRadiusPassword = "";
                    hasError |= caution;
                    break;
            }

            // Quaternary SSID
            factoryConfigContent.wireless4SSID = fd.wireless4SSID;
            if (fd.wireless4SSID.Length == 0)
            {
                fd.wireless4SecurityType = "No Security";
                fd.wireless4SecurityRadius = "No Authentication";
            }

            // Quaternary wireless security
            factoryConfigContent.wireless4SecurityType = fd.wireless4SecurityType;
            factoryConfigContent.wireless4SecurityMode = fd.wireless4SecurityMode;
            factoryConfigContent.wireless4SecurityKey = fd.wireless4SecurityKey;
            switch (fd.wireless4SecurityType)
            {
                case "No Security":
                    // null out all other security components
                    if (fd.wireless4SecurityMode.Length > 0 || fd.wireless4SecurityKey.Length > 0)
                    {
                        factoryConfigContent.wireless4SecurityMode = "";
                        factoryConfigContent.wireless4SecurityKey = "";
                        hasError |= caution;
                    }
                    break;
                case "WEP":
                    if ((fd.wireless4SecurityMode != "Shared") && (fd.wireless4SecurityMode != "Open"))
                    {
                        factoryConfigContent.wireless4SecurityMode = "Open";
                        hasError |= caution;
                    }
                    if (fd.wireless4SecurityKey.Length == 0)
                    {
                        factoryConfigContent.wireless4SecurityKey = "0000000000";
                        hasError |= caution;
                    }
                    break;
                case "WPA":
                case "WPA2":
                    if ((fd.wireless4SecurityMode != "AES") && (fd.wireless4SecurityMode != "TKIP"))
                    {
                        factoryConfigContent.wireless4SecurityMode = "AES";
                        hasError |= caution;
                    }
                    if (fd.wireless4SecurityKey.Length == 0)
                    {
                        factoryConfigContent.wireless4SecurityKey = "WIFI_KEY_PLACEHOLDER";
                        hasError |= caution;
                    }
                    break;
                default:
                    factoryConfigContent.wireless4SecurityType = "WPA2";
                    factoryConfigContent.wireless4SecurityMode = "AES";
                    factoryConfigContent.wireless4SecurityKey = "WIFI_KEY_PLACEHOLDER";
                    hasError |= caution;
                    break;
            }
            factoryConfigContent.wireless4SecurityRadius = fd.wireless4SecurityRadius;
            factoryConfigContent.wireless4SecurityRadiusId = fd.wireless4SecurityRadiusId;
            factoryConfigContent.wireless4SecurityRadiusPassword = fd.wireless4SecurityRadiusPassword;
            switch (fd.wireless4SecurityRadius)
            {
                case "No Authentication":
                    // null out all other security components
                    if (fd.wireless4SecurityRadiusId.Length > 0 || fd.wireless4SecurityRadiusPassword.Length > 0)
                    {
                        factoryConfigContent.wireless4SecurityRadiusId = "";
                        factoryConfigContent.wireless4SecurityRadiusPassword = "";
                        hasError |= caution;
                    }
                    break;
                case "EAP-FAST":
                case "EAP-TLS":
                case "EAP-TTLS/MSCHAPv2":
                case "PEAPv0/MSCHAPv2":
                case "PEAPv1/GTC":
                    if ((fd.wireless4SecurityRadiusId.Length == 0) || (fd.wireless4SecurityRadiusPassword.Length == 0))
                    {
                        factoryConfigContent.wireless4SecurityRadius = "No Authentication";
                        factoryConfigContent.wireless4SecurityRadiusId = "";
                        factoryConfigContent.wireless4SecurityRadiusPassword = "";
                        hasError |= caution;
                    }
                    break;
                default:
                    factoryConfigContent.wireless4SecurityRadius = "No Authentication";
                    factoryConfigContent.wireless4SecurityRadiusId = "";
                    factoryConfigContent.wireless4SecurityRadiusPassword = "";
                    hasError |= caution;
                    break;
            }

            // Management System Address 1
            if (!Validate.IpAddress(fd.mgmtSystemAddress1) || !Validate.DomainName(fd.mgmtSystemAddress1))
            {
                factoryConfigContent.mgmtSystemAddress1 = fd.mgmtSystemAddress1;
            }
            else
            {
                // Format incorrect, replace with something usable.
                factoryConfigContent.mgmtSystemAddress1 = "10.16.33.236";
                hasError |= caution;
            }

            // Management System Address 2
            if (!Validate.IpAddress(fd.mgmtSystemAddress2) || !Validate.DomainName(fd.mgmtSystemAddress2))
            {
                factoryConfigContent.mgmtSystemAddress2 = fd.mgmtSystemAddress2;
            }
            else
            {
                // Format incorrect, replace with something usable.
                factoryConfigContent.mgmtSystemAddress2 = "10.16.33.236";
                hasError |= caution;
            }

            // Sync Time, time zone, hardware settings
            factoryConfigContent.gmtOffset = fd.gmtOffset;
            // These clock time, NTP, daylight-saving, check-in and display fields are copied
            // without any check, so whatever fd holds reaches the device for protocol versions 3
            // and 4.
            factoryConfigContent.timeZone = fd.timeZone;
            factoryConfigContent.ntpserver1Address = fd.ntpserver1Address;
            factoryConfigContent.ntpserver2Address = fd.ntpserver2Address;
            factoryConfigContent.ntpserver3Address = fd.ntpserver3Address;
            factoryConfigContent.batteryVoltageThreshold = fd.batteryVoltageThreshold;

            factoryConfigContent.dstRule1ChangeAmount = fd.dstRule1ChangeAmount;
            factoryConfigContent.dstRule1DayOfChange = fd.dstRule1DayOfChange;
            factoryConfigContent.dstRule1MonthOfChange = fd.dstRule1MonthOfChange;
            factoryConfigContent.dstRule1TimeOfChange = fd.dstRule1TimeOfChange;
            factoryConfigContent.dstRule1WeekOfChange = fd.dstRule1WeekOfChange;

            factoryConfigContent.dstRule2ChangeAmount = fd.dstRule2ChangeAmount;
            factoryConfigContent.dstRule2DayOfChange = fd.dstRule2DayOfChange;
            factoryConfigContent.dstRule2MonthOfChange = fd.dstRule2MonthOfChange;
            factoryConfigContent.dstRule2TimeOfChange = fd.dstRule2TimeOfChange;
            factoryConfigContent.dstRule2WeekOfChange = fd.dstRule2WeekOfChange;

            factoryConfigContent.btNetTime = fd.btNetTime;
            factoryConfigContent.dailyCheckInInterval = fd.dailyCheckInInterval;
            factoryConfigContent.checkInTime1 = fd.checkInTime1;
            factoryConfigContent.checkInTime2 = fd.checkInTime2;
            factoryConfigContent.checkInTime3 = fd.checkInTime3;
            factoryConfigContent.checkInTime4 = fd.checkInTime4;
            factoryConfigContent.checkInTime5 = fd.checkInTime5;
            factoryConfigContent.checkInTime6 = fd.checkInTime6;



            factoryConfigContent.digitalClockConfigurationBrightness = fd.digitalClockConfigurationBrightness;
            factoryConfigContent.digitalClockConfigurationBuzzer = fd.digitalClockConfigurationBuzzer;
            factoryConfigContent.digitalClockConfigurationDateFormat = fd.digitalClockConfigurationDateFormat;
            factoryConfigContent.digitalClockConfigurationDisplayDayOfTheWeek = fd.digitalClockConfigurationDisplayDayOfTheWeek;
            factoryConfigContent.digitalClockConfigurationPMDecimalPoint = fd.digitalClockConfigurationPMDecimalPoint;
            factoryConfigContent.digitalClockConfigurationTimeDateMode = fd.digitalClockConfigurationTimeDateMode;
            factoryConfigContent.digitalClockConfigurationTimeDateRate = fd.digitalClockConfigurationTimeDateRate;
            factoryConfigContent.digitalClockConfigurationTwentyFourHourMode = fd.digitalClockConfigurationTwentyFourHourMode;

            // Warning
            if (hasError | fd.nonfatalXmlParseError)
            {
                // Same combined warning as the sensor path, raised once for any number of
                // substitutions.
                MessageBox.Show("Error: One or more settings could not be loaded from the configuration file, or were found to be invalid.\n\n"
                    + "Those settings have been replaced with substitutes that are usable but incorrect.\n\n"
                    + "You must contact Fenteria Wireless to learn how to correct this error.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);

                ((Window1)((Window3)Owner).Owner).textBoxCommunicationLog.Text += "Error: One or more settings could not be loaded from the factory configuration file, "
                    + "or were found to be invalid.  Those settings have been replaced with substitutes that are usable but incorrect.  "
                    + "You must contact Fenteria Wireless to learn how to correct this error.\n";
                fd.nonfatalXmlParseError = false;
            }
        }

        /// <summary>
        /// Makes sure COMPort.activeComPort names a responding device. It scans only when no port
        /// is active yet and returns false when the scan finds none. The popup opens before the
        /// scan, and the 100 ms Wait keeps the dispatcher running so the popup can be drawn before
        /// the blocking scan starts. AppEvents.SignalAppConnect is raised on every successful call,
        /// including when a port was already active.
        /// </summary>
        private bool ConnectIfNeeded()
        {
            if (COMPort.activeComPort.Length == 0){
                connectingToDevicePopup.IsOpen = true;
                Wait(100);
                FindDeviceAndCOMport();
                // The scan clears activeComPort first, so an empty value here means no port
                // answered the handshake.
                if (COMPort.activeComPort.Length == 0)
                {
                    connectingToDevicePopup.IsOpen = false;
                    return false;
                }
            }
            connectingToDevicePopup.IsOpen = false;
            AppEvents.SignalAppConnect(this);
            return true;
        }

        /// <summary>
        /// Clears the active port, lists the computer's serial ports and moves the last successful
        /// port to the front. It then probes each port in order with GetBasicsFromDevice and stops
        /// at the first that completes the handshake. That port becomes both the active and the
        /// remembered previous port. Progress is appended to the shared communication log. With no
        /// ports, nothing is probed and activeComPort stays empty.
        /// </summary>
        private void FindDeviceAndCOMport()
        {
            // No COM port yet
            COMPort.activeComPort = "";

            // Gather COM ports.
            string[] ports = System.IO.Ports.SerialPort.GetPortNames();

            // -1 means the previous port is not present now and 0 means it is already first; only
            // a larger index triggers the reordering below.
            int _prevPortIndex = -1;
            int i = 0;

            // Report what we look for
            if (ports.Length != 0)
            {
                string _ports = "";
                foreach (string s in ports)
                {
                    _ports += s + " ";
                    if (COMPort.previousComPort == s){
                        _prevPortIndex = i;
                    }
                    i++;
                }
                // The list is logged before reordering and again after it if it changed, so the
                // log shows the actual probe order.
                MustangDevice.communicationLog.Text += "Found port(s) " + _ports + "on this computer...\n";
            }

            // Rearrange to put the prev port first, so it's favored in a scan.
            if (_prevPortIndex > 0)
            {
                // Rotates the previous port to index 0 while keeping the others in order. For
                // ports COM1, COM3, COM5 with COM5 previous (index 2), Array.Copy shifts elements
                // 0..1 up by one to give COM1, COM1, COM3. The saved COM5 then overwrites index 0,
                // giving COM5, COM1, COM3. Array.Copy handles the overlapping source and target
                // ranges correctly.
                Object _portsAtLast = ports.GetValue(_prevPortIndex);
                System.Array.Copy(ports, 0, ports, 1, _prevPortIndex);
                ports.SetValue(_portsAtLast, 0);
                string _ports = "";
                foreach (string s in ports)
                {
                    _ports += s + " ";
                }
                MustangDevice.communicationLog.Text += "Found port(s) rearranged to " + _ports + "\n";
            }

            // A successful GetBasicsFromDevice also records the device's protocol version and
            // family, so those shared values come from the port that answered.
            foreach (string s in ports)
            {
                // Attempt to source a xxxxxPX device on this port
                if (GetBasicsFromDevice(s))
                {
                    COMPort.activeComPort = s;
                    COMPort.previousComPort = s;
                    break;
                }
            }
        }

        /// <summary>
        /// Hard-coded sensor substitutes used when the defaults file is missing, unreadable or not
        /// parsed successfully. Slots 1 and 3 get an empty SSID and empty security strings. Slots 2
        /// and 4 get a fixed SSID with WPA2, AES, the placeholder key and no RADIUS. The fixed
        /// management address is overwritten by the cloud environment step in LoadXmlDefaults
        /// straight afterwards. The default password is not set here, so it keeps any earlier
        /// value. The error box and log entry always appear, which requires the Window3 and Window1
        /// owner chain.
        /// </summary>
        private void CreateBlindSensorFactoryConfigDefaults()
        {
            // Create everything from scratch
            textBlockCustomerOrderNumber.Text = "000000";

            // Also selects the matching device type entry. Its error result is ignored because the
            // whole set is already reported as substituted.
            presetSensorType("T102");

            factoryConfigContent.wireless1SSID = "";
            factoryConfigContent.wireless1SecurityType = "";
            factoryConfigContent.wireless1SecurityMode = "";
            factoryConfigContent.wireless1SecurityKey = "";
            factoryConfigContent.wireless1SecurityRadius = "";
            factoryConfigContent.wireless1SecurityRadiusId = "";
            factoryConfigContent.wireless1SecurityRadiusPassword = "";

            factoryConfigContent.wireless2SSID = "SNSProd";
            factoryConfigContent.wireless2SecurityType = "WPA2";
            factoryConfigContent.wireless2SecurityMode = "AES";
            factoryConfigContent.wireless2SecurityKey = "WIFI_KEY_PLACEHOLDER";
            factoryConfigContent.wireless2SecurityRadius = "No Authentication";
            factoryConfigContent.wireless2SecurityRadiusId = "";
            factoryConfigContent.wireless2SecurityRadiusPassword = "";

            factoryConfigContent.wireless3SSID = "";
            factoryConfigContent.wireless3SecurityType = "";
            factoryConfigContent.wireless3SecurityMode = "";
            factoryConfigContent.wireless3SecurityKey = "";
            factoryConfigContent.wireless3SecurityRadius = "";
            factoryConfigContent.wireless3SecurityRadiusId = "";
            factoryConfigContent.wireless3SecurityRadiusPassword = "";

            factoryConfigContent.wireless4SSID = "SNSProd";
            factoryConfigContent.wireless4SecurityType = "WPA2";
            factoryConfigContent.wireless4SecurityMode = "AES";
            factoryConfigContent.wireless4SecurityKey = "WIFI_KEY_PLACEHOLDER";
            factoryConfigContent.wireless4SecurityRadius = "No Authentication";
            factoryConfigContent.wireless4SecurityRadiusId = "";
            factoryConfigContent.wireless4SecurityRadiusPassword = "";

            factoryConfigContent.mgmtSystemAddress = "10.16.33.236";

            MessageBox.Show("Error: Normal settings could not be loaded from the configuration file.\n\n"
                + "All settings have been replaced with substitutes that are usable but incorrect.\n\n"
                + "You must contact Fenteria Wireless to learn how to correct this error.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);

            ((Window1)((Window3)Owner).Owner).textBoxCommunicationLog.Text += "Error: Normal settings could not be loaded from the factory configuration file.  "
                + "All settings have been replaced with substitutes that are usable but incorrect.  "
                + "You must contact Fenteria Wireless to learn how to correct this error.\n";
        }

        /// <summary>
        /// Clock counterpart of the sensor substitutes, using the default clock type. Only
        /// mgmtSystemAddress is set here. mgmtSystemAddress1 and 2, which WriteToDevice sends for
        /// protocols 3 and 4, come from the cloud environment step that LoadXmlDefaults runs next.
        /// Hardware version, default password and the time, NTP, daylight-saving, check-in and
        /// display fields are not touched, so they keep whatever factoryConfigContent already held.
        /// </summary>
        private void CreateBlindClockFactoryConfigDefaults()
        {
            // Create everything from scratch
            textBlockCustomerOrderNumber.Text = "000000";

            presetClockType("96");

            factoryConfigContent.wireless1SSID = "";
            factoryConfigContent.wireless1SecurityType = "";
            factoryConfigContent.wireless1SecurityMode = "";
            factoryConfigContent.wireless1SecurityKey = "";
            factoryConfigContent.wireless1SecurityRadius = "";
            factoryConfigContent.wireless1SecurityRadiusId = "";
            factoryConfigContent.wireless1SecurityRadiusPassword = "";

            factoryConfigContent.wireless2SSID = "SNSProd";
            factoryConfigContent.wireless2SecurityType = "WPA2";
            factoryConfigContent.wireless2SecurityMode = "AES";
            factoryConfigContent.wireless2SecurityKey = "WIFI_KEY_PLACEHOLDER";
            factoryConfigContent.wireless2SecurityRadius = "No Authentication";
            factoryConfigContent.wireless2SecurityRadiusId = "";
            factoryConfigContent.wireless2SecurityRadiusPassword = "";

            factoryConfigContent.wireless3SSID = "";
            factoryConfigContent.wireless3SecurityType = "";
            factoryConfigContent.wireless3SecurityMode = "";
            factoryConfigContent.wireless3SecurityKey = "";
            factoryConfigContent.wireless3SecurityRadius = "";
            factoryConfigContent.wireless3SecurityRadiusId = "";
            factoryConfigContent.wireless3SecurityRadiusPassword = "";

            factoryConfigContent.wireless4SSID = "SNSProd";
            factoryConfigContent.wireless4SecurityType = "WPA2";
            factoryConfigContent.wireless4SecurityMode = "AES";
            factoryConfigContent.wireless4SecurityKey = "WIFI_KEY_PLACEHOLDER";
            factoryConfigContent.wireless4SecurityRadius = "No Authentication";
            factoryConfigContent.wireless4SecurityRadiusId = "";
            factoryConfigContent.wireless4SecurityRadiusPassword = "";

            factoryConfigContent.mgmtSystemAddress = "10.16.33.236";

            MessageBox.Show("Error: Normal settings could not be loaded from the configuration file.\n\n"
                + "All settings have been replaced with substitutes that are usable but incorrect.\n\n"
                + "You must contact Fenteria Wireless to learn how to correct this error.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);

            ((Window1)((Window3)Owner).Owner).textBoxCommunicationLog.Text += "Error: Normal settings could not be loaded from the factory configuration file.  "
                + "All settings have been replaced with substitutes that are usable but incorrect.  "
                + "You must contact Fenteria Wireless to learn how to correct this error.\n";
        }

        /// <summary>
        /// Inserts a colon after every two characters of a 12-character hex string, so
        /// '001122AABBCC' becomes '00:11:22:AA:BB:CC'. The regex splits after each two characters
        /// counted from the previous split. Each chunk gets a trailing colon, and the first 17
        /// characters leave six pairs and five colons. Shorter input makes Substring throw. Callers
        /// pass ToString("X12"), which has 12 digits for any value parsed from 12 hex digits; this
        /// still holds after the +1 in the Wi-Fi handler, because the all-F address is rejected
        /// first.
        /// </summary>
        internal static String FormatMacAddress(string s)
        {
            string rt = "";
            List<string> chunks = new List<string>(Regex.Split(s, @"(?<=\G.{2})", RegexOptions.Singleline));
            foreach (string chunk in chunks)
            {
                rt += chunk + ":";
            }
            return rt.Substring(0, 17); // remove the last colon
        }

        /// <summary>
        /// Checks a sensor type code against the sensor type table, substituting 'T102' when the
        /// code is empty or unknown, and selects the first device type entry whose text contains
        /// the resulting code. Returns true when a substitution happened. Only a substitute is
        /// written to factoryConfigContent.sensorType; a valid code appears only in the drop-down,
        /// which is where WriteToDevice reads the type. IndexOf makes this a substring match, so an
        /// earlier entry whose text contains the code is chosen instead. With no match, the
        /// selection is left unchanged.
        /// </summary>
        private bool presetSensorType(string s)
        {
            // caution
            Boolean caution = true;
            Boolean hasError = false;

            // Make sure it has a valid default
            if (s.Length == 0)
            {
                // Trigger error, and next check will override it.
                s = "@#$%^&*!";
                hasError |= caution;
            }

            // Exact, case-sensitive comparison with the table's codes. An empty code was first
            // replaced by the sentinel above so that it reaches the substitution branch.
            Boolean found = false;
            foreach (Tuple<string, string> selection in new SensorTypes().selection)
            {
                if (s == selection.Item1)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                s = "T102";   // default type
                factoryConfigContent.sensorType = s;
                hasError |= caution;
            }

            // Now search for a matching value in the device type menu.
            for (int i = 0; i <= comboBoxDeviceType.Items.Count - 1; i++)
            {
                if (((string)comboBoxDeviceType.Items[i]).IndexOf(s) > -1)
                {
                    comboBoxDeviceType.SelectedIndex = i;
                    break;
                }
            }

            return hasError;
        }

        /// <summary>
        /// Clock version of presetSensorType. It uses the clock type table and the substitute '96',
        /// which is stored in factoryConfigContent.clockType only when substituted. The same
        /// substring match applies. With a two-digit code such as '96', an earlier entry containing
        /// those digits, for instance one whose code starts '196', would be selected first.
        /// </summary>
        private bool presetClockType(string s)
        {
            // caution
            Boolean caution = true;
            Boolean hasError = false;

            // Make sure it has a valid default
            if (s.Length == 0)
            {
                // Trigger error, and next check will override it.
                s = "@#$%^&*!";
                hasError |= caution;
            }

            Boolean found = false;
            foreach (Tuple<string, string> selection in new ClockTypes().selection)
            {
                if (s == selection.Item1)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                s = "96";   // default type
                factoryConfigContent.clockType = s;
                hasError |= caution;
            }

            // Now search for a matching value in the device type menu.
            for (int i = 0; i <= comboBoxDeviceType.Items.Count - 1; i++)
            {
                if (((string)comboBoxDeviceType.Items[i]).IndexOf(s) > -1)
                {
                    comboBoxDeviceType.SelectedIndex = i;
                    break;
                }
            }

            return hasError;
        }

        /// <summary>
        /// Returns true when the text is not an acceptable MAC address, so callers treat true as
        /// the error case. An acceptable address has exactly 12 characters that parse as hex, is
        /// not all F and has no spaces. Its second character must be 0, 2, 4, 6, 8, A, C or E,
        /// which makes the first octet even, with its lowest (group) bit clear. '001122334455'
        /// passes; '011122334455' fails on the second character; '00112233445' fails on length.
        /// </summary>
        private bool ValidateMacAddress(string s)
        {
            List<string> validLsdVal = new List<string>() { "0", "2", "4", "6", "8", "A", "C", "E" };

            long value;
            // The && chain short-circuits, so Substring(1, 1) is only reached once the length is
            // 12 and the hex parse has succeeded. Lowercase hex is accepted because the HexNumber
            // parse allows it and the other comparisons use ToUpper.
            bool isValid = ((12 == s.Length) && (long.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out value)) && (s.Trim().ToUpper() != "FFFFFFFFFFFF") && (-1 == s.IndexOf(" ")) && (validLsdVal.IndexOf(s.ToUpper().Substring(1, 1)) > -1));

            return !isValid;  // Why did we invert this???
        }

        /// <summary>
        /// Asks for a customer order number in a modal Window7 and stores the trimmed text only
        /// when the dialog returns true, so cancelling keeps the previous number. The window is
        /// slightly translucent while the dialog is open. Focus then moves to the first per-unit
        /// field for the selected type, which requires a device type to be selected.
        /// </summary>
        private void buttonEnterNumber_Click(object sender, RoutedEventArgs e)
        {
            // Translucent
            Opacity = .9;

            // Modal dialog box to retrieve customer order number
            Window7 w = new Window7();
            w.Owner = this;
            w.ShowDialog();
            // DialogResult is a nullable bool; comparing it with true treats both false and null,
            // a dialog closed without a result, as cancel.
            if (true == w.DialogResult)
            {
                textBlockCustomerOrderNumber.Text = w.textBoxNumber.Text.Trim();
            }

            // Full visibility
            Opacity = 1;

            // Move focus to Mac Address window.
            if (isNuvotonClock())
            {
                TextBoxNuvotonSerialNumber.Focus();
            }
            else
            {
                textBoxMacAddress.Focus();
            }
        }

        /// <summary>
        /// Checks the fields needed before a write. Returns true when anything is missing and false
        /// when everything is present; both callers proceed only on false. Every missing item goes
        /// into one message instead of stopping at the first. The main window's status bar is set
        /// and focus moves to the first per-unit field. The MAC check uses the Wi-Fi MAC box for
        /// prefix-matched clock types and the single MAC box otherwise.
        /// </summary>
        private Boolean ValidateSettings()
        {
            // Report
            MustangDevice.ReportMethodEntry();

            string alert = "Please provide the following information before proceeding:\n\n";
            bool hasError = false;

            if (textBlockCustomerOrderNumber.Text.Length == 0)
            {
                alert += "- Customer Order Number\n";
                hasError = true;
            }

            string testMac = isNuvotonClock() ? TextBoxNuvotonWiFiMAC.Text : textBoxMacAddress.Text;
            if (ValidateMacAddress(testMac))
            {
                alert += "- Valid MAC Address\n";
                hasError = true;
            }

            // This check, the two after it and the firmware check apply only to the prefix-matched
            // clock types, which show these extra fields.
            if (isNuvotonClock() && TextBoxNuvotonSerialNumber.Text.Length == 0)
            {
                alert += "- Serial Number\n";
                hasError = true;
            }

            if (isNuvotonClock() && TextBoxNuvotonHardwareRevision.Text.Length == 0)
            {
                alert += "- Hardware Revision\n";
                hasError = true;
            }

            if (isNuvotonClock() && comboBoxNuvotonPartNumber.SelectedIndex < 0)
            {
                alert += "- Part Number\n";
                hasError = true;
            }

            // labelFirmwarePackage holds the placeholder text until buttonOpen_Click accepts an
            // archive, and is reset to it when a selection fails validation, so this check
            // requires a usable archive to be loaded.
            if (isNuvotonClock() && (PLACEHOLDER_GUI_TEXT == (String)labelFirmwarePackage.Content))
            {
                alert += "- Firmware Package\n";
                hasError = true;
            }

            if (hasError)
            {
                ((Window1)((Window3)Owner).Owner).GUIstatusBar.Content = "Factory settings validation failed!";
                MessageBox.Show(alert, "Status", MessageBoxButton.OK, MessageBoxImage.Hand);
                if (isNuvotonClock())
                {
                    TextBoxNuvotonSerialNumber.Focus();
                }
                else
                {
                    textBoxMacAddress.Focus();
                }
                return true;  // Why???
            }

            return false;
        }


        /// <summary>
        /// Sends one factory configuration and returns true only when the device replies with a
        /// success message. It connects if needed and refuses protocol 4 for types outside the
        /// clock prefix check. It builds a FactoryConfig from factoryConfigContent and the entered
        /// fields, then serialises, frames and packetises it. Each packet waits for its '|'
        /// acknowledgement, then reply frames are collected until a success or failure message is
        /// complete or the retries run out. On success a CSV row is appended and, for protocols 3
        /// and 4, the addresses are copied to the main window.
        /// </summary>
        private Boolean WriteToDevice()
        {
            // Report
            MustangDevice.ReportMethodEntry();

            // We got through everything
            Boolean ret = false;

            // When the connection fails, the per-unit fields are cleared and focus is returned, so
            // the operator can reconnect the unit and enter it again.
            if (!ConnectIfNeeded())
            {
                labelProgressBar.Foreground = System.Windows.Media.Brushes.DarkRed;
                labelProgressBar.Content = "FAIL";
                labelProgressBar.Visibility = Visibility.Visible;

                if (isNuvotonClock())
                {
                    TextBoxNuvotonSerialNumber.Clear();
                    TextBoxNuvotonWiFiMAC.Clear();
                    TextBoxNuvotonSerialNumber.Focus();
                }
                else
                {
                    textBoxMacAddress.Clear();
                    textBoxMacAddress.Focus();
                }
                MessageBox.Show("Could not connect to device!\n\nPlease verify that device is connected, and try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                ret = false;
                return ret;
            }

            // Protocol 4 devices must be configured with one of the prefix-matched clock types.
            // The protocol 4 branch below reads the part number, serial number and hardware
            // revision boxes, which only those types show.
            if (("4" == MustangDevice.currentXmlProtocolVersion) && !isNuvotonClock())
            {
                MessageBox.Show("Please choose a valid Device Type for the currently connected device.", "Status", MessageBoxButton.OK, MessageBoxImage.Stop);
                ret = false;
                return ret;
            }

            // GetBasicsFromDevice closes the port when its handshake finishes, so the port is
            // opened again here for the write.
            COMPort.OpenSerialPort(COMPort.activeComPort);

            // Common part of XML content
            FactoryConfig fc = new FactoryConfig();
            // The protocol version is the one the device reported during the handshake, and it
            // decides which fields are filled below.
            fc.protocolVersion = MustangDevice.currentXmlProtocolVersion;

            // Protocol Version 4
            // devicePartNumber, serialNumber - unique for each Nuvoton clock, scanned
            // wiredMACaddress - hack: wireless macaddress plus 1
            // hardwareVersion - unique for each Nuvoton clock
            if (fc.protocolVersion == "4")
            {
                fc.hardwareVersion = TextBoxNuvotonHardwareRevision.Text;
                // The part number is the text before the first ':' in the chosen 'number:
                // description' entry; ValidateSettings has already required a selection.
                string choice = (string)comboBoxNuvotonPartNumber.Items[comboBoxNuvotonPartNumber.SelectedIndex];
                fc.partNumber = choice.Substring(0, choice.IndexOf(':'));
                fc.serialNumber = TextBoxNuvotonSerialNumber.Text;
            }
            else
            {
                // Other protocols send the hardware version stored from the defaults, or whatever
                // factoryConfigContent held when substitutes were used.
                fc.hardwareVersion = factoryConfigContent.hardwareVersion;
                fc.partNumber = "";
                fc.serialNumber = "";
            }

            // Protocol Version 1-4
            fc.defaultPassword = factoryConfigContent.defaultPassword;

            // Protocol Version 1, 2
            // sensorType
            // Protocol Version 3, 4
            // clockType
            if (fc.protocolVersion == "2" || fc.protocolVersion == "1")
            {
                // The type code is the part of the selected entry before the first ':', so an
                // entry '96: ...' gives '96'. The sensor type is sent for protocols 1 and 2, and
                // the clock type for 3 and 4.
                string choice = (string)comboBoxDeviceType.Items[comboBoxDeviceType.SelectedIndex];
                fc.sensorType = choice.Substring(0, choice.IndexOf(':'));
            }
            else if (fc.protocolVersion == "3" || fc.protocolVersion == "4")
            {
                string choice = (string)comboBoxDeviceType.Items[comboBoxDeviceType.SelectedIndex];
                fc.clockType = choice.Substring(0, choice.IndexOf(':'));
            }
            else
            {
                fc.sensorType = "";
                fc.clockType = "";
            }
            
            // Protocol Version 1-4
            // wiredMACaddress - hack: sensor Mustangs use same mac address for both
            if (isNuvotonClock())
            {
                // The wired address is the derived value shown in labelNuvotonEthernetMAC, which
                // textBox_Nuvoton_MacAddress_TextChanged computes as the Wi-Fi address plus one.
                // Removing the brackets and colons gives 12 hex digits again. For a Wi-Fi address
                // '001122334455', '(00:11:22:33:44:56)' becomes '001122334456'.
                fc.wiredMACaddress = ((string)labelNuvotonEthernetMAC.Content).Replace("(", "").Replace(")", "").Replace(":", "");
                fc.wirelessMACaddress = TextBoxNuvotonWiFiMAC.Text;
            }
            else
            {
                // Other types use the single entered MAC address for both wired and wireless.
                fc.wiredMACaddress = textBoxMacAddress.Text;
                fc.wirelessMACaddress = textBoxMacAddress.Text;
            }

            // Primary SSID
            fc.wireless1SSID = factoryConfigContent.wireless1SSID;
            // The GUI uses 'No Security' and 'No Authentication', but the message uses 'None' for
            // both. Each slot maps those two values here and passes every other value through
            // unchanged.
            if ("No Security" == factoryConfigContent.wireless1SecurityType)
            {
                fc.wireless1SecurityType = "None";
            }
            else
            {
                fc.wireless1SecurityType = factoryConfigContent.wireless1SecurityType;
            }
            fc.wireless1SecurityMode = factoryConfigContent.wireless1SecurityMode;
            fc.wireless1SecurityKey = factoryConfigContent.wireless1SecurityKey;
            if ("No Authentication" == factoryConfigContent.wireless1SecurityRadius)
            {
                fc.wireless1SecurityRadius = "None";
            }
            else
            {
                fc.wireless1SecurityRadius = factoryConfigContent.wireless1SecurityRadius;
            }
            fc.wireless1SecurityRadiusId = factoryConfigContent.wireless1SecurityRadiusId;
            fc.wireless1SecurityRadiusPassword = factoryConfigContent.wireless1SecurityRadiusPassword;

            // Secondary SSID
            fc.wireless2SSID = factoryConfigContent.wireless2SSID;
            if ("No Security" == factoryConfigContent.wireless2SecurityType)
            {
                fc.wireless2SecurityType = "None";
            }
            else
            {
                fc.wireless2SecurityType = factoryConfigContent.wireless2SecurityType;
            }
            fc.wireless2SecurityMode = factoryConfigContent.wireless2SecurityMode;
            fc.wireless2SecurityKey = factoryConfigContent.wireless2SecurityKey;
            if ("No Authentication" == factoryConfigContent.wireless2SecurityRadius)
            {
                fc.wireless2SecurityRadius = "None";
            }
            else
            {
                fc.wireless2SecurityRadius = factoryConfigContent.wireless2SecurityRadius;
            }
            fc.wireless2SecurityRadiusId = factoryConfigContent.wireless2SecurityRadiusId;
            fc.wireless2SecurityRadiusPassword = factoryConfigContent.wireless2SecurityRadiusPassword;

            // Tertiary SSID
            fc.wireless3SSID = factoryConfigContent.wireless3SSID;
            if ("No Security" == factoryConfigContent.wireless3SecurityType)
            {
                fc.wireless3SecurityType = "None";
            }
            else
            {
                fc.wireless3SecurityType = factoryConfigContent.wireless3SecurityType;
            }
            fc.wireless3SecurityMode = factoryConfigContent.wireless3SecurityMode;
            fc.wireless3SecurityKey = factoryConfigContent.wireless3SecurityKey;
            if ("No Authentication" == factoryConfigContent.wireless3SecurityRadius)
            {
                fc.wireless3SecurityRadius = "None";
            }
            else
            {
                fc.wireless3SecurityRadius = factoryConfigContent.wireless3SecurityRadius;
            }
            fc.wireless3SecurityRadiusId = factoryConfigContent.wireless3SecurityRadiusId;
            fc.wireless3SecurityRadiusPassword = factoryConfigContent.wireless3SecurityRadiusPassword;

            // Quaternary SSID
            fc.wireless4SSID = factoryConfigContent.wireless4SSID;
            if ("No Security" == factoryConfigContent.wireless4SecurityType)
            {
                fc.wireless4SecurityType = "None";
            }
            else
            {
                fc.wireless4SecurityType = factoryConfigContent.wireless4SecurityType;
            }
            fc.wireless4SecurityMode = factoryConfigContent.wireless4SecurityMode;
            fc.wireless4SecurityKey = factoryConfigContent.wireless4SecurityKey;
            if ("No Authentication" == factoryConfigContent.wireless4SecurityRadius)
            {
                fc.wireless4SecurityRadius = "None";
            }
            else
            {
                fc.wireless4SecurityRadius = factoryConfigContent.wireless4SecurityRadius;
            }
            fc.wireless4SecurityRadiusId = factoryConfigContent.wireless4SecurityRadiusId;
            fc.wireless4SecurityRadiusPassword = factoryConfigContent.wireless4SecurityRadiusPassword;

            // Protocol Version 1,2
            // mgmtSystemAddress
            // Protocol Version 3, 4
            // mgmtSystemAddress1 and 2
            if (fc.protocolVersion == "2" || fc.protocolVersion == "1")
            {
                // Protocols 1 and 2 carry one management address and none of the clock settings.
                // Protocols 3 and 4 carry two addresses plus the time, NTP, daylight-saving,
                // check-in and display fields. Any other version sends empty addresses.
                fc.mgmtSystemAddress = factoryConfigContent.mgmtSystemAddress;
                fc.mgmtSystemAddress1 = "";
                fc.mgmtSystemAddress2 = "";
            }
            else if (fc.protocolVersion == "3" || fc.protocolVersion == "4")
            {
                fc.mgmtSystemAddress = "";
                fc.mgmtSystemAddress1 = factoryConfigContent.mgmtSystemAddress1;
                fc.mgmtSystemAddress2 = factoryConfigContent.mgmtSystemAddress2;
                fc.gmtOffset = factoryConfigContent.gmtOffset;
                fc.timeZone = factoryConfigContent.timeZone;
                fc.ntpserver1Address = factoryConfigContent.ntpserver1Address;
                fc.ntpserver2Address = factoryConfigContent.ntpserver2Address;
                fc.ntpserver3Address = factoryConfigContent.ntpserver3Address;
                fc.batteryVoltageThreshold = factoryConfigContent.batteryVoltageThreshold;
                fc.dstRule1ChangeAmount = factoryConfigContent.dstRule1ChangeAmount;
                fc.dstRule1DayOfChange = factoryConfigContent.dstRule1DayOfChange;
                fc.dstRule1MonthOfChange = factoryConfigContent.dstRule1MonthOfChange;
                fc.dstRule1TimeOfChange = factoryConfigContent.dstRule1TimeOfChange;
                fc.dstRule1WeekOfChange = factoryConfigContent.dstRule1WeekOfChange;
                fc.dstRule2ChangeAmount = factoryConfigContent.dstRule2ChangeAmount;
                fc.dstRule2DayOfChange = factoryConfigContent.dstRule2DayOfChange;
                fc.dstRule2MonthOfChange = factoryConfigContent.dstRule2MonthOfChange;
                fc.dstRule2TimeOfChange = factoryConfigContent.dstRule2TimeOfChange;
                fc.dstRule2WeekOfChange = factoryConfigContent.dstRule2WeekOfChange;
                fc.btNetTime = factoryConfigContent.btNetTime;
                fc.dailyCheckInInterval = factoryConfigContent.dailyCheckInInterval;
                fc.checkInTime1 = factoryConfigContent.checkInTime1;
                fc.checkInTime2 = factoryConfigContent.checkInTime2;
                fc.checkInTime3 = factoryConfigContent.checkInTime3;
                fc.checkInTime4 = factoryConfigContent.checkInTime4;
                fc.checkInTime5 = factoryConfigContent.checkInTime5;
                fc.checkInTime6 = factoryConfigContent.checkInTime6;
                fc.digitalClockConfigurationBrightness = factoryConfigContent.digitalClockConfigurationBrightness;
                fc.digitalClockConfigurationBuzzer = factoryConfigContent.digitalClockConfigurationBuzzer;
                fc.digitalClockConfigurationDateFormat = factoryConfigContent.digitalClockConfigurationDateFormat;
                fc.digitalClockConfigurationDisplayDayOfTheWeek = factoryConfigContent.digitalClockConfigurationDisplayDayOfTheWeek;
                fc.digitalClockConfigurationPMDecimalPoint = factoryConfigContent.digitalClockConfigurationPMDecimalPoint;
                fc.digitalClockConfigurationTimeDateMode = factoryConfigContent.digitalClockConfigurationTimeDateMode;
                fc.digitalClockConfigurationTimeDateRate = factoryConfigContent.digitalClockConfigurationTimeDateRate;
                fc.digitalClockConfigurationTwentyFourHourMode = factoryConfigContent.digitalClockConfigurationTwentyFourHourMode;
            }
            else
            {
                fc.mgmtSystemAddress = "";
                fc.mgmtSystemAddress1 = "";
                fc.mgmtSystemAddress2 = "";
            }

            // Create it
            string _xml = fc.CreateFactoryConfigXML();

            // Pretty it up for display
            try
            {
                // Re-parsing gives an indented copy for the log, and it is also the text that gets
                // sent. If the XML does not parse, the problem is logged and the unformatted text
                // is sent instead.
                _xml = XElement.Parse(_xml).ToString();
            }
            catch (XmlException _e)
            {
                MustangDevice.communicationLog.Text += "Problem with formating text in Request Pane: " + _e;
            }

            // Show the interim term data in the request log pane (formatted)
            MustangDevice.communicationLog.Text += "Attempting to send the following Factory configuration data to the device:\n" + _xml + "\n";

            // Add the byte that says "I am a regular message"
            string _request = '&' + _xml;

            // Add the 6 hex-chars that count the total message
            // length and prepend it to the message
            _request = MessageLength.ToHex(6 + _request.Length) + _request;

            // Format this into a "Null L2 Transport Layer" 
            List<String> requestMessagePackets = NullL2Transport.CreatePackets(_request);

            // Dim the program and present progress bar
            gridWholeWindow.IsEnabled = false;
            // The label colour is reset to black because an earlier failure may have left it dark
            // red.
            labelProgressBar.Foreground = System.Windows.Media.Brushes.Black;
            labelProgressBar.Content = "Sending to device...";
            labelProgressBar.Visibility = Visibility.Visible;
            progressBar1.Value = 0;
            progressBar1.Visibility = Visibility.Visible;

            // The request framed above is six characters giving the total length, which counts
            // those six characters too, then '&' marking a regular message, then the XML. For
            // example, 100 characters of XML make a 101-character body and a length value of 107.
            // The whole window stays disabled during the transfer, and every exit path below
            // enables it again.
            try
            {
                // Send packets
                int i = 1;
                string inBucket = "";
                int timeout = 0;
                // Packets go out strictly one at a time: the next is not sent until the
                // acknowledgement for the previous one has been read.
                foreach (string s in requestMessagePackets)
                {
                    COMPort.SendSerialPort(s);
                    // Integer progress per packet; with 3 packets it shows 33, 66 and 100.
                    progressBar1.Value = (i++ * 100) / requestMessagePackets.Count;

                    // send next set in 10
                    Wait(10);

                    // await ack that it has received it OR some number of retries before failure is acknowledged.
                    bool hasAckByte = false;
                    // Each packet gets up to four read timeouts to produce the '|'
                    // acknowledgement. The ack must be the first buffered character, and anything
                    // after it stays in inBucket as the start of the device's reply.
                    timeout = 0;
                    while ((!hasAckByte) && (timeout < 4))
                    {
                        // Handle timeout
                        try
                        {
                            inBucket += COMPort.ReadSerialPort();
                            // If we get an ack, remove it so we don't have to deal with it.
                            hasAckByte = ((inBucket.Length >= 1) && (inBucket.ElementAt(0).Equals('|')));
                            if (hasAckByte)
                            {
                                inBucket = inBucket.Substring(1);
                            }
                        }
                        catch (TimeoutException)
                        {
                            timeout++;
                        }
                    }

                    // No ack? No success!
                    if (!hasAckByte)
                    {
                        // A missing acknowledgement ends the write at once. Unlike the other
                        // failures, the per-unit fields are not cleared, so the same unit can be
                        // retried.
                        COMPort.CloseSerialPort();

                        // No need to fail if we're going to overwrite this either.
                        gridWholeWindow.IsEnabled = true;
                        labelProgressBar.Foreground = System.Windows.Media.Brushes.DarkRed;
                        labelProgressBar.Content = "FAIL";
                        progressBar1.Visibility = Visibility.Hidden;

                        // And report
                        MustangDevice.communicationLog.Text += "Data could not be sent to the device, because the device failed to respond.\n";
                        MessageBox.Show("Data could not be sent to the device, because the device failed to respond.", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);

                        if (isNuvotonClock())
                        {
                            TextBoxNuvotonSerialNumber.Focus();
                        }
                        else
                        {
                            textBoxMacAddress.Focus();
                        }

                        return false;
                    }
                }

                // Read successive messages from the port until
                // 1)We get a reply success message, or
                // 2)We get a reply failure message, or
                // 3)We get a time-out
                bool messageIsValid = false;
                bool messageIsFail = false;
                string outBucket = "";
                int retriesAvailable = 0;
                bool hasByte;

                // Reply collection ends on a complete success ('&') or failure ('6') message. It
                // also ends after seven rounds that each ran out of four read timeouts without a
                // frame: 6 * 4 = 24 is still below 25, but 7 * 4 = 28 is not.
                while (!(messageIsValid | messageIsFail) && ((retriesAvailable * 4) < 25))
                {

                    timeout = 0;
                    // A false result from ValidateNullL2TransportLayer is treated as a complete
                    // buffered frame. Bytes left over from the acknowledgement phase or from an
                    // earlier frame are therefore used before anything more is read.
                    hasByte = !NullL2Transport.ValidateNullL2TransportLayer(inBucket);
                    while ((!hasByte) && (timeout < 4))
                    {
                        // Handle timeout
                        try
                        {
                            inBucket += COMPort.ReadSerialPort();
                            hasByte = (!NullL2Transport.ValidateNullL2TransportLayer(inBucket));
                        }
                        catch (TimeoutException)
                        {
                            timeout++;
                        }
                    }

                    // If we do not get a time out, then handle the ack, all characters in the Transport Layer, and reset the count.
                    if (hasByte)
                    {
                        // Send back ack byte to device indicating that we've gotten their Null L2 Transport packet
                        COMPort.SendSerialPort(System.Text.Encoding.ASCII.GetString(new byte[1] { (byte)'|' }));

                        // Add this Transport packet to the composite packet
                        outBucket += inBucket.Substring(NullL2Transport.headerLength, NullL2Transport.payloadLength);
                        // Each frame's payload, headerLength onward for payloadLength characters,
                        // is appended to the message. Exactly one frame length is then removed
                        // from the buffer, so a following frame that has already arrived is
                        // handled in the next round.
                        if (inBucket.Length > NullL2Transport.frameLength)
                        {
                            inBucket = inBucket.Substring(NullL2Transport.frameLength);
                        }
                        else
                        {
                            inBucket = "";
                        }

                        // No need to do this inside the while loop since it's simple boolean
                        messageIsValid = ((outBucket.ElementAt(6).Equals('&')) && (outBucket.Length >= MessageLength.FromHex(outBucket.Substring(0, 6))));
                        // The first six characters of the reassembled message give its total
                        // length and the seventh gives its type. A message counts only once at
                        // least that many characters have arrived, so a reply spread over several
                        // frames keeps the loop running.
                        messageIsFail = ((outBucket.ElementAt(6).Equals('6')) && (outBucket.Length >= MessageLength.FromHex(outBucket.Substring(0, 6))));

                        // After it's got a whole packet, cut off any accidental extra characters
                        if (messageIsValid | messageIsFail)
                        {
                            // Characters beyond the declared length are cut off, so a declared
                            // length of 32 keeps exactly the first 32 characters.
                            outBucket = outBucket.Substring(0, (int)MessageLength.FromHex(outBucket.Substring(0, 6)));
                        }
                    }
                    else
                    {
                        retriesAvailable++;
                    }
                }

                COMPort.CloseSerialPort();

                // We don't need the progress meter anymore
                progressBar1.Visibility = Visibility.Hidden;
                gridWholeWindow.IsEnabled = true;

                // The CSV archive gets its header only when the file is first created. Each
                // successful write then appends one row with the order number, type, both MAC
                // addresses, slot 1's wireless settings, the management address, part number and
                // serial number.
                if (messageIsValid)
                {
                    // Archive the factory configuration data locally
                    string _fileheader = "";
                    _fileheader += "\"" + "Customer Order Number" + "\",";
                    _fileheader += "\"" + "Device Type" + "\",";
                    _fileheader += "\"" + "Wired MAC Address" + "\",";
                    _fileheader += "\"" + "Wireless MAC Address" + "\",";
                    _fileheader += "\"" + "SSID" + "\",";
                    _fileheader += "\"" + "Wireless Security Type" + "\",";
                    _fileheader += "\"" + "Wireless Security Mode" + "\",";
                    _fileheader += "\"" + "Wireless Security Key" + "\",";
                    _fileheader += "\"" + "Radius" + "\",";
                    _fileheader += "\"" + "Radius ID" + "\",";
                    _fileheader += "\"" + "Radius Password" + "\",";
                    _fileheader += "\"" + "Management System Address" + "\",";
                    _fileheader += "\"" + "Part Number" + "\",";
                    _fileheader += "\"" + "Serial Number" + "\"";
                    _fileheader += "\n";

                    string _filecontent = "";
                    _filecontent += "\"" + textBlockCustomerOrderNumber.Text + "\",";
                    // Clock type and the first management address for protocols 3 and 4, sensor
                    // type and the single address otherwise, matching which fields were filled in
                    // fc.
                    _filecontent += "\"" + ((fc.protocolVersion == "3" || fc.protocolVersion == "4") ? fc.clockType : fc.sensorType) + "\",";
                    _filecontent += "\"" + fc.wiredMACaddress + "\",";
                    _filecontent += "\"" + fc.wirelessMACaddress + "\",";
                    _filecontent += "\"" + fc.wireless1SSID + "\",";
                    _filecontent += "\"" + fc.wireless1SecurityType + "\",";
                    _filecontent += "\"" + fc.wireless1SecurityMode + "\",";
                    _filecontent += "\"" + fc.wireless1SecurityKey + "\",";
                    _filecontent += "\"" + fc.wireless1SecurityRadius + "\",";
                    _filecontent += "\"" + fc.wireless1SecurityRadiusId + "\",";
                    _filecontent += "\"" + fc.wireless1SecurityRadiusPassword + "\",";
                    _filecontent += "\"" + ((fc.protocolVersion == "3" || fc.protocolVersion == "4") ? fc.mgmtSystemAddress1 : fc.mgmtSystemAddress) + "\",";
                    _filecontent += "\"" + fc.partNumber + "\",";
                    _filecontent += "\"" + fc.serialNumber + "\"";
                    _filecontent += "\n";

                    string _target = "c:\\Fenteria Wireless";
                    // CreateDirectory does nothing when the folder already exists, so it can run
                    // on every successful write.
                    System.IO.Directory.CreateDirectory(_target);

                    if (!System.IO.File.Exists(_target + "\\FactoryConfigLog.csv"))
                    {
                        // Add a file header
                        System.IO.File.WriteAllText(_target + "\\FactoryConfigLog.csv", _fileheader);
                    }

                    // Add factory config data
                    System.IO.File.AppendAllText(_target + "\\FactoryConfigLog.csv", _filecontent);

                    // Report
                    MustangDevice.communicationLog.Text += "The device reported that configuration was performed successfully.\n";
                    labelProgressBar.Foreground = System.Windows.Media.Brushes.DarkGreen;
                    // The pass label shows the formatted address from labelMacAddress, which only
                    // textBox_MacAddress_TextChanged fills.
                    labelProgressBar.Content = "Pass\n" + labelMacAddress.Content;
                    // Clearing the per-unit fields prepares for the next unit; the order number,
                    // type and loaded defaults stay as they are.
                    if (isNuvotonClock())
                    {
                        TextBoxNuvotonSerialNumber.Clear();
                        TextBoxNuvotonWiFiMAC.Clear();
                        TextBoxNuvotonSerialNumber.Focus();
                    }
                    else
                    {
                        textBoxMacAddress.Clear();
                        textBoxMacAddress.Focus();
                    }

                    // 3.x send the new URL settings to Popup window's GUI to be saved
                    if ((fc.protocolVersion == "3") || (fc.protocolVersion == "4"))
                    {
                        ((Window1)((Window3)Owner).Owner).textBoxServer1IpAddress.Text = fc.mgmtSystemAddress1;
                        ((Window1)((Window3)Owner).Owner).textBoxServer2IpAddress.Text = fc.mgmtSystemAddress2;
                    }

                    ret = true;
                }
                else if (messageIsFail)
                {
                    // A complete reply whose type character is '6' is the device's explicit
                    // rejection.
                    MustangDevice.communicationLog.Text += "The device reported that configuration FAILED.\n";
                    MessageBox.Show("The device reported that configuration FAILED.", "Status", MessageBoxButton.OK, MessageBoxImage.Stop);
                    labelProgressBar.Foreground = System.Windows.Media.Brushes.DarkRed;
                    labelProgressBar.Content = "FAIL";
                    if (isNuvotonClock())
                    {
                        TextBoxNuvotonSerialNumber.Clear();
                        TextBoxNuvotonWiFiMAC.Clear();
                        TextBoxNuvotonSerialNumber.Focus();
                    }
                    else
                    {
                        textBoxMacAddress.Clear();
                        textBoxMacAddress.Focus();
                    }

                    ret = false;
                }
                else
                {
                    // Reached when the retries ran out before a complete success or failure
                    // message, including replies whose type character is neither '&' nor '6'.
                    MustangDevice.communicationLog.Text += "Configuration has apparently FAILED, because the device did not respond, or responded with unintelligible data.\n";
                    MessageBox.Show("Configuration has apparently FAILED, because the device did not respond, or responded with unintelligible data.", "Status", MessageBoxButton.OK, MessageBoxImage.Stop);
                    labelProgressBar.Foreground = System.Windows.Media.Brushes.DarkRed;
                    labelProgressBar.Content = "FAIL";
                    if (isNuvotonClock())
                    {
                        TextBoxNuvotonSerialNumber.Clear();
                        TextBoxNuvotonWiFiMAC.Clear();
                        TextBoxNuvotonSerialNumber.Focus();
                    }
                    else
                    {
                        textBoxMacAddress.Clear();
                        textBoxMacAddress.Focus();
                    }

                    ret = false;
                }

                return ret;
            }
            catch (Exception e1)
            {
                // A serial error other than a timeout (e.g. the device is unplugged) fails the
                // write the same way as a missing acknowledgement.
                COMPort.CloseSerialPort();
                gridWholeWindow.IsEnabled = true;
                labelProgressBar.Foreground = System.Windows.Media.Brushes.DarkRed;
                labelProgressBar.Content = "FAIL";
                progressBar1.Visibility = Visibility.Hidden;
                MessageBox.Show("Exception " + e1.ToString() + ".\nOperation terminated!\n", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                return false;
            }
        }


        // this function allows a wait while a delay (interval, in milliseconds) is counted down.
        static void Wait(int interval)
        {
            // Blocks the caller for the interval while the dispatcher keeps processing messages,
            // so the UI can redraw during the pause. The sleep itself runs off the UI thread
            // through ExecuteWait.
            ExecuteWait(() =>
            {
                System.Threading.Thread.Sleep(interval);

            });
        }

        /// <summary>
        /// Runs an action asynchronously through the delegate's BeginInvoke and pushes a nested
        /// dispatcher frame on the calling thread until it finishes. The completion callback sets
        /// Continue to false, which makes PushFrame return. EndInvoke then collects the result and
        /// rethrows any exception the action raised. It must be called on a thread with a
        /// dispatcher and allows re-entrancy, so input and timer events can run during the wait.
        /// </summary>
        public static void ExecuteWait(Action action)
        {
            var waitFrame = new DispatcherFrame();
            var asyncResult = action.BeginInvoke(dummy =>
            {
                waitFrame.Continue = false;

            }, null);
            Dispatcher.PushFrame(waitFrame);
            action.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Runs the write that pressing Enter in a MAC box scheduled 500 ms earlier. Stopping the
        /// timer first makes each started countdown produce exactly one write. It follows the same
        /// sequence as buttonWriteDevice_Click without the validation, which the key handler
        /// already did. After a successful write for a prefix-matched clock type, it sends the
        /// clock image, then the comms image if that succeeded, then the wireless image if that
        /// succeeded and the archive had one.
        /// </summary>
        private void DelayTimerTickHandler(object sender, EventArgs e)
        {
            ((DispatcherTimer)sender).Stop();

            // Send the Clock firmware to the device.  If it's successful, then send Com firmware to the device.
            if (WriteToDevice() && isNuvotonClock())
            {
                string viewOriginalFilename = "";
                string viewTemporaryFilename = "";
                string commsOriginalFilename = "";
                string commsTemporaryFilename = "";
                string wifiOriginalFilename = "";
                string wifiTemporaryFilename = "";
                // Picks the temporary file and original name for each manifest category assigned
                // by ParseAndValidateManifest. An entry without a category, such as the manifest
                // itself, is ignored, and if two entries shared a category the later one would
                // win.
                foreach (GoldenArchiveMetadata gam in goldenArchiveMetadataList)
                {
                    if ("viewProcessor" == gam.manifestCategory)
                    {
                        viewOriginalFilename = gam.originalFilename;
                        viewTemporaryFilename = gam.temporaryPathFilename;
                    }
                    else if ("commsProcessor" == gam.manifestCategory)
                    {
                        commsOriginalFilename = gam.originalFilename;
                        commsTemporaryFilename = gam.temporaryPathFilename;
                    }
                    else if ("wirelessModule" == gam.manifestCategory)
                    {
                        wifiOriginalFilename = gam.originalFilename;
                        wifiTemporaryFilename = gam.temporaryPathFilename;
                    }
                }

                // A failure sending the clock image stops the sequence, and a failure sending the
                // comms image stops it before the wireless image.
                MustangDevice.communicationLog.Text += "Attempting to send Clock golden image to device: '" + viewOriginalFilename + "'\n";
                if (SendGoldenImageToDevice("Clock", viewOriginalFilename, viewTemporaryFilename))
                {
                    MustangDevice.communicationLog.Text += "Attempting to send Com golden image to device: '" + commsOriginalFilename + "'\n";
                    if (SendGoldenImageToDevice("Com", commsOriginalFilename, commsTemporaryFilename))
                    {
                        // Send wifi-module golden image to device
                        if ((wifiTemporaryFilename.Length > 0) && (wifiOriginalFilename.Length > 0))
                        {
                            // The wireless image is optional: it is sent only when the manifest
                            // named one and the file was found. Its result is not checked because
                            // nothing follows it.
                            MustangDevice.communicationLog.Text += "Attempting to send Radio golden image to device: '" + wifiOriginalFilename + "'\n";
                            SendGoldenImageToDevice("Radio", wifiOriginalFilename, wifiTemporaryFilename);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the drop-down closes on a prefix-matched clock type, the part number list is
        /// refilled for the first three characters of the selection, such as '198'. The extra
        /// per-unit fields replace the single MAC box and focus goes to the serial number. Any
        /// other type brings back the single MAC box. A selection is required, as in
        /// isNuvotonClock.
        /// </summary>
        private void comboBox_DeviceType_DropDownClosed(object sender, EventArgs e)
        {
            if (isNuvotonClock())
            {
                comboBoxNuvotonPartNumber.Items.Clear();
                // The part number table is filtered by the three-digit type code, and each result
                // is shown as 'number: description' so the text before ':' can be recovered later.
                NuvotonClockPartNumbers clockPartNumbers = new NuvotonClockPartNumbers();
                string desiredSku = ((string)comboBoxDeviceType.SelectionBoxItem).Substring(0, 3);
                foreach (Tuple<string, string> selection in clockPartNumbers.GetPartNumbersForType(desiredSku))
                {
                    comboBoxNuvotonPartNumber.Items.Add(selection.Item1 + ": " + selection.Item2);
                }

                stackPanelNuvotonSettings.Visibility = Visibility.Visible;
                groupBoxLegacyMAC.Visibility = Visibility.Collapsed;

                TextBoxNuvotonSerialNumber.Focus();
            }
            else
            {
                stackPanelNuvotonSettings.Visibility = Visibility.Collapsed;
                groupBoxLegacyMAC.Visibility = Visibility.Visible;

                textBoxMacAddress.Focus();
            }
        }



        /// <summary>
        /// Probes one serial port with a short request and, when a well-formed reply arrives,
        /// parses it to set the shared protocol version and device family. It makes up to two
        /// attempts. An attempt is abandoned if the port will not open, the send fails, no '|' ack
        /// arrives within four read timeouts, or no complete reply follows within one round.
        /// Returns true only after a successful parse, even if the family maps to Unknown. A parse
        /// error returns false at once, without a second attempt.
        /// </summary>
        private bool GetBasicsFromDevice(string comPort)
        {
            // Create a Null L2 Transport with a Type of 0x55
            string dataBucket = "";

            for (int attempt = 0; attempt < 2; attempt++)
            {
                int timeout = 0;
                bool hasByte = false;
                dataBucket = "";

                //========================================================================

                try
                {
                    // Open a serial port
                    COMPort.OpenSerialPort(comPort);
                }
                catch
                {
                    continue;
                }

                //========================================================================

                string ncatL2 = NullL2Transport.NullL2TransportLayer(NullL2TransportTypeCodes.UnsegmentedTypeCode, 0x00, (MessageLength.ToHex(7)) + 'U');
                try
                { 
                    COMPort.SendSerialPort(ncatL2);
                }
                catch
                {
                    COMPort.CloseSerialPort();
                    continue;
                }

                //========================================================================

                while ((!hasByte) && (timeout < 4))
                {
                    // Handle timeout
                    try
                    {
                        // keep reading until a '|' is received, since 6.0 will keep sending these until it gets an ack.
                        dataBucket += COMPort.ReadSerialPort();
                        // More than 500 buffered characters without an acknowledgement at the
                        // front is treated like a timeout and the buffer is cleared, which limits
                        // how long a port sending other data can hold the probe.
                        if (500 < dataBucket.Length)
                        {
                            dataBucket = "";
                            throw new TimeoutException();
                        }

                        hasByte = ((dataBucket.Length >= 1) && (dataBucket.ElementAt(0).Equals('|')));
                        if (hasByte)
                        {
                            // Dropping the ack leaves any reply frames at the front of the buffer
                            // for the loop below.
                            dataBucket = dataBucket.Substring(1);
                        }
                    }
                    catch (TimeoutException)
                    {
                        timeout++;
                    }
                }

                //========================================================================

                // If we do not get a time out...
                if (hasByte)
                {
                    bool messageIsValid = false;
                    string outBucket = "";
                    int retriesAvailable = 0;

                    //========================================================================

                    // Read successive messages from the port until
                    // 1)We get a conformant message, or
                    // 2)We get a time-out
                    while ((!messageIsValid) && ((retriesAvailable * 4) < 4))
                    {
                        // Only one empty round is allowed here: 0 * 4 < 4 lets the first round
                        // run, but after one round without a frame, 1 * 4 = 4 ends the loop.
                        timeout = 0;
                        hasByte = !NullL2Transport.ValidateNullL2TransportLayer(dataBucket);
                        while ((!hasByte) && (timeout < 4))
                        {
                            // Handle timeout
                            try
                            {
                                dataBucket += COMPort.ReadSerialPort();
                                if (500 < dataBucket.Length)
                                {
                                    dataBucket = "";
                                    throw new TimeoutException();
                                }
                                hasByte = !NullL2Transport.ValidateNullL2TransportLayer(dataBucket);
                            }
                            catch (TimeoutException)
                            {
                                timeout++;
                            }
                        }

                        // If we do not get a time out, then handle the ack, all characters in the Transport Layer, and reset the count.
                        if (hasByte)
                        {
                            // Send back ack byte to device indicating that we've gotten their Null L2 Transport packet
                            COMPort.SendSerialPort(System.Text.Encoding.ASCII.GetString(new byte[1] { (byte)'|' }));

                            // Add this Transport packet to the composite packet
                            outBucket += dataBucket.Substring(NullL2Transport.headerLength, NullL2Transport.payloadLength);
                            if (dataBucket.Length > NullL2Transport.frameLength)
                            {
                                dataBucket = dataBucket.Substring(NullL2Transport.frameLength);
                            }
                            else
                            {
                                dataBucket = "";
                            }

                            // No need to do this inside the while loop since it's simple boolean
                            messageIsValid = ((outBucket.ElementAt(6).Equals('U')) && (outBucket.Length >= MessageLength.FromHex(outBucket.Substring(0, 6))));

                            // After it's got a whole packet, cut off any accidental extra characters
                            if (messageIsValid)
                            {
                                // A reply counts once its declared length has arrived and its
                                // seventh character is the 'U' type echoed from the request; extra
                                // payload characters are then dropped.
                                outBucket = outBucket.Substring(0, (int)MessageLength.FromHex(outBucket.Substring(0, 6)));
                            }
                        }
                        else
                        {
                            retriesAvailable++;
                        }
                    } // endwhile

                    try
                    {
                        // The port is closed before parsing; WriteToDevice and
                        // SendGoldenImageToDevice reopen it by name.
                        COMPort.CloseSerialPort();
                    }
                    catch { }

                    if (messageIsValid)
                    {
                        // Show the interim term data in the request log pane (unformated)
                        MustangDevice.communicationLog.Text += "Device data was:\n" + outBucket + "\n";

                        // Trim off NCAT and message length
                        string xmlToParse = outBucket.Substring(7);

                        //========================================================================

                        // 1.xx uses version 1 "Connect Ack" instead of "Configuration Status Response"
                        Connect cn = new Connect();
                        // The XML starts after the six length characters and the type character.
                        // Protocol 1 and 2 replies set the sensor family, while 3 and 4 derive the
                        // family from the reported type. Any other version is stored but maps to
                        // Unknown, which no branch of windowFactoryConfiguration_AdjustGui or
                        // LoadXmlDefaults handles.
                        switch (cn.ParseConnectAckXML(xmlToParse))
                        {
                            case XmlParseResultType.Success:
                                protocolVersionUsedByDevice = cn.protocolVersion;
                                MustangDevice.currentXmlProtocolVersion = cn.protocolVersion;
                                switch (protocolVersionUsedByDevice)
                                {
                                    case "1":
                                        MustangDevice.currentMustangFamily = MustangDevice.Family.Sensor;
                                        break;
                                    case "2":
                                        MustangDevice.currentMustangFamily = MustangDevice.Family.Sensor;
                                        break;
                                    case "3":
                                    case "4":
                                        MustangDevice.currentMustangFamily = MustangDevice.SetFamilyFromType(cn.type);
                                        break;
                                    default:
                                        MustangDevice.currentMustangFamily = MustangDevice.Family.Unknown;
                                        break;
                                }
                                return true;
                            case XmlParseResultType.Error_MalformedXml:
                                return false;
                            case XmlParseResultType.Error_Unspecified:
                                return false;
                            case XmlParseResultType.Error_WrongMessageType:
                                return false;
                            case XmlParseResultType.Error_WrongProtocolVersion:
                                return false;
                        }

                        // Reached only for a parse result not listed above.
                        return false;

                    }
                }

                // After an attempt without a valid reply, the port is closed and any close error
                // is ignored, before the next attempt or the final false.
                try
                {
                    COMPort.CloseSerialPort();
                }
                catch { }

            }

            return false;
        }

        /// <summary>
        /// Sends one firmware image on the active port and returns true only when the device
        /// answers with that image kind's success code. The message is a header character ('*'
        /// Clock, '$' Com, '%' Radio), the original file name padded to 64 characters, and the
        /// file's bytes as characters. The six-character total length goes in front. Each packet
        /// may take up to 25 read timeouts to be acknowledged. The reply may take up to 150 rounds
        /// without a frame, far more than the configuration write allows.
        /// </summary>
        private Boolean SendGoldenImageToDevice(string goldenImageFileType, string goldenImageOriginalFilename, string goldenImageFilePath)
        {
            // Open the specified port.  Assumes that we're still connected to a device we understand.
            COMPort.OpenSerialPort(COMPort.activeComPort);

            // Create the firmware-upgrade message
            string messageContent = "";
            byte[] goldenData = System.IO.File.ReadAllBytes(goldenImageFilePath);

            // Create header
            if ("Clock" == goldenImageFileType)
            {
                // The header character is what tells the device which processor or module the
                // image is for; any kind other than these three returns false before anything is
                // sent.
                messageContent = "*";
            }
            else if ("Com" == goldenImageFileType)
            {
                messageContent = "$";
            }
            else if ("Radio" == goldenImageFileType)
            {
                messageContent = "%";
            }
            else
            {
                return false;
            }

            // Assemble message content
            messageContent = messageContent + goldenImageOriginalFilename.PadRight(64) + new string(goldenData.Select(x => Convert.ToChar(x)).ToArray());

            // Add the 6 hex-chars that count the total message length and prepend it to the message
            messageContent = MessageLength.ToHex(6 + messageContent.Length) + messageContent;

            // Format this into a "Null L2 Transport Layer" 
            List<String> requestMessagePackets = NullL2Transport.CreatePackets(messageContent);

            //========================================================================

            // Dim the program and present progress bar
            gridWholeWindow.IsEnabled = false;
            // In the message built above, Convert.ToChar maps each byte 0 to 255 to the character
            // with the same code, so the packets carry one character per byte. PadRight never
            // truncates, so a file name longer than 64 characters lengthens the header.
            labelProgressBar.Content = "Sending image to device...";
            labelProgressBar.Visibility = Visibility.Visible;
            progressBar1.Value = 0;
            progressBar1.Visibility = Visibility.Visible;

            // Step through the packets of the firmware
            int i = 1;
            string inBucket = "";
            int timeout = 0;
            // As in WriteToDevice, each packet waits for its own acknowledgement. A send exception
            // here closes the port and fails without a message box, while a missing ack shows one.
            foreach (string s in requestMessagePackets)
            {
                try
                {
                    // Send it to the serial port
                    COMPort.SendSerialPort(s);
                }
                catch (Exception)
                {
                    COMPort.CloseSerialPort();
                    progressBar1.Visibility = Visibility.Hidden;
                    gridWholeWindow.IsEnabled = true;
                    labelProgressBar.Foreground = System.Windows.Media.Brushes.DarkRed;
                    labelProgressBar.Content = "FAIL";
                    return false;
                }
                // Progress is integer per packet; with 200 packets it moves 0, 1, 1, 2 and so on,
                // reaching 100 on the last one.
                progressBar1.Value = (i++ * 100) / requestMessagePackets.Count;

                // send next set in 10
                Wait(10);

                // await ack that it has received it OR some number of retries before failure is acknowledged.
                bool hasAckByte = false;
                // Each packet may take up to 25 read timeouts to be acknowledged, compared with 4
                // in WriteToDevice. The ack must lead the buffer, and the bytes after it are kept
                // for the reply.
                timeout = 0;
                while ((!hasAckByte) && (timeout < 25))
                {
                    // Handle timeout
                    try
                    {
                        inBucket += COMPort.ReadSerialPort();
                        // If we get an ack, remove it so we don't have to deal with it.
                        hasAckByte = ((inBucket.Length >= 1) && (inBucket.ElementAt(0).Equals('|')));
                        if (hasAckByte)
                        {
                            inBucket = inBucket.Substring(1);
                        }
                    }
                    catch (TimeoutException)
                    {
                        timeout++;
                    }
                }

                // No ack? No success!
                if (!hasAckByte)
                {
                    COMPort.CloseSerialPort();

                    //No need to fail if we're going to overwrite this either.
                    progressBar1.Visibility = Visibility.Hidden;
                    gridWholeWindow.IsEnabled = true;
                    labelProgressBar.Foreground = System.Windows.Media.Brushes.DarkRed;
                    labelProgressBar.Content = "Device failed to respond.";

                    // And report
                    MustangDevice.communicationLog.Text += "Data could not be sent to the device, because the device failed to respond.\n";
                    MessageBox.Show("Data could not be sent to the device, because the device failed to respond.", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);

                    return false;
                }
            }

            //========================================================================

            // Read successive messages from the port until
            // 1)We get a success, or
            // 2)We get a fail, or
            // 3)We get a time-out
            bool messageIsValid = false;
            bool messageIsFail = false;
            string outBucket = "";
            int retriesAvailable = 0;
            bool hasByte;

            while (!(messageIsValid | messageIsFail) && ((retriesAvailable * 4) < 600))
            {
                // The reply loop stops after 150 rounds without a complete frame, since 149 * 4 =
                // 596 is below 600 and 150 * 4 = 600 is not.
                timeout = 0;
                hasByte = !NullL2Transport.ValidateNullL2TransportLayer(inBucket);
                while ((!hasByte) && (timeout < 4))
                {
                    // Handle timeout
                    try
                    {
                        inBucket += COMPort.ReadSerialPort();
                        hasByte = !NullL2Transport.ValidateNullL2TransportLayer(inBucket);
                    }
                    catch (TimeoutException)
                    {
                        timeout++;
                    }
                }

                // If we do not get a time out, then handle the ack, all characters in the Transport Layer, and reset the count.
                if (hasByte)
                {
                    // Send back ack byte to device indicating that we've gotten their Null L2 Transport packet
                    COMPort.SendSerialPort(System.Text.Encoding.ASCII.GetString(new byte[1] { (byte)'|' }));

                    // Add this Transport packet to the composite packet
                    outBucket += inBucket.Substring(NullL2Transport.headerLength, NullL2Transport.payloadLength);
                    if (inBucket.Length > NullL2Transport.frameLength)
                    {
                        inBucket = inBucket.Substring(NullL2Transport.frameLength);
                    }
                    else
                    {
                        inBucket = "";
                    }

                    // Set message isValid or isFail
                    SensorMessageCodes _successCode = 0;
                    SensorMessageCodes _failCode = 0;
                    // The success and failure codes depend on the image kind. The enum value cast
                    // to char is compared with the reply's seventh character, the message type.
                    if ("Clock" == goldenImageFileType)
                    {
                        _successCode = SensorMessageCodes.UpdateClock;
                        _failCode = SensorMessageCodes.UpdateClockNack;
                    }
                    else if ("Com" == goldenImageFileType)
                    {
                        _successCode = SensorMessageCodes.UpdateDevice;
                        _failCode = SensorMessageCodes.UpdateDeviceNack;
                    }
                    else if ("Radio" == goldenImageFileType)
                    {
                        _successCode = SensorMessageCodes.UpdateRadio;
                        _failCode = SensorMessageCodes.UpdateRadioNack;
                    }
                    messageIsValid = ((outBucket.ElementAt(6).Equals((char)_successCode)) && (outBucket.Length >= MessageLength.FromHex(outBucket.Substring(0, 6))));
                    messageIsFail = ((outBucket.ElementAt(6).Equals((char)_failCode)) && (outBucket.Length >= MessageLength.FromHex(outBucket.Substring(0, 6))));

                    // After it's got a whole packet, cut off any accidental extra characters
                    if (messageIsValid | messageIsFail)
                    {
                        outBucket = outBucket.Substring(0, (int)MessageLength.FromHex(outBucket.Substring(0, 6)));
                    }
                }
                else
                {
                    retriesAvailable++;
                }
            }

            COMPort.CloseSerialPort();

            // We don't need the progress meter anymore
            labelProgressBar.Visibility = Visibility.Hidden;
            progressBar1.Visibility = Visibility.Hidden;
            gridWholeWindow.IsEnabled = true;

            // Success leaves the progress label hidden. Failure shows it as FAIL, with a message
            // box only when the device sent an explicit rejection.
            if (messageIsValid)
            {
                // Report
                MustangDevice.communicationLog.Text += "The device reported that firmware data was received successfully.\n";
            }
            else
            {
                if (messageIsFail)
                {
                    MustangDevice.communicationLog.Text += "The device reported that the firmware upgrade FAILED.\n";
                    labelProgressBar.Foreground = System.Windows.Media.Brushes.DarkRed;
                    labelProgressBar.Content = "FAIL";
                    MessageBox.Show("The device reported that the firmware upgrade FAILED.", "Status", MessageBoxButton.OK, MessageBoxImage.Stop);
                    return false;
                }
                else
                {
                    MustangDevice.communicationLog.Text += "The firmware upgrade has apparently FAILED, because the device did not respond, or responded with unintelligible data.\n";
                    labelProgressBar.Foreground = System.Windows.Media.Brushes.DarkRed;
                    labelProgressBar.Content = "FAIL";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sets all three management addresses in factoryConfigContent from the selected cloud
        /// environment: the single address for protocols 1 and 2, and the primary and alternate
        /// addresses for 3 and 4. It overwrites whatever the defaults file or the substitutes
        /// stored. It runs after each defaults load and whenever the environment drop-down closes.
        /// A selection without a matching case leaves the addresses as they were; with no
        /// selection, SelectedItem is null and the call throws.
        /// </summary>
        private void UpdateFactoryConfigDefaultsForCloudEnvironment()
        {
            switch (comboBoxCloudEnvironment.SelectedItem.ToString())
            {
                case "US Production":
                    factoryConfigContent.mgmtSystemAddress = "deviceapi.us-production.example";
                    factoryConfigContent.mgmtSystemAddress1 = "deviceapi.us-production.example";
                    factoryConfigContent.mgmtSystemAddress2 = "deviceapi-alt.us-production.example";
                    break;
                case "CAN Production":
                    factoryConfigContent.mgmtSystemAddress = "deviceapi.can-production.example";
                    factoryConfigContent.mgmtSystemAddress1 = "deviceapi.can-production.example";
                    factoryConfigContent.mgmtSystemAddress2 = "deviceapi-alt.can-production.example";
                    break;
                case "US Development":
                    factoryConfigContent.mgmtSystemAddress = "deviceapi-development.us-cloud.example";
                    factoryConfigContent.mgmtSystemAddress1 = "deviceapi-development.us-cloud.example";
                    factoryConfigContent.mgmtSystemAddress2 = "deviceapi-development2.us-cloud.example";
                    break;
                case "US Integration":
                    factoryConfigContent.mgmtSystemAddress = "deviceapi-integration.us-cloud.example";
                    factoryConfigContent.mgmtSystemAddress1 = "deviceapi-integration.us-cloud.example";
                    factoryConfigContent.mgmtSystemAddress2 = "deviceapi-integration2.us-cloud.example";
                    break;
                case "US Staging":
                    factoryConfigContent.mgmtSystemAddress = "deviceapi-staging.us-cloud.example";
                    factoryConfigContent.mgmtSystemAddress1 = "deviceapi-staging.us-cloud.example";
                    factoryConfigContent.mgmtSystemAddress2 = "deviceapi-staging-alt.us-cloud.example";
                    break;
                case "CAN Staging":
                    factoryConfigContent.mgmtSystemAddress = "deviceapi-staging-1122.can-cloud.example";
                    factoryConfigContent.mgmtSystemAddress1 = "deviceapi-staging-1122.can-cloud.example";
                    factoryConfigContent.mgmtSystemAddress2 = "deviceapi-staging-1122.can-cloud.example";
                    break;
                case "OneVue Local":
                    factoryConfigContent.mgmtSystemAddress = "192.168.1.44";
                    factoryConfigContent.mgmtSystemAddress1 = "192.168.1.44";
                    factoryConfigContent.mgmtSystemAddress2 = "192.168.1.44";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Switches the shared device family when the operator picks the other family, then
        /// rebuilds the drop-downs and reloads the defaults. Picking the current family does
        /// nothing, so settings are not reloaded. Choosing Clocks from the sensor family sets the
        /// generic clock family. AdjustGui resets the cloud environment to the first entry before
        /// the reload, so an earlier environment choice is lost. The Loaded handler adds only the
        /// two handled entries.
        /// </summary>
        private void comboBoxFamily_DropDownClosed(object sender, EventArgs e)
        {
            switch (comboBoxFamily.SelectedItem.ToString())
            {
                case "Sensors":
                    if (MustangDevice.currentMustangFamily != MustangDevice.Family.Sensor)
                    {
                        MustangDevice.currentMustangFamily = MustangDevice.Family.Sensor;

                        windowFactoryConfiguration_AdjustGui(MustangDevice.currentMustangFamily);

                        // Load factory config
                        windowFactoryConfiguration_LoadXmlDefaults(MustangDevice.currentMustangFamily);
                    }
                    break;
                case "Clocks":
                    if (MustangDevice.currentMustangFamily != MustangDevice.Family.ClockGeneric
                    && MustangDevice.currentMustangFamily != MustangDevice.Family.ClockAnalog
                    && MustangDevice.currentMustangFamily != MustangDevice.Family.ClockLcd
                    && MustangDevice.currentMustangFamily != MustangDevice.Family.ClockLed
                    && MustangDevice.currentMustangFamily != MustangDevice.Family.ClockBridge)
                    {
                        MustangDevice.currentMustangFamily = MustangDevice.Family.ClockGeneric;

                        windowFactoryConfiguration_AdjustGui(MustangDevice.currentMustangFamily);

                        // Load factory config
                        windowFactoryConfiguration_LoadXmlDefaults(MustangDevice.currentMustangFamily);
                    }
                    break;
                default:
                    throw new InvalidOperationException("Invalid device family");
            }
        }

        /// <summary>
        /// Fills the family drop-down and preselects the entry for the current family; for the
        /// Unknown family nothing is selected. Setting SelectedItem here does not raise
        /// DropDownClosed, so no reload happens.
        /// </summary>
        private void comboBoxFamily_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            comboBox.Items.Add("Sensors");
            comboBox.Items.Add("Clocks");
            if (MustangDevice.currentMustangFamily == MustangDevice.Family.ClockGeneric
            || MustangDevice.currentMustangFamily == MustangDevice.Family.ClockAnalog
            || MustangDevice.currentMustangFamily == MustangDevice.Family.ClockLcd
            || MustangDevice.currentMustangFamily == MustangDevice.Family.ClockLed
            || MustangDevice.currentMustangFamily == MustangDevice.Family.ClockBridge)
            {
                comboBox.SelectedItem = "Clocks";
            }
            else if (MustangDevice.currentMustangFamily == MustangDevice.Family.Sensor)
            {
                comboBox.SelectedItem = "Sensors";
            }
        }

        /// <summary>
        /// Reapplies the addresses for the chosen environment as soon as the drop-down closes, so
        /// the next write uses them.
        /// </summary>
        private void comboBoxCloudEnvironment_DropDownClosed(object sender, EventArgs e)
        {
            UpdateFactoryConfigDefaultsForCloudEnvironment();
        }

        /// <summary>
        /// Stores the part number, the text before the first ':', when a selection exists.
        /// WriteToDevice reads the part number from the drop-down itself, not from this field.
        /// </summary>
        private void comboBoxNuvotonPartNumber_DropDownClosed(object sender, EventArgs e)
        {
            if (comboBoxNuvotonPartNumber.SelectedItem != null)
            {
                string[] tokens = comboBoxNuvotonPartNumber.SelectedItem.ToString().Split(':');
                factoryConfigContent.partNumber = tokens[0];
            }
        }

        /// <summary>
        /// Validates the fields, writes the configuration and, for prefix-matched clock types,
        /// sends the firmware images in the fixed order clock, comms, wireless. Each image is sent
        /// only after the previous one succeeded, and the wireless image is skipped when the
        /// archive had none. Nothing is sent when validation reports a missing item.
        /// </summary>
        private void buttonWriteDevice_Click(object sender, RoutedEventArgs e)
        {
            // Validate fields
            Boolean hadError = ValidateSettings();

            if (!hadError)
            {
                // Connect, create XML, and send to 
                Boolean success = WriteToDevice();

                // Send the Clock firmware to the device.  If it's successful, then send Com firmware to the device.
                if (success && isNuvotonClock())
                {
                    string viewOriginalFilename = "";
                    string viewTemporaryFilename = "";
                    string commsOriginalFilename = "";
                    string commsTemporaryFilename = "";
                    string wifiOriginalFilename = "";
                    string wifiTemporaryFilename = "";
                    foreach(GoldenArchiveMetadata gam in goldenArchiveMetadataList)
                    {
                        if ("viewProcessor" == gam.manifestCategory)
                        {
                            viewOriginalFilename = gam.originalFilename;
                            viewTemporaryFilename = gam.temporaryPathFilename;
                        }
                        else if ("commsProcessor" == gam.manifestCategory)
                        {
                            commsOriginalFilename = gam.originalFilename;
                            commsTemporaryFilename = gam.temporaryPathFilename;
                        }
                        else if ("wirelessModule" == gam.manifestCategory)
                        {
                            wifiOriginalFilename = gam.originalFilename;
                            wifiTemporaryFilename = gam.temporaryPathFilename;
                        }

                    }

                    MustangDevice.communicationLog.Text += "Attempting to send Clock golden image to device: '" + viewOriginalFilename + "'\n";
                    if (SendGoldenImageToDevice("Clock", viewOriginalFilename, viewTemporaryFilename))
                    {
                        MustangDevice.communicationLog.Text += "Attempting to send Com golden image to device: '" + commsOriginalFilename + "'\n";
                        if (SendGoldenImageToDevice("Com", commsOriginalFilename, commsTemporaryFilename))
                        {
                            // Send wifi-module golden image to device
                            if ((wifiTemporaryFilename.Length > 0) && (wifiOriginalFilename.Length > 0))
                            {
                                MustangDevice.communicationLog.Text += "Attempting to send Radio golden image to device: '" + wifiOriginalFilename + "'\n";
                                SendGoldenImageToDevice("Radio", wifiOriginalFilename, wifiTemporaryFilename);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Colours the single MAC box and shows the formatted address. Empty text resets the colour
        /// and label; text that fails ValidateMacAddress gets the caution background and no label.
        /// A valid address is reformatted through its numeric value, so 'a0b2c3d4e5f6' appears as
        /// '(A0:B2:C3:D4:E5:F6)'.
        /// </summary>
        private void textBox_MacAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (0 == textBoxMacAddress.Text.Length)
            {
                textBoxMacAddress.Background = GlobalConstants.defaultBackground;
                this.labelMacAddress.Content = "";
            }
            else if (ValidateMacAddress(textBoxMacAddress.Text))
            {
                textBoxMacAddress.Background = GlobalConstants.cautionBackground;
                this.labelMacAddress.Content = "";
            }
            else
            {
                textBoxMacAddress.Background = GlobalConstants.defaultBackground;

                // Convert to display in 00:00:00:00:00:00 form
                long value;
                long.TryParse(textBoxMacAddress.Text, System.Globalization.NumberStyles.HexNumber, null, out value);
                this.labelMacAddress.Content = "(" + FormatMacAddress(value.ToString("X12").ToUpper()) + ")";
            }
        }

        /// <summary>
        /// Enter schedules a write: if the delay timer is not already counting down and
        /// ValidateSettings reports nothing missing, the timer starts, and DelayTimerTickHandler
        /// performs the write 500 ms later. Other keys are ignored. The Wi-Fi MAC box forwards its
        /// keys here, so both MAC boxes behave alike.
        /// </summary>
        private void textBox_MacAddress_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                if (!delayTimer.IsEnabled)
                {
                    if (!ValidateSettings())
                    {
                        delayTimer.Start();
                    }
                }
            }
        }


        /// <summary>
        /// Like the single MAC handler, but the label shows the derived wired address, the entered
        /// value plus one, which WriteToDevice later strips and sends as the wired MAC.
        /// '001122334455' shows '(00:11:22:33:44:56)', and '0011223344FF' carries over to
        /// '(00:11:22:33:45:00)'. The all-F address is rejected first, so the increment stays
        /// within 12 hex digits.
        /// </summary>
        private void textBox_Nuvoton_MacAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (0 == TextBoxNuvotonWiFiMAC.Text.Length)
            {
                TextBoxNuvotonWiFiMAC.Background = GlobalConstants.defaultBackground;
                this.labelNuvotonEthernetMAC.Content = "";
            }
            else if (ValidateMacAddress(TextBoxNuvotonWiFiMAC.Text))
            {
                TextBoxNuvotonWiFiMAC.Background = GlobalConstants.cautionBackground;
                this.labelNuvotonEthernetMAC.Content = "";
            }
            else
            {
                TextBoxNuvotonWiFiMAC.Background = GlobalConstants.defaultBackground;

                // Convert to display a hacked version of MAC for ethernet
                long value;
                long.TryParse(TextBoxNuvotonWiFiMAC.Text, System.Globalization.NumberStyles.HexNumber, null, out value);
                value++;
                this.labelNuvotonEthernetMAC.Content = "(" + FormatMacAddress(value.ToString("X12").ToUpper()) + ")";
            }
        }

        /// <summary>
        /// Forwards keys so Enter in the Wi-Fi MAC box schedules the same delayed write.
        /// </summary>
        private void textBox_Nuvoton_MacAddress_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            textBox_MacAddress_KeyDown(sender, e);
        }

        private void textBox_Nuvoton_SerialNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Stub in case we need it.
        }

        /// <summary>
        /// Enter in the serial number box only moves focus to the Wi-Fi MAC box; Enter there is
        /// what schedules the write.
        /// </summary>
        private void textBox_Nuvoton_SerialNumber_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                TextBoxNuvotonWiFiMAC.Focus();
            }
        }

        /// <summary>
        /// Lets the operator choose a .tgz firmware archive and shows its name, with the full path
        /// as a tooltip, only if IsGoldenImageArchiveFileValid accepts it. Otherwise an error box
        /// lists the possible causes, and the package and version labels go back to the
        /// placeholder, which makes ValidateSettings block the next write. Cancelling the dialog
        /// leaves the current selection unchanged.
        /// </summary>
        private void buttonOpen_Click(object sender, RoutedEventArgs e)
        {
            // Translucent
            Opacity = .9;

            // Modal dialog box to select the golden image archive
            var dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.InitialDirectory = "c:\\Fenteria Wireless";
            dlg.Filter = "Golden Image Archive|*.tgz";
            Nullable<bool> dResult = dlg.ShowDialog(); // modal to parent only
            if (dResult == true)
            {
                string pathname = dlg.FileName;
                if (IsGoldenImageArchiveFileValid(pathname))
                {
                    labelFirmwarePackage.Content = System.IO.Path.GetFileName(pathname);
                    labelFirmwarePackage.ToolTip = pathname;
                }
                else
                {
                    MessageBox.Show("The file you selected cannot be used for programming the device.  Possible reasons include:\n\n"
                        + "- Its filename may have an incorrect format.\n"
                        + "- Its contents may fail to meet firmware validation standards.\n"
                        + "- Its size may be too small or too large.", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                    labelFirmwarePackage.Content = PLACEHOLDER_GUI_TEXT;
                    labelFirmwarePackage.ClearValue(ToolTipProperty);
                    labelCommsVersion.Content = PLACEHOLDER_GUI_TEXT;
                    labelViewVersion.Content = PLACEHOLDER_GUI_TEXT;
                    labelWiFiVersion.Content = PLACEHOLDER_GUI_TEXT;
                }
            }

            // Full visibility
            Opacity = 1;
        }

        /// <summary>
        /// Checks a chosen archive in six stages. When all pass, its extracted files and their
        /// manifest categories are left in goldenArchiveMetadataList. Earlier temporary files are
        /// deleted and the version labels reset first. Stages: the name has one dot and the
        /// extension tgz in any case; the base name holds a digit, a letter, '-' and '_', and the
        /// size is 150,000 to 5,000,000 bytes; extraction yields 3 or 4 files; every file passes
        /// the signature check; one is named 'manifest'; the manifest parses and names files that
        /// are present.
        /// </summary>
        private bool IsGoldenImageArchiveFileValid(string pathFilename)
        {
            // Delete all previous temporary files
            DeleteAllTempFiles();

            labelCommsVersion.Content = PLACEHOLDER_GUI_TEXT;
            labelViewVersion.Content = PLACEHOLDER_GUI_TEXT;
            labelWiFiVersion.Content = PLACEHOLDER_GUI_TEXT;

            // 1
            string[] _filename = System.IO.Path.GetFileName(pathFilename).Split('.');
            // 'fw-2_0.tgz' splits into two parts and passes; 'fw-2.0_1.tgz' has three parts and
            // fails, so version numbers in the name cannot contain dots.
            if ((2 != _filename.Length) || ("tgz" != _filename[1].ToLower()))
            {
                return false;
            }

            // 2
            if (!_filename[0].Any(char.IsDigit) || !_filename[0].Any(char.IsLetter) || !_filename[0].Contains('-') || !_filename[0].Contains('_'))
            {
                return false;
            }
            System.IO.FileInfo _fileInfo = new System.IO.FileInfo(pathFilename);
            if ((_fileInfo.Length < 150000) || (_fileInfo.Length > 5000000))
            {
                return false;
            }

            // 3
            goldenArchiveMetadataList.Clear();
            // The list was cleared just before extraction. After a failure from here on it may
            // hold entries from this archive whose files stay on disk until the next
            // DeleteAllTempFiles.
            if (!UnTGZ(pathFilename))
            {
                return false;
            }
            // The manifest, comms image and view image are all required later. Three files
            // therefore leave no room for anything else, and a fourth can be the wireless image.
            if ((3 != goldenArchiveMetadataList.Count) && (4 != goldenArchiveMetadataList.Count))
            {
                return false;
            }

            // 4
            foreach(GoldenArchiveMetadata gam in goldenArchiveMetadataList)
            {
                // Each extracted file, the manifest included, is verified separately, and one
                // failure rejects the whole archive.
                if (!EccDigitalSignature.VerifyDigitalSignature(gam.temporaryPathFilename))
                {
                    return false;
                }
            }

            // 5
            bool isManifestPresent = false;
            bool isManifestValid = false;
            foreach (GoldenArchiveMetadata gam in goldenArchiveMetadataList)
            {
                // The manifest must have the entry key 'manifest' exactly.
                if ("manifest" == gam.originalFilename)
                {
                    isManifestPresent = true;
                    isManifestValid = ParseAndValidateManifest(gam.temporaryPathFilename);
                    break;
                }
            }
            if (!isManifestPresent)
            {
                return false;
            }

            // 6
            if (!isManifestValid)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Extracts every file entry of the archive to its own new temporary file through
        /// SharpCompress, recording the entry key and temporary path in goldenArchiveMetadataList.
        /// Directory entries and keys beginning '././' are skipped. Overwrite is needed because
        /// GetTempFileName has already created the empty target file. Any exception returns false
        /// and leaves the entries added so far in the list.
        /// </summary>
        private bool UnTGZ(string sourcePathFile)
        {
            try
            {
                using (System.IO.Stream stemp = System.IO.File.OpenRead(sourcePathFile))
                {
                    IReader reader = ReaderFactory.Open(stemp);
                    while (reader.MoveToNextEntry())
                    {
                        if (!reader.Entry.IsDirectory && !reader.Entry.Key.StartsWith("././"))
                        {
                            // Create an entry in the list for every file's original filename and temp path filename
                            string _path = System.IO.Path.GetTempFileName();
                            GoldenArchiveMetadata _gam = new GoldenArchiveMetadata();
                            _gam.originalFilename = reader.Entry.Key;
                            _gam.temporaryPathFilename = _path;

                            // Save file to temporary path
                            ExtractionOptions eop = new ExtractionOptions() { Overwrite = true };
                            reader.WriteEntryToFile(_path, eop);

                            goldenArchiveMetadataList.Add(_gam);
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the extracted manifest, drops the hash and signature appended to its end, and
        /// parses the rest as JSON mapping section names to string properties. It then tags the
        /// extracted files named in it with their section. The commsProcessor and viewProcessor
        /// sections, each with version, filename and type, are required. A wirelessModule section
        /// is read only when there are exactly three sections, and a third section with any other
        /// name throws, which returns false. Returns true only for two or three sections with both
        /// comms and view files extracted.
        /// </summary>
        private Boolean ParseAndValidateManifest(string sourcePathFile)
        {
            // Read from the temp-file-path to a string
            string _filecontent = "";
            // A file shorter than the appended hash and signature gives a negative byte count,
            // which throws and returns false.
            try
            {
                // read raw data
                byte[] _rawData = System.IO.File.ReadAllBytes(sourcePathFile);

                // trim off things on the end (the hash and signature at the end of the file were appended, so strip them off for the ability to include them in the process when this was firest built).
                _filecontent = Encoding.UTF8.GetString(_rawData, 0, _rawData.Length - (EccDigitalSignature.hashLength + EccDigitalSignature.signatureLength));
            }
            catch
            {
                return false;
            }

            bool isManifestParseSuccessful = false;
            string commsVersion = "";
            string commsFilename = "";
            string commsType = "";
            string viewVersion = "";
            string viewFilename = "";
            string viewType = "";
            string wifiVersion = "";
            string wifiFilename = "";
            string wifiType = "";
            try
            {
                // Use to load user values from file
                var _manifest = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(_filecontent);
                // A missing section or property throws KeyNotFoundException, which is caught
                // below, so anything absent fails the check instead of yielding empty values.
                commsVersion = _manifest["commsProcessor"]["version"];
                commsFilename = _manifest["commsProcessor"]["filename"];
                commsType = _manifest["commsProcessor"]["type"];
                viewVersion = _manifest["viewProcessor"]["version"];
                viewFilename = _manifest["viewProcessor"]["filename"];
                viewType = _manifest["viewProcessor"]["type"];
                if (3 == _manifest.Count)
                {
                    wifiVersion = _manifest["wirelessModule"]["version"];
                    wifiFilename = _manifest["wirelessModule"]["filename"];
                    wifiType = _manifest["wirelessModule"]["type"];
                }
                if ((2 == _manifest.Count) || (3 == _manifest.Count))
                {
                    isManifestParseSuccessful = true;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }

            // Copy info from _manifest (category) into goldenArchiveMetadataList based on the file names
            bool isFilePresentInCommsProcessor = false;
            bool isFilePresentInViewProcessor = false;
            bool isFilePresentInWirelessModule = false;
            // An extracted file that matches none of the named files keeps no category and is
            // never sent by the write handlers.
            for (int i = 0; i < goldenArchiveMetadataList.Count; i++)
            {
                if (commsFilename == goldenArchiveMetadataList[i].originalFilename)
                {
                    isFilePresentInCommsProcessor = true;
                    goldenArchiveMetadataList[i].manifestCategory = "commsProcessor";
                }
                else if (viewFilename == goldenArchiveMetadataList[i].originalFilename)
                {
                    isFilePresentInViewProcessor = true;
                    goldenArchiveMetadataList[i].manifestCategory = "viewProcessor";
                }
                else if (wifiFilename == goldenArchiveMetadataList[i].originalFilename)
                {
                    isFilePresentInWirelessModule = true;
                    goldenArchiveMetadataList[i].manifestCategory = "wirelessModule";
                }
            }

            // Update GUI with versions and return
            if (isFilePresentInCommsProcessor)
            {
                labelCommsVersion.Content = commsVersion;
            }
            if (isFilePresentInViewProcessor)
            {
                labelViewVersion.Content = viewVersion;
            }
            if (isFilePresentInWirelessModule)
            {
                labelWiFiVersion.Content = wifiVersion;
            }

            // The wireless file is optional, and leaving it out does not fail the check.
            return isManifestParseSuccessful && isFilePresentInCommsProcessor && isFilePresentInViewProcessor;
        }

        /// <summary>
        /// Deletes each extracted temporary file that still exists but leaves
        /// goldenArchiveMetadataList unchanged. Callers that need an empty list clear it
        /// themselves, as IsGoldenImageArchiveFileValid does before extracting.
        /// </summary>
        private void DeleteAllTempFiles()
        {
            foreach(GoldenArchiveMetadata gam in goldenArchiveMetadataList)
            {
                if (System.IO.File.Exists(gam.temporaryPathFilename))
                {
                    System.IO.File.Delete(gam.temporaryPathFilename);
                }
            }
        }

    }
}
