/*
 * Windows Installer helpers. They install and uninstall by product code or package path, check
 * installed state, run property and query lookups against MSI files, analyse install logs, and map
 * upgrade codes to product codes. Query methods return a bool and pass their results back through
 * ref parameters.
 */
using System.Collections.Generic;
using System.Windows;


using WindowsInstaller;
using QUADARIO.EikonDM.UI;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace QUADARIO.EikonDM.Utilities
{
    public interface IMSIUtilities
    {
        bool msiUninstallProduct(string ProductGUID_or_MsiPath, string LogFile, string passcommand = "");
        string GetDefaultMsiLogFilename(string filepath, MSIUtilities.MSIAction action);
        bool ProductIsInstalled(string ProductGUID_or_MsiPath);
        bool InstallProduct(string PackagePath, string logFile, string CommandToInstall, string UILevel, bool enableMsiLog);
        /// <summary>
        /// Takes the MSI status, the log path and the failure and success message identifiers.
        /// theUIObject is optional and defaults to null.
        /// </summary>
        int AnalyseMsiLogStatus(bool msiStatus, string logFilepath, string failedMessageId, string successMessageId, IUIObject theUIObject = null);
        bool GetMSIProperty(string msiFile, string msiProperty, ref string returnValue);
        bool GetMSISingleQueryResult(string msiFile, string queryString, ref string returnValue);
        /// <summary>
        /// separator lists the characters used to split the single-line query result.
        /// </summary>
        bool GetMSISingleLineQueryResult(string msiFile, string queryString, ref string returnValue, char[] separator);

        bool ProductIsInstalledFromUpgradeCode(string msiFile);
        string GetMsiProductInfo(string msiGUID, string msiProperty);
        WindowsInstaller.MsiInstallState ReadExistingFeatureState(string productCode, string featureName);


        /// <summary>
        /// Returns the command with its transform part taken out and passes that part back through
        /// ref transformPart.
        /// </summary>
        string RemoveTransformFromCommand(string command, ref string transformPart);
        bool GetProductCodeFromUpgradeCode(string UpgradeCode, ref List<string> ProductCodes);
        string GetWindowsCacheTransformsLocation(string baselineProductCode, bool isPerMachine);
    }

}
