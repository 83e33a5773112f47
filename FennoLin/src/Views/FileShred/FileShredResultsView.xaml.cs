using System.Windows.Controls;

namespace FennoLin.Views.FileShred 
{
	/// <summary>
	/// Interaction logic for FileShredResultsView.xaml
	/// </summary>
	public partial class FileShredResultsView : UserControl
	{
		public FileShredResultsView()
		{
			// Loads the XAML-defined layout; all behaviour lives in bindings.
			InitializeComponent();
		}
	}
}
