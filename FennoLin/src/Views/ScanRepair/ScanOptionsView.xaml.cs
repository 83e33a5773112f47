using System.Windows.Controls;

namespace FennoLin.Views.ScanRepair
{
	/// <summary>
	/// Interaction logic for ScanOptionsView.xaml
	/// </summary>
	public partial class ScanOptionsView : UserControl
	{
		public ScanOptionsView()
		{
			// Loads the XAML-defined layout; all behaviour lives in bindings.
			InitializeComponent();
		}
	}
}
