/*
 * Hands recovery data to the recovery manager: the current product, the product manager's Eikon
 * root XML and the product's EikonExeXml are stored in its properties. The task always returns
 * NoError.
 */
using QUADARIO.EikonDM.Controller.Recovery;
using QUADARIO.EikonDM.ErrorHandling.ReturnCode;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    class ActivateProductRecoveryTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (new BlocLog("ActivateProductRecoveryTask.Run"))
            {
                var productManager = ObjectProvider.GetInstance<IProductManager>();
                var product = productManager.GetCurrentProduct();

                var recoveryManager = ObjectProvider.GetInstance<IRecoveryManager>();
                // All three values are taken from the product manager at the moment this task
                // runs.
                recoveryManager.ToBeRecoveryProduct = product;
                recoveryManager.BackupEikonRootXml = productManager.GetEikonRootXml();
                recoveryManager.BackupEikonExeXml = product.EikonExeXml;

                return ReturnCodeCollection.NoError;
            }
        }
    }
}
