using System.Windows.Controls;

namespace FennoLin.Views.ScanRepair
{
	/// <summary>
	/// Interaction logic for ScanView.xaml
	/// </summary>
	public partial class ScanView : UserControl
	{
		public ScanView()
		{
			// Loads the XAML-defined layout; all behaviour lives in bindings.
			InitializeComponent();
		}
	}
}
