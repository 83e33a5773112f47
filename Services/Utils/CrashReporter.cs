using System;
using SharpRaven;
using SharpRaven.Data;

namespace Services.Utils
{
    /// <summary>
    /// Sends exceptions, with the entries of their Data, to the crash-report server named by Init.
    /// </summary>
    public static class CrashReporter
    {
        private static RavenClient _client;

        public static void Init(string dsn)
        {
            _client = new RavenClient(dsn);
        }

        /// <summary>
        /// There is no user setting that turns crash reports off, so this reports as well.
        /// </summary>
        public static void Report(Exception ex)
        {
            ReportIgnoreSettings(ex);
        }

        public static void ReportIgnoreSettings(Exception ex)
        {
            _client?.Capture(new SentryEvent(ex));
        }
    }
}
