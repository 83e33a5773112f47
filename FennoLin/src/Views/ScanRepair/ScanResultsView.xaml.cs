/*
 * Code-behind for a scan results view that scrolls by the raw wheel delta and starts each
 * expandable group collapsed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FennoLin.Controls;

namespace FennoLin.Views.ScanRepair
{
	/// <summary>
	/// Interaction logic for ScanResultsView.xaml
	/// </summary>
	public partial class ScanResultsView : UserControl
	{
		public ScanResultsView()
		{
			InitializeComponent();
		}

		private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			var scrollViewer = (ScrollViewer)sender;

			// Delta is positive when the wheel turns away from the user, so one notch of 120 moves
			// the content up 120 units.
			scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
			// Marking the tunneling event handled keeps the bubbling wheel event from scrolling a
			// second time.
			e.Handled = true;
		}

		private void ExpandableGroupBox_Loaded(object sender, RoutedEventArgs e)
		{
			(sender as ExpandableGroupBox).IsExpanded = false;
		}
	}
}
