/*
 * Presents installer state to the system test library through IEikonDMInfo. The constructor stores
 * the IEikonDM instance and an optional window, points SystemTestProxy.Instance.Logger at a
 * forwarder to the application logger, and builds two product views over the same IEikonDM: one
 * for the product to be installed and one for the installed product. Most members read straight
 * through to that IEikonDM. Feature flags, proxy settings and some parameters come from the
 * EikonDM.Instance and Parameters.Instance singletons, and settings calls go to the static Eikon
 * class. Apart from the title, values are read on each access, not cached.
 */
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Utilities;
using System;
using System.Windows;
using QUADARIO.SystemTest;
using QUADARIO.SystemTest.External;

namespace QUADARIO.EikonDM.Configuration
{
    public class SystemTestInfo : IEikonDMInfo
    {
        /// <summary>
        /// Shared base for the two product views; each subclass decides which IEikonDM members
        /// supply the name, type, version and Excel target.
        /// </summary>
        private abstract class ProductInfoBase : IProductInfo
        {
            protected IEikonDM _eikonDM = null;

            public ProductInfoBase(IEikonDM eikonDM)
            {
                this._eikonDM = eikonDM;
            }

            public abstract string Name { get; }
            public abstract ProductType Type { get; }
            public abstract string Version { get; }
            public abstract ExcelTarget ExcelTarget { get; }
            /// <summary>
            /// A product counts as empty when its name or version is blank or its type is
            /// Noproduct; for example, ID "3" maps to Noproduct, so that product is empty even when
            /// it has a name and a version.
            /// </summary>
            public bool IsEmpty { get { return string.IsNullOrWhiteSpace(Name) || Type == ProductType.Noproduct || string.IsNullOrWhiteSpace(Version); } }
        }

        private class TargetProductInfo : ProductInfoBase
        {
            public TargetProductInfo(IEikonDM eikonDM) : base(eikonDM)
            {
            }
            /// <summary>
            /// When ProductNameToInstall holds the marker "TRD not detected", one of two fixed
            /// default names is chosen by Type: one for Excel and the other for every other type.
            /// </summary>
            public override string Name
            {
                get
                {
                    string retVal = _eikonDM.ProductNameToInstall;
                    if ("TRD not detected" == retVal)
                    {
                        if (ProductType.Excel == this.Type)
                            retVal = "Solneto Eikon Excel";
                        else
                            retVal = "Solneto Eikon";
                    }
                    return retVal;
                }
            }

            /// <summary>
            /// Maps ProductIDToInstall by exact ordinal match: "1" to Eikon, "2" to Excel, and
            /// empty, null or any other text, such as " 1", to Noproduct.
            /// </summary>
            public override ProductType Type
            {
                get
                {
                    if (string.IsNullOrEmpty(_eikonDM.ProductIDToInstall))
                        return ProductType.Noproduct;
                    else if (_eikonDM.ProductIDToInstall.Equals("1"))
                        return ProductType.Eikon;
                    else if (_eikonDM.ProductIDToInstall.Equals("2"))
                        return ProductType.Excel;
                    else
                        return ProductType.Noproduct;
                }
            }

            public override string Version
            {
                get
                {
                    return _eikonDM.TargetVersion;
                }
            }

            /// <summary>
            /// An empty or null target gives Noexcel; otherwise the text is parsed case-sensitively
            /// as an ExcelTarget, and text that is neither a member name nor a number makes
            /// Enum.Parse throw an ArgumentException.
            /// </summary>
            public override ExcelTarget ExcelTarget
            {
                get
                {
                    if (string.IsNullOrEmpty(_eikonDM.ExcelTargetToInstall))
                        return ExcelTarget.Noexcel;
                    else
                        return (ExcelTarget)Enum.Parse(typeof(ExcelTarget), _eikonDM.ExcelTargetToInstall);
                }
            }
        }

        private class ExistingProductInfo : ProductInfoBase
        {
            public ExistingProductInfo(IEikonDM eikonDM) : base(eikonDM)
            {
            }

