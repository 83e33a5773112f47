/*
 * Code-behind for the advanced system report view, whose only logic marks data grid selection
 * changes as handled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using FennoLin.ViewModels;

namespace FennoLin.Views {
    /// <summary>
    /// Interaction logic for AdvancedSystemReportView.xaml
    /// </summary>
    public partial class AdvancedSystemReportView {
        public AdvancedSystemReportView() {
            InitializeComponent();
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // SelectionChanged is a bubbling routed event, so marking it handled keeps the grid's
            // selection changes from reaching handlers on ancestor elements.
            e.Handled = true;
        }
    }
}
