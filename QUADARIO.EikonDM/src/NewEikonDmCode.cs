/*
 * Registers, in ObjectProvider, which implementation or factory answers each interface, and
 * decides whether a second set of mappings (the new code path) is switched on. Initialize
 * registers COM object factories, shared singleton instances and wrapper types. When the process
 * variable USE_NEW_EIKONDM_CODE is "1", it also calls InitializeNewClassMapping, which
 * re-registers several interfaces with their Ex implementations and adds some that exist only
 * there, then sets Enable. ShouldBeActivatedForInstallation evaluates its checks once and caches
 * the answer. It resolves IParameters, IProductManager and ISystemTool through ObjectProvider, so
 * those registrations must be in place before it is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.Download;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Utilities;

namespace QUADARIO.EikonDM
{

    static class NewEikonDmCode
    {
        /// <summary>
        /// Decides whether the new mappings should be used for an install. The checks run in a
        /// fixed order: the _execute parameter, the MSI caller flag, the type of the current
        /// product, administrator rights, then per-user install locations. The first check that
        /// fails returns false. A true answer also applies InitializeNewClassMapping, so reading
        /// this property can change what ObjectProvider returns afterwards.
        /// </summary>
        public static Boolean ShouldBeActivatedForInstallation
        {
            get
            {
                //For some circomstance, for instance, unit testing mode, we can get this property multiple times
                //In this case, we don't want to always call into this function.
                if (Enable || _shouldBeActivatedForInstallation)
                    return true;

                // Every read after the first returns the cached result. Each branch below that
                // returns false leaves _shouldBeActivatedForInstallation false, so a false answer
                // is also final for the process.
                if (_isAlreadyChecked)
                    return _shouldBeActivatedForInstallation;

                // The flag is set before any lookup. If a later step throws, the next read returns
                // the cached false instead of running the checks again.
                _isAlreadyChecked = true;

                // The value is compared to the exact literal below; any other value, including
                // null, continues to the next check.
                string execution = ObjectProvider.GetInstance<IParameters>().GetValue("_execute");

                //When called to install the localization addon, the new code path must not be used
                if (execution == "INSTALL_LOCALIZATION_ADDON")
                    return false;

                //If MSI calls this function to update a product through cmdline, we shouldn't enter new code path
                string msiCalled = ObjectProvider.GetInstance<IParameters>().GetValue("_calledByMSI");
                // Only the exact value "1" sends the call back to the old path; null, blank or any
                // other value passes through.
                if (!String.IsNullOrWhiteSpace(msiCalled) && msiCalled == "1")
                    return false;

                //If the current product exists and is not a 4.X product, we should not enter new install code path.
                IProductManager productManager = ObjectProvider.GetInstance<IProductManager>();
                // A null current product means nothing is installed yet, and the new path is still
                // allowed in that case.
                Product currentProduct = productManager.GetCurrentProduct();
                if (currentProduct != null)
                {
                    // The is test also accepts subclasses of Product4X; any other installed
                    // product type returns false.
                    if (!(currentProduct is Product4X))
                        return false;
                }

                ISystemTool systemTool = ObjectProvider.GetInstance<ISystemTool>();
                // A non-administrator activates immediately and never reaches the per-user
                // location checks below.
                if(!systemTool.IsAdministrator())
                {
                    // The cached flag is set before the mappings are applied, so later reads
                    // short-circuit at the first check.
                    _shouldBeActivatedForInstallation = true;
                    InitializeNewClassMapping();
                    return true;
                }

                //If MSI installation is under admin environment, we only interest with all users' installation detection
                IEnumerable<String> regPaths = productManager.GetPerUserInstallLocation(false);
                if (regPaths != null && regPaths.Any())
                    return false;

                // The same rule is applied to the below-4 per-user addon locations, again treating
                // null and empty alike.
                IEnumerable<String> addonRegPaths = productManager.GetBelowEikon4PerUserInstallLocation(false);

                if (addonRegPaths != null && addonRegPaths.Any())
                    return false;

                // Reached only by an administrator with no per-user installs of either kind, which
                // is the second way to get a true answer.
                _shouldBeActivatedForInstallation = true;

                //If enabled == false, and _shouldBeActivatedForInstallation is true
                //Then we need to initialize some registed different interfaces for installation purpose.
                InitializeNewClassMapping();

                return true;
            }
        }

        /// <summary>
        /// True only when the backup product is a Product3X or a subclass of it; a null backup
        /// gives false, because is returns false for null.
        /// </summary>
        public static Boolean IsBackupProduct3X
        {
            get
            {
                IProductManager productManager = ObjectProvider.GetInstance<IProductManager>();

                Product backup = productManager.GetBackupProduct();

                return backup is Product3X;
            }
        }

        /// <summary>
        /// Set only by Initialize. It is true in unit-test mode or when USE_NEW_EIKONDM_CODE is
        /// "1", and stays false otherwise.
        /// </summary>
        public static Boolean Enable
        {
            get;
            private set;
        }

        /// <summary>
        /// Must run before anything resolves these interfaces through ObjectProvider. Later
        /// registrations in InitializeNewClassMapping override some of the entries made here.
        /// </summary>
        public static void Initialize()
        {
            String unitTestFlag = System.Environment.GetEnvironmentVariable("EIKONDM_UNITTEST_MODE", EnvironmentVariableTarget.Process);
            // Only the exact value "1" counts. In that mode the method returns before registering
            // anything, so none of the mappings below are made by this call.
            if (unitTestFlag == "1")
            {
                Enable = true;
                return;
            }

            // Registrations that hand back a shared .Instance pass true as the last argument,
            // while the COM factories and the P/Invoke and system-test wrappers pass false.
            ObjectProvider.RegisterFactoryFunc<WindowsInstaller.Installer>(
                (args) =>
                {
                    // The installer is created late-bound through its ProgID. Setting UILevel to
                    // msiUILevelNone stops Windows Installer calls made through this object from
                    // showing their own UI.
                    Type type = Type.GetTypeFromProgID("WindowsInstaller.Installer");
                    WindowsInstaller.Installer installer = (WindowsInstaller.Installer)Activator.CreateInstance(type);

                    installer.UILevel = WindowsInstaller.MsiUILevel.msiUILevelNone;

                    return installer;
                }, typeof(WindowsInstaller.Installer), false
            );

            ObjectProvider.RegisterFactoryFunc<IWshRuntimeLibrary.WshShell>(
                (args) =>
                {
                    // Created from a fixed CLSID and cast to WshShell; the cast throws if the
                    // created object does not support that interface.
                    Type type = Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"));
                    return (IWshRuntimeLibrary.WshShell)Activator.CreateInstance(type);
                }, typeof(IWshRuntimeLibrary.WshShell), false
            );


            ObjectProvider.RegisterFactoryFunc<QUADARIO.EikonDM.COM.IShellLink>(
                (args) =>
                {
                    return new QUADARIO.EikonDM.COM.ShellLink();
                }, typeof(QUADARIO.EikonDM.COM.ShellLink), false
            );

            // Each resolve returns the same EikonDM.Instance rather than a new object; the
            // Parameters, ConfigurationManager and SettingProvider factories below work the same
            // way.
            ObjectProvider.RegisterFactoryFunc<IEikonDM>(
                (args) =>
                {
                    return EikonDM.Instance;
                }, typeof(IEikonDM), true
            );

            ObjectProvider.RegisterFactoryFunc<IParameters>(
                (args) =>
                {
                    return QUADARIO.EikonDM.Configuration.Parameters.Instance;
                }, typeof(IParameters), true
            );

            ObjectProvider.RegisterFactoryFunc<IConfigurationManager>(
                (args) =>
                {
                    return QUADARIO.EikonDM.Configuration.ConfigurationManager.Instance;
                }, typeof(IConfigurationManager), true
            );

            ObjectProvider.RegisterFactoryFunc<ISettingProvider>(
                (args) =>
                {
                    return QUADARIO.EikonDM.Configuration.SettingProvider.Instance;
                }, typeof(ISettingProvider), true
            );

            // These map each interface to an implementation type for ObjectProvider to build,
            // unlike the factory functions above that return existing instances.
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Controller.SignIn.ISignInManager>(typeof(QUADARIO.EikonDM.Controller.SignIn.SignInManager), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Controller.IControlPanelManager>(typeof(QUADARIO.EikonDM.Controller.ControlPanelManager), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Controller.IControlPanelManagerEx>(typeof(QUADARIO.EikonDM.Controller.ControlPanelManagerEx), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Controller.ICollectUpdateDataManager>(typeof(QUADARIO.EikonDM.Controller.CollectUpdateDataManager), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Controller.IDeploymentPortal>(typeof(QUADARIO.EikonDM.Controller.DeploymentPortal), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Controller.IInstaller>(typeof(QUADARIO.EikonDM.Controller.Installer), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Controller.IInstallWorflowController>(typeof(QUADARIO.EikonDM.Controller.InstallWorkflowController), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Controller.IMessagesManager>(typeof(QUADARIO.EikonDM.Controller.MessagesMananger), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Controller.IPendingUpdateXmlController>(typeof(QUADARIO.EikonDM.Controller.PendingUpdateXmlController), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Controller.IPipeManager>(typeof(QUADARIO.EikonDM.Controller.PipeManager), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Controller.IProductManager>(typeof(QUADARIO.EikonDM.Controller.ProductManager), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Controller.IShortcutManager>(typeof(QUADARIO.EikonDM.Controller.ShortcutManager), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Controller.ICollectOpsConsoleDataInstallInfo>(typeof(QUADARIO.EikonDM.Controller.CollectOpsConsoleDataInstallInfo), true);

            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Controller.IShortcutManagerEx>(typeof(QUADARIO.EikonDM.Controller.ShortcutManagerEx), true);

            // The concrete component types are registered against themselves, so callers can
            // resolve them by class as well as by interface.
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Data.Component.Eikon4X.DataStreamAddon>(typeof(QUADARIO.EikonDM.Data.Component.Eikon4X.DataStreamAddon), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Data.Component.Eikon4X.Eikon4XAddon>(typeof(QUADARIO.EikonDM.Data.Component.Eikon4X.Eikon4XAddon), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Data.Component.Eikon4X.Eikon4XCore>(typeof(QUADARIO.EikonDM.Data.Component.Eikon4X.Eikon4XCore), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Data.Component.Eikon4X.InsertlinkAddon>(typeof(QUADARIO.EikonDM.Data.Component.Eikon4X.InsertlinkAddon), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Data.Component.Eikon4X.LocalizationAddon>(typeof(QUADARIO.EikonDM.Data.Component.Eikon4X.LocalizationAddon), true);

            ObjectProvider.RegisterImplType<IXmlSerializer>(typeof(EikonDmSerializer), true);
            ObjectProvider.RegisterImplType<CommandLine>(typeof(CommandLine), true);
            ObjectProvider.RegisterImplType<IInstallMethod>(typeof(InstallMethod), true);

            // The logger is also a shared instance, while IUpdaterLogger is mapped to the separate
            // UpdaterLogger type.
            ObjectProvider.RegisterFactoryFunc<ILogger>(
                     (args) =>
                     {
                         return QUADARIO.EikonDM.Log.Logger.Instance;
                     }, typeof(ILogger), true
                 );
            ObjectProvider.RegisterImplType<QUADARIO.EikonUpdater.Interface.IUpdaterLogger>(typeof(UpdaterLogger), true);

            // The native-method and LSA wrappers pass false, like the COM factories above.
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.PInvokes.INativeMethods>(typeof(QUADARIO.EikonDM.PInvokes.NativeMethodsWrapper), false);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.PInvokes.ILsa>(typeof(QUADARIO.EikonDM.PInvokes.LsaWrapper), false);


            // A single wrapper type serves both the ISystemTest and ISystemTester interfaces.
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.SystemTest.ISystemTest>(typeof(QUADARIO.EikonDM.SystemTest.SystemTestWrapper), false);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.SystemTest.ISystemTester>(typeof(QUADARIO.EikonDM.SystemTest.SystemTestWrapper), false);

            // The file system, registry, process and service wrappers below let the rest of the
            // code reach the OS through interfaces resolved here.
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.IO.IDiffTool>(typeof(QUADARIO.EikonDM.Tools.IO.DiffTool), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.IO.IDirectory>(typeof(QUADARIO.EikonDM.Tools.IO.DirectoryWrapper), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.IO.IFile>(typeof(QUADARIO.EikonDM.Tools.IO.FileWrapper), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.IO.IPath>(typeof(QUADARIO.EikonDM.Tools.IO.PathWrapper), true);

            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.Json.IJsonTool>(typeof(QUADARIO.EikonDM.Tools.Json.JsonTool), true);

            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.Msi.IMsiPackage>(typeof(QUADARIO.EikonDM.Tools.Msi.MsiPackage), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.Msi.IMsiTool>(typeof(QUADARIO.EikonDM.Tools.Msi.MsiTool), true);

            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.Reg.IHiveLoader>(typeof(QUADARIO.EikonDM.Tools.Reg.HiveLoader), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.Reg.IRegistry>(typeof(QUADARIO.EikonDM.Tools.Reg.RegistryImpl), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.Reg.IRegistryKey>(typeof(QUADARIO.EikonDM.Tools.Reg.RegistryKeyWrapper), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.Reg.IRegistryTool>(typeof(QUADARIO.EikonDM.Tools.Reg.RegistryTool), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.Reg.IVirtualRegistry>(typeof(QUADARIO.EikonDM.Tools.Reg.VirtualRegistry), true);

            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.Runtime.IMarshal>(typeof(QUADARIO.EikonDM.Tools.Runtime.MarshalWrapper), true);

            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.Security.ISecurityIdentifier>(typeof(QUADARIO.EikonDM.Tools.Security.SecurityIdentifierWrapper), true);

            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.Download.IDownloader>(typeof(QUADARIO.EikonDM.Tools.Download.Downloader), true);

            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.System.IEncoding>(typeof(QUADARIO.EikonDM.Tools.System.EncodingImpl), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.System.IEnvironment>(typeof(QUADARIO.EikonDM.Tools.System.EnvironmentImpl), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.System.IFileVersionInfo>(typeof(QUADARIO.EikonDM.Tools.System.FileVersionInfoWrapper), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.System.IManagementObject>(typeof(QUADARIO.EikonDM.Tools.System.ManagementObjectWrapper), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.System.IManagementObjectSearcher>(typeof(QUADARIO.EikonDM.Tools.System.ManagementObjectSearcherWrapper), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.System.IMutex>(typeof(QUADARIO.EikonDM.Tools.System.MutexWrapper), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.System.IProcess>(typeof(QUADARIO.EikonDM.Tools.System.ProcessWrapper), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.System.IRegionInfo>(typeof(QUADARIO.EikonDM.Tools.System.RegionInfoImpl), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.System.IRuntimeTool>(typeof(QUADARIO.EikonDM.Tools.System.RuntimeTool), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.System.ISystemTool>(typeof(QUADARIO.EikonDM.Tools.System.SystemTool), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.System.IAssemblyTool>(typeof(QUADARIO.EikonDM.Tools.System.AssemblyTool), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.System.IProcessStartInfo>(typeof(QUADARIO.EikonDM.Tools.System.ProcessStartInfoWrapper), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.System.IRegistrySecurity>(typeof(QUADARIO.EikonDM.Tools.System.RegistrySecurityWrapper), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.System.IEncoding>(typeof(QUADARIO.EikonDM.Tools.System.EncodingImpl), true);

            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.SDKUI.ISDKUITool>(typeof(QUADARIO.EikonDM.Tools.SDKUI.SDKUITool), true);

            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.Service.IInstallContext>(typeof(QUADARIO.EikonDM.Tools.Service.InstallContextWrapper), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.Service.IServiceController>(typeof(QUADARIO.EikonDM.Tools.Service.ServiceControllerWrapper), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.Service.IServiceInstaller>(typeof(QUADARIO.EikonDM.Tools.Service.ServiceInstallerWrapper), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.Service.IServiceProcessInstaller>(typeof(QUADARIO.EikonDM.Tools.Service.ServiceProcessInstallerWrapper), true);

            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.Shortcut.IShortcutTool>(typeof(QUADARIO.EikonDM.Tools.Shortcut.ShortcutTool), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.EikonDMProcess.IEikonDMProcess>(typeof(QUADARIO.EikonDM.Tools.EikonDMProcess.EikonDMProcess), true);

            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.Xml.IXmlDocument>(typeof(QUADARIO.EikonDM.Tools.Xml.XmlDocumentWrapper), true);

            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.IEikon>(typeof(QUADARIO.EikonDM.Tools.EikonWrapper), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Tools.IEikExtractor>(typeof(QUADARIO.EikonDM.Tools.EikExtractor), true);
            // Mapped here to the UpdateServiceEx type. InitializeNewClassMapping replaces this
            // with a factory that returns UpdateServiceEx.Instance.
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Update.IUpdateService>(typeof(QUADARIO.EikonDM.Update.UpdateServiceEx), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Updater.IEikonUpdater>(typeof(QUADARIO.EikonDM.Updater.EikonUpdaterWrapper), true);

            ObjectProvider.RegisterFactoryFunc<IEnvVariablesUtilities>((args) =>
            {
                return QUADARIO.EikonDM.Utilities.EnvVariablesUtilities.Instance;
            }, typeof(IEnvVariablesUtilities), true);

            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Utilities.IRFAFile>(typeof(QUADARIO.EikonDM.Utilities.RFAFileEx), true);
            ObjectProvider.RegisterImplType<QUADARIO.EikonDM.Utilities.IDacsEnvParser>(typeof(QUADARIO.EikonDM.Utilities.DacsEnvParserEx), true);

            // An opt-in switch. Any value other than the exact string "1", including an unset
            // variable, keeps only the mappings above and leaves Enable false.
            String useNewEikonDMCode = System.Environment.GetEnvironmentVariable("USE_NEW_EIKONDM_CODE", EnvironmentVariableTarget.Process);
            if (useNewEikonDMCode != "1")
            {
                return;
            }

            // The overrides are registered before Enable is set, so by the time Enable reads true
            // the new mappings are already in place.
            InitializeNewClassMapping();

            Enable = true;
        }

        /// <summary>
        /// Called from Initialize when the opt-in variable is set, and from
        /// ShouldBeActivatedForInstallation when that property answers true. Because Enable makes
        /// the property return early, the two callers do not both run it in one process. It depends
        /// on ObjectProvider replacing an earlier registration for the same interface.
        /// </summary>
        public static void InitializeNewClassMapping()
        {
            // IRDMC is registered only here, so resolving it fails unless this method has run.
            ObjectProvider.RegisterFactoryFunc<IRDMC>(
                (args) =>
                {
                    return RDMC.Instance;
                }, typeof(IRDMC), true
            );

            //Overwrite the IConfigurationManager registration with the new one
            ObjectProvider.RegisterFactoryFunc<QUADARIO.EikonDM.Configuration.IConfigurationManager>(
                (args) =>
                {
                    return QUADARIO.EikonDM.Configuration.ConfigurationManagerEx.Instance;
                }, typeof(QUADARIO.EikonDM.Configuration.IConfigurationManager), true
            );

            //Overwrite the IUpdateService registration with the new one
            ObjectProvider.RegisterFactoryFunc<QUADARIO.EikonDM.Update.IUpdateService>(
                (args) =>
                {
                    return QUADARIO.EikonDM.Update.UpdateServiceEx.Instance;
                }, typeof(QUADARIO.EikonDM.Update.IUpdateService), true
            );

            // Replaces the SettingProvider.Instance factory from Initialize with
            // SettingProviderEx.Instance.
            ObjectProvider.RegisterFactoryFunc<QUADARIO.EikonDM.Configuration.ISettingProvider>(
                (args) =>
                {
                    return QUADARIO.EikonDM.Configuration.SettingProviderEx.Instance;
                }, typeof(QUADARIO.EikonDM.Configuration.ISettingProvider), true
            );

            // The cleanup and recovery managers are shared instances that exist only under the new
            // mappings.
            ObjectProvider.RegisterFactoryFunc<QUADARIO.EikonDM.Controller.Cleanup.ICleanupManager>(
                (args) =>
                {
                    return QUADARIO.EikonDM.Controller.Cleanup.CleanupManager.Instance;
                }, typeof(QUADARIO.EikonDM.Controller.Cleanup.ICleanupManager), true
            );

            ObjectProvider.RegisterFactoryFunc<QUADARIO.EikonDM.Controller.Recovery.IRecoveryManager>(
                (args) =>
                {
                    return QUADARIO.EikonDM.Controller.Recovery.RecoveryManager.Instance;
                }, typeof(QUADARIO.EikonDM.Controller.Recovery.IRecoveryManager), true
            );

            // The checksum, proxy and machine-registration types are mapped only here, so they can
            // be resolved only after this method has run.
            ObjectProvider.RegisterImplType<ICheckSumConditionChecker>(typeof(CheckSumConditionChecker), true);
            ObjectProvider.RegisterImplType<ICheckSumValidator>(typeof(CheckSumValidator), true);
            ObjectProvider.RegisterImplType<IProxyAgent>(typeof(QUADARIO.EikonDM.Tools.ProxyAgent), true);

            ObjectProvider.RegisterImplType<IMachineRegistration>(typeof(MachineRegistrationWrapper), true);
        }


        /// <summary>
        /// Cached answer of ShouldBeActivatedForInstallation; once true, every later read returns
        /// true at the first check.
        /// </summary>
        private static Boolean _shouldBeActivatedForInstallation = false;
        /// <summary>
        /// Marks that the checks have started, which is what limits the evaluation to a single run
        /// per process.
        /// </summary>
        private static Boolean _isAlreadyChecked = false;
    }
}
