using System.Collections.Generic;
using System.Threading.Tasks;

namespace Services.Rules
{
    public interface IRulesEngine
    {
        /// <summary>
        /// Reads the rules from the rules data file.
        /// </summary>
        Task Load();

        List<FileRule> GetActiveFileRules();
    }
}
