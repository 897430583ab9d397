using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace RalvedorGrant.Net.Dhcp.Service
{
    /// <summary>
    /// Run by -install / -uninstall (ManagedInstallerClass.InstallHelper) to register DhcpService.
    /// </summary>
    [RunInstaller(true)]
    public class DhcpServiceInstaller : Installer
    {
        public DhcpServiceInstaller()
        {
            ServiceProcessInstaller processInstaller = new ServiceProcessInstaller();
            processInstaller.Account = ServiceAccount.LocalSystem;

            // Manual start: DhcpSettingsPage starts the service once a scope is saved and then
            // switches it to automatic.
            ServiceInstaller serviceInstaller = new ServiceInstaller();
            serviceInstaller.ServiceName = "DHCP4WHS";
            serviceInstaller.StartType = ServiceStartMode.Manual;

            Installers.Add(processInstaller);
            Installers.Add(serviceInstaller);
        }
    }
}
