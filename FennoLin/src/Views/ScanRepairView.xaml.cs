using System.Windows;
using System.Windows.Controls;
using FennoLin.ViewModels;

namespace FennoLin.Views {
    /// <summary>
    /// Interaction logic for ScanRepairView.xaml
    /// </summary>
    public partial class ScanRepairView {
        /// <summary>
        /// The Scan step starts a scan and the Detect step selects the error tab. The view model is
        /// assumed present; a null DataContext throws.
        /// </summary>
        private void StepControl_ItemClick(object sender, int itemIndex) {
            if (itemIndex == (int) RepairStep.Scan) {
                var vm = this.DataContext as ScanRepairViewModel;
                if (vm.IsStepsTabEnabled && vm.StartScanningCommand.CanExecute(null))
                    vm.StartScanningCommand.Execute(null);
            }

            if (itemIndex == (int) RepairStep.Detect) {
                var vm = this.DataContext as ScanRepairViewModel;
                if (vm.IsDetectTabEnabled && vm.SelectMainUIErrorTab.CanExecute(null))
                    vm.SelectMainUIErrorTab.Execute(null);
            }
        }
        public ScanRepairView() {
            InitializeComponent();
        }
    }
}
