/*
 * Models a product made of one core component and a list of add-on components, and drives their
 * install and uninstall. The constructor calls BuildInformation, builds the components from
 * EikonXml, and then sets IsInstalled. Install runs the core, then each add-on that is not
 * suppressed. It then fills in the product's XML objects and patches the executable's config and
 * manifest files on disk, returning 0 or a negative step code. SuppressCore and SuppressAddOn mark
 * parts to skip: Install and UnInstall read those marks, and ResetAddons clears the add-on marks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Xml;
using System.Xml.Serialization;
using QUADARIO.EikonDM.Data.Component.Eikon4X;
using IWshRuntimeLibrary;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Data.Product
{
    public class Product4X : Product
    {
        /// <summary>
        /// Action labels written into each UpdateHistory entry.
        /// </summary>
        private const string ConstantInstall = "Install";

        private const string ConstantUninstall = "Uninstall";

        private readonly IPath _pathTool;

        /// <summary>
        /// Add-ons that Install and UnInstall skip. SuppressAddOn adds to it without checking, so
        /// the same add-on can appear more than once.
        /// </summary>
        private readonly List<InstallComponent> _suppressedAddons;

        /// <summary>
        /// Set only through SuppressCore, and only when a core component exists. When true, Install
        /// skips the core install, the EikonXml rewrite and the Root.EXE copy.
        /// </summary>
        private bool _suppressCore;

        /// <summary>
        /// Null when EikonXml was null during construction, which makes SuppressCore a no-op.
        /// </summary>
        private Eikon4XCore _eikon4XCore;

        internal Product4X(EikonPath eikonPath, bool isActive)
            : base(eikonPath)
        {
            // Must be assigned before BuildComponents, because GetAddonComponents combines paths
            // with it.
            _pathTool = ObjectProvider.GetInstance<IPath>();
            BuildInformation(eikonPath, isActive);
            BuildComponents();

            _suppressedAddons = new List<InstallComponent>();
            _suppressCore = false;

            // History starts as an empty Updates array rather than null.
            UpdateHistoryXml = new UpdateHistoryXml { Updates = new UpdateNode[0] };
            // True only when all four XML objects are non-null after construction; a product with
            // no EikonXml also gets no core component.
            IsInstalled = EikonXml != null && EikonRootLocationXml != null && TrdLocationXml != null && EikonExeXml != null;
        }

        #region ISetup implementation

        public override int Install()
        {
            #region Core

            if (!_suppressCore)
            {
                if (!CoreComponent.Install())
                {
                    return -1; //-1 : core install fails
                }

                // Reuses the loaded EikonXml when present, so any fields not assigned below keep
                // their earlier values.
                EikonXml = EikonXml ?? new EikonXml();

                EikonXml.Name = Info.Name;
                EikonXml.ProductId = Info.Id;
                EikonXml.FolderName = "Eikon";
                EikonXml.UserFolderName = "Eikon User";
                EikonXml.FriendlyVersionName = CoreComponent.FriendlyVersionName;
                EikonXml.InstallFolder = Info.Paths.InstallFolder;
                EikonXml.BinFolder = Info.Paths.BinFolder;
                EikonXml.BinFolderX64 = Info.Paths.Bin64Folder;
                EikonXml.ConfigFolder = Info.Paths.ConfigFolder;
                EikonXml.ConfigMachineFolder = Info.Paths.ConfigMachineFolder;
                EikonXml.SetupCacheFolder = Info.Paths.SetupFolder;
                EikonXml.LogFolder = Info.Paths.LogsFolder;
                EikonXml.AppTempFolder = Info.Paths.CacheFolder;
                EikonXml.EikonRootXmlLocation = Info.Paths.EikonRootXmlFile;
                EikonXml.UpdatesHistoryXmlLocation = Info.Paths.UpdatesHistoryXmlFile;
                EikonXml.ExcelTarget = CoreComponent.Bitness;
                EikonXml.MsiProductCode = CoreComponent.Id;
                EikonXml.MsiProductVersion = Info.Version;
                EikonXml.InstallType = Info.InstallType;
                EikonXml.CitrixMode = Info.CitrixMode;

                // Lists every add-on's StringId, suppressed ones included, because the
                // _suppressedAddons filter is applied only in the install loop below.
                var addOns = AddOnComponents.Select(addOnComponent => new EikonAddOnNode
                {
                    Text = addOnComponent.StringId
                }).ToList();

                EikonXml.Version = new EikonVersionNode
                {
                    Desktop = CoreComponent.StringId,
                    AddOns = addOns,
                    HotFixes = null
                };

                // Feature values are stored as strings; GetCoreComponent treats them as enabled
                // only when they equal true, ignoring case.
                EikonXml.Features = new []
                {
                    new EikonFeatureNode
                    {
                        Name = "UpdateService",
                        Value = Info.UpdateService
                    },
                    new EikonFeatureNode
                    {
                        Name = "PublicAPI",
                        Value = Info.PublicApi
                    }
                };

                EikonXml.ProgramFolder = Info.Paths.BinFolder;
                // Empty string when no matching Start menu shortcut is found.
                EikonXml.StartLink = GetStartLink();

                UpdateHistory(ConstantInstall, CoreComponent.Type, CoreComponent.Name, CoreComponent.Version, CoreComponent.BuildNumber);
            }

            #endregion Core

            #region AddOns

            // An empty suppression list makes All return true, so every add-on installs. The loop
            // stops at the first failure, leaving later add-ons uninstalled while the core work
            // above stays done.
            foreach (InstallComponent addon in AddOnComponents.Where(addOnComponent => _suppressedAddons.All(s => s != addOnComponent)))
            {
                if (!addon.Install())
                {
                    return -2; //-2 : addon install fails
                }
                UpdateHistory(ConstantInstall, addon.Type, addon.Name, addon.Version, addon.BuildNumber);
            }

            #endregion AddOns

            #region Root.xml

            // The location objects are updated even when the core is suppressed.
            EikonRootLocationXml = EikonRootLocationXml ?? new LocationXml();
            EikonRootLocationXml.Location = Info.Paths.EikonRootXmlFile;

            TrdLocationXml = TrdLocationXml ?? new LocationXml();
            TrdLocationXml.Location = Info.Paths.EikonXmlFile;

            #endregion Root.xml

            #region Install or update Root.EXE folder
            if (!_suppressCore)
            {
                // Skipped with the core. The config and manifest patching below runs after this
                // copy, so for an active product it edits the copied files.
                var rootFolder = _pathTool.Combine(Info.Paths.SetupFolder, "Root.EXE");
                if (!_pathTool.CopyDirectory(rootFolder, Info.Paths.InstallRootFolder, true, false))
                {
                    return -3; //-3 : copying Root folder to InstallRootFolder failed
                }
            }

            #endregion

            #region Eikon.xml

            EikonExeXml = EikonExeXml ?? new EikonExeXml();
            EikonExeXml.BinFolder = Info.Paths.BinFolder;

            if (EikonExeXml.Components != null)
            {
                // Which name is looked for depends on whether the product name contains excel,
                // ignoring case. Only the first component with that exact name gets Default set;
                // the flags of other components are left as they were.
                var defaultComponent = Info.Name.Contains("excel", StringComparison.OrdinalIgnoreCase) ? 
                    EikonExeXml.Components.FirstOrDefault(c => c.Name == "Solneto Eikon for Office") : 
                    EikonExeXml.Components.FirstOrDefault(c => c.Name == "Solneto Eikon");

                if (defaultComponent != null)
                {
                    defaultComponent.Default = "true";
                }
            }
            EikonExeXml.PendingUpdatesPath = _pathTool.Combine(Info.Paths.EikonDataRootFolder, "PendingUpdates.xml");

            #endregion Eikon.xml

            #region Eikon.exe.config

            EikonExeConfig = EikonExeConfig ?? new EikonExeConfig();

            // Active products edit the file in the install root; inactive ones edit the copy kept
            // under Root.EXE in the setup cache.
            var eikonExeConfigLocation = Info.IsActive
                ? _pathTool.Combine(Info.Paths.InstallRootFolder, "Eikon.exe.config") //active
                : _pathTool.Combine(Info.Paths.SetupFolder, "Root.EXE", "Eikon.exe.config");  //inactive

            // Any failure in this block, such as a missing or malformed file, is swallowed, and
            // Install still returns 0.
            try
            {
                var doc = new XmlDocument();
                doc.Load(eikonExeConfigLocation);

                var nsmgr = new XmlNamespaceManager(doc.NameTable);
                nsmgr.AddNamespace("x", "urn:schemas-microsoft-com:asm.v1");

                // Matches only a runtime element that already contains a probing node in the
                // namespace bound to the x prefix above.
                var runtimeNode = doc.SelectSingleNode("/configuration/runtime[./x:assemblyBinding/x:probing]", nsmgr);
                if (runtimeNode != null)
                {
                    var privatePathNode = doc.SelectSingleNode("/configuration/runtime/x:assemblyBinding/x:probing", nsmgr);
                    if (privatePathNode != null)
                    {
                        // The file is saved even when there is no privatePath attribute, in which
                        // case no value is changed.
                        if (privatePathNode.Attributes != null && privatePathNode.Attributes["privatePath"] != null)
                        {
                            privatePathNode.Attributes["privatePath"].Value = Info.Paths.BinFolder;
                        }

                        doc.Save(eikonExeConfigLocation);
                    }
                }
                else
                {
                    // Reached whenever no runtime element contains probing, including when a
                    // runtime element without probing exists. A new runtime element whose probing
                    // privatePath is BinFolder is appended under configuration.
                    var configNode = doc.SelectSingleNode("/configuration");
                    if (configNode != null)
                    {
                        runtimeNode = doc.CreateElement("runtime");
                        runtimeNode.InnerXml = "<assemblyBinding xmlns=\"urn:schemas-microsoft-com:asm.v1\"><probing privatePath=\"" + Info.Paths.BinFolder + "\"></probing></assemblyBinding>";
                        configNode.AppendChild(runtimeNode);
                        doc.Save(eikonExeConfigLocation);
                    }
                }

            }
            catch (Exception)
            {

            }
            #endregion Eikon.exe.config

            #region Eikon.exe.manifest

            EikonExeManifest = EikonExeManifest ?? new EikonExeManifest();

            var eikonExeManifestLocation = Info.IsActive
                ? _pathTool.Combine(Info.Paths.InstallRootFolder, "Eikon.exe.manifest") //active
                : _pathTool.Combine(Info.Paths.SetupFolder, "Root.EXE", "Eikon.exe.manifest");  //inactive

            // As with the config, load and save failures are ignored.
            try
            {
                var doc = new XmlDocument();
                doc.Load(eikonExeManifestLocation);

                var nsmgr = new XmlNamespaceManager(doc.NameTable);
                nsmgr.AddNamespace("x", "urn:schemas-microsoft-com:asm.v1");
                // Only the first dependency whose assembly identity is named AllComponents is
                // found and removed, and the file is saved only when one was found.
                var dependencyNode = doc.SelectSingleNode("//x:dependency[./x:dependentAssembly/x:assemblyIdentity/@name=\"AllComponents\"]", nsmgr);

                if (dependencyNode != null && dependencyNode.ParentNode != null)
                {
                    // remove dependency node using AllComponents for compatibility with Eikon FirstInstall
                    dependencyNode.ParentNode.RemoveChild(dependencyNode);
                    doc.Save(eikonExeManifestLocation);
                }

            }
            catch (Exception)
            {

            }
            #endregion Eikon.exe.manifest

            // BinX64Folder is set only when the 64-bit bin folder exists; otherwise any earlier
            // value stays.
            if (_pathTool.Exist(Info.Paths.Bin64Folder))
            {
                EikonExeXml.BinX64Folder = Info.Paths.Bin64Folder;
            }

            return 0;
        }

        /// <summary>
        /// Add-ons that are not suppressed are uninstalled in order, and the first failure returns
        /// -1 before the core is touched. The core's Uninstall is then called whether or not the
        /// core is suppressed, and its result does not change the 0 return. A history entry for the
        /// core is written only when the core is not suppressed.
        /// </summary>
        public override int UnInstall()
        {
            foreach (InstallComponent addon in AddOnComponents.Where(addOnComponent => _suppressedAddons.All(s => s != addOnComponent)))
            {
                if (!addon.Uninstall())
                {
                    return -1;
                }

                UpdateHistory(ConstantUninstall, addon.Type, addon.Name, addon.Version, addon.BuildNumber);
            }

            CoreComponent.Uninstall();

            if (!_suppressCore)
            {
                UpdateHistory(ConstantUninstall, CoreComponent.Type, CoreComponent.Name, CoreComponent.Version, CoreComponent.BuildNumber);
            }

            return 0;
        }

        /// <summary>
        /// Removes each current add-on once; an add-on that SuppressAddOn added twice stays
        /// suppressed after one reset.
        /// </summary>
        public override void ResetAddons()
        {
            foreach (InstallComponent addon in AddOnComponents)
            {
                _suppressedAddons.Remove(addon); //the uninstall worked, so the suppression can be removed.
            }
        }

        /// <summary>
        /// Has effect only when a core component was built. In that case it sets both the core's
        /// MSI suppression and the flag that Install and UnInstall read.
        /// </summary>
        protected override void SuppressCore(bool suppress)
        {
            if (_eikon4XCore != null)
            {
                _eikon4XCore.SuppressMsi(suppress);
                _suppressCore = suppress;
            }
        }

        /// <summary>
        /// Matches add-ons whose non-empty StringId starts with name, ignoring case: name abc
        /// selects ABC12 and abc3x but not xabc1. An empty name matches every add-on that has a
        /// StringId. Unsuppressing removes one occurrence per matching add-on.
        /// </summary>
        protected override void SuppressAddOn(bool suppress, string name)
        {
            if (suppress)
            {
                foreach (InstallComponent addonOnComponent in AddOnComponents.Where(addOnComponent => !string.IsNullOrEmpty(addOnComponent.StringId)).Where(addOnComponent => addOnComponent.StringId.StartsWith(name, StringComparison.OrdinalIgnoreCase)))
                {
                    _suppressedAddons.Add(addonOnComponent);
                }
            }
            else
            {
                foreach (InstallComponent addonOnComponent in AddOnComponents.Where(addOnComponent => !string.IsNullOrEmpty(addOnComponent.StringId)).Where(addOnComponent => addOnComponent.StringId.StartsWith(name, StringComparison.OrdinalIgnoreCase)))
                {
                    _suppressedAddons.Remove(addonOnComponent);
                }
            }
        }

        #endregion ISetup implementation

        /// <summary>
        /// With no EikonXml the core is set to null and no add-ons are built.
        /// </summary>
        private void BuildComponents()
        {
            _eikon4XCore = GetCoreComponent();
            SetCoreComponent(_eikon4XCore);

            foreach (var addonComponent in GetAddonComponents())
            {
                AddAddOnComponent(addonComponent);
            }
        }

        private Eikon4XCore GetCoreComponent()
        {
            if (EikonXml == null)
            {
                return null;
            }

            // Compared ignoring case: a MACHINE install type, an x64 ExcelTarget, and PublicApi
            // and UpdateService values of true.
            var machineInstall = Info.InstallType.Equals("MACHINE", StringComparison.OrdinalIgnoreCase);
            var x64Core = EikonXml.ExcelTarget != null && EikonXml.ExcelTarget.Equals("x64", StringComparison.OrdinalIgnoreCase);
            var publicApi = Info.PublicApi.Equals("true", StringComparison.OrdinalIgnoreCase);
            var updateService = Info.UpdateService.Equals("true", StringComparison.OrdinalIgnoreCase);
            var setupFolder = EikonXml.SetupCacheFolder;

            // Falls back to Info.Paths.SetupFolder when EikonXml records no setup cache folder.
            if (string.IsNullOrEmpty(setupFolder))
            {
                setupFolder = Info.Paths.SetupFolder;
            }

            return ObjectProvider.CreateInstance<Eikon4XCore>(setupFolder, machineInstall, publicApi, updateService, x64Core);
        }

        /// <summary>
        /// Builds one add-on per non-blank entry in EikonXml.Version.AddOns. The concrete type is
        /// chosen by a case-insensitive prefix of the entry text, and entries matching no prefix
        /// are dropped. Each setup folder is SetupCacheFolder joined with the entry text, with no
        /// fallback as the core has.
        /// </summary>
        private IEnumerable<Eikon4XAddon> GetAddonComponents()
        {
            var components = new List<Eikon4XAddon>();

            if (EikonXml != null)
            {
                foreach (var addon in EikonXml.Version.AddOns)
                {
                    if (string.IsNullOrWhiteSpace(addon.Text))
                    {
                        continue;
                    }

                    var machineInstall = Info.InstallType.Equals("MACHINE", StringComparison.OrdinalIgnoreCase);
                    var x64Package = EikonXml.ExcelTarget != null && EikonXml.ExcelTarget.Equals("x64", StringComparison.OrdinalIgnoreCase);
                    Eikon4XAddon component = null;
                    var addonSetupFolder = _pathTool.Combine(EikonXml.SetupCacheFolder, addon.Text);

                    if (addon.Text.StartsWith("DFO", StringComparison.OrdinalIgnoreCase))
                    {
                        component = ObjectProvider.CreateInstance<DataStreamAddon>(addonSetupFolder, machineInstall, x64Package);
                    }
                    else if (addon.Text.StartsWith("INSL", StringComparison.OrdinalIgnoreCase))
                    {
                        component = ObjectProvider.CreateInstance<InsertlinkAddon>(addonSetupFolder, machineInstall, x64Package);
                    }
                    else if (addon.Text.StartsWith("LPja-JP", StringComparison.OrdinalIgnoreCase) || addon.Text.StartsWith("LPzh-CN", StringComparison.OrdinalIgnoreCase))
                    {
                        component = ObjectProvider.CreateInstance<LocalizationAddon>(addonSetupFolder, machineInstall, x64Package);
                    }
                    else if (addon.Text.StartsWith("MSPINS", StringComparison.OrdinalIgnoreCase) || addon.Text.StartsWith("MSPRET", StringComparison.OrdinalIgnoreCase) || addon.Text.StartsWith("MODASIA", StringComparison.OrdinalIgnoreCase) || addon.Text.StartsWith("TRADING", StringComparison.OrdinalIgnoreCase))
                    {
                        component = ObjectProvider.CreateInstance<Eikon4XAddon>(addonSetupFolder, machineInstall, x64Package);
                    }

                    if (component != null)
                    {
                        components.Add(component);
                    }
                }
            }

            return components;
        }

        /// <summary>
        /// Returns the full name of the first .lnk under the Start menu path whose target contains
        /// eikon.exe, ignoring case, and that has no arguments. Returns an empty string if the
        /// folder is missing, nothing matches, or the shell object cannot be created.
        /// </summary>
        private string GetStartLink()
        {
            var systemTool = ObjectProvider.GetInstance<ISystemTool>();
            var fileTool = ObjectProvider.GetInstance<IFile>();
            var startMenuPath = systemTool.GetStartMenuPath();

            if (_pathTool.Exist(startMenuPath))
            {
                var startMenuEntries = fileTool.SearchFileByPattern(startMenuPath, "*.lnk", true);

                if (startMenuEntries.Length > 0)
                {
                    WshShell shell = null;
                    foreach (string shortcut in startMenuEntries)
                    {
                        // The shell object is created on the first shortcut and reused for the
                        // rest.
                        shell = shell ?? ObjectProvider.CreateInstance<WshShell>();
                        if (shell == null)
                        {
                            return string.Empty;
                        }

						var shortcutSpecs = (IWshShortcut)shell.CreateShortcut(shortcut);

                        if (shortcutSpecs.TargetPath.Contains("eikon.exe", StringComparison.OrdinalIgnoreCase) && string.IsNullOrEmpty(shortcutSpecs.Arguments)) //We filter out shortcut to entitlement url or addons

                        {
                            return shortcutSpecs.FullName;
                        }
                    }
                }
            }
            return string.Empty;
        }
    }
}
