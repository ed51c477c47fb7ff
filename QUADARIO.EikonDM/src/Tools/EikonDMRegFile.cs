using System.Security.AccessControl;
using QUADARIO.EikonDM.Controller.PackageInstaller;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Tools.Reg;

namespace QUADARIO.EikonDM.Tools
{
    /// <summary>
    /// EikonDMRegFile class
    /// </summary>
    internal class EikonDMRegFile
    {
        /// <summary>
        ///  Gets or sets a reg file path
        /// </summary>
        internal string RegFilePath
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether is 64bit view installation
        /// </summary>
        internal bool Is64View
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether is for all user installation
        /// </summary>
        internal bool ForAllUsers
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether is only uninstalling active setup info
        /// </summary>
        internal bool OnlyActiveSetup
        {
            get;
            set;
        }

        /// <summary>
        /// Passed only on install; uninstall does not use it. Null is handed through as is.
        /// </summary>
        internal RegistrySecurity TargetRegistrySecurity
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EikonDMRegFile"/> class.
        /// </summary>
        /// <param name="regFilePath">A reg file path</param>
        public EikonDMRegFile(string regFilePath)
        {
            // Only the path is set here; bitness, scope and the security settings keep their
            // defaults until the caller sets them.
            RegFilePath = regFilePath;
            OnlyActiveSetup = false;
        }

        /// <summary>
        /// install Registry from reg file
        /// </summary>
        /// <returns>0 if the registry is installed, otherwise an error code</returns>
        public int Install(Product product = null)
        {
            // Prepare ArgumentsData
            RegFileArguments argumentsData = this.PrepareRegFileArguments(product: product);

            // Prepare RegTool
            IRegistryTool registryTool = QUADARIO.EikonDM.Factory.ObjectProvider.GetInstance<IRegistryTool>();

            // Every failure from the registry tool is reported as the same code, so callers cannot
            // tell causes apart from the result.
            if (!registryTool.InstallFromRegFile(
                    regFilePath: this.RegFilePath,
                    is64View: this.Is64View,
                    forAllUsers: this.ForAllUsers,
                    argumentsData: argumentsData, targetRegistrySecurity: TargetRegistrySecurity))
            {
                // Shared failure code for both install and uninstall.
                return -340;
            }

            return 0;
        }

        /// <summary>
        /// uninstall Registry from reg file
        /// </summary>
        /// <returns>0 if the registry is uninstalled, otherwise an error code</returns>
        public int Uninstall(Product product = null)
        {
            // Prepare ArgumentsData
            RegFileArguments argumentsData = this.PrepareRegFileArguments(product: product);

            // Prepare RegTool
            IRegistryTool registryTool = QUADARIO.EikonDM.Factory.ObjectProvider.GetInstance<IRegistryTool>();
            
            // Uninstall honours OnlyActiveSetup but, unlike install, passes no registry security.
            if (!registryTool.UninstallFromRegFile(
                    regFilePath: RegFilePath,
                    is64View: Is64View,
                    forAllUsers: ForAllUsers,
                    onlyActiveSetup: OnlyActiveSetup,
                    argumentsData: argumentsData))
            {
                return -340;
            }

            return 0;
        }

        /// <summary>
        /// Prepare registry tokens for ReplaceTokens
        /// </summary>
        /// <returns>Registry Tokens for ReplaceTokens</returns>
        public RegFileArguments PrepareRegFileArguments(Product product = null)
        {
            // Get ProductInfomation
            EikonDMProductInfomation productInfomation = EikonDMProductInfomation.InitializeFromRegFilePath(RegFilePath, string.Empty);

            // A null result reaches the registry tool as null arguments; the tokens are then not
            // built at all.
            if (productInfomation == null)
            {
                return null;
            }

            // Without a product, the paths and install type come from the current package
            // installation info instead of the product.
            IPackageInstallationInfo pkgInfo = QUADARIO.EikonDM.Factory.ObjectProvider.GetInstance<IPackageInstallationInfo>();

            // Create tokens
            return new RegFileArguments
            {
                InstallDir = product == null ? pkgInfo.Path.InstallFolder : product.ProductInfo.Paths.InstallFolder,
                IsPerMachine = product == null ? pkgInfo.InstallType == "MACHINE" : product.EikonXml.InstallType == "MACHINE",
                ParentInstallDir = product == null ? pkgInfo.Path.InstallRootFolder : product.ProductInfo.Paths.InstallRootFolder,
                ProductCode = productInfomation.ProductCode,
                ProductName = productInfomation.ProductName,
                ProductVersion = productInfomation.ProductVersion,
                AddOnStringID = productInfomation.StringID,
                UninstallString = productInfomation.UninstallString,
                HelpLink = productInfomation.HelpLink,
                Publisher = productInfomation.Publisher,
                URLInfoAbout = productInfomation.URLInfoAbout,
                Comments = productInfomation.Comments,
                Contact = productInfomation.Contact,
                NoRemove = productInfomation.NoRemove
            };
        }
    }
}
