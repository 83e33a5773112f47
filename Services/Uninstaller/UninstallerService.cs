/*
 * Lists installed programs from the machine-wide Uninstall registry keys. For a program taken from
 * that list, it collects the folders the program may have left behind and scans each one for
 * files. ScanUninstalledApp uses only the name, publisher and install location of the model, and
 * hands each folder to GenericFileScanUtils.ScanFolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Services.Definitions;
using Services.Model.Uninstaller;
using Services.Models;
using Services.Utils;

namespace Services.Uninstaller
{
    /// <summary>
    /// Lists the installed programs and finds what a removed one left behind.
    /// </summary>
    public class UninstallerService
    {
        private static readonly string[] UninstallKeys =
        {
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall"
        };

        /// <summary>
        /// The entries of the 64- and 32-bit Uninstall keys that have a display name.
        /// </summary>
        public List<InstalledAppModel> GetInstalledApps()
        {
            var apps = new List<InstalledAppModel>();
            // Forcing the 64-bit view stops a 32-bit process from having the first key redirected
            // to the second, which would list those programs twice.
            using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                foreach (string uninstallKeyPath in UninstallKeys)
                {
                    using (RegistryKey uninstallKey = hklm.OpenSubKey(uninstallKeyPath, false))
                    {
                        if (uninstallKey == null)
                            continue;
                        foreach (string entryName in uninstallKey.GetSubKeyNames())
                        {
                            using (RegistryKey entry = uninstallKey.OpenSubKey(entryName, false))
                            {
                                // An entry that cannot be opened, or whose DisplayName is absent,
                                // blank or not a string, is left out.
                                string name = entry?.GetValue("DisplayName") as string;
                                if (string.IsNullOrWhiteSpace(name))
                                    continue;
                                // RegistryKey holds the path relative to HKLM. EstimatedSize is
                                // kept in kilobytes, so 2048 becomes 2097152 bytes, and a missing
                                // value gives 0.
                                apps.Add(new InstalledAppModel
                                {
                                    RegistryKey = uninstallKeyPath + "\\" + entryName,
                                    Name = name,
                                    Version = entry.GetValue("DisplayVersion") as string,
                                    Publisher = entry.GetValue("Publisher") as string,
                                    InstallLocation = entry.GetValue("InstallLocation") as string,
                                    Size = Convert.ToInt64(entry.GetValue("EstimatedSize") ?? 0) * 1024
                                });
                            }
                        }
                    }
                }
            }
            return apps;
        }

        /// <summary>
        /// The removed program's folders that still hold files: its install folder, and the
        /// folders named after it (directly or under its publisher's folder) in the user's and the
        /// machine's application data.
        /// </summary>
        public List<FileFix> ScanUninstalledApp(InstalledAppModel app)
        {
            var folders = new List<string>();
            if (!string.IsNullOrWhiteSpace(app.InstallLocation))
                folders.Add(app.InstallLocation);

            // An unusable name skips all the data folders, leaving only the install location to
            // scan.
            if (IsFolderName(app.Name))
            {
                foreach (var dataFolder in new[] { Environment.SpecialFolder.ApplicationData, Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolder.CommonApplicationData })
                {
                    string root = Environment.GetFolderPath(dataFolder);
                    // A special folder that gives no path on this system is skipped.
                    if (string.IsNullOrEmpty(root))
                        continue;
                    // For example, with name Foo and publisher Acme under the roaming folder, this
                    // adds Roaming\Foo and then Roaming\Acme\Foo.
                    folders.Add(Path.Combine(root, app.Name));
                    if (IsFolderName(app.Publisher))
                        folders.Add(Path.Combine(root, app.Publisher, app.Name));
                }
            }

            // Trailing slashes are trimmed before Distinct, which ignores case, so C:\App\ and
            // c:\app are scanned once. Folders whose scan gives null are dropped.
            return folders.Select(f => f.TrimEnd('\\', '/')).Distinct(StringComparer.OrdinalIgnoreCase)
                .Select(f => GenericFileScanUtils.ScanFolder(f, "*", true, ErrorTypes.ApplicationFiles, "Leftover files of " + app.Name))
                .Where(f => f != null).ToList();
        }

        private static bool IsFolderName(string name)
        {
            // Rejects blank names, names holding a character that is invalid in file names, and
            // names made only of dots, such as ".." that would point at the data folder's parent.
            return !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name.Trim('.').Length > 0;
        }
    }
}
