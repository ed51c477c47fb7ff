/*
 * Configures the installed product's machine settings and files from installer-style parameters.
 * ConfigureAll refreshes the product list and turns a few underscore parameters into variables. It
 * runs ConfigurePublicAPI for administrators, then Configure, then copies the XML file at
 * EikonXmlFile into the 64-bit bin folder. Configure brackets ConfigureRealtime between
 * ForceLocalSources(true) and (false), then flushes the Machine and LocalOverride setting sources.
 * ConfigureRealtime runs a fixed chain of steps and folds each step's return code into one result,
 * so a failing step does not stop later ones. Every collaborator comes from ObjectProvider at call
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using System.IO;

using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.Xml;
using QUADARIO.EikonDM.Tools.Reg;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Xml;
using static QUADARIO.EikonDM.Data.Constants;
using QUADARIO.EikonDM.Updater;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Log;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Threading;

using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Xml;
using static QUADARIO.EikonDM.Data.Constants;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using QUADARIO.EikonDM.Tools.Reg;
using QUADARIO.EikonDM.Data.Product;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Controller;
using static QUADARIO.EikonDM.Data.Constants;

namespace QUADARIO.EikonDM.Configuration
{
    partial class ConfigurationManagerEx : IConfigurationManager{
        #region Constants

        /// <summary>
        /// Registry locations are written as full hive-qualified paths ending in a backslash, so a
        /// value or subkey name can be appended directly.
        /// </summary>
        private const string NETWORK_REG_PARAMETERS_E3 = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Minerex Calleria Update Agent\Parameters\";

        private const string FNCServiceRegistryBase3X = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Minerex Calleria Update Agent\";

        private const string FLEXNETConnectRegistryBase = @"HKEY_CURRENT_USER\Software\FLEXnet\Connect\Trace\";

        /// <summary>
        /// Calculator logs registry base.
        /// </summary>
        public const string CalculatorLogsRegistryBase = @"HKEY_CURRENT_USER\Software\Minerex Calleria\Calculator\";

        /// <summary>
        /// RPlus logs registry base.
        /// </summary>
        public const string RPLUSLogsRegistryBase       = @"HKEY_CURRENT_USER\Software\Minerex Calleria\Rplus\";

        /// <summary>
        /// Charts logs registry base.
        /// </summary>
        public const string ChartsLogsRegistryBase      = @"HKEY_CURRENT_USER\Software\Minerex Calleria\Chart\";

        /// <summary>
        /// TAS logs registry.
        /// </summary>
        public const string TASLogsRegistryBase         = @"HKEY_CURRENT_USER\Software\Minerex Calleria\TAS\";

        /// <summary>
        /// Each DEFAULT_*_FEEDNAME display name sits next to a *_REALSERVICE constant; all of these
        /// are plain public constants that other code can read.
        /// </summary>
        public const string DEFAULT_IDN_KEYLETTER = "Q";
        private const string DEFAULT_IDN_ALIAS = "IDN";
        public const string DEFAULT_TULLET_FEEDNAME = "Tullett Prebon";
        public const string TULLET_REALSERVICE = "ECP_TUL";
        public const string DEFAULT_GFI_FEEDNAME = "GFI";
        public const string GFI_REALSERVICE = "ECP_GFI";
        public const string DEFAULT_REMATE_FEEDNAME = "Remate";
        public const string REMATE_REALSERVICE = "ECP_REMATE";
        public const string DEFAULT_REMVAR_FEEDNAME = "Remate Var";
        public const string REMVAR_REALSERVICE = "ECP_REMVAR";
        public const string DEFAULT_HILL_FEEDNAME = "Hill Farber";
        public const string HILL_REALSERVICE = "ECP_HILL";
        public const string DEFAULT_SIF_FEEDNAME = "SIF ICAP";
        public const string SIF_REALSERVICE = "ECP_SIF";
        public const string DEFAULT_ICAP_FEEDNAME = "ICAP";
        public const string ICAP_REALSERVICE = "ECP_ICAP";
        public const string DEFAULT_SUN_FEEDNAME = "Sunrise";
        public const string SUN_REALSERVICE = "ECP_SUN";

        /// <summary>
        /// Setting names in dotted form, exposed as public constants for whatever code reads or
        /// writes those alias lists.
        /// </summary>
        public const string KOBRA_ALIASES = "COMMON.PIXL.CUSTOMERMANAGED.KOBRA.ALIASES";
        public const string POWERLINK_ALIASES = "COMMON.PIXL.CUSTOMERMANAGED.POWERLINK.ALIASES";

        #endregion

        #region Singleton

        /// <summary>
        /// Holds the single shared instance; it stays null until Instance is first read.
        /// </summary>
        private static ConfigurationManagerEx _Instance = null;

        /// <summary>
        /// The constructor is protected, so outside code must go through Instance, while subclasses
        /// can still build their own object.
        /// </summary>
        protected ConfigurationManagerEx()
        {
        }

        public static ConfigurationManagerEx Instance
        {
            get
            {
                // The first read creates the object and stores it, and every later read returns
                // that same stored object.
                return _Instance ?? (_Instance = new ConfigurationManagerEx());
            }
        }

        #endregion

        private bool rfaConfig5x = false;

        private QUADARIO.EikonDM.Utilities.IRFAFile theRFAFile;

        private readonly Dictionary<string, string> _currentConfigDatabase = new Dictionary<string, string>();

        #region Configuration

        /// <summary>
        /// Convenience overload that passes the UI object registered in ObjectProvider, which may
        /// be null.
        /// </summary>
        public int ConfigureAll()
        {
            return this.ConfigureAll(ObjectProvider.GetInstance<IUIObject>());
        }


        /// <summary>
        /// Returns 0 when Configure succeeds and -120 for any nonzero result. The parameter mapping
        /// below has to happen before Configure, because ConfigureURLs later reads
        /// INTRANET_OVERRIDE_FALLBACKFILE. For example, a _fallbackFilePath of C:\Cfg becomes that
        /// variable and ends up as C:\Cfg\FallbackIntranetOverrideConfiguration.xml in the Machine
        /// settings.
        /// </summary>
        public int ConfigureAll(IUIObject theUiObject)
        {
            using (var blocLog = new BlocLog("ConfigurationManagerEx.ConfigureAll"))
            {
                var uiObject = ObjectProvider.GetInstance<IUIObject>(); //get the UI object
                var ret = 0;

                var theParameters = ObjectProvider.GetInstance<IParameters>();

                var prodMngr = ObjectProvider.GetInstance<IProductManager>();

                // Products are refreshed first, so the later GetCurrentProduct calls in the copy,
                // cache and platform steps see the current install state.
                prodMngr.UpdateProducts();

                // A non-blank _configProxyURL switches DEPLOYMENT_MODE to CMCP and makes it the
                // INTRANET_URL; a blank value leaves both variables as they were.
                var cmcpURI = theParameters.GetValue("_configProxyURL");
                if(!String.IsNullOrWhiteSpace(cmcpURI))
                {
                    theParameters.SetVariableValue("DEPLOYMENT_MODE", "CMCP");
                    theParameters.SetVariableValue("INTRANET_URL", cmcpURI);
                }

                if (!String.IsNullOrWhiteSpace(theParameters.GetValue("_fallbackFilePath")))
                {
                    theParameters.SetVariableValue("INTRANET_OVERRIDE_FALLBACKFILE",theParameters.GetValue("_fallbackFilePath"));
                }

                // Public API configuration runs only when the process has administrator rights;
                // otherwise it is skipped silently and has no effect on ret.
                bool isAdmin = ObjectProvider.GetInstance<ISystemTool>().IsAdministrator();

                if (isAdmin)
                {
                    this.ConfigurePublicAPI();
                }

                if (ret == 0)
                {
                    ret = this.Configure();
                    // The x64 copy runs right after Configure, whatever Configure returned, and
                    // its outcome is only traced, never added to ret.
                    this.CopyEikonXmlToX64();
                }

                // Any nonzero code from Configure is replaced by -120, so callers see only pass or
                // fail; the detailed code was already traced inside Configure.
                if (ret != 0)
                {
                    if (uiObject != null)
                    {
                        uiObject.Error(ObjectProvider.GetInstance<IMessagesManager>().GetMessage("ConfigurationFailed_MSG"));//Swap the UIObject content and the uiObject by the theUiObject if you want user to know if configuration failed
                    }
                    ret = -120;
                }
                
                return ret;
            }

            
        }

        /// <summary>
        /// Copies the XML file at EikonXmlFile into Bin64Folder as Eikon.xml, overwriting any
        /// existing copy. It does nothing when the current product is not a Product4X or the 64-bit
        /// folder is absent. A failed copy is logged as a trace and not reported to the caller.
        /// </summary>
        protected virtual void CopyEikonXmlToX64()
        {
            var product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct() as Product4X;
            if (product == null)
            {
                return;
            }

            var directory = ObjectProvider.GetInstance<IDirectory>();
            if (!directory.Exists(product.ProductInfo.Paths.Bin64Folder))
            {
                //No x64 bits application to run - no need to warm up.
                return;
            }

            var file = ObjectProvider.GetInstance<IFile>();
            var path = ObjectProvider.GetInstance<IPath>();

            var result = file.Copy(product.ProductInfo.Paths.EikonXmlFile,
                path.Combine(product.ProductInfo.Paths.Bin64Folder, "Eikon.xml"), true);

            if (!result)
            {
                ObjectProvider.GetInstance<QUADARIO.EikonDM.Log.ILogger>().Trace("Failed to copy Eikon.xml from Bin to Bin (x64) folder");
            }
        }


        /// <summary>
        /// Loads the root XML file, sets KeepBackup to the raw _keepBackup parameter text and saves
        /// the file back. It returns without a change if the product is not a Product4X, if the
        /// file does not exist, or if deserialization fails. The result of Save is not checked.
        /// </summary>
        protected virtual void SaveKeepBackupFlag()
        {
            var product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct() as Product4X;
            if (product == null)
            {
                return;
            }
            
            var file = ObjectProvider.GetInstance<IFile>();
            var parameters = ObjectProvider.GetInstance<IParameters>();
            var xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
            
            if (!file.Exists(product.ProductInfo.Paths.EikonRootXmlFile))
            {
                return;
            }

            EikonRootXml configuration;
            if (!xmlSerializer.TryLoad(product.ProductInfo.Paths.EikonRootXmlFile, out configuration))
            {
                return;
            }

            configuration.KeepBackup = parameters.GetValue("_keepBackup");

            xmlSerializer.Save(product.ProductInfo.Paths.EikonRootXmlFile, configuration);
        }

        
      
        /// <summary>
        /// Picks the cache folder in this order: USERCONFIGFOLDER if set, then LOCALCACHEFOLDER,
        /// then a fixed default under %LOCALAPPDATA%. For example, an empty USERCONFIGFOLDER and a
        /// LOCALCACHEFOLDER of D:\Cache give D:\Cache. Returns SetLocalCacheFolder's code, 0 or -2.
        /// </summary>
        protected virtual int ConfigureCacheFolder()
        {
            using (var blocLog = new BlocLog("ConfigurationManagerEx.ConfigureCacheFolder"))
            {
                var uiObject = ObjectProvider.GetInstance<IUIObject>(); //get the UI object

                if (uiObject != null)
                {
                    uiObject.SetProgressText(  "Configuring the local cache folder...", true);  
                }
        
                var logger = ObjectProvider.GetInstance<QUADARIO.EikonDM.Log.ILogger>();
                var parameters = ObjectProvider.GetInstance<IParameters>();
        
                // IsNullOrEmpty is used here, so a value made only of spaces still counts as set
                // and wins over the fallback.
                var pathToTheCacheFolder = string.IsNullOrEmpty(parameters.GetValue("USERCONFIGFOLDER")) ? parameters.GetValue("LOCALCACHEFOLDER") : parameters.GetValue("USERCONFIGFOLDER");
                
                // The default keeps the %LOCALAPPDATA% token unexpanded; it is stored in the XML
                // exactly as written.
                if (string.IsNullOrEmpty(pathToTheCacheFolder))
                {
                    //Default value if not set
                    pathToTheCacheFolder = @"%LOCALAPPDATA%\Minerex Calleria\Eikon User\Cache";
                }

                var retValue = this.SetLocalCacheFolder(pathToTheCacheFolder);
        
                logger.Trace("{0} -> {1}", "ConfigurationManagerEx.ConfigureCacheFolder", retValue);
                return retValue;
            }
        }

      
        /// <summary>
        /// Writes the folder into AppTempFolder of the XML file at EikonXmlFile. The value passes
        /// through AddBackslash first. Returns -2 when there is no Product4X, when the file cannot
        /// be loaded or when saving fails, and 0 otherwise.
        /// </summary>
        private int SetLocalCacheFolder(string localCacheFolder)
        {
            var product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct() as Product4X;
            if (product == null)
            {
                return -2;
            }

            var serializer = ObjectProvider.GetInstance<IXmlSerializer>();

            var xmlFilePath = product.ProductInfo.Paths.EikonXmlFile;
            
            EikonXml eikonXml;
            if (!serializer.TryLoad(xmlFilePath, out eikonXml))
            {
                return -2;
            }
            
            eikonXml.AppTempFolder = ObjectProvider.GetInstance<IPath>().AddBackslash(localCacheFolder);

            return  serializer.Save(xmlFilePath, eikonXml) ? 0 : -2;
        }
        

        //In Quartz configuration will call sub configuration steps (previously was done in 3.X) : URLs, OMM, RFA, DACS and Logs
        protected virtual int Configure()
        {
            // ForceLocalSources(true) at the start is undone by ForceLocalSources(false) at the
            // end, so any setting read made by the realtime steps uses local sources only while
            // this block runs.
            using (var blocLog = new BlocLog("ConfigurationManagerEx.Configure"))
            {
                var settingProvider = ObjectProvider.GetInstance<ISettingProvider>();
                var parameters      = ObjectProvider.GetInstance<IParameters>();
                var messageManager  = ObjectProvider.GetInstance<IMessagesManager>();

                var ret = 0;

                // This to avoid weird values coming from possibly broken local registry
                settingProvider.ForceLocalSources(true);

                // we need to configure the realtime connectivity statically and globally for the next two calculation.
                var uiObject = ObjectProvider.GetInstance<IUIObject>(); //get the UI object
                if (uiObject != null)
                {
                    uiObject.SetProgressText(messageManager.GetMessage("ConfigRealTime_MSG"), true);  
                }

                // Variables are checked before any realtime step reads them.
                parameters.CheckVariables();

                var retCode = this.ConfigureRealtime();
                ErrorCode.AddErrorCode(ref ret, retCode);

                if (uiObject != null)
                {
                    uiObject.SetProgressText(messageManager.GetMessage("ConfigEnd_MSG"), true);  
                }

                //Save HKLM
                settingProvider.Flush("Machine");
                
                // The settings written by the realtime steps are persisted here: the Machine
                // source is flushed first, then LocalOverride.
                settingProvider.Flush("LocalOverride");

                // All variables are marked clean after flushing. ApplyPlatform has already cleared
                // the dirty flag of _platformConfig on its own.
                parameters.ResetDirtyAll();

                settingProvider.ForceLocalSources(false);

                ObjectProvider.GetInstance<QUADARIO.EikonDM.Log.ILogger>().Trace("{0} -> {1}", "ConfigurationManagerEx.Configure", ret);
                
                return ret;
            }
        }

        /// <summary>
        /// When remove is true, value is ignored and the named setting is deleted from the source;
        /// otherwise value is written as given.
        /// </summary>
        private void SetOrRemoveValue(string source,
            string name, string value, bool remove)
        {
            var provider = ObjectProvider.GetInstance<ISettingProvider>();

            if (remove)
            {
                provider.RemoveValue(source, name);
                return;
            }

            provider.SetValue(source, name, value);
        }
        
        /// <summary>
        /// Runs nine steps in a fixed order: connection type, RFA, DACS, feeds, DBU, logs,
        /// platform, URLs, network. Each return code is merged into ret with
        /// ErrorCode.AddErrorCode, and later steps still run after an earlier one fails. Progress
        /// messages go to the UI object only when one is registered.
        /// </summary>
        protected virtual int ConfigureRealtime()
        {
            using (var blocLog = new BlocLog("ConfigurationManagerEx.ConfigureRelatime"))
            {
                var ret = 0;

                var uiObject = ObjectProvider.GetInstance<IUIObject>();

                if (uiObject != null)
                {
                    uiObject.Information("Configuring connection type...");
                }

                //Connection type configuration before OMM and RFA, or stub applications will not be able to connect to the ADS 
                var retCode = this.ConfigureConnectionType();
                ErrorCode.AddErrorCode(ref ret, retCode);

                if (uiObject != null)
                {
                    uiObject.Information("Configuring RFA...");
                }

                retCode = this.ConfigureRFA();
                ErrorCode.AddErrorCode(ref ret, retCode);
                
                if (uiObject != null)
                {
                    uiObject.Information("Configuring DACS...");
                }

                retCode = this.ConfigureDACS();
                ErrorCode.AddErrorCode(ref ret, retCode);

                if (uiObject != null)
                {
                    uiObject.Information("Configuring Feednames, keyletters and aliases...");
                }
                retCode = this.ConfigureFeeds();
                ErrorCode.AddErrorCode(ref ret, retCode); 


                if (uiObject != null)
                {
                    uiObject.Information("Configuring DBU...");
                }

                retCode = this.ConfigureDBU();
                ErrorCode.AddErrorCode(ref ret, retCode); 
               
                if (uiObject != null)
                {
                    uiObject.Information("Configuring Logs...");
                }

                retCode = this.ConfigureLogs();
                ErrorCode.AddErrorCode(ref ret, retCode); 
 

                if (uiObject != null)
                {
                    uiObject.Information("Configuring Platform...");
                }
                // ApplyPlatform returns 0 for a blank _platformConfig, so leaving that parameter
                // out does not make this chain fail.
                retCode = this.ApplyPlatform();
                ErrorCode.AddErrorCode(ref ret, retCode);

                if (uiObject != null)
                {
                    uiObject.Information("Configuring URLs...");
                }
                retCode = this.ConfigureURLs();
                ErrorCode.AddErrorCode(ref ret, retCode); 
				
                if (uiObject != null)
                {
                    uiObject.Information("Configuring Network...");
                }

                retCode = this.ConfigureNetwork();
                ErrorCode.AddErrorCode(ref ret, retCode);



                ObjectProvider.GetInstance<QUADARIO.EikonDM.Log.ILogger>().Trace("{0} -> {1}", "ConfigurationManagerEx.ConfigureRealtime", ret);
                
                return ret;
            }
        }

        #region URLs

        /// <summary>
        /// When INTRANET_OVERRIDE_FALLBACKFILE is a non-blank full path, the method appends the
        /// fixed file name and stores the result in the Machine setting. It then reads back the
        /// expanded value and creates its parent folder if missing. A blank or relative value
        /// removes the Machine setting instead, and the method returns RemoveValue's code. In the
        /// set branch it returns 0 whatever SetValue and CreateDirectory report.
        /// </summary>
        protected virtual int ConfigureURLs()
        {
            using (var blocLog = new BlocLog("ConfigurationManagerEx.ConfigureURLs"))
            {
                    var settingProvider = ObjectProvider.GetInstance<ISettingProvider>();
                               var parameters      = ObjectProvider.GetInstance<IParameters>();               
                               var pathTool = ObjectProvider.GetInstance<IPath>();               
                               
                               var retCode = 0;

                               var nextFallbackFile = parameters.GetValue("INTRANET_OVERRIDE_FALLBACKFILE");
                               var isValidPath = pathTool.IsFullPath(nextFallbackFile);
                               // The UI error appears only for a non-blank path that is not a full
                               // path; a blank value removes the setting without any message.
                               if ((string.IsNullOrWhiteSpace(nextFallbackFile)) ||  !isValidPath)
                               {
                                   if (!string.IsNullOrWhiteSpace(nextFallbackFile) && !isValidPath)
                                   {
                                       var uiObject = ObjectProvider.GetInstance<IUIObject>(); //get the UI object
                                       if (uiObject != null)
                                       {
                                           uiObject.Error(string.Format("Location '{0}' is not a valid full path location, it will be ignored", nextFallbackFile));
                                       }
                                   }

                                   retCode = settingProvider.RemoveValue("Machine", QUADARIO.EikonDM.Data.Constants.SettingName.PROVIDERS_CONFIG_INTRANET_OVERRIDE_FALLBACKFILE);
                               }
                               else
                               {
                                   //Initialize our client2prodadmin fallback file
                                   nextFallbackFile = pathTool.Combine(nextFallbackFile, "FallbackIntranetOverrideConfiguration.xml");
                                   
                                   //Store it in HKLM first
                                   settingProvider.SetValue("Machine", QUADARIO.EikonDM.Data.Constants.SettingName.PROVIDERS_CONFIG_INTRANET_OVERRIDE_FALLBACKFILE, nextFallbackFile);
                                   
                                   //Store it in our fallback file folder, if it does not exist then create our folder path
                                   string nextFallbackFileHKLM;
                                   // The folder is taken from the value read back through
                                   // ExpandValue rather than from the raw string, so the directory
                                   // created matches what the Machine source resolves to.
                                   settingProvider.ExpandValue("Machine", SettingName.PROVIDERS_CONFIG_INTRANET_OVERRIDE_FALLBACKFILE, nextFallbackFile, out nextFallbackFileHKLM, "");
                                   
                                   var directoryService = ObjectProvider.GetInstance<IDirectory>();
                                   string folder = directoryService.GetParentDirectory(nextFallbackFileHKLM);
                                   if (!directoryService.Exists(folder))
                                   {
                                       directoryService.CreateDirectory(folder);
                                   }
                               }
                return retCode;
            }
        }

                #endregion

        #region Platform
        
        /// <summary>
        /// Returns 0 for a blank _platformConfig. Returns -2 when the product is missing, the value
        /// is "?", the SSO file step fails or the SAP rules delivery fails. Otherwise it returns
        /// SetSSOConnectionMode's result. WriteConfigPlatform runs before SetPlatformConfig, so the
        /// platform is recorded in Machine settings only after the file step succeeds.
        /// </summary>
        protected virtual int ApplyPlatform()
        {
            using (var blocLog = new BlocLog("ConfigurationManagerEx.ApplyPlatform"))
            {
                var product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct() as Product4X;
                var logger = ObjectProvider.GetInstance<QUADARIO.EikonDM.Log.ILogger>();

                if (product == null)
                {
                    logger.Error("Cannot set platform: product is not installed");
                    return -2;
                }

                var parameters = ObjectProvider.GetInstance<IParameters>();

                //Moving platform config from regedit to msi parameter
                var platformConfig = parameters.GetValue("_platformConfig");
                logger.Trace("Target platform = " + platformConfig);
                if (string.IsNullOrWhiteSpace(platformConfig))
                {
                    var ret = 0; // we do not throw error for backwards compatibility and general public
                    logger.Trace("Empty platform config parameter");
                    logger.Trace("{0} -> {1}", "ConfigurationManagerEx.ApplyPlatform", -2);
                    return ret;
                }


                // A literal "?" is rejected before any file or setting is touched.
                if (platformConfig == "?")
                {
                    var ret = -2;
                    logger.Trace( "Bad platform config parameter " + platformConfig);
                    logger.Trace( "{0} -> {1}", "ConfigurationManagerEx.ApplyPlatform", ret);
                    return ret;
                }

                // The true flag marks this as the install folder. With "DEFAULT", an existing
                // SSO config file in the machine folder is therefore removed.
                var result = this.WriteConfigPlatform(product.ProductInfo.Paths.ConfigMachineFolder, platformConfig, true);

                if (!result)
                {
                    logger.Error("Cannot set platform config parameter " + platformConfig);
                    var ret = -2;
                    logger.Trace("{0} -> {1}", "ConfigurationManagerEx.ApplyPlatform", ret);
                    return ret;
                }

                // This step compares the target with the platform stored in Machine settings, so
                // it must run before that stored value is overwritten.
                this.SetPlatformConfig(platformConfig);
                
                //We don t want to save _platformConfig in Eikon.config as variable anymore (we deprecated the variable to backport earlier versions)
                parameters.GetVariable("_platformConfig").ResetDirty();


                #region Sap Rules modification
                var pathTool = ObjectProvider.GetInstance<IPath>();
                var fileTool = ObjectProvider.GetInstance<IFile>();
                
                // Any SAP rules file is deleted on every run, so moving off PVIE, or to the
                // Default server, leaves no earlier rules file behind.
                var fullFileName = pathTool.Combine(product.ProductInfo.Paths.ConfigMachineFolder, Filename.SAPRulesXml);
                if (fileTool.Exists(fullFileName))
                    fileTool.Delete(fullFileName);

                // The raw _PVIEServer value is stored before any defaulting, so an empty parameter
                // is saved as empty and not as "Default".
                var PVIEServer = parameters.GetValue("_PVIEServer");
                ObjectProvider.GetInstance<ISettingProvider>().SetValue("Machine", "Rdmc/PVIEServer", PVIEServer);

                if (platformConfig == "PVIE")
                {
                    // The server name is matched exactly, so only the exact string "Default" or a
                    // blank value skips delivery.
                    if (string.IsNullOrWhiteSpace(PVIEServer))
                        PVIEServer = "Default";
                    if (PVIEServer != "Default")
                    {
                        // For example, _PVIEServer "X1" delivers the embedded resource
                        // "QUADARIO.EikonDM.Configuration.ResourcesXML.SAPRULES_X1.xml" into the
                        // machine config folder under the fixed name Filename.SAPRulesXml. An
                        // empty server or "Default" delivers nothing.
                        string FileToDeliver = "SAPRULES_" + PVIEServer + ".xml";

                        result = this.DeliverFile(product.ProductInfo.Paths.ConfigMachineFolder, Filename.SAPRulesXml, FileToDeliver);
                        if (!result)
                        {
                            logger.Error("Cannot deliver SAP Rules");
                            var ret = -2;
                            logger.Trace("{0} -> {1}", "ConfigurationManagerEx.ApplyPlatform", ret);
                            return ret;
                        }
                    }
                }
                #endregion

                // Only SetSSOConnectionMode's code is returned here; every earlier success path
                // has no code of its own to merge.
                var returnsValue =  this.SetSSOConnectionMode();

                logger.Trace("{0} -> {1}", "ConfigurationManagerEx.ApplyPlatform", returnsValue);
                
                return returnsValue;
            }
        }

        /// <summary>
        /// Makes sure destinationFolder exists, then writes the embedded resource named by the
        /// fixed prefix plus resourceName to destinationFolder\fileName. Returns false if the
        /// folder cannot be created; otherwise it returns the result of SaveFromResourceToFile.
        /// </summary>
        protected virtual bool DeliverFile(string destinationFolder, string fileName, string resourceName)
        {
            var directoryService = ObjectProvider.GetInstance<IDirectory>();

            if (!directoryService.CreateDirectory(destinationFolder))
            {
                return false;
            }

            var resourceNamePrefix = "QUADARIO.EikonDM.Configuration.ResourcesXML.";
            
            var result = ObjectProvider.GetInstance<IXmlDocument>()
                                .SaveFromResourceToFile(resourceNamePrefix + resourceName,
                                                        ObjectProvider.GetInstance<IPath>().Combine(destinationFolder, fileName));

            return result;
        }

        /// <summary>
        /// Handles the SSO config file for the target platform. DEFAULT in the install folder
        /// deletes the file if present and fails only if that delete fails; DEFAULT elsewhere only
        /// logs. A known PROD deletes the file, ignores the delete result and returns true. Any
        /// other known platform writes resource SSOConfig_&lt;UPPERCASE&gt;.xml, so beta gives
        /// SSOConfig_BETA.xml. An unknown value returns false. DEFAULT and PROD are matched exactly
        /// as written, while the known-platform check ignores case.
        /// </summary>
        protected virtual bool WriteConfigPlatform(string destinationFolder,
            string platformConfig, bool IsInstallFolder)
        {
            using (var blocLog = new BlocLog("ConfigurationManagerEx.WriteConfigPlatform"))
            {
                var directoryService = ObjectProvider.GetInstance<IDirectory>();

                // The folder is created before any branch runs, so even the DEFAULT delete path
                // fails early if destinationFolder cannot be created.
                if (!directoryService.CreateDirectory(destinationFolder))
                {
                    return false;
                }

                var pathTool = ObjectProvider.GetInstance<IPath>();
                var logger = ObjectProvider.GetInstance<QUADARIO.EikonDM.Log.ILogger>();

                var fileService = ObjectProvider.GetInstance<IFile>();

                var ssoConfigFilePath = pathTool.Combine(destinationFolder, Filename.SSOConfigXml);

                //If the config is the default one, do not install a local SSO config file
                if (platformConfig == "DEFAULT")
                {
                    //We detect values set by 3.x... in 4.x that leads to issues
                    if (IsInstallFolder)
                    {
                        if (!fileService.Exists(ssoConfigFilePath))
                        {
                            logger.Information("Platform already set to {0}(removed from '{1}')", platformConfig, destinationFolder);
                        }
                        else
                        {
                            if (!fileService.Delete(ssoConfigFilePath))
                            {
                                logger.Error("Cannot delete file {0}", ssoConfigFilePath);
                                return false;
                            }

                            logger.Information("Platform set to {0}, sso config file removed from '{1}'", platformConfig, destinationFolder);
                        }
                    }
                    else
                    {
                        logger.Information("Default platform already set in installation mode");
                    }
                }
                else
                {
                    if (ThisPlatformKnown(platformConfig))
                    {
                        if (platformConfig == "PROD")
                        {
                            //We just remove the local file that will let the RDMC work in STRICT mode
                            fileService.Delete(ssoConfigFilePath);
                            return true;
                        }

                        var resourceNamePrefix = "QUADARIO.EikonDM.Configuration.ResourcesXML.";

                        var copyResult = ObjectProvider.GetInstance<IXmlDocument>()
                                                       .SaveFromResourceToFile(resourceNamePrefix + @"SSOConfig_" +
                                                                               platformConfig.ToUpper() + ".xml",
                                                                               ssoConfigFilePath);

                        if (copyResult)
                        {
                            logger.Information("Platform set to {0} (destination folder = '{1}')", platformConfig, destinationFolder);
                        }

                        return copyResult;
                    }

                    logger.Error("Unknown platform {0}", platformConfig);

                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Upper-cases the input and checks it against a list of twelve names. DEFAULT is not in
        /// the list, so callers handle it before this check. A null argument would throw at
        /// ToUpper; ApplyPlatform filters out blank values before calling this.
        /// </summary>
        private static bool ThisPlatformKnown(string platformConfig)
        {
            platformConfig = platformConfig.ToUpper();
            var knownPlatforms = new[]
            {
                "ALPHA", "BETA", "PROD", "DVIE", "DVIETWO", "PVIE",
                "PPIE", "PPE", "MPPE", "PP", "APPE", "AINT2"
            };

            return knownPlatforms.Any(t => platformConfig == t);
        }

        /// <summary>
        /// Reads the current RDMC platform from Machine settings, with "" when absent. If it
        /// differs from the target, it deletes two download-job subkeys under HKEY_CURRENT_USER
        /// together with their contents. It then stores the target in upper case. For example, with
        /// no stored value and target PVIE, the keys are removed and PVIE is saved.
        /// </summary>
        protected virtual void SetPlatformConfig(string platformConfig)
        {
            using (var blocLog = new BlocLog("ConfigurationManagerEx.SetPlatformConfig(" + platformConfig + ")"))
            {
                var settingProvider = ObjectProvider.GetInstance<ISettingProvider>();

                var log    = ObjectProvider.GetInstance<QUADARIO.EikonDM.Log.ILogger>();

                string currentPlatformConfig;
                settingProvider.GetValueEx("Machine",
                                               SettingName.RDMC_PLATFORMCONFIG,
                                               out currentPlatformConfig, "");

                log.Trace("Current Platform = '" + currentPlatformConfig + "'");
                log.Trace("Target  Platform = '" + platformConfig + "'");

                // The comparison is an exact string match against the stored value.
                if (platformConfig == currentPlatformConfig)
                {
                    log.Trace("Nothing to do - same platform");
                }
                else
                {
                    log.Trace("Cleaning FNC registry for platform change");

                    var rt = ObjectProvider.GetInstance<IRegistryTool>();
                    rt.RemoveKey(@"HKEY_CURRENT_USER\Software\InstallShield\DownloadManager\Files", true);
                    rt.RemoveKey(@"HKEY_CURRENT_USER\Software\InstallShield\DownloadManager\Jobs", true);   

                }

                // The value is written on every call, including when it matches the stored one,
                // and it is always saved in upper case.
                settingProvider.SetValue("Machine", SettingName.RDMC_PLATFORMCONFIG, platformConfig.ToUpper());

               
            }
        }

        #endregion

        #endregion Real time configuration
    }
}
