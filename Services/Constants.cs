namespace Services
{
    public static class Constants
    {
        /// <summary>
        /// False while the desktop app runs a long task such as a drive shred.
        /// </summary>
        public static bool APP_IDLE = true;
    }
}
