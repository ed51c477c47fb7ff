/*
 * Writes and removes the Windows uninstall-program (Control Panel) registry declaration for the
 * desktop product or an add-on, and builds the merged custom properties XML that feeds it. Install
 * and Uninstall follow one path. They pick a setup folder, turn the component's properties XML
 * into a RegFileArguments with PrepareRegFileArguments, find the declaration .reg file in that
 * folder's Registration subfolder, and then import or revert it through the registry tool.
 * PrepareCustomizedFile saves its merged file into the target setup folder, and Install reads that
 * file because PrepareRegFileArguments prefers a *PropertiesCustom.xml over
 * *PropertiesDefault.xml. All collaborators come from ObjectProvider in the constructor, and the
 * class keeps no other state.
 */
using System;
using System.Linq;
using System.Security.AccessControl;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Reg;

namespace QUADARIO.EikonDM.Controller
{
    /// <summary>
    /// This class controls the Control Panel declaration
    /// </summary>
    /// <seealso cref="QUADARIO.EikonDM.Controller.IControlPanelManager" />
    internal class ControlPanelManager : IControlPanelManager
    {
        /// <summary>
        /// Used for NoRemove when the component has no NoRemove element or text. Otherwise the
        /// value is rebuilt in the same form: "dword:" followed by eight uppercase hex digits.
        /// </summary>
        private const string NoRemoveDefaultValue = "dword:00000000";

        /// <summary>
        /// Collaborators are resolved once in the constructor and never reassigned. They cover
        /// product lookup, paths, files, directories, the registry, logging and XML.
        /// </summary>
        private readonly IProductManager _productManager;
        private readonly IPath _path;
        private readonly IFile _file;
        private readonly IRegistryTool _registryTool;
        private readonly ILogger _logger;
        private readonly IXmlSerializer _xmlSerializer;
        private readonly IDirectory _directory;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlPanelManager"/> class.
        /// </summary>
        public ControlPanelManager()
        {
            // ObjectProvider must be able to supply all seven interfaces by the time an instance
            // is created.
            _productManager = ObjectProvider.GetInstance<IProductManager>();
            _path = ObjectProvider.GetInstance<IPath>();
            _file = ObjectProvider.GetInstance<IFile>();
            _registryTool = ObjectProvider.GetInstance<IRegistryTool>();
            _logger = ObjectProvider.GetInstance<ILogger>();
            _xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
            _directory = ObjectProvider.GetInstance<IDirectory>();
        }

        /// <summary>
        /// Installs Control Panel declaration, either for Desktop or Add-On.
        /// </summary>
        /// <param name="stringID">String unique ID of the component.</param>
        /// <returns><c>true</c> if import succeeds.</returns>
        /// <remarks>This becomes public in the package installers via PostCmpProcess.</remarks>
        public bool Install(string stringID = "DESKTOP")
        {
            // The using block disposes the BlocLog on every return below.
            using (new BlocLog("ControlPanelManager.Install"))
            {
                string installFolderForTargetProductOrAddOn;
                RegFileArguments argument;
                // Only the exact, case-sensitive text "DESKTOP" selects the desktop branch; any
                // other value is treated as an add-on string ID. Install reads from the target
                // setup folder, whereas Uninstall uses the current product's own setup folder.
                if (stringID == "DESKTOP")
                {
                    installFolderForTargetProductOrAddOn = _productManager.GetTargetSetupFolderPath();
                    argument = PrepareRegFileArguments(installFolderForTargetProductOrAddOn);
                }
                else
                {
                    string productCode, upgradeCode;
                    // Only the product code is used, as the component name to look up in the
                    // properties file; the full string ID names the add-on's subfolder.
                    _productManager.SplitStringId(stringID, out productCode, out upgradeCode);
                    installFolderForTargetProductOrAddOn = _path.Combine(_productManager.GetTargetSetupFolderPath(), stringID);
                    argument = PrepareRegFileArguments(installFolderForTargetProductOrAddOn, prefixComponentName: productCode);
                }

                // A null argument means there was no properties file, no matching component, or a
                // failure while building the values. In every such case nothing is written to the
                // registry.
                if (argument == null)
                {
                    _logger.Warning("Unable to prepare registry keys argument for {0}.", stringID);
                    return false;
                }

                // The .reg file is looked for in the same folder that supplied the properties; a
                // null from the search fails the install here.
                var regFilePath = GetRegistryFilePath(installFolderForTargetProductOrAddOn);
                if (String.IsNullOrEmpty(regFilePath) || !_file.Exists(regFilePath))
                {
                    _logger.Trace("{0} does not exists.", regFilePath);
                    return false;
                }

                // The import runs only after both the arguments and the .reg file have been found.
                return InstallRegKeyAndSetPermission(regFilePath, argument);
            }
        }

