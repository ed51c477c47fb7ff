/*
 * Derives three version-based flags and stores them on the shared installation info for later
 * tasks; for example, RemoveRootExeFileFor4029AndBelowTask deletes old runtime files only when
 * IsRequiredDelete2013Runtime is set. The flags compare the target version, the installed
 * product's version and the Core package version against fixed thresholds, using
 * ISystemTool.CompareVersion or System.Version. Run returns 0 once all three flags are set.
 */
using System;
using System.Linq;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageVersionCondition
{
    internal class ManageVersionConditionTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (new BlocLog("ManageVersionConditionTask.Run"))
            {
                IPackageInstallationInfo installationInfo = GetInstallationInfo();
                installationInfo.IsOnePendingElement = IsOnePendingElement();
                installationInfo.IsRequiredCopy2013Runtime = IsRequiredCopy2013Runtime();
                installationInfo.IsRequiredDelete2013Runtime = IsRequiredDelete2013Runtime();
                return 0;
            }
        }

        /// <summary>
        /// Example: a target of 4.0.29500 sets the flag; 4.0.30000 and above clear it.
        /// </summary>
        private bool IsRequiredDelete2013Runtime()
        {
            string targetVersion = GetInstallationInfo().TargetVersion;
            var tool = ObjectProvider.GetInstance<ISystemTool>();
            // 27000 is the start version need 2013 run-time. When upgrade from versions below 27000
            // the index of root.exe copy task will be earlier than copy the file copy tasks which will delete the 2013 run installed.
            // So here add the version 30000 to delete run-time 2013.
            return tool.CompareVersion(targetVersion, "4.0.30000") < 0;
        }
        
        /// <summary>
        /// True only when neither the installed product nor the target is below 4.0.27000. A
        /// missing product or an empty target counts as passing its side. Example: current
        /// 4.0.26000 with target 4.0.31000 gives false.
        /// </summary>
        protected bool IsOnePendingElement()
        {
            var productManager = ObjectProvider.GetInstance<IProductManager>();
            Product currentProduct = productManager.GetCurrentProduct();
            string currentVersion = currentProduct == null ? null : currentProduct.Info.Version;
            string targetVersion = GetInstallationInfo().TargetVersion;
            return IsVersionBeNulloremptyOrGreaterThan(currentVersion, "4.0.27000")
                   && IsVersionBeNulloremptyOrGreaterThan(targetVersion, "4.0.27000");
        }

        /// <summary>
        /// A null or empty version1 returns true without calling the comparer.
        /// </summary>
        protected static bool IsVersionBeNulloremptyOrGreaterThan(string version1, string version2)
        {
            return string.IsNullOrEmpty(version1) 
                || ObjectProvider.GetInstance<ISystemTool>().CompareVersion(version1, version2) >= 0;
        }

        /// <summary>
        /// True only when the installed MSI product version is below 4.0.27000 and the Core package
        /// version is at least 4.0.30000, for example 4.0.26000 to 4.0.31000. No product, no Eik
        /// list or no Core entry gives false. An unparsable version string throws from the Version
        /// constructor.
        /// </summary>
        protected bool IsRequiredCopy2013Runtime()
        {
            Product product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
            if (product == null)
            {
                return false;
            }

            IPackageInstallationInfo installationInfo = GetInstallationInfo();
            if (installationInfo.EikInfos == null)
            {
                return false;
            }

            EikInformation coreEik = installationInfo.EikInfos.GetCoreList().FirstOrDefault();
            if (coreEik == null)
            {
                // NOTE Hotfix doesn't care package installation version.
                return false;
            }

            var currentVersion = new Version(product.EikonXml.MsiProductVersion);
            var targetVersion = new Version(coreEik.InstallWorkflow.PackageVersion);

            var version4027 = new Version("4.0.27000");
            var version40030 = new Version("4.0.30000");
            if (currentVersion >= version4027 || targetVersion < version40030)
            {
                return false;
            }

            return true;
        }
    }
}
