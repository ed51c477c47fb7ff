/*
 * Queues a leftover 3.x backup product for removal. When the product manager's backup product is a
 * Product3X, three items go to the cleanup manager: its install root folder, its data root folder
 * and a ".bk" copy of its Eikon XML file. Otherwise it only logs. Every run returns NoError.
 */
using QUADARIO.EikonDM.Controller.Cleanup;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.ErrorHandling.ReturnCode;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    class Activate3XCleanupTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (new BlocLog("Activate3XCleanupTask.Run"))
            {
                Product backupProduct = ObjectProvider.GetInstance<IProductManager>().GetBackupProduct();

                var logger = ObjectProvider.GetInstance<ILogger>();

                // The type test is also false when there is no backup product (null), which takes
                // the logging branch.
                if (backupProduct is Product3X)
                {
                    logger.Trace("There is Eikon 3.x installed as the backup product.");

                    ICleanupManager cleanUpManager = ObjectProvider.GetInstance<ICleanupManager>();
                    cleanUpManager.AddTask(backupProduct.ProductInfo.Paths.InstallRootFolder, true);
                    cleanUpManager.AddTask(backupProduct.ProductInfo.Paths.EikonDataRootFolder, true);
                    // The ".bk" suffix is appended to the full file name, so "Eikon.xml" becomes
                    // "Eikon.xml.bk".
                    cleanUpManager.AddTask(string.Format("{0}.bk", backupProduct.ProductInfo.Paths.EikonXmlFile), true);
                }
                else
                {
                    logger.Trace("There is no Eikon 3.x installed as the backup product.");
                }

                return ReturnCodeCollection.NoError;
            }
        }
    }
}