            /// <summary>
            /// Builds its name from ProductNameToInstall with the same default-name rule as
            /// TargetProductInfo, but here Type comes from the installed ProductID.
            /// </summary>
            public override string Name
            {
                get
                {
                    string retVal = _eikonDM.ProductNameToInstall;
                    if ("TRD not detected" == retVal)
                    {
                        if (ProductType.Excel == this.Type)
                            retVal = "Solneto Eikon Excel";
                        else
                            retVal = "Solneto Eikon";
                    }
                    return retVal;
                }
            }

            /// <summary>
            /// Same mapping as the target view, applied to the installed ProductID.
            /// </summary>
            public override ProductType Type
            {
                get
                {
                    if (string.IsNullOrEmpty(_eikonDM.ProductID))
                        return ProductType.Noproduct;
                    else if (_eikonDM.ProductID.Equals("1"))
                        return ProductType.Eikon;
                    else if (_eikonDM.ProductID.Equals("2"))
                        return ProductType.Excel;
                    else
                        return ProductType.Noproduct;
                }
            }

            /// <summary>
            /// Reports CurrentVersion, so this view is empty whenever that version is blank.
            /// </summary>
            public override string Version
            {
                get
                {
                    return _eikonDM.CurrentVersion;
                }
            }

            /// <summary>
            /// Same parsing as the target view, applied to the installed ExcelTarget string.
            /// </summary>
            public override ExcelTarget ExcelTarget
            {
                get
                {
                    if (string.IsNullOrEmpty(_eikonDM.ExcelTarget))
                        return ExcelTarget.Noexcel;
                    else
                        return (ExcelTarget)Enum.Parse(typeof(ExcelTarget), _eikonDM.ExcelTarget);
                }
            }
        }


        /// <summary>
        /// Forwards the system test ILogger calls to EikonDM.Instance.Logger, resolved at each
        /// call; Enter and Leave map to IncImbLevel and DecImbLevel, and only Enter passes a stack
        /// entry.
        /// </summary>
        private class EikonDMLogger : ILogger
        {
            public void Error(string format, params object[] args)
            {
                EikonDM.Instance.Logger.Error(format, args);
            }

            public void Warning(string format, params object[] args)
            {
                EikonDM.Instance.Logger.Warning(format, args);
            }

            public void Information(string format, params object[] args)
            {
                EikonDM.Instance.Logger.Information(format, args);
            }

            public void Trace(string format, params object[] args)
            {
                EikonDM.Instance.Logger.Trace(format, args);
            }

            public void Enter(string stackEntry)
            {
                EikonDM.Instance.Logger.IncImbLevel(stackEntry);
            }

            public void Leave()
            {
                EikonDM.Instance.Logger.DecImbLevel();
            }
        }


        /// <summary>
        /// Source for most read-through properties and the argument given to both product views.
        /// </summary>
        IEikonDM _eikonDM;
        private Window _eikonDMMainWindow;
        /// <summary>
        /// Both views are created in the constructor and keep reading the same IEikonDM for the
        /// life of this object.
        /// </summary>
        private ProductInfoBase _targetProduct = null;
        private ProductInfoBase _existingProduct = null;

        public SystemTestInfo(IEikonDM eikonDM, Window eikonDMMainWindow = null, string title = "")
        {
            this._eikonDM = eikonDM;
            this._eikonDMMainWindow = eikonDMMainWindow;

            // Replaces the logger on the shared SystemTestProxy singleton, so each new
            // SystemTestInfo redirects the same proxy again.
            SystemTestProxy.Instance.Logger = new EikonDMLogger();

            _targetProduct = new TargetProductInfo(this._eikonDM);
            _existingProduct = new ExistingProductInfo(this._eikonDM);
            _title = title;
        }

        public Window EikonDMWindow { get { return _eikonDMMainWindow; } }

        public string CurrentInstallFolder { get { return _eikonDM.CurrentInstallFolder; } }

