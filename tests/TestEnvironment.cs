using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FennoLin.Tests
{
    /// <summary>
    /// A registry of the tests' own (Mono keeps it under MONO_REGISTRY_PATH, read once, so this runs
    /// before any test touches it), temporary folders, and the updater stand-in.
    /// </summary>
    internal static class TestEnvironment
    {
        public const string UserSid = "S-1-5-21-1000-1001";

        static TestEnvironment()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", NewFolder());
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "fennolin-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string NewFile(string folder, string relativePath, int size)
        {
            string path = Path.Combine(folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[size]);
            return path;
        }

        public static RegistryKey Machine => Registry.LocalMachine;

        /// <summary>
        /// The logged-on user's hive: Volatile Environment with a home folder, and the FennoLin
        /// settings key, emptied.
        /// </summary>
        public static RegistryKey SeedUser(string home)
        {
            Registry.Users.DeleteSubKeyTree(UserSid, false);
            using (var environment = Registry.Users.CreateSubKey(UserSid + @"\Volatile Environment"))
            {
                environment.SetValue("USERDOMAIN", "TEST");
                environment.SetValue("USERNAME", "alice");
                environment.SetValue("HOMEDRIVE", "");
                environment.SetValue("HOMEPATH", home);
                environment.SetValue("USERPROFILE", home);
            }
            return Registry.Users.CreateSubKey(UserSid + @"\Software\FennoLin");
        }

        /// <summary>
        /// Installs the updater stand-in in a new folder and points the install path at it; the
        /// returned file is where it records its calls.
        /// </summary>
        public static string InstallUpdater(DateTime installDate)
        {
            string folder = NewFolder();
            string updater = Path.Combine(folder, "FennoLinUpdater.exe");
            File.Copy(Path.Combine(RepositoryRoot, "stubs", "FennoLin", "FennoLinUpdater.exe"), updater);
            System.Diagnostics.Process.Start("chmod", "+x " + updater).WaitForExit();
            using (var key = Machine.CreateSubKey(@"SOFTWARE\FennoLin"))
            {
                key.SetValue("InstallPath", folder);
                key.SetValue("InstallDate", installDate.ToString("yyyy-MM-dd"));
            }
            return Path.Combine(folder, "updater-calls.log");
        }

        public static string RepositoryRoot
        {
            get
            {
                var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(folder.FullName, "FennoLin.sln")))
                    folder = folder.Parent;
                return folder.FullName;
            }
        }

        /// <summary>
        /// Waits up to the given time for the condition.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, TimeSpan timeout)
        {
            DateTime end = DateTime.Now + timeout;
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                System.Threading.Thread.Sleep(200);
            }
            return true;
        }
    }
}
