using Services.Definitions;

namespace Services.Models
{
    /// <summary>
    /// Files found by a scan: those matching FileName in FolderName (and its subfolders when
    /// IncludeSubFolders), nFilesNumber of them with nFileSize bytes in all.
    /// </summary>
    public class FileFix
    {
        public ErrorTypes ErrorType { get; set; }

        public string FileName { get; set; }

        public string FolderName { get; set; }

        public string ErrDescription { get; set; }

        public uint nFilesNumber { get; set; }

        public ulong nFileSize { get; set; }

        public bool IncludeSubFolders { get; set; }
    }
}
