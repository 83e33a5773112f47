using System;
using System.IO;
using System.Security.Cryptography;
using Services.Definitions;
using Services.Interfaces;
using Services.Models;

namespace Services.Utils
{
    /// <summary>
    /// Repairs file errors by shredding the files they name.
    /// </summary>
    public class FileErrorRepairUtils
    {
        private static readonly byte[] FixedPatterns = { 0x00, 0xFF, 0x55, 0xAA, 0x92, 0x49, 0x24, 0x6D, 0xB6, 0xDB };
        private readonly ILog _logger;
        private readonly UsageStatisticsUtils _liveStatistics;

        public FileErrorRepairUtils(ILog logger, UsageStatisticsUtils liveStatistics)
        {
            _logger = logger;
            _liveStatistics = liveStatistics;
        }

        /// <summary>
        /// Shreds the files matching the item's FileName in its folder (and subfolders when asked);
        /// unless keepFolders, the folders this empties, the item's own included, are removed too.
        /// A file that can't be shredded is logged and skipped.
        /// </summary>
        public void genericDeleteFile(FileErrorItem item, bool keepFolders, ShredType shredType)
        {
            if (!Directory.Exists(item.FolderName))
                return;
            var option = item.IncludeSubFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            long files = 0;
            ulong bytes = 0;
            foreach (string file in Directory.GetFiles(item.FolderName, string.IsNullOrEmpty(item.FileName) ? "*" : item.FileName, option))
            {
                try
                {
                    ulong length = (ulong)new FileInfo(file).Length;
                    ShredFile(file, shredType);
                    files++;
                    bytes += length;
                }
                catch (Exception ex)
                {
                    _logger.Error("Could not shred " + file + ": " + ex.Message);
                }
            }
            if (!keepFolders)
                RemoveEmptyFolders(item.FolderName, item.IncludeSubFolders);
            _liveStatistics?.Record("Repaired " + item.Issue, files, bytes);
        }

        /// <summary>
        /// Number of overwrite passes: 3, 7 or 35.
        /// </summary>
        public static int Passes(ShredType shredType)
        {
            return shredType == ShredType.NSA ? 35 : shredType == ShredType.RandomPass ? 7 : 3;
        }

        /// <summary>
        /// Overwrites the file in place once per pass, NoPass with fixed patterns, RandomPass with
        /// random bytes and NSA with both in turn, then renames it and deletes it.
        /// </summary>
        public static void ShredFile(string path, ShredType shredType)
        {
            File.SetAttributes(path, FileAttributes.Normal);
            using (var random = RandomNumberGenerator.Create())
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.None))
            {
                var buffer = new byte[64 * 1024];
                long length = stream.Length;
                for (int pass = 0; pass < Passes(shredType); pass++)
                {
                    bool randomPass = shredType == ShredType.RandomPass || (shredType == ShredType.NSA && pass % 2 == 1);
                    if (!randomPass)
                        for (int i = 0; i < buffer.Length; i++) buffer[i] = FixedPatterns[pass / 2 % FixedPatterns.Length];
                    stream.Position = 0;
                    for (long written = 0; written < length; written += buffer.Length)
                    {
                        if (randomPass) random.GetBytes(buffer);
                        stream.Write(buffer, 0, (int)Math.Min(buffer.Length, length - written));
                    }
                    stream.Flush(true);
                }
            }
            string renamed = Path.Combine(Path.GetDirectoryName(path), Guid.NewGuid().ToString("N"));
            File.Move(path, renamed);
            File.Delete(renamed);
        }

        private static void RemoveEmptyFolders(string folder, bool includeSubFolders)
        {
            if (includeSubFolders)
                foreach (string subFolder in Directory.GetDirectories(folder))
                    RemoveEmptyFolders(subFolder, true);
            if (Directory.GetFileSystemEntries(folder).Length == 0)
                Directory.Delete(folder);
        }
    }
}
