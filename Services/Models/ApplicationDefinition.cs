using System.Collections.Generic;

namespace Services.Models
{
    /// <summary>
    /// A known application: its folder under the user's home folder and the junk files in it, all
    /// given as backslash paths.
    /// </summary>
    public class ApplicationDefinition
    {
        public string Name { get; set; }

        public string Folder { get; set; }

        public List<ApplicationJunk> Junk { get; set; }
    }

    public class ApplicationJunk
    {
        public string Folder { get; set; }

        public string FilePattern { get; set; }

        public bool IncludeSubFolders { get; set; }
    }
}
