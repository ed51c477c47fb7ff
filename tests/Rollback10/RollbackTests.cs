using System;
using System.IO;
using System.Xml;
using EikonDM.Tests.Controllers;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;
using Xunit;

namespace EikonDM.Tests.Rollback10
{
    /// <summary>
    /// ROLLBACK as the program runs it: Parameters.Build, then CommandExecutor in silent mode; the
    /// factory hands RollbackCommandEx, which runs RollbackInstallerPULessMsi for this per-user tree.
    /// </summary>
    public class RollbackTests
    {
        [Fact]
        public void Rollback_MakesTheBackupVersionCurrent()
        {
            using (var tree = new ProductTree("X", "4.0.40000", "", "_execute=ROLLBACK", "_silentMode=1", "_rerun=1"))
            {
                // A backup version "Y" kept beside the current one, as an upgrade leaves it.
                string rootXml = tree.Data("EikonRoot.xml");
                var root = new XmlDocument();
                root.Load(rootXml);
                root.SelectSingleNode("/Product/InstalledVersions").InnerText = "4.0.40000,4.0.39000";
                var folder = root.CreateElement("Folder");
                folder.SetAttribute("Name", "Y");
                folder.SetAttribute("Version", "4.0.39000");
                folder.SetAttribute("UseMSI", "0");
                root.SelectSingleNode("/Product/Folders").AppendChild(folder);
                root.Save(rootXml);
                Directory.CreateDirectory(Path.Combine(tree.InstallRoot, "Y", "Bin"));
                File.WriteAllText(Path.Combine(tree.InstallRoot, "Y", "Bin", "Eikon.xml"), File.ReadAllText(Path.Combine(tree.InstallRoot, "X", "Bin", "Eikon.xml"))
                    .Replace("4.0.40000", "4.0.39000").Replace(Path.Combine(tree.InstallRoot, "X"), Path.Combine(tree.InstallRoot, "Y")));
                SetupCache(tree.Data("X"), "4.0.40000");
                SetupCache(tree.Data("Y"), "4.0.39000");

                Assert.Equal(0, Run(tree));

                root.Load(rootXml);
                Assert.Equal("4.0.39000", root.SelectSingleNode("/Product/CurrentVersion").InnerText);
                Assert.Equal("4.0.39000", root.SelectSingleNode("/Product/InstalledVersions").InnerText);
                Assert.Null(root.SelectSingleNode("/Product/Folders/Folder[@Name='X']"));
                Assert.False(Directory.Exists(Path.Combine(tree.InstallRoot, "X")));
                Assert.Equal("4.0.39000", File.ReadAllText(Path.Combine(tree.InstallRoot, "Eikon.exe")));
                Assert.Contains("<InstallMethod>Rollback</InstallMethod>", File.ReadAllText(tree.Data("UpdatesHistory.xml")));
            }
            QUADARIO.EikonDM.EikonDM.Instance.Rebuild();
        }

        [Fact]
        public void Rollback_WithoutABackupVersion_EndsInAppNotFound()
        {
            using (var tree = new ProductTree("X", "4.0.40000", "", "_execute=ROLLBACK", "_silentMode=1", "_rerun=1"))
            {
                Assert.Equal(AutomatedInstallManager.APP_NOT_FOUND, Run(tree));
                Assert.Contains("<CurrentVersion>4.0.40000</CurrentVersion>", File.ReadAllText(tree.Data("EikonRoot.xml")));
            }
            QUADARIO.EikonDM.EikonDM.Instance.Rebuild();
        }

        /// <summary>Runs the job on the tree as EikonDM finds it (the company links its root search needs).</summary>
        private static int Run(ProductTree tree)
        {
            foreach (var company in new[] { "Minerex Calleria", "Contoso" })
                System.Diagnostics.Process.Start("ln", "-s \"" + Path.GetDirectoryName(tree.DataRoot) + "\" \"" + Path.Combine(tree.Root, company) + "\"").WaitForExit();
            ObjectProvider.GetInstance<IProductManager>().UpdateProducts();
            QUADARIO.EikonDM.EikonDM.Instance.Rebuild();
            var stdout = Console.Out;
            try
            {
                Console.SetOut(new StringWriter());
                return CommandExecutor.Instance.ExecuteCommandString(Parameters.Instance.GetValue("_execute"), QUADARIO.EikonDM.EikonDM.Instance);
            }
            finally
            {
                Console.SetOut(stdout);
            }
        }

        /// <summary>A version's setup cache: its update history, registration files, install properties and root files.</summary>
        private static void SetupCache(string versionData, string version)
        {
            string setup = Path.Combine(versionData, "Setup");
            foreach (var sub in new[] { "Root.XML", "Registration", "Root.EXE" })
                Directory.CreateDirectory(Path.Combine(setup, sub));
            File.WriteAllText(Path.Combine(setup, "Root.XML", "UpdatesHistory.xml"),
                "<UpdateHistory><Update><Type>Product</Type><Name>Desk</Name><Version>" + version + "</Version><Build>1</Build></Update></UpdateHistory>");
            foreach (var reg in new[] { "Eikon_Registration_PerUser_full.reg", "Eikon_CommonOffice_ActiveSetup_full.reg", "Eikon_ControlPanelDeclaration_full.reg" })
                File.WriteAllText(Path.Combine(setup, "Registration", reg), "Windows Registry Editor Version 5.00\r\n");
            string component = "";
            foreach (var name in new[] { "ProductVersion", "ProductCode", "StringID", "ProductName", "HelpLink", "URLInfoAbout", "Publisher", "Comments", "Contact", "UninstallString" })
                component += "<" + name + ">" + (name == "ProductVersion" ? version : "Desk") + "</" + name + ">";
            File.WriteAllText(Path.Combine(setup, "EikonPropertiesDefault.xml"), "<Properties><Component name=\"DESKTOP\">" + component + "</Component></Properties>");
            File.WriteAllText(Path.Combine(setup, "Root.EXE", "Eikon.exe"), version);
            File.WriteAllText(Path.Combine(setup, "Root.EXE", "Eikon.exe.xml"), "<Eikon />");
        }
    }
}
