using System.Windows.Controls;

namespace FennoLin.Views.FileShred 
{
	/// <summary>
	/// Interaction logic for FileShredProgressView.xaml
	/// </summary>
	public partial class FileShredProgressView : UserControl
	{
		public FileShredProgressView()
		{
			// Loads the XAML-defined layout; all behaviour lives in bindings.
			InitializeComponent();
		}
	}
}
