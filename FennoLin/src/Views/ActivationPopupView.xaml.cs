using System.Windows;
using System.Windows.Controls;

namespace FennoLin.Views {
    /// <summary>
    /// Interaction logic for ActivationPopupView.xaml
    /// </summary>
    public partial class ActivationPopupView : UserControl {
        /// <summary>
        /// Code-behind only loads the XAML.
        /// </summary>
        public ActivationPopupView() {
            InitializeComponent();
        }
    }
}
