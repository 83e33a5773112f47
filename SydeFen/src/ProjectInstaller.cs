/*
 * Installs the service under the LocalSystem account and, once installation finishes, starts it
 * through a ServiceController found by the configured service name.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using Microsoft.Win32;

namespace SydeFen
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : System.Configuration.Install.Installer
    {
        public ProjectInstaller()
        {
			InitializeComponent();
						
		}
        private void ProjectInstaller_AfterInstall(object sender, InstallEventArgs e)
		{
            using (ServiceController controller = new ServiceController(this.serviceInstaller2.ServiceName))
            {
                controller.Start();
            }
		}
    }
}
