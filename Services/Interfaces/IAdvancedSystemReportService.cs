using System.Threading;
using System.Threading.Tasks;

namespace Services.Interfaces
{
    public interface IAdvancedSystemReportService
    {
        /// <summary>
        /// Sends the report and its file to the support server; throws when it is not received.
        /// </summary>
        Task SendReportAsync(string name, string email, string description, string reportFilePath, CancellationToken token);
    }
}
