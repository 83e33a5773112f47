namespace Services.Models
{
    /// <summary>
    /// A found error as it is offered to the user and handed to the repair.
    /// </summary>
    public class FileErrorItem
    {
        public int ErrorId { get; set; }

        public string Issue { get; set; }

        public string FileName { get; set; }

        public string FolderName { get; set; }

        public string Description { get; set; }

        public string Files { get; set; }

        public ulong TotalSize { get; set; }

        public int FileCount { get; set; }

        public bool IncludeSubFolders { get; set; }

        public bool ShouldFix { get; set; }
    }
}
