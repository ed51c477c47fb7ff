/*
 * For upgrades, copies ExcelTarget from the installed product's EikonXml into _excelTarget,
 * replacing any value passed in, and skips validation. Only when EikonXml is null does it run the
 * fresh-install logic, which derives or checks the value.
 */
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageExcelTarget
{
    /// <summary>
    /// This task handles the _excelTarget parameter for the cases of upgrade.
    /// </summary>
    internal class ManageExcelTargetForUpgradeTask : ManageExcelTargetForFreshInstallTask
    {
        internal override int Run()
        {
            using (new BlocLog("ManageExcelTargetForUpgradeTask.Run"))
            {
                Product product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
                var parameters = ObjectProvider.GetInstance<IParameters>();

                var logger = ObjectProvider.GetInstance<ILogger>();

                if (product.EikonXml != null)
                {
                    var exceltarget = product.EikonXml.ExcelTarget;
                    parameters.SetValue("_excelTarget", exceltarget, "ManageExcelTargetForUpgradeTask");
                    logger.Information("_excelTarget (FromCurrentVersion): " + exceltarget);
                    return (int)RESULTCODE.EKN_Success;
                }

                // The base result is ignored and success is always returned, but invalid values
                // still stop the install because the base method throws an InstallationException
                // instead of returning an error code.
                base.Run();
                return (int)RESULTCODE.EKN_Success;
            }
        }
    }
}
