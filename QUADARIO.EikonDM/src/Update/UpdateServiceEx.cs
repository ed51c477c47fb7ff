using System;
using System.Collections.Specialized;
using System.Linq;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.PInvokes;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using QUADARIO.EikonDM.Tools.Security;
using System.Security.Principal;
using System.Xml;
using System.Threading;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.Reg;
using QUADARIO.EikonDM.Tools.Runtime;
using QUADARIO.EikonDM.Communication;
using QUADARIO.EikonDM.Tools.Service;
using QUADARIO.EikonDM.Utilities;

namespace QUADARIO.EikonDM.Update
{
    public class UpdateServiceEx : ServiceBase, IUpdateService
    {
        public static readonly string ARGUMENT = "--service";
        public static readonly string INSTALLARGUMENT = "/installservice";
        public static readonly string UNINSTALLARGUMENT = "/uninstallservice";
        public static readonly string MESSAGETOSERVICE = "messagetoservice";
        private const int timeoutMilliseconds = 1000;
        private const string pipeName = @"\\.\pipe\EikonUpdaterService";

        public readonly string servicename = "EikonUpdateService";

        public readonly string displayname = "Solneto Eikon Update Service";

        public readonly string description = "Manages automatic updates installation for Solneto Eikon. Updates are retrieved from the Solneto Eikon Update Service.";

        private const int SERVICE_QUERY_CONFIG = 0x00000001;
        private const int SERVICE_CHANGE_CONFIG = 0x00000002;
        private const int SERVICE_QUERY_STATUS = 0x00000004;

        private const int SERVICE_START = 0x00000010;
        private const int SERVICE_STOP = 0x00000020;

        private Thread namedPipeThread;
        private string _path = string.Empty;

        private static UpdateServiceEx _Instance;

        public string Path { set { _path = value; } }

        private UpdateServiceEx()
        {
            CanPauseAndContinue = true;
            CanShutdown = true;
            ServiceName = servicename;
        }

        protected override void OnStart(string[] args)
        {

            namedPipeThread = new Thread(ServicePipeProc);
            namedPipeThread.Start();
        }

        protected override void OnStop()
        {
            namedPipeThread.Abort();
        }
        public static UpdateServiceEx Instance
        {
            get
            {
                return _Instance ?? (_Instance = new UpdateServiceEx());
            }
        }

