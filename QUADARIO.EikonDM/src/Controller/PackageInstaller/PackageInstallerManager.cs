/*
 * Chooses which PackageInstaller subclass performs a fresh install, an upgrade or repair, a
 * resumed pending workflow, a rollback, or an add-on removal, based on the machine's current
 * state. GetInstaller walks a decision tree. It asks whether this is a fresh install, whether a
 * workflow or rollback is pending, and whether the target uses MSI. It then splits on the install
 * scope and, for per-machine non-MSI cases, on administrator rights or update-service privileges.
 * The private helpers read the current product, the workflow path parameter and the XML files it
 * names; nothing is cached, so each call queries the providers again. GetInstaller and
 * GetInstallerForRollback return null on any exception.
 */
using System;
using System.Linq;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Update;

namespace QUADARIO.EikonDM.Controller.PackageInstaller
{
    /// <summary>
    /// This class maintain the logic for getting the PackageInstaller
    /// I originally planned on using a factory, but this logic seemed too complex. If you know how to clean up this conditional logic,
    /// please feel free.
    /// </summary>
    internal class PackageInstallerManager
    {
        /// <summary>
        /// Gets the installer.
        /// </summary>
        /// <returns>PackageInstaller.</returns>
        internal static PackageInstaller GetInstaller()
        {
            // Returns null for a 3.x current product or on any exception. Worked path: an existing
            // per-machine product with no pending workflow, a non-MSI target, a non-admin user and
            // a service without privileges gives UpgradePackageInstallerLessMsiLessPrivilege; the
            // same case with an admin user gives UpgradePackageInstallerLessMsi.
            try
            {
                var p = ObjectProvider.GetInstance<IProductManager>();
                var system = ObjectProvider.GetInstance<ISystemTool>();

                var isAdmin = system.IsAdministrator();

                // Whether the target uses MSI drives every branch except the 3.x check, the
                // condition-check case and the install launched by MSI.
                var targetUseMsi = p.GetTargetUseMsi();
                var freshInstallation = IsFreshInstallation();

                // Not fresh means that a current product exists, or that an administrator check
                // found per-user install locations (see IsFreshInstallation).
                if (!freshInstallation)
                {
                    // Upgrade or Repair.

                    var currentProduct = p.GetCurrentProduct();

                    // 3.x products are rejected before any other check.
                    if (currentProduct is Data.Product.Product3X)
                    {
                        // 3.X is not supported
                        return null;
                    }

                    // Reached when there is no current product but per-user install locations were
                    // found.
                    if (currentProduct == null)
                    {
                        return isAdmin ? new ConditionCheckPackageInstaller() : new ConditionCheckPackageInstallerPU() as PackageInstaller;
                    }

                    // The install scope comes from the installed product's recorded type, compared
                    // exactly with "MACHINE"; any other value, including lowercase, is treated as
                    // per-user.
                    bool isMachine = (currentProduct.ProductInfo.InstallType == "MACHINE");

                    // A pending workflow takes precedence over a normal upgrade, and a pending
                    // rollback over a pending install. In each non-MSI per-machine branch, the
                    // service privilege check runs only for a non-admin user, because the && stops
                    // early.
                    if (IsPendingInstallation())
                    {
                        //------------------------------------------
                        // Restart from a reboot? (migration workflow)
                        //------------------------------------------
                        if (IsPendingRollback())
                        {
                            // Rollback was called and stopped before DUA executed. (as with a reboot request)
                            if (targetUseMsi)
                            {
                                //msi target
                                return isMachine ? new QUADARIO.EikonDM.Controller.PackageInstaller.PendingRollbackInstallation.PendingRollbackInstaller() as PackageInstaller :
                                    new QUADARIO.EikonDM.Controller.PackageInstaller.PendingRollbackInstallation.PendingRollbackInstallerPU() as PackageInstaller;
                            }

                            //non-msi target
                            return !isMachine ? new QUADARIO.EikonDM.Controller.PackageInstaller.PendingRollbackInstallation.PendingRollbackInstallerPULessMsi() as PackageInstaller :
                                    (!isAdmin && !IsServiceHasPrivileges()) ? new QUADARIO.EikonDM.Controller.PackageInstaller.PendingRollbackInstallation.PendingRollbackInstallerLessMsiLessPrivileges() as PackageInstaller :
                                    new QUADARIO.EikonDM.Controller.PackageInstaller.PendingRollbackInstallation.PendingRollbackInstallerLessMsi() as PackageInstaller;
                        }

                        // DUA executed the goEikon from DUA.
                        if (targetUseMsi)
                        {
                            //msi target
                            return isMachine
                                ? new QUADARIO.EikonDM.Controller.PackageInstaller.PendingInstallation.PendingPackageInstaller()
                                : new QUADARIO.EikonDM.Controller.PackageInstaller.PendingInstallation.PendingPackageInstallerPU() as PackageInstaller;
                        }

                        //non-msi target
                        return !isMachine ? new QUADARIO.EikonDM.Controller.PackageInstaller.PendingInstallation.PendingPackageInstallerPULessMsi() as PackageInstaller :
                                   (!isAdmin && !IsServiceHasPrivileges()) ? new QUADARIO.EikonDM.Controller.PackageInstaller.PendingInstallation.PendingPackageInstallerLessMsiLessPrivileges() as PackageInstaller :
                                   new QUADARIO.EikonDM.Controller.PackageInstaller.PendingInstallation.PendingPackageInstallerLessMsi() as PackageInstaller;
                    }

                    // Normal operation.
                    if (targetUseMsi)
                    {
                        //msi target
                        return isMachine
                            ? new QUADARIO.EikonDM.Controller.PackageInstaller.UpgradeInstallation.UpgradePackageInstaller()
                            : new QUADARIO.EikonDM.Controller.PackageInstaller.UpgradeInstallation.UpgradePackageInstallerPU() as PackageInstaller;
                    }

                    //non-msi target
                    return !isMachine ? new QUADARIO.EikonDM.Controller.PackageInstaller.UpgradeInstallation.UpgradePackageInstallerPULessMsi() as PackageInstaller :
                        (!isAdmin && !IsServiceHasPrivileges()) ? new QUADARIO.EikonDM.Controller.PackageInstaller.UpgradeInstallation.UpgradePackageInstallerLessMsiLessPrivilege() as PackageInstaller :
                        new QUADARIO.EikonDM.Controller.PackageInstaller.UpgradeInstallation.UpgradePackageInstallerLessMsi() as PackageInstaller;
                }

                // Fresh installation.

                if (ObjectProvider.GetInstance<IParameters>().GetValue("_calledByMSI") == "1")
                {
                    //msi target
                    return isAdmin ? new QUADARIO.EikonDM.Controller.PackageInstaller.FreshInstallation.FreshPackageInstallerByMsi()
                        : new QUADARIO.EikonDM.Controller.PackageInstaller.FreshInstallation.FreshPackageInstallerPUByMsi() as PackageInstaller;
                }

                // Fresh installation.
                if (targetUseMsi)
                {
                    //msi target
                    return isAdmin ? new QUADARIO.EikonDM.Controller.PackageInstaller.FreshInstallation.FreshPackageInstaller() :
                        new QUADARIO.EikonDM.Controller.PackageInstaller.FreshInstallation.FreshPackageInstallerPU() as PackageInstaller;
                }

                //non-msi target
                return !isAdmin ? new QUADARIO.EikonDM.Controller.PackageInstaller.FreshInstallation.FreshPackageInstallerPULessMsi() as PackageInstaller :
                    new QUADARIO.EikonDM.Controller.PackageInstaller.FreshInstallation.FreshPackageInstallerLessMsi();
            }
            catch (Exception x)
            {
                // Any failure in the tree above yields null, which callers must handle.
                ObjectProvider.GetInstance<ILogger>().Warning("Failed to get PackageInstaller with error: " + x.Message);
                return null;
            }
        }

