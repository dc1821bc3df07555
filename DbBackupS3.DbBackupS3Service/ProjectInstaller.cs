/*
 * Installs the service under LocalSystem with automatic start, and starts it as soon as
 * installation commits.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace DbBackupS3.DbBackupS3Service
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        private void ProjectInstaller_Committed(object sender, InstallEventArgs e)
        {
            ServiceController service = new ServiceController(this.serviceInstaller1.ServiceName);
            service.Start();
            // Blocks the commit step until the service reports Running.
            service.WaitForStatus(ServiceControllerStatus.Running);
        }
    }
}
