/*
 * Startup optimizer view that passes the chosen tab's header to its view model and sets the footer
 * padding by what comes back.
 */
using System.Windows;
using System.Windows.Controls;
using FennoLin.ViewModels;

namespace FennoLin.Views
{
	/// <summary>
	/// Interaction logic for StartupOptimizerView.xaml
	/// </summary>
	public partial class StartupOptimizerView : UserControl
	{
		public StartupOptimizerView()
		{
			InitializeComponent();
		}
		
		private void TabControlApps_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectionChanged also bubbles up from nested selectors, so only one TabItem added in
			// a TabControl is acted on.
			if (e.Source is TabControl && e.AddedItems.Count == 1 && e.AddedItems[0] is TabItem)
			{
				var header = (e.AddedItems[0] as TabItem).Header;
				var startupAppViewModel = (DataContext as StartupOptimizerViewModel).SetCurrentAppStartupOptimizerViewModel(header);
				// A null result leaves the footer with no padding, and any other result gives it
				// 20 on every side.
				if (startupAppViewModel == null)
				{
					tabPage.FooterPadding = new Thickness(0);	
					return;
				}
				
				tabPage.FooterPadding = new Thickness(20,20,20,20);
			}
		}
	}
}
