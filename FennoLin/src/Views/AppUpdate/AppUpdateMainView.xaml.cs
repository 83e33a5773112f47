using System.Windows.Controls;

namespace FennoLin.Views.AppUpdate
{
    /// <summary>
    /// The update screen, on an AppUpdateMainViewModel.
    /// </summary>
    public partial class AppUpdateMainView : UserControl
    {
        public AppUpdateMainView()
        {
            InitializeComponent();
        }
    }
}
