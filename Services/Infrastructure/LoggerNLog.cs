/*
 * Wraps one shared NLog logger behind ILog, so every LoggerNLog instance writes through the same
 * targets. The static constructor installs a console-only configuration, and ConfigLogger later
 * replaces it with console plus the given file.
 */
using NLog;
using NLog.Config;
using NLog.Targets;
using Services.Interfaces;

namespace Services.Infrastructure
{
    /// <summary>
    /// ILog on NLog: writes to the console until ConfigLogger adds a log file.
    /// </summary>
    public class LoggerNLog : ILog
    {
        private static readonly Logger Logger = LogManager.GetLogger("FennoLin");

        static LoggerNLog()
        {
            Configure(null);
        }

        public void Info(string message) => Logger.Info(message);

        public void Warn(string message) => Logger.Warn(message);

        public void Error(string message) => Logger.Error(message);

        public void ConfigLogger(string fileName) => Configure(fileName);

        private static void Configure(string fileName)
        {
            var config = new LoggingConfiguration();
            config.AddRuleForAllLevels(new ConsoleTarget("console"));
            if (fileName != null)
                config.AddRuleForAllLevels(new FileTarget("file") { FileName = fileName });
            // Assigning Configuration replaces all earlier rules rather than adding to them, so a
            // second ConfigLogger call drops the first file.
            LogManager.Configuration = config;
        }
    }
}
