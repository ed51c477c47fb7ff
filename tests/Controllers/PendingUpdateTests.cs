/*
 * Checks pending-update handling on a ProductTree whose EikonRoot.xml carries a PreparedVersion in
 * folder Y. RemovePendingCommand runs directly with a null second argument. It must delete the
 * pending files, Y's install and data folders and the PreparedVersion node, while keeping X and
 * CurrentVersion 4.0.1. The second test shows that a prepared version outside 4.0, here 4.1.2,
 * yields no pending product.
 */
using System.IO;
using System.Xml;
using QUADARIO.EikonDM.Command;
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

                // The command object is called directly, bypassing CommandExecutor, so the tree's
                // _execute value is never used.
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
        public void ProductState_WithAPreparedVersionOutsideFourZero_HasNoPendingProduct()
        {
            using (var tree = new ProductTree("X", "4.0.1", "<PreparedVersion Folder=\"Y\">4.1.2</PreparedVersion>", "_silentMode=1"))
            {
                // ProductTree's start already refreshed the product manager, so its state reflects
                // the prepared version written into the root file.
                var products = QUADARIO.EikonDM.Factory.ObjectProvider.GetInstance<QUADARIO.EikonDM.Controller.IProductManager>();
                Assert.Null(products.GetPendingProduct());
                Assert.Equal("4.0.1", products.GetCurrentProduct().Info.Version);
            }
        }
    }
}
