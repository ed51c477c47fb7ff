/*
 * Windows Installer access: IMsiTool finds packages by product or upgrade code and reads installer
 * cache paths and product info, while IMsiPackage covers one package for install, uninstall,
 * property queries and feature state, and must be disposed.
 */
using System;
using System.Collections.Generic;
using WindowsInstaller;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Tools.Msi
{
    public interface IMsiTool
    {
        IMsiPackage GetMsiPackage(string packageid, string logfilepath = "");
        /// <summary>
        /// One upgrade code can cover several product codes, hence a sequence here and an IList
        /// below.
        /// </summary>
        IEnumerable<IMsiPackage> GetMsiPackages(string upgradeid, string logfilepath = "");
        bool IsProductInstalled(string upgradeid);
        /// <summary>
        /// Use productids only when the call returns true.
        /// </summary>
        bool GetProductIdsByUpgradeId(string upgradeid, out IList<string> productids);
        string GetWindowsInstallerCachePath(string productid, bool ispermachine);
        string RemoveTransformFromCommand(string command, out string transformPart);
        string GetProductInfo(string productCode, string propertyName);
    }

    public interface IMsiPackage : IDisposable
    {
        string ProductId { get; }
        string PackagePath { get; }
        string LogFilename { get; }
        bool IsFullPackage { get; }
        bool IsPatchPackage { get; }
        bool LogEnable { get; set; }

        bool Install(string msiexecargs);
        bool Uninstall(string msiexecargs);
        bool GetProperty(string propertyname, out string value);
        bool GetProductInfo(string attributename, out string value);
        bool IsInstalled();
        bool QueryFirstRow(string query, out string[] values);
        MsiInstallState GetFeatureState(string featurename);
    }
}
