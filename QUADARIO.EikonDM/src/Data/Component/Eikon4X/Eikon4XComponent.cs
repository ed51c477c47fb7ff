/*
 * Base for the 4.x components: it resolves its file, registry, MSI, system and XML helpers from
 * Factory.ObjectProvider, then scans the setup folder for the MSI, transforms and .reg files that
 * derived Install and Uninstall methods consume. It also fills Id, Bitness and StringId,
 * preferring a properties XML and falling back to reading properties and a table from the MSI
 * itself. Derived constructors run after this one and may overwrite those identity values.
 */
namespace QUADARIO.EikonDM.Data.Component.Eikon4X
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Tools.IO;
    using Tools.Msi;
    using Tools.Reg;
    using Tools.System;
    using Xml;

    internal abstract class Eikon4XComponent : InstallComponent
    {
        protected readonly IFile FileTool;
        protected readonly IRegistryTool RegistryTool;
        protected readonly IMsiTool MsiTool;
        protected readonly ISystemTool SystemTool;
        protected readonly IXmlSerializer XmlSerializer;

        #region ctors
        
        /// <summary>
        /// is64Bit and isPerMachine are only stored here; derived classes use them to pick .reg
        /// files, registry views and the ALLUSERS value.
        /// </summary>
        internal Eikon4XComponent(string setupPath, bool isPerMachine, bool is64Bit=false) : base(setupPath)
        {
            FileTool = Factory.ObjectProvider.GetInstance<IFile>();
            RegistryTool = Factory.ObjectProvider.GetInstance<IRegistryTool>();
            MsiTool = Factory.ObjectProvider.GetInstance<IMsiTool>();
            SystemTool = Factory.ObjectProvider.GetInstance<ISystemTool>();
            XmlSerializer = Factory.ObjectProvider.GetInstance<IXmlSerializer>();

            IsPerMachine = isPerMachine;
            Is64Bit = is64Bit;

            // Only the first .msi in the MSI subfolder is kept; with none, MsiFilePath is empty,
            // which the install methods treat as failure.
            var msifiles = FileTool.SearchFileByPattern(PathTool.Combine(setupPath, "MSI"), "*.msi", false);
            MsiFilePath = msifiles.Any() ? msifiles[0] : string.Empty;

            // Transforms and .reg files are kept in search order; consumers pick by position
            // (first transform) or by file-name suffix.
            MstFilePaths = new List<string>();
            var msts = FileTool.SearchFileByPattern(PathTool.Combine(setupPath, "MST"), "*.mst", false);
            foreach (var mstfile in msts)
            {
                MstFilePaths.Add(mstfile);
            }

            RegistryFilePaths = new List<string>();
            var regs = FileTool.SearchFileByPattern(PathTool.Combine(setupPath, "Registration"), "*.reg", false);
            foreach (var regfile in regs)
            {
                RegistryFilePaths.Add(regfile);
            }

            // load Id, Bitness and StringID from xml properties or msi file
            var propertiesFile = FileTool.SearchFileByPattern(setupPath, "*PropertiesDefault.xml", false).FirstOrDefault();
            // The properties XML wins over the MSI, and only its first component entry is read.
            if (!string.IsNullOrEmpty(propertiesFile) && XmlSerializer.TryLoad(propertiesFile, out InstallPropertiesXml properties))
            {
                var component = properties.Components.FirstOrDefault();
                if (component == null)
                {
                    // A file without any component entry leaves Id, Bitness and StringId untouched
                    // and also skips the MSI fallback.
                    return;
                }

                // Values from the XML are used as stored, without the trim and upper-casing
                // applied to the MSI product code below.
                Id = component.ProductCode != null ? component.ProductCode.Text : string.Empty;
                Bitness = component.ExcelTarget != null ? component.ExcelTarget.Text : string.Empty;
                StringId = component.StringID != null ? component.StringID.Text : string.Empty;
            }
            else
            {
                // The package is opened only to read properties, so an empty log folder is passed.
                var msipackage = MsiTool.GetMsiPackage(MsiFilePath, string.Empty);
                if (msipackage == null)
                {
                    return;
                }

                try
                {
                    if (msipackage.GetProperty("ProductCode", out var property))
                    {
                        Id = property != null ? property.Trim().ToUpper() : string.Empty;
                    }

                    // Bitness keeps the raw ExcelTarget value; it is not trimmed.
                    if (msipackage.GetProperty("ExcelTarget", out property))
                    {
                        Bitness = property;
                    }

                    // StringId joins the two columns with no separator, e.g. row ["ABC", "4.1"]
                    // gives "ABC4.1"; a short or null row clears it, and a failed query leaves it
                    // unchanged.
                    if (msipackage.QueryFirstRow("SELECT ShortName, Version FROM StringID", out var row))
                    {
                        if (row != null && row.Length >= 2)
                        {
                            StringId = row[0] + row[1];
                        }
                        else
                        {
                            StringId = string.Empty;
                        }
                    }
                }
                finally
                {
                    // Disposal runs even if a property read or the query throws.
                    msipackage?.Dispose();
                }
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Install for all users or not.
        /// </summary>
        /// <value>true is install for all users, otherwise false</value>
        internal bool IsPerMachine { get; private set; }

        /// <summary>
        /// Indicates whether Eikon is 64-bit.
        /// </summary>
        /// <value>true is 64-bit, otherwise false</value>
        internal bool Is64Bit { get; private set; }

        /// <summary>
        /// Each Eikon or Add-on component has corresponding msi file.
        /// </summary>
        /// <value>The msi file path</value>
        internal string MsiFilePath { get; private set; }

        /// <summary>
        /// Each Eikon or Add-on component has zero or more msi transform files.
        /// </summary>
        /// <value>The msi transform file paths</value>
        internal IList<string> MstFilePaths { get; private set; }

        /// <summary>
        /// Each Eikon or Add-on component has zero or more registry files.
        /// </summary>
        /// <value>The registry file paths</value>
        internal IList<string> RegistryFilePaths { get; private set; }

        #endregion
    }
}
