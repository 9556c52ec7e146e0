using System.Windows;

namespace LordaTra
{
    /// <summary>
    /// Interaction logic for Window7.xaml: asks for the customer order number, which the Factory
    /// Configuration window reads from textBoxNumber when the dialog returns true.
    /// </summary>
    public partial class Window7 : Window
    {
        public Window7()
        {
            InitializeComponent();
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window; it only works when the window was opened
            // with ShowDialog.
            DialogResult = true;
        }
    }
}
