/*
 * Works with Windows Installer through MSIUtilities. MsiTool finds the products that share an
 * upgrade code and wraps each as an MsiPackage. MsiPackage takes either a package file path or a
 * product code and resolves the other at construction, fixing ProductId and PackagePath for its
 * lifetime. Install and uninstall run with no installer UI. Each one names its log from the
 * package and the action inside the folder given at construction.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.IO;
using global::System.Linq;
using QUADARIO.EikonDM.Utilities;
using WindowsInstaller;

namespace QUADARIO.EikonDM.Tools.Msi
{
    /// <summary>
    /// Packages and installed products through Windows Installer (MSIUtilities). Products are
    /// named by product code, families of products by upgrade code.
    /// </summary>
    internal class MsiTool : IMsiTool
    {
        public IMsiPackage GetMsiPackage(string packageid, string logfilepath = "")
        {
            // A blank or whitespace id gives null, not a package.
            return string.IsNullOrWhiteSpace(packageid) ? null : new MsiPackage(packageid, logfilepath);
        }

        public IEnumerable<IMsiPackage> GetMsiPackages(string upgradeid, string logfilepath = "")
        {
            IList<string> productids;
            // The found flag is not checked; the result is built from whatever codes the list
            // holds.
            GetProductIdsByUpgradeId(upgradeid, out productids);
            // ToList builds every package now, and each constructor queries the installer at that
            // point.
            return productids.Select(productid => GetMsiPackage(productid, logfilepath)).ToList();
        }

        public bool IsProductInstalled(string upgradeid)
        {
            IList<string> productids;
            // True only when the lookup succeeds and at least one related product reports
            // installed; Any stops at the first.
            return GetProductIdsByUpgradeId(upgradeid, out productids) && productids.Any(MSIUtilities.ProductIsInstalled);
        }

        public bool GetProductIdsByUpgradeId(string upgradeid, out IList<string> productids)
        {
            var codes = new List<string>();
            // The list is passed by ref, so whatever the helper leaves in it becomes productids.
            bool found = MSIUtilities.GetProductCodeFromUpgradeCode(upgradeid, ref codes);
            productids = codes;
            return found;
        }

        public string GetWindowsInstallerCachePath(string productid, bool ispermachine)
        {
            return MSIUtilities.GetWindowsCacheTransformsLocation(productid, ispermachine);
        }

        public string RemoveTransformFromCommand(string command, out string transformPart)
        {
            // Set before the call so the out parameter always has a value even if the helper
            // leaves it unchanged.
            transformPart = string.Empty;
            return MSIUtilities.RemoveTransformFromCommand(command, ref transformPart);
        }

        public string GetProductInfo(string productCode, string propertyName)
        {
            return MSIUtilities.GetMsiProductInfo(productCode, propertyName);
        }
    }

    /// <summary>
    /// One package: an .msi or .msp file, or an installed product by its product code. With
    /// LogEnable the Windows Installer log goes to "name_Install.log" / "name_Uninstall.log" in the
    /// log folder.
    /// </summary>
    internal class MsiPackage : IMsiPackage
    {
        private readonly string _logFolder;

        public MsiPackage(string packageid, string logfilepath = "")
        {
            // A null folder becomes empty, so Path.Combine later yields the bare log file name.
            _logFolder = logfilepath ?? string.Empty;
            LogFilename = string.Empty;
            // An existing file is read as a package and its ProductCode property becomes
            // ProductId; anything else is taken as a product code, and the installer's
            // LocalPackage gives the cached package path.
            if (File.Exists(packageid))
            {
                PackagePath = packageid;
                string productCode = string.Empty;
                MSIUtilities.GetMSIProperty(packageid, "ProductCode", ref productCode);
                ProductId = productCode;
            }
            else
            {
                ProductId = packageid;
                PackagePath = MSIUtilities.GetMsiProductInfo(packageid, "LocalPackage");
            }
        }

        public string ProductId { get; private set; }
        public string PackagePath { get; private set; }
        public string LogFilename { get; private set; }
        public bool LogEnable { get; set; }

        /// <summary>
        /// Case-insensitive, so ".MSI" counts; an empty PackagePath makes both this and
        /// IsPatchPackage false.
        /// </summary>
        public bool IsFullPackage
        {
            get { return string.Equals(Path.GetExtension(PackagePath), ".msi", StringComparison.OrdinalIgnoreCase); }
        }

        public bool IsPatchPackage
        {
            get { return string.Equals(Path.GetExtension(PackagePath), ".msp", StringComparison.OrdinalIgnoreCase); }
        }

        public bool Install(string msiexecargs)
        {
            // The log name is computed, and LogFilename updated, even when logging is off;
            // LogEnable is passed on to decide.
            string log = NextLog(MSIUtilities.MSIAction.Install);
            // Only .msp takes the patch route; any other extension goes to product install.
            return IsPatchPackage
                ? MSIUtilities.InstallMSPPatch(PackagePath, log, msiexecargs, MsiUILevel.msiUILevelNone.ToString(), LogEnable)
                : MSIUtilities.InstallProduct(PackagePath, log, msiexecargs, MsiUILevel.msiUILevelNone.ToString(), LogEnable);
        }

        public bool Uninstall(string msiexecargs)
        {
            string log = NextLog(MSIUtilities.MSIAction.Uninstall);
            // Uses the product code when known, else the path; unlike Install, the log path itself
            // is emptied when logging is off.
            return MSIUtilities.msiUninstallProduct(string.IsNullOrEmpty(ProductId) ? PackagePath : ProductId, LogEnable ? log : string.Empty, msiexecargs);
        }

        /// <summary>
        /// A property of the package file, or of the installed product's cached package; empty
        /// and false when missing.
        /// </summary>
        public bool GetProperty(string propertyname, out string value)
        {
            value = string.Empty;
            // With no package path the helper is not called and false is returned.
            return !string.IsNullOrEmpty(PackagePath) && MSIUtilities.GetMSIProperty(PackagePath, propertyname, ref value);
        }

        public bool GetProductInfo(string attributename, out string value)
        {
            // Read from the installed product, not the file, and an empty answer counts as not
            // found.
            value = MSIUtilities.GetMsiProductInfo(ProductId, attributename);
            return !string.IsNullOrEmpty(value);
        }

        public bool IsInstalled()
        {
            // An empty ProductId, e.g. a file whose ProductCode could not be read, gives false
            // without asking the installer.
            return !string.IsNullOrEmpty(ProductId) && MSIUtilities.ProductIsInstalled(ProductId);
        }

        public bool QueryFirstRow(string query, out string[] values)
        {
            values = MSIUtilities.QueryFirstRow(PackagePath, query);
            // A null row means the query matched nothing or failed, and false is returned.
            return values != null;
        }

        public MsiInstallState GetFeatureState(string featurename)
        {
            return MSIUtilities.ReadExistingFeatureState(ProductId, featurename);
        }

        /// <summary>
        /// Nothing is held open: each call opens and releases the installer itself.
        /// </summary>
        public void Dispose()
        {
        }

        private string NextLog(MSIUtilities.MSIAction action)
        {
            // The name is based on the package path, or on the product code when there is no path;
            // each call overwrites LogFilename, so it names the latest action's log.
            LogFilename = Path.Combine(_logFolder, MSIUtilities.GetDefaultMsiLogFilename(string.IsNullOrEmpty(PackagePath) ? ProductId : PackagePath, action));
            return LogFilename;
        }
    }
}
