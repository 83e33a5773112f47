using System.Windows.Controls;
using Microsoft.Win32;

namespace FennoLin.Views.Tuneup
{
	/// <summary>
	/// Interaction logic for TuneupView.xaml
	/// </summary>
	public partial class TuneupView : UserControl
	{
		public TuneupView()
		{
			// Loads the XAML-defined layout; the view adds no behaviour in code.
			InitializeComponent();
		}
	}
}
