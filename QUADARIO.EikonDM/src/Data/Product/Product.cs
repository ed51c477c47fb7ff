/*
 * Base class for an installable product that keeps one core component, a list of add-on components
 * and the XML-backed descriptions read from an install or setup location. A derived class supplies
 * Install and UnInstall, registers components through the protected helpers and calls
 * BuildInformation to load the XML files and fill ProductInfo. SetVersion and UpdateHistory change
 * that loaded state afterwards. So BuildInformation, and a successful load of the update history
 * file, must happen before those two can work. The prepare and reset methods pass a flag to
 * overridable hooks, which do nothing in this base class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using QUADARIO.EikonDM.Controller.Info;
using QUADARIO.EikonDM.Data.Component;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Data.Product
{
    /// <summary>
    /// Represents Eikon installer, independent design, for each customer eikon application should provide new Eikon implementation with its unique installation process.
    /// </summary>
    public abstract class Product
    {
        /// <summary>
        /// Holds the add-on components in the order they were added; only AddAddOnComponent and
        /// RemoveAddOnComponent change it.
        /// </summary>
        private readonly List<InstallComponent> _addOnComponents;
        protected readonly IXmlSerializer XmlSerializer;
        protected readonly IPath Path;

        /// <summary>
        /// Stays null until BuildInformation runs, so Info returns null and SetVersion returns
        /// false before then.
        /// </summary>
        internal ProductInfo ProductInfo;

        #region Public Abstract Method

        /// <summary>
        /// Installs the product.
        /// </summary>
        public abstract int Install();

        /// <summary>
        /// Uninstalls the product.
        /// </summary>
        public abstract int UnInstall();

        #endregion

        #region protected constructor

        /// <summary>
        /// Initializes the <see cref="Product" /> Eikon instance.
        /// </summary>
        /// <param name="eikonPath">
        /// Eikon product installation paths.
        /// </param>
        protected Product(EikonPath eikonPath)
        {
            // The path is only validated here; derived classes pass it on to BuildInformation
            // themselves.
            if (eikonPath == null)
            {
                throw new ArgumentNullException("eikonPath");
            }

            _addOnComponents = new List<InstallComponent>();

            // Both services come from ObjectProvider rather than the caller, so every instance
            // gets whatever implementation is registered there.
            XmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
            Path = ObjectProvider.GetInstance<IPath>();
            ProductInfo = null;
        }

        #endregion

        #region Public Property

        /// <summary>
        /// Gets a value indicating whether is installed.
        /// </summary>
        public bool IsInstalled { get; protected set; }

        /// <summary>
        /// Gets the product information.
        /// </summary>
        public IProductInfo Info
        {
            get
            {
                // The concrete ProductInfo is exposed through its interface, so outside callers
                // read it while only this assembly's code can replace it.
                return ProductInfo;
            }
        }

        // Installation core component generally packed in msi file.
        public InstallComponent CoreComponent { get; private set; }

        // Installation add on components generally packed in data files.
        public IEnumerable<InstallComponent> AddOnComponents
        {
            get
            {
                // The list itself is returned as an enumerable, so callers see later additions and
                // removals as they happen.
                return _addOnComponents;
            }
        }

        /// <summary>
        /// Gets the eikon application xml.
        /// </summary>
        public EikonXml EikonXml { get; protected set; }

        /// <summary>
        /// Gets the root location xml.
        /// </summary>
        public LocationXml EikonRootLocationXml { get; protected set; }

        /// <summary>
        /// Gets the trd location xml.
        /// </summary>
        public LocationXml TrdLocationXml { get; protected set; }

        /// <summary>
        /// Gets the eikon exe xml.
        /// </summary>
        public EikonExeXml EikonExeXml { get; protected set; }

        /// <summary>
        /// Gets the eikon exe config.
        /// </summary>
        public EikonExeConfig EikonExeConfig { get; protected set; }

        /// <summary>
        /// Gets the eikon exe manifest.
        /// </summary>
        public EikonExeManifest EikonExeManifest { get; protected set; }

        /// <summary>
        /// Gets the updates history xml.
        /// </summary>
        public UpdateHistoryXml UpdateHistoryXml { get; protected set; }

        #endregion

        #region Public Method

        /// <summary>
        /// Prepair installation Eikon application from the Eikon setup directory.
        /// </summary>
        public void PrepareCore()
        {
            // Passes true to the hook; PrepareCore and ResetCore differ only in this flag, so both
            // have effect only where a derived class overrides SuppressCore.
            SuppressCore(true);
        }

        /// <summary>
        ///     Prepair installation the add on from the Eikon setup directory.
        /// </summary>
        /// <param name="name">
        ///     Add on component name.
        /// </param>
        public void PrepareAddOn(string name)
        {
            // Same pattern as PrepareCore; the name is handed to SuppressAddOn as given, without
            // any check.
            SuppressAddOn(true, name);
        }

        /// <summary>
        ///     Reset Eikon application from the Eikon setup directory.
        /// </summary>
        public void ResetCore()
        {
            SuppressCore(false);
        }

        /// <summary>
        ///     Reset add on application from the Eikon setup directory.
        /// </summary>
        /// <param name="name">
        ///     Add on component name.
        /// </param>
        public void ResetAddOn(string name)
        {
            SuppressAddOn(false, name);
        }

        /// <summary>
        /// Remove add on file from the Eikon application directory.
        /// </summary>
        public virtual void ResetAddons()
        {
            return;
        }

        public bool SetVersion(string sourceVersion)
        {
            // Without loaded product information there is nothing to update, so the call reports
            // failure instead of creating a ProductInfo.
            if (ProductInfo == null)
            {
                return false;
            }

            Version eikonVersion;
            // Version.TryParse needs at least major and minor parts, so "5" or a null string fails
            // here and leaves ProductInfo unchanged.
            if (!Version.TryParse(sourceVersion, out eikonVersion))
            {
                return false;
            }

            ProductInfo.Version       = eikonVersion.ToString();
            // Version reports an omitted part as -1, which becomes an empty string; for "1.2.3",
            // Major "1", Minor "2", BuildNumber "3" and Revision "".
            ProductInfo.Major         = eikonVersion.Major >= 0 ? eikonVersion.Major.ToString(CultureInfo.InvariantCulture) : string.Empty;
            ProductInfo.Minor         = eikonVersion.Minor >= 0 ? eikonVersion.Minor.ToString(CultureInfo.InvariantCulture) : string.Empty;
            ProductInfo.BuildNumber   = eikonVersion.Build >= 0 ? eikonVersion.Build.ToString(CultureInfo.InvariantCulture) : string.Empty;
            ProductInfo.Revision      = eikonVersion.Revision >= 0 ? eikonVersion.Revision.ToString(CultureInfo.InvariantCulture) : string.Empty;

            return true;
        }

        /// <summary>
        /// Appends one entry to the update history held in memory; nothing is written to disk here.
        /// </summary>
        public void UpdateHistory(string action, string type, string name, string version, string build)
        {
            // UpdateHistoryXml must already be set, which BuildInformation does only when the
            // history file loads; a null Updates array is treated as empty.
            var updates = UpdateHistoryXml.Updates ?? new UpdateNode[0];
            var date    = DateTime.Now;
            var index   = updates.Length;

            // Array.Resize copies into an array one element longer, so the new entry lands at the
            // old length, for example index 3 when three entries exist.
            Array.Resize(ref updates, index + 1);
            // ActionDate uses the current culture's short date and short time patterns, so its
            // text depends on the machine's regional settings.
            updates[index] = new UpdateNode
                             {
                                 Action      = action,
                                 Type        = type,
                                 Name        = name,
                                 Version     = version,
                                 Build       = build,
                                 ActionDate  = string.Format("{0:d} {1:t}", date, date)
                             };
            // The resized array is a new instance, so it has to be assigned back for the change to
            // show in UpdateHistoryXml.
            UpdateHistoryXml.Updates = updates;
        }
        #endregion

        #region Protected Method

        /// <summary>
        /// Hook for PrepareCore (true) and ResetCore (false); the base version does nothing.
        /// </summary>
        protected virtual void SuppressCore(bool suppress)
        {
        }

        /// <summary>
        /// Hook for PrepareAddOn and ResetAddOn, receiving the add-on name unchanged.
        /// </summary>
        protected virtual void SuppressAddOn(bool suppress, string name)
        {
        }
  
        /// <summary>
        /// A null argument is accepted and clears the core component; a non-null one is first
        /// linked back to this product.
        /// </summary>
        protected void SetCoreComponent(InstallComponent coreComponent)
        {
            if (coreComponent != null)
            {
                coreComponent.Product = this;
            }
            CoreComponent         = coreComponent;
        }

        /// <summary>
        /// Null is ignored silently; no check for duplicates is made, so the same component can be
        /// added more than once.
        /// </summary>
        protected void AddAddOnComponent(InstallComponent addOnComponent)
        {
            if (addOnComponent == null)
            {
                return;
            }

            addOnComponent.Product = this;
            _addOnComponents.Add(addOnComponent);
        }

        protected void RemoveAddOnComponent(InstallComponent addOnComponent)
        {
            // List.Remove takes out only the first matching entry, so a component added twice
            // stays listed once after one removal.
            if (_addOnComponents.Any(addOn => addOn == addOnComponent))
            {
                _addOnComponents.Remove(addOnComponent);
            }
        }
  
        /// <summary>
        /// Loads each XML description and then builds a new ProductInfo; isActive picks the
        /// installed location or the setup folder's "Root.EXE" copies.
        /// </summary>
        protected void BuildInformation(EikonPath eikonPath, bool isActive)
        {
            EikonXml loadedEikonXml;
            // Each load sets its property only on success, so a failed load keeps whatever value
            // the property held before this call.
            if (XmlSerializer.TryLoad(eikonPath.EikonXmlFile, out loadedEikonXml))
            {
                EikonXml                = loadedEikonXml;
            }

            LocationXml loadedRootXml;
            if (XmlSerializer.TryLoad(eikonPath.EikonRootXmlLocationXmlFile, out loadedRootXml))
            {
                EikonRootLocationXml    = loadedRootXml;
            }

            LocationXml loadedTrdXml;
            if (XmlSerializer.TryLoad(eikonPath.TrdLocationXmlFile, out loadedTrdXml))
            {
                TrdLocationXml          = loadedTrdXml;
            }

            // When active, the exe XML path comes from EikonPath; otherwise it is built under the
            // setup folder.
            var eikonExeXmlFile = isActive
                                  ? eikonPath.EikonExeXmlFile
                                  : Path.Combine(eikonPath.SetupFolder, 
                                                 "Root.EXE",
                                                 "Eikon.exe.xml");
            EikonExeXml eikonExeXml;
            if (XmlSerializer.TryLoad(eikonExeXmlFile, out eikonExeXml))
            { 
                EikonExeXml             = eikonExeXml;
            }

            // The config and manifest follow the same choice, taken from the install root when
            // active.
            var eikonExeConfigFile = isActive
                                     ? Path.Combine(eikonPath.InstallRootFolder,
                                                    "Eikon.exe.config")
                                     : Path.Combine(eikonPath.SetupFolder, 
                                                    "Root.EXE",
                                                    "Eikon.exe.config");
            EikonExeConfig eikonExeConfig;
            if (XmlSerializer.TryLoad(eikonExeConfigFile, out eikonExeConfig))
            {
                EikonExeConfig          = eikonExeConfig;
            }

            var eikonExeManifestFile = isActive
                                        ? Path.Combine(eikonPath.InstallRootFolder,
                                                        "Eikon.exe.manifest")
                                        : Path.Combine(eikonPath.SetupFolder,
                                                        "Root.EXE",
                                                        "Eikon.exe.manifest");
            EikonExeManifest eikonExeManifest;
            if (XmlSerializer.TryLoad(eikonExeManifestFile, out eikonExeManifest))
            {
                EikonExeManifest        = eikonExeManifest;
            }

            // Checking update service flag
            var updateServiceFlag = "false";
            var publicApiFlag     = "false";
            // This reads EikonXml after its load above; when it or its Features list is missing,
            // both flags stay "false".
            if (EikonXml != null && EikonXml.Features != null)
            {
                // FirstOrDefault uses the first feature with a matching name, so later duplicates
                // are ignored.
                var featureNodeUpdateService = EikonXml.Features.FirstOrDefault(f => f.Name == "UpdateService");
                if (featureNodeUpdateService != null)
                {
                    updateServiceFlag = featureNodeUpdateService.Value;
                }

                var featureNodePublicApi = EikonXml.Features.FirstOrDefault(f => f.Name == "PublicAPI");
                if (featureNodePublicApi != null)
                {
                    publicApiFlag = featureNodePublicApi.Value;
                }
            }

            UpdateHistoryXml upxUpdateHistoryXml;
            // This is the only place UpdateHistoryXml is set, which UpdateHistory relies on.
            if (XmlSerializer.TryLoad(eikonPath.UpdatesHistoryXmlFile, out upxUpdateHistoryXml))
            {
                UpdateHistoryXml        = upxUpdateHistoryXml;
            }

            var version       = string.Empty;
            var major         = string.Empty;
            var minor         = string.Empty;
            var build         = string.Empty;
            var revision      = string.Empty;
            Version eikonVersion;
            // A missing EikonXml or an unparsable MsiProductVersion leaves all version fields
            // empty instead of failing.
            if (Version.TryParse(EikonXml != null ? EikonXml.MsiProductVersion : string.Empty, out eikonVersion))
            {
                version     = eikonVersion.ToString();
                major       = eikonVersion.Major >= 0 ? eikonVersion.Major.ToString(CultureInfo.InvariantCulture) : string.Empty;
                minor       = eikonVersion.Minor >= 0 ? eikonVersion.Minor.ToString(CultureInfo.InvariantCulture) : string.Empty;
                build       = eikonVersion.Build >= 0 ? eikonVersion.Build.ToString(CultureInfo.InvariantCulture) : string.Empty;
                revision    = eikonVersion.Revision >= 0 ? eikonVersion.Revision.ToString(CultureInfo.InvariantCulture) : string.Empty;
            }

            // A new ProductInfo replaces any earlier one each time this runs, so values changed
            // through SetVersion are overwritten.
            ProductInfo = new ProductInfo
                          {
                              IsActive          = isActive,
                              Paths             = eikonPath,
                              Name              = EikonXml == null ? "Solneto Eikon" : EikonXml.Name             ?? string.Empty,
                              Id                = EikonXml == null ? "1" : EikonXml.ProductId         ?? string.Empty,
                              Uuid              = EikonXml == null ? string.Empty : EikonXml.MsiProductCode        ?? string.Empty,
                              InstallType       = EikonXml != null && !string.IsNullOrEmpty(EikonXml.InstallType)
                                                   ? EikonXml.InstallType
                                                   : (eikonPath.IsPerMachine ? "MACHINE" : "USER"),
                              InstallName       = eikonPath.InstallName,
                              Version           = version,
                              Major             = major,
                              Minor             = minor,
                              BuildNumber       = build,
                              Revision          = revision,
                              CitrixMode        = EikonXml == null ? string.Empty : EikonXml.CitrixMode         ?? string.Empty,
                              UpdateService     = updateServiceFlag,
                              PublicApi         = publicApiFlag
                          };
        }

        #endregion
    }
}
