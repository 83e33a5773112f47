using System.Windows.Controls;

namespace FennoLin.Views.FileShred
{
	/// <summary>
	/// Interaction logic for FileShredSelectFilesView.xaml
	/// </summary>
	public partial class FileShredSelectFilesView : UserControl
	{
		public FileShredSelectFilesView()
		{
			// Loads the XAML-defined layout; all behaviour lives in bindings.
			InitializeComponent();
		}
	}
}
