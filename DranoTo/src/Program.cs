using System.ServiceProcess;

namespace DranoTo
{
    /// <summary>
    /// Service host entry point; ServiceBase.Run blocks until the service control manager stops the
    /// service.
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
                new FennoLinSmartScan()
            };
            // Must be started by the service control manager, not run as a console program.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
