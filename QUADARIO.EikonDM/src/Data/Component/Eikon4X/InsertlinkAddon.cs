/*
 * Installs and removes the registry part of the Insertlink add-on from .reg files in the inherited
 * RegistryFilePaths. Each file is picked as the first non-null path ending with a fixed name,
 * ignoring case. Install applies the per-machine or per-user file and then the ActiveSetup file,
 * with arguments taken from the product info. Uninstall reverses the scope-specific file;
 * per-machine it also reverses the ActiveSetup file, and per-user it deletes two HKCU keys.
 */
using System;
using System.Linq;

using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.Reg;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Tools.Msi;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Data.Component.Eikon4X;
using QUADARIO.EikonDM.Configuration;

namespace QUADARIO.EikonDM.Data.Component.Eikon4X
{
    class InsertlinkAddon : Eikon4XAddon
    {
        internal InsertlinkAddon(string setupPath,
                                 bool isPerMachine,
                                 bool is64Bit)
            : base(setupPath, isPerMachine, is64Bit)
        {
            //Nothing
        }

        /// <summary>
        /// Builds the substitution values for the .reg files from the product's paths, UUID and
        /// name; with no Product it returns null, and that null is passed straight to the registry
        /// tool.
        /// </summary>
        protected virtual RegFileArguments GetRegFileArguments()
        {
            RegFileArguments args = null;
            if (this.Product != null)
                args = new RegFileArguments
                {
                    InstallDir = this.Product.Info.Paths.InstallFolder,
                    ProductCode = this.Product.Info.Uuid,
                    ProductName = this.Product.Info.Name,
                    ParentInstallDir = this.Product.Info.Paths.InstallRootFolder
                };
            return args;
        }

        protected override bool InstallRegistry()
        {
            RegFileArguments args = GetRegFileArguments();

            // IsPerMachine alone decides which of the two scope files is used.
            string regFileName = this.IsPerMachine
                ? "Insertlink_Registration_PerMachine_full.reg"
                : "Insertlink_Registration_PerUser_full.reg";

            string regFilePath = this.RegistryFilePaths.FirstOrDefault(
                      regfile => regfile != null && regfile.EndsWith(regFileName, StringComparison.OrdinalIgnoreCase));


            // Without the scope file nothing is written and install reports failure.
            if (regFilePath == null)
                return false;
            // The result of this call is ignored, so only the ActiveSetup step below decides the
            // return value.
            RegistryTool.InstallFromRegFile(regFilePath, this.Is64Bit, false, args);

            string normalRegFile = this.RegistryFilePaths.FirstOrDefault(
                      regfile => regfile != null && regfile.EndsWith("Insertlink_Registration_ActiveSetup_full.reg",
                                                                     StringComparison.OrdinalIgnoreCase));

            // If the ActiveSetup file is missing, install returns false even though the scope file
            // has already been applied.
            if (normalRegFile == null)
                return false;
            // Unlike the scope file, the ActiveSetup file is applied with IsPerMachine passed
            // through.
            return RegistryTool.InstallFromRegFile(normalRegFile, this.Is64Bit, this.IsPerMachine, args);
        }

        /// <summary>
        /// Each removal step runs only if its .reg file is found, and a missing file is skipped
        /// quietly.
        /// </summary>
        protected override bool UninstallRegistry()
        {
            string regFileName = this.IsPerMachine
                ? "Insertlink_Registration_PerMachine_full.reg"
                : "Insertlink_Registration_PerUser_full.reg";
            string filePath = this.RegistryFilePaths.FirstOrDefault(
                      regfile => regfile != null && regfile.EndsWith(regFileName, StringComparison.OrdinalIgnoreCase));

            if (filePath != null)
                RegistryTool.UninstallFromRegFile(filePath, this.Is64Bit, this.IsPerMachine, true);

            // The ActiveSetup file is reversed only per machine; per user, the two COM add-in keys
            // under HKCU are removed by name instead.
            if (this.IsPerMachine)
            {
                string activeFilePath = this.RegistryFilePaths.FirstOrDefault(
                   regfile => regfile != null && regfile.EndsWith("Insertlink_Registration_ActiveSetup_full.reg",
                                                                     StringComparison.OrdinalIgnoreCase));

                if (activeFilePath != null)
                    RegistryTool.UninstallFromRegFile(activeFilePath, this.Is64Bit, true, false);
            }
            else
            {
                this.RegistryTool.RemoveKey("HKCU\\Software\\classes\\InsertlinkToolkitCOMAddin", true, this.Is64Bit);
                this.RegistryTool.RemoveKey("HKCU\\Software\\Microsoft\\Office\\Excel\\AddIns\\InsertlinkToolkitCOMAddin",
                                            true, this.Is64Bit);
            }
            // Uninstall returns true in every case, whether or not any file or key was found.
            return true;
        }
    }
}
