/*
 * Declares the public product manager together with two internal shortcut managers.
 * IProductManager covers many product operations: starting, creating and preparing products,
 * checking install state, reading and updating XML and registry data, and returning folder paths
 * and install information. Most checks return bool, and two methods also use out parameters.
 * IShortcutManager works by component name. IShortcutManagerEx splits shortcut work by scenario:
 * fresh install, upgrade or rollback, add-ons only, and removal.
 */
using System.Collections.Generic;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.Controller.Info;
using QUADARIO.EikonDM.Tools.Reg;
using EikonRootXml = QUADARIO.EikonDM.Data.Xml.EikonRootXml;

namespace QUADARIO.EikonDM.Controller
{
    using QUADARIO.EikonDM.Data.Product;
    using QUADARIO.EikonDM.Data.Xml;
    using QUADARIO.EikonDM.Tools;
    using QUADARIO.EikonDM.Data;

    /// <summary>
    /// Skip is a value of its own, so a switch on this enum has three cases to handle.
    /// </summary>
    public enum ProductDeclarationMethod { Msi, EikonDm, Skip };

    public interface IProductManager
    {
        /// <summary>
        /// Both parameters default to null, so Start() with no arguments is a valid call.
        /// </summary>
        int Start(Product product = null, string additionalParam = null);

        void StartProductFromButton();
        Product GetBackupProduct();
        Product GetCurrentProduct();
        Product GetPendingProduct();
        Product GetToBeInstalledProduct();

        /// <summary>
        /// Only packageVersion and folderName are required, and the three path parameters default
        /// to empty strings rather than null.
        /// </summary>
        Product CreateProduct(string packageVersion, string folderName, string installPath = "", string cachePath = "", string logPath = "");

        /// <summary>
        /// current defaults to null and rollback to false, so a caller can pass only the target.
        /// </summary>
        bool PrepareProduct(Product target, Product current = null, bool rollback = false);
        bool UpdateHistory(Product target, Product current = null, Product backup = null);
        /// <summary>
        /// The bool reports the outcome, and name and version carry the two values taken from
        /// stringId.
        /// </summary>
        bool SplitStringId(string stringId, out string name, out string version);
        bool IsPendingInstallation();
        bool IsProductInstalled();
        bool IsCurrentProductChecksumValid();
        bool IsPerMachineInstallType();

        bool GetTargetUseMsi();
        bool UpdateEikonXml();
        /// <summary>
        /// Uses the same pattern: a bool result, with the chosen version returned through the out
        /// parameter.
        /// </summary>
        bool SelectRollBackVersion(out string version);
        bool CheckServicePrivilegeAndRegistryChanges(string targetSetupFolder, string stringID = "");
        bool IsInstallRegkeysAndAddRemoveProgram();
        bool GetUseMsiFromCurrentProduct();
        bool GetUseMsiFromVersion(string version);

        void UpdateProducts();
        void CreateToBeInstalledProduct(string pathToInstallWorkflow = "");
        void RunSwitchoverTool();

        string GetAvailableSxsName(string installPath);
        string GetPendingUpdateXmlPath();
        string GetCurrentInstallFolder();
        string GetDisplayMode();
        string GetToInstallFolder();
        string GetTargetSetupFolderPath();
        string GetInstallFolder();
        string GetExistingAddOnStringID(string addonStringId);
        string GetTargetVersion();

        CurrentUseMsiValue GetCurrentUseMsi();

        EikonPath GetTargetEikonPath();
        QUADARIO.EikonDM.Data.Xml.EikonRootXml GetEikonRootXml();
        IInstallInfo GetInstallInfo();

        IEnumerable<string> GetBelowEikon4PerUserInstallLocation(bool includeCurrentUser = false);
        /// <summary>
        /// Both location methods default includeCurrentUser to false, so a caller must pass true to
        /// get the other setting.
        /// </summary>
        IEnumerable<string> GetPerUserInstallLocation(bool includeCurrentUser = false);

        void RemovePendingUpdatesBecauseOf(int errorCode);

        /// <summary>
        /// stringId defaults to an empty string, as it does in
        /// CheckServicePrivilegeAndRegistryChanges.
        /// </summary>
        UpdateRegistryValue CompareRegistryKeysWithCurrentProduct(EikonPath targetPath4X, string stringId = "");
    }

    /// <summary>
    /// This interface is internal, unlike IProductManager, and each of its methods returns bool.
    /// </summary>
    internal interface IShortcutManager
    {
        bool ManageShortcuts(string componentName);
        bool UninstallShortcuts(string componentName);
        bool PrepareEikonShortcuts(string componentName, string previousComponentName = "");
        bool UpdateShortcutsInfoToTargetVersion(string componentName);
    }

    internal interface IShortcutManagerEx
    {
        /// <summary>
        /// For Fresh install
        /// </summary>
        bool PrepareCoreShortcutsForFresh(string setupCacheFolder);

        /// <summary>
        /// For Fresh install
        /// </summary>
        bool PrepareAddOnShortcutsForFresh(string setupCacheFolder, string stringId);

        /// <summary>
        /// The Install methods take both an install folder and a setup cache folder, while the
        /// Prepare methods take only setup cache folders.
        /// </summary>
        bool InstallCoreShortcuts(string installfolder,string setupCacheFolder);
        bool InstallAddOnShortcuts(string installfolder,string setupCacheFolder,string stringId);

        /// <summary>
        /// For Upgrade/Rollback Eikon
        /// </summary>
        bool PrepareCoreShortcutsForUpgrade(string currentSetupCacheFolder, string targetSetupCacheFolder);
        
        /// <summary>
        /// For Upgrade/Rollback Add-on
        /// </summary>
        bool PrepareAddOnShortcutsForUpgrade(string currentSetupCacheFolder, string targetSetupCacheFolder, string componentName);

        /// <summary>
        /// For Upgrrade Add-Ons Only
        /// </summary>
        bool PrepareShortcutsForUpgradeAddOnsOnly(string currentSetupCacheFolder, IEnumerable<InstallComponent> cuurentInstalleddAddOns, string targetSetupCacheFolder);


        bool RemoveCurrentlyInstalledShortcuts(string currentSetupCacheFolder);
        /// <summary>
        /// There are two Core overloads: this one takes only the folder, and the next one adds
        /// deleteRootFolder.
        /// </summary>
        bool RemoveCurrentlyInstalledShortcutsCore(string currentSetupCacheFolder);
        bool RemoveCurrentlyInstalledShortcutsCore(string currentSetupCacheFolder, bool deleteRootFolder);
        bool RemoveCurrentlyInstalledShortcutsAddOn(string currentSetupCacheFolder, string stringId);

        /// <summary>
        /// Returns a path chosen for the given setup folder.
        /// </summary>
        string SelectEikonShortcutFilePath(string setupFolder);
    }
}
