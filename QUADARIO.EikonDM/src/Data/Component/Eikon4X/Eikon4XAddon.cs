/*
 * Describes an add-on component whose identity comes from an installation XML in its setup folder,
 * and installs or removes it through its MSI package. The base constructor first fills the MSI,
 * transform and .reg paths and a first identity from the setup folder; this constructor then
 * overwrites identity fields when the XML loads. Install runs the registry hook and then the MSI
 * step. Uninstall runs the registry hook, then removes the package using the product code read
 * from an XML in the cache path. Both registry hooks are virtual and succeed by default.
 */
namespace QUADARIO.EikonDM.Data.Component.Eikon4X
{
    using Log;
    using System;
    using System.Linq;
    using Tools.Msi;
    using Xml;

    /// <summary>
    /// Eikon v4.x add-on component
    /// </summary>
    internal class Eikon4XAddon : Eikon4XComponent
    {
        #region ctors

        /// <summary>
        /// Runs after the base constructor, so a loaded XML replaces the Id and StringId the base
        /// already set; if no XML is found or it fails to load, the base values stay. Only the
        /// first match is used.
        /// </summary>
        internal Eikon4XAddon(string setupPath, bool isPerMachine, bool is64Bit=false) : base(setupPath, isPerMachine, is64Bit)
        {
            var addonXmlfiles = FileTool.SearchFileByPattern(setupPath, "*installation.xml", true);
            if (addonXmlfiles != null && addonXmlfiles.Length > 0 &&
                XmlSerializer.TryLoad(addonXmlfiles[0], out AddOnInstallationXml addonInstallation))
            {
                // The product code is trimmed and upper-cased, so " {abc} " becomes "{ABC}"; a
                // null field gives an empty Id even when the base had set one.
                Id = addonInstallation.MsiProductCode != null ? addonInstallation.MsiProductCode.Trim().ToUpper() : string.Empty;
                StringId = addonInstallation.Id != null ? addonInstallation.Id.Trim() : string.Empty;
                Name = addonInstallation.Name != null ? addonInstallation.Name.Trim() : string.Empty;
                Type = addonInstallation.Type != null ? addonInstallation.Type.Trim() : string.Empty;
                Version = addonInstallation.Version != null ? addonInstallation.Version.Trim() : string.Empty;
                BuildNumber = addonInstallation.Build != null ? addonInstallation.Build.Trim() : string.Empty;
            }
        }
        #endregion
        #region Interface Impl

        public override bool Install()
        {
            // A failed registry step returns before the MSI is touched.
            if (!InstallRegistry())
            {
                return false;
            }

            return InstallMsi();
        }

        public override bool Uninstall()
        {
            // Unlike Install, a registry failure here is only logged; the MSI removal still runs
            // and alone decides the result.
            if (!UninstallRegistry())
            {
                Logger.Instance.Warning("Cannot uninstall registry key for {0} Add-Ons", Name);
            }
            return UninstallMsi();
        }

        #endregion

        #region Virtual Methods
        
        /// <summary>
        /// Install component registry.
        /// </summary>
        /// <returns>True means success, false means failed</returns>
        protected virtual bool InstallRegistry()
        {
            return true;
        }

        /// <summary>
        /// Install component msi.
        /// </summary>
        /// <returns>True means success, false means failed</returns>
        protected virtual bool InstallMsi()
        {
            if (string.IsNullOrWhiteSpace(MsiFilePath))
            {
                return false;
            }

            using (var msi = MsiTool.GetMsiPackage(MsiFilePath, Product.Info.Paths.LogsFolder))
            {
                if (msi == null)
                {
                    return false;
                }

                var argument = new System.Text.StringBuilder();
                // An already installed package is repaired with a full reinstall (vomus: recache
                // the package, replace older or missing files, rewrite machine and user registry
                // data, recreate shortcuts); a fresh install suppresses reboots instead.
                argument.Append(msi.IsInstalled() ? "REINSTALL=ALL REINSTALLMODE=vomus CALLEDBYDM=1" : " REBOOT=ReallySuppress CALLEDBYDM=1");
                argument.Append(" INSTALLDIR=\"");
                argument.Append(GetMsiInstallDir());
                argument.Append("\"");
                argument.Append(" ALLUSERS=");
                // ALLUSERS=1 asks Windows Installer for a per-machine install; an empty value
                // keeps it per-user.
                argument.Append(IsPerMachine ? "1" : "\"\"");

                // Only the first transform found in the MST folder is applied.
                if (MstFilePaths.Count > 0)
                {
                    argument.Append(" TRANSFORMS=\"");
                    argument.Append(MstFilePaths[0]);
                    argument.Append("\"");
                }

                return msi.Install(argument.ToString());
            }
        }

        /// <summary>
        /// Add-ons go into a subfolder named after the install name, e.g. root C:\R and name X give
        /// INSTALLDIR="C:\R\X"; the core component passes the root itself.
        /// </summary>
        protected virtual string GetMsiInstallDir()
        {
            return PathTool.Combine(Product.Info.Paths.InstallRootFolder, Product.Info.InstallName);
        }

        /// <summary>
        /// Uninstall component registry.
        /// </summary>
        /// <returns>True means success, false means failed</returns>
        protected virtual bool UninstallRegistry()
        {
            return true;
        }

        /// <summary>
        /// Uninstall component msi.
        /// </summary>
        /// <returns>True means success, false means failed</returns>
        protected virtual bool UninstallMsi()
        {
            // The product code comes from the cached installation XML, not from the setup-folder
            // MSI, so removal depends on that XML being in CachePath; a failed load returns false
            // before any package is opened.
            string[] xmls = FileTool.SearchFileByPattern(CachePath, "Add-on*Installation.xml", false);
            AddOnInstallationXml addonInstallation;
            if (!XmlSerializer.TryLoad(xmls.FirstOrDefault(), out addonInstallation))
            {
                return false;
            }

            // The package is looked up by product code here, whereas InstallMsi opens it by file
            // path.
            using (var msi = MsiTool.GetMsiPackage(addonInstallation.MsiProductCode, Product.Info.Paths.LogsFolder))
            {
                if (msi == null)
                {
                    return false;
                }

                return msi.Uninstall("CALLEDBYDM=1");
            }
        }

        #endregion
    }
}
