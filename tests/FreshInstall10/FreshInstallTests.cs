using System;
using System.Diagnostics;
using System.IO;
using QUADARIO.EikonDM;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Controller.PackageInstaller;
using QUADARIO.EikonDM.Controller.PackageInstaller.FreshInstallation;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.UI;
using Xunit;

namespace EikonDM.Tests.FreshInstall10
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
        /// As root the program picks the per-machine installer without MSI. Its data root is
        /// CommonApplicationData (fixed at /usr/share under Mono: linked to a temp folder here), its
        /// install root INSTALLDIR. The .eik packages are 7-Zip archives that the program extracts
        /// with the 7z.exe beside it (here the system's 7z, from p7zip-full).
        /// </summary>
        [Fact]
        public void Install_FreshWithoutMsi_ExtractsAndPlacesThePackageUntilTheDataFolderAcl()
        {
            string root = Path.Combine(Path.GetTempPath(), "fresh10-" + Path.GetRandomFileName());
            const string machineData = "/usr/share/Northwind Markets";
            string sevenZip = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe");
            string oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Assert.False(Directory.Exists(machineData));
            try
            {
                Directory.CreateDirectory(Path.Combine(root, "machine"));
                Run("ln", "-s \"" + Path.Combine(root, "machine") + "\" \"" + machineData + "\"");
                Run("ln", "-sf /usr/bin/7z \"" + sevenZip + "\"");
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "user"));

                // A product package: its InstallWorkflow.xml and the folders the installer moves.
                string package = Path.Combine(root, "package", "core");
                foreach (string folder in new[] { "Setup", "ConfigMachine", "Root.EXE", "Root.XML", Path.Combine("Files", "Bin") })
                    Directory.CreateDirectory(Path.Combine(package, folder));
                File.WriteAllText(Path.Combine(package, "Files", "Bin", "Eikon.xml"), "<Product><Name>Desk</Name><Version><Desktop /></Version></Product>");
                File.WriteAllText(Path.Combine(package, "InstallWorkflow.xml"),
                    "<install PackageType=\"Product\" PackageVersion=\"4.0.5\" ExcelTarget=\"x86\" PackageName=\"Desk\" StringID=\"DESK\" />");
                Run("7z", "a ../core.eik .", package);
                string workflow = Path.Combine(root, "package", "DirectWorkflow.xml");
                File.WriteAllText(workflow, "<install><run filename=\"core.eik\" /></install>");

                NewEikonDmCode.Initialize();
                Parameters.Instance.Build(new[] { "_execute=INSTALL", "_silentMode=1", "_forceInstall=1", "_installWorkflow=" + workflow,
                    "INSTALLDIR=" + Path.Combine(root, "Programs", "Eikon"), "USERCONFIGFOLDER=" + Path.Combine(root, "config") });
                ObjectProvider.GetInstance<IProductManager>().UpdateProducts();

                // What InstallCommandEx.Execute does; its constructor starts the system test,
                // whose wrapper is WPF-typed and cannot load under Mono.
                NewEikonDmCode.InitializeNewClassMapping();
                ObjectProvider.RegisterFactoryFunc<IUIObject>(args => new ConsoleUIObject(), typeof(IUIObject), true);
                var configuration = ObjectProvider.GetInstance<IConfigurationManager>();
                configuration.LoadCurrentConfiguration();
                configuration.LoadInputConfiguration();
                var installer = PackageInstallerManager.GetInstaller();
                Assert.IsType<FreshPackageInstallerLessMsi>(installer);

                // Step 10, SetEikonDataFolderPermissionTask, sets an ACL, which Mono does not
                // support: the run fails there (-125) and cleans up the half-made install.
                Assert.Equal(-125, installer.Run());
                var info = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                Assert.Equal(10, info.CurrentStep);
                Assert.Equal("4.0.5", info.TargetVersion);
                Assert.Equal(Path.Combine(root, "Programs", "Eikon", "X"), info.Path.InstallFolder);
                Assert.False(Directory.Exists(Path.Combine(root, "Programs")));
                Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(root, "machine", "Eikon Data")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
                File.Delete(machineData);
                File.Delete(sevenZip);
                NewEikonDmCode.Initialize();
                ObjectProvider.GetInstance<IProductManager>().UpdateProducts();
                Directory.Delete(root, true);
            }
        }
    }
}
