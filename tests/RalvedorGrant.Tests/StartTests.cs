/*
 * Exercises the program's start paths. Console mode runs as a separate mono process, and the
 * service's OnStart is called by reflection. installutil is run on the built assembly, and
 * command-line arguments go through the entry point in this process with Console.Out captured. The
 * service and argument tests share the stored settings with other tests, so each sets up its own
 * scope state first.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using RalvedorGrant.Net.Dhcp;
using RalvedorGrant.Net.Dhcp.Service;
using Xunit;
using static RalvedorGrant.Tests.TestData;

namespace RalvedorGrant.Tests
{
    /// <summary>
    /// Program's starts: console mode, service, install and the settings commands.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Path of the assembly that holds DhcpServer; the same file is started as a program and
        /// handed to installutil.
        /// </summary>
        static readonly string Exe = typeof(DhcpServer).Assembly.Location;

        /// <summary>
        /// Swaps Console.Out for a StringWriter and passes args as the single argument of the entry
        /// point. Console.Out is restored in finally even if Main throws, and the captured text is
        /// returned.
        /// </summary>
        static string RunMain(params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                typeof(DhcpServer).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void ConsoleModeWithoutScopePrintsItsTwoLinesAndIdles()
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Exe + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.WorkingDirectory = Path.GetTempPath();
            // Points Mono's registry at a new GUID-named directory, so the process finds no stored
            // scope.
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            using (Process process = Process.Start(start))
            {
                try
                {
                    Assert.Equal("Starting up in normal mode", process.StandardOutput.ReadLine());
                    Assert.Equal("Done", process.StandardOutput.ReadLine());
                    // After its two lines the process must still be running two seconds later;
                    // Kill in finally ends it whether or not the asserts pass.
                    Assert.False(process.WaitForExit(2000));
                }
                finally
                {
                    process.Kill();
                }
            }
        }

        [Fact]
        public void ServiceStartReturnsAtOnceAndStopsItselfWithoutScope()
        {
            // Deleting the scope leaves the service with nothing to serve.
            DhcpScope.DeleteScope();
            DhcpService service = new DhcpService();
            // OnStart is not public, so it is found and invoked by reflection.
            MethodInfo onStart = typeof(DhcpService).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic);

            Stopwatch watch = Stopwatch.StartNew();
            onStart.Invoke(service, new object[] { new string[0] });
            // OnStart must return in under two seconds.
            Assert.True(watch.Elapsed.TotalSeconds < 2);

            // Stop runs OnStop, which stops the server's listening.
            DhcpServer server = (DhcpServer)typeof(DhcpService).GetField("server", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(service);
            FieldInfo keepListening = typeof(DhcpServer).GetField("keepListening", BindingFlags.Instance | BindingFlags.NonPublic);
            // Polls the server's private keepListening flag every 100 ms, for up to ten seconds
            // from the start. The flag must end up false, and no sooner than 2.5 seconds after
            // OnStart began.
            while ((bool)keepListening.GetValue(server) && watch.Elapsed.TotalSeconds < 10)
                Thread.Sleep(100);
            Assert.False((bool)keepListening.GetValue(server));
            Assert.True(watch.Elapsed.TotalSeconds >= 2.5);
        }

        [Fact]
        public void InstallUtilRunsTheInstallerOfTheServiceItStarts()
        {
            // Runs installutil from a fixed Mono path in the assembly's own directory. It must
            // exit with 0 and print OnCommitted.
            ProcessStartInfo start = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe " + Path.GetFileName(Exe));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.WorkingDirectory = Path.GetDirectoryName(Exe);
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                Assert.Contains("OnCommitted", output);
            }

            // Single requires exactly one type marked with RunInstallerAttribute; that installer's
            // service name must equal DhcpService's, and its start mode must be Manual.
            Type installerType = typeof(DhcpService).Assembly.GetTypes().Single(t =>
                t.GetCustomAttributes(typeof(System.ComponentModel.RunInstallerAttribute), false).Length > 0);
            System.Configuration.Install.Installer installer = (System.Configuration.Install.Installer)Activator.CreateInstance(installerType);
            ServiceInstaller serviceInstaller = installer.Installers.OfType<ServiceInstaller>().Single();
            Assert.Equal(new DhcpService().ServiceName, serviceInstaller.ServiceName);
            Assert.Equal(ServiceStartMode.Manual, serviceInstaller.StartType);
            Assert.Single(installer.Installers.OfType<ServiceProcessInstaller>());
        }

        [Fact]
        public void DeleteSettingsWipesTheRegistryAndOtherArgumentsAreRefused()
        {
            SaveScope();
            // Creates a sibling key under the same vendor key, which -DeleteSettings must leave in
            // place.
            Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Example Vendor\Other").Close();

            // Trim drops the line break WriteLine adds. An unknown argument is refused and must
            // leave the scope stored.
            Assert.Equal("Invalid command line argument(s)", RunMain("-bogus").Trim());
            Assert.True(DhcpScope.ScopeExists());
            Assert.Equal("Settings Deleted", RunMain("-DeleteSettings").Trim());
            Assert.False(DhcpScope.ScopeExists());
            Assert.Null(DhcpScope.LoadScope());
            Assert.NotNull(Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Example Vendor\Other"));
        }
    }
}
