using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Services.Models;
using Services.Rules;
using Services.Settings;

namespace Services.Interfaces
{
    public interface IFileScanner : IDisposable
    {
        /// <summary>
        /// Finds the junk files of the rules, the recycle bin and the browsers the settings turn on.
        /// </summary>
        Task<List<FileFix>> Scan(ScannerSettings settings, List<FileRule> rules, CancellationToken token);
    }
}
