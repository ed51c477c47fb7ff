using System;
using System.IO;
using System.Xml;
using EikonDM.Tests.Controllers;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Configuration;
using Xunit;

namespace EikonDM.Tests.CommandJobs2
{
    /// <summary>REMOVEBACKUP as the program runs it: Parameters.Build, then CommandExecutor in silent mode.</summary>
    public class RemoveBackupTests
    {
        [Fact]
        public void RemoveBackup_DropsTheSecondInstalledVersionAndItsFolders()
        {
            var stdout = Console.Out;
            using (var tree = new ProductTree("X", "4.0.40000", "", "_execute=REMOVEBACKUP", "_silentMode=1"))
            {
                // A backup version "Y" kept beside the current one, as an upgrade leaves it.
                string rootXml = tree.Data("EikonRoot.xml");
                var root = new XmlDocument();
                root.Load(rootXml);
                root.SelectSingleNode("/Product/InstalledVersions").InnerText = "4.0.40000,4.0.30000";
                var folder = root.CreateElement("Folder");
                folder.SetAttribute("Name", "Y");
                folder.SetAttribute("Version", "4.0.30000");
                folder.SetAttribute("UseMSI", "0");
                root.SelectSingleNode("/Product/Folders").AppendChild(folder);
                root.Save(rootXml);
                string backupBin = Path.Combine(tree.InstallRoot, "Y", "Bin");
                Directory.CreateDirectory(backupBin);
                File.WriteAllText(Path.Combine(backupBin, "Eikon.xml"), "<Product />");
                Directory.CreateDirectory(tree.Data("Y"));
                // EikonDM finds EikonRoot.xml under "Minerex Calleria\Eikon Data" and writes it under "Contoso\Eikon Data": links to the same tree.
                foreach (var company in new[] { "Minerex Calleria", "Contoso" })
                    System.Diagnostics.Process.Start("ln", "-s \"" + Path.GetDirectoryName(tree.DataRoot) + "\" \"" + Path.Combine(tree.Root, company) + "\"").WaitForExit();
                QUADARIO.EikonDM.EikonDM.Instance.Rebuild();
                try
                {
                    Console.SetOut(new StringWriter());
                    Assert.Equal(0, CommandExecutor.Instance.ExecuteCommandString(Parameters.Instance.GetValue("_execute"), QUADARIO.EikonDM.EikonDM.Instance));
                }
                finally
                {
                    Console.SetOut(stdout);
                }

                root.Load(rootXml);
                Assert.Equal("4.0.40000", root.SelectSingleNode("/Product/InstalledVersions").InnerText);
                Assert.Null(root.SelectSingleNode("/Product/Folders/Folder[@Name='Y']"));
                Assert.False(Directory.Exists(Path.Combine(tree.InstallRoot, "Y")));
                Assert.False(Directory.Exists(tree.Data("Y")));
                Assert.True(Directory.Exists(Path.Combine(tree.InstallRoot, "X")));
            }
            QUADARIO.EikonDM.EikonDM.Instance.Rebuild();
        }
    }
}
