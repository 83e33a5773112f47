using System.Windows.Controls;

namespace FennoLin.Views.Tuneup
{
	/// <summary>
	/// Interaction logic for TuneupGroupView.xaml
	/// </summary>
	public partial class TuneupGroupView : UserControl
	{
		public TuneupGroupView()
		{
			// Loads the XAML-defined layout; all behaviour lives in bindings.
			InitializeComponent();
		}
	}
}
