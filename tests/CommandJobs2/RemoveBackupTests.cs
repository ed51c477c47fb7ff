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
                // Y at 4.0.30000 is installed next to X as the second version.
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
                // Only the current version stays listed. Y's folder entry, install folder and data
                // folder must all go, while X's install folder stays.
                Assert.Equal("4.0.40000", root.SelectSingleNode("/Product/InstalledVersions").InnerText);
                Assert.Null(root.SelectSingleNode("/Product/Folders/Folder[@Name='Y']"));
                Assert.False(Directory.Exists(Path.Combine(tree.InstallRoot, "Y")));
                Assert.False(Directory.Exists(tree.Data("Y")));
                Assert.True(Directory.Exists(Path.Combine(tree.InstallRoot, "X")));
            }
        }
    }
}