        /// <summary>
        /// Uninstalls Control Panel declaration, either for Desktop or Add-On.
        /// </summary>
        /// <param name="stringID">String unique ID of the component.</param>
        /// <returns><c>true</c> if import succeeds.</returns>
        /// <remarks>This becomes public in the package installers via PostCmpProcess.</remarks>
        public bool Uninstall(string stringID = "DESKTOP")
        {
            using (new BlocLog("ControlPanelManager.Uninstall"))
            {
                string installFolderForTargetProductOrAddOn;
                RegFileArguments argument;
                if (stringID == "DESKTOP")
                {
                    // A current product must exist, because its Info.Paths is dereferenced without
                    // a null check and this method has no catch.
                    installFolderForTargetProductOrAddOn = _productManager.GetCurrentProduct().Info.Paths.SetupFolder;
                    argument = PrepareRegFileArguments(installFolderForTargetProductOrAddOn);
                }
                else
                {
                    string productCode, upgradeCode;
                    _productManager.SplitStringId(stringID, out productCode, out upgradeCode);
                    installFolderForTargetProductOrAddOn = _path.Combine(_productManager.GetCurrentProduct().Info.Paths.SetupFolder, stringID);
                    argument = PrepareRegFileArguments(installFolderForTargetProductOrAddOn, prefixComponentName: productCode);
                }

                if (argument == null)
                {
                    _logger.Warning("Unable to prepare registry keys argument.");
                    return false;
                }

                var regFilePath = GetRegistryFilePath(installFolderForTargetProductOrAddOn);
                if (String.IsNullOrEmpty(regFilePath) || !_file.Exists(regFilePath))
                {
                    _logger.Warning("{0} does not exists.", regFilePath);
                    return false;
                }

                // The revert uses arguments read from the current setup folder's properties files.
                // Unlike Install, no access rules are built.
                return _registryTool.UninstallFromRegFile(regFilePath, false, false, false, argument);
            }
        }

