/*
 * Keeps the file rules read from a JSON file in a Data folder beside the library's assembly. Load
 * replaces the list on a worker thread, and GetActiveFileRules filters it by Active.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Services.Rules
{
    /// <summary>
    /// The file rules of Data\FileRules.json, beside the library.
    /// </summary>
    public class RulesEngine : IRulesEngine
    {
        private List<FileRule> _fileRules = new List<FileRule>();

        public static string DataFile(string name)
        {
            return Path.Combine(Path.GetDirectoryName(typeof(RulesEngine).Assembly.Location), "Data", name);
        }

        public Task Load()
        {
            // Until the task completes, GetActiveFileRules sees the old list, which starts empty.
            // A missing file faults the task and leaves the old list in place.
            return Task.Run(() => { _fileRules = JsonConvert.DeserializeObject<List<FileRule>>(File.ReadAllText(DataFile("FileRules.json"))); });
        }

        public List<FileRule> GetActiveFileRules()
        {
            return _fileRules.Where(r => r.Active).ToList();
        }
    }
}
