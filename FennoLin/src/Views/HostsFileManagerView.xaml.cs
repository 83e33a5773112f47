using System.Windows;
using System.Windows.Controls;

namespace FennoLin.Views
{
    /// <summary>
    /// Interaction logic for HostsFileManagerView.xaml
    /// </summary>
    public partial class HostsFileManagerView : UserControl {
        /// <summary>
        /// Code-behind only loads the XAML for this tool page.
        /// </summary>
        public HostsFileManagerView() {
            InitializeComponent();
        }
    }
}