        /// <summary>
        /// Asks the update service whether its log-on account has privileges. The factories use
        /// this only to choose reduced-privilege installers for non-admin per-machine work.
        /// </summary>
        private static bool IsServiceHasPrivileges()
        {
            var ds = ObjectProvider.GetInstance<IUpdateService>();
            return ds.IsEikonUpdateServiceLogOnHasPrivilege();
        }

        /// <summary>
        /// Determines whether [is pending rollback].
        /// </summary>
        /// <returns><c>true</c> if [is pending rollback]; otherwise, <c>false</c>.</returns>
        /// <remarks>This checks to see if the PendingUpdate.xml  holds the Installation or the InstallWorkflow.xml file.</remarks>
        private static bool IsPendingRollback()
        {
            // A rollback is pending when the workflow file named by the path parameter carries a
            // RollbackVersion. If the path matches the pending updates file (ignoring case), it is
            // read as PendingUpdateXml and Install.RollbackVersion is checked; any other path is
            // read as an InstallWorkflow. A load failure gives false.
            var p = ObjectProvider.GetInstance<IProductManager>();
            var product = p.GetCurrentProduct();

            if (product == null) { return false; }

            // Only the 4.x path type knows the pending file locations, so other path types never
            // count as pending.
            var ep4x = product.ProductInfo.Paths as Data.EikonPath4X;
            if (ep4x == null) { return false; }

            // The workflow path comes from the program's parameters, just as in
            // IsPendingInstallation.
            var pathFromParameter = InstallWorkflow.GetPathFromParameter();
            var x = ObjectProvider.GetInstance<IXmlSerializer>();

            if (String.Equals(pathFromParameter, ep4x.PendingUpdatesXmlFile, StringComparison.InvariantCultureIgnoreCase))
            {
                PendingUpdateXml file;
                // Only the presence of a rollback version matters; its value is not checked.
                return x.TryLoad(pathFromParameter, out file) && (file.Install.RollbackVersion != null);
            }

            InstallWorkflow file2;
            return x.TryLoad(pathFromParameter, out file2) && (file2.RollbackVersion != null);
        }

