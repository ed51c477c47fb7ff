/*
 * Base for the install step that writes the two XML files describing the installed product. Run
 * calls UpdateEikonRootXml, which subclasses must supply, and then UpdateEikonExeXml, in that
 * order, and returns 0. Every failure surfaces as an InstallationException, so no other code is
 * returned. CreateNewEikonRootXml is a helper subclasses can use to build EikonRoot.xml from
 * scratch. The virtual UpdateEikonExeXml turns the Eikon.exe.xml template from the setup folder
 * into the installed copy, stamped with the shim DLL version from GetEikonOfficeShimVersion.
 */
using System.Xml.XPath;
using System.Collections.Generic;
using System.IO;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;
using System;
using System.Linq;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageRelatedXmlFiles
{
    internal abstract class ManageRelatedXmlFilesTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (new BlocLog("ManageRelatedXmlFilesTask.Run"))
            {
                //create new EikonRoot.xml or update it
                UpdateEikonRootXml();

                //update eion.exe.xml file, it will always copy new version of file to install folder
                UpdateEikonExeXml();

                return 0;
            }
        }

        protected abstract void UpdateEikonRootXml();

        /// <summary>
        /// Builds EikonRoot.xml from the installation info alone, reading no existing file. The
        /// current, highest and installed versions are all set to the target version, and the
        /// single folder node pairs the install name with that version.
        /// </summary>
        protected void CreateNewEikonRootXml()
        {
            IXmlSerializer serializer = ObjectProvider.GetInstance<IXmlSerializer>();
            IPackageInstallationInfo pkgInstallationInfo = GetInstallationInfo();
            Data.EikonPath4X eikonPath4X = pkgInstallationInfo.Path;

            // InstallId uses GUID format "B", 32 hex digits in hyphenated groups inside braces,
            // and is freshly generated on each call. KeepBackup is copied from the "_keepBackup"
            // parameter, and DesktopProxyDisabled is always written as "0".
            EikonRootXml eikonRootXml = new EikonRootXml
            {
                CurrentVersion = pkgInstallationInfo.TargetVersion,
                HighestVersion = pkgInstallationInfo.TargetVersion,
                InstalledVersions = pkgInstallationInfo.TargetVersion,
                EikonXmlLocation = eikonPath4X.EikonXmlFile,
                EikonExeLocation = eikonPath4X.EikonExeFile,
                InstallType = pkgInstallationInfo.InstallType, 
                InstallId	 =	Guid.NewGuid().ToString("B"),
                Folders = new[] { new EikonRootFolderNode() 
                { 
                    Name = eikonPath4X.InstallName, 
                    Version = pkgInstallationInfo.TargetVersion 
                } },
                KeepBackup = ObjectProvider.GetInstance<IParameters>().GetValue("_keepBackup"),
                DesktopProxyDisabled = "0"
            };

            //save EikonRoot.xml file
            if (!serializer.Save(eikonPath4X.EikonRootXmlFile, eikonRootXml))
            {
                throw new InstallationException("Failed to update EikonRoot.xml file.")
                {
                    CollectDataBlockedByState = UpgradeBlockedByState.FailedToUpdateEikonRootXml,
                    OpsConsoleStep = "EKNUPGSWST",
                    OpsConsoleStatus = "Error (EikonRoot File Failed)"
                };
            }
        }

        /// <summary>
        /// Loads the template from SetupFolder\Root.EXE\Eikon.exe.xml and points its bin folders
        /// and pending-updates path at the install. It then makes sure a default component is
        /// marked, records the shim version and saves the result to the install's Eikon.exe.xml
        /// path. A failed load or save throws InstallationException.
        /// </summary>
        protected virtual void UpdateEikonExeXml()
        {
            using (new BlocLog("ManageRelatedXmlFilesTask.UpdateEikonExeXml"))
            {
                //get the install info
                IPackageInstallationInfo pkgInstallationInfo = GetInstallationInfo();
                Data.EikonPath4X eikonPath4X = pkgInstallationInfo.Path;
                IXmlSerializer serializer = ObjectProvider.GetInstance<IXmlSerializer>();
                IPath path = ObjectProvider.GetInstance<IPath>();

                //load the latest Eikon.exe.xml file from setup folder and update it
                string eikonExeXmlFilePath = path.Combine(eikonPath4X.SetupFolder, "Root.EXE", "Eikon.exe.xml");
                EikonExeXml eikonExeXml;
                if (!serializer.TryLoad(eikonExeXmlFilePath, out eikonExeXml))
                {
                    throw new InstallationException("Failed to load Eikon.exe.xml file.")
                    {
                        CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep,
                        OpsConsoleStep = "EKNUPGSWST",
                        OpsConsoleStatus = "Error (Eikon.exe.xml File Failed)"
                    };
                }

                //update Eikon.exe.xml's BinFolder 
                eikonExeXml.BinFolder = eikonPath4X.BinFolder;
                // Exact match on "x64"; for any other target, BinX64Folder keeps whatever value
                // the template carried.
                if (pkgInstallationInfo.ExcelTarget == "x64")
                {
                    eikonExeXml.BinX64Folder = eikonPath4X.Bin64Folder;
                }
                eikonExeXml.PendingUpdatesPath = eikonPath4X.PendingUpdatesXmlFile;

                // When no component is marked as the default, the first component named "Solneto
                // Eikon" becomes the default. If there is none, nothing is marked.
                if (eikonExeXml.Components != null)
                {
                    // Only the exact string "true" counts as already marked, so "True" would not.
                    // A null Components list skips this block.
                    if(!eikonExeXml.Components.Any(c => c.Default == "true"))
                    {
                        // Example: three components, none marked, two of them with the matching
                        // name. Only the first of those two, in list order, becomes "true".
                        List<EikonExeComponentNode> componentNodes = eikonExeXml.Components.Where(c => c.Name == "Solneto Eikon").ToList();
                        if (componentNodes.Any())
                        {
                            componentNodes.First().Default = "true";
                        }
                    }
                }                

                //write new Eikon.exe.xml back to install folder.
                eikonExeXml.ExcelShimBaseline = GetEikonOfficeShimVersion();
                // The shim version is read just before saving and is empty when the DLL version
                // could not be read.
                if (!serializer.Save(eikonPath4X.EikonExeXmlFile, eikonExeXml))
                {
                    throw new InstallationException("Failed to update Eikon.exe.xml file.")
                    {
                        CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep,
                        OpsConsoleStep = "EKNUPGSWST",
                        OpsConsoleStatus = "Error (Eikon.exe.xml File Failed)"
                    };
                }
            }
        }

        /// <summary>
        /// Reads the file version of EikonOfficeShim.dll under InstallRootFolder. An exception from
        /// that read is logged as a warning and turned into an empty string, so a failed read does
        /// not stop the Eikon.exe.xml update.
        /// </summary>
        private string GetEikonOfficeShimVersion()
        {
            using (new BlocLog("ManageRelatedXmlFilesTask.UpdateEikonExeXml"))
            {
                //get the install info
                IPackageInstallationInfo pkgInstallationInfo = GetInstallationInfo();
                Data.EikonPath4X eikonPath4X = pkgInstallationInfo.Path;
                IPath path = ObjectProvider.GetInstance<IPath>();
                IFileVersionInfo versionInfo = ObjectProvider.GetInstance<IFileVersionInfo>();
                try
                {
                    IFileVersionInfo fileVersion = versionInfo.GetVersionInfo(path.Combine(
                        eikonPath4X.InstallRootFolder,
                        "EikonOfficeShim.dll"));
                    return fileVersion.FileVersion;
                }
                catch (Exception exception)
                {
                    ObjectProvider.GetInstance<ILogger>().Warning("Failed to get file version: " + exception.Message);
                    return string.Empty;
                }
            }
        }
    }
}
