using System.Windows;
using System.Windows.Input;
using FennoLin.Utils;
using FennoLin.ViewModels.AppUpdate;

namespace FennoLin.Views.AppUpdate
{
	/// <summary>
	/// Interaction logic for AppUpdateFreeVersionPopupView.xaml
	/// </summary>
	public partial class AppUpdateFreeVersionPopupView : Window
	{
		/// <summary>
		/// When true, the window keeps whatever position was set before it loaded instead of moving
		/// to the bottom-right corner.
		/// </summary>
		public bool SkipSettingWindowPosition { get; set; }

		public AppUpdateFreeVersionPopupView(AppUpdateFreeVersionPopupViewModel viewModel)
		{
			InitializeComponent();
			this.DataContext = viewModel;
		}

		private void Window_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// DragMove throws unless the left button is held down, so other buttons are ignored.
			if (e.ChangedButton == MouseButton.Left)
				this.DragMove();
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Positioning waits for Loaded because the window's size is not known before then.
			if (!SkipSettingWindowPosition)
			{
				this.SetPositionToDesktopBottomRightCorner();
			}
		}
	}
}
