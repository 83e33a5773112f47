using FennoLin.ViewModels;

namespace FennoLin.Views
{
    /// <summary>
    /// Interaction logic for ProcessManagerView.xaml
    /// </summary>
    public partial class ProcessManagerView {
        /// <summary>
        /// Code-behind only loads the XAML.
        /// </summary>
        public ProcessManagerView()
        {
            InitializeComponent();
        }
    }
}
