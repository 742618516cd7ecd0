using System.Windows.Navigation;

namespace TORTENOR
{
    /// <summary>
    /// The login window. The login pages sit directly in it, so a page can reach it as its Parent.
    /// </summary>
    public partial class MainWindow : NavigationWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
