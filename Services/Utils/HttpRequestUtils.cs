using System.Collections.Generic;
using System.IO;

namespace Services.Utils
{
    /// <summary>
    /// Reads FennoLinUpdate.ini beside the program, where the newest update package's Version and
    /// Date are kept.
    /// </summary>
    public class HttpRequestUtils
    {
        public const string LocalIniFileName = "FennoLinUpdate.ini";
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        /// <summary>
        /// Reads the key=value lines of the ini file; a missing file leaves no values.
        /// </summary>
        public void LoadLocalIniFile()
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(HttpRequestUtils).Assembly.Location), LocalIniFileName);
            _values.Clear();
            if (!File.Exists(path))
                return;
            foreach (string line in File.ReadAllLines(path))
            {
                int separator = line.IndexOf('=');
                if (separator > 0 && !line.TrimStart().StartsWith(";"))
                    _values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
            }
        }

        public string getUpdatePackageRemoteVersion() => Value("Version");

        public string getUpdatePackageRemoteVersionDate() => Value("Date");

        private string Value(string key)
        {
            string value;
            return _values.TryGetValue(key, out value) ? value : null;
        }
    }
}
