namespace QUADARIO.EikonDM
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Diagnostics;
    using System.Reflection;
    using System.ServiceProcess;
    using System.Xml;
    using System.Linq;
    using System.Xml.XPath;
    using System.Windows;
    using System.Threading;
    using System.Runtime.InteropServices;
    using Configuration;
    using Utilities;
    using Log;
    using Factory;
    using Controller;
    using Update;
    using UI;
    using IWshRuntimeLibrary;
    using QUADARIO.EikonDM.Tools.Security;

    /// <summary>
    /// This class supports all generic methods used in the project
    /// </summary>
    internal partial class EikonDM : IEikonDM, IAssemblyValidator
    {
        /// <summary>
        /// The available install folder name
        /// </summary>
        private enum AvaiableInstallFolderName
        {
            /// <summary>
            /// Folder X
            /// </summary>
            X,

            /// <summary>
            /// Folder Y
            /// </summary>
            Y,

            /// <summary>
            /// Folder Z
            /// </summary>
            Z,
        }

        /// <summary>
        /// Filter Eikon link
        /// </summary>
        /// <param name="installFolder">Eikon install folder</param>
        /// <param name="eikonLinkFileList">eikon Link File return list</param>
        public bool FilterEikonLink(string installFolder, ref List<string> eikonLinkFileList)
        {
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                bool isFound = false;

                try
                {
                    List<string> linkQueryList = new List<string>();

                    // This creates the Windows Script Host shell object by its class id, so that
                    // CreateShortcut can read existing .lnk files.
                    dynamic shell = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));

                    // The true flags request every shortcut location that GetLinkLocation can
                    // return. Locations that do not exist are skipped below.
                    linkQueryList = GetLinkLocation(true, true, true, true);

                    for (int i = 0; i < linkQueryList.Count; i++)
                    {
                        string strPath = linkQueryList[i];

                        if (Directory.Exists(strPath))
                        {
                            string[] links = new string[] { };

                            try
                            {
                                if (Directory.Exists(strPath))
                                {
                                    links = Directory.GetFiles(strPath, "*.lnk", SearchOption.TopDirectoryOnly);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A folder that cannot be listed is logged and treated as empty,
                                // so one unreadable location does not stop the search.
                                links = new string[] { };
                                logger.Trace("The action to get list of shortcut file for this location [{0}] has been failed. [{1}]", strPath, ex.Message);
                            }

                            List<string> linksList = new List<string>(links);

                            for (int j = 0; j < linksList.Count; j++)
                            {
                                IWshShortcut link = (IWshShortcut)shell.CreateShortcut(linksList[j]);

                                // A shortcut matches when its lowercased target contains the
                                // lowercased parent of the install folder. The match is a
                                // substring test, so any target under that parent folder
                                // qualifies.
                                if (link.TargetPath.ToLower().Contains(fileUtilities.GetParentFolder(installFolder.ToLower())))
                                {
                                    eikonLinkFileList.Add(link.FullName);
                                }
                            }
                        }
                    }

                    // The list passed in is only appended to, so entries from earlier calls also
                    // make this return true.
                    if (eikonLinkFileList.Count() > 0)
                    {
                        isFound = true;
                    }
                }
                catch (Exception ex)
                {
                    logger.Trace("The action to backup shortcut information has been failed. [{0}]", ex.Message);
                    // Any failure while reading a shortcut gives false, even if matches were
                    // already added to the list.
                    return false;
                }

                return isFound;
            }
        }

        /// <summary>
        /// Update Eikon.xml file with Rollback flag
        /// </summary>
        public void SetRollbackFlag()
        {
            XmlDocument xmlEikon = new XmlDocument();

            // A result of 0 means success; when the file cannot be loaded, the flag is silently
            // not set.
            if (xmlUtilities.loadDocumentFromUrl(ref xmlEikon, EikonRootXMLPath) == 0)
            {
                // Add Rollback node
                xmlUtilities.SetNodeChildText(xmlEikon.DocumentElement, "Rollback", "1");
                xmlUtilities.saveDocument(xmlEikon, EikonRootXMLPath, true);
            }
        }

        /// <summary>
        /// Update Eikon.xml file removes Rollback flag
        /// </summary>
        public void RemoveRollbackFlag()
        {
            XmlDocument xmlEikon = new XmlDocument();

            if (xmlUtilities.loadDocumentFromUrl(ref xmlEikon, EikonRootXMLPath) != 0)
            {
                return;
            }

            // Get Rollback node, remove this
            XmlNode rollbackNode = xmlEikon.SelectSingleNode("/Product/Rollback");

            try
            {
                // A missing Rollback node is not an error; the file is simply left unchanged.
                if (rollbackNode == null || rollbackNode.ParentNode == null)
                {
                    return;
                }

                rollbackNode.ParentNode.RemoveChild(rollbackNode);
                xmlUtilities.saveDocument(xmlEikon, EikonRootXMLPath, true);
            }
            catch (Exception e)
            {
                logger.Trace(e.Message);
            }
        }

        /// <summary>
        /// Update the Eikon.xml when pending workflow can not be install
        /// </summary>
        public void HandleTheError(int currentError)
        {
            logger.Warning("Administrator privileges are required to customize your installation. Please contact your IT manager.");
            logger.Warning("The available update cannot be installed for Solneto Eikon (" + CurrentVersion + ") as the Update Agent Service cannot be started. Please ensure that Update Agent as a Windows Service is installed and the Startup type is not disable.");

            // Without a pending workflow path nothing is removed, and only the warnings are
            // logged.
            if (PendingInstallWorkflowPath == null || string.IsNullOrEmpty(PendingInstallWorkflowPath))
            {
                return;
            }

            if (fileUtilities.FileExists(PendingInstallWorkflowPath))
            {
                // The pending file is copied aside as ToBeRemoved.xml before deletion, without
                // overwriting an existing copy. The pending updates file is used only when the
                // workflow file is missing, and the copy always lands in the workflow file's
                // folder.
                fileUtilities.CopyFile(PendingInstallWorkflowPath, FileUtilities.Combine(FileUtilities.GetDirectoryName(PendingInstallWorkflowPath), "ToBeRemoved.xml"), false);
            }
            else if (fileUtilities.FileExists(PendingUpdatesPath))
            {
                fileUtilities.CopyFile(PendingUpdatesPath, FileUtilities.Combine(FileUtilities.GetDirectoryName(PendingInstallWorkflowPath), "ToBeRemoved.xml"), false);
            }

            // To avoid Update Agent startup misunderstand that the Deployment Manager is failed
            fileUtilities.RemoveFile(PendingUpdatesPath);

            // Remove the Pending xml install for the next aobr update
            fileUtilities.RemoveFile(PendingInstallWorkflowPath);
        }

        /// <summary>
        /// Perform the rollback by EikonDM check update.
        /// </summary>
        public int RollbackByCheckUpdate()
        {
            try
            {
                string eikonExe = Assembly.GetEntryAssembly().Location;
                string arguments = "_silentMode=1 _execute=ROLLBACK _calledByCheckUpdate=1 _rerun=1";
                var updateService = ObjectProvider.GetInstance<IUpdateService>();
                // This defaults to true, so when the update service is absent or not installed, a
                // per-machine run still goes through the service.
                bool isCurrentUserServiceAdmin = true;

                if (updateService != null && updateService.IsInstalled())
                {
                    isCurrentUserServiceAdmin = updateService.IsEikonUpdateServiceLogOnHasPrivilege();
                }

                // Execute deferred mode if Current user is not service admin or this is per user mode
                if (this.PerUser || (this.PerMachine && !isCurrentUserServiceAdmin))
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo
                    {
                        FileName = eikonExe,
                        Arguments = arguments,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        RedirectStandardError = true,
                        RedirectStandardOutput = true,
                        CreateNoWindow = true,
                        UseShellExecute = false
                    };

                    Process.Start(startInfo);
                    return (int)EikonDMErrors.NONE;
                }
                else
                {
                    string xml = "<StartProcess>" +
                                 "<Path>" + eikonExe + "</Path>" +
                                 "<Argument>" + arguments + "</Argument>" +
                                 "</StartProcess>";
                    int err = Update.UpdateService.Instance.ExecuteMessage(xml, true);

                    // The service is stopped right after sending the message, and the error code
                    // comes from the message itself, not from the stop.
                    Update.UpdateService.Instance.StopService();
                    return err;
                }
            }
            catch (Exception)
            {
                // Any failure, including a failure to start the process, is reported as -2.
                return -2;
            }
        }

        /// <summary>
        /// Try to get credentials from Eikon registry if credentials fields are empty
        /// </summary>
        /// <param name="server">Server value</param>
        /// <param name="username">Username value</param>
        /// <param name="password">Password value</param>
        public void TryToUseEikonCredentials(ref String server, ref string username, ref string password)
        {
            // Both values are taken from the global proxy settings when either one is empty, which
            // overwrites a value that was supplied. The server is never changed.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                string userNameFromRegistry;
                string passwordFromRegistry;
                Utilities.Eikon.GetGlobalProxyInformation(out userNameFromRegistry, out passwordFromRegistry);
                username = userNameFromRegistry;
                password = passwordFromRegistry;
            }
        }

        /// <summary>
        /// Interface that is used to show animation dialog in operation.
        /// </summary>
        public IAnimationDialog AnimationDialog => new AnimationDialog(this);

        /// <summary>
        /// A boolean that is used to check Eikon version with minimum API supported. It is used in DNA and Product manager.
        /// </summary>
        public bool IsPublicApiSupported
        {
            get
            {
                // If targetversion has not exists, use current version
                var myTarget = targetVersion;

                if (string.IsNullOrEmpty(targetVersion))
                {
                    myTarget = currentVersion;
                }

                // CompareVersion is taken to return 1 when the first version is newer, so this is
                // true when the version in use is at or above 4.0.24000.0, and false only when it
                // is older.
                return systemUtilities.CompareVersion(myTarget, "4.0.24000.0") >= 0;
            }
        }

        /// <summary>
        /// Determine whether we are running in pending installation, this is usage to install package when Eikon is starting, install package in upgrade process...
        /// </summary>
        public bool IsPendingInstallation()
        {
            string argument = parameters.GetValue("_execute");
            string installWorkflow = parameters.GetValue("_installWorkflow");

            if (string.IsNullOrEmpty(installWorkflow))
            {
                installWorkflow = parameters.GetValue("_InstallWorkflow");
            }

            // This needs _execute to be present, and matches any value containing INSTALL. Both
            // spellings of the install workflow parameter are accepted, and the value must equal
            // one of the two pending paths exactly.
            if (argument.Contains("INSTALL"))
            {
                if (installWorkflow == PendingInstallWorkflowPath || installWorkflow == PendingUpdatesPath)
                {
                    logger.Information("IsPendingInstallation() return true");
                    return true;
                }
            }

            logger.Information("IsPendingInstallation() return false");
            return false;
        }

        /// <summary>
        /// Create overrideEikon.exe.xml file for the switch version workflow
        /// </summary>
        /// <param name="createBinFromPenddingXml">true if bin is extracted from the pendding in the InstallPackage</param>
        public int CreateOverrideEikonExe(bool createBinFromPenddingXml = false)
        {
            // Installation folder
            string fileName = fileUtilities.Combine(fileUtilities.GetParentFolder(InstallFolder), "OverrideEikon.exe.xml");

            // Bin folder of the target version
            string tmpBin = string.Empty;

            // Pending version to get target bin
            string pendingVersion = string.Empty;

            // Bin folder taken from the pending, empty if it can't be found or is not needed
            string defaultBinFolder = string.Empty;

            // If exist OverrideEikon.exe.xml file, no need of OverrideEikon.exe.xml
            if (fileUtilities.FileExists(fileName) || (!IsOnePendingElement() && !fileUtilities.FileExists(PendingInstallWorkflowPath))
                                                   || (IsOnePendingElement() && !fileUtilities.FileExists(PendingUpdatesPath)))
            {
                return (int)EikonDMErrors.NONE;
            }

            XmlDocument xmlPending;

            // Bin is given in the pending, not in Eikon.xml, we can easily use it
            if (createBinFromPenddingXml)
            {
                xmlPending = new XmlDocument();

                if (fileUtilities.FileExists(PendingInstallWorkflowPath))
                {
                    xmlUtilities.loadDocumentFromUrl(ref xmlPending, PendingInstallWorkflowPath);
                }
                else
                {
                    xmlUtilities.loadDocumentFromUrl(ref xmlPending, PendingUpdatesPath);
                }

                // The first install element anywhere in the pending document supplies the version.
                // PackageVersion is preferred, and RollbackVersion is the fallback used for
                // downgrades.
                pendingVersion = xmlUtilities.GetNodeAttribute(xmlPending.DocumentElement.SelectSingleNode("//install"),
                                                   "PackageVersion", string.Empty);

                // For downgrade we get from rollback id
                if (string.IsNullOrEmpty(pendingVersion))
                {
                    pendingVersion = xmlUtilities.GetNodeAttribute(xmlPending.DocumentElement.SelectSingleNode("//install"),
                                                   "RollbackVersion", string.Empty);
                }

                if (!string.IsNullOrEmpty(pendingVersion))
                {
                    // Let's get target folder name
                    SetTargetFolderNamefromPendingInstall(pendingVersion);

                    // Hmm, sequence folder list no item available, ask to reserve an available sequenctial Install foder name for the new package installed if forceInstall is true 
                    if (string.IsNullOrEmpty(targetFolderName))
                    {
                        // If we are leaving from xp to new dm no avaliable installfolder exist
                        // Imagine we are switching in 3.2.10 from xp to a version with this code enabled, then installFolderName = X otherwise X is found the code will try X+1 = Y but Y does not exist
                        ReqAvaliableInstallFolderName(ref targetFolderName);
                    }

                    // The Bin folder is built next to the current install folder under the chosen
                    // target folder name. If no version is found it stays empty, and the regular
                    // BinFolder is used below.
                    defaultBinFolder = fileUtilities.Combine(fileUtilities.Combine(fileUtilities.GetParentFolder(InstallFolder), targetFolderName), "Bin");
                }
            }

            logger.Trace("Create OverrideEikon.exe.xml for the switch later.");

            string autoCopySrc = string.Empty;
            string autoCopyDest = string.Empty;
            bool isAutoCopy = false;

            // When we switch to IDL overrideEikon.exe.xml doesn't make switch
            // the switch workflow will be done by Product Controller
            if (Utilities.SystemUtilities.CompareVersion(string.IsNullOrEmpty(pendingVersion) ? TargetVersion : pendingVersion, "4.0.30000") < 0)
            {
                // The destination is a fresh random folder name under the common folder, so
                // repeated runs never reuse an earlier copy. On success the BinFolder written
                // below is the directory of the copied source instead of the regular Bin folder.
                if (AutoCopy(ref autoCopySrc, ref autoCopyDest, fileUtilities.Combine(CommonTrd6Folder, "EikonDM_" + System.IO.Path.GetRandomFileName())))
                {
                    isAutoCopy = true;
                }
            }

            // Get update registry value
            int updateRegistry;

            if (IsPendingInstallation())
            {
                string strUpdateRegistry = parameters.GetValue("_updateRegistry");

                try
                {
                    // A missing or non-numeric _updateRegistry falls back to 1. Convert.ToInt32
                    // returns 0 for null, so an absent value gives 0 rather than 1.
                    updateRegistry = Convert.ToInt32(strUpdateRegistry);
                }
                catch (Exception)
                {
                    updateRegistry = 1;
                }
            }
            else
            {
                updateRegistry = (int)ObjectProvider.GetInstance<IProductManager>().GetInstallInfo().UpdateRegistryValue;
            }

            // OverrideCmd
            string updateRegistryOverride = string.Empty;
            string waitAndPerformActionOverride = string.Empty;
            string startupArgOverrideCmd = string.Empty;

            // Per-machine installs route the switch through the service and pass the registry
            // update value on. Per-user installs leave these arguments empty, which leaves extra
            // spaces in the command.
            if (PerMachine)
            {
                waitAndPerformActionOverride = "_useService=1 _waitAndPerformAction=1";
                updateRegistryOverride = "_updateRegistry=" + updateRegistry;
            }

            if (parameters.GetValue("_calledByCheckUpdate") == "1")
            {
                startupArgOverrideCmd = "_calledByCheckUpdate=1";
                string opsConsole = parameters.GetValue("_opsConsoleLocation");
                if (!string.IsNullOrEmpty(opsConsole))
                {
                    // The ops console location is quoted so a path with spaces stays a single
                    // argument.
                    startupArgOverrideCmd = string.Format("{0} {1}=\"{2}\"", startupArgOverrideCmd, "_opsConsoleLocation", opsConsole);
                }
            }

            // Format binfolder of the target version
            string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + "<Eikon>";

            if (!isAutoCopy)
            {
                tmpBin = string.IsNullOrEmpty(defaultBinFolder) ? BinFolder : defaultBinFolder;
                xml += string.Format("<BinFolder>{0}</BinFolder>", tmpBin);
            }
            else
            {
                tmpBin = fileUtilities.GetDirectoryName(autoCopySrc);
                xml += string.Format("<BinFolder>{0}</BinFolder>", tmpBin);
            }

            xml += "<components><component>";
            xml += "<Name>Deployment Manager</Name><Arg>-dmswitch</Arg><FileName>EikonDM.exe</FileName><Type>EXE</Type><Default>true</Default>";
            xml += string.Format("<OverrideCommand>_execute=INSTALL _InstallWorkflow=\"{0}\" _logLevel=5 _silentMode=1 _forceInstall=1 {1} {2} {3}</OverrideCommand>", PendingInstallWorkflowPath, waitAndPerformActionOverride, startupArgOverrideCmd, updateRegistryOverride);
            xml += "</component></components></Eikon>";

            // Just manage one pending installation mode
            if (IsOnePendingElement())
            {
                string overrideCmd = "_execute=INSTALL _InstallWorkflow=\"" + PendingUpdatesPath + "\""
                                        + " _logLevel=5 _startupArgument=\"[startupArgument]\" _silentMode=1 _forceInstall=1 " + waitAndPerformActionOverride + " " + startupArgOverrideCmd + " " + updateRegistryOverride;

                return ManageEikonDMNodeInPendingUpdates(tmpBin, overrideCmd);
            }

            if (IsPendingInstallation())
            {
                logger.Information("Wait until the product is properly started.");

                // During a pending installation, writing the file is delayed so the product can
                // finish starting: 8 seconds per machine and 1 second per user.
                systemUtilities.Sleeps(PerMachine ? 8000 : 1000);
            }

            if (xmlUtilities.WriteXmlStringToFile(xml, fileName, true) != (int)EikonDMErrors.NONE)
            {
                logger.Warning("Cannot create \"{0}\"", fileName);
                return -110;
            }

            // In per-machine mode the file must be usable by every account, and failing to set
            // that counts as a failed creation (-110), even though the file was already written.
            if (PerMachine)
            {
                if (!systemUtilities.SetFileAttributeForEveryone(fileName))
                {
                    logger.Warning("Failed to set attribute for \"{0}\"", fileName);
                    return -110;
                }
            }

            return (int)EikonDMErrors.NONE;
        }

        /// <summary>
        /// Replace defered command in Pending/Pendingupdates as Dmswitch  
        /// </summary>
        /// <param name="tmpBin">tmpBin</param>
        /// <param name="tmpCommand">tmpCommand</param>
        /// <returns>EikonDMErrors</returns>
        private int ManageEikonDMNodeInPendingUpdates(string tmpBin, string tmpCommand)
        {
            XmlDocument xmlDocument = new XmlDocument();

            if (xmlUtilities.loadDocumentFromUrl(ref xmlDocument, PendingUpdatesPath) == (int)EikonDMErrors.NONE)
            {
                if (xmlDocument.DocumentElement != null)
                {
                    XmlNode eikonDMNode = xmlDocument.DocumentElement.SelectSingleNode("//EikonDM");
                    // Any existing EikonDM node is removed before the new one is appended, so the
                    // file keeps only one.
                    if (eikonDMNode != null && eikonDMNode.ParentNode != null)
                    {
                        // Remove node first, we will override its value
                        eikonDMNode.ParentNode.RemoveChild(eikonDMNode);
                    }

                    // Add value
                    XmlDocumentFragment fragment = xmlDocument.CreateDocumentFragment();

                    string eikonDMNodeText = string.Format("<EikonDM><Path>{0}</Path><Arg>{1}</Arg></EikonDM>", fileUtilities.Combine(tmpBin, "EikonDM.exe"), tmpCommand);
                    fragment.InnerXml = eikonDMNodeText;

                    // This expects an Updates element to exist; if it is absent, the exception is
                    // not caught here.
                    xmlDocument.DocumentElement.SelectSingleNode("//Updates").AppendChild(fragment);

                    if (xmlUtilities.saveDocument(xmlDocument, PendingUpdatesPath, true) != (int)EikonDMErrors.NONE)
                    {
                        logger.Warning("Failed to save file: " + xmlDocument);
                        return -2;
                    }

                    return (int)EikonDMErrors.NONE;
                }
            }

            // -2 is returned both when the pending updates file cannot be loaded and when it has
            // no root element.
            return -2;
        }

        /// <summary>
        /// Removes Eikon install folders (folder.X, folder.Y and folder.Z) if BIN is not in common sidby (in IDL or xp)
        /// </summary>
        public bool RemoveEikonInstallFolders()
        {
            string parentFolder = fileUtilities.GetParentFolder(CurrentInstallFolder);

            // Each of the folders X, Y and Z next to the current install folder is checked. A
            // folder whose Bin holds Eikon.xml is removed, or its removal is delayed until reboot;
            // otherwise only empty folders are cleared. The method returns true whatever happens.
            foreach (string name in Enum.GetNames(typeof(AvaiableInstallFolderName)))
            {
                string currentFolderName = name.ToString();

                string baseInstalFolder = fileUtilities.Combine(parentFolder, currentFolderName);
                string bin = fileUtilities.Combine(baseInstalFolder, "Bin");

                // Check if this is a IDL or xp
                if (fileUtilities.FileExists((fileUtilities.Combine(bin, "Eikon.xml"))))
                {
                    fileUtilities.RemoveFolderOrDelayUntilReboot(baseInstalFolder);
                }
                else
                {
                    // Removes empty folder
                    fileUtilities.RemoveEmptyFolders(baseInstalFolder, true);
                }
            }

            return true;
        }

        /// <summary>
        /// To do synchronization between Eikon.exe and EikonDM.exe
        /// </summary>
        public void LockSwitchingMutex()
        {
            // The lock is taken only for an interactive pending installation. The unlock below is
            // not conditional.
            if (IsPendingInstallation() && System.Environment.UserInteractive)
            {
                SwitchingMutex.Instance.Lock();
            }
        }

        /// <summary>
        /// Warns the eikon DM to continue
        /// </summary>
        public void UnlockSwitchingMutex()
        {
            SwitchingMutex.Instance.UnLock();
        }

        /// <summary>
        /// Gets the target assembly information from path
        /// </summary>
        /// <param name="path">The assembly path</param>
        /// <returns>Returns the assembly information</returns>
        public AssemblyInfo GetTargetAssemblyInfo(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            string filename = System.IO.Path.GetFileName(path);

            if (string.IsNullOrWhiteSpace(filename))
            {
                return null;
            }

            string directoryPath = System.IO.Path.GetDirectoryName(path);

            if (string.IsNullOrWhiteSpace(directoryPath))
            {
                return null;
            }

            try
            {
                // The assembly list comes from an embedded resource, and XmlResolver is null, so
                // no external entities are resolved. Any failure, including a missing resource,
                // gives null.
                using (System.IO.StreamReader reader = new System.IO.StreamReader(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("QUADARIO.EikonDM.Configuration.ResourcesXML.EikonDMAssemblyConfiguration.xml")))
                {
                    XmlDocument doc = new XmlDocument() { XmlResolver = null };
                    doc.LoadXml(reader.ReadToEnd());
                    XmlNodeList Assemblies = doc.SelectNodes("//Assemblies/Assembly");

                    if (Assemblies == null || Assemblies.Count == 0)
                    {
                        return null;
                    }

                    foreach (XmlNode Assembly in Assemblies)
                    {
                        var fileNameNode = Assembly.SelectSingleNode("Filename");

                        if (fileNameNode != null)
                        {
                            var strFileName = fileNameNode.InnerText;

                            // Filenames are compared exactly, so case matters. The first entry
                            // with the name decides the result, and it gives null if its Name is
                            // missing or blank.
                            if (strFileName == filename)
                            {
                                var nodeName = Assembly.SelectSingleNode("Name");
                                if (nodeName == null)
                                {
                                    return null;
                                }

                                var strName = nodeName.InnerText;

                                if (string.IsNullOrWhiteSpace(strName))
                                {
                                    return null;
                                }

                                return new AssemblyInfo() { Filename = strFileName, Name = strName };
                            }
                        }
                    }
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sets encrypted proxy password
        /// </summary>
        /// <param name="password">Password value</param>
        private void SetProxyPassword(string password)
        {
            // Only the encrypted form is kept in the field; GetProxyPassword decrypts it on each
            // call.
            _encryptedProxyPassword = RSACryptographer.Encrypt(password);
        }

        /// <summary>
        /// Returns decrypted proxy password
        /// </summary>
        /// <returns>Decrypted proxy password</returns>
        private string GetProxyPassword()
        {
            return RSACryptographer.Decrypt(_encryptedProxyPassword);
        }
    }
}