        /// <summary>
        /// Gets the installer designed for Rollback.
        /// </summary>
        /// <returns>PackageInstaller.</returns>
        internal static PackageInstaller GetInstallerForRollback()
        {
            // The install scope is taken from the current product, but MSI use comes from the
            // backup product's version. A missing current or backup product throws, and the catch
            // turns that into null. Per-machine non-MSI rollback uses the reduced-privilege
            // installer only when the user is not admin and the service lacks privileges; per-user
            // rollback never checks privileges.
            using (new BlocLog("PackageInstallerManager.GetInstallerForRollback"))
            {
                try
                {
                    var pm = ObjectProvider.GetInstance<IProductManager>();
                    var cp = pm.GetCurrentProduct();
                    var bp = pm.GetBackupProduct();
                    var targetUseMsi = pm.GetUseMsiFromVersion(bp.Info.Version);
                    if (cp.ProductInfo.InstallType == "MACHINE")
                    {
                        return targetUseMsi ?
                            new QUADARIO.EikonDM.Controller.PackageInstaller.RollbackInstallation.RollbackInstaller() as PackageInstaller :
                            ((!ObjectProvider.GetInstance<ISystemTool>().IsAdministrator() && !ObjectProvider.GetInstance<IUpdateService>().IsEikonUpdateServiceLogOnHasPrivilege())
                            ? new QUADARIO.EikonDM.Controller.PackageInstaller.RollbackInstallation.RollbackInstallerLessMsiLessPrivileges() as PackageInstaller :
                            new QUADARIO.EikonDM.Controller.PackageInstaller.RollbackInstallation.RollbackInstallerLessMsi());
                    }
                    return targetUseMsi ?
                        new QUADARIO.EikonDM.Controller.PackageInstaller.RollbackInstallation.RollbackInstallerPU() as PackageInstaller :
                        new QUADARIO.EikonDM.Controller.PackageInstaller.RollbackInstallation.RollbackInstallerPULessMsi();
                }
                catch (Exception x)
                {
                    ObjectProvider.GetInstance<ILogger>().Warning("Failed to get RollbackInstaller with error: " + x.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Determines whether [is fresh installation].
        /// </summary>
        /// <returns><c>true</c> if [is fresh installation]; otherwise, <c>false</c>.</returns>
        private static bool IsFreshInstallation()
        {
            // Fresh means there is no current product and, for an administrator, no per-user
            // installs at either the current or the pre-4 location. A non-administrator with no
            // current product is always fresh, because the per-user locations are not checked.
            // Example: an admin with no product and one per-user location found gets false, which
            // GetInstaller routes to a condition-check installer.
            var p = ObjectProvider.GetInstance<IProductManager>();
            var product = p.GetCurrentProduct();
            if (product != null)
            {
                return false;
            }

            var system = ObjectProvider.GetInstance<ISystemTool>();
            if (!system.IsAdministrator())
            {
                return true;
            }

            var f = p.GetPerUserInstallLocation(false);
            // A null or empty result counts as no installation found.
            if (f != null && f.Any())
            {
                return false;
            }

            var f2 = p.GetBelowEikon4PerUserInstallLocation(false);
            return (f2 == null || !f2.Any());
        }

        /// <summary>
        /// Determines whether [is pending installation] [the specified product manager].
        /// </summary>
        /// <returns><c>true</c> if [is pending installation] [the specified product manager]; otherwise, <c>false</c>.</returns>
        internal static bool IsPendingInstallation()
        {
            // True only when the current product has 4.x paths and the workflow path parameter
            // equals, ignoring case, either its pending updates file or its pending install
            // workflow file.
            var p = ObjectProvider.GetInstance<IProductManager>();
            var product = p.GetCurrentProduct();

            if (product == null) { return false; }

            var ep4x = product.ProductInfo.Paths as QUADARIO.EikonDM.Data.EikonPath4X;
            if (ep4x == null) { return false; }

            var pathFromParameter = InstallWorkflow.GetPathFromParameter();
            return String.Equals(pathFromParameter, ep4x.PendingUpdatesXmlFile, StringComparison.InvariantCultureIgnoreCase) ||
                   String.Equals(pathFromParameter, ep4x.PendingInstallWorkflowXmlFile, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Gets the addon uninstaller.
        /// </summary>
        /// <returns>PackageInstaller.</returns>
        internal static PackageInstaller GetAddonUninstaller()
        {
            // Needs a 4.x current product and otherwise returns null. Unlike the other factories
            // it has no catch, so exceptions from the providers reach the caller. MSI use comes
            // from the installed product's own version, not from a target.
            using (new BlocLog("PackageInstallerManager.GetAddonUninstaller"))
            {
                var m = ObjectProvider.GetInstance<IProductManager>();

                var product = m.GetCurrentProduct() as Data.Product.Product4X;

                if (product == null) return null;

                // Production instructed to privilege the package settings because the running user may not have the correct privileges (aka COR-873)
                bool isMachine = (product.ProductInfo.InstallType == "MACHINE");

                // 2. Which installation is used.
                var targetUseMsi = m.GetUseMsiFromVersion(product.Info.Version);

                // The service privilege check runs up front here, even when the branch taken does
                // not use it.
                var serviceHasPrivileges = IsServiceHasPrivileges();
                var system = ObjectProvider.GetInstance<ISystemTool>();
                var isAdmin = system.IsAdministrator();
                // Per-user removal never depends on admin rights or service privileges.
                if (isMachine)
                {
                    return targetUseMsi ? new QUADARIO.EikonDM.Controller.PackageInstaller.AddonUninstallation.AddonUninstaller() :
                        (!isAdmin && !serviceHasPrivileges)
                        ? new QUADARIO.EikonDM.Controller.PackageInstaller.AddonUninstallation.AddonUninstallerLessMSILessPrivileges() as PackageInstaller :
                        new QUADARIO.EikonDM.Controller.PackageInstaller.AddonUninstallation.AddonUninstallerLessMSI();
                }
                return targetUseMsi ? new QUADARIO.EikonDM.Controller.PackageInstaller.AddonUninstallation.AddonUninstallerPU() as PackageInstaller :
                    new QUADARIO.EikonDM.Controller.PackageInstaller.AddonUninstallation.AddonUninstallerPULessMSI();
            }
        }
    }
}
