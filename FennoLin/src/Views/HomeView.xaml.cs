/*
 * Code-behind for the home view; its one handler swallows mouse-down events.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using FennoLin.ViewModels;
using System.Windows;
using FennoLin.Controls;
using FennoLin.Interfaces.ViewModels;

namespace FennoLin.Views {
    public partial class HomeView {
        private void PreventMouseDown(object sender, MouseButtonEventArgs e) {
            // Marking the event handled stops later handlers along the routed event's path from
            // running.
            e.Handled = true;
        }
        public HomeView() {
            InitializeComponent();
        }
    }
}
