/*
 * Code-behind for the main window. Its only handler opens the before-scan popup as a modal dialog
 * owned by this window and blocks until that popup closes.
 */
using System.Windows;
using FennoLin.Views.ScanRepair;

namespace FennoLin.Views
{
    /// <summary>
    /// The main window, on a ShellViewModel.
    /// </summary>
    public partial class ShellView : Window
    {
        public ShellView()
        {
            InitializeComponent();
        }

        private void ShowBeforeScanPopup(object sender, RoutedEventArgs e)
        {
            new BeforeScanPopupView { Owner = this }.ShowDialog();
        }
    }
}
