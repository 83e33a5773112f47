/*
 * Installs the service under LocalSystem through the installers built in InitializeComponent.
 */
using System.ComponentModel;
using System.Configuration.Install;
using Microsoft.Win32;

namespace DranoTo
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }
    }
}
