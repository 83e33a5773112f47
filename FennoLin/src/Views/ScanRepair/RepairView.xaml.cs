/*
 * Code-behind for a repair view that collapses each expandable group box as it loads.
 */
using System.Windows;
using System.Windows.Controls;
using FennoLin.Controls;

namespace FennoLin.Views.ScanRepair
{
	/// <summary>
	/// Interaction logic for RepairView.xaml
	/// </summary>
	public partial class RepairView : UserControl
	{
		public RepairView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// A sender that is not an ExpandableGroupBox makes the cast null and throws.
		/// </summary>
		private void ExpandableGroupBox_Loaded(object sender, RoutedEventArgs e)
		{
			(sender as ExpandableGroupBox).IsExpanded = false;
		}
	}
}
