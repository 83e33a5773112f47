using Prism.Interactivity.InteractionRequest;

namespace FennoLin.Interactions
{
    /// <summary>
    /// Opens the send-report dialog for the report file at ReportFilePath.
    /// </summary>
    public class SendSystemReportNotification : Notification
    {
        public string ReportFilePath { get; set; }
    }
}
