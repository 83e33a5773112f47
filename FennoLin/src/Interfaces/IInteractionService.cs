using System.Threading.Tasks;

namespace FennoLin.Interfaces
{
    public interface IInteractionService
    {
        /// <summary>
        /// Shows a message to the user and completes when it is closed.
        /// </summary>
        Task ShowAlertAsync(string message, string title);
    }
}
