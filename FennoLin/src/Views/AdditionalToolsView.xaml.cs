/*
 * Code-behind for the additional tools view; the constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using FennoLin.ViewModels;

namespace FennoLin.Views {
    /// <summary>
    /// Interaction logic for AdditionalToolsView.xaml
    /// </summary>
    public partial class AdditionalToolsView {
        public AdditionalToolsView() {
            InitializeComponent();
        }
    }
}
