/*
 * Prepares the files that let a later EikonDM run switch to the prepared version. Run either
 * writes a single PendingUpdates.xml that holds the install, switch and EikonDM launch data, or
 * writes three files: PendingInstallWorkflow.xml, a fresh PendingUpdates.xml with titles and
 * processes, and OverrideEikon.exe.xml, which declares EikonDM with -dmswitch. It then records the
 * target version as PreparedVersion in EikonRoot.xml and stores the blocking processes in the
 * shared update-data manager. All inputs come from ObjectProvider singletons, chiefly
 * IPackageInstallationInfo. Virtual hooks let subclasses change the version field, the executable
 * chosen and the extra command-line parameters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.EikonDMProcess;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CreatePendingElements
{
    /// <summary>
    /// Create pending elements task class
    /// </summary>
    internal class CreatePendingElementsTask : PackageInstallerTask
    {
        /// <summary>
        /// Runs this instance.
        /// </summary>
        /// <returns>The value of the result from running the class.</returns>
        internal override int Run()
        {
            using (new BlocLog("CreatePendingElementsTask.Run"))
            {
                // 1. Get some information.
                var collectData4OpsConsole = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
                // Each step below throws on failure, and no step is retried. Files already written
                // by earlier steps are left in place.
                try
                {
                    // 2. Create the elements to run the install.
                    if (ObjectProvider.GetInstance<IPackageInstallationInfo>().IsOnePendingElement)
                    {
                        // IsOnePendingElement also decides, in GetDefaultParameters, which file
                        // the _InstallWorkflow argument points to, so the two branches stay
                        // consistent.
                        CreateOnePendingElement();
                    }
                    else
                    {
                        // Writes the three files in a fixed order; the order is explained in
                        // CreateThreePendingElements.
                        CreateThreePendingElements();
                    }

                    // 3. Create the PreparedVersion node.
                    CreatePreparedVersionNode();

                    // 4. Collect the data for waiting process when switching.
                    CollectUpdateDataForPendingProcess();
                    // Zero is the only success value this task returns; every failure leaves as an
                    // exception.
                    return 0;
                }
                catch (Exception)
                {
                    // Any exception is recorded here against step EKNUPGSWST, including ones that
                    // already carry the same step and status. The bare throw then rethrows it
                    // unchanged, keeping its stack trace.
                    collectData4OpsConsole.SetStepStatus("EKNUPGSWST", "Error (Switch Elements Failed)");

                    throw;
                }
            }
        }

        /// <summary>
        /// Creates the prepared version node.
        /// </summary>
        /// <exception cref="QUADARIO.EikonDM.EikonDMException.UpgradeException" />
        protected void CreatePreparedVersionNode()
        {
            using (new BlocLog("CreatePendingElementsTask.CreatePreparedVersionNode"))
            {
                var pmInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                EikonPath4X path = pmInfo.Path;
                var xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
                EikonRootXml eikonRootXml;
                // A missing or unparsable EikonRoot.xml gives -331, and a failed save below gives
                // -111. Both mark the state FailedToUpdateEikonRootXml rather than
                // FailedInRunStep.
                if (!xmlSerializer.TryLoad(path.EikonRootXmlFile, out eikonRootXml))
                {
                    throw new UpgradeException(-331,
                                               "EikonRoot.xml is invalid.")
                        {
                            CollectDataBlockedByState = UpgradeBlockedByState.FailedToUpdateEikonRootXml,
                            OpsConsoleStep = "EKNUPGSWST",
                            OpsConsoleStatus = "Error (Switch Elements Failed)"
                        };
                }

                // Folder is the file-name part of the install folder path as returned by the path
                // service, and Text is the target version.
                var preparedVersionEl = new PreparedVersionNode
                                            {
                                                Folder = ObjectProvider.GetInstance<QUADARIO.EikonDM.Tools.IO.IPath>().GetFileName(path.InstallFolder),
                                                Text = pmInfo.TargetVersion
                                            };
                // Replaces any PreparedVersion node already in the file; every other node loaded
                // from EikonRoot.xml is saved back as it was.
                eikonRootXml.PreparedVersion = preparedVersionEl;

                if (!xmlSerializer.Save(path.EikonRootXmlFile, eikonRootXml))
                {
                    throw new UpgradeException(-111, "Cannot update EikonRoot.xml")
                        {
                            CollectDataBlockedByState = UpgradeBlockedByState.FailedToUpdateEikonRootXml,
                            OpsConsoleStep = "EKNUPGSWST",
                            OpsConsoleStatus = "Error (Switch Elements Failed)"
                        };
                }
            }
        }

        /// <summary>
        /// Create cases where three pending elements are present.
        /// </summary>
        /// <exception cref="QUADARIO.EikonDM.EikonDMException.UpgradeException" />
        protected void CreateThreePendingElements()
        {
            using (new BlocLog("CreatePendingElementsTask.CreateThreePendingElements"))
            {
                // The workflow file comes first, then PendingUpdates.xml, then
                // OverrideEikon.exe.xml. The last step is the one that copies or chooses the
                // EikonDM executable, so a failure there leaves the first two files already
                // written.
                CreatePendingInstallWorkflowXml();

                CreatePendingUpdateXml();                

                this.CreateOverrideEikonExeXml();
            }
        }

        /// <summary>
        /// Creates the override eikon exe.
        /// </summary>
        private void CreateOverrideEikonExeXml()
        {
            IPackageInstallationInfo pmInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();            
            QUADARIO.EikonDM.Tools.IO.IPath pathService = ObjectProvider.GetInstance<QUADARIO.EikonDM.Tools.IO.IPath>();

            // The override file is written in InstallRootFolder, not in the install folder used
            // for PreparedVersion.
            string overrideEikonLocation = pathService.Combine(pmInfo.Path.InstallRootFolder, "OverrideEikon.exe.xml");
            IXmlSerializer xmlService = ObjectProvider.GetInstance<IXmlSerializer>();

            // get EikonDM parameters
            string parameters = this.GetParameters();

            // copy EikonDM elements.
            string eikonDmExe = this.CopyEikonDMFilesForPendingInstallation();            

            // create the EikonExe.xml
            EikonExeXml eikonExeXml = new EikonExeXml();
            // BinFolder is the directory of the executable returned by
            // CopyEikonDMFilesForPendingInstallation. FileName is fixed as EikonDM.exe, so that
            // file must sit in that directory.
            eikonExeXml.BinFolder = pathService.GetDirectoryName(eikonDmExe);
            eikonExeXml.Components = new List<EikonExeComponentNode>();
            // The single component carries the whole argument string from GetParameters in
            // OverrideCommand, alongside the -dmswitch argument.
            eikonExeXml.Components.Add(new EikonExeComponentNode { Name = "Deployment Manager", Arg = "-dmswitch", FileName = "EikonDM.exe", Type = "EXE", Default = "true", OverrideCommand = parameters});
            
            if (!xmlService.Save(overrideEikonLocation, eikonExeXml))
            {
                throw new UpgradeException(-111, "Cannot update OverrideEikon.exe.xml")
                {
                    CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep,
                    OpsConsoleStep = "EKNUPGSWST",
                    OpsConsoleStatus = "Error (Switch Elements Failed)"
                };
            }

            var systemTool = ObjectProvider.GetInstance<QUADARIO.EikonDM.Tools.System.ISystemTool>();
            // Reached only after a successful save. The file is then opened to the everyone
            // account through SetFileForAccount.
            systemTool.SetFileForAccount(overrideEikonLocation, "everyone");
        }

        /// <summary>
        /// Creates the pending update xml.
        /// </summary>
        /// <exception cref="QUADARIO.EikonDM.EikonDMException.UpgradeException" />
        protected void CreatePendingUpdateXml()
        {
            // 1. Prepare the information.
            IPackageInstallationInfo pmInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();          
            EikonPath4X path = pmInfo.Path;
            var xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
            // Titles come only from the core and add-ons that require copying files, in that
            // order.
            List<PendingUpdateTitleNode> titleNodeList = this.GetTitleNodeList();
            // Processes named in _excludeProcesses, or in the default list when that parameter is
            // empty, are excluded from this list.
            string processList = this.GetProcessesRunning();

            // 2. Save to PendingUpdates.xml.
            var pendingUpdatesXml = new PendingUpdateXml
                                        {
                                            Updates = titleNodeList.ToArray(),
                                            Processes = processList
                                        };

            // A new object is saved, so any earlier PendingUpdates.xml content is replaced.
            // CreateOnePendingElement instead loads the existing file and amends it.
            if (!xmlSerializer.Save(path.PendingUpdatesXmlFile, pendingUpdatesXml))
            {
                throw new UpgradeException(-111, "Cannot update PendingUpdates.xml")
                {
                    CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep,
                    OpsConsoleStep = "EKNUPGSWST",
                    OpsConsoleStatus = "Error (Switch Elements Failed)"
                };
            }
        }

        /// <summary>
        /// Creates the pending install workflow xml.
        /// </summary>
        /// <exception cref="QUADARIO.EikonDM.EikonDMException.UpgradeException" />
        protected void CreatePendingInstallWorkflowXml()
        {
            // 1. Prepare the information
            IPackageInstallationInfo pmInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();            
            EikonPath4X path = pmInfo.Path;
            var xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
            // The component list also sets IsProductToInstall and EikonVersion on the shared
            // install info when the core needs copying.
            string componentNamelist = this.GetComponentList(); 

            // 2. Save to PendingInstallWorkflow.xml for Single method 
            var pendingInstallWorkflowXml = new InstallWorkflow
                                                {
                                                    PackageType = "Product",
                                                    InstallMethod = pmInfo.InstallMethod,
                                                    Tasks = new List<InstallWorkflowTask>
                                                                {
                                                                    new SwitchTask{ComponentList = componentNamelist},
                                                                    new StartProductTask()
                                                                }
                                                };
            // The hook sets the version field. The base class sets PackageVersion, and the
            // rollback subclass sets RollbackVersion.
            pendingInstallWorkflowXml = this.ManageVersionForInstallWorkflow(pendingInstallWorkflowXml);
            
            if (!xmlSerializer.Save(path.PendingInstallWorkflowXmlFile, pendingInstallWorkflowXml))
            {
                throw new UpgradeException(-111, "Cannot update PendingInstallWorkflow.xml")
                {
                    CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep,
                    OpsConsoleStep = "EKNUPGSWST",
                    OpsConsoleStatus = "Error (Switch Elements Failed)"
                };
            }
        }

        /// <summary>
        /// Manages the version for install workflow.
        /// </summary>
        /// <param name="pendingInstallWorkflowXml">The pending install workflow XML.</param>
        /// <returns>The install workflow.</returns>
        protected virtual InstallWorkflow ManageVersionForInstallWorkflow(InstallWorkflow pendingInstallWorkflowXml)
        {
            using (new BlocLog("CreatePendingElementsTask.ManageVersionForInstallWorkflow"))
            {
                // The base version writes the target version as the package version of the pending
                // workflow.
                pendingInstallWorkflowXml.PackageVersion = ObjectProvider.GetInstance<IPackageInstallationInfo>().TargetVersion;
                return pendingInstallWorkflowXml;
            }
        }

        /// <summary>
        /// Create cases where there is one pending element.
        /// </summary>
        /// <exception cref="QUADARIO.EikonDM.EikonDMException.UpgradeException" />
        protected void CreateOnePendingElement()
        {
            using (new BlocLog("CreatePendingElementsTask.CreateOnePendingElement"))
            {
                // 1. Prepare the information.
                IPackageInstallationInfo pmInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();            
                EikonPath4X path = pmInfo.Path;
                var xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
                string componentNamelist = this.GetComponentList();
                string processList = this.GetProcessesRunning();
                // This runs before PendingUpdates.xml is touched, so a -601 from here, or a -801
                // in the rollback subclass, leaves the file unchanged.
                string eikonDmExe = this.CopyEikonDMFilesForPendingInstallation();
                List<PendingUpdateTitleNode> titleNodeList = this.GetTitleNodeList();
                string parameters = this.GetParameters();

                // 2. Save to PendingUpdates.xml.
                PendingUpdateXml pendingUpdatesXml;
                // Loading first keeps fields of an existing file that are not set below. A missing
                // or invalid file simply starts from an empty object, with no error raised.
                if (!xmlSerializer.TryLoad(path.PendingUpdatesXmlFile, out pendingUpdatesXml))
                {
                    pendingUpdatesXml = new PendingUpdateXml();
                }

                // The switch interval is stored as the string "5".
                pendingUpdatesXml.SwitchInterval = "5";
                pendingUpdatesXml.Install = new PendingUpdateInstallNode
                                               {
                                                   PackageType = "Product",
                                                   InstallMethod = pmInfo.InstallMethod,
                                                   Switch = new PendingUpdateSwitchNode {ComponentList = componentNamelist},
                                                   StartProduct = string.Empty,
                        
                                               };
                // In one-element mode the launch data lives inside PendingUpdates.xml, so no
                // OverrideEikon.exe.xml is written.
                pendingUpdatesXml.EikonDm = new PendingUpdateEikonDmNode { Path = eikonDmExe, Arg = parameters };
                pendingUpdatesXml.Processes = processList;
                pendingUpdatesXml.Updates = titleNodeList.ToArray();
                // Install must be assigned before this call, because both implementations of the
                // hook write into Install.
                pendingUpdatesXml = this.ManageVersionForPendingUpdate(pendingUpdatesXml);

                if (!xmlSerializer.Save(path.PendingUpdatesXmlFile, pendingUpdatesXml))
                {
                    throw new UpgradeException(-111, "Cannot update PendingUpdates.xml")
                    {
                        CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep,
                        OpsConsoleStep = "EKNUPGSWST",
                        OpsConsoleStatus = "Error (Switch Elements Failed)"
                    };
                }
            }
        }

        /// <summary>
        /// Manages the version for pending update.
        /// </summary>
        /// <param name="pendingUpdatesXml">The pending updates XML.</param>
        /// <returns></returns>
        protected virtual PendingUpdateXml ManageVersionForPendingUpdate(PendingUpdateXml pendingUpdatesXml)
        {
            using (new BlocLog("CreatePendingElementsTask.ManageVersionForPendingUpdate"))
            {
                pendingUpdatesXml.Install.PackageVersion = ObjectProvider.GetInstance<IPackageInstallationInfo>().TargetVersion;
                return pendingUpdatesXml;
            }
        }

        /// <summary>
        /// Gets the update parameter from data.
        /// </summary>
        /// <returns>The update parameter string</returns>
        protected string GetParameters()
        {
            using (new BlocLog("CreatePendingElementsTask.GetParameters"))
            {
                CommandLine parameters = this.GetDefaultParameters();
                // Extra parameters are added after the defaults. The PU subclasses return an empty
                // string, so their command line holds only the defaults.
                parameters.AddParameterFromString(this.GetAdditionalParametersForPM());
                
                return parameters.GetString();
            }
        }

        /// <summary>
        /// Gets additional Parameters From Product Manager
        /// </summary>
        /// <returns></returns>
        protected virtual string GetAdditionalParametersForPM()
        {
            using (new BlocLog("CreatePendingElementsTask.GetParameters"))
            {
                var commandLine = ObjectProvider.GetInstance<IParameters>();
                var parameters = new CommandLine();
                // These two flags are always added by the base implementation, whatever the
                // incoming command line holds.
                parameters.AddParameter("_useService", "1");
                parameters.AddParameter("_waitAndPerformAction", "1");
                int updateRegistryValue;
                string[] commandLineElements =commandLine.GetCommandLine();
                // The presence test matches any element that starts with _updateRegistry, while
                // the value itself is read through GetValue. A value that cannot be converted to
                // an integer falls back to 1.
                if (commandLineElements != null && commandLineElements.Any(item => item.StartsWith("_updateRegistry")))
                {
                    try
                    {
                        updateRegistryValue = Convert.ToInt32(commandLine.GetValue("_updateRegistry"));
                    }
                    catch (Exception)
                    {
                        updateRegistryValue = 1;
                    }
                }
                else
                {
                    // With no _updateRegistry on the command line, the value comes from the
                    // product manager's install info, cast to int.
                    updateRegistryValue = (int)(ObjectProvider.GetInstance<IProductManager>
                        ().GetInstallInfo().UpdateRegistryValue);
                }
                // Invariant culture keeps the number free of culture-specific formatting in the
                // argument string.
                parameters.AddParameter("_updateRegistry", updateRegistryValue.ToString(CultureInfo.InvariantCulture));

                return parameters.GetString();
            }
        }

        /// <summary>
        /// Gets the default update parameter.
        /// </summary>
        /// <returns>The update parameter string</returns>
        private CommandLine GetDefaultParameters()
        {
            using (new BlocLog("CreatePendingElementsTask.GetDefaultParameters"))
            {
                IPackageInstallationInfo pmInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var commandLine = ObjectProvider.GetInstance<IParameters>();
                EikonPath4X path = pmInfo.Path;
                bool isOneElement = pmInfo.IsOnePendingElement;

                var parameters = new CommandLine();
                parameters.AddParameter("_execute", "INSTALL");
                // In one-element mode the install node is inside PendingUpdates.xml, so
                // _InstallWorkflow points there; otherwise it points to
                // PendingInstallWorkflow.xml. Both paths are wrapped in double quotes.
                parameters.AddParameter("_InstallWorkflow", isOneElement ? path.PendingUpdatesXmlFile.EnclosedByDoubleQuote()
                                                                         : path.PendingInstallWorkflowXmlFile.EnclosedByDoubleQuote());
                parameters.AddParameter("_logLevel", "5");
                parameters.AddParameter("_silentMode", "1");
                parameters.AddParameter("_forceInstall", "1");

                if (isOneElement)
                {
                    // The bracketed placeholder is passed literally in quotes and only in
                    // one-element mode. No value is substituted here.
                    parameters.AddParameter("_startupArgument", "\"[startupArgument]\"");
                }

                string calledByAppLib = commandLine.GetValue("_calledByCheckUpdate");
                // Only the exact string "1" forwards the flag. The ops console location is
                // forwarded only in that case, and only when it is non-empty.
                if (calledByAppLib == "1")
                {
                    parameters.AddParameter("_calledByCheckUpdate", "1");

                    string opsConsoleLocation = commandLine.GetValue("_opsConsoleLocation");
                    if (!(string.IsNullOrEmpty(opsConsoleLocation)))
                    {
                        parameters.AddParameter("_opsConsoleLocation", opsConsoleLocation.EnclosedByDoubleQuote());
                    }
                }

                return parameters;
            }
        }

        /// <summary>
        /// Gets the title node list.
        /// </summary>
        /// <returns>The title node list</returns>
        private List<PendingUpdateTitleNode> GetTitleNodeList()
        {
            using (new BlocLog("CreatePendingElementsTask.GetTitleList"))
            {
                IPackageInstallationInfo pmInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var titleNodeList = new List<PendingUpdateTitleNode>();

                // Only the App with [Copy files] requirement will be taken into consideration.
                List<EikInformation> coreList = pmInfo.EikInfos.GetCoreList();
                // Only the first core entry is examined; any further core entries are ignored.
                if (coreList.Count > 0)
                {
                    EikInformation core = coreList[0];
                    if (core.IsCopyFilesRequired)
                    {
                        titleNodeList.Add(new PendingUpdateTitleNode { Title = this.GetTitleNodeString(core) });
                    }
                }

                // Add-ons are added after the core in list order, filtered by the same copy-files
                // requirement.
                List<EikInformation> addonList = pmInfo.EikInfos.GetAddonList("");

                titleNodeList.AddRange(
                    from addonEikInfo in addonList
                    where addonEikInfo.IsCopyFilesRequired
                    select new PendingUpdateTitleNode { Title = this.GetTitleNodeString(addonEikInfo) });

                return titleNodeList;
            }
        }

        /// <summary>
        /// Gets the string used for PendingInstallWorkflow.xml title element.
        /// </summary>
        /// <param name="eikInfo">The EikInfomation object.</param>        
        /// <returns>The string to be put into Title element.</returns>
        private string GetTitleNodeString(EikInformation eikInfo)
        {
            InstallWorkflow installWorkflow = eikInfo.InstallWorkflow;
            // For example, PackageName "Core" and PackageVersion "2.1" give "Core 2.1". A null
            // workflow gives an empty title, but the caller still adds the node.
            return installWorkflow == null ? string.Empty : (installWorkflow.PackageName + " " + installWorkflow.PackageVersion);

        }

        /// <summary>
        /// Gets the processes running that need to be switched after first step finished
        /// </summary>
        /// <returns>The running processes</returns>
        private string GetProcessesRunning()
        {
            using (new BlocLog("CreatePendingElementsTask.GetProcessesRunning"))
            {
                ISystemTool systemTool = ObjectProvider.GetInstance<ISystemTool>();
                string excludeProcesses = ObjectProvider.GetInstance<IParameters>().GetValue("_excludeProcesses");
                if (string.IsNullOrEmpty(excludeProcesses))
                {
                    // The default is a pipe-separated list, used when the parameter is absent or
                    // empty.
                    excludeProcesses = "eikon.exe|eikonbox.exe|eikonboxnet.exe";
                }

                // The result is stored as a string in PendingUpdates.xml.
                return systemTool.GetRunningProcesses(excludeProcesses, true, true);
            }
        }

        /// <summary>
        /// Copies the eikon DM files for pending installation.
        /// </summary>
        /// <returns>The file copied.</returns>
        protected virtual string CopyEikonDMFilesForPendingInstallation()
        {
            using (new BlocLog("CreatePendingElementsTask.CopyEikonDMFilesForPendingInstallation"))
            {
                IPackageInstallationInfo pmInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                EikonPath4X path = pmInfo.Path;
                QUADARIO.EikonDM.Tools.IO.IPath pathService = ObjectProvider.GetInstance<QUADARIO.EikonDM.Tools.IO.IPath>();
                ISystemTool systemTool = ObjectProvider.GetInstance<ISystemTool>();

                Product product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();

                // Without the current product there is no version to compare against and no bin
                // folder to fall back on, hence -601.
                if (product == null)
                {
                    throw new UpgradeException(-601,
                                               "Cannot get the current product information.")
                    {
                        CollectDataBlockedByState = UpgradeBlockedByState.FailedInRunStep,
                        OpsConsoleStep = "EKNUPGSWST",
                        OpsConsoleStatus = "Error (Switch Elements Failed)"
                    };
                }

                // Take the newest version of EikonDM.
                string eikonDmExe = systemTool.CompareVersion(pmInfo.TargetVersion, product.Info.Version) >= 0 ? path.EikonDMExeFile : pathService.Combine(product.EikonXml.BinFolder, @"EikonDM.exe");
                // When CompareVersion of the target version against the current product version is
                // zero or positive, the path's EikonDMExeFile is chosen; otherwise EikonDM.exe in
                // the current product's bin folder is chosen. No copy or existence check is made
                // here.
                return eikonDmExe;
            }
        }

        /// <summary>
        /// Gets the component list.
        /// </summary>
        /// <returns>The Core or AddOn component list</returns>
        protected string GetComponentList()
        {
            IPackageInstallationInfo pmInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
            EikInfoList eikInfos = pmInfo.EikInfos;
            string componentNamelist = string.Empty;
            // Only the App with [Copy files] requirement will be taken into consideration.
            List<EikInformation> coreList = eikInfos.GetCoreList();

            // The short-circuit keeps coreList[0] from being read when the list is empty.
            if (coreList.Count > 0 && coreList[0].IsCopyFilesRequired)
            {
                // Add Product keyword.
                componentNamelist += "Product|";

                // Add IsProductToInstall flag in ProdInfo.
                ICollectUpdateDataManager statusDataMgr = ObjectProvider.GetInstance<ICollectUpdateDataManager>();
                // This writes to shared install info as a side effect. Both Run branches call this
                // method, so the flag and version are set in either mode.
                statusDataMgr.InstallInfo.IsProductToInstall = true;
                statusDataMgr.InstallInfo.EikonVersion = coreList[0].InstallWorkflow.PackageVersion;
            }

            List<EikInformation> addonList = eikInfos.GetAddonList("");

            // For example, a core that needs copying plus add-ons A and B that need copying build
            // "Product|A|B|" from their StringIds.
            componentNamelist = addonList.Where(addonInfo => addonInfo.IsCopyFilesRequired).Aggregate(
                componentNamelist,
                (current, addonInfo) =>
                current + (addonInfo.InstallWorkflow.StringId + "|"));

            // TrimEnd strips every trailing pipe, so "Product|A|B|" becomes "Product|A|B". With
            // nothing selected, the result is an empty string.
            return componentNamelist.TrimEnd('|');
        }

        /// <summary>
        /// Collects the update data for pending process.
        /// </summary>
        protected void CollectUpdateDataForPendingProcess()
        {
            ICollectUpdateDataManager statusDataMgr = ObjectProvider.GetInstance<ICollectUpdateDataManager>();
            ISystemTool systemTool = ObjectProvider.GetInstance<ISystemTool>();
            // An empty exclusion list is passed here, unlike GetProcessesRunning, so the default
            // excluded names are not filtered out.
            string blockingProcesses = systemTool.GetRunningProcesses(string.Empty, true, true);

            statusDataMgr.InstallInfo.BlockingProcesses = blockingProcesses;

            // When this run was not started by MSI and the target uses MSI, a running msiexec
            // replaces the process list with "Msiexec.exe". When msiexec is not running, the list
            // gathered above is kept.
            if (ObjectProvider.GetInstance<IParameters>().GetValue("_calledByMSI") != "1" && ObjectProvider.GetInstance<IProductManager>().GetTargetUseMsi())
            {
                if (systemTool.IsMsiexecRunning())
                {
                    statusDataMgr.InstallInfo.BlockingProcesses = "Msiexec.exe";
                }
                else
                {
                    return;
                }
            }
        }
    }
}
