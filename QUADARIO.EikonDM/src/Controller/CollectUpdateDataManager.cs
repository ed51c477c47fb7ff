/*
 * Collects upgrade, installation and machine data into one UpdatesData record and reports it
 * through the deployment portal. When it cannot or must not send, it keeps a base64-encoded JSON
 * copy in the update history XML. SendCheckupdateDataToServer and SendInstallationDataToServer
 * each rebuild the shared _updatesData, derive an UpgradeState and a blocking reason, and then
 * call UploadDataToServer, which can add machine details through GetAdditionalInformation before
 * sending. A successful plain upload clears the stored copy through DeleteLocalData; otherwise
 * SaveToLocalFile writes it, and RetriveDataFromLocalFile can later load that copy back in place
 * of freshly built check-update data. Helpers turn core package paths, MSI logs, extracted-file
 * lists and blocking-process strings into compact values, and one method only logs add-in registry
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Controller.Info;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Json;
using QUADARIO.EikonDM.Tools.Reg;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Controller
{
    /// <summary>
    /// Class for retrieving software update information.
    ///</summary>
    internal class CollectUpdateDataManager : ICollectUpdateDataManager
    {
        #region Fields
        private readonly ISystemTool _systemTool;
        private readonly IEnvironment _environment;
        private readonly ILogger _logger;
        private readonly IParameters _parameters;
        private readonly IPath _path;
        private readonly IFile _file;
        private readonly IDeploymentPortal _deploymentPortal;
        private readonly IJsonTool _jsonTool;
        private readonly IXmlSerializer _xmlSerializer;
        private readonly IEncoding _encoding;
        /// <summary>
        /// Every SaveToLocalFile call reuses this one UpdatesResult instance. A RegisterInformation
        /// value set by an earlier save therefore stays in it when a later save finds no
        /// _registerInformation parameter.
        /// </summary>
        private readonly UpdatesResult _updatesResult;
        /// <summary>
        /// Maps lower-case executable names to short codes, which MappingBlockingProcesses joins
        /// with '|' to keep the reported blocking-process string short. Keys must stay lower-case
        /// because lookups use lower-cased names. PrioritizeBlockingProcess searches for the codes
        /// XL, WW, PPT, TRU, EKN, EKB and EDM, so renaming one of those changes the reported
        /// blocking reason.
        /// </summary>
        private readonly Dictionary<string, string> _processMappingDict = new Dictionary<string, string>
        {
            {"clearrememberme.exe", "CRM"},
            {"connectionmanagement.exe", "CNM"},
            {"cpdisplaymessage.exe", "CPM"},
            {"dacs_snkd.exe", "DAC"},
            {"eikon.exe", "EKN"},
            {"eikonbox.exe", "EKB"},
            {"eikoncachecleaner.exe", "ECC"},
            {"eikondm.exe", "EDM"},
            {"eikonofficeexcel.exe", "EOF"},
            {"iebrg.exe", "IEB"},
            {"kmapi.exe", "KMP"},
            {"kmapix64.exe", "KMP64"},
            {"kobraconfigdump.exe", "KCD"},
            {"lacutil.exe", "LAC"},
            {"plmigrationtool.exe", "PLM"},
            {"plreportviewer.exe", "PLV"},
            {"powerlink.exe", "PWL"},
            {"set_debug.exe", "DEB"},
            {"trdiagnostics.exe", "TRD"},
            {"truserservicehostv4.exe", "TRU"},
            {"eikonsupporttool.exe", "EKS"},
            {"excel.exe", "XL"},
            {"winword.exe", "WW"},
            {"powerpnt.exe", "PPT"}
        };
        #endregion
        /// <summary>
        /// Returns whatever object _updatesData holds at the moment. Each send call and each
        /// successful RetriveDataFromLocalFile replace that object, so a reference taken earlier
        /// keeps the old data. UploadDataToServer sends this property's value.
        /// </summary>
        public UpdatesData UpdatesData { get { return _updatesData; } }
        public Model.InstallationInformation InstallInfo { get; set; }
        /// <summary>
        /// The record being built for the next upload; every method in this class shares it, and it
        /// is what SaveToLocalFile serializes.
        /// </summary>
        private UpdatesData _updatesData = new UpdatesData();

        #region Constructors
        /// <summary>
        ///  Constructor of the class, get all needed object in this class.
        /// </summary>
        public CollectUpdateDataManager()
        {
            // Services used on every path are resolved once here, while IProductManager,
            // IRegistryTool and IEikonDM are fetched from ObjectProvider inside the methods that
            // need them.
            _systemTool = ObjectProvider.GetInstance<ISystemTool>();
            _environment = ObjectProvider.GetInstance<IEnvironment>();
            _logger = ObjectProvider.GetInstance<ILogger>();
            _parameters = ObjectProvider.GetInstance<IParameters>();
            _path = ObjectProvider.GetInstance<IPath>();
            _file = ObjectProvider.GetInstance<IFile>();
            _deploymentPortal = ObjectProvider.GetInstance<IDeploymentPortal>();
            _jsonTool = ObjectProvider.GetInstance<IJsonTool>();
            _xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();
            _encoding = ObjectProvider.GetInstance<IEncoding>();
            // Until a caller fills it in, InstallInfo reports an Unknown blocking state and return
            // code -2. CalculateInstallationState maps that state to InstallationFailed, and the
            // return code makes LastSwitchData.Status false.
            InstallInfo = new Model.InstallationInformation
            {
                UpgradeBlockedByState = UpgradeBlockedByState.Unknown,
                ReturnCode = -2
            };
            _updatesResult = new UpdatesResult();
        }
        #endregion
       
        /// <summary>
        /// This function will read the following location in the registry and send that key value to
        /// the log file:
        /// *HKEY_CURRENT_USER\SOFTWARE\Classes\CLSID\{7cd13945-5a9b-4a9d-a43e-20d288a78dea}\InprocServer32 | "" | value
        ///
        /// And also read these three keys and send them to log:
        /// *HKEY_CURRENT_USER\Software\Microsoft\Office\Excel\Addins\PowerlinkCOMAddIn.COMAddIn\LoadBehavior
        /// *HKEY_CURRENT_USER\Software\Microsoft\Office\PowerPoint\Addins\PowerlinkCOMAddIn.COMAddIn\LoadBehavior
        /// *HKEY_CURRENT_USER\Software\Microsoft\Office\Word\Addins\PowerlinkCOMAddIn.COMAddIn\LoadBehavior
        /// </summary>
        public void CollectOfficeAddInRegistryKeys()
        {
            try
            {
                // The x64 flag is set only when ExcelTarget equals "x64" under an ordinal,
                // case-sensitive comparison, and it is passed to every registry read below.
                bool isSpecialSearchForX64 = string.CompareOrdinal(ObjectProvider.GetInstance<IEikonDM>().ExcelTarget, "x64") == 0;
                var reg = ObjectProvider.GetInstance<IRegistryTool>();

                // Write value of InprocServer32 to log
                const string key = @"HKEY_CURRENT_USER\SOFTWARE\Classes\CLSID\{7cd13945-5a9b-4a9d-a43e-20d288a78dea}\InprocServer32";
                string value;
                // Reads the value under an empty value name and only logs the outcome; after a
                // failed read the method carries on to the other keys.
                if (reg.ReadValue(key, @"", out value, isSpecialSearchForX64))
                {
                    _logger.Trace(@"Value of ""{0}"" key is ""{1}""", new object[] { key, value });
                }
                else
                {
                    _logger.Trace(@"Could not read value of ""{0}"" key", new object[] { key });
                }

                // Write value of LoadBehavior of COM addin of 3 products to log
                var keys = new[]
                {
                    @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\Excel\Addins\PowerlinkCOMAddIn.COMAddIn",
                    @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\PowerPoint\Addins\PowerlinkCOMAddIn.COMAddIn",
                    @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\Word\Addins\PowerlinkCOMAddIn.COMAddIn"
                };
                string loadBehavior;
                // Reads the LoadBehavior value from each of the three add-in keys; a missing key
                // or value only produces a log line, not an exception.
                foreach (var k in keys)
                {
                    if (reg.ReadValue(k, @"LoadBehavior", out loadBehavior, isSpecialSearchForX64))
                    {
                        _logger.Trace(@"LoadBehavior of ""{0}"" key is ""{1}""", new object[] { k, loadBehavior });
                    }
                    else
                    {
                        _logger.Trace(@"Could not read value of ""{0}"" key", new object[] { k });
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from resolving IEikonDM or IRegistryTool, is only
                // logged, and the reads that had not run yet are skipped.
                _logger.Trace("Unexpected result : {0}", new object[] { ex.Message });
            }
        }
        #region Get Update Information
        /// <summary>
        /// Collect machine id, product versions and machine data into the update data
        /// </summary>
        internal void GetAdditionalInformation()
        {
            try
            {
                // These assignments overwrite values already on _updatesData, and EmailAccount is
                // always set to an empty string here.
                _updatesData.DStamp = DateTime.Now;
                _updatesData.MachineUUID = _systemTool.GetMachineUUID();
                _updatesData.EmailAccount = String.Empty;

                var productManager = ObjectProvider.GetInstance<IProductManager>();
                // The product list is refreshed first so that the backup, pending and current
                // product queries below see its latest state.
                productManager.UpdateProducts();
                Product backupProduct = productManager.GetBackupProduct();
                // Each version falls back to an empty string when the product manager returns no
                // product of that kind.
                _updatesData.BackupVersion = backupProduct != null ? backupProduct.Info.Version : String.Empty;

                Product pendingProduct = productManager.GetPendingProduct();
                _updatesData.PendingInstall = pendingProduct != null ? pendingProduct.Info.Version : String.Empty;

                Product currentProduct = productManager.GetCurrentProduct();
                // True only when a current product exists and a file named OverrideEikon.exe.xml
                // sits in its install root folder; with no current product the file check is not
                // made.
                _updatesData.IsOverrideEikonExist = currentProduct != null && _file.Exists(_path.Combine(currentProduct.Info.Paths.InstallRootFolder, "OverrideEikon.exe.xml"));

                var installInfo = productManager.GetInstallInfo();
                // Takes InstallId from the install info's root XML, or an empty string when there
                // is no install info.
                _updatesData.InstallationGuid = installInfo != null ? installInfo.EikonRootXml.InstallId : String.Empty;
                // WindowsCodePage is the default code page number converted to a string, and the
                // semicolon flag checks the machine-level PATH variable.
                _updatesData.MachineData = new MachineData
                {
                    IsPathEnvironmentContainsSemiColon = IsEnvironmentPathContainsSemiColon(),
                    AntiVirusProduct = _systemTool.GetAntivirusProduct(),
                    RegionalSetting = _systemTool.GetRegionalSetting(),
                    WindowsCodePage = Convert.ToString(_encoding.GetDefaultCodePage()),
                    IsAdmin = _systemTool.IsAdministrator()
                };
            }
            catch (Exception exception)
            {
                // An exception stops the remaining assignments but keeps the fields already set,
                // so _updatesData can be partly filled. The caller's upload goes ahead regardless.
                _logger.Trace("Unable to get additional information, error: " + exception.Message);
            }
        }

        /// <summary>
        /// Collect checkupdate information and send it to server
        /// </summary>
        /// <param name="checkupdateInformation">Checkupdate results</param>
        public void SendCheckupdateDataToServer(CheckupdateInformation checkupdateInformation)
        {
            using (new BlocLog("CollectUpdateDataManager.SendCheckupdateDataToServer"))
            {
                // A null argument ends the call before _updatesData is replaced, so nothing is
                // sent or saved.
                if (checkupdateInformation == null)
                {
                    return;
                }

                //****************************
                // check update common data
                //****************************
                _updatesData = new UpdatesData
                {
                    CheckUpdateData = new CheckUpdateData
                                          {
                                              DStamp = DateTime.Now,
                                              FireDownloadCompleted = checkupdateInformation.IsDownloadCompleted,
                                              FireDownloadStopped = checkupdateInformation.IsDownloadStopped,
                                              ReturnCode = checkupdateInformation.ReturnCode,
                                              Status = checkupdateInformation.ReturnCode == 0
                                          }};

                // Both values come from the same path. For example, C:\dl\eikon_4_0_52055.eik
                // gives DownloadVersion eikon_4_0_52055.eik and EikonVersion 4.0.52055.
                if (!String.IsNullOrEmpty(checkupdateInformation.CoreEikFilePath))
                {
                    _updatesData.CheckUpdateData.DownloadVersion = ExtractCoreFileName(checkupdateInformation.CoreEikFilePath);
                    _updatesData.CheckUpdateData.EikonVersion = ExtractVersionFromCorePackage(checkupdateInformation.CoreEikFilePath);
                }

                // This call must run before the next line. When a pending product exists it
                // rewrites checkupdateInformation.UpgradeBlockedByState to CheckUpdatePending, and
                // UpgradeBlockedBy then takes that rewritten value.
                _updatesData.UpgradeState = CalculateUpgradeState(checkupdateInformation);
                _updatesData.UpgradeBlockedBy = checkupdateInformation.UpgradeBlockedByState;

                // Only a download that completed with no blocking reason is both sent and saved
                // locally with fresh additional information. A completed download that is blocked,
                // for example by a process, falls to the last branch.
                if (_updatesData.UpgradeBlockedBy == UpgradeBlockedByState.NoError &&
                    _updatesData.UpgradeState == UpgradeState.DownloadCompleted)
                {
                    //*****************************
                    // Already downloaded
                    // Send data to server and always save it to local file.
                    //*****************************
                    UploadDataToServer(true, true);
                }
                else if (_updatesData.UpgradeState == UpgradeState.NoUpdate
                        || _updatesData.UpgradeState == UpgradeState.NewVersionReadyToActivate)
                {
                    //*****************************
                    // Retrieve data for check update no update and new version ready to activate
                    //*****************************
                    var retriveSuccess = RetriveDataFromLocalFile();
                    // When the stored record loads, it replaces the check-update data built above
                    // and is sent without gathering additional information again. When it does not
                    // load, the newly built data is sent with fresh additional information. In
                    // both cases the data is saved locally unless a plain upload succeeds.
                    UploadDataToServer(false, !retriveSuccess);
                }
                else
                {
                    //*****************************
                    // Nothing to do but try to send
                    //*****************************
                    UploadDataToServer(false, true);
                }
            }
        }

        /// <summary>
        /// Calculate upgrade state of check update
        /// </summary>
        /// <param name="checkupdateInformation">Information of checkupdate</param>
        /// <returns>Upgrade state</returns>
        internal UpgradeState CalculateUpgradeState(CheckupdateInformation checkupdateInformation)
        {
            // A no-update result is reported as NoUpdate unless the product manager returns a
            // pending product. In that case the state becomes NewVersionReadyToActivate and the
            // blocking reason is changed on the argument itself.
            if (checkupdateInformation.IsNoUpdate)
            {
                //*************************
                // No update
                //*************************
                var productManager = ObjectProvider.GetInstance<IProductManager>();
                // Without a product manager the pending check cannot run, so the result is plain
                // NoUpdate.
                if (productManager == null)
                {
                    return UpgradeState.NoUpdate;
                }
                var pendingProduct = productManager.GetPendingProduct();
                if (pendingProduct != null)
                {
                    //*************************
                    // New version ready to activate
                    //*************************
                    checkupdateInformation.UpgradeBlockedByState = UpgradeBlockedByState.CheckUpdatePending;
                    return UpgradeState.NewVersionReadyToActivate;
                }

                //*************************
                // False positive
                //*************************
                return UpgradeState.NoUpdate;
            }

            //***************************
            // Update kit/core
            //***************************
            switch (checkupdateInformation.UpgradeBlockedByState)
            {
                // For an update, only these three blocking reasons decide the state here. Any
                // other reason, including a blocking process, falls through to the core-package
                // check below.
                case UpgradeBlockedByState.PrerequisiteFailed:
                    {
                        //***************************
                        // Failed by prerequisite
                        //***************************
                        return UpgradeState.PrerequisiteFailed;
                    }
                case UpgradeBlockedByState.ServiceDisable:
                case UpgradeBlockedByState.ServiceIsNotInstalled:
                    {
                        //***************************
                        // Failed if service is missing/disable
                        //***************************
                        return UpgradeState.InstallationFailed;
                    }
            }

            // A required core package with no file path counts as DownloadFailed; every remaining
            // case ends as DownloadCompleted, whatever its blocking reason.
            if (checkupdateInformation.IsRequireCorePackage && String.IsNullOrEmpty(checkupdateInformation.CoreEikFilePath))
            {
                //***************************
                // Core package is required but file not found
                //***************************
                return UpgradeState.DownloadFailed;
            }

            //***************************
            // Download completed
            //***************************
            return UpgradeState.DownloadCompleted;
        }

        /// <summary>
        /// Check if there is upgrade data in local file. In this case, data is preloaded by Eikon.exe
        /// </summary>
        /// <returns>Whether or not load data from local file success</returns>
        internal bool RetriveDataFromLocalFile()
        {
            try
            {
                _logger.Trace("Retrive Data from local file.");
                var productManager = ObjectProvider.GetInstance<IProductManager>();
                // If the install info, its history XML or its UpdatesResult is null, the member
                // access throws and the catch below returns false.
                var previousHistory = productManager.GetInstallInfo().UpdateHistoryXml;
                var preUpdatesResult = previousHistory.UpdatesResult;
                var updateData = preUpdatesResult.UpgradeData;

                // An empty UpgradeData yields false, which makes SendCheckupdateDataToServer
                // gather fresh additional information before uploading.
                if (String.IsNullOrEmpty(updateData))
                {
                    return false;
                }

                string decodedUpdateData;
                // UpgradeData holds the base64 text of the JSON written by SaveToLocalFile, so it
                // is decoded first and deserialized afterwards. A failed decode returns false and
                // leaves _updatesData unchanged.
                if (!_encoding.ConvertStringFromBase64(updateData, out decodedUpdateData))
                {
                    return false;
                }                    

                // Replaces the whole shared record, including any CheckUpdateData the caller built
                // before this call.
                _updatesData = _jsonTool.JsonDeserialize<UpdatesData>(decodedUpdateData);
                return true;
            }
            catch (Exception ex)
            {
                _logger.Trace("Unable to get update information from local file, error : " + ex.Message);
                return false;
            }
        }
        #endregion

        #region Get Installation Information
        /// <summary>
        /// Send data from InstallationInformation to server.
        /// </summary>
        public void SendInstallationDataToServer()
        {
            using (new BlocLog("CollectUpdateDataManager.SendInstallationDataToServer"))
            {
                // Nothing is sent when InstallInfo is null or IsProductToInstall is false; in both
                // cases _updatesData keeps its previous content.
                if (InstallInfo == null)
                {
                    _logger.Trace("There is no installation information.");
                    return;
                }

                // send data from install bat to server
                if (!InstallInfo.IsProductToInstall)
                {
                    _logger.Trace("Product Is not installed.");
                    return;
                }

                // Extract file name
                var blockingProcess = String.IsNullOrEmpty(InstallInfo.BlockingProcesses) ? String.Empty : MappingBlockingProcesses(InstallInfo.BlockingProcesses);

                // UpgradeState is derived from InstallInfo.UpgradeBlockedByState alone, while
                // UpgradeBlockedBy prefers the highest-priority blocking process whenever the
                // mapped process string is not empty. For example, a BlockingProcessOtherProcess
                // state with (excel.exe) listed gives NewVersionReadyToActivate together with
                // BlockingProcessExcel.
                _updatesData = new UpdatesData
                {
                    LastSwitchData = new SwitchData
                    {
                        DStamp = DateTime.Now,
                        BatFilePath = !String.IsNullOrEmpty(InstallInfo.BatFilePath) ? InstallInfo.BatFilePath : String.Empty,
                        EikonDmPathToExecuteFromSmallEdm = !String.IsNullOrEmpty(InstallInfo.SmallEikonDMFilePath) ? InstallInfo.SmallEikonDMFilePath : String.Empty,
                        BlockingProcesses = blockingProcess,
                        EikonVersion = InstallInfo.EikonVersion,
                        IsSwitch = InstallInfo.IsSwitch,
                        IsSwitchLater = InstallInfo.IsSwitchLater,
                        MstTransforms = InstallInfo.IsApplyMst,
                        Status = (InstallInfo.ReturnCode == 0),
                        ReturnCode = InstallInfo.ReturnCode,

                    },
                    UpgradeState = CalculateInstallationState(InstallInfo),
                    UpgradeBlockedBy = (!String.IsNullOrEmpty(blockingProcess)) ? // fail by process - attribute priority
                                        PrioritizeBlockingProcess(blockingProcess) : 
                                        InstallInfo.UpgradeBlockedByState // fail by other reason
                };

                // The MSI values are read only when a log path is given and the file exists;
                // otherwise MsiReturnCode and MsiVersion keep their defaults.
                if (!String.IsNullOrEmpty(InstallInfo.MsiLogFilePath) && _file.Exists(InstallInfo.MsiLogFilePath))
                {
                    _updatesData.LastSwitchData.MsiReturnCode = ExtractMsiReturnCodeFromLogFile(InstallInfo.MsiLogFilePath);
                    _updatesData.LastSwitchData.MsiVersion = ExtractMsiVersionFromLogFile(InstallInfo.MsiLogFilePath);
                }

                // Both lists are ';'-separated names. For example, AllEikFilesName
                // a.eik;b.eik;c.eik with FailedToExtractFileNames b.eik gives TotalFiles 3,
                // SucceededFiles 2 and Status false. Failed names are subtracted by count only,
                // without checking that they appear in the full list.
                var totalFiles = String.IsNullOrEmpty(InstallInfo.AllEikFilesName) ? 0 : CountTotalExtractedFiles(InstallInfo.AllEikFilesName);
                var totalFailedFiles = String.IsNullOrEmpty(InstallInfo.FailedToExtractFileNames) ? 0 : CountTotalExtractedFiles(InstallInfo.FailedToExtractFileNames);
                // ExtractionData stays unset when no extracted file names were reported.
                if (totalFiles != 0)
                {
                    _updatesData.ExtractionData = new ExtractionData
                    {
                        DStamp = DateTime.Now,
                        FailedPackageNames = InstallInfo.FailedToExtractFileNames,
                        SucceededFiles = String.IsNullOrEmpty(InstallInfo.FailedToExtractFileNames) ? totalFiles : totalFiles - totalFailedFiles,
                        TotalFiles = totalFiles,
                        EikonVersion = InstallInfo.EikonVersion,
                        Status = String.IsNullOrEmpty(InstallInfo.FailedToExtractFileNames)
                    };
                }

                // This call always gathers additional information first, and it saves locally
                // unless the upload succeeds.
                UploadDataToServer(false, true);
            }
        }

        /// <summary>
        /// Calculate installation state
        /// </summary>
        /// <param name="installationInfo"></param>
        /// <returns></returns>
        internal UpgradeState CalculateInstallationState(Model.InstallationInformation installationInfo)
        {
            // Only NoError and BlockingProcessOtherProcess have their own states. Every other
            // value, including the Unknown default set in the constructor, counts as
            // InstallationFailed.
            switch (installationInfo.UpgradeBlockedByState)
            {
                case UpgradeBlockedByState.NoError:
                    {
                        return UpgradeState.NoUpdate;
                    }
                case UpgradeBlockedByState.BlockingProcessOtherProcess:
                    {
                        return UpgradeState.NewVersionReadyToActivate;
                    }
                default:
                    {
                        return UpgradeState.InstallationFailed;
                    }
            }
        }
        #endregion

        #region I/O Data

        /// <summary>
        /// Upload data to server. Save to local file if can't upload data.
        /// </summary>
        /// <param name="alwaysSaveToLocal">Always save data to local without checking</param>
        /// <param name="isGetNewAdditionalInfo">Re-Get additional information</param>
        /// <returns>Whether or not upload data success</returns>
        internal bool UploadDataToServer(bool alwaysSaveToLocal, bool isGetNewAdditionalInfo)
        {
            // The stamp is refreshed on every upload attempt, including when the record was just
            // loaded from the local file.
            _updatesData.DStamp = DateTime.Now;

            // GetAdditionalInformation writes into the current _updatesData, so it must run after
            // the caller has built or loaded the record.
            if (isGetNewAdditionalInfo)
            {
                GetAdditionalInformation();
            }

            var isSuccess = false;
            // Sending happens only when the _runByService parameter resolves to "false". Otherwise
            // the data is only saved locally and the method returns false.
            if (_parameters.GetValue("_runByService").GetNotLocalizedBooleanValue("false", "true") == "false")
            {
                isSuccess = _deploymentPortal.SendData(UpdatesData);
                // A successful upload with alwaysSaveToLocal false deletes the stored copy and
                // returns true. A successful upload with alwaysSaveToLocal true still saves the
                // data and returns true. A failed upload saves the data and returns false.
                if (isSuccess && !alwaysSaveToLocal)
                {
                    _logger.Trace("Upload data to server successfully.");
                    DeleteLocalData();
                    return true;
                }
            }
            // The result of the save does not affect the return value, which reports only whether
            // sending succeeded.
            SaveToLocalFile();
            return isSuccess;
        }

        /// <summary>
        /// Delete data in file after upload to server successfully.
        /// </summary>
        /// <returns>Whether or not delete success</returns>
        internal bool DeleteLocalData()
        {
            try
            {
                var productManager = ObjectProvider.GetInstance<IProductManager>();
                var installInfo = productManager.GetInstallInfo();
                var previousHistory = installInfo.UpdateHistoryXml;
                // A history without an UpdatesResult has nothing to remove, so the method reports
                // success without writing the file.
                if (previousHistory.UpdatesResult == null)
                {
                    return true;
                }
                // Clears only the UpdatesResult section and writes the rest of the history back to
                // the path in InstallingPaths; the result of that save is returned.
                previousHistory.UpdatesResult = null;
                return _xmlSerializer.Save(installInfo.InstallingPaths.UpdatesHistoryXmlFile, previousHistory);
            }
            catch (Exception ex)
            {
                _logger.Trace("Unable to remove local data, " + ex.Message);
                return false;
            }
        }
        #endregion

        #region Get data from environment

        internal bool IsEnvironmentPathContainsSemiColon()
        {
            // Reads the machine-level PATH variable. A null value counts as no semicolon, and a
            // value such as C:\a;C:\b returns true.
            var pathEnvironmentVariable = _environment.GetMachineEnvironmentVariable("PATH");
            return pathEnvironmentVariable != null && pathEnvironmentVariable.Contains(";");
        }
        #endregion

        #region Data extraction
        /// <summary>
        /// Extract version from core.eik file
        /// </summary>
        /// <returns>Version</returns>
        internal string ExtractVersionFromCorePackage(string coreFileName)
        {
            try
            {
                // Takes the last match of a digit, an underscore, a digit, an underscore and one
                // or more digits, so earlier look-alike parts of the path are ignored;
                // C:\kits\eikon_4_0_52055.eik gives 4_0_52055. A leading segment of two or more
                // digits keeps only its last digit, because the pattern allows one digit there.
                var version = Regex.Matches(coreFileName, @"\d_\d_\d+", RegexOptions.IgnoreCase)
                    .Cast<Match>()
                    .Select(x => x.Groups[0].Value)
                    .LastOrDefault();
                if (!String.IsNullOrWhiteSpace(version))
                {
                    // Underscores become dots, so 4_0_52055 is returned as 4.0.52055; with no
                    // match the method returns an empty string.
                    return version.Replace('_', '.');
                }
            }
            catch (Exception ex)
            {
                _logger.Trace("Unable to extract version from core package, error : " + ex.Message);
            }
            return String.Empty;
        }

        /// <summary>
        /// Extract file name from full file path
        /// </summary>
        /// <param name="coreFilePath">Full file path</param>
        /// <returns>File name</returns>
        internal string ExtractCoreFileName(string coreFilePath)
        {
            try
            {
                // Returns the first case-insensitive match of eikon_ followed by word characters
                // and .eik, for example Eikon_4_0_52055.eik from C:\dl\Eikon_4_0_52055.eik. With
                // no match FirstOrDefault gives null, while an exception gives an empty string.
                return Regex.Matches(coreFilePath, @"eikon_[\w]+\.eik", RegexOptions.IgnoreCase)
                    .Cast<Match>()
                    .Select(x => x.Groups[0].Value)
                    .FirstOrDefault();
            }
            catch (Exception exception)
            {
                _logger.Trace("Unable to extract core file name from core file path, error : " + exception.Message);
                return String.Empty;
            }
        }
        #endregion

        #region Save to local file
        /// <summary>
        /// Save data to local file.
        /// </summary>
        /// <returns>Whether or not save data to local file sucess.</returns>
        internal bool SaveToLocalFile()
        {
            using (new BlocLog("CollectUpdateDataManager.SaveToLocalFile"))
            {
                try
                {
                    // The record is serialized to JSON and then base64-encoded.
                    // RetriveDataFromLocalFile reverses these two steps, so changing one format
                    // means changing both.
                    var updatesDataJson = _jsonTool.Get(_updatesData);
                    string results;
                    if (String.IsNullOrEmpty(updatesDataJson) || !_encoding.ConvertStringToBase64(updatesDataJson, out results))
                    {
                        return false;
                    }

                    _updatesResult.UpgradeData = results;

                    // A non-empty _registerInformation parameter is also stored base64-encoded;
                    // the result of that conversion is not checked.
                    var registerInformation = _parameters.GetValue("_registerInformation") ?? String.Empty;
                    if (!String.IsNullOrEmpty(registerInformation))
                    {
                        string encodedRegisterInformation;
                        _encoding.ConvertStringToBase64(registerInformation, out encodedRegisterInformation);
                        _updatesResult.RegisterInformation = encodedRegisterInformation;
                    }

                    // The history file path here comes from the current product's ProductInfo,
                    // whereas RetriveDataFromLocalFile and DeleteLocalData reach the history
                    // through GetInstallInfo. A null current product throws and ends in the catch
                    // below.
                    var installInfo = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct().ProductInfo;
                    UpdateHistoryXml updatesXml;

                    // A history file that exists and loads keeps all its other content, and only
                    // its UpdatesResult is replaced. If the file is missing or fails to load, a
                    // new history holding just the result is built.
                    if (_file.Exists(installInfo.Paths.UpdatesHistoryXmlFile)
                        && _xmlSerializer.TryLoad(installInfo.Paths.UpdatesHistoryXmlFile, out updatesXml))
                    {
                        updatesXml.UpdatesResult = _updatesResult;
                    }
                    else
                    {
                        updatesXml = new UpdateHistoryXml
                        {
                            UpdatesResult = _updatesResult
                        };
                    }

                    // Returns the outcome of the XML save, which is logged whether it succeeds or
                    // fails.
                    var success = _xmlSerializer.Save(installInfo.Paths.UpdatesHistoryXmlFile, updatesXml);

                    _logger.Trace(success ? "Save data to local file successfully." : "Unable to save data to local file.");

                    return success;
                }
                catch (Exception ex)
                {
                    _logger.Trace("Unable to save update data to local file, error: " + ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns the folder of the first per-user install location whose path contains the
        /// current user name, or an empty string when that file does not exist.
        /// </summary>
        internal string GetCurrentUserPerUserInstallationPath()
        {
            var currentUserLogin = _environment.GetCurrentUserName();
            var productManager = ObjectProvider.GetInstance<IProductManager>();
            var perUserResults = productManager.GetPerUserInstallLocation(true);
            // Matching is a case-insensitive substring test, so the first entry, in the order the
            // product manager returns them, that contains the name wins.
            var perUserPath = perUserResults.FirstOrDefault(file => (file.IndexOf(currentUserLogin, StringComparison.OrdinalIgnoreCase) >= 0));
            return !_file.Exists(perUserPath) ? string.Empty : _path.GetDirectoryName(perUserPath);
        }
        #endregion

        #region Extract Data
        /// <summary>
        /// Extract msi version from msi log file
        /// </summary>
        /// <param name="msiLogFilePath">Path of msi log file</param>
        /// <returns>Version</returns>
        internal string ExtractMsiVersionFromLogFile(string msiLogFilePath)
        {
            try
            {
                // A missing file yields an empty string without reading anything.
                if(!_file.Exists(msiLogFilePath))
                {
                    return String.Empty;
                }

                var lines = _file.ReadAllLines(msiLogFilePath);
                // Uses the last line containing ProductVersion =, so a later entry in the log
                // overrides earlier ones.
                var productVersion = lines.LastOrDefault(line => line.Contains("ProductVersion ="));

                if (productVersion != null)
                {
                    // The pattern matches runs of digits, dots and plus signs, and the first run
                    // is returned; Property(S): ProductVersion = 4.0.52055 gives 4.0.52055. No
                    // such line gives an empty string, and a line with no match gives null.
                    return Regex.Matches(productVersion, @"[\d+\.]+")
                        .Cast<Match>()
                        .Select(x => x.Groups[0].Value)
                        .FirstOrDefault();
                }

            }
            catch (Exception exception)
            {
                _logger.Trace("Unable to extract msi version from msi log, error:" + exception.Message);
            }
            return String.Empty;
        }

        /// <summary>
        /// Extract msi return code from msi log file
        /// </summary>
        /// <param name="msiLogFilePath">Path of msi log file</param>
        /// <returns>Return code</returns>
        internal string ExtractMsiReturnCodeFromLogFile(string msiLogFilePath)
        {
            try
            {
                // No existence check is made here because SendInstallationDataToServer checks the
                // file first. A read failure is logged and turns into an empty string.
                var lines = _file.ReadAllLines(msiLogFilePath);
                var msiReturnCode = lines.LastOrDefault(line => (line.Contains("MainEngineThread is returning")));

                if (msiReturnCode != null)
                {
                    // Takes the digits that end the last line containing MainEngineThread is
                    // returning, so a line ending in is returning 0 gives 0. A line that does not
                    // end in digits gives null.
                    return Regex.Matches(msiReturnCode, @"\d+$")
                       .Cast<Match>()
                       .Select(x => x.Groups[0].Value)
                       .FirstOrDefault();
                }               
            }
            catch (Exception exception)
            {
                _logger.Trace("Unable to extract msi return code from msi log, error:" + exception.Message);
            }
            return String.Empty;
        }

        /// <summary>
        /// Extract file name in all eik file path -> Count total of file name
        /// </summary>
        /// <param name="allEikFilesName">List of file name</param>
        /// <returns>Total of file name</returns>
        internal int CountTotalExtractedFiles(string allEikFilesName)
        {
            try
            {
                // Empty entries are dropped, so a;b;;c; counts 3. A null argument throws inside
                // the try and counts 0.
                var allFileNames = allEikFilesName.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                return allFileNames.Count();
            }
            catch (Exception exception)
            {
                _logger.Trace("Unable to count total of extracted files, error:" + exception.Message);
                return 0;
            }
        }
        #endregion

        #region Mapping Process
        /// <summary>
        /// Mappping process name to use less character
        /// </summary>
        /// <param name="blockingProcesses">Original process name</param>
        /// <returns>Process name</returns>
        internal string MappingBlockingProcesses(string blockingProcesses)
        {
            string result = String.Empty;

            try
            {
                // Lower-cases the whole input and collects every executable name written in
                // parentheses; Busy: (KMAPI.EXE) (foo.exe) gives kmapi.exe and foo.exe. Names
                // containing characters other than letters, digits, underscores and dots are not
                // matched.
                ICollection<string> listBlockingProcesses = 
                    Regex.Matches(blockingProcesses.ToLower(),@"\(([\w\.]+\.exe)\)")
                    .Cast<Match>()
                    .Select(x => x.Groups[1].Value)
                    .ToList();

                foreach(var process in listBlockingProcesses)
                {
                    // Known names are replaced by their code and unknown ones are kept as they
                    // are, each followed by '|'. The example above builds KMP|foo.exe|.
                    var processItem = process.ToLower();

                    if (_processMappingDict.ContainsKey(processItem))
                    {
                        result += _processMappingDict[processItem];
                    }
                    else
                    {
                        result += process;
                    }

                    //Add | to seperate process
                    result += "|";
                }
            }
            catch (Exception ex)
            {
                _logger.Trace("Unable to map blocking process, error:" + ex.Message);
            }

            // Removes the trailing separator, giving KMP|foo.exe. No matches give an empty string,
            // and after an exception the names mapped so far are still returned.
            return result.Length > 0 ? result.Substring(0, result.Length - 1) : result;
        }

        /// <summary>
        /// if there is many reason fail by process - set reason by priority
        /// </summary>
        /// <param name="listBlockingProcess">List all blocking process that Eikon report</param>
        /// <returns>UpgradeBlockedByState after prioritize</returns>
        internal UpgradeBlockedByState PrioritizeBlockingProcess(string listBlockingProcess)
        {
            // it easier to check by add | to the end and begin of string
            listBlockingProcess = "|"+listBlockingProcess+"|";
            // Wrapping the string in '|' lets each code be matched only as a whole entry: KMP64|XL
            // becomes |KMP64|XL|, which contains |XL|, while a search for |KMP| would not match
            // inside KMP64.
            UpgradeBlockedByState upgradeBlockedByState = UpgradeBlockedByState.BlockingProcessOtherProcess; //default is other process
            // Codes are checked in a fixed priority of XL, WW, PPT, TRU, EKN, EKB and then EDM, so
            // the first one present decides the result even when others are listed. A list with
            // none of them, such as KMP|foo.exe, stays BlockingProcessOtherProcess.
            if (listBlockingProcess.Contains("|XL|"))
            {
                upgradeBlockedByState = UpgradeBlockedByState.BlockingProcessExcel;
            }
            else if(listBlockingProcess.Contains("|WW|"))
            {
                upgradeBlockedByState = UpgradeBlockedByState.BlockingProcessWord;
            }
            else if(listBlockingProcess.Contains("|PPT|"))
            {
                upgradeBlockedByState = UpgradeBlockedByState.BlockingProcessPowerPoint;
            }
            else if(listBlockingProcess.Contains("|TRU|"))
            {
                upgradeBlockedByState = UpgradeBlockedByState.BlockingProcessTrUserServiceHost;
            }
            else if (listBlockingProcess.Contains("|EKN|"))
            {
                upgradeBlockedByState = UpgradeBlockedByState.BlockingProcessEikon;
            }
            else if (listBlockingProcess.Contains("|EKB|"))
            {
                upgradeBlockedByState = UpgradeBlockedByState.BlockingProcessEikonBox;
            }
            else if (listBlockingProcess.Contains("|EDM|"))
            {
                upgradeBlockedByState = UpgradeBlockedByState.BlockingProcessEikonDM;
            }

            return upgradeBlockedByState;
        }

        
        #endregion
    }
}
