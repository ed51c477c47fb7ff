using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using QUADARIO.EikonDM.UI;
using WindowsInstaller;

namespace QUADARIO.EikonDM.Utilities
{
    /// <summary>
    /// Windows Installer calls through its automation object: installs, uninstalls, patches and
    /// queries of packages and installed products. Products are named by product code or by the
    /// path of their .msi.
    /// </summary>
    public static class MSIUtilities
    {
        public enum MSIAction
        {
            Install,
            Uninstall
        }

        private const string MsiLogMode = "voicewarmupx";
        private const int MsiRebootInitiated = 1641;
        private const int MsiRebootRequired = 3010;

        private static Installer CreateInstaller()
        {
            var installer = (Installer)Activator.CreateInstance(Type.GetTypeFromProgID("WindowsInstaller.Installer"));
            installer.UILevel = MsiUILevel.msiUILevelNone;
            return installer;
        }

        /// <summary>
        /// "name_Install.log" / "name_Uninstall.log" from the package path or name.
        /// </summary>
        public static string GetDefaultMsiLogFilename(string filepath, MSIAction action)
        {
            return Path.GetFileNameWithoutExtension(filepath) + "_" + action + ".log";
        }

        public static bool InstallProduct(string PackagePath, string logFile, string CommandToInstall, string UILevel, bool enableMsiLog)
        {
            try
            {
                Installer installer = CreateInstaller();
                installer.UILevel = ParseUILevel(UILevel);
                if (enableMsiLog && !string.IsNullOrEmpty(logFile))
                {
                    installer.EnableLog(MsiLogMode, logFile);
                }
                installer.InstallProduct(PackagePath, CommandToInstall ?? string.Empty);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Applies the patch to the products it targets.
        /// </summary>
        public static bool InstallMSPPatch(string PatchPath, string logFile, string CommandToInstall, string UILevel, bool enableMsiLog)
        {
            try
            {
                Installer installer = CreateInstaller();
                installer.UILevel = ParseUILevel(UILevel);
                if (enableMsiLog && !string.IsNullOrEmpty(logFile))
                {
                    installer.EnableLog(MsiLogMode, logFile);
                }
                installer.ApplyPatch(PatchPath, null, MsiInstallType.msiInstallTypeDefault, CommandToInstall ?? string.Empty);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the product (REMOVE=ALL) with the extra properties of passcommand, through its
        /// cached package when given a product code.
        /// </summary>
        public static bool msiUninstallProduct(string ProductGUID_or_MsiPath, string LogFile, string passcommand = "")
        {
            try
            {
                string package = File.Exists(ProductGUID_or_MsiPath) ? ProductGUID_or_MsiPath : GetMsiProductInfo(ProductGUID_or_MsiPath, "LocalPackage");
                if (string.IsNullOrEmpty(package))
                {
                    return false;
                }
                Installer installer = CreateInstaller();
                if (!string.IsNullOrEmpty(LogFile))
                {
                    installer.EnableLog(MsiLogMode, LogFile);
                }
                installer.InstallProduct(package, ("REMOVE=ALL " + passcommand).Trim());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool ProductIsInstalled(string ProductGUID_or_MsiPath)
        {
            string productCode = ProductGUID_or_MsiPath;
            if (File.Exists(ProductGUID_or_MsiPath) && !GetMSIProperty(ProductGUID_or_MsiPath, "ProductCode", ref productCode))
            {
                return false;
            }
            try
            {
                MsiInstallState state = CreateInstaller().get_ProductState(productCode);
                return state == MsiInstallState.msiInstallStateDefault || state == MsiInstallState.msiInstallStateLocal;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Whether a product of the package's upgrade code is installed.
        /// </summary>
        public static bool ProductIsInstalledFromUpgradeCode(string msiFile)
        {
            string upgradeCode = string.Empty;
            var productCodes = new List<string>();
            return GetMSIProperty(msiFile, "UpgradeCode", ref upgradeCode) && GetProductCodeFromUpgradeCode(upgradeCode, ref productCodes);
        }

        public static bool GetProductCodeFromUpgradeCode(string UpgradeCode, ref List<string> ProductCodes)
        {
            try
            {
                foreach (object productCode in CreateInstaller().get_RelatedProducts(UpgradeCode))
                {
                    ProductCodes.Add(productCode.ToString());
                }
                return ProductCodes.Count > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A property of an installed product (e.g. "VersionString", "LocalPackage"); empty when
        /// unknown.
        /// </summary>
        public static string GetMsiProductInfo(string msiGUID, string msiProperty)
        {
            try
            {
                return CreateInstaller().get_ProductInfo(msiGUID, msiProperty) ?? string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static MsiInstallState ReadExistingFeatureState(string productCode, string featureName)
        {
            try
            {
                return CreateInstaller().get_FeatureState(productCode, featureName);
            }
            catch (Exception)
            {
                return MsiInstallState.msiInstallStateUnknown;
            }
        }

        public static bool GetMSIProperty(string msiFile, string msiProperty, ref string returnValue)
        {
            return GetMSISingleQueryResult(msiFile, "SELECT `Value` FROM `Property` WHERE `Property`=?", ref returnValue, msiProperty);
        }

        /// <summary>
        /// The first field of the first row the query returns from the package; the values are
        /// given to the query's ? markers in order.
        /// </summary>
        public static bool GetMSISingleQueryResult(string msiFile, string queryString, ref string returnValue, params string[] values)
        {
            string[] row = QueryFirstRow(msiFile, queryString, values);
            if (row == null || row.Length == 0)
            {
                return false;
            }
            returnValue = row[0];
            return true;
        }

        /// <summary>
        /// The fields of the first row the query returns, joined by the first separator.
        /// </summary>
        public static bool GetMSISingleLineQueryResult(string msiFile, string queryString, ref string returnValue, char[] separator)
        {
            string[] row = QueryFirstRow(msiFile, queryString);
            if (row == null)
            {
                return false;
            }
            returnValue = string.Join(separator != null && separator.Length > 0 ? separator[0].ToString() : string.Empty, row);
            return true;
        }

        /// <summary>
        /// The fields of the first row, or null when the package cannot be read or the query finds
        /// nothing. The values are given to the query's ? markers in order.
        /// </summary>
        public static string[] QueryFirstRow(string msiFile, string queryString, params string[] values)
        {
            try
            {
                Installer installer = CreateInstaller();
                Database database = installer.OpenDatabase(msiFile, MsiOpenDatabaseMode.msiOpenDatabaseModeReadOnly);
                View view = database.OpenView(queryString);
                Record parameters = null;
                if (values != null && values.Length > 0)
                {
                    parameters = installer.CreateRecord(values.Length);
                    for (int field = 1; field <= values.Length; field++)
                    {
                        parameters[field] = values[field - 1];
                    }
                }
                view.Execute(parameters);
                Record record = view.Fetch();
                view.Close();
                return record == null ? null : Enumerable.Range(1, record.FieldCount).Select(field => record[field]).ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Takes the TRANSFORMS=... part out of a command line: the rest is returned and the part
        /// goes to transformPart ("A=1 TRANSFORMS=\"x.mst\" B=2" gives "A=1 B=2").
        /// </summary>
        public static string RemoveTransformFromCommand(string command, ref string transformPart)
        {
            Match match = Regex.Match(command ?? string.Empty, "TRANSFORMS=(\"[^\"]*\"|\\S*)", RegexOptions.IgnoreCase);
            transformPart = match.Success ? match.Value : string.Empty;
            return match.Success ? Regex.Replace(command.Remove(match.Index, match.Length), "\\s{2,}", " ").Trim() : command;
        }

        /// <summary>
        /// Where Windows Installer caches a product's transforms: under %WINDIR%\Installer for a
        /// per-machine install, under the user's roaming Microsoft\Installer otherwise.
        /// </summary>
        public static string GetWindowsCacheTransformsLocation(string baselineProductCode, bool isPerMachine)
        {
            string root = isPerMachine
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Installer")
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "Installer");
            return Path.Combine(root, baselineProductCode);
        }

        /// <summary>
        /// -1 when the installer failed or its log reports an error, 1 when it asks for a reboot,
        /// 0 otherwise; the outcome is told to the UI with the given message ids.
        /// </summary>
        public static int AnalyseMsiLogStatus(bool msiStatus, string logFilepath, string failedMessageId, string successMessageId, IUIObject theUIObject = null)
        {
            int returnCode = msiStatus ? 0 : -1;
            if (msiStatus && File.Exists(logFilepath))
            {
                Match last = Regex.Matches(File.ReadAllText(logFilepath), @"MainEngineThread is returning (\d+)").Cast<Match>().LastOrDefault();
                returnCode = last == null ? 0 : int.Parse(last.Groups[1].Value);
            }
            if (returnCode == MsiRebootInitiated || returnCode == MsiRebootRequired)
            {
                returnCode = 1;
            }
            else if (returnCode != 0)
            {
                returnCode = -1;
            }
            if (theUIObject != null)
            {
                string message = Messages.Messages.ResourceManager.GetString(returnCode < 0 ? failedMessageId : successMessageId) ?? string.Empty;
                if (returnCode < 0)
                {
                    theUIObject.Error(message);
                }
                else
                {
                    theUIObject.Information(message);
                }
            }
            return returnCode;
        }

        private static MsiUILevel ParseUILevel(string uiLevel)
        {
            MsiUILevel level;
            return Enum.TryParse(uiLevel, true, out level) ? level : MsiUILevel.msiUILevelNone;
        }
    }
}
