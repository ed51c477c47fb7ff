/*
 * Builds product information for a registered product from files near its registration.
 * InitializeFromRegFilePath first checks that the registration file, or the parent of the register
 * folder, exists. It then looks in the folder returned by GetParentDirectory for exactly one
 * *PropertiesCustom.xml, falling back to *PropertiesDefault.xml, and copies the first component's
 * fields. If no single properties file loads, it opens the only .msi file in an MSI subfolder and
 * reads a smaller set of properties. Null is returned when the existence check fails, the MSI file
 * is not unique, or the package cannot be opened.
 */
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Messages;
using QUADARIO.EikonDM.Tools.IO;
using System;
using System.IO;
using System.Linq;
using QUADARIO.EikonDM.Tools.Msi;

namespace QUADARIO.EikonDM.Data
{
    /// <summary>
    /// This class keep information for Product Information
    /// </summary>
    class EikonDMProductInfomation
    {
        #region Properties
        /// <summary>
        /// Product Code
        /// </summary>
        internal string ProductCode { get; private set; }
        /// <summary>
        /// Product Name
        /// </summary>
        internal string ProductName { get; private set; }
        /// <summary>
        /// Product Version
        /// </summary>
        internal string ProductVersion { get; private set; }
        /// <summary>
        /// String ID of the product
        /// </summary>
        internal string StringID { get; private set; }