        /// <summary>
        /// Prepare customized product declaration file for Control Panel.
        /// </summary>
        /// <param name="stringID">String unique ID of the component.</param>
        /// <returns><c>true</c> if succeeds; otherwise, <c>false</c>.</returns>
        public bool PrepareCustomizedFile(string stringID = "DESKTOP")
        {
            // Merges a custom component over the default one and saves the result in the target
            // setup folder. Returning true with nothing written is the normal result whenever no
            // customization exists.
            using (new BlocLog("ControlPanelManager.PrepareCustomizedFile"))
            {
                // Any exception in the steps below is logged and turned into false rather than
                // propagated.
                try
                {
                    var product = _productManager.GetCurrentProduct();
                    // An explicit file given by the _installProperties parameter takes priority
                    // and skips the cache search.
                    var customizedProductDeclarationFile = ObjectProvider.GetInstance<IParameters>().GetValue("_installProperties");
                    // The cache is searched only when no file was given and a product is
                    // installed. With neither, the name stays empty and the method returns true
                    // below.
                    if (String.IsNullOrEmpty(customizedProductDeclarationFile) && product != null)
                    {
                        string pathToSearchCustomizedDeclarationFile;
                        if (stringID == "DESKTOP")
                        {
                            // For the desktop the whole setup cache folder is searched. For an
                            // add-on only the subfolder named after the installed add-on's string
                            // ID is searched, and that ID may differ from the incoming stringID.
                            pathToSearchCustomizedDeclarationFile = product.EikonXml.SetupCacheFolder;
                        }
                        else
                        {
                            // Search pathToSearchCustomizedDeclarationFile from the SetupCache folder of the existing add-on.
                            var existingAddOnStringID = _productManager.GetExistingAddOnStringID(stringID);
                            // An add-on with no installed earlier version has no cached custom
                            // file to carry forward, so this counts as success.
                            if (String.IsNullOrEmpty(existingAddOnStringID))
                            {
                                _logger.Trace("There is no previous version of add-on {0}.", stringID);
                                return true;
                            }

                            pathToSearchCustomizedDeclarationFile = _path.Combine(product.EikonXml.SetupCacheFolder, existingAddOnStringID);
                        }

                        // The search is not recursive, and only the first match is used.
                        customizedProductDeclarationFile =
                                _file.SearchFileByPattern(
                                            pathToSearchCustomizedDeclarationFile, "*PropertiesCustom.xml", false).FirstOrDefault();
                    }

                    if (String.IsNullOrEmpty(customizedProductDeclarationFile))
                    {
                        _logger.Trace("There is no customized product declaration file for {0}.", stringID);
                        return true;
                    }

                    // A name that was given but points to no file is an error, unlike having no
                    // name at all.
                    if (!_file.Exists(customizedProductDeclarationFile))
                    {
                        _logger.Warning("{0} does not exists.", customizedProductDeclarationFile);
                        return false;
                    }

                    // stringID is ProductCode + UpgradeCode for an add-on.
                    string productCode = String.Empty;
                    string upgradeCode;
                    // productCode stays empty for the desktop, so the lookups below use "DESKTOP"
                    // as the component name; for an add-on they use the product code. upgradeCode
                    // is not used further.
                    if (stringID != "DESKTOP")
                    {
                        _productManager.SplitStringId(stringID, out productCode, out upgradeCode);
                    }

                    var customizedProductDeclaration =
                        GetInstallPropertiesComponent(String.IsNullOrEmpty(productCode) ? stringID : productCode, customizedProductDeclarationFile);
                    // No matching component in the custom file means there is nothing to
                    // customize, which counts as success.
                    if (customizedProductDeclaration == null)
                    {
                        _logger.Trace("There is no customize product declaration for {0} in the custom file.", stringID);
                        return true;
                    }

                    // The default file is read from the target setup folder (the add-on's
                    // subfolder for an add-on). The merged result is saved in that same folder,
                    // where PrepareRegFileArguments finds it before the default during Install.
                    var folderPathForDefaultProductDeclaration = _path.Combine(_productManager.GetTargetSetupFolderPath(), stringID == "DESKTOP" ? String.Empty : stringID);
                    var defaultProductDeclarationFile = _file.SearchFileByPattern(folderPathForDefaultProductDeclaration, "*PropertiesDefault.xml", false).FirstOrDefault();
                    // Both lookups use the same component name, so the custom and default files
                    // must describe the same component.
                    var defaultProductDeclaration =
                         GetInstallPropertiesComponent(String.IsNullOrEmpty(productCode) ? stringID : productCode, defaultProductDeclarationFile);
                    // Without a default component there is nothing to fall back on for locked or
                    // missing fields, so this is a failure. It also ends here when no default file
                    // was found or it failed to load.
                    if (defaultProductDeclaration == null)
                    {
                        _logger.Warning("Unable to load default product declaration file for {0}.", stringID);
                        return false;
                    }

                    // The ultimate path (includes file names) for customized product declaration file to save.
                    var customizedProductDeclarationFilePath = stringID == "DESKTOP"
                                                            ? _path.Combine(folderPathForDefaultProductDeclaration, "EikonInstallPropertiesCustom.xml")
                                                            : _path.Combine(folderPathForDefaultProductDeclaration, productCode + "InstallPropertiesCustom.xml");
                    // The merge writes into the custom component itself; the default supplies
                    // every field that is missing or not customizable.
                    var ultimateComponent = MergeCustomizedAndDefaultInstallPropertiesFiles(defaultProductDeclaration, customizedProductDeclaration);
                    // The saved file holds only this one component, so any other components in the
                    // source custom file are dropped.
                    var ultimateProductDeclaration = new InstallPropertiesXml()
                    {
                        Components = new System.Collections.Generic.List<InstallPropertiesComponent>() { ultimateComponent }
                    };
                    // The bool from Save becomes the method's result.
                    var result = _xmlSerializer.Save(customizedProductDeclarationFilePath, ultimateProductDeclaration);
                    if (result)
                    {
                        _logger.Trace("Customized product declaration file for {0} is saved to {1}", stringID, customizedProductDeclarationFilePath);
                    }
                    else
                    {
                        _logger.Warning("Unable to save the customized product declaration file for component {0}.", stringID);
                    }
                    return result;
                }
                catch (Exception x)
                {
                    _logger.Warning("Unknown exception, {0}", x.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Prepare RegistryArguments for the installation(importing) and uninstallation(reverting) process.
        /// </summary>
        /// <param name="setupFolder">Setup folder path.</param>
        /// <param name="prefixComponentName">Component name in system registry [the ProductCode item in InstallProperties.xml file].</param>
        /// <returns>RegistryArguments argument for the installation(importing) and uninstallation(reverting) process.</returns>
        internal RegFileArguments PrepareRegFileArguments(string setupFolder, string prefixComponentName = "DESKTOP")
        {
            // To prepare declaration data for replacing per-user registration into per-machine, we prefer to use InstallPropertiesDefault. 
            // Becasuse the install value will always be same after per-user registration is replaced into per-machine.
            // When DUA installs product, the inital control panel declaration declares per-user registration. And DUA will replace those to per-machine 
            // for per-machine product.
            // Similarly while DUA un-installs product, DUA will get original registration data from InstallPropertiesCustom file or InstallPropertiesDefault 
            // file and revert it back.
            var installProperties = _file.SearchFileByPattern(setupFolder, "*PropertiesCustom.xml", false).FirstOrDefault();
            // Custom wins over default, and the default file is searched only when no custom file
            // exists. Example: a folder with both files uses the custom one, a folder with only
            // the default uses that, and a folder with neither yields null.
            if (String.IsNullOrEmpty(installProperties) || !_file.Exists(installProperties))
            {
                installProperties = _file.SearchFileByPattern(setupFolder, "*PropertiesDefault.xml", false).FirstOrDefault();
                if (String.IsNullOrWhiteSpace(installProperties) || !_file.Exists(installProperties))
                {
                    _logger.Trace("{0} does not exists.", "EikonInstallPropertiesDefault.xml");
                    return null;
                }
            }

            // prefixComponentName is matched against ComponentName, ignoring case. It is "DESKTOP"
            // for the desktop; for an add-on the callers pass the product code.
            var declaredComponent = GetInstallPropertiesComponent(prefixComponentName, installProperties);

            // A properties file that lacks the requested component gives null, which makes Install
            // and Uninstall fail before touching the registry.
            if (declaredComponent == null)
            {
                _logger.Trace("{0} does not contain {1} component", installProperties, prefixComponentName);
                return null;
            }

            // This test ignores case, unlike the exact "DESKTOP" tests in the public methods.
            var isDesktopProduct = String.Compare(prefixComponentName, "DESKTOP", StringComparison.OrdinalIgnoreCase) == 0;
            // InstallDir is always the target product's install folder, even for an add-on, and
            // that folder's parent becomes ParentInstallDir.
            var installFolder = _productManager.GetTargetEikonPath().InstallFolder;
            RegFileArguments argument;
            try
            {
                // ProductCode, ProductName, ProductVersion and UninstallString are read without
                // null checks, as is StringID for an add-on. If one is absent, the exception is
                // caught below and null is returned. The optional fields fall back to empty
                // strings. NoRemove text must parse as an unsigned 32-bit number: "1" becomes
                // dword:00000001 and "255" becomes dword:000000FF, while "-1" or "yes" throws and
                // also leads to null.
                argument = new RegFileArguments
                {
                    InstallDir = installFolder,
                    ProductCode = declaredComponent.ProductCode.Text,
                    ProductName = declaredComponent.ProductName.Text,
                    ParentInstallDir = _directory.GetParent(installFolder).FullName,
                    ProductVersion = declaredComponent.ProductVersion.Text,
                    IsPerMachine = _productManager.IsPerMachineInstallType(),
                    // declaredComponent.StingID can be null for Desktop product. It should not be empty for Add-on.
                    AddOnStringID = isDesktopProduct ? String.Empty : declaredComponent.StringID.Text,
                    UninstallString = declaredComponent.UninstallString.Text,
                    NoRemove = declaredComponent.NoRemove == null || declaredComponent.NoRemove.Text == null ? NoRemoveDefaultValue : "dword:" + Convert.ToUInt32(declaredComponent.NoRemove.Text).ToString("X8"),
                    HelpLink = declaredComponent.HelpLink == null || declaredComponent.HelpLink.Text == null ? String.Empty : declaredComponent.HelpLink.Text,
                    Publisher = declaredComponent.Publisher == null || declaredComponent.Publisher.Text == null ? String.Empty : declaredComponent.Publisher.Text,
                    URLInfoAbout = declaredComponent.URLInfoAbout == null || declaredComponent.URLInfoAbout.Text == null ? String.Empty : declaredComponent.URLInfoAbout.Text,
                    Comments = declaredComponent.Comments == null || declaredComponent.Comments.Text == null ? String.Empty : declaredComponent.Comments.Text,
                    Contact = declaredComponent.Contact == null || declaredComponent.Contact.Text == null ? String.Empty : declaredComponent.Contact.Text
                };
            }
            catch (Exception x)
            {
                _logger.Warning("Unexpected result, {0}", x.Message);
                return null;
            }
            return argument;
        }

        /// <summary>
        /// Gets the registry file path.
        /// </summary>
        /// <param name="setupFolder">The setup folder path that has all installation files.</param>
        /// <returns>System.String full path for the file (* _ControlPanelDeclaration_full.reg) or null if file is not found.</returns>
        internal string GetRegistryFilePath(string setupFolder)
        {
            // Looks only directly inside the Registration subfolder and returns the first file
            // ending in _ControlPanelDeclaration_full.reg, or null when none matches.
            return _file.SearchFileByPattern(_path.Combine(setupFolder, "Registration"), "*_ControlPanelDeclaration_full.reg", false)
                .FirstOrDefault();
        }

        /// <summary>
        /// Gets the install properties component.
        /// </summary>
        /// <param name="stringID">The product code or component name.</param>
        /// <param name="installPropertiesFilePath">The installation properties file path.</param>
        /// <returns>InstallPropertiesComponent object, or null if the component is not defined in the file.</returns>
        internal InstallPropertiesComponent GetInstallPropertiesComponent(string stringID, string installPropertiesFilePath)
        {
            InstallPropertiesXml content;
            // A load failure, a null document or a document without a Components list all give
            // null, the same result as a missing component. Only the load case is logged here.
            if (!_xmlSerializer.TryLoad(installPropertiesFilePath, out content) || content == null || content.Components == null)
            {
                _logger.Warning("{0} could not be loaded or null content.", installPropertiesFilePath);
                return null;
            }
            // When several components share the name, the first one wins.
            var component = content.Components.FirstOrDefault(comp => String.Compare(comp.ComponentName, stringID, StringComparison.OrdinalIgnoreCase) == 0);
            return component;
        }

        /// <summary>
        /// Merges the customized and default install properties files.
        /// </summary>
        /// <param name="defaultComponent">The default component.</param>
        /// <param name="customComponent">The custom component.</param>
        /// <returns>InstallPropertiesComponent.</returns>
        internal InstallPropertiesComponent MergeCustomizedAndDefaultInstallPropertiesFiles(InstallPropertiesComponent defaultComponent, InstallPropertiesComponent customComponent)
        {
            // For each field, the custom value is kept only when it is present and its
            // Customizable attribute is anything other than "no" in any case, null included;
            // otherwise the default component's field replaces it. Example: a custom ProductName
            // with Customizable="No" is replaced by the default's, while one with no Customizable
            // attribute is kept. customComponent is modified in place and also returned.
            if (customComponent.FriendlyVersionName == null || String.Compare(customComponent.FriendlyVersionName.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.FriendlyVersionName = defaultComponent.FriendlyVersionName;
            }

            if (customComponent.ProductVersion == null || String.Compare(customComponent.ProductVersion.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.ProductVersion = defaultComponent.ProductVersion;
            }

            if (customComponent.ProductCode == null || String.Compare(customComponent.ProductCode.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.ProductCode = defaultComponent.ProductCode;
            }

            if (customComponent.UpgradeCode == null || String.Compare(customComponent.UpgradeCode.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.UpgradeCode = defaultComponent.UpgradeCode;
            }

            if (customComponent.ExcelTarget == null || String.Compare(customComponent.ExcelTarget.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.ExcelTarget = defaultComponent.ExcelTarget;
            }

            // StringID is null for Desktop.
            if (customComponent.StringID == null || String.Compare(customComponent.StringID.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.StringID = defaultComponent.StringID;
            }

            if (customComponent.ProductName == null || String.Compare(customComponent.ProductName.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.ProductName = defaultComponent.ProductName;
            }

            if (customComponent.HelpLink == null || String.Compare(customComponent.HelpLink.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.HelpLink = defaultComponent.HelpLink;
            }

            if (customComponent.URLInfoAbout == null || String.Compare(customComponent.URLInfoAbout.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.URLInfoAbout = defaultComponent.URLInfoAbout;
            }

            if (customComponent.Publisher == null || String.Compare(customComponent.Publisher.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.Publisher = defaultComponent.Publisher;
            }

            if (customComponent.UninstallString == null || String.Compare(customComponent.UninstallString.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.UninstallString = defaultComponent.UninstallString;
            }

            // The NoRemove chosen here is later turned into a dword value by
            // PrepareRegFileArguments.
            if (customComponent.NoRemove == null || String.Compare(customComponent.NoRemove.Customizable, "no", StringComparison.OrdinalIgnoreCase) == 0)
            {
                customComponent.NoRemove = defaultComponent.NoRemove;
            }
            return customComponent;
        }

        /// <summary>
        /// Installs the registry key and set permission.
        /// </summary>
        /// <param name="regFilePath">The registry file path.</param>
        /// <param name="regArgs">The registry ARGS.</param>
        /// <returns><c>true</c> if succeeds; otherwise, <c>false</c>.</returns>
        private bool InstallRegKeyAndSetPermission(string regFilePath, RegFileArguments regArgs)
        {
            // For per-machine installs, builds a RegistrySecurity that grants full control to
            // "authenticateduser" and, when the _updateServiceAccount parameter is set, to that
            // account too. Per-user installs pass null security. Any exception is logged at trace
            // level and gives false.
            try
            {
                var pm = _productManager.IsPerMachineInstallType();
                RegistrySecurity registerySecurity = null;
                if (pm)
                {
                    // A null from the registry tool means no rule for that account. The security
                    // object is created only when a rule exists, so it stays null if neither rule
                    // is available.
                    var registrySecurity = _registryTool.GetRegistryAccessRuleFullControl("authenticateduser");
                    if (registrySecurity != null)
                    {
                        registerySecurity = new RegistrySecurity();
                        registerySecurity.AddAccessRule(registrySecurity);
                    }
                    var updateServiceAccount = ObjectProvider.GetInstance<IParameters>().GetValue("_updateServiceAccount");
                    if (!String.IsNullOrEmpty(updateServiceAccount))
                    {
                        // A rule for the service account is added to the object from the previous
                        // step, or to a new one if that step produced none.
                        registrySecurity = _registryTool.GetRegistryAccessRuleFullControl(updateServiceAccount);
                        if (registrySecurity != null)
                        {
                            if (registerySecurity == null)
                            {
                                registerySecurity = new RegistrySecurity();
                            }
                            registerySecurity.AddAccessRule(registrySecurity);
                        }
                    }
                }
                // The import and the access rules are applied in one call to the registry tool.
                return _registryTool.InstallFromRegFile(regFilePath, false, false, regArgs, registerySecurity);
            }
            catch (Exception x)
            {
                _logger.Trace("Unexpected result : {0}", x.Message);
            }
            return false;
        }
    }
}
