using System.Windows;
using FennoLin.ViewModels;
using FennoLin.Utils;

namespace FennoLin.Views.ScanRepair
{
	/// <summary>
	/// Interaction logic for BeforeScanPopupView.xaml
	/// </summary>
	public partial class BeforeScanPopupView : Window
	{
		public BeforeScanPopupView()
		{
			// Loads the XAML-defined window; no data context is assigned in this code.
			InitializeComponent();
		}
	}
}
