/*
 * Uploads a system report as a multipart form holding the sender's name, email and description,
 * plus the report file when it exists. The target address comes from a registry value, with a
 * built-in default used when that value is null. A non-success response is raised as an exception.
 */
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Services.Interfaces;
using Services.Utils;

namespace Services
{
    /// <summary>
    /// Posts system reports to the support server named by HKLM\SOFTWARE\FennoLin SupportServerUrl.
    /// </summary>
    public class AdvancedSystemReportService : IAdvancedSystemReportService
    {
        private const string DefaultSupportServerUrl = "https://fennolin.com/api/system-report";

        public async Task SendReportAsync(string name, string email, string description, string reportFilePath, CancellationToken token)
        {
            string url = RegistryUtils.GetRegistryKeyValue<string>("SupportServerUrl", true) ?? DefaultSupportServerUrl;
            using (var client = new HttpClient())
            using (var form = new MultipartFormDataContent())
            {
                form.Add(new StringContent(name), "name");
                form.Add(new StringContent(email), "email");
                form.Add(new StringContent(description), "description");
                if (File.Exists(reportFilePath))
                    form.Add(new ByteArrayContent(File.ReadAllBytes(reportFilePath)), "report", Path.GetFileName(reportFilePath));
                using (HttpResponseMessage response = await client.PostAsync(url, form, token))
                    response.EnsureSuccessStatusCode();
            }
        }
    }
}
