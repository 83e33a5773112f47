using System.ServiceProcess;

namespace SydeFen
{
    /// <summary>
    /// Entry point run by the Service Control Manager; ServiceBase.Run blocks until the service
    /// stops.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new FennoLinUninstaller()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