        public int Install()
        {
            bool administrator = ObjectProvider.GetInstance<ISystemTool>().IsAdministrator();
            if (administrator == false)
            {
                return -2;
            }
            try
            {
                Uninstall();
                IParameters eikonConfiguration = ObjectProvider.GetInstance<IParameters>();
                ILogger logger = ObjectProvider.GetInstance<ILogger>();

                var serviceProcessInstaller = ObjectProvider.GetInstance<IServiceProcessInstaller>().Create();
                if (eikonConfiguration.GetValue("_useMSI") == "0")
                {
                    bool useLocalSystemAccount = false;
                    string serviceAccountName = eikonConfiguration.GetValue("_updateServiceAccount");
                    string serviceAccountPassword = eikonConfiguration.GetValue("_updateServicePwd");
                    switch (serviceAccountName.ToLowerInvariant())
                    {
                        case "localservice":
                            serviceProcessInstaller.Account = ServiceAccount.LocalService;
                            break;
                        case "networkservice":
                            serviceProcessInstaller.Account = ServiceAccount.NetworkService;
                            break;
                        case "localsystem":
                        case "":
                            serviceProcessInstaller.Account = ServiceAccount.LocalSystem;
                            break;
                        default:
                            serviceProcessInstaller.Account = ServiceAccount.User;
                            serviceProcessInstaller.Username = serviceAccountName;
                            serviceProcessInstaller.Password = serviceAccountPassword;
                            int errorcode = SetLogOnAsServiceRight(serviceAccountName);
                            if (0 != errorcode)
                            {
                                logger.Warning("Switch to use the Default service account instead.");

                                serviceProcessInstaller.Account = ServiceAccount.LocalSystem;
                                serviceProcessInstaller.Username = null;
                                serviceProcessInstaller.Password = null;
                            }
                            break;
                    }
                }
                else
                {
                    serviceProcessInstaller.Account = ServiceAccount.User;
                }

                var path = string.IsNullOrWhiteSpace(_path) ? ObjectProvider.GetInstance<IAssemblyTool>().GetEntryAssembly().Location : _path;
                path = path.EnclosedByDoubleQuote() + " " + "--service";
                var assemblypath = string.Format("/assemblypath={0}", path);
                string[] arguments = { assemblypath };
                var serviceInstaller = ObjectProvider.GetInstance<IServiceInstaller>().Create();
                serviceInstaller.Context = ObjectProvider.GetInstance<IInstallContext>().Create("", arguments);
                serviceInstaller.DisplayName = displayname;
                serviceInstaller.Description = description;
                serviceInstaller.ServiceName = servicename;
                serviceInstaller.StartType = ServiceStartMode.Manual;
                serviceInstaller.Parent = serviceProcessInstaller;

                var savestate = new ListDictionary();
                serviceInstaller.Install(savestate);
                var result = SetServicePermission();
                return result;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return -2;

        }

        public int Uninstall()
        {
            int ret = 0;
            bool administrator = ObjectProvider.GetInstance<ISystemTool>().IsAdministrator();
            if (administrator)
            {
                try
                {
                    StopService();
                    var serviceInstaller = ObjectProvider.GetInstance<IServiceInstaller>().Create();
                    var installContext = ObjectProvider.GetInstance<IInstallContext>().Create("", null);
                    serviceInstaller.Context = installContext;
                    serviceInstaller.ServiceName = servicename;
                    serviceInstaller.Uninstall(null);
                }
                catch (Exception)
                {
                    ret = -2;
                }
            }
            else
            {
                ret = -501;
            }
            return ret;
        }

        public bool IsInstalled()
        {
            IServiceController[] services = ObjectProvider.GetInstance<IServiceController>().GetServices();
            if (services != null)
            {
                return services.Any(service => service.ServiceName == servicename);
            }
            return false;
        }

        public bool IsInstalledAndRunning()
        {
            IServiceController[] services = ObjectProvider.GetInstance<IServiceController>().GetServices();
            if (services != null)
            {
                return services.Where(service => service.ServiceName == servicename).Select
                    (service => service.Status != ServiceControllerStatus.Stopped).FirstOrDefault();
            }
            return false;
        }

        public int StopService()
        {
            if (!IsInstalledAndRunning())
            {
                return 0;
            }
            try
            {
                IServiceController service = ObjectProvider.GetInstance<IServiceController>().Create(servicename);
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);
                int servicepid = 0;
                using (var managementObject = ObjectProvider.CreateInstance<QUADARIO.EikonDM.Tools.System.IManagementObject>(string.Format("Win32_service.Name='" + service.ServiceName + "'")))
                {
                    var pid = managementObject.GetPropertyValue("ProcessId");
                    if (pid != null)
                    {
                        servicepid = (int)(uint)pid;
                    }
                }

                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);

                if (servicepid == 0)
                {
                    return 0;
                }

                var sysProc = ObjectProvider.GetInstance<IProcess>().GetProcessById(servicepid);
                bool administrator = ObjectProvider.CreateInstance<ISystemTool>().IsAdministrator();
                if (administrator)
                {
                    sysProc.Kill();
                }
                else
                {
                    sysProc.WaitForExit();
                }
                return 0;
            }
            catch (Exception)
            {
                return -2;
            }
        }

        public int StartService()
        {
            if (!IsInstalled())
            {
                return Install();
            }
            try
            {
                IServiceController service = ObjectProvider.GetInstance<IServiceController>().Create(servicename);
                if (service.Status == ServiceControllerStatus.Running)
                {
                    return 0;
                }

                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
                return 0;
            }
            catch (Exception)
            {
                return -2;
            }
        }

