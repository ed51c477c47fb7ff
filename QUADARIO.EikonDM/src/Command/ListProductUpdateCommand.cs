/*
 * Answers a pipe client's request for the core product update offered by the update server.
 * Execute runs a chain of gate checks: the IsCitrix check, the per-machine service presence and
 * privilege, a named mutex that lets one checker run at a time, and non-empty register info. Each
 * failed gate sends a reply over the pipe and returns an error code. When the JSON register info
 * carries the ProductStart command, Execute gathers backup, pending and current version sets
 * through the private helpers and asks MachineRegistration for the core update. It then replies
 * with the done message, plus the string ID and installer version if an update remains.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;

using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Update;
using QUADARIO.EikonDM.Utilities;

using QUADARIO.EikonUpdater;
using QUADARIO.EikonUpdater.Interface;
using QUADARIO.EikonUpdater.Utilities;

namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    /// Initialize and Execute fill the instance state; Exec and ExportToXML do no work, so Execute
    /// is the only working entry point.
    /// </summary>
    public class ListProductUpdateCommand : ICommand
    {
        /// <summary>
        /// Every reply on the pipe starts with this token except the privilege failure; a success
        /// with an update appends '|stringId|installerVersion'.
        /// </summary>
        private const string ListUpdateDone = "ListProductUpdateDone";

        /// <summary>
        /// Lets Execute call Initialize itself when the caller has not.
        /// </summary>
        private bool _initialized = false;
        private IEikonDM _theEikonDM = null;
        /// <summary>
        /// A new MachineRegistration is created on each ProductStart request.
        /// </summary>
        private MachineRegistration _machineRegister = null;
        /// <summary>
        /// Reset to SUCC at the start of Execute and returned on the success path; nothing else in
        /// this class changes it.
        /// </summary>
        private int _currentError = 0;
        /// <summary>
        /// Read from parameters near the top of Execute; SendMessageToAboutDialog uses it, so it
        /// must be set before any reply is sent.
        /// </summary>
        private string _pipeName = string.Empty;

        /// <summary>
        /// Resolved from ObjectProvider in Initialize; the version helpers use _productManager, so
        /// they depend on Initialize having run.
        /// </summary>
        private ILogger _logger = null;
        private IProductManager _productManager = null;

        /// <summary>
        /// Comes from the IEikonDM given to Initialize and is used only to remove ToInstallFolder
        /// after a failure.
        /// </summary>
        private IFileUtilities _fileUtilities;

        /// <summary>
        /// Retrieves the command key.
        /// </summary>
        /// <returns>Command key</returns>
        public string GetName()
        {
            // Returns a description rather than a short key; the command word itself appears only
            // in the example string.
            return "List software updates available on update server";
        }
        /// <summary>
        /// Retrieves the command help.
        /// </summary>
        /// <returns>Command help</returns>
        public string GetHelp()
        {
            return "This is to list software updates available on update server";
        }
        /// <summary>
        /// Retrieves the command example.
        /// </summary>
        /// <returns>Command example</returns>
        public string GetExample()
        {
            // Lists the parameters Execute reads: silent mode, register information as JSON, and
            // the pipe name.
            return "_execute=LISTPRODUCTUPDATE _silentMode=1 _registerInformation=... _pipename=...";
        }

        /// <summary>
        /// Exports the Info, Error code, CommandLine parameters and task parameters
        /// from the command as xml.
        /// </summary>
        /// <returns>Command as xml.</returns>
        public string ExportToXML()
        {
            //NOT USED
            return string.Empty;
        }

        /// <summary>
        /// Execute the command (Multi-threaded).
        /// Before 'Exercution', you need to call 'Initialize()'.
        /// This function will block the thread that calls it until it is done.
        /// </summary>
        /// <returns>Command's execute result</returns>
        public int Exec(IEikonDM theEikonDM)
        {
            //NOT USED
            return AutomatedInstallManager.SUCC;
        }

        /// <summary>
        /// Stores the IEikonDM and resolves the logger and product manager; Execute calls it on
        /// demand when _initialized is false.
        /// </summary>
        public void Initialize(IEikonDM theEikonDM)
        {
            _theEikonDM = theEikonDM;
            _fileUtilities = theEikonDM.fileUtilities;
            _initialized = true;
            _logger = ObjectProvider.GetInstance<ILogger>();
            _productManager = ObjectProvider.GetInstance<IProductManager>();
        }

        /// <summary>
        /// Execute the command (Single-threaded).
        /// </summary>
        /// <param name="theEikonDM">The EikonDM instance</param>
        /// <param name="theUIObject">The UI instance</param>
        /// <returns>
        /// Execution result(true for succ or false for fail)
        /// </returns>
        public int Execute(IEikonDM theEikonDM, UI.IUIObject theUIObject)
        {
            using (new BlocLog("ListProductUpdateCommand.Execute"))
            {
                // Lazy initialization means Execute works even if Initialize was never called.
                if (!_initialized)
                {
                    Initialize(theEikonDM);
                }

                IParameters theParameter = ObjectProvider.GetInstance<IParameters>();
                IUpdateService updateService = ObjectProvider.GetInstance<IUpdateService>();

                // Reset so that a reused instance does not return an error left over from an
                // earlier run.
                _currentError = AutomatedInstallManager.SUCC;

                _pipeName = theParameter.GetValue(ParameterKeys.Key_PipeName);

                //Check if Citrix mode is set
                bool isCitrixMode = StringExtension.GetNotLocalizedBooleanValue(theParameter.GetValue(ParameterKeys.Key_SetCitrixMode), "false", "true") == "true";

                // Either the parameter or the system check skips the whole lookup; this counts as
                // success and the client gets only the plain done message.
                if (isCitrixMode || _theEikonDM.systemUtilities.IsCitrix())
                {
                    _logger.Information("No update available for Citrix environment.");
                    SendMessageToAboutDialog(ListUpdateDone);
                    return AutomatedInstallManager.SUCC;
                }

                // Per-machine installs depend on the update service. If it is absent, Execute
                // returns INVALID_PARAMETER. If its logon lacks privilege, Execute returns
                // DOTNET_FAIL with a 'NotEnoughPrivilege' reply instead of the done message.
                // Per-user installs skip both checks.
                if (_productManager.IsPerMachineInstallType())
                {
                    bool isUpdaterExisted = _theEikonDM.IsUpdateServiceInstalled();

                    if (isUpdaterExisted != true)
                    {
                        _logger.Error("Cannot perform any update action since the required service is not installed.");
                        SendMessageToAboutDialog(ListUpdateDone);
                        return AutomatedInstallManager.INVALID_PARAMETER;

                    }

                    if (!updateService.IsEikonUpdateServiceLogOnHasPrivilege())
                    {
                        _logger.Information("Eikon Update Service does not have enough privilege to update products.");
                        SendMessageToAboutDialog("NotEnoughPrivilege");
                        return AutomatedInstallManager.DOTNET_FAIL;
                    }
                }

                bool runTimeFirstInstance;

                // initiallyOwned is true, and runTimeFirstInstance reports whether this call
                // created the named mutex. While another process holds it open, later callers see
                // false and return APP_ALREADY_RUNNING. Leaving the using block closes this
                // handle.
                using (new System.Threading.Mutex(true, "{277CD82B-58AA-46C2-97B4-4516F3838663}", out runTimeFirstInstance))
                {

                    if (!runTimeFirstInstance)
                    {
                        _logger.Information("Only one instance of Eikon Deployment Manager can do check for update.");
                        SendMessageToAboutDialog(ListUpdateDone);
                        return AutomatedInstallManager.APP_ALREADY_RUNNING;
                    }

                    // Read only after the mutex gate, so a second instance returns before any
                    // input is parsed.
                    string registerInfo = theParameter.GetValue(ParameterKeys.Key_RegisterInfo);
                    // Surrounding double quotes are stripped before the emptiness test, so a value
                    // of just "" is rejected too.
                    registerInfo = registerInfo.Trim('"');
                    if (string.IsNullOrWhiteSpace(registerInfo))
                    {
                        _logger.Error("Cannot get the log in information.");
                        SendMessageToAboutDialog(ListUpdateDone);
                        return AutomatedInstallManager.INVALID_PARAMETER;
                    }

                    try
                    {
                        // The register info is a JSON envelope whose message holds a command and a
                        // parameter block; it is fed to the serializer as UTF-16 bytes. Malformed
                        // JSON throws and lands in the catch below.
                        DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(UpdatePipeMessageObject));
                        MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(registerInfo));
                        UpdatePipeMessageObject parameters = (UpdatePipeMessageObject)jsonSerializer.ReadObject(ms);
                        ms.Close();

                        // Only ProductStart is acted on; any other command falls through to the
                        // done message and INVALID_PARAMETER after the try.
                        if (parameters.message.command == "ProductStart")
                        {
                            // The proxy values go through TryToUseEikonCredentials by reference,
                            // which may replace them before they are stored in info.
                            string proxyserver = parameters.message.parameter.proxyserver;
                            string proxyuser = parameters.message.parameter.proxyusername;
                            string proxypass = parameters.message.parameter.proxypassword;

                            // Backend team doesn't provide a proxy account when UCM Cloud sent proxy URL.
                            // Need to use Eikon's proxy account.
                            _theEikonDM.TryToUseEikonCredentials(ref proxyserver, ref proxyuser, ref proxypass);

                            // Combines server, cookie, proxy and deployment settings with the
                            // three version sets from the helpers below. Each helper catches its
                            // own errors, so a failed lookup yields an empty or partial set rather
                            // than aborting the request.
                            MachineRegistration.EikonInfo info = new MachineRegistration.EikonInfo()
                            {
                                CookieName = parameters.message.parameter.cookiename,
                                CookieValue = parameters.message.parameter.cookievalue,
                                UUID = parameters.message.parameter.uuid,
                                ProxyServer = proxyserver,
                                ProxyUsername = proxyuser,
                                ProxyPassword = proxypass,
                                UpdateServerURL = parameters.message.parameter.updaterserverurl,
                                DeploymentMode = parameters.message.parameter.deploymentmode,
                                BackupInstalledVersionList = GetBackupVersionInfo(),
                                PendingInstallVersion = GetPendingVersionInfo(),
                                CurrentInstalledVersion = GetCurrentVersionInfo(),
                                IsSilentMode = _theEikonDM.IsSilentMode(),
                                RollbackFlag = _theEikonDM.RollbackFlag,
                            };

                            // An enabled proxy agent with a non-empty URI overrides the proxy
                            // server; an empty URI keeps the earlier value.
                            if (ProxyAgentUtils.IsProxyAgentEnabled)
                            {
                                info.ProxyServer = string.IsNullOrEmpty(ProxyAgentUtils.ProxyAgentUri) ? info.ProxyServer : ProxyAgentUtils.ProxyAgentUri;
                            }

                            _machineRegister = new MachineRegistration(new UpdaterLogger());
                            // An empty result is treated below as no update; SeparateStringID
                            // fills stringId and installerVersion through its ref arguments.
                            string updateFile = _machineRegister.GetCoreUpdateVersion(info);

                            string stringId = string.Empty;
                            string installerVersion = string.Empty;
                            _theEikonDM.SeparateStringID(updateFile, ref stringId, ref installerVersion);

                            // When more than one installed version is listed and
                            // GetThreePartVersion gives the same result for the offered installer
                            // and for InstalledVersions[1], the offer is dropped and the reply
                            // carries no IDs. The Count test keeps index 1 in range.
                            if (_theEikonDM.InstalledVersions.Count() > 1 && _theEikonDM.GetThreePartVersion(installerVersion) == _theEikonDM.GetThreePartVersion(_theEikonDM.InstalledVersions[1]))
                            {
                                updateFile = string.Empty;
                            }

                            string message = ListUpdateDone;
                            if (!string.IsNullOrEmpty(updateFile))
                            {
                                message += "|" + stringId + "|" + installerVersion;
                            }
                            SendMessageToAboutDialog(message);
                            // Returns _currentError, which is still the SUCC set at the start.
                            return _currentError;
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure in parsing or in the server lookup is logged as a warning,
                        // ToInstallFolder is removed recursively, and control falls through to the
                        // failure reply.
                        _logger.Warning("Unexpected error : {0}", e.Message);
                        _fileUtilities.RemoveFolder(theEikonDM.ToInstallFolder, true);
                    }

                    // Reached after an exception or a command other than ProductStart.
                    SendMessageToAboutDialog(ListUpdateDone);
                    return AutomatedInstallManager.INVALID_PARAMETER;


                }



            }

        }

        /// <summary>
        /// Builds the backup version set. It returns an empty list when there is no backup product
        /// or the backup is a Product3X. Otherwise it holds one entry with the desktop string ID
        /// followed by each add-on's text. Errors are logged at trace level and the list is
        /// returned still empty, because the entry is added last.
        /// </summary>
        private List<MachineRegistration.InstalledVersionInfo> GetBackupVersionInfo()
        {
            List<MachineRegistration.InstalledVersionInfo> versionInfoList = new List<MachineRegistration.InstalledVersionInfo>();
            try
            {
                var backProduct = _productManager.GetBackupProduct();
                if (backProduct == null || backProduct is Product3X)
                {
                    _logger.Trace("There is no backup product.");
                    return versionInfoList;
                }

                MachineRegistration.InstalledVersionInfo versionInfo = new MachineRegistration.InstalledVersionInfo();
                versionInfo.StringIdSet.Add(backProduct.EikonXml.Version.Desktop);
                if (backProduct.EikonXml.Version.AddOns != null)
                {
                    foreach (EikonAddOnNode node in backProduct.EikonXml.Version.AddOns)
                    {
                        versionInfo.StringIdSet.Add(node.Text);
                    }
                }

                versionInfoList.Add(versionInfo);
            }
            catch (Exception e)
            {
                _logger.Trace("Unexpected error : {0}", e.Message);
            }

            return versionInfoList;
        }

        /// <summary>
        /// Follows the same pattern for the current product but returns a single set, which is
        /// empty when there is no current product. An error after the desktop ID is added returns
        /// that partial set.
        /// </summary>
        private MachineRegistration.InstalledVersionInfo GetCurrentVersionInfo()
        {
            MachineRegistration.InstalledVersionInfo versionInfo = new MachineRegistration.InstalledVersionInfo();

            try
            {
                var curProduct = _productManager.GetCurrentProduct();
                if (curProduct == null)
                {
                    _logger.Trace("There is no current product.");
                    return versionInfo;
                }

                versionInfo.StringIdSet.Add(curProduct.EikonXml.Version.Desktop);
                if (curProduct.EikonXml.Version.AddOns != null)
                {
                    foreach (EikonAddOnNode node in curProduct.EikonXml.Version.AddOns)
                    {
                        versionInfo.StringIdSet.Add(node.Text);
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Trace("Unexpected error : {0}", e.Message);
            }

            return versionInfo;
        }

        /// <summary>
        /// Copies the pending component names into a set; an exception while reading the pending
        /// file leaves the set empty.
        /// </summary>
        private MachineRegistration.InstalledVersionInfo GetPendingVersionInfo()
        {
            MachineRegistration.InstalledVersionInfo versionInfo = new MachineRegistration.InstalledVersionInfo();

            try
            {
                var pendingCompList = GetInstallPendingComponentList();
                foreach (var compName in pendingCompList)
                {
                    versionInfo.StringIdSet.Add(compName);
                }
            }
            catch (Exception e)
            {
                _logger.Trace("Unexpected error : {0}", e.Message);
            }

            return versionInfo;
        }

        /// <summary>
        /// Reads the pending component list from the workflow file if it exists, otherwise from the
        /// pending-updates file. If neither file exists, or the XML load does not return SUCC, the
        /// result is an empty list.
        /// </summary>
        private IEnumerable<string> GetInstallPendingComponentList()
        {
            QUADARIO.EikonDM.Tools.IO.IFile fileTool = QUADARIO.EikonDM.Factory.ObjectProvider.GetInstance<QUADARIO.EikonDM.Tools.IO.IFile>();
            var pendingFilePath = (fileTool.Exists(_theEikonDM.PendingInstallWorkflowPath)) ? _theEikonDM.PendingInstallWorkflowPath : _theEikonDM.PendingUpdatesPath;

            if (!fileTool.Exists(pendingFilePath))
            {
                return new List<string>();
            }

            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            if (XmlUtilities.loadDocumentFromUrl(ref document, pendingFilePath) == AutomatedInstallManager.SUCC)
            {

                string compList = string.Empty;
                // ComponentList on //install/switch is a '|'-separated list; if the node or
                // attribute is missing, splitting the empty string yields a single empty entry.
                var switchNode = document.SelectSingleNode("//install/switch");
                if (switchNode != null)
                {
                    compList = XmlUtilities.GetNodeAttribute(switchNode, "ComponentList", string.Empty);
                }

                var installList = compList.Split('|').ToList();
                for (int i = 0; i < installList.Count; ++i)
                {
                    if (installList[i] == "Product")
                    {
                        string productVersion = string.Empty;
                        var rootNode = document.SelectSingleNode("//install");
                        if (rootNode != null)
                        {
                            productVersion = XmlUtilities.GetNodeAttribute(rootNode, "PackageVersion", string.Empty);
                        }
                        int iPos = productVersion.LastIndexOf('.');
                        var majerVersion = productVersion.Substring(0, iPos);
                        var minorVersion = productVersion.Substring(iPos + 1, productVersion.Length - iPos - 1);
                        var targetVersion = string.Format("{0}.{1}", majerVersion, minorVersion.TrimStart('0'));
                        installList[i] = string.Format("EIKON{0}", targetVersion);

                    }
                }

                return installList;
            }

            return new List<string>();
        }

        /// <summary>
        /// Sends the message plus a NUL terminator to the local named pipe \\.\pipe\ followed by
        /// _pipeName; the reply written into strMessage is ignored.
        /// </summary>
        private void SendMessageToAboutDialog(string message)
        {
            //Send message back
            string strMessage = string.Empty;
            Communication.Pipe.SendData(@"\\.\pipe\" + _pipeName, message + "\0", ref strMessage);
        }
    }
}
