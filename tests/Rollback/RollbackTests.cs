/*
 * Runs ROLLBACK on a per-user tree and checks the files it leaves. In the success case, backup
 * version Y is added and both versions get a setup cache. Afterwards EikonRoot.xml must name only
 * 4.0.39000, folder X must be gone, and the root Eikon.exe must come from Y's cache. A Rollback
 * entry must also appear in the update history. Without a backup, the job returns APP_NOT_FOUND
 * and the current version stays 4.0.40000.
 */
using System;
using System.IO;
using System.Xml;
using EikonDM.Tests.Controllers;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;
using Xunit;

namespace EikonDM.Tests.Rollback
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
                tree.AddBackupVersion("Y", "4.0.39000");
                SetupCache(tree.Data("X"), "4.0.40000");
                SetupCache(tree.Data("Y"), "4.0.39000");

                Assert.Equal(0, Run(tree));

                var root = new XmlDocument();
                root.Load(tree.Data("EikonRoot.xml"));
                Assert.Equal("4.0.39000", root.SelectSingleNode("/Product/CurrentVersion").InnerText);
                Assert.Equal("4.0.39000", root.SelectSingleNode("/Product/InstalledVersions").InnerText);
                // The entry for the removed folder X must be gone from EikonRoot.xml.
                Assert.Null(root.SelectSingleNode("/Product/Folders/Folder[@Name='X']"));
                Assert.False(Directory.Exists(Path.Combine(tree.InstallRoot, "X")));
                // SetupCache writes the version string as Eikon.exe's content, so this shows the
                // root executable was copied from Y's cache.
                Assert.Equal("4.0.39000", File.ReadAllText(Path.Combine(tree.InstallRoot, "Eikon.exe")));
                Assert.Contains("<InstallMethod>Rollback</InstallMethod>", File.ReadAllText(tree.Data("UpdatesHistory.xml")));
            }
        }

        [Fact]
        public void Rollback_WithoutABackupVersion_EndsInAppNotFound()
        {
            using (var tree = new ProductTree("X", "4.0.40000", "", "_execute=ROLLBACK", "_silentMode=1", "_rerun=1"))
            {
                Assert.Equal(AutomatedInstallManager.APP_NOT_FOUND, Run(tree));
                Assert.Contains("<CurrentVersion>4.0.40000</CurrentVersion>", File.ReadAllText(tree.Data("EikonRoot.xml")));
            }
        }

        /// <summary>Runs the job on the tree as EikonDM finds it (the company links its root search needs).</summary>
        private static int Run(ProductTree tree)
        {
            // Re-reads the products so the backup version and caches added after ProductTree was
            // built are seen.
            ObjectProvider.GetInstance<IProductManager>().UpdateProducts();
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
            // One Product update entry at this version.
            File.WriteAllText(Path.Combine(setup, "Root.XML", "UpdatesHistory.xml"),
                "<UpdateHistory><Update><Type>Product</Type><Name>Desk</Name><Version>" + version + "</Version><Build>1</Build></Update></UpdateHistory>");
            // Each registration file contains only the .reg header and no keys.
            foreach (var reg in new[] { "Eikon_Registration_PerUser_full.reg", "Eikon_CommonOffice_ActiveSetup_full.reg", "Eikon_ControlPanelDeclaration_full.reg" })
                File.WriteAllText(Path.Combine(setup, "Registration", reg), "Windows Registry Editor Version 5.00\r\n");
            string component = "";
            // Every property gets Desk as its text except ProductVersion, which gets the version;
            // for 4.0.39000 this gives a ProductVersion of 4.0.39000 followed by ProductCode Desk,
            // and so on.
            foreach (var name in new[] { "ProductVersion", "ProductCode", "StringID", "ProductName", "HelpLink", "URLInfoAbout", "Publisher", "Comments", "Contact", "UninstallString" })
                component += "<" + name + ">" + (name == "ProductVersion" ? version : "Desk") + "</" + name + ">";
            File.WriteAllText(Path.Combine(setup, "EikonPropertiesDefault.xml"), "<Properties><Component name=\"DESKTOP\">" + component + "</Component></Properties>");
            // The executable's content is the version string, which the rollback test reads back.
            File.WriteAllText(Path.Combine(setup, "Root.EXE", "Eikon.exe"), version);
            File.WriteAllText(Path.Combine(setup, "Root.EXE", "Eikon.exe.xml"), "<Eikon />");
        }
    }
}