        public int ExecuteMessage(string message, bool addEnvironmentVariable = true)
        {
            if (!IsInstalled())
            {
                return -901;
            }
            if (!IsInstalledAndRunning())
            {
                if (StartService() != 0)
                {
                    return -902;
                }
            }
            string ret = string.Empty;
            int error = -2;
            if (addEnvironmentVariable == true)
            {
                message = AddEnvironmentFileInMessage(message, EikonDM.Instance);
            }
            // Sending to the service may fail at first, so retry a few times.
            for (int i = 1; i <= 10; i++)
            {
                error = Pipe.SendData(pipeName, message, ref ret);
                if (error == 0)
                {
                    break;
                }
            }
            return error;
        }


        public string AddEnvironmentFileInMessage(string message, IEikonDM theEikonDM)
        {
            QUADARIO.EikonDM.Controller.IProductManager productManager = ObjectProvider.GetInstance<QUADARIO.EikonDM.Controller.IProductManager>();
            Product4X product = productManager.GetCurrentProduct() as Product4X;
            if (product == null)
            {
                return message;
            }

            try
            {
                using (XmlTextReader xmlReader = new XmlTextReader(new StringReader(message)))
                {
                    StartProceessMessageXml xmlContent;
                    if (ObjectProvider.GetInstance<IXmlSerializer>().TryLoad<StartProceessMessageXml>(xmlReader, out xmlContent) == false)
                    {
                        return message;
                    }

                    string argument = xmlContent.Argument;

                    IParameters eikonConfiguration = ObjectProvider.GetInstance<IParameters>();
                    IPath pathUtility = ObjectProvider.GetInstance<IPath>();
                    IDirectory directoryUtility = ObjectProvider.GetInstance<IDirectory>();
                    IFile fileUtility = ObjectProvider.GetInstance<IFile>();

                    string configFile = pathUtility.Combine(eikonConfiguration.ExpandValue(product.EikonXml.AppTempFolder), "EikonDM", "EikonDMAssemblyConfiguration.xml");
                    string parentFolder = eikonConfiguration.ExpandValue(pathUtility.GetDirectoryName(configFile));
                    if (directoryUtility.Exists(parentFolder) == false)
                    {
                        directoryUtility.CreateDirectory(parentFolder);
                    }
                    string saveFilePath = pathUtility.Combine(parentFolder, "ExportEnvironmentVariables.xml");
                    if (fileUtility.Exists(saveFilePath))
                    {
                        fileUtility.Delete(saveFilePath);
                    }

                    int ret = ObjectProvider.GetInstance<IEnvVariablesUtilities>().SaveCurrentToFile(saveFilePath);
                    if (0 == ret)
                    {
                        argument = argument + " " + "_envVarFilePath=" + "\"" + saveFilePath + "\"";

                        xmlContent.Argument = argument;
                        message = xmlContent.GetXml();
                    }
                }
            }
            catch (Exception)
            {
                //ignore any mistake, leave the message unchanged
            }
            return message;
        }

        public int ProcessCommands(string[] commands)
        {
            int result = 0;
            IMessagesManager MessagesManager = ObjectProvider.GetInstance<IMessagesManager>();

            if (Array.IndexOf(commands, UpdateService.INSTALLARGUMENT) > -1)
            {
                result = Install();
                Console.WriteLine(result == 0 ? MessagesManager.GetMessage("SUCCESSTOINSTALLUPDATESERVICE_MSG") : MessagesManager.GetMessage("FAILEDTOINSTALLUPDATESERVICE_MSG"));
            }
            else if (Array.IndexOf(commands, UpdateService.UNINSTALLARGUMENT) > -1)
            {
                result = Uninstall();
                Console.WriteLine(result == 0 ? MessagesManager.GetMessage("SUCCESSTOUNINSTALLUPDATESERVICE_MSG", Instance.displayname) : MessagesManager.GetMessage("FAILEDTOUNINSTALLUPDATESERVICE_MSG", Instance.displayname));
            }
            else if (Array.FindIndex(commands, item => item.Contains(MESSAGETOSERVICE)) > -1)
            {
                int index = Array.FindIndex(commands, item => item.Contains(MESSAGETOSERVICE));
                string message = commands[index].Replace(MESSAGETOSERVICE + "=", "");
                message = message.Trim('\"');
                ExecuteMessage(message, true);
                StopService();
            }
            else if (ObjectProvider.GetInstance<IEnvironment>().UserInteractive == false)
            {
                Run(Instance);
            }
            else
            {
                result = -2;
            }
            return result;
        }

