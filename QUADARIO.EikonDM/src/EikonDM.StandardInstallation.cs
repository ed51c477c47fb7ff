/*
 * Drives the standard installation of the product. It launches the installed product or Excel,
 * rewrites the XML and config files that tell the launcher where the versioned Bin, Config and
 * machine-data folders are, and records which packages were installed in a pending-updates file.
 * Folder fields such as installFolder, binFolder, configMachineFolder and setupCacheFolder are
 * shared state: RebuildInstallPath and RebuildCommonDataPath derive them from the target version,
 * and the file-writing methods read them. Those rebuild calls must therefore come first for the
 * writes to point at the new version. Update-service actions are forwarded to the UpdateService
 * singleton, and package names collected by AddInstallPackage are later written out by
 * SavePendingUpdatesFile.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;
using System.Diagnostics;
using System.Security.Principal;

using System.Management;
using System.Net.NetworkInformation;
using System.Windows.Threading;

using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Utilities;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Update;
using QUADARIO.EikonDM.Communication;

namespace QUADARIO.EikonDM
{
    partial class EikonDM : IEikonDM, IAssemblyValidator
    {
        #region Methods
        #region StandardInstallation
        #region UpdateUtilities
        /// <summary>
        /// Starts the product in one of two ways. When the _runByService parameter reads as true
        /// and the update service's log-on account has the privilege, the request goes to the
        /// running service over the local named pipe and nothing is launched here. Otherwise the
        /// launcher executable in the parent of installFolder is started directly with the
        /// _startupArgument parameter.
        /// </summary>
        public void StartProduct()
        {
            // An empty binFolder means the folder fields were never computed; Rebuild fills them
            // so installFolder below is usable.
            if (string.IsNullOrWhiteSpace(this.binFolder))
            {
                this.Rebuild();
            }
            IUpdateService updateService = ObjectProvider.GetInstance<IUpdateService>();
            // Defaults to true, so when no update service is registered or it is not installed,
            // the pipe route is still taken if _runByService reads as true.
            bool logonHasPrivelege = true;
            if (updateService != null && updateService.IsInstalled())
            {
                logonHasPrivelege = updateService.IsEikonUpdateServiceLogOnHasPrivilege();
            }
            // The parameter is passed through GetNotLocalizedBooleanValue with the "false"/"true"
            // pair and compared with "true"; any other result falls through to a direct launch.
            if (StringUtilities.GetNotLocalizedBooleanValue(this.parameters.GetValue("_runByService"), "false", "true") == "true")
            {
                if (logonHasPrivelege)
                {
                    string pipeData = String.Empty;
                    // pipeData is only an empty ref buffer; its content is not read afterwards,
                    // and the method returns right after sending.
                    Pipe.SendData("\\\\.\\pipe\\EikonDM", "startProduct", ref pipeData);
                    return;
                }
            }
            // The launcher sits one level above the versioned install folder, e.g. an
            // installFolder of Root\Ver gives the executable in Root.
            string exePath = FileUtilities.Combine(this.fileUtilities.GetParentFolder(installFolder), "Eikon.exe");
            //unlock the mutex to allow switching product to be taken by the child process
            UnlockSwitchingMutex();
            SystemUtilities.StartProcess(exePath, parameters.GetValue("_startupArgument"));
        }

        /// <summary>
        /// A per-machine installation starts excel.exe directly with no arguments. Any other
        /// installation starts the launcher with the -officeexcel switch instead.
        /// </summary>
        public void StartExcel()
        {
            if (string.IsNullOrWhiteSpace(this.binFolder))
            {
                this.Rebuild();
            }
            string exePath = FileUtilities.Combine(this.fileUtilities.GetParentFolder(installFolder), "Eikon.exe");
            if (this.PerMachine == true)
            {
                SystemUtilities.StartProcess("excel.exe", "");
            }
            else
            {
                SystemUtilities.StartProcess(exePath, "-officeexcel");
            }
        }
        /// <summary>
        /// Reports whether the installed product name contains "excel" in any letter case. The
        /// placeholder name triggers Rebuild first so the check runs on a detected name;
        /// productName must be non-null by then.
        /// </summary>
        bool IsInstallProductExecl()
        {
            if (this.productName == "TRD not detected")
                Rebuild();
            string temp = productName.ToLower();
            return temp.Contains("excel");
        }
        /// <summary>
        /// True only while displayMode is exactly "upgrade"; the comparison is case-sensitive.
        /// </summary>
        public bool IsUpgradeMode
        { 
            get
            {
                return this.displayMode == "upgrade";
            }
        }
        /// <summary>
        /// The answer depends only on whether the named font is present on the system; no other
        /// state is checked.
        /// </summary>
        public bool IsNeedReboot()
        {
            return SystemUtilities.IsFontAvailable("Calleria Mono");
        }
        #region Clean-up installation
        /// <summary>
        /// Deletes the whole install folder recursively, using the folder recomputed by
        /// ComputeInstallFolder rather than the installFolder field, which the local variable
        /// hides. A missing folder is simply skipped.
        /// </summary>
        public void CleanupInstallation()
        {
            // Remove files
            string installFolder = this.ComputeInstallFolder();
            if (FileUtilities.FolderExists(installFolder))
            {
                FileUtilities.RemoveFolder(installFolder, true);
            }
        }
        #endregion
        /// <summary>
        /// Matches by prefix. A target of "4.1" counts as installed when any entry starts with it,
        /// such as "4.1.2", and also "4.10.0", since the test is on characters, not version parts.
        /// A null or empty list or an empty target gives false.
        /// </summary>
        public bool IsVersionAlreadyInstalled(string targetVersion)
        {
            if (this.installedVersions != null
                && this.installedVersions.Length > 0
                && !string.IsNullOrEmpty(targetVersion)
                && Array.FindIndex(this.InstalledVersions, item => item.StartsWith(targetVersion)) > -1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Records in the trd6xml file where the newest manager executable lives. Nothing happens
        /// unless both the given folder and trd6xml exist, and a load error returns silently
        /// without writing.
        /// </summary>
        public void UpdateLatestPath(string pathToLatest)
        {
            if (FileUtilities.FolderExists(pathToLatest) == true)
            {
                if (FileUtilities.FileExists(this.trd6xml) == true)
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    int err = XmlUtilities.loadDocumentFromUrl(ref xmlDocument, this.trd6xml);
                    if (err != 0)
                    {
                        return;
                    }

                    // For a folder D, the stored value becomes D joined with Bin and then
                    // EikonDM.exe.
                    pathToLatest = FileUtilities.Combine(pathToLatest, "Bin");
                    pathToLatest = FileUtilities.Combine(pathToLatest, "EikonDM.exe");

                    XmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "LatestEikonDMPath", pathToLatest);
                    XmlUtilities.saveDocument(xmlDocument, this.trd6xml, true);
                }
            }
        }
        /// <summary>
        /// Brings the launcher files beside the install folder in line with the current folders.
        /// Each of the three files (.exe.manifest, .exe.xml, .exe.config) is handled only when it
        /// exists and loads. The steps are independent, so a failure in one does not stop the
        /// others. The return value is always 0.
        /// </summary>
        public int UpdateEikonStarterFiles()
        {
            int ret = 0;

            // The assembly configuration file is seeded from the embedded resource only when a
            // local cache folder is set and the file is missing; an existing file is never
            // overwritten.
            if (string.IsNullOrWhiteSpace(this.LocalCacheFolder) == false)
            {
                string eikonDMAssemblyConfigurationPath = this.AssemblyConfigurationPath;
                if (FileUtilities.FileExists(eikonDMAssemblyConfigurationPath) == false)
                {
                    try
                    {
                        XmlDocument xmlDocument = new XmlDocument();
                        // The embedded XML is parsed before saving, so a malformed resource fails
                        // in LoadXml and nothing is written; such failures are swallowed by the
                        // catch below.
                        using (var reader = new System.IO.StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("QUADARIO.EikonDM.Configuration.ResourcesXML.EikonDMAssemblyConfiguration.xml")))
                        {
                            xmlDocument.LoadXml(reader.ReadToEnd());
                            xmlDocument.Save(eikonDMAssemblyConfigurationPath);
                        }
                    }
                    catch (Exception)
                    {
                        //Nothing should be done in case we cannot write Assembly Configuration file
                    }
                }
            }

            // All remaining edits need binFolder; with it empty, none of the launcher files is
            // touched.
            if (string.IsNullOrWhiteSpace(this.binFolder) == false)
            {
                // The launcher files live one level above the versioned InstallFolder, next to the
                // launcher executable.
                string ExportFolder = this.fileUtilities.GetParentFolder(this.InstallFolder);
                string manifestFile = FileUtilities.Combine(ExportFolder, "Eikon.exe.xml");
                string eikonConfigFile = FileUtilities.Combine(ExportFolder, "Eikon.exe.config");
                //Remove bootstrapper dependency from Eikon.exe.manifest file
                string eikonManifestFile = this.fileUtilities.Combine(ExportFolder, "Eikon.exe.manifest");
                if (FileUtilities.FileExists(eikonManifestFile) == true)
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    int err = XmlUtilities.loadDocumentFromUrl(ref xmlDocument, eikonManifestFile);
                    if (err == 0)
                    {
                        // The manifest elements live in the asm.v1 namespace, so XPath must use a
                        // prefix bound through the namespace manager; an unprefixed path would
                        // match nothing.
                        XmlNamespaceManager mgr = new XmlNamespaceManager(xmlDocument.NameTable);
                        mgr.AddNamespace("x", "urn:schemas-microsoft-com:asm.v1");
                        // Selects the dependency whose dependentAssembly identity has the name
                        // AllComponents; only the first such match is removed.
                        string xpath = "//x:dependency[./x:dependentAssembly/x:assemblyIdentity/@name=\"AllComponents\"]";
                        XmlNode dependencyNode = xmlDocument.SelectSingleNode(xpath, mgr);
                        if (dependencyNode != null && dependencyNode.ParentNode != null)
                        {
                            dependencyNode.ParentNode.RemoveChild(dependencyNode);
                            // The file is rewritten only when a node was removed, so a manifest
                            // without that dependency is left untouched.
                            XmlUtilities.saveDocument(xmlDocument, eikonManifestFile, true);
                        }
                    }

                }
                if (FileUtilities.FileExists(manifestFile) == true)
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    int err = XmlUtilities.loadDocumentFromUrl(ref xmlDocument, manifestFile);
                    if (err == 0)
                    {
                        XmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "//BinFolder", this.binFolder);
                        // The x64 folder is recorded only when its path is set and the folder
                        // exists on disk. The element is created under the root if it is missing.
                        if(string.IsNullOrWhiteSpace(this.binFolderX64)==false && fileUtilities.FolderExists(this.binFolderX64)==true)
                        {
                            XmlNode binx64FolderNode = xmlDocument.SelectSingleNode("//Binx64Folder");
                            if(binx64FolderNode == null)
                            {
                                binx64FolderNode = xmlDocument.CreateElement("Binx64Folder"); 
                                if(binx64FolderNode!=null)
                                {
                                    xmlDocument.DocumentElement.AppendChild(binx64FolderNode);
                                }
                            }
                            if (binx64FolderNode != null)
                            {
                                binx64FolderNode.InnerText = this.binFolderX64;
                            }
                        }
                            string xpath_default=string.Empty;
                        // Picks the component entry for the Excel variant when the product name
                        // contains "excel", otherwise the standard one, and marks it as default
                        // through its Default child.
                        if(IsInstallProductExecl())
                        {
                                xpath_default="//component[./Name=\"Solneto Eikon for Office\"]";
                        }
                        else
                        {
                                xpath_default="//component[./Name=\"Solneto Eikon\"]";
                        }

                        XmlNode componentNode = xmlDocument.SelectSingleNode(xpath_default);
                        if(componentNode!=null)
                        {
                            // inPath addresses the Default child of the chosen component. An
                            // existing one is set to "true", with errors only traced. A missing
                            // one is created with text "true" and appended to the component.
                            string inPath = xpath_default + "/" + "Default";
                            XmlNode defaultNode = xmlDocument.SelectSingleNode(inPath);
                            if(defaultNode !=null)
                            {
                                try
                                {
                                    xmlUtilities.SetNodeChildText(defaultNode, inPath, "true");
                                }
                                catch(Exception e)
                                {
                                    Logger.Instance.Trace("Failed to set default node in Eikon.exe.xml with error {0}", e.Message);
                                }
                            }
                            else
                            {
                                XmlElement defaultElement = xmlDocument.CreateElement("Default");
                                if(defaultElement!=null)
                                {
                                    defaultElement.InnerXml = "true";
                                    componentNode.AppendChild(defaultElement);
                                }
                            }
                        }
                        // PendingUpdatesPath is written on every run, and the file is saved once,
                        // after all edits above.
                        XmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "PendingUpdatesPath", this.PendingUpdatesPath);
                        XmlUtilities.saveDocument(xmlDocument, manifestFile, true);
                    }
                }

                //update attribute privatePath parameter in Eikon.exe.config file
                if(FileUtilities.FileExists(eikonConfigFile) == true)
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    int err = XmlUtilities.loadDocumentFromUrl(ref xmlDocument, eikonConfigFile);
                    if (err == 0)
                    {
                        // The runtime branch is tested with the asm.v1 prefix because
                        // assemblyBinding and probing belong to that namespace.
                        XmlNamespaceManager mgr = new XmlNamespaceManager(xmlDocument.NameTable);
                        mgr.AddNamespace("x", "urn:schemas-microsoft-com:asm.v1");
                        string xpath = "/configuration/runtime[./x:assemblyBinding/x:probing]";
                        XmlNode configNode = xmlDocument.SelectSingleNode(xpath, mgr);
                        // When a runtime element already has probing, only an existing privatePath
                        // attribute is changed to binFolder; none is added, yet the file is saved
                        // either way.
                        if (configNode != null)
                        {
                            XmlNode probingNode = xmlDocument.SelectSingleNode("/configuration/runtime/x:assemblyBinding/x:probing", mgr);
                            if(probingNode !=null)
                            {
                                const string privatePath = "privatePath";
                                if(probingNode.Attributes[privatePath] != null)
                                {
                                    probingNode.Attributes[privatePath].Value = this.binFolder;
                                }
                                XmlUtilities.saveDocument(xmlDocument, eikonConfigFile, true);
                            }
                        }
                        else
                        {
                            // Otherwise a new runtime element is appended under the configuration
                            // root, holding assemblyBinding and probing. The xmlns in the markup
                            // puts the children in the asm.v1 namespace that the .NET runtime
                            // reads. If a runtime element exists without probing, this adds a
                            // second runtime element.
                            XmlNode rootNode = xmlDocument.SelectSingleNode("/configuration");
                            if(rootNode !=null)
                            {
                                configNode = xmlDocument.CreateElement("runtime");
                                if(configNode !=null)
                                {
                                    configNode.InnerXml = @"<assemblyBinding xmlns=""urn:schemas-microsoft-com:asm.v1""><probing privatePath=""" + this.binFolder + @"""></probing></assemblyBinding>";
                                    rootNode.AppendChild(configNode);
                                    XmlUtilities.saveDocument(xmlDocument, eikonConfigFile, true);
                                }
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Repoints the install, Bin, Bin (x64) and Config folder fields at targetVersion, which is
        /// stored before TargetVersionFolder and ComputeInstallFolder are consulted. An empty
        /// installFolder is computed from scratch. Otherwise the new folder is a sibling of the
        /// current one, e.g. Root\1.0 with TargetVersionFolder 2.0 becomes Root\2.0.
        /// </summary>
        public void RebuildInstallPath(string targetVersion)
        {
            this.targetVersion = targetVersion;
            if (this.installFolder == "")
            {
                this.installFolder = this.ComputeInstallFolder();
            }
            else
            {
                this.installFolder = this.fileUtilities.Combine(this.fileUtilities.GetParentFolder(this.installFolder), this.TargetVersionFolder);
            }
            this.binFolder = this.fileUtilities.Combine(this.installFolder, "Bin");
            this.binFolderX64 = this.fileUtilities.Combine(this.installFolder, "Bin (x64)");
            this.configFolder = this.fileUtilities.Combine(this.installFolder, "Config");
        }

        /// <summary>
        /// Derives the per-version machine-data folders under CommonTrd6Folder: ConfigMachine and
        /// Setup inside the target version's folder.
        /// </summary>
        public void RebuildCommonDataPath(string targetVersion)
        {
            // Build configMachineFolder and setupCacheFolder which use the CommonTrd6Folder
            this.targetVersion = targetVersion;
            this.commonDataVersionionFolder = this.fileUtilities.Combine(this.CommonTrd6Folder, this.TargetVersionFolder);
            this.configMachineFolder = this.fileUtilities.Combine(this.commonDataVersionionFolder, "ConfigMachine");
            // The _configMachinePath parameter is kept if it names an existing folder. Any other
            // value, including empty, is replaced by the computed ConfigMachine folder and traced.
            string _configMachinePath = Configuration.Parameters.Instance.GetValue("_configMachinePath");
            if(!FileUtilities.FolderExists(_configMachinePath))
            {
                Configuration.Parameters.Instance.SetValue("_configMachinePath", configMachineFolder, "n/a");
                Logger.Instance.Trace("Found unexpected '_configMachinePath' value setting. So it's set to = '{0}'", configMachineFolder);
            }
            this.setupCacheFolder = this.fileUtilities.Combine(this.commonDataVersionionFolder, "Setup");
        }

        #region Update Service functions

        /// <summary>
        /// Registers the update service with EikonDM.exe in binFolder. Returns -2 when binFolder is
        /// unset or the executable is missing. Returns -501 when not running as administrator, and
        /// otherwise Install's own code, with success logged only for 0.
        /// </summary>
        public int InstallUpdateService()
        {
            int err = -2; // ERROR_FILE_NOT_FOUND
            if (string.IsNullOrWhiteSpace(this.binFolder) == false)
            {
                string exportedPath = FileUtilities.Combine(this.binFolder, "EikonDM.exe");
                if (FileUtilities.FileExists(exportedPath) == true)
                {
                    if (QUADARIO.EikonDM.Utilities.SystemUtilities.IsAdmin() == true)
                    {
                        // Path must be set before Install so the service is registered with this
                        // executable.
                        UpdateService.Instance.Path = exportedPath;
                        err = UpdateService.Instance.Install();
                        if (err == 0)
                        {
                            Logger.Instance.Information("Success to install " + UpdateService.Instance.servicename + ". (" + exportedPath + ")");
                        }
                    }
                    else
                    {
                        err = -501; // ERROR_ACCESS_DENIED - Thrown when write permissions are missing on Eikon directory, therefore we can't install the service
                    }
                }
            }
            return err;
        }

        /// <summary>
        /// This and the following service methods forward straight to the UpdateService singleton
        /// and return its results unchanged.
        /// </summary>
        public int UninstallUpdateService()
        {
            return UpdateService.Instance.Uninstall();
        }

        public int StopUpdateService()
        {
            return UpdateService.Instance.StopService();
        }

        public int StartUpdateService()
        {
            return UpdateService.Instance.StartService();
        }

        public bool IsUpdateServiceInstalled()
        {
            return UpdateService.Instance.IsInstalled();
        }

        public bool ModifyUpdateService()
        {
            // Repoints the registered service at EikonDM.exe under the current BinFolder.
            return UpdateService.Instance.UpdateImagePath(this.fileUtilities.Combine(this.BinFolder, "EikonDM.exe"));
        }

        public int WriteRegistrationInformationFile()
        {
            return 0;
        }

        public bool IsUpdateServiceRunning()
        {
            return UpdateService.Instance.IsInstalledAndRunning();
        }

        public string RegistrationInformationFilePath
        {
            get
            {
                // The path is empty when configMachineFolder has not been computed yet, so callers
                // must check before using it as a path.
                if (string.IsNullOrWhiteSpace(this.configMachineFolder) == false)
                {
                    return FileUtilities.Combine(this.configMachineFolder, "RegistrationInformation.xml");
                }

                return string.Empty;
            }
        }

        public string PendingInstallWorkflowPath
        {
            // Both pending files sit directly in CommonTrd6Folder rather than in a version folder,
            // so they are shared by all version folders.
            get { return this.fileUtilities.Combine(this.CommonTrd6Folder, "PendingInstallWorkflow.xml"); }
        }

        public string PendingUpdatesPath
        {
            get { return this.fileUtilities.Combine(this.CommonTrd6Folder, "PendingUpdates.xml"); }
        }

        /// <summary>
        /// Rewrites the target version's Bin\Eikon.xml with folder paths, MSI-derived product data,
        /// feature flags and the start link. The install folder is derived as in RebuildInstallPath
        /// but without changing the fields. Any exception is logged and swallowed, so callers get
        /// no result and must rely on the log.
        /// </summary>
        public void UpdateEikonXml(XmlNode node, string msiFileName, bool isRollback = false)
        {
            using (new BlocLog(this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                try
                {
                    int err = 0;
                    string msi = msiFileName;
                    string doc;
                    string valueInstallFolder = "";
                    string valueFriendlyVersionName = "";
                    string valueMsiProductCode = "";
                    string valueExcelTarget = "";
                    string valueStartLink = "";
                    // MSIProductVersion comes from TargetVersion reduced to three parts by
                    // GetThreePartVersion.
                    string valueMsiProductVersion = GetThreePartVersion(this.TargetVersion);
                    string version = "";
                    string valueCitrixMode = string.Empty;
                    char[] splitter = new char[] { '|' };
                    string tempInstalFolder;
                    if (!string.IsNullOrWhiteSpace(this.InstallFolder))
                    {
                        // Same sibling rule as RebuildInstallPath: the parent of InstallFolder
                        // joined with TargetVersionFolder.
                        tempInstalFolder = fileUtilities.Combine(fileUtilities.GetParentFolder(this.InstallFolder), this.TargetVersionFolder);
                        valueInstallFolder = tempInstalFolder;
                    }
                    else
                    {
                        valueInstallFolder = this.ComputeInstallFolder();
                    }
                    
                    // Bin, Bin (x64) and Config are fixed subfolder names under the computed
                    // install folder, matching RebuildInstallPath.
                    string valueBinFolder = fileUtilities.Combine(valueInstallFolder, "Bin");
                    string valueBinFolderX64 = fileUtilities.Combine(valueInstallFolder, "Bin (x64)");
                    string valueConfigFolder = fileUtilities.Combine(valueInstallFolder, "Config");
                    string valueConfigMachineFolder = this.configMachineFolder;
                    string valueSetupCacheFolder = this.setupCacheFolder;
                    string valueLogFolder = this.LogFolder;
                    string valueEikonRootXmlLocation = this.EikonRootXMLPath;
                    string valueUpdatesHistoryXmlLocation = this.UpdatesHistoryXmlLocation;

                    // Each of these locals starts as an empty string and is filled by ref from the
                    // MSI package.
                    this.msiUtilities.GetMSIProperty(msi, "FriendlyVersionName", ref valueFriendlyVersionName);

                    this.msiUtilities.GetMSIProperty(msi, "ProductCode", ref valueMsiProductCode);

                    this.msiUtilities.GetMSIProperty(msi, "ExcelTarget", ref valueExcelTarget);

                    // The StringID row comes back as one line with its columns joined by the '|'
                    // splitter; e.g. "EIKON|4.0.1" becomes "EIKON4.0.1" for Version/Desktop. Any
                    // other short name gives an empty version. If the first part matches but no
                    // second part exists, the indexing throws and the catch below logs and
                    // returns.
                    string sqlInstall = string.Format("SELECT ShortName, Version FROM StringID");
                    this.msiUtilities.GetMSISingleLineQueryResult(msi, sqlInstall, ref version, splitter);

                    string[] SplitVersion = version.Split(splitter);
                    if (SplitVersion[0] == "EIKON" || SplitVersion[0] == "EIKONOFFICE")
                    {
                        version = SplitVersion[0] + SplitVersion[1];
                    }
                    else
                    {
                        version = "";
                    }

                    valueStartLink = GetStartLink(this.StartMenuLocation);
                    doc = this.fileUtilities.Combine(valueBinFolder, "Eikon.xml");
                    this.logger.Trace(string.Format("Eikon.xml = {0}", doc));
                    // Each of these guards returns with a warning and leaves the file unchanged.
                    if (string.IsNullOrWhiteSpace(doc))
                    {
                        this.logger.Warning("Eikon.xml is empty.");
                        return;
                    }
                    if (!FileUtilities.FileExists(doc))
                    {
                        this.logger.Warning(string.Format("Eikon.xml does not exist [{0}]", doc));
                        return;
                    }
                    XmlDocument xmlDocument = new XmlDocument();
                    if (this.xmlUtilities.loadDocumentFromUrl(ref xmlDocument, doc) != 0)
                    {
                        this.logger.Warning(string.Format("Cannot load xml document from [{0}]", doc));
                        return;
                    }
                    this.logger.Trace(string.Format("valueFriendlyVersionName={0}", valueFriendlyVersionName));
                    // err sums the return codes of every write; the save at the end is skipped
                    // unless the sum is 0.
                    err += XmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "FriendlyVersionName", valueFriendlyVersionName);

                    this.logger.Trace(string.Format("valueInstallFolder={0}", valueInstallFolder));
                    err += XmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "InstallFolder", valueInstallFolder);

                    this.logger.Trace(string.Format("valueBinFolder={0}", valueBinFolder));
                    err += XmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "BinFolder", valueBinFolder);

                    this.logger.Trace(string.Format("valueBinFolderX64={0}", valueBinFolderX64));
                    err += XmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "BinFolderX64", valueBinFolderX64);

                    this.logger.Trace(string.Format("valueConfigFolder={0}", valueConfigFolder));
                    err += XmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "ConfigFolder", valueConfigFolder);

                    this.logger.Trace(string.Format("valueConfigMachineFolder={0}", valueConfigMachineFolder));
                    err += XmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "ConfigMachineFolder", valueConfigMachineFolder);

                    this.logger.Trace(string.Format("valueSetupCacheFolder={0}", valueSetupCacheFolder));
                    err += XmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "SetupCacheFolder", valueSetupCacheFolder);

                    this.logger.Trace(string.Format("valueEikonRootXmlLocation={0}", valueEikonRootXmlLocation));
                    err += XmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "EikonRootXMLLocation", valueEikonRootXmlLocation);

                    this.logger.Trace(string.Format("valueUpdatesHistoryXmlLocation={0}", valueUpdatesHistoryXmlLocation));
                    err += XmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "UpdatesHistoryXMLLocation", valueUpdatesHistoryXmlLocation);

                    this.logger.Trace(string.Format("valueExcelTarget={0}", valueExcelTarget));
                    err += XmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "ExcelTarget", valueExcelTarget);

                    this.logger.Trace(string.Format("valueMsiProductCode={0}", valueMsiProductCode));
                    err += XmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "MSIProductCode", valueMsiProductCode);
                    // ProductCode is stored on the object here even if the file is later not
                    // saved.
                    this.ProductCode = valueMsiProductCode;

                    this.logger.Trace(string.Format("valueMsiProductVersion={0}", valueMsiProductVersion));
                    err += XmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "MSIProductVersion", valueMsiProductVersion);

                    this.logger.Trace(string.Format("theEikonDM.installType={0}", this.installType));
                    // InstallType follows UserIsAdmin, giving MACHINE or USER, not the installType
                    // value traced just above.
                    err += XmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "InstallType", (this.UserIsAdmin) ? "MACHINE" : "USER");
                    
                    err += XmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "Version/Desktop", version);
                    // During a rollback, the mode parameter and LogFolder are left as they already
                    // are in the file.
                    if (!isRollback)
                    {
                        valueCitrixMode = QUADARIO.EikonDM.Configuration.Parameters.Instance.GetValue("_setCitrixMode");
                        err += XmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "CitrixMode", valueCitrixMode);

                        this.logger.Trace(string.Format("valueLogFolder={0}", valueLogFolder));
                        err += XmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "LogFolder", valueLogFolder);
                    }

                    // The Features list is rebuilt from scratch: existing children are removed,
                    // and exactly two Feature entries, UpdateService and PublicAPI, are added. A
                    // document without /Product/Features makes these calls fail and ends in the
                    // catch.
                    XmlNode featuresNode = xmlDocument.SelectSingleNode("/Product/Features");
                    xmlUtilities.RemoveChildren(featuresNode);
                    // Non-administrators always get "false"; administrators get the
                    // INSTALL_RUSS_SERVICE parameter as it is.
                    string INSTALL_RUSS_SERVICE = SystemUtilities.IsAdmin()
                                                ? QUADARIO.EikonDM.Configuration.Parameters.Instance.GetValue("INSTALL_RUSS_SERVICE")
                                                : "false";
                    XmlNode feature_RUSS_SERVICE = xmlDocument.CreateNode(XmlNodeType.Element, "Feature", null);

                    XmlNode name_RUSS_ES = xmlDocument.CreateNode(XmlNodeType.Element, "Name", null);
                    name_RUSS_ES.InnerText = "UpdateService";

                    XmlNode value_RUSS_ES = xmlDocument.CreateNode(XmlNodeType.Element, "Value", null);
                    value_RUSS_ES.InnerText = INSTALL_RUSS_SERVICE;

                    feature_RUSS_SERVICE.AppendChild(name_RUSS_ES);
                    feature_RUSS_SERVICE.AppendChild(value_RUSS_ES);

                    featuresNode.AppendChild(feature_RUSS_SERVICE);

                    // PublicAPI needs both administrator rights and IsPublicApiSupported;
                    // otherwise its value is "false".
                    string INSTALL_APIS = SystemUtilities.IsAdmin() && IsPublicApiSupported
                                                ? QUADARIO.EikonDM.Configuration.Parameters.Instance.GetValue("INSTALL_3RDPARTIES_API")
                                                : "false";
                    XmlNode feature_3RDPARTIES_API = xmlDocument.CreateNode(XmlNodeType.Element, "Feature", null);

                    XmlNode name_INSTALL_API = xmlDocument.CreateNode(XmlNodeType.Element, "Name", null);
                    name_INSTALL_API.InnerText = "PublicAPI";

                    XmlNode value_INSTALL_API = xmlDocument.CreateNode(XmlNodeType.Element, "Value", null);
                    value_INSTALL_API.InnerText = INSTALL_APIS;

                    feature_3RDPARTIES_API.AppendChild(name_INSTALL_API);
                    feature_3RDPARTIES_API.AppendChild(value_INSTALL_API);

                    featuresNode.AppendChild(feature_3RDPARTIES_API);

                    // Appending a node that is already in the tree moves it, so Features ends up
                    // as the last child of the root.
                    xmlDocument.DocumentElement.AppendChild(featuresNode);

                    this.logger.Trace(string.Format("ProgramFolder={0}", valueBinFolder));
                    err += XmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "ProgramFolder", valueBinFolder);

                    this.logger.Trace(string.Format("theEikonDM.ConfigMachineFolder={0}", this.ConfigMachineFolder));
                    // ConfigMachineFolder is written a second time, now from the property; this
                    // later value is the one saved.
                    err += XmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "ConfigMachineFolder", this.ConfigMachineFolder);

                    this.logger.Trace(string.Format("valueStartLink={0}", valueStartLink));
                    err += XmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "StartLink", valueStartLink);

                    if(err == 0)
                    {
                        err = XmlUtilities.saveDocument(xmlDocument, doc, true);
                    }
                }
                catch (Exception exception)
                {
                    this.logger.Error(exception.Message);
                    return;
                }
            }
        }

        /// <summary>
        /// Copies the target version's Bin\Eikon.xml into Bin (x64), overwriting any existing copy.
        /// It does nothing when the source file or the x64 folder is missing, and exceptions are
        /// only traced.
        /// </summary>
        public void CopyEikonXmlToX64()
        {
            try
            {
                string installPath = "";
                if(!string.IsNullOrWhiteSpace(InstallFolder))
                {
                    installPath = InstallFolder;
                }
                else
                {
                    installPath = this.ComputeInstallFolder();
                }

                string eikonXmlX64Path = "";

                string binPath = fileUtilities.Combine(installPath, "Bin");
                string binX64Path = fileUtilities.Combine(installPath, "Bin (x64)");
                string eikonXmlPath = fileUtilities.Combine(binPath, "Eikon.xml");
                logger.Trace(string.Format("Eikon.xml = {0}", eikonXmlPath));

                eikonXmlX64Path = fileUtilities.Combine(binX64Path, "Eikon.xml");
                logger.Trace(string.Format("Eikon.xml X64 = {0}", eikonXmlX64Path));

                if(fileUtilities.FileExists(eikonXmlPath)&& fileUtilities.FolderExists(binX64Path))
                {
                    logger.Trace(string.Format("CopyEikonXmlToX64"));
                    fileUtilities.CopyFile(eikonXmlPath, eikonXmlX64Path, true);
                }
            }
            catch (Exception ex)
            {
                Logger.Trace(ex.Message);
            }
        }

        /// <summary>
        /// Records one add-on package in the Eikon.xml found under targetInstallFolder, then
        /// rewrites the folder paths. targetInstallFolder only locates the file; the folder values
        /// come from InstallFolder, BinFolder and the other properties of this object.
        /// </summary>
        public void UpdateAddonInEikonXml(string targetInstallFolder, string packageStringID)
        {
            using (new BlocLog(this.GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name))
            {
                try
                {
                    int err = 0;
                    string doc;
                    doc = this.fileUtilities.Combine(fileUtilities.Combine(targetInstallFolder, "Bin"), "Eikon.xml");

                    this.logger.Trace(string.Format("Eikon.xml = {0}", doc));
                    if (string.IsNullOrWhiteSpace(doc))
                    {
                        this.logger.Warning("Eikon.xml is empty.");
                        return;
                    }
                    if (!FileUtilities.FileExists(doc))
                    {
                        this.logger.Warning(string.Format("Eikon.xml does not exist [{0}]", doc));
                        return;
                    }
                    XmlDocument xmlDocument = new XmlDocument();
                    if (this.xmlUtilities.loadDocumentFromUrl(ref xmlDocument, doc) != 0)
                    {
                        this.logger.Warning(string.Format("Cannot load xml document from [{0}]", doc));
                        return;
                    }
                    XmlNodeList shortNameNode;

                    // Upgrade only for one add-ons
                    string shortName1 = "";
                    string shortName2 = "";
                    string shortName = "";
                    string version = "";
                    bool found = false;

                    // SeparateStringID splits the package id into shortName and version by ref.
                    err = SeparateStringID(packageStringID, ref shortName, ref version);

                    // Update whatever the Add-on , the artifact attribute
                    XmlNode addons = xmlDocument.SelectSingleNode("//Version/Add-ons");
                    shortNameNode = xmlDocument.SelectNodes("//Version/Add-ons/Add-on");

                    if(shortNameNode.Count == 0)
                    {
                        Logger.Information("No add-on information retrieved from Eikon xml file");
                    }
                    else
                    {
                        // Every add-on whose short name equals the package's is replaced by the
                        // full package id, so several matching entries all get the new value. err
                        // ends up holding the result of the last split.
                        for (int i = 0; i < shortNameNode.Count; i++)
                        {
                            err = SeparateStringID(shortNameNode[i].InnerText, ref shortName1, ref shortName2);
                            if (shortName == shortName1)
                            {
                                Logger.Information(string.Format("Update existing node from [{0}] to [{1}]", shortNameNode[i].InnerText, packageStringID));
                                shortNameNode[i].InnerText = packageStringID; // Put the nested Package instead
                                found = true;
                            }
                        }
                    }
                    
                    // With no match, a new Add-on element is appended. If the document has no
                    // Version/Add-ons node, addons is null and the append throws into the catch.
                    if (!found)
                    {
                        // If the Add-on is not yet installed - append it
                        Logger.Information(string.Format("Appending new node [{0}]", packageStringID));
                        XmlNode version3 = xmlDocument.CreateNode(XmlNodeType.Element, "Add-on", null);
                        version3.InnerText = packageStringID;
                        addons.AppendChild(version3);
                    }

                    if (xmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "InstallFolder", InstallFolder) != 0)
                    {
                        err = -125; //ERROR_BAD_PATHNAME - error code when trying to write on a non existing path
                    }

                    if (xmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "BinFolder", BinFolder) != 0)
                    {
                        err = -125; //ERROR_BAD_PATHNAME - error code when trying to write on a non existing path
                    }

                    // BinFolder plus " (x64)" gives the same path as the Bin (x64) folder under
                    // InstallFolder, e.g. Root\Ver\Bin becomes Root\Ver\Bin (x64).
                    if (xmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "BinFolderX64", BinFolder + " (x64)") != 0)
                    {
                        err = -125; //ERROR_BAD_PATHNAME - error code when trying to write on a non existing path
                    }

                    if (xmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "ProgramFolder", BinFolder) != 0)
                    {
                        err = -125; //ERROR_BAD_PATHNAME - error code when trying to write on a non existing path
                    }

                    if (xmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "ConfigFolder", ConfigFolder) != 0)
                    {
                        err = -125; //ERROR_BAD_PATHNAME - error code when trying to write on a non existing path
                    }

                    if (xmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "ConfigMachineFolder", ConfigMachineFolder) != 0)
                    {
                        err = -125; //ERROR_BAD_PATHNAME - error code when trying to write on a non existing path
                    }

                    if (xmlUtilities.SetNodeChildText(xmlDocument.DocumentElement, "SetupCacheFolder", SetupCacheFolder) != 0)
                    {
                        err = -125; //ERROR_BAD_PATHNAME - error code when trying to write on a non existing path
                    }

                    // Saving needs err to be 0. A failed path write, or a failed split of the last
                    // add-on entry, leaves the file unchanged.
                    if (err == 0)
                    {
                        err = XmlUtilities.saveDocument(xmlDocument, doc, true);
                    }
                }
                catch (Exception exception)
                {
                    this.logger.Error(exception.Message);
                    return;
                }
            }
        }

        public List<string> InstalledPackages
        {
            get
            {
                // Null until AddInstallPackage first runs; callers must handle a null list.
                return this.installedPackages;
            }
        }
        public List<string> InstalledSuccessPackages
        {
            get
            {
                // Also null until AddInstallPackage runs. It holds entries added with
                // IsSwitchSuccess true, which SavePendingUpdatesFile does not write.
                return this.installedSuccessPackages;
            }
        }
        public bool IsOnePendingElement()
        {
            // True when both CurrentVersion and TargetVersion are empty or at least 4.0.27000 as
            // ordered by CompareVersion; e.g. a CurrentVersion of 4.0.26000 gives false.
            // SavePendingUpdatesFile uses this to choose between appending to the existing file
            // and writing a new one.
            this.SetTargetVersionFromPendingInstallation(); // This must be done first in case the TargetVersion is not set yet and we can still recover
            return this.IsVersionEmptyOrAtLeast(CurrentVersion, "4.0.27000")
                && this.IsVersionEmptyOrAtLeast(TargetVersion, "4.0.27000");
        }

        private bool IsVersionEmptyOrAtLeast(string version1, string version2)
        {
            // An empty version counts as meeting the minimum.
            return String.IsNullOrEmpty(version1) || this.systemUtilities.CompareVersion(version1, version2) >= 0;
        }

        /// <summary>
        /// Adds an installed package to the list to generate the pending element.
        /// </summary>
        /// <param name="packageName"></param>
        /// <param name="packageVersion"></param>
        public void AddInstallPackage(string packageName, string packageVersion, bool IsSwitchSuccess = false)
        {
            // Both lists are created lazily, so either can be filled first. Entries are "name
            // version", e.g. Pkg and 1.2 give "Pkg 1.2", and duplicates are kept. IsSwitchSuccess
            // only selects the list.
            if (this.installedPackages == null)
            {
                this.installedPackages = new List<string>();
            }
            if(this.installedSuccessPackages ==null)
            {
                this.installedSuccessPackages = new List<string>();
            }
             if(IsSwitchSuccess==false)
            {
                this.installedPackages.Add(packageName + " " + packageVersion);
            }
            else
            {
                this.installedSuccessPackages.Add(packageName + " " + packageVersion);
            }
        }
        /// <summary>
        /// Overrides targetVersion with the version recorded for a pending install. The workflow
        /// file is preferred, with PendingUpdates.xml as the fallback. The first install element's
        /// PackageVersion is used, else its RollbackVersion. Returns true only when a non-empty
        /// version was applied, which never happens while IsRecovered is set.
        /// </summary>
        public bool SetTargetVersionFromPendingInstallation()
        {
            if (this.IsPendingInstallation())
            {
                string pendingInstallWorkflowFile;
                if (this.fileUtilities.FileExists(this.PendingInstallWorkflowPath))
                {
                    pendingInstallWorkflowFile = this.PendingInstallWorkflowPath;
                }
                else
                {
                    pendingInstallWorkflowFile = this.PendingUpdatesPath;
                }
                XmlDocument xmlDocument = new XmlDocument();
                if (this.xmlUtilities.loadDocumentFromUrl(ref xmlDocument, pendingInstallWorkflowFile) == 0)
                {
                    XmlNode installNode = xmlDocument.SelectSingleNode("//install");
                    if(installNode != null)
                    {
                        // If the PackageVersion is absent, then use the RollbackVersion instead, this happens on recovery case
                        string packageVersion = xmlUtilities.GetNodeAttribute(installNode,"PackageVersion","");
                        if (packageVersion == "")
                        {
                            packageVersion = xmlUtilities.GetNodeAttribute(installNode,"RollbackVersion","");
                        }

                        // If we can read the version on the "PendingInstallWorkflow.xml" file then use it instead of TRD_TARGETVERSION
                        if (!string.IsNullOrEmpty(packageVersion) && !this.IsRecovered)
                        {
                            this.targetVersion = packageVersion;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Saves the XML element representing the list of updates/installations done during this running session.
        /// </summary>
        /// <returns>Error code</returns>
        public int SavePendingUpdatesFile()
        {
            // With no packages, nothing is written and the method falls through to return -2.
            if (this.installedPackages != null && this.installedPackages.Count > 0)
            {
                string updates = string.Empty;
                // Building the XML elements
                for (int i = 0; i < this.installedPackages.Count; i++)
                {
                    string packageName = this.installedPackages[i];
                    // Each package becomes <Update><Title>name version</Title></Update>; names are
                    // concatenated as raw markup.
                    updates = updates + "<Update>" + "<Title>" + packageName + "</Title>" + "</Update>";
                }
                string onlyUpdatesList = updates;
                if (updates.Length <= 0)
                {
                    // Nothing to save, it's ok
                    return 0;
                }

                // When the _calledByCheckUpdate parameter is "1", the Updates root gets
                // method="automaticupdates".
                if (QUADARIO.EikonDM.Configuration.Parameters.Instance.GetValue("_calledByCheckUpdate") == "1")
                {
                    updates = "<Updates method=\"automaticupdates\">" + updates + "</Updates>";
                }
                else
                {
                    updates = "<Updates>" + updates + "</Updates>";
                }

                // Outside the one-pending-element case, the file is written fresh from the built
                // string, replacing earlier content. Its path is PendingUpdates.xml beside
                // PendingInstallWorkflowPath, the same folder as PendingUpdatesPath. A string that
                // fails to load ends at the -2 below.
                if (!this.IsOnePendingElement())
                {
                    // save new file from scratch
                    XmlDocument xmlDocument = XmlUtilities.loadDocumentFromString(updates);
                    if (xmlDocument != null && !String.IsNullOrWhiteSpace(this.PendingInstallWorkflowPath))
                    {
                        string pendingUpdatesPath = QUADARIO.EikonDM.Utilities.FileUtilities.GetParentFolder(this.PendingInstallWorkflowPath);
                        pendingUpdatesPath = QUADARIO.EikonDM.Utilities.FileUtilities.Combine(pendingUpdatesPath, "PendingUpdates.xml");
                        return QUADARIO.EikonDM.Utilities.XmlUtilities.saveDocument(xmlDocument, pendingUpdatesPath, false);
                    }
                }
                else
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    // Otherwise the new Update elements are appended under the existing Updates
                    // node. A missing file, a load error or an exception all end in the logged -2.
                    if (this.fileUtilities.FileExists(this.PendingUpdatesPath) && this.xmlUtilities.loadDocumentFromUrl(ref xmlDocument, this.PendingUpdatesPath) == 0)
                    {
                        // remove all children 
                        XmlNodeList childrenNodesList = xmlDocument.SelectNodes("Update");
                        if (childrenNodesList != null)
                        {
                            foreach (XmlNode node in childrenNodesList)
                            {
                                if (node.ParentNode != null)
                                {
                                    node.ParentNode.RemoveChild(node);
                                }
                            }
                        }

                        XmlNode pendingNode = xmlDocument.SelectSingleNode("//Updates");
                        // For an automatic run, the method attribute is set on the existing
                        // Updates node as well, so the appended file carries the same mark as a
                        // fresh one.
                        if (QUADARIO.EikonDM.Configuration.Parameters.Instance.GetValue("_calledByCheckUpdate") == "1")
                        {
                            this.xmlUtilities.SetNodeAttribute(pendingNode, "method", "automaticupdates");
                        }

                        try
                        {
                            if (pendingNode != null)
                            {
                                //XmlFragment elements conversion from string
                                XmlDocumentFragment xmlToAppendFr = xmlDocument.CreateDocumentFragment();
                                xmlToAppendFr.InnerXml = onlyUpdatesList; //! cannot use the InnerXml of the pendingNode as it will escape the xml tags.
                                pendingNode.AppendChild(xmlToAppendFr);
                                return this.xmlUtilities.saveDocument(xmlDocument, this.PendingUpdatesPath, false);
                            }
                        }
                        catch (Exception e)
                        {
                            this.logger.Error(e.Message);
                        }
                    }

                    this.logger.Error("Failed to load PendingUpdates.xml file in SavePendingUpdatesFile()");
                    return -2;
                }
            }
            return -2;
        }
        #endregion
        #endregion
        #endregion
        #endregion
    }
}
