using System.Windows.Controls;

namespace FennoLin.Views.Uninstaller
{
	/// <summary>
	/// Interaction logic for UninstallView.xaml
	/// </summary>
	public partial class UninstallView : UserControl
	{
		public UninstallView()
		{
			// Loads the XAML-defined layout; all behaviour lives in bindings.
			InitializeComponent();
		}
	}
}
