// Stand-in for the SharpRaven crash-report client: its server can't be had, so each captured event
// (exception type, message and Data entries) is appended to crash-reports.log beside the program.
using System;
using System.Collections;
using System.IO;
using System.Text;
using SharpRaven.Data;

namespace SharpRaven
{
    public class RavenClient
    {
        private static readonly object FileLock = new object();

        public RavenClient(string dsn)
        {
        }

        public string Capture(SentryEvent @event)
        {
            var ex = @event.Exception;
            var line = new StringBuilder(DateTime.Now.ToString("o"))
                .Append(' ').Append(ex.GetType().FullName).Append(": ").Append(ex.Message);
            foreach (DictionaryEntry entry in ex.Data)
                line.Append(" [").Append(entry.Key).Append('=').Append(entry.Value).Append(']');
            lock (FileLock)
                File.AppendAllText(Path.Combine(Path.GetDirectoryName(typeof(RavenClient).Assembly.Location), "crash-reports.log"), line + Environment.NewLine);
            return Guid.NewGuid().ToString("N");
        }
    }
}

namespace SharpRaven.Data
{
    public class SentryEvent
    {
        public SentryEvent(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
