using System.IO;
using System.Xml;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;
using Xunit;

namespace EikonDM.Tests.Controllers
{
    public class PendingUpdateTests
    {
        [Fact]
        public void RemovePending_DeletesPendingFilesPreparedFoldersAndNode()
        {
            using (var tree = new ProductTree("X", "4.0.1", "<PreparedVersion Folder=\"Y\">4.0.2</PreparedVersion>",
                "_execute=REMOVEPENDING", "_silentMode=1"))
            {
                File.WriteAllText(tree.Data("PendingUpdates.xml"), "<Updates />");
                File.WriteAllText(tree.Data("PendingInstallWorkflow.xml"), "<Workflow />");
                Directory.CreateDirectory(Path.Combine(tree.InstallRoot, "Y", "Bin"));
                Directory.CreateDirectory(tree.Data("Y"));

                Assert.Equal(0, new RemovePendingCommand().Execute(QUADARIO.EikonDM.EikonDM.Instance, null));

                Assert.False(File.Exists(tree.Data("PendingUpdates.xml")));
                Assert.False(File.Exists(tree.Data("PendingInstallWorkflow.xml")));
                Assert.False(Directory.Exists(Path.Combine(tree.InstallRoot, "Y")));
                Assert.False(Directory.Exists(tree.Data("Y")));
                Assert.True(Directory.Exists(Path.Combine(tree.InstallRoot, "X")));
                var root = new XmlDocument();
                root.Load(tree.Data("EikonRoot.xml"));
                Assert.Null(root.SelectSingleNode("/Product/PreparedVersion"));
                Assert.Equal("4.0.1", root.SelectSingleNode("/Product/CurrentVersion").InnerText);
            }
        }

        [Fact]
        public void AddDependentProcesses_WritesTheRunningProductProcesses()
        {
            using (var tree = new ProductTree("X", "4.0.1", "", "_execute=INSTALL", "_silentMode=1"))
            {
                var controller = ObjectProvider.GetInstance<IPendingUpdateXmlController>();
                Assert.Equal(-2, controller.AddDependentProcesses());

                string excel = Path.Combine(tree.Root, "excel");
                File.Copy("/bin/sleep", excel);
                System.Diagnostics.Process.Start("chmod", "+x \"" + excel + "\"").WaitForExit();
                File.WriteAllText(tree.Data("PendingUpdates.xml"), "<Updates SwitchInterval=\"5\"><Processes>old</Processes></Updates>");
                using (var process = System.Diagnostics.Process.Start(excel, "30"))
                {
                    try
                    {
                        Assert.Equal(0, controller.AddDependentProcesses());
                    }
                    finally
                    {
                        process.Kill();
                    }
                }

                var pending = new XmlDocument();
                pending.Load(tree.Data("PendingUpdates.xml"));
                Assert.Equal("excel", pending.SelectSingleNode("/Updates/Processes").InnerText);
                Assert.Equal("5", pending.SelectSingleNode("/Updates/@SwitchInterval").Value);
            }
        }
    }
}
