using System.Windows;
using System.Windows.Controls;
using FennoLin.ViewModels;

namespace FennoLin.Views {
    /// <summary>
    /// Interaction logic for ContactView.xaml
    /// </summary>
    public partial class ContactView {
        /// <summary>
        /// Code-behind only loads the XAML.
        /// </summary>
        public ContactView() {
            InitializeComponent();
        }
    }
}
