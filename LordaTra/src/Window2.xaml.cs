using System.Windows;

namespace LordaTra
{
    /// <summary>
    /// Interaction logic for Window2.xaml: sets the password that configuration files and
    /// device writes use.
    /// </summary>
    public partial class Window2 : Window
    {
        public Window2()
        {
            InitializeComponent();
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            Password.SetCurrentPassword(passwordBox.Password);
            // Setting DialogResult closes the window; it only works when the window was opened
            // with ShowDialog.
            DialogResult = true;
        }
    }
}
