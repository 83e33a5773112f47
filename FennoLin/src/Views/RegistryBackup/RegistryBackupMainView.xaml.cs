using System.Windows.Controls;

namespace FennoLin.Views.RegistryBackup
{
	/// <summary>
	/// Interaction logic for RegistryBackupMainView.xaml
	/// </summary>
	public partial class RegistryBackupMainView : UserControl
	{
		public RegistryBackupMainView()
		{
			// Loads the XAML-defined layout; all behaviour lives in bindings.
			InitializeComponent();
		}
	}
}
