/*
 * Registers and unregisters an Eikon4X add-on through .reg files, chosen by per-machine or
 * per-user scope. Install finds the matching registration file in RegistryFilePaths and passes it
 * to RegistryTool, with arguments built by an overridable method. Uninstall first runs an optional
 * per-machine uninstall file. It then removes the keys listed in the scope's registration file,
 * except the Datastream root keys, and deletes the root key computed in the constructor. Finally
 * it clears an environment variable.
 */
using System;
using System.Linq;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.Reg;

namespace QUADARIO.EikonDM.Data.Component.Eikon4X
{
    internal class DataStreamAddon : Eikon4XAddon
    {
        internal DataStreamAddon(string setupPath, bool isPerMachine, bool is64Bit)
            : base(setupPath, isPerMachine, is64Bit)
        {
            string rootKey = isPerMachine ? "HKLM" : "HKCU";
            // The Wow6432Node branch is taken when is64Bit is true, so a per-user 64-bit add-on
            // yields "HKCU\SOFTWARE\Wow6432Node\Datastream".
            _rootKey = (is64Bit) ? rootKey + @"\SOFTWARE\Wow6432Node\Datastream" : rootKey + @"\SOFTWARE\Datastream";
        }

        private readonly string _rootKey;

        protected virtual RegFileArguments GetRegFileArguments()
        {
            RegFileArguments argument = null;
            // With no Product the result stays null, and InstallRegistry passes that null on to
            // InstallFromRegFile unchanged.
            if (Product != null)
            {
                argument = new RegFileArguments
                {
                    InstallDir = Product.Info.Paths.InstallFolder,
                    ProductCode = Product.Info.Uuid,
                    ProductName = Product.Info.Name,
                    ParentInstallDir = Product.Info.Paths.InstallRootFolder
                };
            }
            return argument;
        }

        protected override bool InstallRegistry()
        {
            RegFileArguments registryArguments = GetRegFileArguments();

            string regFileName = IsPerMachine ? "DatastreamForOffice_Registration_PerMachine_full.reg" : "DatastreamForOffice_Registration_PerUser_full.reg";
            // Matches by case-insensitive suffix, so the file can live in any folder. Null entries
            // are skipped, and the first match wins.
            string regFilePath = RegistryFilePaths.FirstOrDefault(regfile => regfile != null && regfile.EndsWith(regFileName, StringComparison.OrdinalIgnoreCase));

            // A missing registration file fails the install before anything in the registry is
            // touched.
            if (regFilePath == null)
            {
                // file not found
                return false;
            }

            return RegistryTool.InstallFromRegFile(regFilePath, Is64Bit, false, registryArguments, null);
        }

        protected override bool UninstallRegistry()
        {
            string regFileName;

            if (IsPerMachine)
            {
                // only run special uninstall.Reg for DatastreamForOffice in case Datastream-SPLWorks is installed
                var uninstallRegFilePath = RegistryFilePaths.FirstOrDefault(regfile => regfile != null && regfile.EndsWith("Uninstall_DatastreamForOffice_Registration_full.reg", StringComparison.OrdinalIgnoreCase));
                if (uninstallRegFilePath != null)
                {
                    // Its result is ignored, and it runs before the scope's own registration file
                    // is processed.
                    RegistryTool.UninstallFromRegFile(uninstallRegFilePath, Is64Bit, true, false, null);
                }
                regFileName = "DatastreamForOffice_Registration_PerMachine_full.reg";
            }
            else
            {
                regFileName = "DatastreamForOffice_Registration_PerUser_full.reg";
            }

            // If no file matches, the key-by-key removal is skipped and only the root key and
            // environment variable are cleared.
            var regFilePath = RegistryFilePaths.FirstOrDefault(regfile => regfile != null && regfile.EndsWith(regFileName, StringComparison.OrdinalIgnoreCase));

            // For the moment Installation must be valid.
            if (regFilePath != null && !UninstallRegistryWithRestriction(regFilePath, Is64Bit))
            {
                // UninstallRegistryWithRestriction returns false only when the file cannot be
                // parsed, which is why this is logged as corruption.
                Logger.Instance.Warning("Registry file {0} is corrupted.", regFilePath);
            }

            // removes Key for Datastream since
            // after uninstall of DataStream for Office there should be nothing left for Datastream anymore
            ((IRegistry)RegistryTool).RemoveKey(_rootKey, false, false);

            // Passing null clears the variable. A failure here only logs a warning.
            if (!SystemTool.SetUserEnvironmentVariable("ENV_DFOADDIN_SETUP_PATH", null))
            {
                Logger.Instance.Warning("Cannot delete environment variable for DFO AddOn");
            }

            // Returns true whatever the earlier steps reported.
            return true;
        }

        /// <summary>
        /// Uninstall only some specific keys from the reg file.
        /// </summary>
        /// <param name="regFile"></param>
        /// <param name="is64Bit"></param>
        /// <returns></returns>
        private bool UninstallRegistryWithRestriction(string regFile, bool is64Bit)
        {
            KeyEntry[] keys;

            // On a parse failure nothing is removed and the caller logs a warning.
            if (!RegistryTool.ParseRegFile(regFile, out keys, null))
            {
                return false;
            }

            // The four Datastream root keys are filtered out by exact, case-insensitive full path.
            // This keeps them from being removed here, since UninstallRegistry removes the root
            // key itself afterwards.
            var keyPaths = keys.Select(key => key.FullPath).Where(path =>
                !path.Equals(@"HKEY_CURRENT_USER\Software\Datastream", StringComparison.OrdinalIgnoreCase) &&
                !path.Equals(@"HKEY_CURRENT_USER\SOFTWARE\Wow6432Node\Datastream", StringComparison.OrdinalIgnoreCase) &&
                !path.Equals(@"HKEY_LOCAL_MACHINE\SOFTWARE\Datastream", StringComparison.OrdinalIgnoreCase) &&
                !path.Equals(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Datastream", StringComparison.OrdinalIgnoreCase));

            foreach (var keyPath in keyPaths)
            {
                // A key that cannot be removed is only traced and does not change the true result.
                if (!((IRegistry)RegistryTool).RemoveKey(keyPath, true, is64Bit))
                {
                    Logger.Instance.Trace("Cannot delete registry key -> {0}", keyPath);
                }
            }
            return true;
        }
    }
}
