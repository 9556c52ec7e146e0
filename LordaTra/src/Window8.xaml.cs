using System.Windows;

namespace LordaTra
{
    /// <summary>
    /// Interaction logic for Window8.xaml: the print preview, whose printPreviewer shows the
    /// document that Window1 sets.
    /// </summary>
    public partial class Window8 : Window
    {
        public Window8()
        {
            InitializeComponent();
        }
    }
}