        /// <summary>
        /// Value of the "_exePath" parameter on the IEikonDM given to the constructor.
        /// </summary>
        public string ExePath { get { return _eikonDM.parameters.GetValue("_exePath"); } }

        /// <summary>
        /// GUID for this installation.
        /// </summary>
        public string InstallationGuid { get { return _eikonDM.InstallID; } }

        /// <summary>
        /// Location of the Log files.
        /// </summary>
        public string LogPath { get { return _eikonDM.parameters.GetLogsPath(); } }

        public string LogFilename { get { return _eikonDM.logger.LogFileName; } }

        /// <summary>
        /// the commandLine used to start up the EikonDM.
        /// </summary>
        public string[] CommandLine { get { return Parameters.Instance.GetCommandLine(); } }

        /// <summary>
        /// True if systemtest standalone option is enabled, else false.
        /// </summary>
        public bool IsRunningSystemtestStandalone { get { return _eikonDM.parameters.GetValue("_systemTestStandAlone") == "true"; } }

        /// <summary>
        /// Returns true when EikonDM is running in "uninstall" mode.
        /// </summary>
        public bool IsUninstallXTra5 { get { return _eikonDM.parameters.GetValue("IsUninstallXTra5") == "true"; } }

        /// <summary>
        /// True when EikonDM is checking for the installation prerequisites.
        /// </summary>
        public bool IsInPrerequisiteCheckMode
        {
            get
            {
                // Constant false, so IsProductInstalled always goes on to the existing-product
                // check.
                return false;
            }
        }

        /// <summary>
        /// Returns true when EikonDM is running in Upgrade mode.
        /// </summary>
        public bool IsInUpgradeMode
        {
            get
            {
                // True when either installed flag is set and the "_execute" parameter,
                // lower-cased, contains "install"; for example, "Install" becomes "install" and
                // matches.
                return (_eikonDM.IsInstalled || IsProductInstalled) && Parameters.Instance.GetValue("_execute").ToLower().Contains("install");
            }
        }
        public bool IsInstallMode { get { return _eikonDM.IsInstallMode; } }

        public bool IsProductInstalled
        {
            get
            {
                if (IsInPrerequisiteCheckMode)
                    return false; // Consider as if product is not installed while checking prerequisites.
                // Installed means the existing-product view is not empty: it has a name, a
                // recognised product ID and a current version.
                return !this.ExistingProduct.IsEmpty;
            }
        }

        public bool IsInstalled { get { return _eikonDM.IsInstalled; } }

        public string ProductCode { get { return _eikonDM.ProductCode; } }

        public IProductInfo Product
        {
            get
            {
                //Takes the existing product when there is no target product, otherwise the target product.
                return TargetProduct.IsEmpty ? ExistingProduct : TargetProduct;
            }
        }

        public string ProductName { get { return _eikonDM.ProductName; } }

        /// <summary>
        /// Product name that will be installed at the end of upgrade.
        /// </summary>
        public string ProductNameToInstall { get { return _eikonDM.ProductNameToInstall; } }

        public string ProductID { get { return _eikonDM.ProductID; } }

        /// <summary>
        /// Product ID that will be installed at the end of upgrade.
        /// </summary>
        public string ProductIDToInstall { get { return _eikonDM.ProductIDToInstall; } }

        public IProductInfo TargetProduct { get { return _targetProduct; } }

        public IProductInfo ExistingProduct { get { return _existingProduct; } }

        public string ConnectionType { get { return _eikonDM.ConnectionType; } }

        public string ExcelTargetToInstall { get { return _eikonDM.ExcelTargetToInstall; } }

