using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using QUADARIO.EikonDM;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Controller.PackageInstaller;
using QUADARIO.EikonDM.Controller.PackageInstaller.FreshInstallation;
using QUADARIO.EikonDM.Factory;
using Xunit;

namespace EikonDM.Tests.FreshInstall
{
    public class FreshInstallTests
    {
        private static void Run(string file, string args, string folder = ".")
        {
            using (var process = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = folder }))
            {
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Builds a product package (a 7-Zip .eik named by a DirectWorkflow.xml: its InstallWorkflow.xml,
        /// the setup cache with properties and registration files, the root files and the Bin folder
        /// the installer moves), then makes the program's start for an INSTALL of it: registrations,
        /// command line, product state.
        /// </summary>
        private static void StartInstall(string root, params string[] args)
        {
            string package = Path.Combine(root, "package", "core");
            foreach (string folder in new[] { Path.Combine("Setup", "Registration"), "ConfigMachine", "Root.EXE", "Root.XML", Path.Combine("Files", "Bin") })
                Directory.CreateDirectory(Path.Combine(package, folder));
            File.WriteAllText(Path.Combine(package, "Files", "Bin", "Eikon.xml"), "<Product><Name>Desk</Name><Version><Desktop /></Version></Product>");
            File.WriteAllText(Path.Combine(package, "InstallWorkflow.xml"),
                "<install PackageType=\"Product\" PackageVersion=\"4.0.5\" ExcelTarget=\"x86\" PackageName=\"Desk\" StringID=\"DESK\" />");
            string component = "";
            foreach (var name in new[] { "FriendlyVersionName", "ProductVersion", "ProductCode", "StringID", "ProductName", "HelpLink", "URLInfoAbout", "Publisher", "Comments", "Contact", "UninstallString" })
                component += "<" + name + ">" + (name == "ProductVersion" ? "4.0.5" : "Desk") + "</" + name + ">";
            File.WriteAllText(Path.Combine(package, "Setup", "DeskPropertiesDefault.xml"), "<Properties><Component name=\"DESKTOP\">" + component + "</Component></Properties>");
            foreach (var reg in new[] { "Eikon_Registration_PerUser_full.reg", "Eikon_CommonOffice_ActiveSetup_full.reg", "Eikon_ControlPanelDeclaration_full.reg" })
                File.WriteAllText(Path.Combine(package, "Setup", "Registration", reg), "Windows Registry Editor Version 5.00\r\n");
            File.WriteAllText(Path.Combine(package, "Root.EXE", "Eikon.exe"), "launcher");
            File.WriteAllText(Path.Combine(package, "Root.EXE", "Eikon.exe.xml"), "<Eikon />");
            Run("7z", "a ../core.eik .", package);
            string workflow = Path.Combine(root, "package", "DirectWorkflow.xml");
            File.WriteAllText(workflow, "<install><run filename=\"core.eik\" /></install>");

            NewEikonDmCode.Initialize();
            Parameters.Instance.Build(new[] { "_execute=INSTALL", "_silentMode=1", "_forceInstall=1", "_installWorkflow=" + workflow }.Concat(args).ToArray());
            ObjectProvider.GetInstance<IProductManager>().UpdateProducts();
        }

        /// <summary>The machine as it was: the data home, no 7z beside the exe, the product state re-read.</summary>
        private static void CleanUp(string root, string sevenZip, string oldDataHome)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
            File.Delete(sevenZip);
            NewEikonDmCode.Initialize();
            ObjectProvider.GetInstance<IProductManager>().UpdateProducts();
            Directory.Delete(root, true);
        }

        /// <summary>
        /// As root the program picks the per-machine installer without MSI. Its data root is
        /// CommonApplicationData (fixed at /usr/share under Mono, where the default log folder of
        /// other runs stands too), its install root INSTALLDIR. The .eik packages are 7-Zip archives that the program extracts
        /// with the 7z.exe beside it (here the system's 7z, from p7zip-full).
        /// </summary>
        [Fact]
        public void Install_FreshWithoutMsi_ExtractsAndPlacesThePackageUntilTheDataFolderAcl()
        {
            string root = Path.Combine(Path.GetTempPath(), "fresh-" + Path.GetRandomFileName());
            const string machineData = "/usr/share/Minerex Calleria/Eikon Data";
            string sevenZip = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");
            string oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            var before = Directory.Exists(machineData) ? Directory.GetFileSystemEntries(machineData) : new string[0];
            try
            {
                Run("ln", "-sf /usr/bin/7z \"" + sevenZip + "\"");
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "user"));

                StartInstall(root, "INSTALLDIR=" + Path.Combine(root, "Programs", "Eikon"), "USERCONFIGFOLDER=" + Path.Combine(root, "config"), "_logFilePath=" + Path.Combine(root, "logs"));

                // Step 10, SetEikonDataFolderPermissionTask, sets an ACL, which Mono does not
                // support: the run fails there (-125) and cleans up the half-made install.
                Assert.Equal(-125, EikonDM.Tests.Controllers.InstallTests.ExecuteInstall());
                var info = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                Assert.Equal(10, info.CurrentStep);
                Assert.Equal("4.0.5", info.TargetVersion);
                Assert.Equal(Path.Combine(root, "Programs", "Eikon", "X"), info.Path.InstallFolder);
                Assert.False(Directory.Exists(Path.Combine(root, "Programs")));
                Assert.Equal(before, Directory.Exists(machineData) ? Directory.GetFileSystemEntries(machineData) : new string[0]);
            }
            finally
            {
                CleanUp(root, sevenZip, oldDataHome);
            }
        }

        /// <summary>
        /// The per-user installer without MSI that the manager hands a non-administrator: its data
        /// and install roots are under LocalApplicationData (XDG_DATA_HOME).
        /// </summary>
        [Fact]
        public void Install_FreshPerUserWithoutMsi_WritesTheProductEikonRootAndUpdatesHistory()
        {
            string root = Path.Combine(Path.GetTempPath(), "peruser-" + Path.GetRandomFileName());
            string company = Path.Combine(root, "Minerex Calleria");
            string sevenZip = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");
            string oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            try
            {
                Directory.CreateDirectory(company);
                Run("ln", "-sf /usr/bin/7z \"" + sevenZip + "\"");
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
                StartInstall(root, "USERCONFIGFOLDER=" + Path.Combine(root, "config"), @"RDE_LOG_PATH=ab\Logs");
                EikonDM.Tests.Controllers.InstallTests.PrepareInstall();

                // The manager picks this class by admin rights, which the test skips: as root,
                // Mono counts the user as an administrator.
                // The install-root ACL step (17) does not stop the run: SystemTool swallows
                // Mono's PlatformNotSupportedException and the task ignores its false result.
                Assert.Equal(0, new FreshPackageInstallerPULessMsi().Run());
                Assert.True(File.Exists(Path.Combine(company, "Eikon", "X", "Bin", "Eikon.xml")));
                Assert.True(File.Exists(Path.Combine(company, "Eikon", "Eikon.exe")));
                var xml = new XmlDocument();
                xml.Load(Path.Combine(company, "Eikon", "X", "Bin", "Eikon.xml"));
                // The relative log path given goes under the product's log folder.
                Assert.StartsWith(company, xml.SelectSingleNode("/Product/LogFolder").InnerText);
                Assert.EndsWith(@"ab\Logs", xml.SelectSingleNode("/Product/LogFolder").InnerText);
                xml.Load(Path.Combine(company, "Eikon Data", "EikonRoot.xml"));
                Assert.Equal("4.0.5", xml.SelectSingleNode("/Product/CurrentVersion").InnerText);
                Assert.Equal("USER", xml.SelectSingleNode("/Product/InstallType").InnerText);
                xml.Load(Path.Combine(company, "Eikon Data", "UpdatesHistory.xml"));
                Assert.Equal("4.0.5", xml.SelectSingleNode("/UpdateHistory/Update[Action='Install'][Name='Desk']/Version").InnerText);

                // The next start finds the installed product.
                ObjectProvider.GetInstance<IProductManager>().UpdateProducts();
                Assert.Equal("4.0.5", ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct().Info.Version);
            }
            finally
            {
                CleanUp(root, sevenZip, oldDataHome);
            }
        }

        /// <summary>
        /// A run task for an executable whose output is more than a pipe holds: the installer reads
        /// the output while the executable runs, so the executable ends and the install goes on.
        /// </summary>
        [Fact]
        public void Install_FreshPerUserWithAnExecutableOfMuchOutput_RunsTheExecutableToItsEnd()
        {
            string root = Path.Combine(Path.GetTempPath(), "peruser-" + Path.GetRandomFileName());
            string company = Path.Combine(root, "Minerex Calleria");
            string sevenZip = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");
            string oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            string pidFile = Path.Combine(root, "pid");
            try
            {
                Directory.CreateDirectory(company);
                Run("ln", "-sf /usr/bin/7z \"" + sevenZip + "\"");
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
                StartInstall(root, "USERCONFIGFOLDER=" + Path.Combine(root, "config"));
                string exe = Path.Combine(root, "package", "setup.exe");
                File.WriteAllText(exe, "#!/bin/sh\necho $$ > \"" + pidFile + "\"\ni=0\nwhile [ $i -lt 20000 ]; do echo 0123456789012345678901234567890123456789; i=$((i+1)); done\n");
                Run("chmod", "+x \"" + exe + "\"");
                File.WriteAllText(Path.Combine(root, "package", "DirectWorkflow.xml"), "<install><run filename=\"core.eik\" /><run filename=\"setup.exe\" /></install>");
                EikonDM.Tests.Controllers.InstallTests.PrepareInstall();

                var install = System.Threading.Tasks.Task.Run(() => new FreshPackageInstallerPULessMsi().Run());
                Assert.True(install.Wait(TimeSpan.FromSeconds(60)));
                Assert.Equal(0, install.Result);
            }
            finally
            {
                // Without the reading, the executable stays blocked on its full output pipe.
                if (File.Exists(pidFile) && File.Exists("/proc/" + File.ReadAllText(pidFile).Trim() + "/cmdline")
                    && File.ReadAllText("/proc/" + File.ReadAllText(pidFile).Trim() + "/cmdline").Contains("setup.exe"))
                    Run("kill", File.ReadAllText(pidFile).Trim());
                CleanUp(root, sevenZip, oldDataHome);
            }
        }
    }
}
