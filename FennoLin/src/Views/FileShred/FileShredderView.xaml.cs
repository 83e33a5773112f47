using System.Windows.Controls;

namespace FennoLin.Views.FileShred
{
	/// <summary>
	/// Interaction logic for FileShredderView.xaml
	/// </summary>
	public partial class FileShredderView : UserControl
	{
		public FileShredderView()
		{
			// Loads the XAML-defined layout; the view has no code-behind logic.
			InitializeComponent();
		}
	}
}
