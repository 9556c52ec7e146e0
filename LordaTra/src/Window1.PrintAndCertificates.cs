/*
 * Builds a one-page printable summary of the sensor settings and handles the RADIUS certificate
 * pickers and the tab changes around them. CreatePrintDocument reads the text boxes, the
 * wirelessTabContent and wiredTabContent arrays and the three certificate path fields. It places
 * each line through CreatePageSubtitle and CreatePageItem at an absolute top offset that it
 * advances as it goes. The three file-open handlers fill those certificate path fields and their
 * labels, and enable the write-certificate buttons once all three paths are set. The tab handlers
 * show a warning when no wireless profile uses EAP-TLS. On the RADIUS certificate tab they save
 * the toolbar state through SaveToolbarMenuStatus and then disable it, and they restore it when
 * another tab is chosen.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Documents;
using Newtonsoft.Json;

namespace LordaTra
{
    public partial class Window1 : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Lays out the whole summary on a single FixedPage with two columns, placing every
        /// TextBlock by its Margin alone. currentMargin.Top grows by 15 per line and by 30 before
        /// each new group. Empty free-text fields print as "(Undefined)", and keys and passwords
        /// print as asterisks.
        /// </summary>
        private FixedDocument CreatePrintDocument()
        {
            // lineHeight is the step between lines within a group, groupHeight is the gap before a
            // new group, and columnWidth is the Left offset of the right-hand column.
            double lineHeight = 15.0;
            double groupHeight = 30.0;
            double columnWidth = 350.0;
            FixedDocument fixedDocument = new FixedDocument();
            FixedPage fixedPage = new FixedPage();
            // A fresh FixedDocument's paginator supplies its default page size, so the page takes
            // that size rather than a hard-coded paper size.
            fixedPage.Width = fixedDocument.DocumentPaginator.PageSize.Width;
            fixedPage.Height = fixedDocument.DocumentPaginator.PageSize.Height;
            fixedPage.Margin = new System.Windows.Thickness(100, 100, 100, 100);
            // Thickness is a struct, so each TextBlock receives its own copy of currentMargin.
            // Advancing Top afterwards moves only the blocks created later. Only Left and Top are
            // ever changed.
            Thickness currentMargin = new Thickness(0.0, 40.0, 0.0, 0.0);
            string currentItem = "";
            // The title has no Margin, so it sits at the very top, above the date line at offset
            // 40.
            TextBlock currentTextBlock = new TextBlock() { FontSize = GlobalConstants.pageTitleSize, Foreground = GlobalConstants.pageTitleColor, FontWeight = GlobalConstants.pageTitleFontweight, TextDecorations = GlobalConstants.pageTitleTextdecoration, Text = "LordaTra" };
            fixedPage.Children.Add(currentTextBlock);
            // The print time uses the current culture's default date and time format.
            currentTextBlock = new TextBlock() { FontSize = GlobalConstants.pageTextSize, Foreground = GlobalConstants.pageTitleColor, FontWeight = GlobalConstants.pageTitleFontweight, Margin = currentMargin, Text=DateTime.Now.ToString() };
            fixedPage.Children.Add(currentTextBlock);
            // From here Top runs 70 for the sensor name, 100 and 115 for the two servers, and 145
            // for the first wireless subtitle.
            currentMargin.Top += groupHeight;
            // An empty text box prints as "(Undefined)". The same substitution is applied to every
            // free-text field below.
            currentItem = textBoxDeviceName.Text.Length == 0 ? "(Undefined)" : textBoxDeviceName.Text;
            fixedPage.Children.Add(CreatePageItem("Sensor Name", currentItem, currentMargin));
            currentMargin.Top += groupHeight;
            currentItem = textBoxServer1IpAddress.Text.Length == 0 ? "(Undefined)" : textBoxServer1IpAddress.Text;
            fixedPage.Children.Add(CreatePageItem("Server 1 Domain / IP Address", currentItem, currentMargin));
            currentMargin.Top += lineHeight;
            currentItem = textBoxServer2IpAddress.Text.Length == 0 ? "(Undefined)" : textBoxServer2IpAddress.Text;
            fixedPage.Children.Add(CreatePageItem("Server 2 Domain / IP Address", currentItem, currentMargin));
            currentMargin.Top += groupHeight;
            fixedPage.Children.Add(CreatePageSubtitle("Wireless Profile 1", currentMargin));
            // Remembers profile 1's subtitle top (145 in the trace above) so that profile 3 can
            // later start level with it in the right column.
            double profileTop = currentMargin.Top;
            currentMargin.Top += lineHeight;
            currentItem = (wirelessTabContent[0].ProfileName.Length == 0) ? "(Undefined)" : wirelessTabContent[0].ProfileName;
            fixedPage.Children.Add(CreatePageItem("Profile Name", currentItem, currentMargin));
            currentMargin.Top += lineHeight;
            currentItem = (wirelessTabContent[0].SSID.Length == 0) ? "(Undefined)" : wirelessTabContent[0].SSID;
            fixedPage.Children.Add(CreatePageItem("SSID", currentItem, currentMargin));
            currentMargin.Top += lineHeight;
            // Security type, security mode and RADIUS choice are printed as stored, without the
            // "(Undefined)" substitution.
            fixedPage.Children.Add(CreatePageItem("Security Type", wirelessTabContent[0].SecurityType, currentMargin));
            // The mode and key lines appear only when SecurityType differs from the exact text "No
            // Security". Any other value, including an empty one, prints both lines.
            if (wirelessTabContent[0].SecurityType != "No Security")
            {
                currentMargin.Top += lineHeight;
                fixedPage.Children.Add(CreatePageItem("Security Mode", wirelessTabContent[0].SecurityMode, currentMargin));
            }
            if (wirelessTabContent[0].SecurityType != "No Security")
            {
                currentMargin.Top += lineHeight;
                // The key is replaced by asterisks of the same length, so an 8-character key
                // prints as "********" and only its length is visible on paper.
                currentItem = (wirelessTabContent[0].SecurityKey.Length == 0) ? "(Undefined)" : new String('*', wirelessTabContent[0].SecurityKey.Length);
                fixedPage.Children.Add(CreatePageItem("Security Key", currentItem, currentMargin));
            }
            currentMargin.Top += lineHeight;
            fixedPage.Children.Add(CreatePageItem("RADIUS Authentication", wirelessTabContent[0].SecurityRadius, currentMargin));
            // Username and password lines appear only when SecurityRadius is not the exact text
            // "No Authentication".
            if (wirelessTabContent[0].SecurityRadius != "No Authentication")
            {
                currentMargin.Top += lineHeight;
                currentItem = (wirelessTabContent[0].SecurityRadiusID.Length == 0) ? "(Undefined)" : wirelessTabContent[0].SecurityRadiusID;
                fixedPage.Children.Add(CreatePageItem("RADIUS Username", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                // The RADIUS password is masked the same way as the key, one asterisk per
                // character.
                currentItem = (wirelessTabContent[0].SecurityRadiusPassword.Length == 0) ? "(Undefined)" : new String('*', wirelessTabContent[0].SecurityRadiusPassword.Length);
                fixedPage.Children.Add(CreatePageItem("RADIUS Password", currentItem, currentMargin));
            }
            currentMargin.Top += lineHeight;
            // With DHCP on, the group ends after the "Yes" line. With it off, the five static
            // address lines below follow.
            currentItem = (wirelessTabContent[0].UseDHCP == true) ? "Yes" : "No";
            fixedPage.Children.Add(CreatePageItem("DHCP", currentItem, currentMargin));
            // Each static address field gets its own line and its own "(Undefined)" fallback.
            if (wirelessTabContent[0].UseDHCP == false)
            {
                currentMargin.Top += lineHeight;
                currentItem = (wirelessTabContent[0].IPaddress.Length == 0) ? "(Undefined)" : wirelessTabContent[0].IPaddress;
                fixedPage.Children.Add(CreatePageItem("IP Address", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                currentItem = (wirelessTabContent[0].SubnetMask.Length == 0) ? "(Undefined)" : wirelessTabContent[0].SubnetMask;
                fixedPage.Children.Add(CreatePageItem("Subnet Mask", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                currentItem = (wirelessTabContent[0].Gateway.Length == 0) ? "(Undefined)" : wirelessTabContent[0].Gateway;
                fixedPage.Children.Add(CreatePageItem("Gateway", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                currentItem = (wirelessTabContent[0].DNS1.Length == 0) ? "(Undefined)" : wirelessTabContent[0].DNS1;
                fixedPage.Children.Add(CreatePageItem("DNS 1", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                currentItem = (wirelessTabContent[0].DNS2.Length == 0) ? "(Undefined)" : wirelessTabContent[0].DNS2;
                fixedPage.Children.Add(CreatePageItem("DNS 2", currentItem, currentMargin));
            }
            // Example: profile 1 with no security, no RADIUS and DHCP on has lines at 160, 175,
            // 190, 205 and 220 after its subtitle at 145, so profile 2's subtitle lands at 250.
            currentMargin.Top += groupHeight;
            // Profile 2 follows the same rules as profile 1 and stays in the left column, directly
            // below it.
            fixedPage.Children.Add(CreatePageSubtitle("Wireless Profile 2", currentMargin));
            currentMargin.Top += lineHeight;
            currentItem = (wirelessTabContent[1].ProfileName.Length == 0) ? "(Undefined)" : wirelessTabContent[1].ProfileName;
            fixedPage.Children.Add(CreatePageItem("Profile Name", currentItem, currentMargin));
            currentMargin.Top += lineHeight;
            currentItem = (wirelessTabContent[1].SSID.Length == 0) ? "(Undefined)" : wirelessTabContent[1].SSID;
            fixedPage.Children.Add(CreatePageItem("SSID", currentItem, currentMargin));
            currentMargin.Top += lineHeight;
            fixedPage.Children.Add(CreatePageItem("Security Type", wirelessTabContent[1].SecurityType, currentMargin));
            if (wirelessTabContent[1].SecurityType != "No Security")
            {
                currentMargin.Top += lineHeight;
                fixedPage.Children.Add(CreatePageItem("Security Mode", wirelessTabContent[1].SecurityMode, currentMargin));
            }
            if (wirelessTabContent[1].SecurityType != "No Security")
            {
                currentMargin.Top += lineHeight;
                currentItem = (wirelessTabContent[1].SecurityKey.Length == 0) ? "(Undefined)" : new String('*', wirelessTabContent[1].SecurityKey.Length);
                fixedPage.Children.Add(CreatePageItem("Security Key", currentItem, currentMargin));
            }
            currentMargin.Top += lineHeight;
            fixedPage.Children.Add(CreatePageItem("RADIUS Authentication", wirelessTabContent[1].SecurityRadius, currentMargin));
            if (wirelessTabContent[1].SecurityRadius != "No Authentication")
            {
                currentMargin.Top += lineHeight;
                currentItem = (wirelessTabContent[1].SecurityRadiusID.Length == 0) ? "(Undefined)" : wirelessTabContent[1].SecurityRadiusID;
                fixedPage.Children.Add(CreatePageItem("RADIUS Username", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                currentItem = (wirelessTabContent[1].SecurityRadiusPassword.Length == 0) ? "(Undefined)" : new String('*', wirelessTabContent[1].SecurityRadiusPassword.Length);
                fixedPage.Children.Add(CreatePageItem("RADIUS Password", currentItem, currentMargin));
            }
            currentMargin.Top += lineHeight;
            currentItem = (wirelessTabContent[1].UseDHCP == true) ? "Yes" : "No";
            fixedPage.Children.Add(CreatePageItem("DHCP", currentItem, currentMargin));
            if (wirelessTabContent[1].UseDHCP == false)
            {
                currentMargin.Top += lineHeight;
                currentItem = (wirelessTabContent[1].IPaddress.Length == 0) ? "(Undefined)" : wirelessTabContent[1].IPaddress;
                fixedPage.Children.Add(CreatePageItem("IP Address", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                currentItem = (wirelessTabContent[1].SubnetMask.Length == 0) ? "(Undefined)" : wirelessTabContent[1].SubnetMask;
                fixedPage.Children.Add(CreatePageItem("Subnet Mask", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                currentItem = (wirelessTabContent[1].Gateway.Length == 0) ? "(Undefined)" : wirelessTabContent[1].Gateway;
                fixedPage.Children.Add(CreatePageItem("Gateway", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                currentItem = (wirelessTabContent[1].DNS1.Length == 0) ? "(Undefined)" : wirelessTabContent[1].DNS1;
                fixedPage.Children.Add(CreatePageItem("DNS 1", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                currentItem = (wirelessTabContent[1].DNS2.Length == 0) ? "(Undefined)" : wirelessTabContent[1].DNS2;
                fixedPage.Children.Add(CreatePageItem("DNS 2", currentItem, currentMargin));
            }
            // Records where the left column ends after profile 2, so the wired section can later
            // start below whichever column is longer.
            double group2Height = currentMargin.Top;
            // Switches to the right column at Left 350 and jumps back up to profile 1's subtitle
            // top, so profile 3 sits beside profile 1.
            currentMargin.Left += columnWidth;
            currentMargin.Top = profileTop;
            fixedPage.Children.Add(CreatePageSubtitle("Wireless Profile 3", currentMargin));
            currentMargin.Top += lineHeight;
            currentItem = (wirelessTabContent[2].ProfileName.Length == 0) ? "(Undefined)" : wirelessTabContent[2].ProfileName;
            fixedPage.Children.Add(CreatePageItem("Profile Name", currentItem, currentMargin));
            currentMargin.Top += lineHeight;
            currentItem = (wirelessTabContent[2].SSID.Length == 0) ? "(Undefined)" : wirelessTabContent[2].SSID;
            fixedPage.Children.Add(CreatePageItem("SSID", currentItem, currentMargin));
            currentMargin.Top += lineHeight;
            fixedPage.Children.Add(CreatePageItem("Security Type", wirelessTabContent[2].SecurityType, currentMargin));
            // Same conditional security, RADIUS and static-address lines as the first two
            // profiles, now in the right column.
            if (wirelessTabContent[2].SecurityType != "No Security")
            {
                currentMargin.Top += lineHeight;
                fixedPage.Children.Add(CreatePageItem("Security Mode", wirelessTabContent[2].SecurityMode, currentMargin));
            }
            if (wirelessTabContent[2].SecurityType != "No Security")
            {
                currentMargin.Top += lineHeight;
                currentItem = (wirelessTabContent[2].SecurityKey.Length == 0) ? "(Undefined)" : new String('*', wirelessTabContent[2].SecurityKey.Length);
                fixedPage.Children.Add(CreatePageItem("Security Key", currentItem, currentMargin));
            }
            currentMargin.Top += lineHeight;
            fixedPage.Children.Add(CreatePageItem("RADIUS Authentication", wirelessTabContent[2].SecurityRadius, currentMargin));
            if (wirelessTabContent[2].SecurityRadius != "No Authentication")
            {
                currentMargin.Top += lineHeight;
                currentItem = (wirelessTabContent[2].SecurityRadiusID.Length == 0) ? "(Undefined)" : wirelessTabContent[2].SecurityRadiusID;
                fixedPage.Children.Add(CreatePageItem("RADIUS Username", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                currentItem = (wirelessTabContent[2].SecurityRadiusPassword.Length == 0) ? "(Undefined)" : new String('*', wirelessTabContent[2].SecurityRadiusPassword.Length);
                fixedPage.Children.Add(CreatePageItem("RADIUS Password", currentItem, currentMargin));
            }
            currentMargin.Top += lineHeight;
            currentItem = (wirelessTabContent[2].UseDHCP == true) ? "Yes" : "No";
            fixedPage.Children.Add(CreatePageItem("DHCP", currentItem, currentMargin));
            if (wirelessTabContent[2].UseDHCP == false)
            {
                currentMargin.Top += lineHeight;
                currentItem = (wirelessTabContent[2].IPaddress.Length == 0) ? "(Undefined)" : wirelessTabContent[2].IPaddress;
                fixedPage.Children.Add(CreatePageItem("IP Address", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                currentItem = (wirelessTabContent[2].SubnetMask.Length == 0) ? "(Undefined)" : wirelessTabContent[2].SubnetMask;
                fixedPage.Children.Add(CreatePageItem("Subnet Mask", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                currentItem = (wirelessTabContent[2].Gateway.Length == 0) ? "(Undefined)" : wirelessTabContent[2].Gateway;
                fixedPage.Children.Add(CreatePageItem("Gateway", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                currentItem = (wirelessTabContent[2].DNS1.Length == 0) ? "(Undefined)" : wirelessTabContent[2].DNS1;
                fixedPage.Children.Add(CreatePageItem("DNS 1", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                currentItem = (wirelessTabContent[2].DNS2.Length == 0) ? "(Undefined)" : wirelessTabContent[2].DNS2;
                fixedPage.Children.Add(CreatePageItem("DNS 2", currentItem, currentMargin));
            }
            currentMargin.Top += groupHeight;
            // The certificate list continues in the right column directly under profile 3.
            fixedPage.Children.Add(CreatePageSubtitle("RADIUS Certificate", currentMargin));
            currentMargin.Top += lineHeight;
            // Only the file name is printed, without its folder, so C:\certs\ca.der prints as
            // ca.der. An empty path prints "(Undefined)".
            currentItem = (radiusCaCertificateFileName.Length == 0) ? "(Undefined)" : Path.GetFileName(radiusCaCertificateFileName);
            fixedPage.Children.Add(CreatePageItem("EAP-TLS CA Certificate", currentItem, currentMargin));
            currentMargin.Top += lineHeight;
            currentItem = (radiusClientCertificateFileName.Length == 0) ? "(Undefined)" : Path.GetFileName(radiusClientCertificateFileName);
            fixedPage.Children.Add(CreatePageItem("EAP-TLS Client Certificate", currentItem, currentMargin));
            currentMargin.Top += lineHeight;
            currentItem = (radiusClientPrivateKeyFileName.Length == 0) ? "(Undefined)" : Path.GetFileName(radiusClientPrivateKeyFileName);
            fixedPage.Children.Add(CreatePageItem("Private Key for Client Certificate", currentItem, currentMargin));
            // Returns to the left column, below the longer of the two columns (wireless profile 2,
            // or profile 3 and the certificates), so the wired section overlaps neither.
            currentMargin.Top = Math.Max(group2Height, currentMargin.Top);
            // Left goes back to 0 because the right column had moved it to 350.
            currentMargin.Left = 0.0;
            currentMargin.Top += groupHeight;
            fixedPage.Children.Add(CreatePageSubtitle("Wired Profile 1", currentMargin));
            // profileTop is reused here so that wired profile 2 can start level with wired profile
            // 1.
            profileTop = currentMargin.Top;
            currentMargin.Top += lineHeight;
            // Wired profiles print only the name, the DHCP choice and, when DHCP is off, the
            // static address lines. They have no security fields.
            currentItem = (wiredTabContent[0].ProfileName.Length == 0) ? "(Undefined)" : wiredTabContent[0].ProfileName;
            fixedPage.Children.Add(CreatePageItem("Profile Name", currentItem, currentMargin));
            currentMargin.Top += lineHeight;
            currentItem = (wiredTabContent[0].UseDHCP == true) ? "Yes" : "No";
            fixedPage.Children.Add(CreatePageItem("DHCP", currentItem, currentMargin));
            if (wiredTabContent[0].UseDHCP == false)
            {
                currentMargin.Top += lineHeight;
                currentItem = (wiredTabContent[0].IPaddress.Length == 0) ? "(Undefined)" : wiredTabContent[0].IPaddress;
                fixedPage.Children.Add(CreatePageItem("IP Address", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                currentItem = (wiredTabContent[0].SubnetMask.Length == 0) ? "(Undefined)" : wiredTabContent[0].SubnetMask;
                fixedPage.Children.Add(CreatePageItem("Subnet Mask", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                currentItem = (wiredTabContent[0].Gateway.Length == 0) ? "(Undefined)" : wiredTabContent[0].Gateway;
                fixedPage.Children.Add(CreatePageItem("Gateway", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                currentItem = (wiredTabContent[0].DNS1.Length == 0) ? "(Undefined)" : wiredTabContent[0].DNS1;
                fixedPage.Children.Add(CreatePageItem("DNS 1", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                currentItem = (wiredTabContent[0].DNS2.Length == 0) ? "(Undefined)" : wiredTabContent[0].DNS2;
                fixedPage.Children.Add(CreatePageItem("DNS 2", currentItem, currentMargin));
            }
            // Wired profile 2 goes in the right column at the same top as wired profile 1. Nothing
            // is placed after it, so Left stays at 350.
            currentMargin.Left += columnWidth;
            currentMargin.Top = profileTop;
            fixedPage.Children.Add(CreatePageSubtitle("Wired Profile 2", currentMargin));
            currentMargin.Top += lineHeight;
            currentItem = (wiredTabContent[1].ProfileName.Length == 0) ? "(Undefined)" : wiredTabContent[1].ProfileName;
            fixedPage.Children.Add(CreatePageItem("Profile Name", currentItem, currentMargin));
            currentMargin.Top += lineHeight;
            currentItem = (wiredTabContent[1].UseDHCP == true) ? "Yes" : "No";
            fixedPage.Children.Add(CreatePageItem("DHCP", currentItem, currentMargin));
            if (wiredTabContent[1].UseDHCP == false)
            {
                currentMargin.Top += lineHeight;
                currentItem = (wiredTabContent[1].IPaddress.Length == 0) ? "(Undefined)" : wiredTabContent[1].IPaddress;
                fixedPage.Children.Add(CreatePageItem("IP Address", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                currentItem = (wiredTabContent[1].SubnetMask.Length == 0) ? "(Undefined)" : wiredTabContent[1].SubnetMask;
                fixedPage.Children.Add(CreatePageItem("Subnet Mask", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                currentItem = (wiredTabContent[1].Gateway.Length == 0) ? "(Undefined)" : wiredTabContent[1].Gateway;
                fixedPage.Children.Add(CreatePageItem("Gateway", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                currentItem = (wiredTabContent[1].DNS1.Length == 0) ? "(Undefined)" : wiredTabContent[1].DNS1;
                fixedPage.Children.Add(CreatePageItem("DNS 1", currentItem, currentMargin));
                currentMargin.Top += lineHeight;
                currentItem = (wiredTabContent[1].DNS2.Length == 0) ? "(Undefined)" : wiredTabContent[1].DNS2;
                fixedPage.Children.Add(CreatePageItem("DNS 2", currentItem, currentMargin));
            }


            // The finished page is wrapped in a PageContent through IAddChild and becomes the
            // document's only page.
            PageContent pageContent = new PageContent();
            ((IAddChild)pageContent).AddChild(fixedPage);
            fixedDocument.Pages.Add(pageContent);
            return fixedDocument;
        }

        /// <summary>
        /// Returns a subtitle TextBlock styled from the GlobalConstants subtitle settings and
        /// placed at the given margin. The caller adds it to the page.
        /// </summary>
        private TextBlock CreatePageSubtitle(string subtitle, Thickness margin)
        {
            TextBlock textBlock = new TextBlock()
            {
                FontSize = GlobalConstants.pageSubtitleSize,
                Foreground = GlobalConstants.pageSubtitleColor,
                FontWeight = GlobalConstants.pageSubtitleFontweight,
                TextDecorations = GlobalConstants.pageSubtitleTextdecoration,
                Margin = margin,
                Text = subtitle
            };
            return textBlock;
        }

        /// <summary>
        /// Builds one "label: value" line from two Runs: the label in the item font weight followed
        /// by a colon and two spaces, then the plain value. For example, ("SSID", "Office") reads
        /// "SSID:  Office".
        /// </summary>
        private TextBlock CreatePageItem(string itemPrefix, string itemContents, Thickness margin)
        {
            TextBlock textBlock = new TextBlock()
            {
                FontSize = GlobalConstants.pageTextSize,
                Margin = margin
            };
            textBlock.Inlines.Add(new Run() { Text = itemPrefix + ":  ", FontWeight = GlobalConstants.pageItemFontweight });
            textBlock.Inlines.Add(new Run() { Text = itemContents });
            return textBlock;
        }

        /// <summary>
        /// Lets the user pick the CA certificate file for EAP-TLS. The window is dimmed to 0.90
        /// opacity while the dialog is open and set back to full opacity afterwards, whether or not
        /// a file was chosen.
        /// </summary>
        private void button_OpenCaCertificateFile_Click(object sender, RoutedEventArgs e)
        {
            this.Opacity = 0.90;
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            // The dialog opens in the folder of the last accepted file, a location shared by all
            // three pickers through lastOpenedFirmwareUpgradeFileLocation. If none has been
            // recorded yet, it opens in a fixed default folder.
            if (lastOpenedFirmwareUpgradeFileLocation.Length == 0)
            {
                dialog.InitialDirectory = "c:\\Fenteria Wireless";
            }
            else
            {
                dialog.InitialDirectory = lastOpenedFirmwareUpgradeFileLocation;
            }
            // Only files with the .der extension are listed.
            dialog.Filter = "Fenteria Wireless Certificates|*.der";
            if (dialog.ShowDialog() == true)
            {
                string filePath = dialog.FileName;
                // The selection is kept only when ValidateDERcertificate returns false. A true
                // result shows the error box and leaves the stored path and labels unchanged.
                if (!ValidateDERcertificate(filePath))
                {
                    // Both labels get the bare file name, and their tooltips get the full path.
                    labelCaCertificateFile.Content = System.IO.Path.GetFileName(filePath);
                    labelCaCertificateFile2.Content = labelCaCertificateFile.Content;
                    labelCaCertificateFile.ToolTip = filePath;
                    labelCaCertificateFile2.ToolTip = filePath;
                    // The full path is stored in radiusCaCertificateFileName, which
                    // CreatePrintDocument prints and the other two pickers check.
                    radiusCaCertificateFileName = filePath;
                    // The folder is cut at the last backslash, so C:\certs\ca.der leaves C:\certs
                    // for the next dialog to open in.
                    lastOpenedFirmwareUpgradeFileLocation = radiusCaCertificateFileName.Substring(0, radiusCaCertificateFileName.LastIndexOf("\\"));
                    // The write buttons are enabled only once the client certificate and private
                    // key paths are also set. buttonWriteCertificate also needs a live connection,
                    // while buttonWriteCertificate2 does not. Nothing in this handler disables
                    // them again.
                    if (0 < radiusClientCertificateFileName.Length && 0 < radiusClientPrivateKeyFileName.Length)
                    {
                        if (connected)
                        {
                            buttonWriteCertificate.IsEnabled = true;
                        }
                        buttonWriteCertificate2.IsEnabled = true;
                    }
                }
                else
                {
                    MessageBox.Show("The file you selected cannot be used because it does not seem to contain a certificate.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            this.Opacity = 1.0;
        }

        /// <summary>
        /// Same flow as the CA picker, but for the client certificate. It fills
        /// radiusClientCertificateFileName and its pair of labels.
        /// </summary>
        private void button_OpenClientCertificateFile_Click(object sender, RoutedEventArgs e)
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
            dialog.Filter = "Fenteria Wireless Certificates|*.der";
            if (dialog.ShowDialog() == true)
            {
                string filePath = dialog.FileName;
                // The acceptance test is the same as for the CA file: the path is kept only when
                // ValidateDERcertificate returns false.
                if (!ValidateDERcertificate(filePath))
                {
                    labelClientCertificateFile.Content = System.IO.Path.GetFileName(filePath);
                    labelClientCertificateFile2.Content = labelClientCertificateFile.Content;
                    labelClientCertificateFile.ToolTip = filePath;
                    labelClientCertificateFile2.ToolTip = filePath;
                    radiusClientCertificateFileName = filePath;
                    lastOpenedFirmwareUpgradeFileLocation = radiusClientCertificateFileName.Substring(0, radiusClientCertificateFileName.LastIndexOf("\\"));
                    // This time the CA certificate and private key must already be set before the
                    // write buttons are enabled.
                    if (0 < radiusCaCertificateFileName.Length && 0 < radiusClientPrivateKeyFileName.Length)
                    {
                        if (connected)
                        {
                            buttonWriteCertificate.IsEnabled = true;
                        }
                        buttonWriteCertificate2.IsEnabled = true;
                    }
                }
                else
                {
                    MessageBox.Show("The file you selected cannot be used because it does not seem to contain a certificate.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            this.Opacity = 1.0;
        }

        /// <summary>
        /// Same flow again, for the private key that goes with the client certificate. It fills
        /// radiusClientPrivateKeyFileName.
        /// </summary>
        private void button_OpenClientPrivateKeyFile_Click(object sender, RoutedEventArgs e)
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
            // The private key list uses the same .der extension as the certificates, under a
            // different filter label.
            dialog.Filter = "Fenteria Wireless Private Keys|*.der";
            if (dialog.ShowDialog() == true)
            {
                string filePath = dialog.FileName;
                // The key check is ValidateDERprivateKey, with the same convention: a false result
                // means the file is kept.
                if (!ValidateDERprivateKey(filePath))
                {
                    labelClientPrivateKeyFile.Content = System.IO.Path.GetFileName(filePath);
                    labelClientPrivateKeyFile2.Content = labelClientPrivateKeyFile.Content;
                    labelClientPrivateKeyFile.ToolTip = filePath;
                    labelClientPrivateKeyFile2.ToolTip = filePath;
                    radiusClientPrivateKeyFileName = filePath;
                    lastOpenedFirmwareUpgradeFileLocation = radiusClientPrivateKeyFileName.Substring(0, radiusClientPrivateKeyFileName.LastIndexOf("\\"));
                    // Requires both certificate paths before the write buttons are enabled,
                    // completing the set of three.
                    if (0 < radiusCaCertificateFileName.Length && 0 < radiusClientCertificateFileName.Length)
                    {
                        if (connected)
                        {
                            buttonWriteCertificate.IsEnabled = true;
                        }
                        buttonWriteCertificate2.IsEnabled = true;
                    }
                }
                else
                {
                    MessageBox.Show("The file you selected cannot be used because it does not seem to contain a private key.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            this.Opacity = 1.0;
        }

        /// <summary>
        /// Updates the warning on the load-files tab control's second tab.
        /// </summary>
        private void tabControlLoadFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested selectors such as combo boxes. Comparing
            // OriginalSource ignores those and reacts only to this tab control's own tab changes.
            if (e.OriginalSource == tabControlLoadFiles)
            {
                // Only the tab at index 1 carries RadiusWarning2.
                if (tabControlLoadFiles.SelectedIndex == 1)
                {
                    // The warning is hidden when any of the four wireless profiles uses EAP-TLS.
                    // The non-short-circuit | evaluates all four, so wirelessTabContent must hold
                    // at least four entries.
                    if (wirelessTabContent[0].SecurityRadius == "EAP-TLS" | wirelessTabContent[1].SecurityRadius == "EAP-TLS" | wirelessTabContent[2].SecurityRadius == "EAP-TLS" | wirelessTabContent[3].SecurityRadius == "EAP-TLS")
                    {
                        RadiusWarning2.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        RadiusWarning2.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Logs every tab change on the profiles tab control. While the RADIUS certificate tab is
        /// shown, it locks the connectivity grid, the file, print, configuration and new-device
        /// commands, and the multi-device tab.
        /// </summary>
        private void tabControlProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // The same OriginalSource check keeps bubbled selection changes from nested controls
            // from running this logic.
            if (e.OriginalSource == tabControlProfiles)
            {

                MustangDevice.ReportMethodEntry();
                string temp = MustangDevice.communicationLog.Text;
                // Appends a timestamped line to the shared communication log text, such as
                // "14:03:07.042 tabControlProfiles.SelectedIndex=2". The log grows with every tab
                // change.
                MustangDevice.communicationLog.Text = temp + DateTime.Now.ToString("HH:mm:ss") + "." + DateTime.Now.Millisecond.ToString("000") + " tabControlProfiles.SelectedIndex=" + tabControlProfiles.SelectedIndex.ToString() + "\n";
                if (tabRadiusCertificate.IsSelected)
                {

                    temp = MustangDevice.communicationLog.Text;
                    MustangDevice.communicationLog.Text = temp + DateTime.Now.ToString("HH:mm:ss") + "." + DateTime.Now.Millisecond.ToString("000") + " RADIUS Certificate tab was clicked\n";
                    // The device connection controls are locked while the certificate tab is
                    // active.
                    gridDeviceConnectivityControls.IsEnabled = false;
                    // The save has to happen before the disabling below. Otherwise it would record
                    // the disabled states, and restoring would leave the toolbar locked.
                    SaveToolbarMenuStatus();
                    this.toolbarButtonConnect.IsEnabled = false;
                    this.menuItemConnect.IsEnabled = false;
                    this.toolbarButtonNewSensor.IsEnabled = false;
                    this.toolbarButtonNewAnalogClock.IsEnabled = false;
                    this.toolbarButtonNewLedClock.IsEnabled = false;
                    this.toolbarButtonNewLcdClock.IsEnabled = false;
                    this.menuItemNewSensor.IsEnabled = false;
                    this.menuItemNewAnalogClock.IsEnabled = false;
                    this.menuItemNewLcdClock.IsEnabled = false;
                    this.menuItemNewLedClock.IsEnabled = false;
                    this.toolbarButtonOpen.IsEnabled = false;
                    this.menuItemOpen.IsEnabled = false;
                    this.toolbarButtonPassword.IsEnabled = false;
                    this.menuItemPassword.IsEnabled = false;
                    this.toolbarButtonPrint.IsEnabled = false;
                    this.menuItemPrint.IsEnabled = false;
                    this.toolbarButtonReadConfiguration.IsEnabled = false;
                    this.menuItemReadConfiguration.IsEnabled = false;
                    this.toolbarButtonSave.IsEnabled = false;
                    this.menuItemSave.IsEnabled = false;
                    this.toolbarButtonSaveAs.IsEnabled = false;
                    this.menuItemSaveAs.IsEnabled = false;
                    this.toolbarButtonWriteConfiguration.IsEnabled = false;
                    this.menuItemWriteConfiguration.IsEnabled = false;
                    this.menuItemPrivilegedMode.IsEnabled = false;
                    toolbarButtonSiteSurvey.IsEnabled = false;
                    toolbarButtonTestServer.IsEnabled = false;
                    tabMultiDeviceConfiguration.IsEnabled = false;
                    // Same EAP-TLS test as on the load-files tab, driving this tab's own
                    // RadiusWarning.
                    if (wirelessTabContent[0].SecurityRadius == "EAP-TLS" | wirelessTabContent[1].SecurityRadius == "EAP-TLS" | wirelessTabContent[2].SecurityRadius == "EAP-TLS" | wirelessTabContent[3].SecurityRadius == "EAP-TLS")
                    {
                        RadiusWarning.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        RadiusWarning.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // Choosing any other tab re-enables the grid and the multi-device tab and
                    // restores the saved toolbar states. This runs on every switch between
                    // non-certificate tabs too, not only when leaving the certificate tab.
                    gridDeviceConnectivityControls.IsEnabled = true;
                    RestoreToolbarMenuStatus();
                    tabMultiDeviceConfiguration.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Copies the enabled state of each toolbar button, plus the privileged-mode menu item,
        /// into toolbarMenuStatus for RestoreToolbarMenuStatus to apply. Menu items that pair with
        /// a toolbar button are not read; only the button's state is recorded for both.
        /// </summary>
        private void SaveToolbarMenuStatus()
        {
            MustangDevice.ReportMethodEntry();
            this.toolbarMenuStatus.Connect = this.toolbarButtonConnect.IsEnabled;
            this.toolbarMenuStatus.NewSensor = this.toolbarButtonNewSensor.IsEnabled;
            this.toolbarMenuStatus.NewAnalogClock = this.toolbarButtonNewAnalogClock.IsEnabled;
            this.toolbarMenuStatus.NewLedClock = this.toolbarButtonNewLedClock.IsEnabled;
            this.toolbarMenuStatus.NewLcdClock = this.toolbarButtonNewLcdClock.IsEnabled;
            this.toolbarMenuStatus.Open = this.toolbarButtonOpen.IsEnabled;
            this.toolbarMenuStatus.Password = this.toolbarButtonPassword.IsEnabled;
            this.toolbarMenuStatus.Print = this.toolbarButtonPrint.IsEnabled;
            this.toolbarMenuStatus.Read = this.toolbarButtonReadConfiguration.IsEnabled;
            this.toolbarMenuStatus.Save = this.toolbarButtonSave.IsEnabled;
            this.toolbarMenuStatus.SaveAs = this.toolbarButtonSaveAs.IsEnabled;
            this.toolbarMenuStatus.Survey = this.toolbarButtonSiteSurvey.IsEnabled;
            this.toolbarMenuStatus.Test = this.toolbarButtonTestServer.IsEnabled;
            this.toolbarMenuStatus.Write = this.toolbarButtonWriteConfiguration.IsEnabled;
            // The privileged-mode menu item has no toolbar button, so its own state is stored
            // under Advanced.
            this.toolbarMenuStatus.Advanced = this.menuItemPrivilegedMode.IsEnabled;
        }
    }
}