        #region support to update ServiceMaintenance dialog

        public bool UpdateImagePath(string imagePath)
        {
            bool exist = ObjectProvider.GetInstance<IFile>().Exists(imagePath);
            if (exist == false)
            {
                return false;
            }
            string value = imagePath.EnclosedByDoubleQuote() + " " + "--service";
            bool ret = SetServiceImagePathAndStartupType(servicename, value);
            return ret;
        }

        public bool UpdateDisplayNameAndDescription()
        {
            ILogger logger = ObjectProvider.GetInstance<ILogger>();
            IRegistryKey regSystem = ObjectProvider.GetInstance<IRegistryKey>().OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Default);
            IRegistryKey servicesKey = regSystem.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\" + EikonDM.EikonUpdateServiceName, false);
            bool resultDisplayName = false;
            bool resultDescription = false;
            try
            {
                if (servicesKey != null)
                {
                    string displayNameInReg = string.Empty;
                    string descriptionInReg = string.Empty;
                    displayNameInReg = (string)servicesKey.GetValue("DisplayName");
                    descriptionInReg = (string)servicesKey.GetValue("Description");
                    if (displayNameInReg == displayname && descriptionInReg == description)
                    {
                        return true;
                    }
                    var registry = ObjectProvider.GetInstance<IRegistryTool>();
                    resultDisplayName = registry.WriteValue("HKLM\\SYSTEM\\CurrentControlSet\\Services\\" + EikonDM.EikonUpdateServiceName, "DisplayName", Instance.displayname, Microsoft.Win32.RegistryValueKind.String, false);
                    resultDescription = registry.WriteValue("HKLM\\SYSTEM\\CurrentControlSet\\Services\\" + EikonDM.EikonUpdateServiceName, "Description", Instance.description, Microsoft.Win32.RegistryValueKind.String, false);

                    return resultDisplayName && resultDescription;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception)
            {
                logger.Trace("Some error occur when update " + EikonDM.EikonUpdateServiceName + " DisplayName and Descripion.");
            }
            return false;
        }

