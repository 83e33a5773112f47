using System.Windows.Controls;

namespace FennoLin.Views
{
    /// <summary>
    /// Interaction logic for RegistryDefragmentView.xaml
    /// </summary>
    public partial class RegistryDefragmentView {
        /// <summary>
        /// Code-behind only loads the XAML.
        /// </summary>
        public RegistryDefragmentView() {
            InitializeComponent();
        }
    }
}
