using System.Windows;
using FennoLin.ViewModels;
using FennoLin.ViewModels.General;
using FennoLin.ViewModels.ScanRepair;
using FennoLin.Utils;
using FennoLin.Utils.GA;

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
