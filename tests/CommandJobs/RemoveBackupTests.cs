/*
 * Exercises the REMOVEBACKUP command on a ProductTree that holds a current version X, 4.0.40000,
 * and a backup added beside it. Each test builds the tree with the command line and adds the
 * backup, which restarts the program's state. It then runs the command string from the _execute
 * parameter with console output discarded. Results are read back from EikonRoot.xml and the disk:
 * InstalledVersions must shrink to the current version, the backup's install and data folders must
 * vanish, and X's install folder must stay. The last test only rebuilds EikonDM on a root file
 * holding a Folder entry without attributes and checks that the rebuild finishes.
 */
using System;
using System.IO;
using System.Xml;
using EikonDM.Tests.Controllers;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Configuration;
using Xunit;

namespace EikonDM.Tests.CommandJobs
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
                // After this, InstalledVersions reads "4.0.40000,4.0.30000" and Folders lists Y
                // with version 4.0.30000; the command must bring the list back to "4.0.40000".
                tree.AddBackupVersion("Y", "4.0.30000");
                string rootXml = tree.Data("EikonRoot.xml");
                try
                {
                    Console.SetOut(new StringWriter());
                    Assert.Equal(0, CommandExecutor.Instance.ExecuteCommandString(Parameters.Instance.GetValue("_execute"), QUADARIO.EikonDM.EikonDM.Instance));
                }
                finally
                {
                    Console.SetOut(stdout);
                }

                var root = new XmlDocument();
                root.Load(rootXml);
                // Comparing the exact text proves that both the comma and the backup version were
                // removed, not just the folder entry.
                Assert.Equal("4.0.40000", root.SelectSingleNode("/Product/InstalledVersions").InnerText);
                Assert.Null(root.SelectSingleNode("/Product/Folders/Folder[@Name='Y']"));
                Assert.False(Directory.Exists(Path.Combine(tree.InstallRoot, "Y")));
                Assert.False(Directory.Exists(tree.Data("Y")));
                Assert.True(Directory.Exists(Path.Combine(tree.InstallRoot, "X")));
            }
        }

        [Fact]
        public void RemoveBackup_WithoutAFolderEntryForTheBackup_StillDropsItsFolders()
        {
            var stdout = Console.Out;
            using (var tree = new ProductTree("X", "4.0.40000", "", "_execute=REMOVEBACKUP", "_silentMode=1"))
            {
                // The backup's folder is named after its version, and EikonRoot.xml lists the version only.
                tree.AddBackupVersion("4.0.30000", "4.0.30000");
                string rootXml = tree.Data("EikonRoot.xml");
                var root = new XmlDocument();
                root.Load(rootXml);
                // The Folder element that AddBackupVersion added is found by its version and
                // removed, so the command must locate the backup's folders from the version alone.
                var folder = root.SelectSingleNode("/Product/Folders/Folder[@Version='4.0.30000']");
                folder.ParentNode.RemoveChild(folder);
                // An install id of its own, so the command's per-install mutex is not the one another test left.
                root.DocumentElement.AppendChild(root.CreateElement("InstallID")).InnerText = Guid.NewGuid().ToString();
                root.Save(rootXml);
                // Rebuild rereads the edited root file; without it, EikonDM would still hold the
                // state read before the edit, including the removed Folder entry.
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
                Assert.False(Directory.Exists(Path.Combine(tree.InstallRoot, "4.0.30000")));
                Assert.False(Directory.Exists(tree.Data("4.0.30000")));
            }
        }

        [Fact]
        public void RemoveBackup_ReadsARootFileWithAFolderEntryWithoutAttributes()
        {
            using (var tree = new ProductTree("X", "4.0.40000", "", "_execute=REMOVEBACKUP", "_silentMode=1"))
            {
                tree.AddBackupVersion("Y", "4.0.30000");
                string rootXml = tree.Data("EikonRoot.xml");
                var root = new XmlDocument();
                root.Load(rootXml);
                // Appends a bare Folder element, with no Name, Version or UseMSI, after the
                // entries for X and Y.
                root.SelectSingleNode("/Product/Folders").AppendChild(root.CreateElement("Folder"));
                root.Save(rootXml);

                // EikonDM reads the root file as it starts; the entry without attributes is skipped.
                var start = System.Threading.Tasks.Task.Run(() => QUADARIO.EikonDM.EikonDM.Instance.Rebuild());
                Assert.True(start.Wait(TimeSpan.FromSeconds(30)), "Reading EikonRoot.xml did not end.");
                // Y must still map to its version, which shows the bare entry was skipped without
                // dropping the entries around it.
                Assert.Equal("4.0.30000", QUADARIO.EikonDM.EikonDM.Instance.GetInstallFoldersByName()["Y"]);
            }
        }
    }
}
