/*
 * Carries configuration files from the installed product into the new install during an upgrade.
 * For each fixed file name, it copies Config\<name> from the installed product's folder to the
 * same relative place under the new install folder, overwriting any file already there. Source
 * files that do not exist are skipped. A copy reported as failed throws PreprationFailedException
 * with code -113, tagged with ops-console step "EKNUPGPRST", which StopPreparationTimeTask
 * otherwise marks OK.
 */
using System;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    internal class CopyConfigurationFilesForUpgradeTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (BlocLog log = new BlocLog("CopyConfigurationFilesForUpgradeTask.Run"))
            {
                string[] filesToCopy = new string[]{Constants.Filename.RFAConfigurationFile, Constants.Filename.CharMapFileCnf, 
                        Constants.Filename.PublicationConfigFileRfaConfigurationFile, Constants.Filename.RFASectorGuessingRFAConfigurationFile, 
                        "dacs.env", Constants.Filename.OverrideConfigurationXml};

                // The source is the currently installed product's paths, and the destination is
                // the package being installed.
                EikonPath channelPath = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct().Info.Paths;
                EikonPath4X currentPath = ObjectProvider.GetInstance<IPackageInstallationInfo>().Path;
                IFile file = ObjectProvider.GetInstance<IFile>();
                IPath path = ObjectProvider.GetInstance<IPath>();
                foreach (string config in filesToCopy)
                {
                    String from = path.Combine(new String[] { channelPath.InstallFolder, "Config", config });

                    // A missing source file is skipped without any error.
                    if (file.Exists(from))
                    {
                        String to = path.Combine(new String[] { currentPath.InstallFolder, "Config", config });
                        // The true argument allows overwriting. A failure stops the loop at once:
                        // files already copied stay, and later ones are not copied.
                        if (!file.Copy(from, to, true))
                        {
                            throw new PreprationFailedException(-113, "Failed to migrate the configuration files: " + to)
                            {
                                OpsConsoleStep = "EKNUPGPRST",
                                OpsConsoleStatus = "Error (File Copy Failed)"
                            };
                        }
                    }

                }
                // Returns 0 when every existing source was copied, which includes the case where
                // none existed.
                return 0;
            }
        }
    }
}
