using System.Windows.Controls;

namespace FennoLin.Views.DriveShredder
{
	/// <summary>
	/// Interaction logic for DriveShredderView.xaml
	/// </summary>
	public partial class DriveShredderView : UserControl
	{
		public DriveShredderView()
		{
			// Loads the XAML-defined layout; all behaviour lives in bindings.
			InitializeComponent();
		}
	}
}
