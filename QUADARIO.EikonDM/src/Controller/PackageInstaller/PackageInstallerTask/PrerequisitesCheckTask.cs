/*
 * Runs the system prerequisites check as an install task unless the _forceInstall parameter is
 * "1". Before the check, the product to be installed is created from a direct workflow path,
 * chosen by whether _calledByMSI is "1". A non-zero result is logged and handed to the UI, which
 * decides whether the install carries on or stops with a SystemTestExcpetion. The protected
 * virtual steps let a subclass replace the check, the skip rule or the path lookup.
 */
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.SystemTest;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    internal class PrerequisitesCheckTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (BlocLog blocLog = new BlocLog("PrerequisitesCheckTask.Run"))
            {
                if (! NeedPreRequisiteCheck())
                {
                    return 0;
                }

                int status = RunPrerequisitesCheck();

                string statusString;
                // The code is mapped only for the log text: 915 logs as alert, 919 as fail, and 0
                // or any other value as pass.
                switch (status)
                {
                    case 915:
                        statusString = Data.Constants.SystemTestResult.AlertString;
                        break;
                    case 919:
                        statusString = Data.Constants.SystemTestResult.FailString;
                        break;
                    default:
                        statusString = Data.Constants.SystemTestResult.PassString;
                        break;
                }
                ObjectProvider.GetInstance<ILogger>().Information("The prerequisites checking has been completed with return: " + statusString);
                
                
                // Any non-zero status, 915 included, goes to the UI; continuing hides the
                // running-process view, shows the ads and still returns the non-zero status to the
                // caller.
                if (status != 0)
                {
                    IUIObject ui = ObjectProvider.GetInstance<IUIObject>();
                    bool continueOnFailure = ui.ShouldContinueWhenFailed("PREREQUISITES_CHECK", status);
                    if (continueOnFailure)
                    {
                        ui.SetData("HIDE_PROCESS_RUNNING", string.Empty);
                        ui.SetData("SHOW_ADS", string.Empty);
                    }
                    else
                    {
                        throw new SystemTestExcpetion(status);
                    }
                }

                return status;
            }

        }

        protected virtual int RunPrerequisitesCheck()
        {
            using (BlocLog blocLog = new BlocLog("PrerequisitesCheckTask.RunPrerequisitesCheck"))
            {
                IUIObject ui = ObjectProvider.GetInstance<IUIObject>();
                IProductManager productManager = ObjectProvider.GetInstance<IProductManager>();
                IMessagesManager messagesManager = ObjectProvider.GetInstance<IMessagesManager>();
                IParameters parameters = ObjectProvider.GetInstance<IParameters>();
                string calledByMsi = parameters.GetValue("_calledByMSI");
                string path = InstallWorkflow.GetPathFromParameter();
                // When called by MSI, the raw path parameter is used as is, even if blank;
                // otherwise GetDirectWorkflowPath resolves it and may yield an empty string.
                productManager.CreateToBeInstalledProduct(calledByMsi == "1" ? path : GetDirectWorkflowPath()); 
                ui.SetProgressText(messagesManager.GetMessage("CheckingPreRequisitesProgress_MSG"));
                ISystemTester systemtester = ObjectProvider.GetInstance<ISystemTester>();
                systemtester.UIObject = ui;
                // The progress level is raised only while the tester runs, so its progress nests
                // under the checking message, and is then restored.
                ui.IncreaseProgressLevel();
                int results = systemtester.RunPrerequisitesCheck();
                ui.DecreaseProgressLevel();

                return results;
            }
        }

        protected virtual bool NeedPreRequisiteCheck()
        {
            var parameterManager = ObjectProvider.GetInstance<IParameters>();
            var param = parameterManager.GetValue("_forceInstall");
            // Only the exact value "1" skips the check; null, empty or any other value keeps it.
            if (param == "1")
            {
                return false;
            }
            return true;
        }

        protected virtual string GetDirectWorkflowPath()
        {
            var file = ObjectProvider.GetInstance<IFile>();
            var path = InstallWorkflow.GetPathFromParameter();
            // Lookup order: for a non-blank path parameter, a URL-type direct workflow returns its
            // downloaded copy without checking the parameter path on disk, otherwise the parameter
            // path is used if that file exists; failing both, it falls back to DirectWorkflow.xml
            // in the _webStartPath folder.
            if (!string.IsNullOrWhiteSpace(path))
            {
                var packageInstallationInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var directWorkflow = packageInstallationInfo.DirectWorkflow;
                if (directWorkflow.Type == DirectWorkflowPathType.URL)
                {
                    return directWorkflow.DownloadedPath;
                }
                else if (file.Exists(path))
                {
                    return path;
                }
            }

            var parameters = ObjectProvider.GetInstance<IParameters>();
            var webStartDownloadFolder = parameters.GetValue("_webStartPath");
            var ipath = ObjectProvider.GetInstance<IPath>();
            var dwPath = ipath.Combine(webStartDownloadFolder, "DirectWorkflow.xml");
            // Example: path parameter C:\in\dw.xml missing on disk, non-URL type and _webStartPath
            // C:\ws give C:\ws\DirectWorkflow.xml when that file exists, and an empty string when
            // it does not.
            if (!file.Exists(dwPath))
            {
                return string.Empty;
            }

            return dwPath;
        }
    }
}
