using System.Collections.Generic;
using System.IO;

namespace Services.Models
{
    /// <summary>
    /// A drive that can be shredded: its letter, its root paths, its DriveInfo and the name shown.
    /// </summary>
    public class DriveModel
    {
        public string Drive { get; set; }

        public List<string> Paths { get; set; }

        public DriveInfo DriveInfo { get; set; }

        public string DisplayName { get; set; }
    }
}
