/*
 * Writes and removes a product's Control Panel uninstall entry by applying a registry template
 * with values taken from an install-properties XML file. Preparation merges a customer's custom
 * properties file with the bundle's default file and saves the result as
 * `*InstallPropertiesCustom.xml` in the setup folder. Install and uninstall later read that saved
 * file, or the default file if none exists, build `RegFileArguments`, and apply or remove
 * `*_ControlPanelDeclaration_full.reg` through `IRegistryTool`. The core product always uses
 * component name "DESKTOP". Add-ons use the `StringID` prefix as component name and a setup
 * subfolder named after the add-on. Prepare must run before install or uninstall for
 * customizations to take effect; the class holds no state and resolves its services from
 * `ObjectProvider` on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools.Reg;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data;


namespace QUADARIO.EikonDM.Controller
{
    /// <summary>
    /// Manage Control Panel display declaration
    /// </summary>
    internal class ControlPanelManagerEx : IControlPanelManagerEx
    {
        /// <summary>
        /// Load and Merge install properties from Fresh intall bundle, and prepare file for later use
        /// </summary>
        /// <param name="setupFolder">setup folder</param>
        /// <returns>true: success, false: failed</returns>
        public bool PrepareCorePropertiesForFresh(string setupFolder)
        {
            // Defaults to failure; it is overwritten only by the result of the inner call, so an
            // exception inside the using block leaves the method without a return value rather
            // than returning false.
            bool returnValue = false;
            using (new BlocLog("ControlPanelManagerEx.PrepareCorePropertiesForFresh"))
            {
                // "DESKTOP" is the core product's component key. It selects the matching
                // `ComponentName` in the XML, picks the `EikonInstallPropertiesCustom.xml` output
                // name during merge, and leaves `AddOnStringID` empty when registry arguments are
                // built.
                returnValue = PrepareInstallPropertiesForFresh(setupFolder, "DESKTOP");
            }
            return returnValue;
        }

        /// <summary>
        /// Load and Merge install properties from Fresh intall bundle, and prepare file for later use
        /// </summary>
        /// <param name="setupFolder">setup folder</param>
        /// <param name="componentName">component name</param>
        /// <returns>true: success, false: failed</returns>
        public bool PrepareAddOnPropertiesForFresh(string setupFolder, string componentName)
        {
            bool returnValue = false;
            using (new BlocLog("ControlPanelManagerEx.PrepareAddOnPropertiesForFresh"))
            {
                // The full `componentName` names the add-on's setup subfolder, while only its
                // `StringID` prefix is used to find the component inside the properties XML.
                string componentPrefix = new StringID(componentName).Prefix;
                string componentSetupFolder = ObjectProvider.GetInstance<IPath>().Combine(setupFolder, componentName);
                returnValue = PrepareInstallPropertiesForFresh(componentSetupFolder, componentPrefix);
            }
            return returnValue;
        }

        /// <summary>
        /// Load and Merge install properties from Upgrade intall bundle, and prepare file for later use
        /// </summary>
        /// <param name="currentSetupFolder">current setup folder</param>
        /// <param name="targetSetupFolder">target setup folder</param>
        /// <returns>true: success, false: failed</returns>
        public bool PrepareCorePropertiesForUpgrade(
            string currentSetupFolder,
            string targetSetupFolder)
        {
            bool returnValue = false;
            using (new BlocLog("ControlPanelManagerEx.PrepareCorePropertiesForUpgrade"))
            {
                returnValue = PrepareInstallPropertiesForUpgrade(
                    currentSetupFolder,
                    targetSetupFolder,
                    "DESKTOP");
            }
            return returnValue;
        }

        /// <summary>
        /// Load and Merge install properties from Upgrade intall bundle, and prepare file for later use
        /// </summary>
        /// <param name="currentSetupFolder">current setup folder</param>
        /// <param name="targetSetupFolder">target setup folder</param>
        /// <param name="componentName">component name</param>
        /// <returns>true: success, false: failed</returns>
        public bool PrepareAddOnPropertiesForUpgrade(
            string currentSetupFolder,
            string targetSetupFolder,
            string componentName)
        {
            bool returnValue = false;
            using (new BlocLog("ControlPanelManagerEx.PrepareAddOnPropertiesForUpgrade"))
            {
                // `IPath` is resolved once here because it is used for both folder combinations
                // below.
                IPath localPath = ObjectProvider.GetInstance<IPath>();
                IProductManager productManager = ObjectProvider.GetInstance<IProductManager>();
                // The installed add-on may be registered under a different string id than the
                // incoming one, so the current folder is located by the existing id and the target
                // folder by the new `componentName`.
                string stringId = productManager.GetExistingAddOnStringID(componentName);

                string componentCurrentSetupFolder = localPath.Combine(currentSetupFolder, stringId);
                string componentTargetSetupFolder = localPath.Combine(targetSetupFolder, componentName);
                string componentPrefix = new StringID(componentName).Prefix;
                // The prefix comes from the new `componentName`, so both the current custom file
                // and the target default file are searched for the same component key.
                returnValue = PrepareInstallPropertiesForUpgrade(
                    componentCurrentSetupFolder,
                    componentTargetSetupFolder,
                    componentPrefix);
            }
            return returnValue;
        }

        /// <summary>
        ///  Load and Merge install properties from Fresh intall bundle, and prepare file for later use
        /// </summary>
        /// <param name="setupFolder">setup folder</param>
        /// <param name="componentName">component name</param>
        /// <returns>true: success, false: failed</returns>
        static private bool PrepareInstallPropertiesForFresh(string setupFolder, string componentName)
        {
            bool returnValue = false;
            using (new BlocLog("ControlPanelManagerEx.PrepareInstallPropertiesForFresh"))
            {
                ILogger logger = ObjectProvider.GetInstance<ILogger>();
                IFile file = ObjectProvider.GetInstance<IFile>();

                // An explicit custom file path may be supplied through the "_installProperties"
                // parameter; it takes priority in both fresh and upgrade flows.
                string customFilePath = ObjectProvider.GetInstance<IParameters>()
                    .GetValue("_installProperties");
                // No parameter means there is nothing to customize. This counts as success, and
                // install later falls back to the default properties file.
                if (string.IsNullOrEmpty(customFilePath))
                {
                    logger.Trace("There is no customized product declaration file for product.");
                    //no such custom files, ok however
                    returnValue = true;
                }
                else if (!file.Exists(customFilePath))
                {
                    logger.Warning("{0} does not exists.", customFilePath);
                    returnValue = false;
                }
                else
                {
                    // The custom file is merged against the default file found in this same setup
                    // folder, and the result is saved back into that folder.
                    returnValue = MergeInstallPropertiesFile(
                        customFilePath,
                        setupFolder,
                        componentName);
                }
            }
            return returnValue;
        }

        /// <summary>
        ///  Load and Merge install properties from Upgrade intall bundle, and prepare file for later use
        /// </summary>
        /// <param name="currentSetupFolder">current setup folder</param>
        /// <param name="targetSetupFolder">target setup folder</param>
        /// <param name="componentName">component name</param>
        /// <returns>true: success, false: failed</returns>
        static private bool PrepareInstallPropertiesForUpgrade(
            string currentSetupFolder,
            string targetSetupFolder,
            string componentName)
        {
            bool returnValue = false;
            using (new BlocLog("ControlPanelManagerEx.PrepareInstallPropertiesForUpgrade"))
            {
                ILogger logger = ObjectProvider.GetInstance<ILogger>();
                IFile file = ObjectProvider.GetInstance<IFile>();

                string customFilePath = ObjectProvider.GetInstance<IParameters>()
                    .GetValue("_installProperties");
                // Unlike a fresh install, an upgrade with no explicit parameter reuses a custom
                // file already in the current setup folder. A file earlier written by
                // `MergeInstallPropertiesFile` matches this pattern, so a previous customization
                // carries over into the new version.
                if (string.IsNullOrEmpty(customFilePath))
                {
                    // `FirstOrDefault` yields null when no file matches and the first match when
                    // several do, so at most one custom file is ever used.
                    customFilePath = file.SearchFileByPattern(currentSetupFolder, "*PropertiesCustom.xml", false).FirstOrDefault();
                }
                if (string.IsNullOrEmpty(customFilePath))
                {
                    logger.Trace("There is no customized product declaration file for {0}.", componentName);
                    //no such custom files, ok however
                    returnValue = true;
                }
                else if (!file.Exists(customFilePath))
                {
                    logger.Warning("{0} does not exists.", customFilePath);
                    returnValue = false;
                }
                else
                {
                    // The merge reads the default file from the target folder and writes its
                    // output there, so the new version's defaults fill any non-customizable
                    // fields.
                    returnValue = MergeInstallPropertiesFile(
                        customFilePath,
                        targetSetupFolder,
                        componentName);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Merge install properties
        /// </summary>
        /// <param name="customFilePath">custom file</param>
        /// <param name="setupFolder">setup folder</param>
        /// <param name="componentName">component name</param>
        /// <returns>true is success, false if failed</returns>
        static private bool MergeInstallPropertiesFile(
            string customFilePath,
            string setupFolder,
            string componentName)
        {
            bool returnValue = false;
            using (new BlocLog("ControlPanelManagerEx.MergeInstallPropertiesFile"))
            {

                ILogger logger = ObjectProvider.GetInstance<ILogger>();
                IPath path = ObjectProvider.GetInstance<IPath>();
                IFile file = ObjectProvider.GetInstance<IFile>();

                // A null result covers both a custom file that lacks this component and one that
                // failed to load. `GetInstallPropertiesComponent` already logs a warning for a
                // load failure, yet this path still reports success.
                InstallPropertiesComponent customComponent = GetInstallPropertiesComponent(
                    componentName,
                    customFilePath);
                if (customComponent == null)
                {
                    logger.Trace("There is no customize product declaration for {0} in the custom file.", componentName);
                    //no definition we need to use in custom file, will return ok
                    returnValue = true;
                }
                else
                {
                    // If the folder has no default file, or the file lacks the component,
                    // `defaultComponent` is null and the merge fails. Without defaults,
                    // non-customizable fields could not be filled.
                    string defaultFilePath = file.SearchFileByPattern(setupFolder, "*PropertiesDefault.xml", false).FirstOrDefault();
                    InstallPropertiesComponent defaultComponent = GetInstallPropertiesComponent(
                        componentName,
                        defaultFilePath);
                    if (defaultComponent == null)
                    {
                        logger.Warning("Unable to load default product declaration file for {0}.", componentName);
                        returnValue = false;
                    }
                    else
                    {
                        // Create new install properties file by setupfolder
                        InstallPropertiesComponent component;

                        // Example: component "DESKTOP" writes `EikonInstallPropertiesCustom.xml`,
                        // and a prefix "ABC" writes `ABCInstallPropertiesCustom.xml`. Both names
                        // match the "*PropertiesCustom.xml" pattern that `PrepareRegFileArguments`
                        // and upgrades search for later.
                        string outputPath = componentName == "DESKTOP"
                            ? path.Combine(setupFolder, "EikonInstallPropertiesCustom.xml")
                            : path.Combine(setupFolder, componentName + "InstallPropertiesCustom.xml");

                        // `MergeInstallPropertiesContent` changes `customComponent` in place and
                        // returns that same object.
                        component = MergeInstallPropertiesContent(defaultComponent, customComponent);

                        // The saved file holds only the merged component; any other components in
                        // the custom file are not carried into the output.
                        InstallPropertiesXml properties = new InstallPropertiesXml()
                        {
                            Components = new List<InstallPropertiesComponent>() { component }
                        };
                        bool saveSuccessful = ObjectProvider.GetInstance<IXmlSerializer>()
                            .Save(outputPath, properties);
                        if (saveSuccessful)
                        {
                            logger.Trace("Customized product declaration file for product is saved to {0}", outputPath);
                        }
                        else
                        {
                            logger.Warning("Unable to save the customized product declaration file for component product.");
                        }
                        // The save result becomes the method result, so a failed write fails the
                        // whole preparation.
                        returnValue = saveSuccessful;
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Loads an install-properties XML file and returns its first component whose
        /// `ComponentName` equals the given name, ignoring case. Returns null if loading fails, the
        /// content or its `Components` list is null, or no component matches.
        /// </summary>
        static private InstallPropertiesComponent GetInstallPropertiesComponent(
            string prefixComponentName,
            string installPropertiesFilePath)
        {
            InstallPropertiesXml installProperties;
            if (!ObjectProvider.GetInstance<IXmlSerializer>()
                .TryLoad(installPropertiesFilePath, out installProperties)
                || installProperties == null
                || installProperties.Components == null)
            {
                ObjectProvider.GetInstance<ILogger>()
                    .Warning("{0} could not be loaded or null content.", installPropertiesFilePath);
                return null;
            }

            // The comparison ignores case, so "desktop" in a file matches "DESKTOP". When a name
            // appears twice, the first entry wins.
            InstallPropertiesComponent desktop = installProperties.Components.FirstOrDefault(comp =>
                string.Compare(comp.ComponentName, prefixComponentName, StringComparison.OrdinalIgnoreCase) == 0);

            return desktop;
        }

        /// <summary>
        /// Chooses field by field between custom and default values. A custom field is kept unless
        /// it is missing or its own `Customizable` attribute equals "no" in any case, in which case
        /// the default's field replaces it. Example: custom `ProductName` with `Customizable` "No"
        /// takes the default `ProductName`; with "yes" or a null attribute it is kept. `Comments`
        /// and `Contact` are not handled here, so they keep whatever the custom file holds,
        /// including null.
        /// </summary>
        static private InstallPropertiesComponent MergeInstallPropertiesContent(
            InstallPropertiesComponent defaultComponent,
            InstallPropertiesComponent customComponent)
        {
            // `string.Compare` with a null `Customizable` returns nonzero, so a custom field with
            // no attribute counts as customizable and is kept.
            if (customComponent.FriendlyVersionName == null
                || string.Compare(customComponent.FriendlyVersionName.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.FriendlyVersionName = defaultComponent.FriendlyVersionName;
            }

            if (customComponent.ProductVersion == null
                || string.Compare(customComponent.ProductVersion.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.ProductVersion = defaultComponent.ProductVersion;
            }

            if (customComponent.ProductCode == null
                || string.Compare(customComponent.ProductCode.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.ProductCode = defaultComponent.ProductCode;
            }

            if (customComponent.UpgradeCode == null
                || string.Compare(customComponent.UpgradeCode.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.UpgradeCode = defaultComponent.UpgradeCode;
            }
            if (customComponent.ExcelTarget == null
                || string.Compare(customComponent.ExcelTarget.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.ExcelTarget = defaultComponent.ExcelTarget;
            }

            if (customComponent.StringID == null
                || string.Compare(customComponent.StringID.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.StringID = defaultComponent.StringID;
            }

            if (customComponent.ProductName == null
                || string.Compare(customComponent.ProductName.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.ProductName = defaultComponent.ProductName;
            }

            if (customComponent.HelpLink == null
                || string.Compare(customComponent.HelpLink.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.HelpLink = defaultComponent.HelpLink;
            }

            if (customComponent.URLInfoAbout == null
                || string.Compare(customComponent.URLInfoAbout.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.URLInfoAbout = defaultComponent.URLInfoAbout;
            }

            if (customComponent.Publisher == null
                || string.Compare(customComponent.Publisher.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.Publisher = defaultComponent.Publisher;
            }

            if (customComponent.UninstallString == null
                || string.Compare(customComponent.UninstallString.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.UninstallString = defaultComponent.UninstallString;
            }

            if (customComponent.NoRemove == null
                || string.Compare(customComponent.NoRemove.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.NoRemove = defaultComponent.NoRemove;
            }

            // The returned object is the mutated custom component, not a copy.
            return customComponent;
        }

        /// <summary>
        /// Install Control Panel Display declaration according to product install properties file
        /// </summary>
        /// <param name="installfolder">installation folder</param>
        /// <param name="setupFolder">setup folder</param>
        /// <param name="isPerMachine">is per machine or current user</param>
        /// <returns>true: success, false: failed</returns>
        public bool InstallCoreProperties(string installfolder, string setupFolder, bool isPerMachine)
        {
            bool returnValue = false;
            using (new BlocLog("ControlPanelManagerEx.InstallCoreProperties"))
            {
                // The core product's setup folder is used directly, without the per-add-on
                // subfolder.
                returnValue = Install(installfolder, setupFolder, "DESKTOP", isPerMachine);
            }
            return returnValue;
        }

        /// <summary>
        /// Install Control Panel Display declaration according to product install properties file
        /// </summary>
        /// <param name="installfolder">installation folder</param>
        /// <param name="setupFolder">add-onsetup folder</param>
        /// <param name="stringId"> stringId of add-ons</param>
        /// <param name="isPerMachine">is per machine or current user</param>
        /// <returns>true: success, false: failed</returns>
        public bool InstallAddOnProperties(string installfolder, string setupFolder, string stringId, bool isPerMachine)
        {
            bool returnValue = false;
            using (new BlocLog("ControlPanelManagerEx.InstallAddOnProperties"))
            {
                // As in preparation, the add-on's files live in a subfolder named by the full
                // string id, and the component is looked up by its prefix.
                string componentName = new StringID(stringId).Prefix;
                string componentSetupFolder = ObjectProvider.GetInstance<IPath>().Combine(setupFolder, stringId);
                returnValue = Install(installfolder, componentSetupFolder, componentName, isPerMachine);
            }
            return returnValue;
        }

        /// <summary>
        /// Install Control Panel Display declaration according to product install properties file
        /// </summary>
        /// <param name="installFolder">installation folder</param>
        /// <param name="setupFolder">setup folder</param>
        /// <param name="componentName">component name</param>
        /// <param name="isPerMachine">is per machine or current user</param>
        /// <returns>true: success, false: failed</returns>
        private bool Install(
            string installFolder,
            string setupFolder,
            string componentName,
            bool isPerMachine)
        {
            bool returnValue = false;
            using (new BlocLog("ControlPanelManagerEx.Install"))
            {
                ILogger logger = ObjectProvider.GetInstance<ILogger>();
                // Null means no usable properties file or component was found, or a required field
                // was missing or invalid. In either case install fails before the registry is
                // touched.
                RegFileArguments registryValues = PrepareRegFileArguments(installFolder, setupFolder, componentName, isPerMachine);
                if (registryValues == null)
                {
                    logger.Warning("Unable to prepare registry keys argument for {0}.", componentName);
                    returnValue = false;
                }
                else
                {
                    // The template is searched only in the "Registration" subfolder of the setup
                    // folder, and null is returned when none matches.
                    string regFile = GetRegistryFilePath(setupFolder);
                    if (string.IsNullOrEmpty(regFile) || !ObjectProvider.GetInstance<IFile>().Exists(regFile))
                    {
                        logger.Trace("{0} does not exists.", regFile);
                        returnValue = false;
                    }
                    else
                    {
                        // Registry values and the template are both resolved before this point, so
                        // any failure earlier leaves the registry unchanged.
                        returnValue = InstallRegKeyAndSetPermission(regFile, registryValues, isPerMachine);
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        ///  Based on the properties files and install setups folder prepare registry files arguments.
        /// </summary>
        /// <param name="installFolder"> installation folder</param>
        /// <param name="setupFolder">Setup Root folder</param>
        /// <param name="prefixComponentName">component name</param>
        /// <param name="isPerMachine">is per machine or current user</param>
        /// <returns>Registry file arguments, or null if they could not be prepared.</returns>
        protected virtual RegFileArguments PrepareRegFileArguments(
            string installFolder,
            string setupFolder,
            string prefixComponentName,
            Boolean isPerMachine)
        {
            // Used by both install and uninstall, so both read the same file and produce the same
            // values for the keys they address.
            IFile file = ObjectProvider.GetInstance<IFile>();
            ILogger logger = ObjectProvider.GetInstance<ILogger>();

            // Prefers the custom file written during preparation. If no custom file is found, it
            // falls back to the bundle's default file.
            string customFilePath = file.SearchFileByPattern(setupFolder, "*PropertiesCustom.xml", false).FirstOrDefault();
            if (string.IsNullOrEmpty(customFilePath) || !file.Exists(customFilePath))
            {
                customFilePath = file.SearchFileByPattern(setupFolder, "*PropertiesDefault.xml", false).FirstOrDefault();

                if (string.IsNullOrWhiteSpace(customFilePath)
                        || !file.Exists(customFilePath))
                {
                    logger.Trace("{0} does not exists.", "EikonInstallPropertiesDefault.xml");
                    return null;
                }
            }

            // There is no fallback to the default file when a custom file exists but lacks this
            // component; the method returns null in that case.
            InstallPropertiesComponent component = GetInstallPropertiesComponent(prefixComponentName, customFilePath);
            if (component == null)
            {
                logger.Trace("{0} does not contain {1} component", customFilePath, prefixComponentName);
                return null;
            }

            // Only the core product leaves `AddOnStringID` empty; every other component must
            // supply a `StringID` element.
            Boolean isProductDesktop = string.Compare(
                prefixComponentName,
                "DESKTOP",
                StringComparison.OrdinalIgnoreCase) == 0;

            RegFileArguments registryValues = null;
            // `ProductCode`, `ProductName`, `ProductVersion`, `UninstallString` and, for add-ons,
            // `StringID` are dereferenced without null checks. A missing element throws, the
            // exception is caught below, and null is returned, so these fields are effectively
            // required.
            try
            {
                registryValues = new RegFileArguments()
                {
                    InstallDir = installFolder,
                    ProductCode = component.ProductCode.Text,
                    ProductName = component.ProductName.Text,
                    ParentInstallDir = ObjectProvider.GetInstance<IDirectory>().GetParent(installFolder).FullName,
                    ProductVersion = component.ProductVersion.Text,
                    IsPerMachine = isPerMachine,
                    AddOnStringID = isProductDesktop ? string.Empty : component.StringID.Text,
                    UninstallString = component.UninstallString.Text,
                    NoRemove = component.NoRemove == null || component.NoRemove.Text == null ? "dword:00000000" : "dword:" + Convert.ToUInt32(component.NoRemove.Text).ToString("X8"),
                    // Control Panel - help:
                    HelpLink = component.HelpLink == null || component.HelpLink.Text == null ? String.Empty : component.HelpLink.Text,
                    // Control Panel - publisher:
                    Publisher = component.Publisher == null || component.Publisher.Text == null ? String.Empty : component.Publisher.Text,
                    // Control Panel - URLInfoAbout:
                    URLInfoAbout = component.URLInfoAbout == null || component.URLInfoAbout.Text == null ? String.Empty : component.URLInfoAbout.Text,
                    // Control Panel - comments:
                    Comments = component.Comments == null || component.Comments.Text == null ? String.Empty : component.Comments.Text,
                    // Control Panel - contact:
                    Contact = component.Contact == null || component.Contact.Text == null ? String.Empty : component.Contact.Text,
                };
            }
            catch (Exception ex)
            {
                // After a failure `registryValues` is still null, which callers treat as "unable
                // to prepare".
                logger.Warning("Unexpected result, {0}", ex.Message);
            }

            return registryValues;
        }

        /// <summary>
        /// Get registry file according to company name with specified setup folder.
        /// Please make sure the company name do not change for setup folder and registry file name
        /// </summary>
        /// <param name="setupFolder">setup folder</param>
        /// <returns>Registry file path.</returns>
        static private string GetRegistryFilePath(string setupFolder)
        {
            // The template file name is matched by pattern, so any prefix before
            // "_ControlPanelDeclaration_full.reg" is accepted. When several files match, the first
            // is used.
            return ObjectProvider.GetInstance<IFile>()
                .SearchFileByPattern(ObjectProvider.GetInstance<IPath>().Combine(setupFolder, "Registration"), "*_ControlPanelDeclaration_full.reg", false).FirstOrDefault();
        }

        /// <summary>
        /// Inject Reg file to add control panel display declaration with permissions
        /// </summary>
        /// <param name="regFilePath">path of reg file</param>
        /// <param name="regArgs">registry arguments</param>
        /// <param name="isPerMachine">is per machine installation or not</param>
        /// <returns>true: success, false: failed</returns>
        internal virtual bool InstallRegKeyAndSetPermission(string regFilePath, RegFileArguments regArgs, bool isPerMachine)
        {
            // Any exception from security lookup or from applying the registry file is logged at
            // trace level, and the method returns false.
            try
            {
                IRegistryTool registry = ObjectProvider.GetInstance<IRegistryTool>();
                if (isPerMachine)
                {
                    // Per-machine installs attach an explicit access rule so authenticated users
                    // get full control over the created keys. A null rule is skipped, and
                    // installation goes ahead without it.
                    var sidAuth = registry.GetRegistryAccessRuleFullControl("authenticateduser");
                    var registrySecurity = ObjectProvider.CreateInstance<Tools.System.IRegistrySecurity>();

                    if (sidAuth != null)
                    {
                        registrySecurity.AddAccessRule(sidAuth);
                    }

                    // "_updateServiceAccount" is optional; when it is empty only the
                    // authenticated-users rule is applied.
                    string serviceAccount = ObjectProvider.GetInstance<IParameters>().GetValue("_updateServiceAccount");
                    // Add service account if one is configured.
                    // We add the service account since the permissions are not inherited by it in case the service account
                    // is not an administrator.
                    if (!string.IsNullOrEmpty(serviceAccount))
                    {
                        sidAuth = registry.GetRegistryAccessRuleFullControl(serviceAccount);
                        if (sidAuth != null)
                        {
                            registrySecurity.AddAccessRule(sidAuth);
                        }
                    }

                    // The security descriptor is built only for per-machine installs. The per-user
                    // branch calls the overload without security, so per-user keys carry no added
                    // rules.
                    return registry.InstallFromRegFile(regFilePath, false, false, regArgs, registrySecurity.GetRegistrySecurity());
                }
                else
                {
                    return registry.InstallFromRegFile(regFilePath, false, false, regArgs);
                }
            }
            catch (Exception ex)
            {
                ObjectProvider.GetInstance<ILogger>().Trace("Unexpected result : {0}", ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Remove Desktop control Panel Display declaration
        /// </summary>
        /// <param name="installFolder">install folder</param>
        /// <param name="setupFolder">setup folder</param>
        /// <param name="isPerMachine">is per machine or current user</param>
        /// <returns>true: success, false: failed</returns>
        public bool UninstallCoreProperties(string installFolder, string setupFolder, bool isPerMachine)
        {
            bool returnValue = false;
            using (new BlocLog("ControlPanelManagerEx.UninstallCoreProperties"))
            {
                // Uses the same component key and setup folder as `InstallCoreProperties`, so the
                // same file lookup and template resolve to the keys that were written.
                returnValue = Uninstall(installFolder, setupFolder, "DESKTOP", isPerMachine);
            }

            return returnValue;
        }

        /// <summary>
        /// Remove Add-Ons control Panel Display declaration
        /// </summary>
        /// <param name="installFolder">installation folder</param>
        /// <param name="setupFolder">setup folder</param>
        /// <param name="stringId">string Id of the Add-Ons</param>
        /// <param name="isPerMachine">is per machine or current user</param>
        /// <returns>true: success, false: failed</returns>
        public bool UninstallAddOnProperties(string installFolder, string setupFolder, string stringId, bool isPerMachine)
        {
            bool returnValue = false;
            using (new BlocLog("ControlPanelManagerEx.UninstallAddOnProperties"))
            {
                // The folder and prefix are derived exactly as in `InstallAddOnProperties`, which
                // keeps install and uninstall pointed at the same files.
                string componentName = new StringID(stringId).Prefix;
                string componentSetupFolder = ObjectProvider.GetInstance<IPath>().Combine(setupFolder, stringId);
                returnValue = Uninstall(installFolder, componentSetupFolder, componentName, isPerMachine);
            }

            return returnValue;
        }

        /// <summary>
        /// Remove the Control Panel Display declaration
        /// </summary>
        /// <param name="installFolder">installation folder</param>
        /// <param name="setupFolder">setup folder</param>
        /// <param name="prefixComponentName">component name</param>
        /// <param name="isPerMachine">is per machine or current user</param>
        /// <returns>true: success, false: failed</returns>
        private bool Uninstall(
            string installFolder,
            string setupFolder,
            string prefixComponentName,
            bool isPerMachine)
        {
            // Has no `BlocLog` scope, unlike `Install`. Registry values are rebuilt from the
            // properties file in the setup folder, so that file and the .reg template must still
            // be present when uninstalling; if they have been deleted first, the method returns
            // false.
            ILogger logger = ObjectProvider.GetInstance<ILogger>();
            IRegistryTool registry = ObjectProvider.GetInstance<IRegistryTool>();
            IFile file = ObjectProvider.GetInstance<IFile>();

            // `isPerMachine` reaches the registry tool only through `RegFileArguments`; no
            // security descriptor is built on removal.
            RegFileArguments registryValues = PrepareRegFileArguments(installFolder, setupFolder, prefixComponentName, isPerMachine);
            if (registryValues == null)
            {
                logger.Warning("Unable to prepare registry keys argument for {0}.", prefixComponentName);
                return false;
            }

            string regFile = GetRegistryFilePath(setupFolder);
            if (string.IsNullOrEmpty(regFile) || !file.Exists(regFile))
            {
                // A missing template is logged as a warning here, whereas `Install` logs the same
                // case at trace level; both return false.
                logger.Warning("{0} does not exists.", regFile);
                return false;
            }

            // The same template and argument values used at install time identify which registry
            // entries are removed.
            return registry.UninstallFromRegFile(regFile, false, false, false, registryValues);
        }
    }
}