        /// <summary>
        /// Looks up a fixed set of property names, compared without regard to case, each tied to
        /// one source; name must not be null, because the first comparison calls name.Equals. An
        /// unrecognised name returns an empty string.
        /// </summary>
        public string GetProperty(string name)
        {
            string retVal = string.Empty;

            // Returns bool.TrueString or bool.FalseString ("True" or "False") according to the
            // singleton's FeaturePublicApi flag.
            if (name.Equals("PublicAPI", StringComparison.OrdinalIgnoreCase))
            {
                if (EikonDM.Instance.FeaturePublicApi == false)
                {
                    return bool.FalseString;
                }
                return bool.TrueString;
            }

            // Returns the earlier installation's InstallFolder from PreEikon4Config only when
            // IsEikon3xInstalled is true, and an empty string otherwise.
            if (name.Equals("3xInstallPath", StringComparison.OrdinalIgnoreCase))
            {
                if (EikonDM.Instance.IsEikon3xInstalled == true)
                {
                    return EikonDM.Instance.PreEikon4Config.InstallFolder;
                }
                return string.Empty;
            }

            if (name.Equals("EikonXMLProductStringID", StringComparison.OrdinalIgnoreCase))
            {
                return EikonDM.Instance.ProductStringID;
            }

            if (name.Equals("LOCALCACHEFOLDER", StringComparison.OrdinalIgnoreCase))
            {
                return Parameters.Instance.GetValue("LOCALCACHEFOLDER");
            }

            // The four session names read parameters with different names: MFSession reads
            // SESSION_MF, MFSessionDefault reads SESSION_MF_DEFAULT, and the OMM pair follows the
            // same pattern.
            if (name.Equals("MFSession", StringComparison.OrdinalIgnoreCase))
            {
                return Parameters.Instance.GetValue("SESSION_MF");
            }

            if (name.Equals("MFSessionDefault", StringComparison.OrdinalIgnoreCase))
            {
                 return Parameters.Instance.GetValue("SESSION_MF_DEFAULT");
            }

            if (name.Equals("OMMSession", StringComparison.OrdinalIgnoreCase))
            {
                 return Parameters.Instance.GetValue("SESSION_OMM");
            }

            if (name.Equals("OMMSessionDefault", StringComparison.OrdinalIgnoreCase))
            {
                 return Parameters.Instance.GetValue("SESSION_OMM_DEFAULT");
            }

            // Unlike the other cases, this passes the requested name itself, with the caller's
            // casing, to Eikon.GetXMLValue.
            if (name.Equals("TIMESERIES/TSI", StringComparison.OrdinalIgnoreCase))
            {
                 return Eikon.GetXMLValue(name);
            }

            // CitrixMode reads the "_setCitrixMode" parameter.
            if (name.Equals("CitrixMode", StringComparison.OrdinalIgnoreCase))
            {
                return Parameters.Instance.GetValue("_setCitrixMode");
            }

            return retVal;
        }

        /// <summary>
        /// This method and the settings methods below pass their arguments unchanged to the static
        /// Eikon class and return its results.
        /// </summary>
        public string CpUrlToHttpUrl(string cpUrl)
        {
            return Eikon.CpUrlToHttpUrl(cpUrl);
        }

        public string GetSettingValue(string name)
        {
            return Eikon.GetProperty(name);
        }

        public string GetSettingVersionValue(bool expand, string name)
        {
            return Eikon.GetPropertyVersionValue(expand, name);
        }

        /// <summary>
        /// Returns whatever Eikon.SetProperty returns for the given source, name and value.
        /// </summary>
        public string SetSettingValue(string source, string name, string value)
        {
            return Eikon.SetProperty(source, name, value);
        }

        public void FlushSource(string source)
        {
            Eikon.FlushSource(source);
        }

        public string Title
        {
            get { return _title; }
        }
        /// <summary>
        /// Set once from the constructor's title argument and empty by default.
        /// </summary>
        private string _title = "";

        /// <summary>
        /// The proxy properties read EikonDM.Instance on each access rather than the IEikonDM given
        /// to the constructor.
        /// </summary>
        public string ProxyServerUrl
        {
            get
            {
                return EikonDM.Instance.ProxyServerUrl;
            }
        }

        public string ProxyUsername
        {
            get
            {
                return EikonDM.Instance.ProxyUsername;
            }
        }

        public string ProxyPassword
        {
            get
            {
                return EikonDM.Instance.ProxyPassword;
            }
        }
    }
}
