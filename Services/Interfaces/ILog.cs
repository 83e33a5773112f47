namespace Services.Interfaces
{
    /// <summary>
    /// The application log shared by the services and the desktop app.
    /// </summary>
    public interface ILog
    {
        void Info(string message);

        void Warn(string message);

        void Error(string message);

        /// <summary>
        /// Sends the log to the given file as well.
        /// </summary>
        void ConfigLogger(string fileName);
    }
}
