/*
 * Chooses how the DHCP server process runs from its first argument, compared case-insensitively,
 * and ignores any later arguments. No argument starts the server in the console, and -service runs
 * it under the service control manager. -install and -uninstall register or remove the executable
 * as a service, and -deletesettings removes the stored default scope.
 */
using System;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Windows.Forms;
using RalvedorGrant.Net.Dhcp.Service;

namespace RalvedorGrant.Net.Dhcp
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            if ((args == null) || args.Length == 0)
            {
                Console.WriteLine("Starting up in normal mode");
                DhcpServer server = new DhcpServer();
                server.Listen();
                Console.WriteLine("Done");
                // Application.Run with no form keeps the process alive on a message loop after
                // Listen returns.
                Application.Run();
                return;
            }

            if (args[0].ToLower() == "-service")
            {
                ServiceBase[] ServicesToRun = new ServiceBase[] { new DhcpService() };
                ServiceBase.Run(ServicesToRun);
                return;
            }

            if (args[0].ToLower() == "-install")
            {
                string[] installArgs = new string[] { Application.ExecutablePath };
                ManagedInstallerClass.InstallHelper(installArgs);
                return;
            }

            if (args[0].ToLower() == "-uninstall")
            {
                // The /u switch makes InstallHelper uninstall instead of install.
                string[] uninstallArgs = new string[] { "/u", Application.ExecutablePath };
                ManagedInstallerClass.InstallHelper(uninstallArgs);
                return;
            }

            if (args[0].ToLower() == "-deletesettings")
            {
                DhcpScope.DeleteScope();
                Console.WriteLine("Settings Deleted");
                return;
            }

            Console.WriteLine("Invalid command line argument(s)");
        }
    }
}
