using System;

namespace Services.Model.Uninstaller
{
    /// <summary>
    /// A program listed under an Uninstall key. Two listings are the same program when they come
    /// from the same Uninstall entry with the same display name.
    /// </summary>
    public class InstalledAppModel : IEquatable<InstalledAppModel>
    {
        /// <summary>
        /// The Uninstall entry's key path.
        /// </summary>
        public string RegistryKey { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }

        public string Publisher { get; set; }

        public string InstallLocation { get; set; }

        /// <summary>
        /// Estimated size in bytes.
        /// </summary>
        public long Size { get; set; }

        public bool Equals(InstalledAppModel other)
        {
            return other != null
                   && string.Equals(RegistryKey, other.RegistryKey, StringComparison.OrdinalIgnoreCase)
                   && Name == other.Name;
        }

        public override bool Equals(object obj) => Equals(obj as InstalledAppModel);

        public override int GetHashCode() => (RegistryKey ?? "").ToLowerInvariant().GetHashCode() ^ (Name ?? "").GetHashCode();
    }
}
