/*
 * Tracks the installed, backup, pending and to-be-installed versions of a side-by-side
 * installation, and answers installer questions about paths, versions, MSI use and registry
 * changes. UpdateProducts rebuilds this state while _isUpdating is set. GetProductDefinitions
 * loads EikonRoot.xml, checking the per-machine location before the per-user one, or falls back to
 * a 3.x TRD_*.xml; RefreshInstallInfo then runs the backup, pending and current getters and picks
 * a free X/Y/Z folder. Outside that window the getters return cached products, so callers see a
 * snapshot until UpdateProducts runs again. The backup, current and pending getters and
 * CreateProduct also write into the shared _installInfo returned by GetInstallInfo. Many public
 * methods catch exceptions and return null, empty, false or a fallback value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADARIO.EikonDM.Communication;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller.Info;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Component;
using static QUADARIO.EikonDM.Data.Constants;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Reg;
using QUADARIO.EikonDM.Tools.Shortcut;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Update;
using IEnvironment = QUADARIO.EikonDM.Tools.System.IEnvironment;
using Environment = System.Environment;

namespace QUADARIO.EikonDM.Controller
{
    internal class ProductManager : IProductManager
    {
        /// <summary>
        /// Resolved once in the constructor; several methods still fetch their own instances from
        /// ObjectProvider at call time.
        /// </summary>
        private readonly IXmlSerializer _xmlSerializer;
        private readonly IPath _pathTool;
        private readonly IFile _fileTool;
        private readonly ISystemTool _systemTool;
        private readonly IParameters _parameters;
        private readonly ILogger _logger;
        private readonly IEnvironment _environment;

        /// <summary>
        /// True only while UpdateProducts runs. The product getters rebuild from _eikonRootXml and
        /// _currentPaths only when this is set; otherwise they return the cached fields, and
        /// GetProductDefinitions returns true without reloading.
        /// </summary>
        private bool _isUpdating;

        /// <summary>
        /// Comes from the second entry of InstalledVersions when that list has exactly two entries;
        /// GetTargetSetupFolderPath, GetTargetEikonPath and GetTargetVersion also assign it.
        /// </summary>
        private Product _backupProduct;
        /// <summary>
        /// Product4X when a root XML is held, Product3X when only a 3.x TRD file was found.
        /// </summary>
        private Product _currentProduct;
        /// <summary>
        /// Assigned by CreateProduct and by CreateToBeInstalledProduct; whichever runs last wins.
        /// </summary>
        private Product _targetProduct;
        private Product _pendingProduct; // either Backup or Target
        /// <summary>
        /// Only CreateToBeInstalledProduct assigns it, to the same object it stores in
        /// _targetProduct.
        /// </summary>
        private Product _toBeInstalledProduct;

        /// <summary>
        /// One object for the life of the manager, handed out by GetInstallInfo; the getters keep
        /// filling its Backup, Current, Target, EikonRootXml and UpdateHistoryXml members, and
        /// CheckServicePrivilegeAndRegistryChanges lowers its UpdateRegistryValue.
        /// </summary>
        private readonly InstallInfo _installInfo;

        /// <summary>
        /// After UpdateProducts this is null only when the 3.x lookup succeeded; if no definitions
        /// load at all it becomes an empty EikonRootXml, so a non-null value alone does not prove a
        /// 4.x install.
        /// </summary>
        private EikonRootXml _eikonRootXml;
        private UpdateHistoryXml _updateHistoryXml;
        /// <summary>
        /// Built by GetProductDefinitions; the backup and pending paths reuse its per-machine flag
        /// and its install root, cache and logs folders.
        /// </summary>
        private EikonPath _currentPaths;

        /// <summary>
        /// Creates a new instance of the ProductManager class.
        /// </summary>
        public ProductManager()
        {
            // The services are resolved before UpdateProducts runs at the end of the constructor,
            // because loading the definitions and refreshing the install info use them.
            _xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
            _pathTool = ObjectProvider.GetInstance<IPath>();
            _fileTool = ObjectProvider.GetInstance<IFile>();
            _systemTool = ObjectProvider.GetInstance<ISystemTool>();
            _parameters = ObjectProvider.GetInstance<IParameters>();
            _logger = ObjectProvider.GetInstance<ILogger>();
            _environment = ObjectProvider.GetInstance<IEnvironment>();

            // Starts empty so the first UpdateProducts pass builds from scratch; in the 3.x case
            // GetBackupProduct returns this null.
            _backupProduct = null;
            _currentProduct = null;
            _targetProduct = null;
            _pendingProduct = null;

            // Starts at UpdateAll; CheckServicePrivilegeAndRegistryChanges may lower it to
            // UpdateOnlyHKCU or NoUpdate, and IsInstallRegkeysAndAddRemoveProgram reads it.
            _installInfo = new InstallInfo {UpdateRegistryValue = UpdateRegistryValue.UpdateAll};

            // Reads the install state from disk once at construction; call UpdateProducts again
            // after the disk changes to refresh the cached products.
            UpdateProducts();
        }

        #region Implementation of IProductManager

        /// <summary>
        /// Starts the current product.
        /// </summary>
        /// <param name="product">Product to be started. It can be null.</param>
        /// <param name="additionalParam">additional command line parameter (i.e. /alwaysclose)</param>
        public int Start (Product product = null, string additionalParam = null)
        {
            // A null product means the cached current product; with nothing installed the method
            // returns 0 without starting anything.
            if (product == null)
            {
                product = GetCurrentProduct();
            }

            if (product == null)
            {
                return 0;
            }


            // Only Product4X instances are started. A 3.x product also returns 0, and every path
            // returns 0, so the result does not signal whether a process was launched.
            var product4X = product as Product4X;
            if (product4X == null) {
                return 0;
            }

            // hasPrivilege stays true when the update service is missing or not installed, so the
            // service route then depends only on the _runByService parameter.
            var update = ObjectProvider.GetInstance<IUpdateService>();
            bool hasPrivilege = true;
            if ((update != null) && (update.IsInstalled()))
            {
                hasPrivilege = update.IsEikonUpdateServiceLogOnHasPrivilege();
            }
            // When running under the service and its account holds the privilege, the start
            // request goes over the named pipe instead of launching the exe here. The reply in
            // recvData is not used.
            if ((_parameters.GetValue("_runByService").GetNotLocalizedBooleanValue("false", "true") == "true") && hasPrivilege)
            {
                string recvData = string.Empty;
                Pipe.SendData("\\\\.\\pipe\\EikonDM", "startProduct", ref recvData);
                return 0;
            }

            // Released just before launching; the pipe route above returns without reaching this
            // call.
            SwitchingMutex.Instance.UnLock();

            string filepath = product4X.Info.Paths.EikonExeFile;
            string defaultStartupArguments = _parameters.GetValue("_startupArgument");
            // additionalParam is appended with no separator, so any space must already be part of
            // one of the strings: a default of '/x' plus '/alwaysclose' gives '/x/alwaysclose'.
            if (!string.IsNullOrEmpty(additionalParam))
            {
                defaultStartupArguments += additionalParam;
            }

            _systemTool.StartProcess(filepath, defaultStartupArguments);
            return 0;
        }

        /// <summary>
        /// Opens the current 4.x product's exe through explorer.exe, with the exe path as its
        /// argument. Unlike Start, it skips the service pipe, the mutex and the startup arguments.
        /// </summary>
        public void StartProductFromButton()
        {
            Product currentproduct = GetCurrentProduct();
            var product4X = currentproduct as Product4X;
            if (product4X == null)
            {
                return;
            }

            string filepath = product4X.Info.Paths.EikonExeFile;
            _systemTool.StartProcess ("explorer.exe", filepath);
        }

        /// <summary>
        /// Get eikon root xml property
        /// </summary>
        /// <returns>The eikon root xml.</returns>
        public EikonRootXml GetEikonRootXml()
        {
            return _eikonRootXml;
        }


        /// <summary>
        /// Gets the Eikon 3 product.
        /// </summary>
        /// <returns>
        /// Eikon 3 product.
        /// </returns>
        public Product GetEikon3BackupProduct()
        {
            // Searches the .bk copies of the TRD files. GetBackupProduct uses this when
            // InstalledVersions does not hold exactly two entries.
            return GetEikon3ProductFromTrdXmlPattern("TRD_*.xml.bk");
        }


        /// <summary>
        /// Gets Eikon 3.x product from specified TRD Xml file search pattern
        /// </summary>
        /// <returns>
        /// Eikon 3 product.
        /// </returns>
        public Product GetEikon3ProductFromTrdXmlPattern(string trdXmlSearchPattern)
        {
            // The common application data folder is searched first and the user's local
            // application data only when that finds nothing; per_machine records which one
            // matched. A failed XML load, a path that cannot be built, or any exception yields
            // null.
            try
            {
                bool eikon3XExists = false;
                bool per_machine = false;
                string[] eikon3XPaths = _fileTool.SearchFileByPattern(_pathTool.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Minerex Calleria"), trdXmlSearchPattern, false);
                if (eikon3XPaths.Length > 0)
                {
                    per_machine = true;
                    eikon3XExists = true;
                    _logger.Trace("Found {0} in per-machine location.", trdXmlSearchPattern);
                }
                else
                {
                    eikon3XPaths = _fileTool.SearchFileByPattern(_pathTool.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria"), trdXmlSearchPattern, false);
                    if (eikon3XPaths.Length > 0)
                    {
                        eikon3XExists = true;
                        _logger.Trace("Found {0} in per-user location.", trdXmlSearchPattern);
                    }
                }

                if (!eikon3XExists)
                {
                    return null;
                }

                // With several matches only the first file returned by SearchFileByPattern is
                // read.
                string filepath = eikon3XPaths[0];
                EikonXml trdXml;
                if (!_xmlSerializer.TryLoad(filepath, out trdXml))
                {
                    _logger.Trace("Cannot load {0}. GetEikon3ProductFromTrdXmlPattern return null.", filepath);
                    return null;
                }

                EikonPath eikon3XInstallingPath;
                // Cache folder may not have the cache files at the moment. Local user path will be used for Logs folder.
                try
                {
                    eikon3XInstallingPath = new EikonPath3X(per_machine, trdXml.InstallFolder, trdXml.SetupCacheFolder, "");
                }
                catch (Exception)
                {
                    _logger.Trace("Cannot build EikonPath of 3.x. GetEikon3ProductFromTrdXmlPattern return null.");
                    return null;
                }

                // Built with false, as the backup and pending products are; only GetCurrentProduct
                // passes true.
                return new Product3X(eikon3XInstallingPath, false);
            }
            catch (Exception ex)
            {
                _logger.Trace("An exception occur. GetEikon3ProductFromTrdXmlPattern return null. {0}", ex.Message);
                return null;
            }

        }


        /// <summary>
        /// Gets the backup version of product.
        /// </summary>
        /// <returns>
        /// Backup product.
        /// </returns>
        public Product GetBackupProduct()
        {
            // Outside UpdateProducts the cached backup is returned unchanged, possibly null.
            if (!_isUpdating)
            {
                return _backupProduct;
            }

            // With no root XML (the 3.x case) the earlier value is returned, which is null on the
            // first pass.
            if ((_eikonRootXml != null))
            {
                // If EikonRoot.xml exists..
                string[] versions = null;
                if (_eikonRootXml.InstalledVersions != null)
                {
                    // The second comma-separated entry is the backup, trimmed: '4.0.42000,
                    // 4.0.41000' gives '4.0.41000'.
                    versions = _eikonRootXml.InstalledVersions.Split(new[] {','});
                }

                // A null list or any count other than two falls back to the .bk file search, and
                // that result is returned without being cached or written to _installInfo.
                if ((versions == null) || (versions.Length != 2))
                {
                    return GetEikon3BackupProduct();
                }

                string backupVersion = versions[1].Trim();
                // Compare version location only for 4.0.23000 > version
                int compareVersion;
                // A version string that CompareVersion cannot parse yields null.
                if (!backupVersion.CompareVersion("4.0.23000", out compareVersion))
                {
                    return null;
                }

                string backupLocation;
                // A result of zero or more looks up the folder name in Folders by exact version
                // match: Version '4.0.41000' with Name 'Y' gives 'Y'. Otherwise the version string
                // itself names the folder.
                if (compareVersion >= 0)
                {
                    if (_eikonRootXml.Folders == null)
                    {
                        // Should not happen when version is >= 4.0.23000
                        return null;
                    }

                    EikonRootFolderNode folderNode =
                        _eikonRootXml.Folders.FirstOrDefault(folder => folder.Version == backupVersion);
                    if (folderNode == null)
                    {
                        return null;
                    }

                    backupLocation = folderNode.Name;
                }
                else
                {
                    backupLocation = backupVersion;
                }

                if (string.IsNullOrWhiteSpace(backupLocation) || string.IsNullOrWhiteSpace(backupVersion))
                {
                    return null;
                }

                // The backup shares the per-machine flag and the install root, cache and logs
                // folders of the current paths; only the side-by-side folder name differs.
                var backupPath = new EikonPath4X(_currentPaths.IsPerMachine, backupLocation, _currentPaths.InstallRootFolder, _currentPaths.CacheFolder, _currentPaths.LogsFolder);
                try
                {
                    // If the constructor throws, null is returned and _backupProduct keeps its
                    // earlier value.
                    _backupProduct = new Product4X(backupPath, false);
                    _backupProduct.SetVersion(backupVersion.Trim());
                }
                catch (Exception)
                {
                    return null;
                }

                // _installInfo is updated only after the product was built successfully.
                _installInfo.Backup = _backupProduct.Info;
                _installInfo.EikonRootXml = _eikonRootXml;
                _installInfo.UpdateHistoryXml = _updateHistoryXml;
            }

            return _backupProduct;
        }

        /// <summary>
        /// Gets the current version of product.
        /// </summary>
        /// <returns>
        /// Current product.
        /// </returns>
        public Product GetCurrentProduct()
        {
            // Outside UpdateProducts this is the cached value, so installs made since the last
            // refresh are not seen.
            if (!_isUpdating)
            {
                return _currentProduct;
            }

            // A root XML means a 4.x install built from _currentPaths. Without one, a Product3X is
            // built from the same paths outside any try block, so its exceptions reach the caller.
            if ((_eikonRootXml != null))
            {
                try
                {
                    _currentProduct = new Product4X(_currentPaths, true);
                    // A blank CurrentVersion skips SetVersion instead of failing.
                    if (!string.IsNullOrWhiteSpace(_eikonRootXml.CurrentVersion))
                    {
                        _currentProduct.SetVersion(_eikonRootXml.CurrentVersion.Trim());
                    }
                }
                catch (Exception)
                {
                    // Returns null without touching _installInfo; if SetVersion threw,
                    // _currentProduct already holds the new object.
                    return null;
                }
            }
            else
            {
                _currentProduct = new Product3X(_currentPaths, true);
            }

            _installInfo.Current = _currentProduct.Info;
            _installInfo.EikonRootXml = _eikonRootXml;
            _installInfo.UpdateHistoryXml = _updateHistoryXml;

            return _currentProduct;
        }

        /// <summary>
        /// Creates the product for the package version, install/cache/log paths.
        /// </summary>
        /// <param name="packageVersion">The package version.</param>
        /// <param name="folderName">The installation folder name (X, Y, or Z).</param>
        /// <param name="installPath">The install path.</param>
        /// <param name="cachePath">The cache path.</param>
        /// <param name="logPath">The log path.</param>
        /// <returns>
        /// Instance of Product class.
        /// </returns>
        public Product CreateProduct(string packageVersion, string folderName, string installPath = "", string cachePath = "", string logPath = "")
        {
            // A blank version or folder name returns null before any state is touched.
            if (string.IsNullOrWhiteSpace(packageVersion)
                || string.IsNullOrWhiteSpace(folderName))
            {
                return null;
            }

            // An existing pending product blocks creating another target. Outside UpdateProducts,
            // GetPendingProduct only returns the cached field, so the last refresh decides.
            GetPendingProduct();
            if (_pendingProduct != null)
            {
                return null;
            }

            // _currentProduct could be null on first installation with Eikon 3.x installed 
            // (i.e. the delegator is trying to install 4.0.36707 as a first installation)
            bool installMachine = _currentProduct != null ? _currentProduct.Info.InstallType.Equals("MACHINE", StringComparison.OrdinalIgnoreCase) : _systemTool.IsAdministrator();

            string vString = packageVersion.Trim();
            // Only versions starting with '4.0.' are built: '4.0.41000' is accepted, while '5.0.1'
            // returns null.
            if (vString.StartsWith("4.0."))
            {
                var eikonPath = new EikonPath4X(installMachine, folderName, installPath, cachePath, logPath);
                try
                {
                    // A target folder that IsEmptyOfFiles reports on is rejected, so an existing
                    // install is not overwritten.
                    if (
                        _pathTool.IsEmptyOfFiles(eikonPath.InstallFolder))
                    {
                        return null;
                    }

                    _targetProduct = new Product4X(eikonPath, false);
                    _targetProduct.SetVersion(vString);
                }
                catch (Exception)
                {
                    return null;
                }

                // If we're upgrading/updating an existing product, copy over the product's state
                // that could have setup in your personal admin utility
                if (_currentProduct != null)
                {
                    _targetProduct.ProductInfo.CitrixMode = _currentProduct.ProductInfo.CitrixMode;
                    _targetProduct.ProductInfo.UpdateService = _currentProduct.ProductInfo.UpdateService;
                    _targetProduct.ProductInfo.PublicApi = _currentProduct.ProductInfo.PublicApi;
                }

                // Only the Target member of _installInfo changes here; Current and Backup keep
                // what the getters last stored.
                _installInfo.Target = _targetProduct.Info;
                _installInfo.EikonRootXml = _eikonRootXml;
                _installInfo.UpdateHistoryXml = _updateHistoryXml;

                return _targetProduct;
            }

            return null;
        }

        /// <summary>
        /// Gets the pending version of product.
        /// </summary>
        /// <returns>
        /// Pending product.
        /// </returns>
        public Product GetPendingProduct()
        {
            if (!_isUpdating)
            {
                return _pendingProduct;
            }

            // The current product is refreshed first, because the pending install type and paths
            // derive from it; no current product means no pending one.
            GetCurrentProduct();
            if (_currentProduct == null)
            {
                return null;
            }

            // try getting a specific pending update.  this only works for Eikon 4.X installs atm
            if (_eikonRootXml != null)
            {
                // PreparedVersion supplies the version text and the folder name for the pending
                // paths, e.g. Text '4.0.42000' with Folder 'Z'.
                if (_eikonRootXml.PreparedVersion == null)
                {
                    return null;
                }

                if (string.IsNullOrWhiteSpace(_eikonRootXml.PreparedVersion.Text))
                {
                    return null;
                }

                string vString = _eikonRootXml.PreparedVersion.Text.Trim();

                // Per-machine mode follows the current product's InstallType, compared with
                // 'MACHINE' ignoring case.
                bool eikonInstallMachine = _currentProduct.Info.InstallType.Equals("MACHINE", StringComparison.OrdinalIgnoreCase);
                if (vString.StartsWith("4.0."))
                {
                    // we're using the same type of install as the current product and we share the eikon data, install, local caches     
                    var eikonPath = new EikonPath4X(eikonInstallMachine, _eikonRootXml.PreparedVersion.Folder,
                                                   _currentPaths.InstallRootFolder, _currentPaths.CacheFolder,
                                                   _currentPaths.LogsFolder);
                    try
                    {
                        // The pending product is built only when IsEmptyOfFiles returns false for
                        // its install folder; otherwise null is returned.
                        if (_pathTool.IsEmptyOfFiles(eikonPath.InstallFolder))
                        {
                            return null;
                        }

                        _pendingProduct = new Product4X(eikonPath, false);
                        _pendingProduct.SetVersion(vString);
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }

                if (_pendingProduct == null)
                {
                    return null;
                }

                // The pending product inherits the current product's CitrixMode, UpdateService and
                // PublicApi, and its info goes into _installInfo.Target, the same member
                // CreateProduct fills.
                _pendingProduct.ProductInfo.CitrixMode = _currentProduct.ProductInfo.CitrixMode;
                _pendingProduct.ProductInfo.UpdateService = _currentProduct.ProductInfo.UpdateService;
                _pendingProduct.ProductInfo.PublicApi = _currentProduct.ProductInfo.PublicApi;

                _installInfo.Target = _pendingProduct.Info;
                _installInfo.EikonRootXml = _eikonRootXml;
                _installInfo.UpdateHistoryXml = _updateHistoryXml;

            }

            return _pendingProduct;
        }

        /// <summary>
        /// Without a 4.x current product, the folder is computed for a default 'X' slot with empty
        /// roots, per-machine only when the process is elevated; otherwise the current product's
        /// own ToInstallFolder is returned.
        /// </summary>
        public string GetToInstallFolder()
        {
            var currentProduct4X = GetCurrentProduct() as Product4X;
            if (currentProduct4X == null)
            {
                return new EikonPath4X(_systemTool.IsAdministrator(), "X", "", "", "").ToInstallFolder;
            }

            return currentProduct4X.Info.Paths.ToInstallFolder;
        }

        public Product GetToBeInstalledProduct()
        {
            return _toBeInstalledProduct;
        }

        /// <summary>
        /// Finds a product id and an Excel target from one of three sources, then builds a fresh
        /// target through CreateTargetProduct and stores it as both _targetProduct and
        /// _toBeInstalledProduct. An existing workflow file is read first; otherwise the _product
        /// and _excelTarget parameters are used. If neither identifies a product, the installed 4.x
        /// product's Eikon.xml supplies the values. When no source yields anything, the method
        /// returns without changing either field.
        /// </summary>
        public void CreateToBeInstalledProduct(string pathToInstallWorkflow ="")
        {
            using (new BlocLog(string.Format("ProductManager.CreateToBeInstalledProduct({0})", pathToInstallWorkflow)))
            {
            // MSI derived values
            var calledByMSI = _parameters.GetValue("_calledByMSI") == "1";
            string excelTarget = string.Empty, productId = string.Empty, productName = string.Empty;
            bool isProduct = false;

            if (_fileTool.Exists(pathToInstallWorkflow))
            {
                var installWorkflow = InstallWorkflow.Get(pathToInstallWorkflow);
                // An unreadable workflow stops here, without falling back to the parameters or the
                // current product.
                if (installWorkflow ==null) {
                    return;
                }
                
                // When _calledByMSI is '1', the workflow's own ExcelTarget, ProductId and
                // PackageType are used; isProduct is set only for a PackageType of exactly
                // 'Product'.
                if(calledByMSI)
                {
                    // we're leveraging the input parameters to set our configurables
                    excelTarget = installWorkflow.ExcelTarget.ToLower();
                    productId = installWorkflow.ProductId;
                    isProduct = installWorkflow.PackageType == "Product";
                }
                else 
                {
                    // Otherwise the first RunTask whose file name contains 'Core' decides: a name
                    // also containing 'Excel' gives id '2', any other gives '1', and the Excel
                    // target comes from the _excelTarget parameter. Without such a task isProduct
                    // stays false.
                    var coreTask = installWorkflow.Tasks.FirstOrDefault(item => item is RunTask && ((RunTask)item).Filename.Contains("Core"));
                    var runCoreTask = coreTask as RunTask;
                    if (runCoreTask != null)
                    {
                        productId = runCoreTask.Filename.Contains("Excel") ? "2" : "1";
                        excelTarget = ObjectProvider.GetInstance<IParameters>().GetValue("_excelTarget");
                        isProduct = true;
                    }
                }

            }
            else
            {
                // Parameter route: _product 'eikon64' upper-cases to 'EIKON64', its trailing '64'
                // is cut to 'EIKON' and gives id '1'; 'EEWM32' gives '2'. Any other name clears
                // isProduct.
                string productBuild32or64 = _parameters.GetValue("_product").ToUpper().Trim();
                string excelTargetParam = _parameters.GetValue("_excelTarget").ToLower().Trim();
                if (!string.IsNullOrWhiteSpace(productBuild32or64))
                {
                    if (productBuild32or64.EndsWith("32") || productBuild32or64.EndsWith("64"))
                    {
                        productBuild32or64 = productBuild32or64.Substring(0, productBuild32or64.Length - 2);
                    }
                    isProduct = true;
                    switch (productBuild32or64)
                    {
                        case "EIKON":
                            productId = "1";
                            break;
                        case "EEWM":
                            productId = "2";
                            break;
                        default:
                            // Probably AddOn Installation
                            isProduct = false;
                            break;
                    }

                    // An explicit _excelTarget wins. Otherwise an Office bitness of '32' maps to
                    // 'x86', and any other answer, empty included, maps to 'x64'.
                    if (!string.IsNullOrWhiteSpace(excelTargetParam))
                    {
                        excelTarget = excelTargetParam;
                    }
                    else
                    {
                        string officeBit = _systemTool.GetOfficeBit(false);
                        excelTarget = officeBit == "32" ? "x86" : "x64";
                    }
                }
            }

            // When the inputs do not name a product, the installed 4.x product's id and Excel
            // target are reused; with no such product nothing is created.
            if (!isProduct)
            {
                // Retrieve from existing install if missing
                var currentProduct4X = GetCurrentProduct() as Product4X;
                if (currentProduct4X == null)
                {
                    return;
                }
                else
                {
                    productId = currentProduct4X.EikonXml.ProductId;
                    excelTarget = currentProduct4X.EikonXml.ExcelTarget;
                }
            }

            // productName is empty on every route, so the target's in-memory Eikon.xml always has
            // an empty Name.
            _targetProduct = CreateTargetProduct(productId, productName, excelTarget);
            _toBeInstalledProduct = _targetProduct;

            }
        }

        /// <summary>
        /// Picks the rollback version from InstalledVersions. Normally it needs exactly two entries
        /// and returns the trimmed second one: '4.0.42000,4.0.41000' gives '4.0.41000'. After a
        /// recovery the count check is skipped, and the version is the second entry when the switch
        /// completed, otherwise the untrimmed CurrentVersion. version is empty whenever false is
        /// returned.
        /// </summary>
        public bool SelectRollBackVersion(out string version)
        {
            using (new BlocLog("ProductManager.SelectRollBackVersion"))
            {
            version = string.Empty;

            if (_eikonRootXml == null || _eikonRootXml.InstalledVersions == null)
            {
                _logger.Trace("EikonRoot.xml cannot be loaded or InstalledVersions node is missing.");
                return false;
            }

            var versions = _eikonRootXml.InstalledVersions.Split(new[] { ',' });
            if (versions.Length != 2 && _installInfo.IsRecovered == false)
            {
                _logger.Trace("There is no backup version.");
                return false;
            }

            if (_installInfo.IsRecovered)
            {
                version = _installInfo.IsSwitchCompleted ? versions[1].Trim() : _eikonRootXml.CurrentVersion;
            }
            else
            {
                version = versions[1].Trim();                
            }

            _logger.Trace("Rollback to version {0}", version);

            return true;

            }
        }

        /// <summary>
        /// Builds a TargetProduct4X for folder 'X' with empty roots, per-machine only when
        /// elevated, and attaches an in-memory EikonXml holding just the id, Excel target and name.
        /// Nothing is written to disk.
        /// </summary>
        private Product CreateTargetProduct(string productIdToInstall, string productNameToInstall, string excelTargetToInstall)
        {
            var eikonPath = new EikonPath4X(_systemTool.IsAdministrator(), "X", "", "", "");
            var targetProduct4X = new TargetProduct4X(eikonPath, false);
            var eikonXml = new EikonXml ()
                               {
                                   ProductId = productIdToInstall,
                                   ExcelTarget = excelTargetToInstall,
                                   Name = productNameToInstall
                               };
                
            targetProduct4X.SetEikonXml(eikonXml);
            return targetProduct4X;
        }

        /// <summary>
        /// Fills the Core and AddOn only with the given strings, registration folder and the install folder.
        /// </summary>
        /// <param name="target">The target product.</param>
        /// <param name="current">The current product.</param>
        /// <param name="rollback">True if the rollback process is underway.</param>
        /// <returns>true if the products are prepared.</returns>
        public bool PrepareProduct(Product target, Product current = null, bool rollback = false)
        {
            // Both products are required and must be different objects; otherwise false is
            // returned before anything is reset.
            if (current == null || target == null)
            {
                return false;
            }

            if (ReferenceEquals(current, target))
            {
                return false;
            }

            // reset to unused in case the current object has been set
            current.ResetCore();
            current.ResetAddons();
            target.ResetCore();
            target.ResetAddons();

            // we must have Eikon4 installed and update Eikon4 (back compat)
            if (target is Product4X && current is Product4X)
            {             
                // Components are prepared only when both products are Product4X; any other pairing
                // is reset and returns true with nothing prepared. A current core with no string
                // id returns false after the reset.
                if (current.CoreComponent.StringId == null)
                {
                    return false;
                }
                
                // Add-ons are considered only when both cores share a string id, compared ignoring
                // case; a null target core id counts as different.
                bool sameCoreFound = current.CoreComponent.StringId.Equals(target.CoreComponent.StringId, StringComparison.OrdinalIgnoreCase);

                // On rollback only the current core is prepared. Otherwise, with the same core,
                // each current add-on whose id also appears among the target add-ons is prepared
                // by prefix on both sides, followed by the target core. With different cores only
                // the current core is prepared.
                if (!rollback)
                {
                    if (sameCoreFound)
                    {
                        // List all add-ons for current product that require to be replaced
                        IEnumerable<InstallComponent> targetAddons = target.AddOnComponents;
                        var buildAddonList =
                            current.AddOnComponents.Where(
                                existing =>
                                targetAddons.Any(
                                    replacement =>
                                    replacement.StringId != null &&
                                    replacement.StringId.Equals(existing.StringId, StringComparison.OrdinalIgnoreCase)));
                        foreach (var addon in buildAddonList)
                        {
                            string existingAddonStringId = addon.StringId;
                            string prefix;
                            string version;
                            // An add-on id that does not split into prefix and version is skipped
                            // instead of failing the whole preparation.
                            if (string.IsNullOrEmpty(existingAddonStringId)
                                || !SplitStringId(existingAddonStringId, out prefix, out version))
                            {
                                continue;
                            }

                            current.PrepareAddOn(prefix);
                            target.PrepareAddOn(prefix);
                        }

                        target.PrepareCore();
                    }
                }
                current.PrepareCore();
            }

            return true;
        }

        /// <summary>
        /// Updates the history.
        /// </summary>
        /// <param name="target">The target product.</param>
        /// <param name="current">The current product.</param>
        /// <param name="backup">The backup product.</param>
        /// <returns>true if history is updated.</returns>
        public bool UpdateHistory(Product target, Product current = null, Product backup = null)
        {
            // Merges in this order: entries already held in _updateHistoryXml, then the current
            // product's, the target's, then the backup's; backup is left out when it is the target
            // object. Worked example: 3 existing, 2 current, 1 target and 2 backup entries give 8
            // slots, 0–2 existing, 3–4 current, 5 target and 6–7 backup. Array.Resize creates the
            // array when the existing list is null.
            UpdateNode[] tempNodeArray = _updateHistoryXml.Updates;
            int ignoreOffset = tempNodeArray != null ? tempNodeArray.Length : 0;

            // target and its Updates array must be non-null; current and backup may be null.
            int newSize = ignoreOffset + target.UpdateHistoryXml.Updates.Length;
            newSize = current != null ? newSize + current.UpdateHistoryXml.Updates.Length : newSize;
            if (!ReferenceEquals(target, backup))
            {
                newSize = backup != null ? newSize + backup.UpdateHistoryXml.Updates.Length : newSize;
            }

            Array.Resize(ref tempNodeArray, newSize);

            int j = ignoreOffset;

            if (current != null)
            {
                // Fill index from existing Update History from current product
                for (int i = 0; i < current.UpdateHistoryXml.Updates.Length; i++)
                {
                    tempNodeArray[j + i] = current.UpdateHistoryXml.Updates[i];
                }              
                j += current.UpdateHistoryXml.Updates.Length;
            }
            
            for (int i = 0; i < target.UpdateHistoryXml.Updates.Length; i++)
            {
                tempNodeArray[j + i] = target.UpdateHistoryXml.Updates[i];
            }

            // Update the count index
            j += target.UpdateHistoryXml.Updates.Length;

            if (!ReferenceEquals(target, backup) && backup != null)
            {
                for (int i = 0; i < backup.UpdateHistoryXml.Updates.Length; i++)
                {
                    tempNodeArray[j + i] = backup.UpdateHistoryXml.Updates[i];
                }
            }

            // The shared history is replaced in memory before the save, so it keeps the merged
            // list even if the save fails. It is written to the target product's history file.
            _updateHistoryXml.Updates = tempNodeArray;

            // We update the history file on the resulting product
            return _xmlSerializer.Save(target.Info.Paths.UpdatesHistoryXmlFile, _updateHistoryXml);
        }

        /// <summary>
        /// Updates the products version information.
        /// </summary>
        public void UpdateProducts()
        {
            using (new BlocLog(string.Format("ProductManager.UpdateProducts")))
            {
            // Opens the window in which the getters rebuild instead of returning cached values; it
            // is closed again at the end of this method.
            _isUpdating = true;

            // A failed load is replaced by empty objects, so later code sees a non-null root XML
            // and history even when nothing is installed.
            if (!GetProductDefinitions())
            {
                _eikonRootXml = new EikonRootXml();
                _updateHistoryXml = new UpdateHistoryXml();
            }

            // Runs after a failed load as well; when there is no current product, or only a 3.x
            // one, the installing paths come from parameters.
            RefreshInstallInfo();

            _isUpdating = false;
            }
        }

        /// <summary>
        /// Gets the install information.
        /// </summary>
        /// <returns> Install information </returns>
        public IInstallInfo GetInstallInfo()
        {
            return _installInfo;
        }

        public string GetAvailableSxsName(string installPath)
        {
            // A blank install path skips the folder checks and returns 'X'.
            if (string.IsNullOrWhiteSpace(installPath))
            {
                // fallback to default
                return SxsInstallName.X.ToString();
            }

            var sxsInstallFolderName0 = string.Empty;
            var sxsInstallFolderName1 = string.Empty;

            // Refreshes the backup and current products, whose folder names are excluded from the
            // candidates.
            GetBackupProduct();
            GetCurrentProduct();

            // Ordering X, Y, Z assorted by name 
            foreach (
                var name in
                    Enum.GetNames(typeof(SxsInstallName)).Where(
                        name =>
                        (_currentProduct == null || _currentProduct.Info.InstallName != name)
                        && (_backupProduct == null || _backupProduct.Info.InstallName != name)))
            {
                // Candidates come in X, Y, Z order. The first whose install folder and data folder
                // are both free is returned, and the first candidate seen is kept as a fallback.
                // With current X and backup Y only Z remains, and it is returned even when
                // occupied; with current X, backup Z and an occupied Y, the result is Y. Three
                // names with at most two excluded means a candidate always remains, so the result
                // is never empty here.
                if (IsAvailableForPrepare(installPath, name))
                {
                    sxsInstallFolderName0 = name;
                    break;
                }

                if (string.IsNullOrEmpty(sxsInstallFolderName1))
                {
                    sxsInstallFolderName1 = name;
                }
            }
            // When all are used then return the first one out of order, else the first available
            if (string.IsNullOrEmpty(sxsInstallFolderName0))
            {
                return sxsInstallFolderName1;
            }
            return sxsInstallFolderName0;
        }

        /// <summary>
        /// Enum.GetNames lists these in value order, X, Y, Z, which is the preference order used by
        /// GetAvailableSxsName.
        /// </summary>
        internal enum SxsInstallName
        {
            X,
            Y,
            Z
        }

        /// <summary>
        /// Determines whether this instance is pending installation.
        /// </summary>
        /// <returns>
        /// true if pending.
        /// </returns>
        public bool IsPendingInstallation ()
        {
            // True only when the _execute operation contains 'INSTALL' as a substring and the
            // workflow path ends with PendingInstallWorkflow.xml or PendingUpdates.xml; both
            // checks are case-sensitive.
            var operation = _parameters.GetValue ("_execute");
            var pendingUpdateFullPath = InstallWorkflow.GetPathFromParameter();
            if (operation.Contains("INSTALL"))
            {
                if (pendingUpdateFullPath.EndsWith("PendingInstallWorkflow.xml") || pendingUpdateFullPath.EndsWith("PendingUpdates.xml"))
                {
                    _logger.Information("IsPendingInstallation() return true");
                    return true;
                }
            }
            _logger.Information("IsPendingInstallation() return false");
            return false;
        }

        /// <summary>
        /// Determines whether a product is installed.
        /// </summary>
        /// <returns>
        /// true if installed.
        /// </returns>
        public bool IsProductInstalled()
        {
            // Uses the cached current product outside UpdateProducts, so an install made since the
            // last refresh is not detected.
            var productIntalled = GetCurrentProduct();
            return productIntalled != null;
        }

        /// <summary>
        /// Gets the pending update XML path.
        /// </summary>
        /// <returns>Path</returns>
        public string GetPendingUpdateXmlPath ()
        {
            // PendingUpdates.xml sits directly in the current product's data root, the same file
            // RemovePendingUpdatesBecauseOf moves aside. Returns an empty string when nothing is
            // installed.
            var against = GetCurrentProduct();
            if (against != null)
            {
                return ObjectProvider.GetInstance<IPath>().Combine(new[] {against.Info.Paths.EikonDataRootFolder, "PendingUpdates.xml"});
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the current install folder.
        /// </summary>
        /// <returns>
        /// Install folder path.
        /// </returns>
        public string GetCurrentInstallFolder()
        {
            var product = GetCurrentProduct();
            if (product !=null)
            {
                return product.ProductInfo.Paths.InstallFolder;
            }
            return string.Empty;
        }


        /// <summary>
        /// Gets the install folder by using legacy code or new code which is not activated yet OR /EikonDM/TargetEikonFolderPath value.
        /// </summary>
        /// <returns>
        /// Install folder path.
        /// </returns>
        public string GetInstallFolder()
        {
            // The NewEikonDmCode flag is read on every call and selects either the package
            // installer's path info or the ComputeInstallFolder result.
            if (NewEikonDmCode.ShouldBeActivatedForInstallation)
            {
                return GetInstallFolderByUsingNewCode();
            }
            return EikonDM.Instance.ComputeInstallFolder();
        }

        private string GetInstallFolderByUsingNewCode()
        {
            return ObjectProvider.GetInstance<QUADARIO.EikonDM.Controller.PackageInstaller.IPackageInstallationInfo>().Path.InstallFolder;
        }

        /// <summary>
        /// Gets the property of display mode
        /// </summary>
        /// <returns>
        /// Display mode
        /// </returns>
        public string GetDisplayMode()
        {
            return "install";
        }

        /// <summary>
        /// StringID does the parsing. Both prefix and version must be non-blank; otherwise both
        /// outputs are empty and false is returned. PrepareProduct uses the prefix to prepare
        /// add-ons, and GetExistingAddOnStringID compares prefixes.
        /// </summary>
        public bool SplitStringId(string stringId, out string name, out string version)
        {
            var returnValue = new StringID(stringId);

            if (string.IsNullOrWhiteSpace(returnValue.Prefix) || string.IsNullOrWhiteSpace(returnValue.Version))
            {
                name = string.Empty;
                version = string.Empty;
                return false;
            }

            name = returnValue.Prefix;
            version = returnValue.Version;
            return true;
        }

        /// <summary>
        /// Gets the below eikon 4 user install location.
        /// </summary>
        /// <returns>
        /// Return an enumerator of TRD xml paths.
        /// </returns>
        public IEnumerable<string> GetBelowEikon4PerUserInstallLocation(bool includeCurrentUser)
        {
            // Passing '3' selects the TRD_*.xml search in GetPerUserInstallLocations instead of
            // the EikonRoot.xml search.
            return GetPerUserInstallLocations("3", includeCurrentUser);
        }

        /// <summary>
        /// Gets the Eikon per user install location.
        /// </summary>
        /// <returns>
        /// Return an enumerator.
        /// </returns>
        public IEnumerable<string> GetPerUserInstallLocation(bool includeCurrentUser)
        {
            return GetPerUserInstallLocations("4", includeCurrentUser);
        }

        /// <summary>
        /// Determines whether current product's files are corrupted
        /// </summary>
        /// <returns>
        /// true if there at least 1 file corrupted.
        /// </returns>
        public bool IsCurrentProductChecksumValid()
        {
            return false;
        }


        /// <summary>
        /// Gets the target setup folder path.
        /// </summary>
        public string GetTargetSetupFolderPath()
        {
            using (new BlocLog("ProductManager.GetTargetSetupFolderPath"))
            {
                try
                {
                    // Preference order: the pending product's setup folder unless the install was
                    // recovered, then for a ROLLBACK operation the backup's setup folder when it
                    // is 4.x, and finally the IEikonDM setup cache folder. Any exception gives an
                    // empty string. As a side effect _pendingProduct and _backupProduct are
                    // reassigned.
                    _pendingProduct = GetPendingProduct();
                    if (_pendingProduct != null && (_installInfo.IsRecovered == false))
                    {
                        return _pendingProduct.Info.Paths.SetupFolder;
                    }
                    else
                    {
                        string operation = _parameters.GetValue("_execute");
                        if (string.Equals(operation, "ROLLBACK", StringComparison.OrdinalIgnoreCase))
                        {
                            // It means this is Rollback process. turn back to the backup setup cache folder.
                            _backupProduct = GetBackupProduct();
                            if (_backupProduct is Product4X)
                            {
                                return _backupProduct.Info.Paths.SetupFolder;
                            }
                        }

                        // It means this is the primary installation.
                        var setupCachePath = ObjectProvider.GetInstance<IEikonDM>().SetupCacheFolder;
                        return setupCachePath;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Trace("Unknown exception {0}", ex.Message);
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Uses the cached current product. With none installed, elevation decides. A 3.x per-user
        /// install counts as per-machine when the process is elevated. Otherwise only an
        /// InstallType of exactly 'MACHINE', compared case-sensitively, is per-machine.
        /// </summary>
        public bool IsPerMachineInstallType()
        {
            if (_currentProduct == null)
            {
                return _systemTool.IsAdministrator();
            }
            else
            {
                if ((_currentProduct is Product3X) && (_currentProduct.Info.InstallType == "USER") &&
                    _systemTool.IsAdministrator())
                {
                    return true;
                }
                else
                {
                    return _currentProduct.Info.InstallType == "MACHINE";
                }
            }
        }

        /// <summary>
        /// Writes a new Eikon.xml for the target paths from three inputs: the DESKTOP component of
        /// the first *PropertiesDefault.xml in the target setup folder, any existing Eikon.xml in
        /// the target bin folder, and the parameters. A missing input or an exception returns
        /// false; otherwise the save result is returned.
        /// </summary>
        public bool UpdateEikonXml()
        {
            using (new BlocLog("ProductManager.UpdateEikonXml"))
            {
            try
            {
                string setupFolder = GetTargetSetupFolderPath();
                string propertiesPath = _fileTool.SearchFileByPattern(setupFolder, "*PropertiesDefault.xml", false).FirstOrDefault();
                InstallPropertiesXml properties;
                if (!_fileTool.Exists(propertiesPath) || !_xmlSerializer.TryLoad(propertiesPath, out properties))
                {
                    _logger.Trace("Unable to load {0} or file is missing.", "EikonInstallPropertiesDefault.xml");
                    return false;
                }
                // The DESKTOP component is matched ignoring case; it supplies the product name
                // when no earlier name exists, and the versions, product code and Excel target.
                InstallPropertiesComponent desktopData = properties.Components.FirstOrDefault(comp => string.Compare(comp.ComponentName, "DESKTOP", StringComparison.OrdinalIgnoreCase) == 0);

                if (desktopData == null)
                {
                    _logger.Trace("Unable to get desktop component from {0}", "EikonInstallPropertiesDefault.xml");
                    return false;
                }

                EikonPath targetPaths = GetTargetEikonPath();
                if (targetPaths == null)
                {
                    _logger.Trace("Unable to get installing paths");
                    return false;
                }

                var product = string.Empty;
                var dmMigVersion = string.Empty;
                var availableAddOns = new List<EikonAddOnNode>();

                var eikonXmlFile = _pathTool.Combine(targetPaths.BinFolder, "Eikon.xml");

                // An existing Eikon.xml carries its name, product id and add-on list into the
                // rewrite. Without it the add-on list stays empty and the product id defaults to
                // '1'.
                if (_fileTool.Exists(eikonXmlFile))
                {
                    EikonXml eikonXml;
                    if (_xmlSerializer.TryLoad(eikonXmlFile, out eikonXml))
                    {
                        if (eikonXml != null)
                        {
                            product = eikonXml.Name;
                            dmMigVersion = eikonXml.ProductId;
                            availableAddOns = eikonXml.Version.AddOns;
                        }
                    }
                }

                // Name becomes a fixed literal when the old file had a name, otherwise the
                // properties' ProductName. All folder fields come from targetPaths, with
                // ProgramFolder repeating BinFolder.
                var eikonXml4X = new EikonXml
                {
                    Name = (!string.IsNullOrEmpty(product) ? "Fabrikam Eikon" : desktopData.ProductName.Text),
                    ProductId = (!string.IsNullOrEmpty(dmMigVersion) ? dmMigVersion : "1"),
                    FriendlyVersionName = desktopData.FriendlyVersionName.Text,
                    FolderName = "Eikon",
                    UserFolderName = "Eikon User",
                    InstallFolder = targetPaths.InstallFolder,
                    BinFolder = targetPaths.BinFolder,
                    BinFolderX64 = targetPaths.Bin64Folder,
                    ProgramFolder = targetPaths.BinFolder,
                    ConfigFolder = targetPaths.ConfigFolder,
                    ConfigMachineFolder = targetPaths.ConfigMachineFolder,
                    SetupCacheFolder = targetPaths.SetupFolder,
                    LogFolder =  targetPaths.LogsFolder,
                    AppTempFolder = targetPaths.CacheFolder,
                    EikonRootXmlLocation = targetPaths.EikonRootXmlFile,
                    UpdatesHistoryXmlLocation = targetPaths.UpdatesHistoryXmlFile,
                    ExcelTarget = desktopData.ExcelTarget.Text,
                    MsiProductCode = desktopData.ProductCode.Text,
                    MsiProductVersion = desktopData.ProductVersion.Text,
                    Version = new EikonVersionNode
                    {
                        Desktop = desktopData.StringID.Text,
                        AddOns = availableAddOns,
                    },
                    InstallType = IsPerMachineInstallType() ? "MACHINE" : "USER",
                    CitrixMode = _parameters.GetValue("_setCitrixMode"),
                    Features = new[]
                            {
                                new EikonFeatureNode
                                    {
                                        // UpdateService takes INSTALL_RUSS_SERVICE only when the
                                        // process is elevated, and PublicAPI takes
                                        // INSTALL_3RDPARTIES_API only when elevated and the public
                                        // API is supported; otherwise each is written as 'false'.
                                        Name = "UpdateService",
                                        Value = (_systemTool.IsAdministrator() ? _parameters.GetValue("INSTALL_RUSS_SERVICE") : "false"),
                                    },
                                new EikonFeatureNode
                                    {
                                        Name = "PublicAPI",
                                        Value = (_systemTool.IsAdministrator() && IsPublicApiSupported() ? _parameters.GetValue("INSTALL_3RDPARTIES_API") : "false"),
                                    },
                            },
                    StartLink = ObjectProvider.GetInstance<IShortcutTool>().GetStartLink(),
                };
                return _xmlSerializer.Save(targetPaths.EikonXmlFile, eikonXml4X);
            }
            catch (Exception ex)
            {
                _logger.Error("Unknown exception : {0}", ex.Message);
                return false;
            }
            }
        }

        public string GetExistingAddOnStringID(string addonStringId)
        {
            using (new BlocLog(string.Format("ProductManager.GetExistingAddOnStringID")))
            {
            try
            {
                // Searches the cached current product's add-ons for one whose prefix matches that
                // of addonStringId, ignoring case, and returns its full text; the registry
                // comparisons use this to find the installed add-on's setup subfolder. Returns an
                // empty string when nothing is installed, no add-on list exists, no prefix
                // matches, or an exception occurs.
                if (_currentProduct == null || string.IsNullOrEmpty(addonStringId))
                {
                    return string.Empty;
                }
                EikonXml productXml = _currentProduct.EikonXml;
                if (productXml.Version == null || productXml.Version.AddOns == null)
                {
                    return string.Empty;
                }
                string preifx;
                string version;
                // The split results are not checked: an id that fails to split has an empty
                // prefix, and that matches only add-ons whose own split also failed.
                SplitStringId(addonStringId, out preifx, out version);
                foreach (var addon in productXml.Version.AddOns)
                {
                    string addonPrefix;
                    string addonVersion;
                    SplitStringId(addon.Text, out addonPrefix, out addonVersion);
                    if (string.Compare(preifx, addonPrefix, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        _logger.Trace("Found add-on {0}", addon.Text);
                        return addon.Text;
                    }
                }
                _logger.Trace("There is no existing add-on for {0}", addonStringId);
                return string.Empty;
            }
            catch (Exception ex)
            {
                _logger.Trace(ex.Message);
                return string.Empty;
            }
            }
        }

        public EikonPath GetTargetEikonPath()
        {
            using (new BlocLog("ProductManager.GetTargetEikonPath"))
            {
            try
            {
                // Same preference as GetTargetSetupFolderPath, except that a pending product is
                // used even after a recovery. The last resort rebuilds
                // _installInfo.InstallingPaths from IEikonDM values and returns them; if the
                // rebuild fails, they keep the value RefreshInstallInfo set.
                _pendingProduct = GetPendingProduct();
                if (_pendingProduct != null)
                {
                    return _pendingProduct.Info.Paths;
                }
                else
                {
                    string operation = _parameters.GetValue("_execute");
                    if (string.Equals(operation, "ROLLBACK", StringComparison.OrdinalIgnoreCase))
                    {
                        // It means this is Rollback process. turn back to the backup setup cache folder.
                        _backupProduct = GetBackupProduct();
                        if (_backupProduct is Product4X)
                        {
                            return _backupProduct.Info.Paths;
                        }
                    }

                    RebuildInstallingPathsFromOldEikonDm();
                    return GetInstallInfo().InstallingPaths;
                }
            }
            catch (Exception ex)
            {
                _logger.Trace("Unknown exception {0}", ex.Message);
                return null;
            }
            }
        }

        /// <summary>
        /// Gets the target version from installer.
        /// </summary>
        public string GetTargetVersion()
        {
            using (new BlocLog("ProductManager.GetTargetVersion"))
            {
            try
            {
                // Preference order: the pending version, then for ROLLBACK the backup version,
                // then the Target info from CreateProduct or GetPendingProduct when no current
                // product is cached, and finally IEikonDM.TargetVersion. Exceptions give an empty
                // string, which GetTargetUseMsi treats as no MSI.
                string operation = _parameters.GetValue("_execute");

                _pendingProduct = GetPendingProduct();
                if (_pendingProduct != null)
                {
                    return _pendingProduct.Info.Version;
                }

                if (string.Equals(operation, "ROLLBACK", StringComparison.OrdinalIgnoreCase))
                {
                    _backupProduct = GetBackupProduct();
                    if (_backupProduct != null)
                    {
                        return _backupProduct.Info.Version;
                    }
                }

                if (_currentProduct == null && _installInfo.Target != null)
                {
                    return _installInfo.Target.Version;
                }

                return ObjectProvider.GetInstance<IEikonDM>().TargetVersion;
            }
            catch (Exception)
            {
                return string.Empty;
            }
            }
        }

        public bool GetTargetUseMsi()
        {
            // An empty target version gives false; otherwise the version threshold in
            // GetUseMsiFromVersion decides.
            var targetVersion = this.GetTargetVersion();

            if (!string.IsNullOrEmpty(targetVersion))
            {
                _logger.Trace("Get TargetVersion value = " + targetVersion);
                return GetUseMsiFromVersion(targetVersion);
            }

            _logger.Trace("Get UseMSI is 0.");
            return false;
        }

        public CurrentUseMsiValue GetCurrentUseMsi()
        {
            // The fallback comes from the _useMSI variable default. It is returned for a current
            // product whose major version is '8', and when an exception is thrown.
            var defaultValue = GetDefaultUseMsi() ? CurrentUseMsiValue.UseMsi : CurrentUseMsiValue.NoMsi;
            try
            {
                // MSI 9 versions does not contains the UseMSI node in EikonRoot.xml.
                if (_currentProduct != null && _currentProduct.ProductInfo.Major == "8")
                {
                    return defaultValue;
                }

                string currentUseMsiString;
                // GetUseMsiFromEikonRoot only reports '1' (no Folders in the root XML) or '0'.
                // When it cannot answer, for example with no current product, the result is Error
                // rather than the default.
                if (GetUseMsiFromEikonRoot(out currentUseMsiString, _currentProduct) && !string.IsNullOrEmpty(currentUseMsiString))
                {
                    switch (currentUseMsiString)
                    {
                        case "1":
                            return CurrentUseMsiValue.UseMsi;
                        case "0":
                            return CurrentUseMsiValue.NoMsi;
                        default:
                            return CurrentUseMsiValue.UseMsi;
                    }
                }
                return CurrentUseMsiValue.Error;
            }
            catch (Exception)
            {
                _logger.Trace("Cannot get UseMSI from EikonRoot.xml. Use the default value {0}", defaultValue);
                return defaultValue;
            }
        }

        public bool CheckServicePrivilegeAndRegistryChanges(string targetSetupFolder, string stringID = "")
        {
            using (new BlocLog("ProductManager.CheckServicePrivilegeAndRegistryChanges"))
            {
            try
            {
                // Returns false in only two cases: the service account lacks the privilege while
                // the current or target product uses MSI, or it lacks the privilege and the
                // per-machine reg files differ. Every other path, exceptions included, returns
                // true. Per-user installs return true first.
                UpdateRegistryValue installationMethod = GetInstallInfo().UpdateRegistryValue;

                if (IsPerMachineInstallType() == false)
                {
                    // If installation type is Per User, there is no need to check service account privilege and RegisterValue 
                    _logger.Trace("Per User installation type does not require service privilege.");
                    _logger.Trace("UpdateRegistryValue = {0}", installationMethod);
                    return true;
                }

                string operation = _parameters.GetValue("_execute");
                string calledByAutoUpdate = _parameters.GetValue("_calledByCheckUpdate");
                // _calledByCheckUpdate marks an automatic upgrade; only that or a ROLLBACK
                // operation goes on to the privilege check.
                if (calledByAutoUpdate.GetNotLocalizedBooleanValue("false", "true") == "false" && !string.Equals(operation, "ROLLBACK", StringComparison.OrdinalIgnoreCase))
                {
                    _logger.Trace("This is not automatic upgrade or rollback command.");
                    _logger.Trace("UpdateRegistryValue = {0}", installationMethod);
                    return true;
                }

                var hasPrivilege = ObjectProvider.GetInstance<IUpdateService>().IsEikonUpdateServiceLogOnHasPrivilege();

                // With MSI on either side the privilege alone decides, and the registry comparison
                // is skipped.
                if (GetCurrentUseMsi() != CurrentUseMsiValue.NoMsi || GetTargetUseMsi())
                {
                    // Current or target uses MSI, just check privilege.
                    _logger.Trace("UpdateRegistryValue = {0}", installationMethod);
                    return hasPrivilege;
                }

                if (hasPrivilege)
                {
                    _logger.Trace("UpdateRegistryValue = {0}", installationMethod);
                    return true;
                }

                // Without the privilege the registry files decide. Differing per-machine keys
                // return false. Otherwise the stored value drops to UpdateOnlyHKCU when either the
                // earlier value or this comparison asks for it, and to NoUpdate otherwise: stored
                // UpdateAll with comparison NoUpdate gives NoUpdate, while stored UpdateOnlyHKCU
                // with comparison NoUpdate stays UpdateOnlyHKCU.
                var comparisonValue = CompareRegistryKeys(targetSetupFolder, stringID);
                if (comparisonValue == UpdateRegistryValue.UpdateAll)
                {
                    _logger.Trace("UpdateRegistryValue = UpdateAll");
                    return false;
                }

                if (installationMethod == UpdateRegistryValue.UpdateOnlyHKCU ||
                    comparisonValue == UpdateRegistryValue.UpdateOnlyHKCU)
                {
                    GetInstallInfo().UpdateRegistryValue = UpdateRegistryValue.UpdateOnlyHKCU;
                    _logger.Trace("UpdateRegistryValue = UpdateOnlyHKCU");
                }
                else
                {
                    GetInstallInfo().UpdateRegistryValue = UpdateRegistryValue.NoUpdate;
                    _logger.Trace("UpdateRegistryValue = NoUpdate");
                }
            }
            catch (Exception ex)
            {
                _logger.Warning("Unknown exception : {0}", ex.Message);
            }
            
            return true;
            }
        }

        public bool IsInstallRegkeysAndAddRemoveProgram()
        {
            // Outside the service the answer is true. Under the service, _updateRegistry must
            // parse to UpdateAll and the stored install info must also be UpdateAll. A value
            // Enum.Parse rejects, such as an empty string, lands in the catch and also gives true.
            try
            {
                string runbyService =
                    ObjectProvider.GetInstance<IParameters>().GetValue("_runByService");
                if (runbyService.GetNotLocalizedBooleanValue("false", "true") == "false")
                {
                    // Not called by service
                    return true;
                }

                string updateRegistry =
                    ObjectProvider.GetInstance<IParameters>().GetValue("_updateRegistry");
                var updateRegistryValue = (UpdateRegistryValue)Enum.Parse(typeof(UpdateRegistryValue), updateRegistry);

                if (updateRegistryValue != UpdateRegistryValue.UpdateAll)
                {
                    // UpdateRegistry parameter was set NoUpdate or UpdateOnlyHKCU
                    return false;
                }

                return GetInstallInfo().UpdateRegistryValue == UpdateRegistryValue.UpdateAll;
            }
            catch (Exception)
            {
                return true;
            }
        }

        public void RunSwitchoverTool()
        {
            using (new BlocLog("ProductManager.RunSwitchoverTool"))
            {
            try
            {
                // Runs the switchover tool found under the expanded %APPDATA% folder with its
                // silent argument and blocks until it exits. A missing exe, a failed start or any
                // exception is only logged, and the exit code is logged but not returned.
                var parameter = ObjectProvider.GetInstance<IParameters>();
                var pathTool = ObjectProvider.GetInstance<IPath>();
                var fileTool = ObjectProvider.GetInstance<IFile>();
                string localAppDataFolderPath = "%APPDATA%";
                parameter.Expand(ref localAppDataFolderPath);
                string tools64Path =
                    pathTool.Combine(localAppDataFolderPath, "Minerex Calleria",
                                     "Minerex Calleria Office Switchover Tool",
                                     Filename.SwitchToolExe);
                if (!fileTool.Exists(tools64Path))
                {
                    _logger.Trace("Switchover tool is not found on this user.");
                    return;
                }

                var processObj = ObjectProvider.GetInstance<IProcess>();
                // Setup process start information
                var myProcessStartInfo = processObj.CreateProcessStartInfo();
                myProcessStartInfo.Arguments = "/silent Eikon";
                myProcessStartInfo.FileName = tools64Path;

                var process = processObj.Start(myProcessStartInfo, false);
                if (process == null)
                {
                    _logger.Trace("Count not run Switchover tool.");
                    return;
                }

                process.WaitForExit();

                // Capture exit code from process
                int exitCode = process.ExitCode;

                _logger.Trace("Run Switchover tool with arguments \"{0}\" and exits with return code \"{1}\"", "/silent Eikon", exitCode);
            }
            catch (Exception ex)
            {
                _logger.Trace("Unexpected error while running Switchover tool. ({0})", ex.Message);
            }
            }
        }

        public void RemovePendingUpdatesBecauseOf(int errorCode)
        {
            // Acts only for a 4.x current product. The warnings are logged first.
            // PendingUpdates.xml is then copied to ToBeRemoved.xml in the same data root without
            // overwrite, and deleted; the delete runs even when the file was not found.
            var currentProduct4X= GetCurrentProduct() as Product4X;
            if (currentProduct4X == null)
            {
                return;
            }

            var addonLog = ObjectProvider.GetInstance<ILogger>();
            addonLog.Warning("Administrator privileges are required to customize your installation. Please contact your IT manager.");
            addonLog.Warning("The available update cannot be installed for Fabrikam Eikon (" + currentProduct4X.EikonXml.MsiProductVersion + ") as the Update Agent Service cannot be started. Please ensure that Update Agent as a Windows Service is installed and the Startup type is not disable.");

            var fileTool = ObjectProvider.GetInstance<IFile>();
            var pathTool = ObjectProvider.GetInstance<IPath>();

            string pendingUpdateXmlFile = pathTool.Combine(currentProduct4X.ProductInfo.Paths.EikonDataRootFolder, "PendingUpdates.xml");
            if (fileTool.Exists(pendingUpdateXmlFile))
            {
                fileTool.Copy(pendingUpdateXmlFile, pathTool.Combine(currentProduct4X.ProductInfo.Paths.EikonDataRootFolder, "ToBeRemoved.xml"), false);                                                
            }
            fileTool.Delete(pendingUpdateXmlFile);
        }
        #endregion

        private IEnumerable<string> GetPerUserInstallLocations(string eikonMajorVersion, bool includeCurrentUser)
        {
            using (new BlocLog(string.Format("ProductManager.GetPerUserInstallLocations({0})", eikonMajorVersion)))
            {
            // Collects, for each user profile on the machine, the first matching file:
            // EikonRoot.xml under the data folder for major '4', TRD_*.xml otherwise.
            var pathList = new List<string>();

            // Get key to user profile folder
            var userProfile = _environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string localAppData = _environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // Enumerate all Windows default user SIDs
            var userSids = _systemTool.GetUserSids();
            // Only SIDs that IsAccountSid accepts are visited.
            foreach (var sid in userSids.Where(sid => _systemTool.IsAccountSid(sid)))
            {
                // The current user's profile is skipped unless includeCurrentUser is set. For the
                // others, local application data is derived by swapping the profile prefix:
                // profile C:\Users\a with C:\Users\a\AppData\Local, and another profile
                // C:\Users\b, gives C:\Users\b\AppData\Local.
                string userPath = _systemTool.GetProfilePath(sid);

                // ignore currentUser if not specified since we'll validate for per-user installs in the installer
                if ((!(userProfile == userPath) || includeCurrentUser))
                {
                    // make the registry path match the path we have for the user being enumerated        
                    string userLocalAppdata = localAppData.Replace(userProfile, userPath);

                    // filename is different according to version
                    var files = (eikonMajorVersion == "4") ? _fileTool.SearchFileByPattern(_pathTool.Combine(userLocalAppdata, "Minerex Calleria", "Eikon Data"), "EikonRoot.xml", false) : _fileTool.SearchFileByPattern(_pathTool.Combine(userLocalAppdata, "Minerex Calleria"), "TRD_*.xml", false);
                    if (files.Length > 0)
                    {
                        pathList.Add(files.First());
                    }
                }
            }

            return pathList;
            }
        }

        private bool GetProductDefinitions()
        {
            // Outside UpdateProducts nothing is reloaded and true is returned.
            if (!_isUpdating)
            {
                return true;
            }

            // Cleared first, so a failed load leaves no stale root XML, history or paths behind.
            _eikonRootXml = null;
            _updateHistoryXml = null;
            _currentPaths = null;

            bool eikon4XExists = false;
            bool perMachine = false;
            // The per-machine EikonRoot.xml under common application data wins over a per-user one
            // under local application data; perMachine records which one was found.
            string eikonRootXmlPath = _pathTool.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Minerex Calleria", "Eikon Data", "EikonRoot.xml");
            if (_fileTool.Exists(eikonRootXmlPath))
            {
                perMachine = true;
                eikon4XExists = true;
            }
            else
            {
                eikonRootXmlPath = _pathTool.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Minerex Calleria", "Eikon Data", "EikonRoot.xml");
                if (_fileTool.Exists(eikonRootXmlPath))
                {
                    eikon4XExists = true;
                }
            }

            if (eikon4XExists)
            {
                if (!_xmlSerializer.TryLoad(eikonRootXmlPath, out _eikonRootXml))
                {
                    return false;
                }

                // Without a Folders list, the current version doubles as the folder name. With
                // one, the entry whose trimmed version equals CurrentVersion, ignoring case,
                // supplies the folder (Version '4.0.42000', Name 'X' gives 'X'); no match fails
                // the load.
                string currentVersion = (_eikonRootXml.CurrentVersion ?? string.Empty).Trim();
                string folderName = currentVersion;
                if (_eikonRootXml.Folders != null)
                {
                    EikonRootFolderNode folderNode = _eikonRootXml.Folders.FirstOrDefault(
                        folder => folder.Version != null && folder.Version.Trim().Equals(currentVersion, StringComparison.OrdinalIgnoreCase));
                    if (folderNode == null)
                    {
                        return false;
                    }

                    folderName = folderNode.Name;
                }

                EikonXml eikonXml;
                // The Eikon.xml location comes from the root file. Its temp and log folders become
                // the cache and logs folders, and the directory holding the exe becomes the
                // install root.
                if (!_xmlSerializer.TryLoad(_eikonRootXml.EikonXmlLocation, out eikonXml))
                {
                    return false;
                }

                try
                {
                    _currentPaths = new EikonPath4X(perMachine, folderName, _pathTool.GetDirectoryName(_eikonRootXml.EikonExeLocation), eikonXml.AppTempFolder, eikonXml.LogFolder);
                }
                catch (Exception)
                {
                    return false;
                }

                // The history is loaded from the current paths, or recreated there when missing;
                // its success is the return value.
                return GetUpdateHistoryXml(_currentPaths.UpdatesHistoryXmlFile, out _updateHistoryXml);
            }

            // No 4.x root file: fall back to a 3.x TRD_*.xml. _eikonRootXml stays null, which
            // later makes GetCurrentProduct build a Product3X.
            Product eikon3XProduct = GetEikon3ProductFromTrdXmlPattern("TRD_*.xml");
            if (eikon3XProduct == null)
            {
                return false;
            }

            _currentPaths = eikon3XProduct.ProductInfo.Paths;
            _updateHistoryXml = eikon3XProduct.UpdateHistoryXml;
            // A 3.x product without update history counts as a failed load.
            return _updateHistoryXml != null;
        }

        private bool GetUpdateHistoryXml(string updatesHistoryXmlFilePath, out UpdateHistoryXml updateHistoryXml)
        {
            try
            {
                // Loads the history file. If that fails, builds a new history from the current 4.x
                // product, with one 'Full Package' entry and one 'Add-on' entry per add-on, all
                // sharing one timestamp, and saves it to the same path. Any failure, including a
                // non-4.x product or a failed save, returns false with a null history.
                var xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
                UpdateHistoryXml loadedHistory;
                if (xmlSerializer.TryLoad(updatesHistoryXmlFilePath, out loadedHistory))
                {
                    updateHistoryXml = loadedHistory;
                    return true;
                }

                // Re-create the update history from the current product
                Product currentProduct = GetCurrentProduct();
                // GetCurrentProduct rebuilds here because _isUpdating is set and _currentPaths was
                // assigned just before this call; outside that window it would return the cached
                // product.
                if (!(currentProduct is Product4X) || currentProduct.EikonXml == null)
                {
                    throw new Exception("Cannot get current Eikon 4.x product");
                }

                DateTime now = DateTime.Now;
                // Formatted with the current culture's short date and short time patterns.
                string actionDate = string.Format("{0:d} {1:t}", now, now);
                loadedHistory = new UpdateHistoryXml();
                loadedHistory.AppendNode(new UpdateNode
                    {
                        Action = "Install",
                        Type = "Full Package",
                        Name = currentProduct.EikonXml.Name,
                        Version = currentProduct.EikonXml.MsiProductVersion,
                        ActionDate = actionDate,
                        Build = currentProduct.Info.BuildNumber,
                        InstallMethod = "Direct Install"
                    });

                if (currentProduct.AddOnComponents != null)
                {
                    foreach (InstallComponent addOn in currentProduct.AddOnComponents)
                    {
                        loadedHistory.AppendNode(new UpdateNode
                            {
                                Action = "Install",
                                Type = "Add-on",
                                Name = addOn.Name,
                                Version = addOn.Version,
                                ActionDate = actionDate,
                                Build = addOn.BuildNumber,
                                InstallMethod = "Direct Install"
                            });
                    }
                }

                if (!xmlSerializer.Save(updatesHistoryXmlFilePath, loadedHistory))
                {
                    throw new Exception("Failed to save the re-create UpdatesHistory.xml");
                }

                updateHistoryXml = loadedHistory;
                return true;
            }
            catch (Exception)
            {
                updateHistoryXml = null;
                return false;
            }
        }

        private void RefreshInstallInfo()
        {
            // GetPendingProduct must run before _currentProduct is read below, because it is the
            // call that rebuilds the current product during UpdateProducts; GetBackupProduct does
            // not.
            _backupProduct = GetBackupProduct();
            _pendingProduct = GetPendingProduct();

            bool perMachine;
            string installRootFolder;
            string cacheFolder;
            string logsFolder;
            // Without a current 4.x product, the installing paths come from the INSTALLDIR,
            // LOCALCACHEFOLDER and RDE_LOG_PATH parameters and from elevation; otherwise they
            // reuse the current product's roots and install type.
            if (_currentProduct == null || _currentProduct is Product3X)
            {
                perMachine = _systemTool.IsAdministrator();
                installRootFolder = _parameters.GetValue("INSTALLDIR");
                cacheFolder = _parameters.GetValue("LOCALCACHEFOLDER");
                logsFolder = _parameters.GetValue("RDE_LOG_PATH");
            }
            else
            {
                perMachine = _currentProduct.Info.InstallType.Equals("MACHINE", StringComparison.OrdinalIgnoreCase);
                installRootFolder = _currentProduct.Info.Paths.InstallRootFolder;
                cacheFolder = _currentProduct.Info.Paths.CacheFolder;
                logsFolder = _currentProduct.Info.Paths.LogsFolder;
            }

            // For a non-blank install root the chosen folder never matches the current or backup
            // product's folder name; a blank root always gives 'X'.
            string sxsName = GetAvailableSxsName(installRootFolder);
            try
            {
                _installInfo.InstallingPaths = new EikonPath4X(perMachine, sxsName, installRootFolder, cacheFolder, logsFolder);
            }
            catch (Exception)
            {
                // On failure InstallingPaths keeps its earlier value and only a warning is logged.
                LogManager.GetLogger("").Warning("Unable to generate installing path information.");
            }
        }

        private bool IsAvailableForPrepare(string installPath, string folderName)
        {
            // A slot is free only when both its install folder and its folder under the default
            // data root report IsEmptyOfFiles.
            string installFolder = _pathTool.Combine(installPath, folderName);
            if (!_pathTool.IsEmptyOfFiles(installFolder))
            {
                _logger.Information("This folder is not available as it is not empty : " + folderName);
                return false;
            }

            // Per-machine mode comes from the root XML's InstallType, compared case-sensitively,
            // when install info holds one; otherwise from elevation.
            bool perMachine = _installInfo.EikonRootXml != null ? _installInfo.EikonRootXml.InstallType.Equals("MACHINE") : _systemTool.IsAdministrator();
            EikonPath defaultPath = EikonPath.GetDefaultPath(ProductClass.Eikon4, perMachine);
            string dataFolder = _pathTool.Combine(defaultPath.EikonDataRootFolder, folderName);
            if (!_pathTool.IsEmptyOfFiles(dataFolder))
            {
                _logger.Information("This folder under an Eikon Data folder is not available as it is not empty : " + folderName);
                return false;
            }

            _logger.Information("This folder is available : " + folderName);
            return true;
        }

        private bool IsPublicApiSupported()
        {
            return ObjectProvider.GetInstance<IEikonDM>().IsPublicApiSupported;
        }

        private void RebuildInstallingPathsFromOldEikonDm()
        {
            try
            {
                // Uses IEikonDM values: the install root is the parent of its InstallFolder, and
                // the side-by-side folder is its TargetVersionFolder.
                _logger.Trace("Rebuild Installing Paths");
                var eikonDm = ObjectProvider.GetInstance<IEikonDM>();
                _installInfo.InstallingPaths = new EikonPath4X(IsPerMachineInstallType(), eikonDm.TargetVersionFolder,
                                                               ObjectProvider.GetInstance<IDirectory>().GetParent(eikonDm.InstallFolder).FullName,
                                                               eikonDm.LocalCacheFolder, eikonDm.LogFolder);
            }
            catch (Exception ex)
            {
                _logger.Warning("Unexpected error : {0}", ex.Message);
            }
        }

        public bool GetUseMsiFromVersion(string version)
        {
            try
            {
                // Without a root XML the answer is false.
                if (_eikonRootXml == null)
                {
                    _logger.Trace("No EikonRoot.xml found.");
                    _logger.Trace("Get UseMSI from version = 0");
                    return false;
                }

                int compareVersion;
                // A negative CompareVersion result against 4.0.37000 means MSI; zero, a positive
                // result or a failed comparison means no MSI.
                if (version.CompareVersion("4.0.37000", out compareVersion) && compareVersion < 0)
                {
                    _logger.Trace("Get UseMSI from version = 1");
                    return true;
                }

                _logger.Trace("Get UseMSI from version = 0");
                return false;
            }
            catch (Exception ex)
            {
                _logger.Trace("GetUseMsiFromVersion error : " + ex.Message);
                _logger.Trace("Get UseMSI from version = 0");
                return false;
            }
        }

        public bool GetUseMsiFromCurrentProduct()
        {
            // No current product, or a 3.x one, counts as MSI; a 4.x one follows the version
            // threshold.
            if (_currentProduct == null || _currentProduct is Product3X)
            {
                return true;
            }

            return GetUseMsiFromVersion(_currentProduct.Info.Version);
        }

        internal bool IsUseMsi()
        {
            using (new BlocLog("ProductManager.IsUseMsi"))
            {
                try
                {
                    // With no parameters the operation stays empty, so the ROLLBACK branch cannot
                    // apply.
                    string operation = string.Empty;
                    if (_parameters != null)
                    {
                        operation = _parameters.GetValue("_execute");
                    }

                    // A pending installation with a pending product uses the _useMSI default.
                    if (IsPendingInstallation())
                    {
                        Product pendingProduct = GetPendingProduct();
                        if (pendingProduct != null)
                        {
                            bool pendingUseMsi = GetDefaultUseMsi();
                            _logger.Trace("Get UseMsi value from default value = {0}.", pendingUseMsi);
                            return pendingUseMsi;
                        }
                    }

                    // For ROLLBACK the backup product and the root XML decide, and anything but
                    // '0' means MSI; if that cannot be read, the default is used.
                    if (operation.Equals("ROLLBACK", StringComparison.OrdinalIgnoreCase))
                    {
                        string backupUseMsi;
                        if (GetUseMsiFromEikonRoot(out backupUseMsi, _backupProduct))
                        {
                            _logger.Trace("Get UseMsi value from backup product value = {0}.", backupUseMsi);
                            return backupUseMsi != "0";
                        }

                        bool rollbackUseMsi = GetDefaultUseMsi();
                        _logger.Trace("Get UseMsi value from default value = {0}.", rollbackUseMsi);
                        return rollbackUseMsi;
                    }

                    bool defaultUseMsi = GetDefaultUseMsi();
                    _logger.Trace("Get UseMsi value from default value = {0}.", defaultUseMsi);
                    return defaultUseMsi;
                }
                catch (Exception)
                {
                    _logger.Trace("Failed to get UseMsi value. Returns true.");
                    return true;
                }
            }
        }

        internal bool GetUseMsiFromCommandLine(out bool useMsiParamValue)
        {
            // useMsiParamValue stays true unless a valid argument says '0'; the return value only
            // tells whether one was found. The first argument containing '_useMSI', ignoring case,
            // is split on '=': '/_useMSI=0' gives '0', so false is output and true returned. A
            // value other than '0' or '1', or an argument with no '=', whose index failure is
            // caught, returns false.
            useMsiParamValue = true;
            try
            {
                if (_parameters == null)
                {
                    return false;
                }

                string[] commandLine = _parameters.GetCommandLine();
                if (commandLine == null)
                {
                    return false;
                }

                string useMsiArgument = commandLine.FirstOrDefault(x => x.Contains("_useMSI", StringComparison.OrdinalIgnoreCase));
                if (useMsiArgument == null)
                {
                    return false;
                }

                string[] parts = useMsiArgument.Split(new[] { '=' });
                string value = parts[1];
                if (value != "0" && value != "1")
                {
                    return false;
                }

                useMsiParamValue = value != "0";
                _logger.Trace("Command line contains _useMSI parameter: {0}", useMsiParamValue);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal bool GetDefaultUseMsi()
        {
            // Only a default of exactly '0' means no MSI; missing parameters, any other value or
            // an exception mean MSI.
            try
            {
                if (_parameters == null)
                {
                    return true;
                }

                string defaultValue = _parameters.GetVariableDefaultValue("_useMSI");
                return defaultValue != "0";
            }
            catch (Exception)
            {
                return true;
            }
        }

        internal bool GetUseMsiFromEikonRoot(out string useMsiValue, Product toCheckProduct)
        {
            // The value is inferred from the root XML's shape: no Folders list gives '1', and a
            // Folders list gives '0'. A null product, null product info or null root XML returns
            // false with an empty value.
            useMsiValue = string.Empty;
            try
            {
                if (toCheckProduct == null || toCheckProduct.ProductInfo == null || _eikonRootXml == null)
                {
                    _logger.Trace("Current product is null or cannot read EikonRoot.xml.");
                    return false;
                }

                if (_eikonRootXml.Folders == null)
                {
                    _logger.Trace("Current UseMsi is set to 1 because this version does not has <Folders> in EikonRoot.xml.");
                    useMsiValue = "1";
                    return true;
                }

                useMsiValue = "0";
                return true;
            }
            catch (Exception ex)
            {
                _logger.Trace("Cannot get UseMsi value from EikonRoot.xml. Exception occur {0}", ex.Message);
                return false;
            }
        }

        public UpdateRegistryValue CompareRegistryKeysWithCurrentProduct(EikonPath targetPath4X, string stringId = "")
        {
            using (new BlocLog("ProductManager.CompareRegistryKeysWithCurrentProduct"))
            {
                try
                {
                    // Compares the registration .reg files of the current product with those under
                    // targetPath4X, for the desktop or for one add-on. Differing per-machine files
                    // give UpdateAll, differences only in active-setup files give UpdateOnlyHKCU,
                    // and matching files give NoUpdate. No current product or an exception gives
                    // UpdateAll.
                    Product currentProduct = GetCurrentProduct();
                    if (currentProduct == null)
                    {
                        _logger.Trace("There is no current product to be compared. Require install registry keys");
                        return UpdateRegistryValue.UpdateAll;
                    }

                    // For an add-on id, the installed add-on's full id is substituted, so the
                    // subfolders used below are named after what is actually installed.
                    if (!string.IsNullOrEmpty(stringId) && !stringId.Equals("DESKTOP", StringComparison.OrdinalIgnoreCase))
                    {
                        string existingStringId = GetExistingAddOnStringID(stringId);
                        if (!string.IsNullOrEmpty(existingStringId))
                        {
                            stringId = existingStringId;
                        }
                    }

                    // An empty id means the desktop and the setup folders themselves; otherwise
                    // the subfolder named by the id inside each setup folder is used.
                    string componentName = string.IsNullOrEmpty(stringId) ? "DESKTOP" : new StringID(stringId).Prefix;
                    string currentSetupFolder = string.IsNullOrEmpty(stringId) ? currentProduct.Info.Paths.SetupFolder : _pathTool.Combine(currentProduct.Info.Paths.SetupFolder, stringId);
                    string targetSetupFolder = string.IsNullOrWhiteSpace(stringId) ? targetPath4X.SetupFolder : _pathTool.Combine(targetPath4X.SetupFolder, stringId);

                    var registryTool = ObjectProvider.GetInstance<IRegistryTool>();
                    // Each side's reg file arguments are prepared from its own setup and install
                    // folders before the files are compared.
                    RegFileArguments targetRegFileArg = registryTool.PrepareRegFileArguments(targetSetupFolder, targetPath4X.InstallFolder, componentName, "", "");
                    RegFileArguments currentRegFileArg = registryTool.PrepareRegFileArguments(currentSetupFolder, currentProduct.Info.Paths.InstallFolder, componentName, "", "");
                    string targetRegistryFolder = _pathTool.Combine(targetSetupFolder, "Registration");
                    string currentRegistryFolder = _pathTool.Combine(currentSetupFolder, "Registration");

                    if (!CompareRegistryKeysBySearchPattern(currentRegistryFolder, currentRegFileArg, targetRegistryFolder, targetRegFileArg, "*PerMachine*.reg"))
                    {
                        return UpdateRegistryValue.UpdateAll;
                    }

                    if (!CompareRegistryKeysBySearchPattern(currentRegistryFolder, currentRegFileArg, targetRegistryFolder, targetRegFileArg, "*ActiveSetup*.reg"))
                    {
                        return UpdateRegistryValue.UpdateOnlyHKCU;
                    }

                    return UpdateRegistryValue.NoUpdate;
                }
                catch (Exception ex)
                {
                    _logger.Trace(ex.Message);
                    return UpdateRegistryValue.UpdateAll;
                }
            }
        }

        private UpdateRegistryValue CompareRegistryKeys(string targetSetupFolder, string stringID = "")
        {
            using (new BlocLog("ProductManager.CompareRegistryKeys"))
            {
                try
                {
                    // Same decision as CompareRegistryKeysWithCurrentProduct, but the target setup
                    // folder is passed in and the target install folder comes from
                    // GetTargetEikonPath. The component name is taken from the id before the
                    // installed add-on id is substituted.
                    Product currentProduct = GetCurrentProduct();
                    if (currentProduct == null)
                    {
                        _logger.Trace("There is no current product to be compared. Require install registry keys");
                        return UpdateRegistryValue.UpdateAll;
                    }

                    var registryTool = ObjectProvider.GetInstance<IRegistryTool>();
                    // A null from GetTargetEikonPath ends in the catch below and yields UpdateAll.
                    EikonPath targetPaths = GetTargetEikonPath();
                    string componentName = string.IsNullOrEmpty(stringID) ? "DESKTOP" : new StringID(stringID).Prefix;

                    if (!string.IsNullOrEmpty(stringID) && !stringID.Equals("DESKTOP", StringComparison.OrdinalIgnoreCase))
                    {
                        string existingStringId = GetExistingAddOnStringID(stringID);
                        if (!string.IsNullOrEmpty(existingStringId))
                        {
                            stringID = existingStringId;
                        }
                    }

                    string currentSetupFolder = string.IsNullOrEmpty(stringID) ? currentProduct.Info.Paths.SetupFolder : _pathTool.Combine(currentProduct.Info.Paths.SetupFolder, stringID);
                    RegFileArguments targetRegFileArg = registryTool.PrepareRegFileArguments(targetSetupFolder, targetPaths.InstallFolder, componentName, "", "");
                    RegFileArguments currentRegFileArg = registryTool.PrepareRegFileArguments(currentSetupFolder, currentProduct.Info.Paths.InstallFolder, componentName, "", "");
                    string targetRegistryFolder = _pathTool.Combine(targetSetupFolder, "Registration");
                    string currentRegistryFolder = _pathTool.Combine(currentSetupFolder, "Registration");

                    if (!CompareRegistryKeysBySearchPattern(currentRegistryFolder, currentRegFileArg, targetRegistryFolder, targetRegFileArg, "*PerMachine*.reg"))
                    {
                        return UpdateRegistryValue.UpdateAll;
                    }

                    if (!CompareRegistryKeysBySearchPattern(currentRegistryFolder, currentRegFileArg, targetRegistryFolder, targetRegFileArg, "*ActiveSetup*.reg"))
                    {
                        return UpdateRegistryValue.UpdateOnlyHKCU;
                    }

                    return UpdateRegistryValue.NoUpdate;
                }
                catch (Exception ex)
                {
                    _logger.Trace(ex.Message);
                    return UpdateRegistryValue.UpdateAll;
                }
            }
        }

        private bool CompareRegistryKeysBySearchPattern(string currentRegistryFolder, RegFileArguments currentRegFileArg, string targetRegistryFolder, RegFileArguments targetRegFileArg, string searchPattern)
        {
            // Every target .reg file matching the pattern needs a same-named file in the current
            // registration folder that CompareRegFile accepts; the first missing or differing file
            // returns false. Only the first current match for each name is used, and no matching
            // target files gives true.
            var registryTool = ObjectProvider.GetInstance<IRegistryTool>();
            string[] targetRegFiles = _fileTool.SearchFileByPattern(targetRegistryFolder, searchPattern, false);
            foreach (string targetRegFile in targetRegFiles)
            {
                string regFileName = _pathTool.GetFileName(targetRegFile);
                string currentRegFile = _fileTool.SearchFileByPattern(currentRegistryFolder, regFileName, false).FirstOrDefault();
                if (string.IsNullOrEmpty(currentRegFile))
                {
                    _logger.Trace("Cannot find the reg file {0} for current product. Require action to install registry keys", regFileName);
                    return false;
                }

                if (!registryTool.CompareRegFile(currentRegFile, currentRegFileArg, targetRegFile, targetRegFileArg))
                {
                    _logger.Trace("Registry keys in {0} for current and target product are different", regFileName);
                    return false;
                }

                _logger.Trace("Registry keys in {0} for current and target product are the same.", regFileName);
            }

            return true;
        }
    }
}
