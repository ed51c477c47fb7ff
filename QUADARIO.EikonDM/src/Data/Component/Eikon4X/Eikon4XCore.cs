/*
 * Describes the core 4.x component: its name, type, version and build come from the first entry of
 * an updates-history XML in the setup folder, and it installs by applying .reg files, optionally
 * registering a public API and adding the bin folder to the machine PATH, then running its MSI.
 * Install runs the registry steps in a fixed order and stops at the first failure; Uninstall
 * removes registrations best-effort, strips the bin folder from PATH and always reports success.
 * SuppressMsi must be called before Install or Uninstall to skip the MSI step. The MSI and PATH
 * steps read Product's paths, so Product must be set first.
 */
namespace QUADARIO.EikonDM.Data.Component.Eikon4X
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using Tools.Msi;
    using Tools.Reg;
    using Xml;

    /// <summary>
    /// Eikon v4.x core component
    /// </summary>
    internal class Eikon4XCore : Eikon4XComponent
    {
        /// <summary>
        /// _hasPublicApi adds the public API .reg step, the PATH update and PUBLIC_API=1;
        /// _hasRussSvc only sets REGISTER_SERVICE=1 on the MSI command line.
        /// </summary>
        private readonly bool _hasPublicApi;
        private readonly bool _hasRussSvc;
        /// <summary>
        /// Not readonly, because SuppressMsi changes it after construction.
        /// </summary>
        private bool _suppressMsi;

        #region ctors
        
        /// <summary>
        /// A missing file, a failed load or an empty or null first update returns early and leaves
        /// the base constructor's values, including StringId.
        /// </summary>
        internal Eikon4XCore(string setupPath, bool isPerMachine, bool hasPublicApi, bool hasRussSvc, bool is64Bit = false)
            : base(setupPath, isPerMachine, is64Bit)
        {
            _hasPublicApi = hasPublicApi;
            _hasRussSvc = hasRussSvc;
            _suppressMsi = false;

            var updateHistoryXml = PathTool.Combine(setupPath, "Root.XML", "UpdatesHistory.xml");
            if (!FileTool.Exists(updateHistoryXml))
            {
                return;
            }

            if (!XmlSerializer.TryLoad(updateHistoryXml, out UpdateHistoryXml updateHistory))
            {
                return;
            }

            if (updateHistory.Updates == null)
            {
                return;
            }

            if (updateHistory.Updates.Length <= 0 ||
                updateHistory.Updates[0] == null)
            {
                return;
            }

            Name = updateHistory.Updates[0].Name != null ? updateHistory.Updates[0].Name.Trim() : string.Empty;
            Type = updateHistory.Updates[0].Type != null ? updateHistory.Updates[0].Type.Trim() : string.Empty;
            Version = updateHistory.Updates[0].Version != null ? updateHistory.Updates[0].Version.Trim() : string.Empty;
            BuildNumber = updateHistory.Updates[0].Build != null ? updateHistory.Updates[0].Build.Trim() : string.Empty;
            // Overwrites the base StringId, e.g. Version "4.0.12" gives "EIKON4.0.12"; an empty
            // version gives just "EIKON".
            StringId = "EIKON" + Version;
        }
        #endregion
        #region Interface Impl

        public override bool Install()
        {
            if (!InstallRegistry())
            {
                return false;
            }

            // With the MSI suppressed, success of the registry steps alone is the result.
            if (_suppressMsi)
            {
                return true;
            }

            return InstallMsi();
        }

        /// <summary>
        /// The results of the steps are ignored and true is always returned.
        /// </summary>
        public override bool Uninstall()
        {
            UninstallRegistry();

            // Runs even without a public API; for per-user installs it returns at once.
            UpdateEnvironmentVariable(false);

            if (!_suppressMsi)
            {
                UninstallMsi();
            }

            return true;
        }

        #endregion

        #region Implementation

        internal void SuppressMsi(bool suppress)
        {
            _suppressMsi = suppress;
        }

        private bool InstallRegistry()
        {
            RegFileArguments arguments = null;
            // Without a Product, null arguments are passed to every .reg install.
            if (Product != null)
            {
                // arguments required by public API registration
                arguments = new RegFileArguments
                {
                    InstallDir = Product.Info.Paths.InstallFolder,
                    ProductCode = Product.Info.Uuid,
                    ProductName = Product.Info.Name,
                    ParentInstallDir = Product.Info.Paths.InstallRootFolder
                };
            }

            var regFileName = IsPerMachine ? "Eikon_Registration_PerMachine_full.reg" : "Eikon_Registration_PerUser_full.reg";
            // Files are matched by case-insensitive name suffix in RegistryFilePaths; the first
            // match is used and a missing one fails the install.
            var registrationFilePath = RegistryFilePaths.FirstOrDefault(regfile => regfile != null && regfile.EndsWith(regFileName, StringComparison.OrdinalIgnoreCase));
            if (registrationFilePath == null)
            {
                return false;
            }

            if (!RegistryTool.InstallFromRegFile(registrationFilePath, Is64Bit, false, arguments))
            {
                return false;
            }

            var commonActiveSetupFilePath = RegistryFilePaths.FirstOrDefault(regfile => regfile != null && regfile.EndsWith("Eikon_CommonOffice_ActiveSetup_full.reg", StringComparison.OrdinalIgnoreCase));
            if (commonActiveSetupFilePath == null)
            {
                return false;
            }

            // The active-setup file gets IsPerMachine as its third argument, whereas the
            // registration and public API files always get false.
            if (!RegistryTool.InstallFromRegFile(commonActiveSetupFilePath, Is64Bit, IsPerMachine, arguments))
            {
                return false;
            }

            if (_hasPublicApi)
            {
                var publicApiRegFilePath = RegistryFilePaths.FirstOrDefault(regfile => regfile != null &&
                    regfile.EndsWith("Eikon_PublicAPI_Registration_full.reg", StringComparison.OrdinalIgnoreCase));
                if (publicApiRegFilePath == null)
                {
                    return false;
                }

                // The public API registration is allowed only per machine; a per-user install with
                // a public API fails here after the first two .reg files are already applied.
                if (!IsPerMachine)
                {
                    return false;
                }

                if (!RegistryTool.InstallFromRegFile(publicApiRegFilePath, Is64Bit, false, arguments))
                {
                    return false;
                }

                // PATH is changed only when a public API is registered, and that update's outcome
                // becomes the registry step's result.
                return UpdateEnvironmentVariable(true);
            }

            return true;
        }

        private bool InstallMsi()
        {
            if (string.IsNullOrWhiteSpace(MsiFilePath))
            {
                return false;
            }

            using (var msi = MsiTool.GetMsiPackage(MsiFilePath, Product.Info.Paths.LogsFolder))
            {
                if (msi == null)
                {
                    return false;
                }

                var argument = new StringBuilder();
                argument.Append(msi.IsInstalled() ? "REINSTALL=ALL REINSTALLMODE=vomus CALLEDBYDM=1" : " REBOOT=ReallySuppress CALLEDBYDM=1");
                argument.Append(" INSTALLDIR=\"");
                // Unlike the add-on, INSTALLDIR is the install root itself, not a subfolder named
                // after the install name.
                argument.Append(Product.Info.Paths.InstallRootFolder);
                argument.Append("\"");
                argument.Append(" ALLUSERS=");
                argument.Append(IsPerMachine ? "1" : "\"\"");
                argument.Append(" PUBLIC_API=");
                argument.Append(_hasPublicApi ? "1" : "0");
                argument.Append(" REGISTER_SERVICE=");
                argument.Append(_hasRussSvc ? "1" : "0");

                if (MstFilePaths.Count > 0)
                {
                    argument.Append(" TRANSFORMS=\"");
                    argument.Append(MstFilePaths[0]);
                    argument.Append("\"");
                }

                // FriendlyVersionName is read from the package only after a successful install; a
                // missing property leaves the earlier value and still returns true.
                if (msi.Install(argument.ToString()))
                {
                    // Feature: Container APIs
                    // After MSI is installed, read version format
                    if (msi.GetProperty("FriendlyVersionName", out var property))
                    {
                        FriendlyVersionName = property;
                    }

                    return true;
                }
            }

            // Reached only when Install on the package returned false.
            return false;
        }

        /// <summary>
        /// Mirrors InstallRegistry with the same file choice, but skips missing files and ignores
        /// each result instead of stopping.
        /// </summary>
        private void UninstallRegistry()
        {
            var regFileName = IsPerMachine ? "Eikon_Registration_PerMachine_full.reg" : "Eikon_Registration_PerUser_full.reg";
            var registrationFilePath = RegistryFilePaths.FirstOrDefault(regfile => regfile != null &&
                regfile.EndsWith(regFileName, StringComparison.OrdinalIgnoreCase));
            if (registrationFilePath != null)
            {
                // The flag arguments differ per file: true, true for the registration file,
                // IsPerMachine and false for active setup, and false, false for the public API.
                RegistryTool.UninstallFromRegFile(registrationFilePath, Is64Bit, true, true);
            }

            var commonActiveSetupFilePath = RegistryFilePaths.FirstOrDefault(regfile => regfile != null &&
                regfile.EndsWith("Eikon_CommonOffice_ActiveSetup_full.reg", StringComparison.OrdinalIgnoreCase));
            if (commonActiveSetupFilePath != null)
            {
                RegistryTool.UninstallFromRegFile(commonActiveSetupFilePath, Is64Bit, IsPerMachine, false);
            }

            if (_hasPublicApi)
            {
                // uninstall public api registration if has
                var publicApiRegFilePath = RegistryFilePaths.FirstOrDefault(regfile => regfile != null &&
                    regfile.EndsWith("Eikon_PublicAPI_Registration_full.reg", StringComparison.OrdinalIgnoreCase));
                if (publicApiRegFilePath != null)
                {
                    RegistryTool.UninstallFromRegFile(publicApiRegFilePath, Is64Bit, false, false);
                }
            }
        }

        private void UninstallMsi()
        {
            // we can not call uninstall action in Eikon4XCore component directly, 
            // the uninstall will be implemented by install workflow
            return;
        }

        /// <summary>
        /// Update eikon environment variable, only support PERMACHINE.
        /// </summary>
        /// <param name="isInstall">true for install, false for uninstall</param>
        /// <returns>True means success, false means failed</returns>
        private bool UpdateEnvironmentVariable(bool isInstall)
        {
            // Per-user installs never touch PATH, so both install and uninstall report success
            // here.
            if (!IsPerMachine)
            {
                return true;
            }

            SystemTool.GetSystemEnvironmentVariable("path", out var oldPath);
            var newPath = oldPath;

            var eikonPath = Product.Info.Paths.BinFolder;
            var eikonPath64 = Product.Info.Paths.BinFolder;

            // A bare "bin" value is skipped so that short, generic text is not stripped from PATH.
            // If the guard fails, newPath keeps the value of oldPath.
            if (!string.IsNullOrEmpty(eikonPath64) && eikonPath64.ToLower() != "bin")
            {
                // Removing both the "dir;" and ";dir" forms drops an existing entry wherever it
                // sits. Example: PATH "C:\A;C:\B\Bin;C:\C" with BinFolder "C:\B\Bin" becomes
                // "C:\A;C:\C". String.Replace compares ordinally, so an entry that differs only in
                // case stays.
                newPath = newPath.Replace(eikonPath64 + ";", "");
                newPath = newPath.Replace(";" + eikonPath64, "");
            }

            if (!string.IsNullOrEmpty(eikonPath) && eikonPath.ToLower() != "bin")
            {
                newPath = newPath.Replace(eikonPath + ";", "");
                newPath = newPath.Replace(";" + eikonPath, "");
            }

            if (isInstall)
            {
                if (string.IsNullOrEmpty(eikonPath64))
                {
                    return false;
                }

                // Install prepends, so the same example gives "C:\B\Bin;C:\A;C:\C"; if the entry
                // was already first, removal and prepending rebuild the old string and nothing is
                // written.
                newPath = eikonPath64 + ";" + newPath;
            }

            // An unchanged value is not written, e.g. on uninstall when the folder was never in
            // PATH.
            if (newPath == oldPath)
            {
                return true;
            }

            try
            {
                // A false return is only logged and the method still reports success; only an
                // exception writes the old PATH back and returns false.
                if (SystemTool.SetSystemEnvironmentVariable("Path", newPath))
                {
                    Log.Logger.Instance.Information("{0} -> success", MethodBase.GetCurrentMethod().Name);
                }
                else
                {
                    Log.Logger.Instance.Warning("Cannot append environment variable");
                }
            }
            catch (Exception e)
            {
                Log.Logger.Instance.Warning("{0} -> fails, error message: {1}",
                    MethodBase.GetCurrentMethod().Name, e.Message);

                // rollback env path
                SystemTool.SetSystemEnvironmentVariable("Path", oldPath);
                return false;
            }

            return true;
        }
        #endregion
    }
}