        /// <summary>
        /// These fields are filled only from the properties XML. The MSI path sets them to empty
        /// strings, except NoRemove, which it leaves null.
        /// </summary>
        internal string UninstallString { get; private set; }
        internal string HelpLink { get; private set; }
        internal string Publisher { get; private set; }
        internal string URLInfoAbout { get; private set; }
        internal string Comments { get; private set; }
        internal string Contact { get; private set; }
        internal string NoRemove { get; private set; }
        internal string FriendlyVersionName { get; private set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Reads the product information from the properties xml file of the setup folder, or from its MSI package
        /// if no properties file is found; returns null if neither can be read
        /// </summary>
        /// <param name="regFilePath"></param>
        /// <returns></returns>
        internal static EikonDMProductInfomation InitializeFromRegFilePath(string regFilePath, string registerFolderPath = "")
        {
            IFile fileSystem = ObjectProvider.GetInstance<IFile>();
            IDirectory dirSystem = ObjectProvider.GetInstance<IDirectory>();
            
            #region Check file
            // Without a register folder the registration file itself must exist; with one, only
            // the folder's parent directory has to exist.
            if (string.IsNullOrEmpty(registerFolderPath))
            {
                if (!fileSystem.Exists(regFilePath)) return null;
            }
            else
            {
                if (!dirSystem.Exists(dirSystem.GetParentDirectory(registerFolderPath))) return null;
            }
            #endregion

            IPath path = ObjectProvider.GetInstance<IPath>();
            // The search folder is derived from the register folder when given, otherwise from the
            // directory that holds the registration file.
            string currentPath = dirSystem.GetParentDirectory(string.IsNullOrEmpty(registerFolderPath) ? path.GetDirectoryName(regFilePath) : registerFolderPath);

            #region Check and read data from PropertiesCustom.xml
            // A custom properties file takes precedence; the default file is searched only when no
            // custom file is found.
            string[] customFiles = dirSystem.GetFiles(currentPath, "*PropertiesCustom.xml", SearchOption.TopDirectoryOnly);
            if (customFiles == null || customFiles.Length == 0)
            {
                //Property custom file is not established yet, use default file instead
                customFiles = dirSystem.GetFiles(currentPath, "*PropertiesDefault.xml", SearchOption.TopDirectoryOnly);
            }
            // Exactly one match is required. No match, several matches, or a file that fails to
            // load all fall through to the MSI lookup.
            if ((customFiles != null) && (customFiles.Length == 1))
            {
                IXmlSerializer  theIXmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>(); //Use for save time concern

                InstallPropertiesXml installProperties;
                if (theIXmlSerializer.TryLoad(customFiles[0], out installProperties))
                {
                    // Only the first component is used. First() throws on an empty component list
                    // and that exception leaves this method; the null check covers only a null
                    // first element.
                    InstallPropertiesComponent component = installProperties.Components.First();
                    if (component != null)
                    {
                        // Each element's text is coalesced to an empty string, but the elements
                        // themselves are dereferenced, so they must be present in the file.
                        EikonDMProductInfomation productInfo = new EikonDMProductInfomation()
                        {
                            ProductCode = component.ProductCode.Text ?? string.Empty,
                            ProductName = component.ProductName.Text ?? string.Empty,
                            ProductVersion = component.ProductVersion.Text ?? string.Empty,
                            StringID = component.StringID.Text ?? string.Empty,
                            UninstallString = component.UninstallString.Text ?? string.Empty,
                            HelpLink = component.HelpLink.Text ?? string.Empty,
                            Publisher = component.Publisher.Text ?? string.Empty,
                            URLInfoAbout = component.URLInfoAbout.Text ?? string.Empty,
                            Comments = component.Comments.Text ?? string.Empty,
                            Contact = component.Contact.Text ?? string.Empty,
                        };
                        // FriendlyVersionName is optional in the file; when it is absent the
                        // property stays null.
                        if (component.FriendlyVersionName != null)
                        {
                            productInfo.FriendlyVersionName = component.FriendlyVersionName.Text ?? string.Empty;
                        }

                        try
                        {
                            // NoRemove is stored in registry-export form as eight uppercase hex
                            // digits. Example: "1" gives "dword:00000001" and "255" gives
                            // "dword:000000FF". A missing value gives "dword:00000000", and so do
                            // negative or non-numeric text, because Convert throws and the catch
                            // applies the same default.
                            productInfo.NoRemove = (component.NoRemove != null && component.NoRemove.Text != null) ? "dword:" + Convert.ToUInt32(component.NoRemove.Text).ToString("X8") : "dword:00000000";
                        }
                        catch (Exception)
                        {
                            productInfo.NoRemove = "dword:00000000";
                        }

                        return productInfo;
                    }
                }
            }
            #endregion

            #region Quick Check, TFU Managed Folder has MSI File
            // The fallback package must be the only .msi file directly inside the MSI subfolder;
            // none or several return null.
            string[] msiFiles = dirSystem.GetFiles(path.Combine(currentPath, "MSI"), "*.msi", SearchOption.TopDirectoryOnly);
            if (msiFiles.Length != 1) return null;
            #endregion

            #region Read Data in MSI FILE        
            // The package is disposed when the block ends, including on the early null return
            // inside it.
            using (IMsiPackage msiPackage = ObjectProvider.GetInstance<IMsiTool>().GetMsiPackage(msiFiles[0], string.Empty))
            {
                if (msiPackage == null) return null;

                string ProductCode, ProductName, ProductVersion, StringID;
                msiPackage.GetProperty("ProductCode", out ProductCode);
                msiPackage.GetProperty("ProductName", out ProductName);
                msiPackage.GetProperty("ProductVersion", out ProductVersion);

                var FriendlyVersionName = string.Empty;
                msiPackage.GetProperty("FriendlyVersionName", out FriendlyVersionName);

                StringID = string.Empty;
                msiPackage.GetProperty("EikonStringID", out StringID);

                // MSI data supplies no uninstall, help, publisher or contact values, so these are
                // empty strings rather than null.
                EikonDMProductInfomation productInfo = new EikonDMProductInfomation()
                {
                    ProductCode = ProductCode,
                    ProductName = ProductName,
                    ProductVersion = ProductVersion,
                    StringID = StringID,
                    UninstallString = string.Empty,
                    HelpLink = string.Empty,
                    Publisher = string.Empty,
                    URLInfoAbout = string.Empty,
                    Comments = string.Empty,
                    Contact = string.Empty,
                    FriendlyVersionName = FriendlyVersionName
                };
                return productInfo;
            }
            #endregion
        }
        #endregion
    }
}
