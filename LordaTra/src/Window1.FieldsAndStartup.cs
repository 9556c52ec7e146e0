using System.ComponentModel;
using System.Windows;

namespace LordaTra
{
    public partial class Window1 : Window, INotifyPropertyChanged
    {
        // The stored profiles. The profile boxes show one of them at a time. Fresh entries are
        // made here, because change handlers may write into them while the view is built.
        WirelessTabContent[] wirelessTabContent = { new WirelessTabContent(), new WirelessTabContent(), new WirelessTabContent(), new WirelessTabContent() };
        WiredTabContent[] wiredTabContent = { new WiredTabContent(), new WiredTabContent() };

        ToolbarMenuStatus toolbarMenuStatus = new ToolbarMenuStatus();
        OperatingMode operatingMode;
        bool connected;
        bool configViewable;
        string accountKey = "";
        int _width;

        string upgradeFirmwareFileName = "";
        string lastOpenedFirmwareUpgradeFileLocation = "";
        string radiusCaCertificateFileName = "";
        string radiusClientCertificateFileName = "";
        string radiusClientPrivateKeyFileName = "";
        bool expectAbruptDisconnection;

        // Multi-device configuration is never started; only its stop on a tab change exists
        // (a listening socket, closed there).
        bool massConfigActive;
        System.Net.Sockets.Socket massConfigListener;

        public Window1()
        {
            InitializeComponent();

            RestoreToolbarMenuStatus();

            // The time zones are listed in the order of the table, so the selected index is also
            // the table row; the selected value is the zone's TimeZoneIndex.
            cmboTimeZone.ItemsSource = TimeZoneInfo.GetDstTimeZoneInformation().DefaultView;
            cmboTimeZone.DisplayMemberPath = "Name";
            cmboTimeZone.SelectedValuePath = "TimeZoneIndex";
            cmboTimeZone.SelectedIndex = 0;

            // The window starts narrow, with the communication log collapsed below the settings.
            CustomWidth = 700;

            // NewSensor clears the stored name of the last file, so it is read first.
            string lastFile = PersistentStorageFile.GetLastPWG();

            // Start with a usable empty configuration.
            NewSensor();

            // The most recently opened file is opened here at startup.
            if (System.IO.File.Exists(lastFile))
            {
                OpenConfigFile(lastFile);
            }
        }

        private void MenuItem_PrivilegedMode_Click(object sender, RoutedEventArgs e)
        {
            MustangDevice.ReportMethodEntry();
            Window3 w = new Window3();
            w.Owner = this;
            w.ShowDialog();
        }
    }
}
