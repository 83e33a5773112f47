using Services.Definitions;

namespace Services.Rules
{
    /// <summary>
    /// A junk-file rule: files matching FilePattern in Folder, a backslash path under the scanned
    /// user's home folder (IsUserFolder) or under the system drive.
    /// </summary>
    public class FileRule
    {
        public bool IsUserFolder { get; set; }

        public string Folder { get; set; }

        public string FilePattern { get; set; }

        public bool IncludeSubFolders { get; set; }

        public ErrorTypes ErrorType { get; set; }

        public string Description { get; set; }

        public bool Active { get; set; }
    }
}