        public bool IsEikonUpdateServiceLogOnHasPrivilege()
        {
            ILogger logger = ObjectProvider.GetInstance<ILogger>();
            try
            {
                IRegistryKey regSystem = ObjectProvider.GetInstance<IRegistryKey>().OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Default);
                IRegistryKey servicesKey = regSystem.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\" + EikonDM.EikonUpdateServiceName, false);
                string eikonUpdateServiceAccount = string.Empty;
                if (servicesKey != null)
                {
                    eikonUpdateServiceAccount = (string)servicesKey.GetValue("ObjectName");
                }

                if (string.IsNullOrEmpty(eikonUpdateServiceAccount))
                {
                    logger.Trace("The " + EikonDM.EikonUpdateServiceName + " was not installed. ");
                    return false;
                }
                else
                {
                    logger.Trace("Log on account service is {0}", eikonUpdateServiceAccount);

                    if (eikonUpdateServiceAccount.ToLower().Contains("LocalSystem".ToLower()))
                    {
                        logger.Trace("{0} {1}", "Is account for " + EikonDM.EikonUpdateServiceName + " has privilege: ", true);
                        return true;
                    }
                    else
                    {
                        logger.Trace("{0} {1}", "Is account for " + EikonDM.EikonUpdateServiceName + " has privilege: ", false);
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                logger.Trace("Some error occur when getting privilege for service account. Try to do the same as LocalSystem.");
                return true;
            }
        }
        #endregion support to update ServiceMaintenance dialog

        private void ProcessMessage(string message)
        {
            try
            {
                if (!System.Diagnostics.EventLog.SourceExists(servicename))
                {
                    System.Diagnostics.EventLog.CreateEventSource(servicename, "Application");
                }

                System.Diagnostics.EventLog.WriteEntry(servicename, "Message : " + message, System.Diagnostics.EventLogEntryType.Information);
            }
            catch (Exception)
            { }
            if (!message.StartsWith("<StartProcess>"))
            {
                // cannot handle message other than startprocess
                return;
            }
            try
            {
                using (XmlTextReader xmlReader = new XmlTextReader(new StringReader(message)))
                {
                    StartProceessMessageXml xmlContent;
                    if (ObjectProvider.GetInstance<IXmlSerializer>().TryLoad<StartProceessMessageXml>(xmlReader, out xmlContent) == false)
                    {
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(xmlContent.Path))
                    {
                        return;
                    }
                    var info = ObjectProvider.GetInstance<IProcess>().CreateProcessStartInfo();
                    info.FileName = xmlContent.Path;
                    info.Arguments = xmlContent.Argument;
                    info.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                    info.RedirectStandardError = true;
                    info.RedirectStandardOutput = true;
                    info.CreateNoWindow = true;
                    info.UseShellExecute = false;
                    ObjectProvider.GetInstance<IProcess>().Start(info, false);
                }
            }
            catch (Exception)
            { }
        }

        private void ServicePipeProc()
        {
            string msg = string.Empty;
            int error = Pipe.ReadData(pipeName, ref msg);
            if (error == 0)
            {
                ProcessMessage(msg);
            }
        }

        private void SetServicePermissions(string service, System.Security.Principal.SecurityIdentifier sid, int accessMask)
        {
            bool administrator = ObjectProvider.GetInstance<ISystemTool>().IsAdministrator();
            if (administrator == false)
            {
                return;
            }

            INativeMethods nativeMethods = ObjectProvider.GetInstance<INativeMethods>();
            uint bytesNeeded;
            IServiceController controller = ObjectProvider.GetInstance<IServiceController>().Create(service, ".");
            byte[] buffer = new byte[0];
            bool ok = nativeMethods.QueryServiceObjectSecurity(controller.ServiceHandle, System.Security.AccessControl.SecurityInfos.DiscretionaryAcl, buffer, 0, out bytesNeeded);
            if (ok == false)
            {
                int lastError = ObjectProvider.GetInstance<IMarshal>().GetLastWin32Error();
                if (lastError == 0x7a || lastError == 0)
                {
                    buffer = new byte[bytesNeeded];
                    ok = nativeMethods.QueryServiceObjectSecurity(controller.ServiceHandle, System.Security.AccessControl.SecurityInfos.DiscretionaryAcl, buffer, bytesNeeded, out bytesNeeded);
                }
                else
                {
                    throw new ApplicationException("error calling QueryServiceObjectSecurity() to get DACL for " + service + ": error code=" + lastError);
                }
            }

            if (ok == false)
            {
                throw new ApplicationException("error calling QueryServiceObjectSecurity(2) to get DACL for " + service + ": error code=" + Marshal.GetLastWin32Error());
            }

            var descriptor = new System.Security.AccessControl.RawSecurityDescriptor(buffer, 0);
            var rawDacl = descriptor.DiscretionaryAcl;
            var dacl = new System.Security.AccessControl.DiscretionaryAcl(false, false, rawDacl);
            dacl.AddAccess(System.Security.AccessControl.AccessControlType.Allow, sid, accessMask, System.Security.AccessControl.InheritanceFlags.None, System.Security.AccessControl.PropagationFlags.None);

            byte[] daclBinaryForm = new byte[dacl.BinaryLength];
            dacl.GetBinaryForm(daclBinaryForm, 0);

            descriptor.DiscretionaryAcl = new System.Security.AccessControl.RawAcl(daclBinaryForm, 0);

            byte[] descriptorBinaryForm = new byte[descriptor.BinaryLength];
            descriptor.GetBinaryForm(descriptorBinaryForm, 0);

            ok = nativeMethods.SetServiceObjectSecurity(controller.ServiceHandle, System.Security.AccessControl.SecurityInfos.DiscretionaryAcl, descriptorBinaryForm);
            if (!ok)
            {
                throw new ApplicationException("error calling SetServiceObjectSecurity(); error code=" + ObjectProvider.GetInstance<IMarshal>().GetLastWin32Error());
            }
        }

        private static bool SetServiceImagePathAndStartupType(string servicename, string value, uint startupType = 3)
        {
            //startupType: SERVICE_DEMAND_START 0x00000003
            if (string.IsNullOrWhiteSpace(servicename) || string.IsNullOrWhiteSpace(value))
            {
                return false;
            }
            bool ret = false;
            try
            {
                INativeMethods nativeMethods = ObjectProvider.GetInstance<INativeMethods>();
                IntPtr hSCM = nativeMethods.OpenSCManager(null, null, 0x15u);
                if (hSCM != IntPtr.Zero)
                {
                    IntPtr hService = nativeMethods.OpenService(hSCM, servicename, SERVICE_CHANGE_CONFIG);
                    if (hService != IntPtr.Zero)
                    {
                        ret = nativeMethods.ChangeServiceConfig(
                            hService,
                            uint.MaxValue,
                            startupType,
                            uint.MaxValue,
                            value,
                            null,
                            IntPtr.Zero,
                            null,
                            null,
                            null,
                            null);
                        nativeMethods.CloseServiceHandle(hService);
                    }
                    nativeMethods.CloseServiceHandle(hSCM);
                }
            }
            catch
            {
                //ignore any exception
            }
            return ret;
        }

        private static int SetLogOnAsServiceRight(string serviceAccountName)
        {
            var returnValue = 0;
            string userName = string.Empty;

            try
            {
                userName = ObjectProvider.GetInstance<IPath>().GetFileName(serviceAccountName);
                using (var lsaController = ObjectProvider.CreateInstance<ILsa>())
                {
                    lsaController.AddPrivileges(userName, "SeServiceLogonRight");
                }
            }
            catch (Exception ex)
            {
                ObjectProvider.GetInstance<ILogger>().Information("Failed to set LogOn as ServiceRight for {0}: {1}", userName, ex.Message);
                returnValue = -2;
            }
            return returnValue;
        }

        private int SetServicePermission()
        {
            IParameters eikonConfiguration = ObjectProvider.GetInstance<IParameters>();
            ILogger logger = ObjectProvider.GetInstance<ILogger>();

            //1.Built-in User able to start EikonUpdateService
            ISecurityIdentifier builtinUsersSid;
            try
            {
                builtinUsersSid = ObjectProvider.CreateInstance<ISecurityIdentifier>(WellKnownSidType.BuiltinUsersSid, null);
                SetServicePermissions(servicename, builtinUsersSid.RawObject, SERVICE_START | SERVICE_STOP | SERVICE_QUERY_STATUS | SERVICE_QUERY_CONFIG);
            }
            catch (Exception)
            {
                logger.Information("Failed to allow built-in users to able to start " + description + ".");
                return -2;
            }

            //2.Domain users to be able to start EikonUpdateService.
            try
            {
                ISecurityIdentifier domainUsersSid = ObjectProvider.CreateInstance<ISecurityIdentifier>(WellKnownSidType.AccountDomainUsersSid, null);
                SetServicePermissions(servicename, domainUsersSid.RawObject, SERVICE_START | SERVICE_STOP | SERVICE_QUERY_STATUS | SERVICE_QUERY_CONFIG);
            }
            catch (Exception)
            {
                logger.Information("Failed to allow domain users to able to start " + description + ".");
            }
            //3. if installed via MSI, no need to set configure user inf.
            Product currentProduct = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
            if (currentProduct != null || eikonConfiguration.GetValue("_useMSI") != "0")
            {
                return 0;
            }

            //4. allow authenticated users to start/change EikonUpdateService when a service account is configured
            string userName = eikonConfiguration.GetValue("_updateServiceAccount");
            try
            {
                if (!string.IsNullOrEmpty(userName))
                {
                    ISecurityIdentifier UserSid = ObjectProvider.CreateInstance<ISecurityIdentifier>(WellKnownSidType.AuthenticatedUserSid, null);
                    SetServicePermissions(servicename, UserSid.RawObject, SERVICE_QUERY_CONFIG | SERVICE_CHANGE_CONFIG | SERVICE_QUERY_STATUS | SERVICE_START | SERVICE_STOP);
                    logger.Trace("Allow authenticated user to able to start/change " + displayname + ".");
                }
            }
            catch (Exception)
            {
                logger.Information("Failed to allow the user account(" + userName + ") to able to start/change " + description + ".");
            }
            return 0;
        }
    }
}
