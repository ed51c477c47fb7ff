/*
 * Decides what a setup run will install, checks whether installing or uninstalling may go ahead,
 * relaunches its own executable, and writes the configuration files the product reads.
 * SetProductInfoToInstall fills the productIDToInstall, excelTargetToInstall and
 * productNameToInstall fields from a workflow XML, from the _product/_excelTarget parameters, or
 * from the instance's current values, and also loads the proxy settings. CanInstall and
 * CanUninstall read displayMode, PerMachine and the elevation state, and set withElevation when
 * they refuse. ReRun rebuilds the command line, optionally using AutoCopy to copy the executable's
 * files into a temporary folder first, and records the child's process id in _rerunPID. The
 * remaining members write the cache folder, log folder and SSO platform settings into XML files,
 * and expose the shared utility singletons.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;

using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Utilities;
using QUADARIO.EikonDM.Configuration;

using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Messages;
using QUADARIO.EikonDM.Update;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM
{
    /// <summary>
    /// Main singleton class
    /// </summary>
    internal partial class EikonDM : IEikonDM, IAssemblyValidator
    {
        /// <summary>
        /// Sets product ID and Excel target based on values passed as parameters.
        /// These value are definitive - they supersede auto-detection
        /// </summary>
        public void SetProductInfoToInstall(string pathToDirectWorkflow = "", bool isInstallByMSI = false)
        {
            // Each public method is wrapped in a BlocLog scope named "Type.Method", so the log
            // shows where the method starts and ends; returning from inside the using still closes
            // the scope.
            using (BlocLog bloc = new BlocLog(GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                try
                {
                    // When the workflow file exists, its content decides the product and the
                    // parameters are ignored. Otherwise _product and _excelTarget decide it.
                    // Either way the proxy settings are read afterwards, unless an early return or
                    // an exception stops the method first.
                    if (fileUtilities.FileExists(pathToDirectWorkflow))
                    {
                        bool hasCoreCheck = false;
                        XmlDocument xmlDoc = new XmlDocument();
                        // If the XML cannot be loaded the method returns at once, so the proxy
                        // fields are not read and the summary trace at the end is not written.
                        int load = xmlUtilities.loadDocumentFromUrl(ref xmlDoc, pathToDirectWorkflow);
                        if (load != (int)EikonDmError.EIKONDM_S_OK)
                            return;

                        // For an MSI install, the ExcelTarget, ProductID and PackageType
                        // attributes of the first <install> element are lower-cased, and a missing
                        // attribute reads as "". A PackageType of "product" stops the fallback to
                        // the current values further down.
                        if (isInstallByMSI)
                        {
                            excelTargetToInstall = xmlUtilities.GetNodeAttribute(xmlDoc.DocumentElement.SelectSingleNode("//install"), "ExcelTarget", "").ToLower();
                            productIDToInstall = xmlUtilities.GetNodeAttribute(xmlDoc.DocumentElement.SelectSingleNode("//install"), "ProductID", "").ToLower();
                            if (xmlUtilities.GetNodeAttribute(xmlDoc.DocumentElement.SelectSingleNode("//install"), "PackageType", "").ToLower() == "product") {
                                hasCoreCheck = true;
                            }
                            
                        }
                        else
                        {
                            // find the <run filename="..." /> tag and read the product from its filename attribute
                            XmlNodeList nodeList = xmlDoc.DocumentElement.SelectSingleNode("//install").ChildNodes;
                            // Every <run> child of <install> is checked, and a later matching run
                            // overwrites what an earlier one set. Only filenames that contain
                            // "Core" count. The "Excel" and "X64" tests use case-sensitive
                            // Contains, so "ExcelCoreX64" gives ID "2" and target "x64", while
                            // "Corex64" gives ID "1" and target "x86".
                            for (int i = 0; i < nodeList.Count; i++)
                            {
                                XmlNode node = nodeList[i];
                                if (node.Name == "run")
                                {
                                    string fileName = xmlUtilities.GetNodeAttribute(node, "filename", "");

                                    if (fileName.Contains("Core"))
                                    {
                                        hasCoreCheck = true;
                                        if(!fileName.Contains("Excel")) //For Eikon Core
                                        {
                                            productIDToInstall = "1";
                                            if (fileName.Contains("X64"))
                                            {
                                                excelTargetToInstall = "x64";
                                            }
                                            else
                                            {
                                                excelTargetToInstall = "x86";
                                            }
                                        }else if (fileName.Contains("Excel")) //For EEWM Core
                                        {
                                            productIDToInstall = "2";
                                            if (fileName.Contains("X64"))
                                            {
                                                excelTargetToInstall = "x64";
                                            }
                                            else
                                            {
                                                excelTargetToInstall = "x86";
                                            }
                                        }
                                    }
                                }
                            }

                        }

                        // When no core package was found, all three fields fall back to the
                        // instance's own ProductID, ExcelTarget and ProductName.
                        // productNameToInstall is only assigned on these fallback paths.
                        if (!hasCoreCheck) {
                            productIDToInstall = ProductID;
                            excelTargetToInstall = ExcelTarget;
                            productNameToInstall = ProductName;
                        }
                    }
                    else
                    {
                        // The product name is upper-cased and the target lower-cased, so "eikon64"
                        // and " x86 " are handled the same way as "EIKON64" and "x86".
                        string product = Parameters.Instance.GetValue("_product").ToUpper().Trim();
                        string target = Parameters.Instance.GetValue("_excelTarget").ToLower().Trim();

                        if (!string.IsNullOrWhiteSpace(product))
                        {
                            // A trailing bitness suffix is removed before matching, so "EIKON64"
                            // becomes "EIKON" and then ID "1". The suffix does not choose the
                            // Excel target; only _excelTarget or auto-detection does.
                            if (product.EndsWith("32") || product.EndsWith("64"))
                            {
                                product = product.Substring(0, product.Length - 2);
                            }
                            switch (product)
                            {
                                case "EIKON":
                                    productIDToInstall = "1";
                                    break;
                                case "EEWM":
                                    productIDToInstall = "2";
                                    break;
                                // An unrecognised product keeps the current product ID and name,
                                // but the Excel target below is still taken from the parameter or
                                // from auto-detection.
                                default:
                                    productIDToInstall = ProductID;
                                    productNameToInstall = ProductName;
                                    break;
                            }

                            // if _excelTarget is not provided, we will auto select based on the OS bit 
                            if (!string.IsNullOrWhiteSpace(target))
                            {
                                excelTargetToInstall = target;
                            }
                            else
                            {
                                string autoSelect = systemUtilities.AutoSelect3264Package();
                                // Only the exact answer "32" maps to "x86"; any other return
                                // value, including an empty one, selects "x64".
                                excelTargetToInstall = autoSelect == "32" ? "x86" : "x64";
                            }
                        }
                        else
                        {
                            productIDToInstall = ProductID;
                            excelTargetToInstall = ExcelTarget;
                            productNameToInstall = ProductName;
                        }
                    }

                    // The password goes through SetProxyPassword and is read back with
                    // GetProxyPassword, so it is not kept in a plain field here like the URL and
                    // user name.
                    proxyServerUrl = Parameters.Instance.GetValue("_proxyServer").Trim();
                    proxyUsername = Parameters.Instance.GetValue("_proxyUsername").Trim();
                    string proxyPassword = Parameters.Instance.GetValue("_proxyPassword").Trim();
                    SetProxyPassword(proxyPassword);

                }
                catch (Exception e)
                {
                    // An exception is only traced, and whatever fields were assigned before the
                    // throw keep their new values.
                    logger.Trace(e.Message);
                }

                logger.Trace("excelTargetToInstall={0}", excelTargetToInstall);
                logger.Trace("productIDToInstall={0}", productIDToInstall);
                logger.Trace("productNameToInstall={0}", productNameToInstall);
                logger.Trace("proxyServerUrl={0}", proxyServerUrl);
                logger.Trace("proxyUsername={0}", proxyUsername);
                // Only the password's length is logged, as asterisks; for example, "abc" is logged
                // as "***".
                logger.Trace("proxyPassword={0}", new string('*', GetProxyPassword().Length));
            }
        }

        /// <summary>
        /// Separate inputString into namePart and versionPart parts.
        /// Example: "EikonExcelCompatibility81" --> namePart = "EikonExcelCompatibility" and versionPart = "81" 
        /// </summary>
        /// <param name="inputStingID"></param>
        /// <param name="namePart"></param>
        /// <param name="versionPart"></param>
        /// <returns></returns>
        public int SeparateStringID(string inputStingID, ref string namePart, ref string versionPart)
        {
            using (new BlocLog(GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                try
                {
                    // The split happens at the first digit anywhere in the string, so "Abc12x"
                    // gives namePart "Abc" and versionPart "12x". "81Abc" gives namePart "" and
                    // versionPart "81Abc".
                    int index = inputStingID.IndexOfAny("0123456789".ToCharArray());
                    if (index >= 0)
                    {
                        namePart = inputStingID.Substring(0, index);
                        versionPart = inputStingID.Substring(index);
                    }
                    else
                    {
                        // When there is no digit, versionPart is not assigned, so the caller's
                        // value is left as it was. A null input throws inside the try and is
                        // returned as E_FAIL.
                        namePart = inputStingID;
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                    return (int)EikonDmError.EIKONDM_E_FAIL;
                }
                return (int)EikonDmError.EIKONDM_S_OK;
            }
        }

        private string CleanPath(string url, string containingFolder)
        {
            // The url is resolved against containingFolder by GetFullFilename before trimming, so
            // a relative entry becomes a full path under that folder.
            url = FileUtilities.GetFullFilename(containingFolder, url);

            // trim superfluous backslash at the end
            string cleanPath = "";
            // TrimEnd removes every trailing backslash, not just one, so "C:\Dir\\" becomes
            // "C:\Dir" and a drive root "C:\" becomes "C:".
            cleanPath = url.TrimEnd(new char[] { '\\' });

            return cleanPath;

        }

        public string GetFriendlyName1(string friendlyName)
        {
            // Only the text before the first carriage return is kept, and " (vX.Y.Z)" is appended,
            // built from TargetVersion by GetThreePartVersion. For example, "Name\r\nNotes"
            // becomes "Name (v" plus the three-part version plus ")".
            if (friendlyName.Contains("\r"))
            {
                string[] friendlyNameSplitted = friendlyName.Split(new char[] { '\r' });
                if (friendlyNameSplitted.Length > 1)
                {
                    return friendlyNameSplitted[0] + " (v" + GetThreePartVersion(TargetVersion) + ")";
                }
            }
            return friendlyName + " (v" + GetThreePartVersion(TargetVersion) + ")";
        }

        public bool RestrictedUserHasNoRightToConfigure
        {
            get
            {
                return restrictedUserHasNoRightToConfigure;
            }
        }

        public string GetMessage(string messageId)
        {
            try
            {
                // The culture is created once and cached in theCultureInfo. If "en-US" cannot be
                // created, the current UI culture is used instead.
                if (theCultureInfo == null)
                {
                    try
                    {
                        theCultureInfo = new CultureInfo("en-US"); // force US English for our messages
                    }
                    catch
                    {
                        theCultureInfo = CultureInfo.CurrentUICulture; // fall back to default culture
                    }
                }
                // This changes the calling thread's UI culture on every call, and the change
                // persists after the method returns. ResourceManager.GetString with no culture
                // argument uses this culture.
                Thread.CurrentThread.CurrentUICulture = theCultureInfo;
                // GetString returns null for an unknown id. Any exception during the lookup ends
                // in the catch, which returns an empty string.
                return Messages.Messages.ResourceManager.GetString(messageId);
            }
            catch { }
            return string.Empty;
        }

        public string GetMessage1(string messageId, params object[] arg)
        {
            string message = GetMessage(messageId);
            // Only non-blank messages are formatted, so a null or empty message is returned
            // unchanged. A FormatException from mismatched placeholders is not caught here and
            // reaches the caller.
            if (!string.IsNullOrWhiteSpace(message))
            {
                message = string.Format(message, arg);
            }
            return message;
        }

        public int CanInstall(ref String reason)
        {
            using (new BlocLog(GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                // The checks below run in a fixed order and the first one that matches decides the
                // result. Recovery always allows the install, even before the privilege check.
                var obj = ObjectProvider.GetInstance<IParameters>();
                var updateService = ObjectProvider.GetInstance<IUpdateService>();

                var calledByCheckUpdate = obj.GetValue("_calledByCheckUpdate");
                // Both values are read before the recovery check, so the update service is queried
                // even when recovery makes the answer Yes.
                var serviceHasPrivilege = updateService.IsEikonUpdateServiceLogOnHasPrivilege();

                IEikonDM eikonDM = ObjectProvider.GetInstance<IEikonDM>();
                if (eikonDM.IsRecovered)
                {
                    Logger.Trace("CanInstall(): Yes (Recovery).");
                    return (int)EikonDmError.EIKONDM_S_OK;
                }
                
                // Called by CheckUpdate
                if (PerMachine && calledByCheckUpdate == "1" && !serviceHasPrivilege)
                {
                    Logger.Trace("CanInstall(): Yes (calledByCheckUpdate && serviceHasPrivilege).");
                    return (int)EikonDmError.EIKONDM_S_OK;
                }

                // A per-machine rollback under the same service condition is allowed, and it also
                // sets _runByService to "1" as a side effect for the code that runs later.
                if (PerMachine && ObjectProvider.GetInstance<IParameters>().GetValue("_execute") == "ROLLBACK" && !serviceHasPrivilege)
                {
                    Logger.Trace("CanInstall(): Yes (Rollback && serviceHasPrivilege).");
                    obj.SetValue("_runByService", "1", "n/a");
                    return (int)EikonDmError.EIKONDM_S_OK;
                }
                // Per Machine & Cannot Elevate & User is not Admin
                if (PerMachine && !CanElevate() && !UserIsAdmin)
                {
                    reason = GetMessage("CHECK_CONFIG_NOT_ADMIN_MSG");
                    Logger.Trace("CanInstall (): No - {0}", reason);
                    // withElevation is only changed on this refusal path; every other path leaves
                    // it as it was.
                    this.withElevation = configWithElevation;
                    return (int)EikonDmError.EIKONDM_E_ADMINREQ; // user is not admin and cannot elevate => he/she is restricted
                }

                // Reconfigure with a known target version is accepted before the "disabled" check,
                // so a reconfigure run cannot be refused because of the disabled mode.
                if (displayMode == "reconfigure" && targetVersion != "")
                {
                    Logger.Trace("CanInstall(): Maybe - Target version found");
                    return (int)EikonDmError.EIKONDM_S_OK;
                }

                if (displayMode == "disabled")
                {
                    Logger.Trace("CanInstall(): No - " + disabledReason);
                    reason = disabledReason;
                    return (int)EikonDmError.EIKONDM_E_FAIL;
                }

                Logger.Trace("CanInstall(): Yes.");
                // reason is cleared only on this final path. The earlier successful returns leave
                // the caller's reason string untouched.
                reason = "";
                return (int)EikonDmError.EIKONDM_S_OK;
            }
        }

        public void Rebuild()
        {
            using (new BlocLog(GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                // freshInstallFlag is saved here and restored after Retrieve, so re-detection
                // cannot change it.
                bool savedFreshInstallFlag = this.freshInstallFlag;

                // -----------------------------
                UserIsRestricted = !UserIsAdmin;
                Logger.Trace("--------------------------------------");
                Logger.Trace("Trying to detect TRD");

                // Retrieve resets the detected state and runs detection again. UserIsRestricted is
                // set before this call, so detection already sees it.
                Retrieve();
                // -----------------------------

                this.freshInstallFlag = savedFreshInstallFlag;
            }
        }
        private void Retrieve()
        {
            using (new BlocLog(GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {

                // Reset runs first so detection starts from a clean state. FindTrd6 then fills the
                // detected values.
                Reset();
  
                FindTrd6();

                // When the root XML is missing, a recovery attempt is made. Detection runs a
                // second time only if the recovery reports S_OK, so the values it finds include
                // the recovered file.
                if (!fileUtilities.FileExists(EikonRootXMLPath))
                {
                    if (RecoverEikonRootXml() == (int)EikonDmError.EIKONDM_S_OK)
                    {
                        FindTrd6();
                    }
                }
            }
        }

        public int CanUninstall(bool tryingToUninstall, ref string reason)
        {
            using (new BlocLog(GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                // The result starts as E_UNEXPECTED. The checks below record a refusal in both
                // reason and result, and a later refusal overwrites an earlier one.
                int result = (int)EikonDmError.EIKONDM_E_UNEXPECTED;
                // withElevation is cleared on every call and set again only when elevation is the
                // reason for refusing.
                withElevation = false;
                if (!IsEikon3xInstalled)
                {
                    // As written, this condition is true when displayMode is "side-by-side" or
                    // "install", whatever the value of tryingToUninstall.
                    if (displayMode == "side-by-side" || displayMode == "install" || displayMode == "side-by-side" && !tryingToUninstall)
                    {
                        reason = GetMessage("CHECK_PRODUCT_NOT_INSTALLED_MSG");
                        Logger.Trace("CanUninstall ({0}): No - {1}", tryingToUninstall, reason);
                        result = (int)EikonDmError.EIKONDM_E_NOT_INSTALLED;
                    }
                }

                // Machine scope is detected either from PerMachine or from the previous
                // configuration's install type "MACHINE", compared without regard to case.
                if (PerMachine || PreEikon4Config.InstallType.Equals("MACHINE", StringComparison.OrdinalIgnoreCase))
                {
                    if (!CanElevate() && !UserIsAdmin)
                    {
                        reason = GetMessage("ELEVATION_REQUIRED_UNINSTALL");
                        Logger.Trace("CanUninstall ({0}): No - {1}", tryingToUninstall, reason);
                        withElevation = configWithElevation;
                        result = (int)EikonDmError.EIKONDM_E_ADMINREQ; // user is not admin and cannot elevate => he/she is restricted
                    }
                }

                // The final answer depends on reason, not on result. If reason is still "" here,
                // every earlier refusal is overridden with S_OK. If the caller passed in a
                // non-empty reason and nothing refused, E_UNEXPECTED is returned.
                if (reason == "")
                {
                    Logger.Trace("CanUninstall ({0}): Yes ", tryingToUninstall);
                    result = (int)EikonDmError.EIKONDM_S_OK;
                }

                return result;
            }

        }
        public bool IsReRun()
        {
            using (new BlocLog(GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                bool result = false;

                // ReRun adds _rerun=1 to the child's arguments, so in a relaunched process this
                // returns true.
                if (Parameters.Instance.GetValue("_rerun") == "1")
                {
                    result = true;
                }

                Logger.Trace("IsReRun() -> {0}", result);

                return result;
            }
        }

        public string ReRun(bool copy, bool elevate, string param = "", bool useSameLog = false, bool waitForExit = false, string targetFolderName = "")
        {
            using (new BlocLog(GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                // The method returns "" on success and an error message otherwise; it reports
                // failure through that message rather than by throwing.
                string error = "";

                try
                {
                    // ELVIS-16946 Perform a "synchronous" call to msiexec /i ... when installing via UI.
                    // The "standard" call is asynchronous and introduced from Eikon 3.1
                    // Forcing synchronous call allows the installer to present the dialog message if the installation had to be rolled back because e.g. of missing privileges for first elevation dialog message.
                    // Unfortunately, it also introduces the possibility that the dialog appears blank in case the EDM process had to be terminated.
                    if (Parameters.Instance.GetValue("_calledByInstaller") == "1")
                        waitForExit = true;

                    // The "runas" verb is used only when a non-admin user asks for elevation on
                    // Vista or later. Admins, or calls with elevate false, start with no verb, so
                    // the child runs with the same rights as the current process.
                    string elevationType = "";
                    if (!UserIsAdmin)
                    {
                        if (elevate)
                        {
                            if (SystemUtilities.IsRunningVista())
                            {
                                elevationType = "runas";
                            }
                            else
                            {
                                // Elevation on an older system returns at once with this message,
                                // and no process is started.
                                error = "Windows Vista or more required to elevate.";
                                Logger.Warning(error);
                                return error;
                            }
                        }
                    }

                    string pathToExe = "";
                    // With copy set, the executable's files are first copied to a temporary
                    // folder, so that the relaunched process runs from there and can delete
                    // itself. Otherwise the running executable is started again.
                    if (copy) // copy exe to temp folder for self-deletion
                    {
                        string myError = "AutoCopy failed - ";
                        if (!AutoCopy(ref pathToExe, ref myError, targetFolderName))
                        {
                            error = myError;
                            return error;
                        }
                    }
                    else
                    {
                        pathToExe = SystemUtilities.GetExecFile();
                    }

                    // This also catches the case where AutoCopy succeeded but found no EikonDM.exe
                    // and left pathToExe empty.
                    if (!fileUtilities.FileExists(pathToExe))
                    {
                        error = "File doesn't exist : \"" + pathToExe + "\"";
                        return error;
                    }

                    // The child receives the current command line joined with single spaces,
                    // followed by the markers below. Example: original "a=1", copy true,
                    // useSameLog false, empty param, and PID 1234 give "a=1 _deleteSelf=1 _rerun=1
                    // _killRDMC=0 _sameLog=0 _waitPid=1234 _sso=<current _sso>".
                    string args = string.Empty;
                    string[] cmdLineArgs = Parameters.Instance.GetCommandLine();
                    if (cmdLineArgs != null)
                    {
                        args = string.Join(" ", Parameters.Instance.GetCommandLine());
                    }

                    if (copy)
                    {
                        args += " _deleteSelf=1";    // used by new EDM executable
                    }

                    args += " _rerun=1";
                    args += " _killRDMC=0";

                    if (useSameLog)
                    {
                        string _logFilePath = "";
                        string _logFileName = "";

                        _logFilePath = Parameters.Instance.GetValue("_logFilePath");
                        _logFileName = Parameters.Instance.GetValue("_logFileName");

                        // The Contains test looks at the whole argument string, so any existing
                        // text containing "_logFilePath" stops this value from being added.
                        if (!args.Contains("_logFilePath"))
                            args = args + " _logFilePath=\"" + _logFilePath + "\"";
                        if (!args.Contains("_logFileName"))
                            args = args + " _logFileName=\"" + _logFileName + "\"";

                        args += " _sameLog=1";
                    }
                    else
                    {
                        args += " _sameLog=0";
                    }

                    // The current process id is added so the child can wait for this process,
                    // unless the caller's param already supplies _waitPid. Only param is checked
                    // here, not the inherited arguments.
                    if (!param.Contains("_waitPid="))
                    {
                        args = args + " _waitPid=" + SystemUtilities.GetCurrentProcessID();
                    }

                    if (param != "")
                    {
                        args = args + " " + param;
                    }

                    // The _sso value is propagated only when no _sso= is present yet, either
                    // inherited or in param.
                    if (!args.Contains("_sso="))
                    {
                        args = args + " _sso=" + Parameters.Instance.GetValue("_sso"); // propagate same platform choice
                    }

                    //ALPM-120602 Start : Environment variable handling during rerun
                    try
                    {
                        // The current environment variables are exported to
                        // ExportEnvironmentVariables.xml, in the folder of
                        // AssemblyConfigurationPath after parameter expansion. Any old export is
                        // deleted first, and the file path is passed on only if the save reports
                        // S_OK.
                        string environmentTempFolder = FileUtilities.GetDirectoryName(AssemblyConfigurationPath);
                        Parameters.Instance.Expand(ref environmentTempFolder);
                        if (!FileUtilities.FolderExists(environmentTempFolder))
                            FileUtilities.MakeDir(environmentTempFolder);

                        string exportFilePath = FileUtilities.Combine(environmentTempFolder, "ExportEnvironmentVariables.xml");
                        if (FileUtilities.FileExists(exportFilePath))
                            FileUtilities.RemoveFile(exportFilePath);

                        // Exceptions in this block are swallowed, so a failed export only means
                        // that _envVarFilePath is missing from the child's arguments.
                        int saveCurrentToFileReturnValue = envVariablesUtilities.SaveCurrentToFile(exportFilePath);
                        if (saveCurrentToFileReturnValue == (int)EikonDmError.EIKONDM_S_OK)
                            args = args + " _envVarFilePath=\"" + exportFilePath + "\"";
                    }
                    catch (Exception) { };
                    //ALPM-120602 End


                    Logger.Information("Ready to restart Deployment Manager...");
                    Logger.Information("Rerun with parameters: {0}", args);


                    ProcessStartInfo start = new ProcessStartInfo();
                    start.FileName = pathToExe;
                    start.Arguments = args;
                    start.WindowStyle = ProcessWindowStyle.Normal;
                    // An empty Verb starts the process normally; "runas" asks Windows for
                    // elevation.
                    start.Verb = elevationType;
                    start.CreateNoWindow = true;

                    var process = SecureProcess.Start(start);

                    // When waitForExit is set, this call blocks until the child has exited, and
                    // only then records the child's id.
                    if (waitForExit && process != null)
                    {
                        process.WaitForExit();
                    }
                    if (process != null)
                    {
                        // _rerunPID holds the child's process id, or "-1" when no process object
                        // came back. In that case an error message is also returned.
                        Parameters.Instance.SetValue("_rerunPID", process.Id.ToString(), "rerun");
                        Logger.Trace("Launched process id = {0}", process.Id.ToString());
                    }
                    else
                    {
                        Parameters.Instance.SetValue("_rerunPID", "-1", "rerun");
                        Logger.Trace("Launched process id = {0}", "-1");
                        error += string.Format("Error while executing [{0}]", pathToExe);
                    }

                }
                catch (Win32Exception e1)
                {
                    int errCode = e1.NativeErrorCode;
                    // Native error code 1223 is reported with the not-admin message; any other
                    // Win32 failure returns the exception text.
                    if (errCode == 1223)
                    {
                        error = GetMessage("CHECK_CONFIG_NOT_ADMIN_MSG");
                        Logger.Error(string.Format("Failed with {0}", e1.Message));
                    }
                    else
                    {
                        error = e1.Message;
                        Logger.Error(string.Format("Failed with {0}", e1.Message));
                    }
                }
                catch (Exception e2)
                {
                    error = e2.Message;
                    Logger.Error(string.Format("Failed with {0}", e2.Message));
                }

                return error;
            }
        }

        public bool AutoCopy(ref string pathToExe, ref string error, string targetFolderName)
        {
            using (new BlocLog(GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                // Each failure below returns false with a message in error, and asks for the
                // target folder to be removed at the next reboot.
                error = "";

                // With no target given, a fresh randomly named EikonDM_ folder under TempPath is
                // used. Existing EikonDM_* folders there are removed before the new one is
                // created.
                if (String.IsNullOrWhiteSpace(targetFolderName))
                {
                    targetFolderName = fileUtilities.Combine(TempPath, "EikonDM_" + Path.GetRandomFileName());
                    //remove "EikonDM*" folders in Temp folder for cleaning 
                    fileUtilities.RemoveFoldersByPattern(TempPath, "EikonDM_*", false);
                }

                // MakeDir must succeed before anything is copied; otherwise the method stops here
                // without scheduling any removal.
                if (!FileUtilities.MakeDir(targetFolderName))
                {
                    error = error + "Could not create directory: ";
                    error = error + targetFolderName;
                    return false;
                }

                // Sources are resolved two levels above the executable: the executable's folder,
                // then that folder's parent. Entries in the list file are relative to this second
                // folder.
                string sourceFolder = "";
                string firstParentFolder = "";
                string secondParentFolder = "";

                // gets main exe filename
                sourceFolder = SystemUtilities.GetExecFile();

                // gets parent folder of exe; normally, it is <cdrom>\Controller
                firstParentFolder = FileUtilities.GetParentFolder(sourceFolder);

                // gets parent folder of Controller; normally, it is <cdrom>\
                secondParentFolder = FileUtilities.GetParentFolder(firstParentFolder);

                Logger.Information("Copying Deployment Manager files from {0} to {1}", secondParentFolder, targetFolderName);

                // copy neeeded files...
                string xmlPathRequiredFiles = Path.Combine(firstParentFolder, "NeededFilesForEikonDM.xml");

                // load xml file
                XmlDocument doc = new XmlDocument();
                int load = XmlUtilities.loadDocumentFromUrl(ref doc, xmlPathRequiredFiles);
                if (load != (int)EikonDmError.EIKONDM_S_OK)
                {
                    error = string.Format("Could not load the xml file : {0}", xmlPathRequiredFiles);
                    // request remove the target folder at next reboot (in case some files are locked)
                    fileUtilities.RecursiveRemoveFolderAtReboot(targetFolderName);
                    return false;
                }

                // ------------------------- create folder if any -----------------------
                XmlNodeList nodes = doc.DocumentElement.SelectNodes("//folder");
                string fileOrFolderToCreate = "";
                // Every non-empty <folder> entry is created under the target, so that the file
                // copies below have their directories in place.
                for (int i = 0; i < nodes.Count; i++)
                {
                    fileOrFolderToCreate = nodes[i].InnerText;
                    if (fileOrFolderToCreate != "")
                    {
                        fileOrFolderToCreate = Path.Combine(targetFolderName, fileOrFolderToCreate);
                        if (!FileUtilities.MakeDir(fileOrFolderToCreate))
                        {
                            error = string.Format("Failed to create Directory : {0}", fileOrFolderToCreate);
                            // request remove the target folder at next reboot (in case some files are locked)
                            fileUtilities.RecursiveRemoveFolderAtReboot(targetFolderName);
                            return false;
                        }
                    }
                    fileOrFolderToCreate = "";
                }

                // ------------------------- copy files -----------------------
                nodes = doc.DocumentElement.SelectNodes("//file");
                fileOrFolderToCreate = "";
                string fullPathToFileToCopy = "";
                string fullPathToTargetFile = "";
                string[] filesToCopy = null;
                // Entries containing * or ? are searched under the source root. Each match is
                // copied into the folder that the pattern's own path points to, keeping the
                // match's file name. For example, "Controller\*.dll" puts every matching dll into
                // target\Controller\.
                for (int i = 0; i < nodes.Count; i++)
                {
                    fileOrFolderToCreate = nodes[i].InnerText;
                    if (fileOrFolderToCreate != "")
                    {
                        if (fileOrFolderToCreate.Contains("*") || fileOrFolderToCreate.Contains("?"))
                        {
                            filesToCopy = FileUtilities.SearchFileByPattern(secondParentFolder, fileOrFolderToCreate, true);
                            if (filesToCopy != null)
                            {
                                for (uint j = 0; j < filesToCopy.Length; j++)
                                {
                                    fullPathToTargetFile = Path.Combine(FileUtilities.GetParentFolder(Path.Combine(targetFolderName, fileOrFolderToCreate)), FileUtilities.GetFileName(filesToCopy[j]));
                                    if (!FileUtilities.CopyFile(filesToCopy[j], fullPathToTargetFile, true))
                                    {
                                        // A failed copy is tolerated only when the entry has
                                        // optional="1"; the attribute defaults to "0".
                                        if (XmlUtilities.GetNodeAttribute(nodes[i], "optional", "0") != "1")
                                        {
                                            error = string.Format("Failed to copy files : {0}", filesToCopy[j]);
                                            // request remove the target folder at next reboot (in case some files are locked)
                                            fileUtilities.RecursiveRemoveFolderAtReboot(targetFolderName);
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A plain entry keeps its relative path, so "Controller\a.dll" is
                            // copied from source root\Controller\a.dll to target\Controller\a.dll.
                            fullPathToFileToCopy = Path.Combine(secondParentFolder, fileOrFolderToCreate);
                            fullPathToTargetFile = Path.Combine(targetFolderName, fileOrFolderToCreate);
                            if (!FileUtilities.CopyFile(fullPathToFileToCopy, fullPathToTargetFile, true))
                            {
                                if (XmlUtilities.GetNodeAttribute(nodes[i], "optional", "0") != "1")
                                {
                                    error = string.Format("Failed to copy files : {0}", fullPathToFileToCopy);
                                    // request remove the target folder at next reboot (in case some files are locked)
                                    fileUtilities.RecursiveRemoveFolderAtReboot(targetFolderName);
                                    return false;
                                }
                            }
                        }
                    }
                    fileOrFolderToCreate = "";
                    fullPathToFileToCopy = "";
                    fullPathToTargetFile = "";
                }

                // The first EikonDM.exe found in the copied tree becomes pathToExe. If none is
                // found, pathToExe is left as passed in, and ReRun's existence check then reports
                // it.
                string[] locatedFile = fileUtilities.SearchFileByPattern(targetFolderName, "EikonDM.exe", true);
                if (locatedFile.Length > 0)
                {
                    pathToExe = locatedFile[0];
                }

                // request remove the target folder at next reboot (in case some files are locked)
                fileUtilities.RecursiveRemoveFolderAtReboot(targetFolderName);

                // Even on success the target folder is already scheduled for removal at the next
                // reboot, so the copy only lasts until then.
                return true;
            }
        }

        /// <summary>
        /// Every access returns the Logger singleton; nothing is cached on the instance.
        /// </summary>
        public ILogger logger
        {
            get
            {
                return QUADARIO.EikonDM.Log.Logger.Instance;
            }
        }
        public IFileUtilities fileUtilities
        {
            get
            {
                // fileUtilities, xmlUtilities and parameters store the singleton in a backing
                // field the first time they are read. A value assigned to that field beforehand is
                // kept and used instead.
                return _fileUtilities ?? (_fileUtilities = Utilities.Utilities.Instance);
            }
        }
        public IStringUtilities stringUtilities
        {
            get
            {
                // The same Utilities.Utilities.Instance object serves the string, file, XML,
                // system, MSI and registry interfaces.
                return Utilities.Utilities.Instance;
            }
        }
        public IXmlUtilities xmlUtilities
        {
            get
            {
                return _xmlUtilities ?? (_xmlUtilities = Utilities.Utilities.Instance);
            }
        }
        public ISystemUtilities systemUtilities
        {
            get
            {
                return Utilities.Utilities.Instance;
            }
        }
        public IParameters parameters
        {
            get
            {
                return _parameters ?? (_parameters = Parameters.Instance);
            }
        }
        public IMSIUtilities msiUtilities
        {
            get
            {
                return Utilities.Utilities.Instance;
            }
        }
        public IRegUtilities regUtilities
        {
            get
            {
                return Utilities.Utilities.Instance;
            }
        }
        public IEnvVariablesUtilities envVariablesUtilities
        {
            get { return EnvVariablesUtilities.Instance; }
        }
        public string watchDogFileName
        {
            get
            {
                // This is a fixed file name; it does not depend on any configuration.
                return "goodcopy.txt";
            }
        }
        public bool IsSilentMode()
        {
            // Silent mode is on only when _silentMode is exactly "1".
            return parameters.GetValue("_silentMode") == "1";
        }

        public int SetLocalCacheFolder(string localCacheFolder)
        {
            // Both the read and the write go to defXml, whose path is traced first.
            Logger.Trace("Path to Eikon.xml is {0}.", defXml);

            XmlDocument doc = new XmlDocument();
            int load = XmlUtilities.loadDocumentFromUrl(ref doc, defXml);
            if (load != (int)EikonDmError.EIKONDM_S_OK)
                return (int)EikonDmError.EIKONDM_E_FAIL;

            // A trailing slash is added before the folder is stored in the field and in
            // AppTempFolder. The field is updated even if the XML save then fails.
            FileUtilities.AddTrailingSlash(ref localCacheFolder);
            this.localCacheFolder = localCacheFolder;

            int result = 0; // result is used to store results of method calls from now on.
            // The save runs only if setting the node text reports S_OK, so the returned code is
            // that of the first step that failed.
            result = XmlUtilities.SetNodeChildText(doc.DocumentElement, "AppTempFolder", localCacheFolder);
            if (result == (int)EikonDmError.EIKONDM_S_OK)
                result = XmlUtilities.saveDocument(doc, defXml, true);
            return result;
        }

        public IConfigurationManager configurationManager
        {
            get
            {
                return ConfigurationManager.Instance;
            }
        }
        public ILoadDesktop loadDesktop
        {
            get
            {
                return LoadDesktop.Instance;
            }
        }
        public bool NeedToRestoreRealtimeConfig
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Return next value for log folder, based on the following precedence:
        /// 1. RDE_LOG_PATH
        /// 2. DefaultLogFolder
        /// </summary>
        /// <returns></returns>
        public string GetNextLogFolder()
        {
            // check RDE_LOG_PATH
            string rdeLogPath = Parameters.Instance.GetValue("RDE_LOG_PATH");
            // When RDE_LOG_PATH is blank, DefaultLogFolder is returned unchanged. Otherwise a
            // relative RDE_LOG_PATH is resolved against DefaultLogFolder by
            // GetFullFilenameNoExpand.
            string appDataFolderLogPath = DefaultLogFolder;
            if (string.IsNullOrWhiteSpace(rdeLogPath))
            {
                return appDataFolderLogPath;
            }

            rdeLogPath = FileUtilities.GetFullFilenameNoExpand(appDataFolderLogPath, rdeLogPath);

            // The trailing slash is removed only from the RDE_LOG_PATH result, not from the
            // default folder returned above.
            rdeLogPath = FileUtilities.RemoveTrailingSlash(rdeLogPath);

            return rdeLogPath;
        }

        /// <summary>
        /// Set Log folder in msgq xml
        /// If value is expandable and does not exist, it is created
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int SetLogFolder(string value)
        {
            // A development install is logged at error level but still reported as S_OK, and no
            // file is changed.
            if (installType == "development")
            {
                QUADARIO.EikonDM.Log.Logger.Instance.Error("=== [DEV] DEVELOPMENT installation detected - Log folder not set ===");
                return (int)EikonDmError.EIKONDM_S_OK;
            }

            string expandedValue = string.Empty;
            int result = (int)EikonDmError.EIKONDM_S_OK;

            // if we got a template arg (e.g. "%appdata%/blabla"), create the folder if needed
            if (Parameters.Instance.IsExpandable(value))
            {
                // The expanded path is only used to make sure the folder exists. The unexpanded
                // template is what gets written, so for example "%appdata%\Logs" is stored as it
                // was given.
                Parameters.Instance.Expand(value, ref expandedValue);

                // make sure that it exists
                if (!FileUtilities.MakeDir(expandedValue))
                    return (int)EikonDmError.EIKONDM_E_FAIL;

                // if it still does not exist, error
                if (!FileUtilities.FolderExists(expandedValue))
                    return (int)EikonDmError.EIKONDM_E_FAIL;
            }

            XmlDocument doc = new XmlDocument();
            // If defXml does not exist, nothing is written and S_OK is returned.
            if (FileUtilities.FileExists(defXml))
            {
                // load xml file
                doc = new XmlDocument();
                result = XmlUtilities.loadDocumentFromUrl(ref doc, defXml);
                if (result != (int)EikonDmError.EIKONDM_S_OK)
                    return result;

                // MSGQ config uses statement like <LogFolder>${LOGPATH}</LogFolder> marked as CDATA, central logging APIs escapes the value... Ref: ELVIS-17704
                XmlUtilities.SetNodeChildText(doc.DocumentElement, "LogFolder", System.Security.SecurityElement.Escape(value));
                result = XmlUtilities.saveDocument(doc, defXml, false);
            }
            return result;
        }

        /// <summary>
        /// Get current Log folder in msgq xml
        /// </summary>
        /// <param name="logFolderReturn"></param>
        /// <returns></returns>
        public int GetLogFolder(ref string logFolderReturn)
        {
            int load = 0;
            XmlDocument doc = new XmlDocument();

            // The value is read from eikonXmlLocation, not from defXml, which is the file that
            // SetLogFolder and SetLocalCacheFolder write.
            load = XmlUtilities.loadDocumentFromUrl(ref doc, eikonXmlLocation);
            if (load != (int)EikonDmError.EIKONDM_S_OK)
                return load;

            string logFolder = XmlUtilities.GetNodeChildText(doc.DocumentElement, "LogFolder", string.Empty);
            // A missing or empty LogFolder returns E_FAIL, and logFolderReturn is left untouched
            // on every failure path.
            if (logFolder == string.Empty)
                return (int)EikonDmError.EIKONDM_E_FAIL;

            logFolderReturn = logFolder;

            return (int)EikonDmError.EIKONDM_S_OK;
        }

        public bool WriteConfigPlatform(string destinationFolder, string platformConfig, bool IsInstallFolder)
        {
            using (new BlocLog(GetType().Name + "." + MethodInfo.GetCurrentMethod().Name))
            {
                // create folder if needed
                if (FileUtilities.MakeDir(destinationFolder))
                {
                    string ssoConfigFile = FileUtilities.Combine(destinationFolder, "SSOConfig.xml");
                    // "DEFAULT" and "PROD" are matched case-sensitively, while ThisPlatformKnown
                    // ignores case. A lower-case "prod" therefore takes the resource path and
                    // loads SSOConfig_PROD.xml.
                    if (platformConfig == "DEFAULT")
                    {
                        // In the install folder, DEFAULT means that no SSOConfig.xml is present,
                        // so an existing one is deleted. Outside it, DEFAULT changes nothing and
                        // returns true.
                        if (IsInstallFolder)
                        {
                            if (!FileUtilities.FileExists(ssoConfigFile))
                            {
                                QUADARIO.EikonDM.Log.Logger.Instance.Information("Platform already set to {0}(removed from '{1}')", platformConfig, destinationFolder);
                            }
                            else
                            {
                                if (!(FileUtilities.RemoveFile(ssoConfigFile)))
                                {
                                    QUADARIO.EikonDM.Log.Logger.Instance.Error("Cannot delete file {0}", ssoConfigFile);
                                    return false;
                                }
                                QUADARIO.EikonDM.Log.Logger.Instance.Information("Platform set to {0}, sso config file removed from '{1}'", platformConfig, destinationFolder);
                            }
                        }
                        else
                        {
                            QUADARIO.EikonDM.Log.Logger.Instance.Information("Default platform already set in installation mode");
                            return true;
                        }
                    }
                    else
                    {
                        if (ThisPlatformKnown(platformConfig))
                        {
                            try
                            {
                                // PROD is a special case, it is sufficient to remove any sso config file, because the default is production platform (Alpha, Beta or Production)
                                if (platformConfig == "PROD")
                                {
                                    // PROD is set by deleting SSOConfig.xml; the result of the
                                    // delete is ignored and true is returned.
                                    FileUtilities.RemoveFile(ssoConfigFile);
                                    return true;
                                }

                                XmlDocument doc = new XmlDocument();
                                // The platform file is an embedded resource named SSOConfig_
                                // followed by the upper-cased platform and ".xml". A missing
                                // resource makes the StreamReader constructor throw, and the catch
                                // turns that into false.
                                using (StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("QUADARIO.EikonDM.Configuration.ResourcesXML.SSOConfig_" + platformConfig.ToUpper() + ".xml")))
                                {
                                    doc.LoadXml(reader.ReadToEnd());
                                    // The resource is parsed and saved again, so SSOConfig.xml is
                                    // written in XmlDocument's serialisation rather than as a byte
                                    // copy, and it overwrites any existing file.
                                    doc.Save(ssoConfigFile);
                                    QUADARIO.EikonDM.Log.Logger.Instance.Information("Platform set to {0} (destination folder = '{1}')", platformConfig, destinationFolder);
                                    return true;
                                }
                            }
                            catch (Exception)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            QUADARIO.EikonDM.Log.Logger.Instance.Error("Unknown platform {0}", platformConfig);
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
                // This is reached only for DEFAULT in the install folder, after the file was found
                // absent or was deleted.
                return true;
            }
        }

        public bool ThisPlatformKnown(string platformConfig)
        {
            // The name is upper-cased before the lookup, so matching ignores case; a null argument
            // throws here.
            platformConfig = platformConfig.ToUpper();
            // Twelve names are accepted. DEFAULT is not among them because WriteConfigPlatform
            // handles it before asking.
            string[] knownPlatforms = {"ALPHA",
                                        "BETA",
                                        "PROD",
                                        "DVIE",
                                        "DVIETWO", //ALPM-188809 Add Eikon DVIE2
                                        "PVIE",
                                        "PPIE",
                                        "PPE",
                                        "MPPE",
                                        "PP",
                                        "APPE",
                                        "AINT2"   //ALPM-191133  Added platform AINT2 , containing Alpha platform hosts
            };
            for (int i = 0; i < knownPlatforms.Length; i++)
            {
                if (platformConfig == knownPlatforms[i])
                {
                    return true;
                }
            }
            return false;
        }

        public bool DeliverFile(string destinationFolder, string fileName, string resourceName)
        {
            if (FileUtilities.MakeDir(destinationFolder))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // The resource name is appended to the ResourcesXML namespace prefix as given.
                    // Only well-formed XML can be delivered, since the content is parsed before it
                    // is saved.
                    using (StreamReader reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("QUADARIO.EikonDM.Configuration.ResourcesXML." + resourceName)))
                    {
                        doc.LoadXml(reader.ReadToEnd());
                        doc.Save(FileUtilities.Combine(destinationFolder, fileName));
                        return true;
                    }
                }
                catch (Exception)
                {
                }
            }
            // False covers a folder that cannot be created, a missing resource, invalid XML and a
            // failed save, with no message logged.
            return false;
        }

        public IUIManager uiManager
        {
            get
            {
                // The UI manager is chosen on every access: the console one when _silentMode is
                // "1", the GUI one otherwise. So a change to that parameter takes effect on the
                // next access.
                return ObjectProvider.GetInstance<IParameters>().GetValue("_silentMode") == "1"
                    ? (IUIManager)ConsoleUIManager.Instance
                    : GUIManager.Instance;
            }
        }

        public void StartProductFromButton()
        {
            // The product executable is expected in the parent folder of installFolder, not inside
            // installFolder itself.
            var parentFolder = fileUtilities.GetParentFolder(installFolder);
            // The path is handed to explorer.exe as its argument rather than started directly, so
            // the shell opens it; no result or error is reported back to the caller.
            string pathToEikonExe = FileUtilities.Combine(parentFolder, "Eikon.exe");

            // start process
            SystemUtilities.StartProcess("explorer.exe", pathToEikonExe);
        }
    }
}
