namespace Services.Utils
{
    public static class RecycleBinUtils
    {
        /// <summary>
        /// The scanned user's recycle bin folder; set by the caller before a scan.
        /// </summary>
        public static string CURRENT_USER_RECYCLEBIN_PATH = "";
    }
}
