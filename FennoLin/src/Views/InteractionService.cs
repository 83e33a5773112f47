using System.Threading.Tasks;
using System.Windows;
using FennoLin.Interfaces;

namespace FennoLin.Views
{
    /// <summary>
    /// Shows alerts in the app's message dialog, on the UI thread.
    /// </summary>
    public class InteractionService : IInteractionService
    {
        public Task ShowAlertAsync(string message, string title)
        {
            return Application.Current.Dispatcher.InvokeAsync(() =>
                FennolinMessageBox.ShowDialog(title, message, "", FennoLinMessageBoxType.OK, "OK", false, false, "", null,
                    400, 200, TextAlignment.Center, "", null)).Task;
        }
    }
}
