/*
 * Code-behind for the send system report view; it only loads its XAML.
 */
using System.Windows.Controls;
using FennoLin.ViewModels;

namespace FennoLin.Views {
    public partial class SendSystemReportView {
        public SendSystemReportView() {
            InitializeComponent();
        }
    }
}
