using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Services.Definitions;
using Services.Models;

namespace Services.Utils
{
    /// <summary>
    /// What the scanners share: the scanned user's home folder and the scan of one folder.
    /// </summary>
    public static class GenericFileScanUtils
    {
        /// <summary>
        /// Home folder of the user being scanned; set by the caller before a scan.
        /// </summary>
        public static string CURRENT_USER = "";

        /// <summary>
        /// Root of the drive Windows is on ("C:\"); empty where there is no system folder (Mono).
        /// </summary>
        public static string SystemDrive
        {
            get
            {
                string systemFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
                return systemFolder.Length > 0 ? Path.GetPathRoot(systemFolder) : "";
            }
        }

        /// <summary>
        /// A folder given with backslashes (as in the data files) under root.
        /// </summary>
        public static string CombinePath(string root, string relativeFolder)
        {
            return relativeFolder.Split('\\').Where(p => p.Length > 0).Aggregate(root, Path.Combine);
        }

        /// <summary>
        /// The files matching pattern in folder (and its subfolders) as one FileFix; null when the
        /// folder does not exist or nothing matches.
        /// </summary>
        public static FileFix ScanFolder(string folder, string pattern, bool includeSubFolders, ErrorTypes errorType, string description)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return null;
            var files = FilesOf(folder, pattern, includeSubFolders).ToArray();
            if (files.Length == 0)
                return null;
            return new FileFix
            {
                ErrorType = errorType,
                FileName = pattern,
                FolderName = folder,
                ErrDescription = description,
                nFilesNumber = (uint)files.Length,
                nFileSize = (ulong)files.Sum(f => f.Length),
                IncludeSubFolders = includeSubFolders
            };
        }

        /// <summary>
        /// The files matching pattern in folder (and its subfolders), skipping the folders that
        /// can't be read.
        /// </summary>
        public static IEnumerable<FileInfo> FilesOf(string folder, string pattern, bool includeSubFolders)
        {
            FileInfo[] files;
            string[] folders;
            try
            {
                files = new DirectoryInfo(folder).GetFiles(pattern);
                folders = includeSubFolders ? Directory.GetDirectories(folder) : new string[0];
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                yield break;
            }
            foreach (FileInfo file in files)
                yield return file;
            foreach (FileInfo file in folders.SelectMany(f => FilesOf(f, pattern, true)))
                yield return file;
        }
    }
}
