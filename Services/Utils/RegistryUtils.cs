using System;
using System.Globalization;
using Microsoft.Win32;

namespace Services.Utils
{
    /// <summary>
    /// Reads FennoLin's values: the machine's under HKLM\SOFTWARE\FennoLin (InstallPath,
    /// InstallDate), the user's under HKCU\Software\FennoLin.
    /// </summary>
    public static class RegistryUtils
    {
        public const string MachineKey = @"SOFTWARE\FennoLin";
        public const string UserKey = @"Software\FennoLin";

        public static string GetFennoLinInstallPath()
        {
            return GetRegistryKeyValue<string>("InstallPath", true);
        }

        /// <summary>
        /// InstallDate is stored as yyyy-MM-dd; a missing or unreadable date counts as today.
        /// </summary>
        public static DateTime GetAppInstallDate()
        {
            DateTime installDate;
            if (DateTime.TryParseExact(GetRegistryKeyValue<string>("InstallDate", true), "yyyy-MM-dd",
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out installDate))
                return installDate;
            return DateTime.Now.Date;
        }

        /// <summary>
        /// Sets the named string value in the machine's key (localMachine) or the user's.
        /// </summary>
        public static void SetRegistryKeyValue(string name, string value, bool localMachine)
        {
            using (RegistryKey root = RegistryKey.OpenBaseKey(localMachine ? RegistryHive.LocalMachine : RegistryHive.CurrentUser, RegistryView.Registry64))
            using (RegistryKey key = root.CreateSubKey(localMachine ? MachineKey : UserKey))
                key.SetValue(name, value);
        }

        /// <summary>
        /// The named value of the machine's key (localMachine) or the user's, converted to T;
        /// default(T) when the key or value is missing or does not convert.
        /// </summary>
        public static T GetRegistryKeyValue<T>(string name, bool localMachine)
        {
            try
            {
                using (RegistryKey root = RegistryKey.OpenBaseKey(localMachine ? RegistryHive.LocalMachine : RegistryHive.CurrentUser, RegistryView.Registry64))
                using (RegistryKey key = root.OpenSubKey(localMachine ? MachineKey : UserKey, false))
                {
                    object value = key?.GetValue(name);
                    return value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
