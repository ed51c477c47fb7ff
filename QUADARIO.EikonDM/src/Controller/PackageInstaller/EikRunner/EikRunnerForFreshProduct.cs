/*
 * Carries out the product-specific steps of a fresh product installation on top of
 * EikRunnerForProduct. It applies two registration files: the product file per user, and the
 * Office file with a scope chosen by a virtual hook. It writes a new root XML describing a single
 * installed version and fills Eikon.xml with properties read from the package's one MSI. All steps
 * share the IPackageInstallationInfo and Information.InstallWorkflow obtained at call time, and
 * each failure surfaces as an InstallationException. Subclasses change behaviour through
 * IsOfficeRegistryForAllUsers, GetUseMsi and InstallMSI.
 */
using System;
using System.IO;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Controller.Executor;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.Msi;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;
using Microsoft.Win32;
using System.Security.Principal;
using QUADARIO.EikonDM.Tools.Shortcut;
using QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask;
using QUADARIO.EikonDM.Tools.Process;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.EikRunner
{
    class EikRunnerForFreshProduct: EikRunnerForProduct
    {
        private const string NamespaceAndClassName = "EikRunnerForFreshProduct";

        /// <summary>
        /// Copies Root.EXE from SetupFolder into InstallRootFolder. A false return from the copy
        /// becomes an InstallationException naming the file from Information.Filename.
        /// </summary>
        protected virtual void CopyRootFiles()
        {
            using (var factoryLog = new BlocLog(NamespaceAndClassName + ".CopyRootFiles"))
            {
                IPackageInstallationInfo installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                IDirectory directory = ObjectProvider.GetInstance<IDirectory>();
                IPath path = ObjectProvider.GetInstance<IPath>();

                var destFolder = installationInfo.Path.InstallRootFolder;

                if (!directory.Copy(path.Combine(installationInfo.Path.SetupFolder, "Root.EXE"), destFolder, true, false))
                    throw new InstallationException("Error while processing : " +
                                                    path.GetFileName(Information.Filename));
            }    
        }

        /// <summary>
        /// Product MSIs sit directly in SetupFolder under "MSI", without the StringId level used
        /// for add-ons.
        /// </summary>
        protected override string GetMsiFolder()
        {
            using (var factoryLog = new BlocLog(NamespaceAndClassName + ".GetMsiFolder"))
            {
                IPath path = ObjectProvider.GetInstance<IPath>();
                IPackageInstallationInfo installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                var msiFolder = path.Combine(installationInfo.Path.SetupFolder, "MSI");

                ObjectProvider.GetInstance<ILogger>().Information("The MSI path is " + msiFolder);

                return msiFolder;
            }
        }

        /// <summary>
        /// Product registration is applied before Office registration; if the first one throws, the
        /// Office step never runs.
        /// </summary>
        protected override void InstallRegistry()
        {
            using (var factoryLog = new BlocLog(NamespaceAndClassName + ".InstallRegistry"))
            {
                InstallProductRegistry();
                InstallOfficeRegistry();
            }
        }

        protected override void InstallOfficeRegistry()
        {
            using (var factoryLog = new BlocLog(NamespaceAndClassName + ".InstallOfficeRegistry"))
            {
                IPackageInstallationInfo installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                var filePath = installationInfo.Path.EikonCommonOfficeActiveSetupFile;

                var eikonDMRegFile = GetEikonDMRegFile(filePath);

                // The scope comes from the hook: true here, false in the PU variant.
                eikonDMRegFile.ForAllUsers = IsOfficeRegistryForAllUsers();
                // Only the exact value "x64" sets Is64View; any other ExcelTarget, null included,
                // leaves it false.
                eikonDMRegFile.Is64View = Information.InstallWorkflow.ExcelTarget == "x64";

                var returnValue = eikonDMRegFile.Install();

                // Any non-zero result from Install counts as failure.
                if (returnValue != 0)
                    throw new InstallationException("Failed to apply product regirstration file: " +
                                                    eikonDMRegFile.RegFilePath);
            }
        }

        protected virtual bool IsOfficeRegistryForAllUsers()
        {
            return true;
        }

        protected override void InstallProductRegistry()
        {
            using (var factoryLog = new BlocLog(NamespaceAndClassName + ".InstallProductRegistry"))
            {
                IPackageInstallationInfo installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                var filePath = installationInfo.Path.EikonRegistrationFile;

                var eikonDMRegFile = GetEikonDMRegFile(filePath);

                // Product registration is always written per user, whatever the Office scope is.
                eikonDMRegFile.ForAllUsers = false;
                eikonDMRegFile.Is64View = Information.InstallWorkflow.ExcelTarget == "x64";

                var returnValue = eikonDMRegFile.Install();

                if (returnValue != 0)
                    throw new InstallationException("Failed to apply product regirstration file: " +
                                                    eikonDMRegFile.RegFilePath);
            }
        }

        /// <summary>
        /// Writes a new root XML for a single installed version, so CurrentVersion, HighestVersion
        /// and InstalledVersions all take the package version. InstallId is a new GUID for each
        /// call, written in the braced "B" format.
        /// </summary>
        protected virtual void UpdateEikonRootXml()
        {
            using (var factoryLog = new BlocLog(NamespaceAndClassName + ".UpdateEikonRootXml"))
            {
                IPackageInstallationInfo installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                EikonPath4X path = installationInfo.Path;
                IXmlSerializer serializer = ObjectProvider.GetInstance<IXmlSerializer>();

                var eikonXml = new EikonRootXml
                {
                    CurrentVersion = Information.InstallWorkflow.PackageVersion,
                    HighestVersion = Information.InstallWorkflow.PackageVersion,
                    InstalledVersions = Information.InstallWorkflow.PackageVersion,
                    EikonXmlLocation = path.EikonXmlFile,
                    EikonExeLocation = path.EikonExeFile,                    
                    InstallType = installationInfo.InstallType,
                    InstallId = Guid.NewGuid().ToString("B")
                };
                
                // Exactly one folder entry, for the install name. UseMSI comes from GetUseMsi: "1"
                // here and "0" in the LessMsi variant.
                eikonXml.Folders = new EikonRootFolderNode[1];
                eikonXml.Folders[0] = new EikonRootFolderNode
                {
                    Name = path.InstallName,
                    Version = Information.InstallWorkflow.PackageVersion,
                    UseMSI = GetUseMsi()
                };

                var parameters = ObjectProvider.GetInstance<IParameters>();
                // KeepBackup is copied unchanged from the "_keepBackup" parameter.
                eikonXml.KeepBackup = parameters.GetValue("_keepBackup");

                eikonXml.DesktopProxyDisabled = "1";
                
                // If the save fails, the installation aborts with an InstallationException.
                if (!serializer.Save(path.EikonRootXmlFile, eikonXml))
                    throw new InstallationException("Failed to update Eikon.exe.xml file.");
            }    
        }

        /// <summary>
        /// Hook for the UseMSI flag of the root XML folder entry.
        /// </summary>
        protected virtual string GetUseMsi()
        {
            return "1";
        }
        protected virtual void UpdateEikonXml()
        {
            using (var factoryLog = new BlocLog(NamespaceAndClassName + ".UpdateEikonXml"))
            {
                IPackageInstallationInfo installationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();

                IXmlSerializer serializer = ObjectProvider.GetInstance<IXmlSerializer>();

                IDirectory directory = ObjectProvider.GetInstance<IDirectory>();
                IPath path = ObjectProvider.GetInstance<IPath>();

                // Looks in SetupFolder under "MSI" directly, not through GetMsiFolder.
                var msiFolder = path.Combine(installationInfo.Path.SetupFolder, "MSI"); 
                var files = directory.GetFiles(msiFolder, "*.msi", SearchOption.TopDirectoryOnly);
                // Exactly one MSI must be present. A null result, zero files and several files all
                // raise the same exception.
                if (files == null || files.Length != 1)
                    throw new InstallationException("There are more than MSI files in the package.");

                var parameters = ObjectProvider.GetInstance<IParameters>();
                var logsPath = parameters.GetLogsPath();
                // The MSI handle is opened with the logs path and must be disposed, which is why
                // the property reads sit in the try/finally below.
                var msi = ObjectProvider.GetInstance<IMsiTool>().GetMsiPackage(files[0], logsPath);
                string friendlyVersionName;
                string productVersion;
                string productCode;
                try
                {
                    if (msi == null)
                        throw new InstallationException("MSI information cannot be loaded.");

                    msi.GetProperty("FriendlyVersionName", out friendlyVersionName);
                    msi.GetProperty("ProductVersion", out productVersion);
                    msi.GetProperty("ProductCode", out productCode);
                }
                finally
                {
                    // Disposes the handle even when a property read throws.
                    if (msi != null)
                        ((IDisposable)msi).Dispose();
                }

                EikonXml eikonXml;

                // Eikon.xml must already exist and load; it is updated in place, not created.
                if (!serializer.TryLoad(installationInfo.Path.EikonXmlFile, out eikonXml))
                    throw new InstallationException("Failed to update Eikon.xml file.");
                
                eikonXml.FriendlyVersionName = friendlyVersionName;
                eikonXml.MsiProductCode = productCode;
                eikonXml.MsiProductVersion = productVersion;

                // Points the application temp folder at the install's cache folder before saving.
                eikonXml.AppTempFolder = installationInfo.Path.CacheFolder;
                if (!serializer.Save(installationInfo.Path.EikonXmlFile, eikonXml))
                    throw new InstallationException("Failed to update Eikon.xml file.");
            }            
        }        
    }
}
