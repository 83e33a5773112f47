using System.Windows;
using System.Windows.Controls;

namespace FennoLin.Views.ScanRepair
{
	/// <summary>
	/// Interaction logic for ScanOptionsGroupView.xaml
	/// </summary>
	public partial class ScanOptionsGroupView : UserControl
	{
		public ScanOptionsGroupView()
		{
			// Loads the XAML-defined layout; the view adds no behaviour in code.
			InitializeComponent();
		}
	}
}
